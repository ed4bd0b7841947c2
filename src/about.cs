/*
 * Builds a fixed About dialog in code: one label holds the version, the registration state and the
 * site link, and an OK button closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Shows the version, whether this copy is registered, and the web site.
	/// </summary>
	public class about : Form
	{
		public about(bool registered, string serialNumber)
		{
			Label lblAbout = new Label();
			Button btnOK = new Button();

			lblAbout.Location = new System.Drawing.Point(12, 12);
			lblAbout.Size = new System.Drawing.Size(336, 90);
			// The serial number is shown only when registered is true; otherwise it is ignored.
			lblAbout.Text = "iTOrganize Version " + OrgGlobals.VERSION + "\n\n" +
				(registered ? "Registered, serial number " + serialNumber : "This copy of iTOrganize is not registered.") +
				"\n\n" + OrgGlobals.websiteLink;

			// With DialogResult OK and AcceptButton set, both a click and Enter close the modal
			// dialog.
			btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			btnOK.Location = new System.Drawing.Point(273, 110);
			btnOK.Text = "OK";

			this.AcceptButton = btnOK;
			this.ClientSize = new System.Drawing.Size(360, 145);
			this.Controls.AddRange(new Control[] { lblAbout, btnOK });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About iTOrganize";
		}//end constructor
	}//end class about
}//end namespace

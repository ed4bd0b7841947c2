using System;
using System.Windows.Forms;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Shows the help file, an RTF document.
	/// </summary>
	public class OrgHelp : Form
	{
		public OrgHelp(string rtfFile)
		{
			RichTextBox rTBHelp = new RichTextBox();

			rTBHelp.Dock = System.Windows.Forms.DockStyle.Fill;
			rTBHelp.ReadOnly = true;
			// LoadFile throws when the file is missing or is not RTF, so the constructor fails
			// then.
			rTBHelp.LoadFile(rtfFile, RichTextBoxStreamType.RichText);

			this.ClientSize = new System.Drawing.Size(640, 480);
			this.Controls.Add(rTBHelp);
			this.Text = "iTOrganize Help";
		}//end constructor
	}//end class OrgHelp
}//end namespace

/*
 * Lets the user edit a private copy of the options. The constructor copies each field of the
 * caller's PrefOptions, the controls show that copy, and only the OK handler writes the controls
 * back into it. While the dialog is open, each colour lives in the BackColor of its button and is
 * changed through one shared colour dialog. Cancel leaves the copy as it was first made, so the
 * caller's object is untouched either way until the caller reads PrefOptions after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Edits a copy of the options; the caller takes PrefOptions back when the dialog ends with OK.
	/// </summary>
	public class Preferences : Form
	{
		private System.Windows.Forms.CheckBox chkCheckUpdate;
		private System.Windows.Forms.CheckBox chkLoadLibrary;
		private System.Windows.Forms.Button btnMissingColor;
		private System.Windows.Forms.Button btnDeadColor;
		private System.Windows.Forms.Button btnRowColor;
		private System.Windows.Forms.TextBox txtFileTypes;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private PrefOptions options = new PrefOptions();

		public Preferences(PrefOptions current)
		{
			options.CheckUpdate = current.CheckUpdate;
			options.LoadLibrary = current.LoadLibrary;
			// Cloned because btnOK_Click overwrites the array's entries in place; sharing the
			// array would change the caller's types even on Cancel.
			options.searchFileTypes = (string[])current.searchFileTypes.Clone();
			options.MissingTrackColor = current.MissingTrackColor;
			options.DeadTrackColor = current.DeadTrackColor;
			options.RowIndicatorColor = current.RowIndicatorColor;

			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.chkCheckUpdate = new System.Windows.Forms.CheckBox();
			this.chkLoadLibrary = new System.Windows.Forms.CheckBox();
			// Stacked 30 pixels apart, at tops 80, 110 and 140.
			this.btnMissingColor = ColorButton("Missing Tracks", options.MissingTrackColor, 80);
			this.btnDeadColor = ColorButton("Dead Tracks", options.DeadTrackColor, 110);
			this.btnRowColor = ColorButton("Row Indicator", options.RowIndicatorColor, 140);
			this.txtFileTypes = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			Label lblFileTypes = new Label();

			this.chkCheckUpdate.Location = new System.Drawing.Point(12, 12);
			this.chkCheckUpdate.Size = new System.Drawing.Size(336, 24);
			this.chkCheckUpdate.Text = "Check for updates at start";
			this.chkCheckUpdate.Checked = options.CheckUpdate;

			this.chkLoadLibrary.Location = new System.Drawing.Point(12, 42);
			this.chkLoadLibrary.Size = new System.Drawing.Size(336, 24);
			this.chkLoadLibrary.Text = "Load the iTunes library at start";
			this.chkLoadLibrary.Checked = options.LoadLibrary;

			lblFileTypes.Location = new System.Drawing.Point(12, 176);
			lblFileTypes.Size = new System.Drawing.Size(336, 20);
			lblFileTypes.Text = "File types to search for in directories:";

			this.txtFileTypes.Location = new System.Drawing.Point(12, 198);
			this.txtFileTypes.Size = new System.Drawing.Size(336, 20);
			// Empty entries become trailing spaces that Trim drops, so {".mp3", ".wav", "", ""}
			// shows as ".mp3 .wav".
			this.txtFileTypes.Text = String.Join(" ", options.searchFileTypes).Trim();

			this.btnOK.Location = new System.Drawing.Point(192, 232);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);

			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(273, 232);
			this.btnCancel.Text = "Cancel";

			// Enter runs btnOK_Click, which reads the controls back before closing; btnOK has no
			// DialogResult of its own.
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(360, 267);
			this.Controls.AddRange(new Control[] { this.chkCheckUpdate, this.chkLoadLibrary, this.btnMissingColor,
				this.btnDeadColor, this.btnRowColor, lblFileTypes, this.txtFileTypes, this.btnOK, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Preferences";
		}//end constructor

		/// <summary>
		/// Returns the edited copy, not the object passed in; before OK it holds the starting
		/// values.
		/// </summary>
		public PrefOptions PrefOptions
		{
			get { return options; }
		}

		//A button that shows a colour and changes it through the colour dialog
		private Button ColorButton(string text, Color color, int top)
		{
			Button btn = new Button();

			btn.Location = new System.Drawing.Point(12, top);
			btn.Size = new System.Drawing.Size(160, 24);
			btn.Text = text;
			btn.BackColor = color;
			btn.Click += new System.EventHandler(this.btnColor_Click);
			return btn;
		}//end ColorButton

		private void btnColor_Click(object sender, System.EventArgs e)
		{
			Button btn = (Button)sender;

			// The colour dialog opens on the button's present colour, and cancelling it keeps that
			// colour.
			colorDialog1.Color = btn.BackColor;
			if(colorDialog1.ShowDialog() == DialogResult.OK)
				btn.BackColor = colorDialog1.Color;
		}//end btnColor_Click

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Spaces, semicolons and commas all separate, and RemoveEmptyEntries drops the gaps,
			// so ".mp3; .wav,,.aac" gives three types. The loop below drops types beyond the
			// array's length and pads a shorter list with empty entries.
			string[] types = txtFileTypes.Text.Split(new char[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);

			options.CheckUpdate = chkCheckUpdate.Checked;
			options.LoadLibrary = chkLoadLibrary.Checked;
			options.MissingTrackColor = btnMissingColor.BackColor;
			options.DeadTrackColor = btnDeadColor.BackColor;
			options.RowIndicatorColor = btnRowColor.BackColor;

			//the directory search stops at the first empty entry
			for(int i = 0; i < options.searchFileTypes.Length; i++)
				options.searchFileTypes[i] = i < types.Length ? types[i] : "";

			// Setting DialogResult on a modal form closes it with OK.
			this.DialogResult = DialogResult.OK;
		}//end btnOK_Click
	}//end class Preferences
}//end namespace

/*
 * Builds the evaluation dialog in code, choosing its message and the caption of the closing button
 * by whether evalDays is above zero. The Activate button hands registration to the Shareware
 * object passed in and reports the outcome in a message box without closing the dialog; the other
 * button closes it with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Tells how many evaluation days are left, or that the evaluation has ended, and offers to
	/// activate.
	/// </summary>
	public class Evaluation : Form
	{
		private System.Windows.Forms.Label lblDays;
		private System.Windows.Forms.Button btnActivate;
		private System.Windows.Forms.Button btnContinue;
		private Shareware sw;

		public Evaluation(int evalDays, Shareware sw)
		{
			this.sw = sw;
			this.lblDays = new System.Windows.Forms.Label();
			this.btnActivate = new System.Windows.Forms.Button();
			this.btnContinue = new System.Windows.Forms.Button();

			this.lblDays.Location = new System.Drawing.Point(12, 12);
			this.lblDays.Size = new System.Drawing.Size(376, 60);
			// Zero and negative counts both take the ended text; 1 reads as "1 evaluation day(s)
			// left".
			if(evalDays > 0)
				this.lblDays.Text = "Thank you for evaluating iTOrganize.\n\nYou have " + evalDays + " evaluation day(s) left.";
			else
				this.lblDays.Text = "Your evaluation of iTOrganize has ended.\n\nPlease activate iTOrganize to continue using it.";

			this.btnActivate.Location = new System.Drawing.Point(172, 80);
			this.btnActivate.Size = new System.Drawing.Size(120, 23);
			this.btnActivate.Text = "Activate iTOrganize";
			this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);

			// Both captions close the dialog with OK, so the result alone does not tell a running
			// evaluation from an ended one.
			this.btnContinue.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnContinue.Location = new System.Drawing.Point(300, 80);
			this.btnContinue.Size = new System.Drawing.Size(88, 23);
			this.btnContinue.Text = evalDays > 0 ? "Continue" : "Close";

			this.AcceptButton = this.btnContinue;
			this.ClientSize = new System.Drawing.Size(400, 115);
			this.Controls.AddRange(new Control[] { this.lblDays, this.btnContinue, this.btnActivate });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "iTOrganize Evaluation";
		}//end constructor

		private void btnActivate_Click(object sender, System.EventArgs e)
		{
			// register fills msg through ref; if it leaves msg unchanged, the box shows this
			// placeholder.
			String msg = "Error";

			if(sw.register(ref msg))
				MessageBox.Show(msg, "Successful Registration", MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				MessageBox.Show(msg, "Error During Registration", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}//end btnActivate_Click
	}//end class Evaluation
}//end namespace

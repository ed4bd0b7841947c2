/*
 * Shows progress for work done on another thread through IWaitCallback. The worker first calls
 * Begin, which blocks on the loaded event until the dialog's Load has run. After that, each update
 * goes through Invoke, so it runs on the dialog's thread while the worker waits for it. Stop only
 * raises a flag that the worker reads through IsAborting, and End closes the dialog from the
 * worker's side.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Progress dialog for a worker thread. The worker is started before ShowDialog, so Begin waits
	/// until the dialog is up; every other call is passed to the dialog's own thread.
	/// </summary>
	public class Wait : Form, IWaitCallback
	{
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button btnStop;

		/// <summary>
		/// Set once in Load and never reset, so every later Begin returns at once.
		/// </summary>
		private ManualResetEvent loaded = new ManualResetEvent(false);
		/// <summary>
		/// Volatile because the UI thread writes it and the worker thread reads it.
		/// </summary>
		private volatile bool aborting = false;

		public Wait()
		{
			this.lblStatus = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.btnStop = new System.Windows.Forms.Button();

			this.lblStatus.Location = new System.Drawing.Point(12, 12);
			this.lblStatus.Size = new System.Drawing.Size(376, 23);
			this.lblStatus.Text = "Please wait";

			this.progressBar1.Location = new System.Drawing.Point(12, 40);
			this.progressBar1.Size = new System.Drawing.Size(376, 20);

			this.btnStop.Location = new System.Drawing.Point(313, 70);
			this.btnStop.Text = "Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);

			this.ClientSize = new System.Drawing.Size(400, 104);
			this.Controls.AddRange(new Control[] { this.lblStatus, this.progressBar1, this.btnStop });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			// There is no close box, which leaves End to close the dialog.
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.Wait_Load);
		}//end constructor

		private void Wait_Load(object sender, System.EventArgs e)
		{
			loaded.Set();
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			//the worker sees this at its next check, then ends the dialog
			aborting = true;
			btnStop.Enabled = false;
		}

		public void Begin()
		{
			loaded.WaitOne();
		}

		public void Begin(int minimum, int maximum)
		{
			Begin();
			SetRange(minimum, maximum);
		}

		public void SetRange(int minimum, int maximum)
		{
			this.Invoke(new MethodInvoker(delegate
			{
				progressBar1.Minimum = minimum;
				progressBar1.Maximum = maximum;
				// The bar restarts at the new minimum.
				progressBar1.Value = minimum;
			}));
		}

		public void SetText(string text)
		{
			this.Invoke(new MethodInvoker(delegate { lblStatus.Text = text; }));
		}

		public void StepTo(int val)
		{
			this.Invoke(new MethodInvoker(delegate
			{
				// Clamped because a Value outside the range throws; with a range of 0 to 100,
				// StepTo(130) sets 100 and StepTo(-5) sets 0.
				progressBar1.Value = Math.Max(progressBar1.Minimum, Math.Min(progressBar1.Maximum, val));
			}));
		}

		public void Increment(int val)
		{
			this.Invoke(new MethodInvoker(delegate { progressBar1.Increment(val); }));
		}

		public bool IsAborting
		{
			get { return aborting; }
		}

		public void End()
		{
			this.Invoke(new MethodInvoker(delegate { this.Close(); }));
		}
	}//end class Wait
}//end namespace

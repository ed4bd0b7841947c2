using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Adds the selected missing tracks back into iTunes on a worker thread.
	/// </summary>
	public class AddTracksThread
	{
		private ListViewItem[] selectedItems;
		private IWaitCallback callback;
		
		private iTunes itunes;
		private AutoResetEvent libChanged;
		private iTOrgCore core;
		private Form1 mainForm;

		public AddTracksThread(iTOrgCore cr, IWaitCallback cb, ListView lv, iTunes it, AutoResetEvent lc, Form1 form)
		{
			itunes = it;
			callback = cb;
			// The selection is copied here, on the form's thread, for the worker to read
			selectedItems = new ListViewItem[lv.SelectedItems.Count];
			lv.SelectedItems.CopyTo(selectedItems, 0);
			libChanged = lc;
			core = cr;
			mainForm = form;
		}

		public void Start()
		{
			ThreadPool.QueueUserWorkItem(new WaitCallback(this.addTracksThread));
		}

		/// <summary>
		/// Both slash kinds are split on, and the folder is rejoined with backslashes, which is the
		/// form LoadiTunesLibThread stores directory keys in.
		/// </summary>
		char[] seps = new char[] { '\\', '/' };

		private void addTracksThread(Object status)
		{
			// History is a run of comma-led entries, with '*' before failures, handed whole to
			// AddHistoryInfo once the run ends.
			StringBuilder detailedHistory = new StringBuilder();
			bool errors = false;
			DateTime start = DateTime.Now;

			// Implement the Wait Interface
			callback.Begin();
			try
			{
				if (callback.IsAborting)
				{
					throw new UserStoppedThreadException();
				}
				callback.SetText("Adding Selected Tracks");
				// Update progress bar for tracks selected, set to zero
				// programmatically
				callback.SetRange(0, selectedItems.Length);
				for (int i = 0; i < selectedItems.Length; i++)
				{
					string oldPath = selectedItems[i].SubItems[(int)Form1.TRACK_COLUMNS.Location].Text;
					string[] origPath = oldPath.Split(seps);
					// "C:\Music\a.mp3" splits to {"C:","Music","a.mp3"}, so origDir is "C:\Music"
					// and the file name is the last element.
					string origDir = String.Join("\\", origPath, 0, origPath.Length - 1);
					// Only rows whose Kind column reads ITTrackKindMissing are re-added; any other
					// row is logged as an error and skipped before the progress bar is stepped.
					if (selectedItems[i].SubItems[(int)Form1.TRACK_COLUMNS.Kind].Text != "ITTrackKindMissing")
					{
						detailedHistory.Append(",*Could not add '" + origPath[origPath.Length - 1] + "' because it already exists in iTunes");
						errors = true;
						continue;
					}
					int dirNum = core.FindDirectory(origDir);
					directoryInfo dirInfo = core.GetDirectory(dirNum);
					if (callback.IsAborting)
					{
						throw new UserStoppedThreadException();
					}
					callback.SetText("Adding track " + origPath[origPath.Length-1]);

					// Update progress bar for song completed
					callback.StepTo(i);

					trackInfo newTrack = new trackInfo();
					if (itunes.addSingleTrack(oldPath, ref newTrack))
					{
						// The added track is also put in the in-memory directory, so the directory
						// list matches iTunes without a reload.
						dirInfo.trkInfo.Add(newTrack);
						detailedHistory.Append(",Successfully added '" + newTrack.artist + "-" + newTrack.songName + "'");
					}
					else
					{
						detailedHistory.Append(",*Could not add '" + origPath[origPath.Length - 1] + "'");
						errors = true;
					}
					System.Threading.Thread.Sleep(10); // Tiny sleep for taking a breath
				}
			}
			catch (UserStoppedThreadException)
			{
				detailedHistory.Append(",Process was aborted by user");
			}
			catch (ThreadAbortException)
			{
			}
			catch (ThreadInterruptedException)
			{
			}
			catch (Exception e)
			{
				errors = true;
				detailedHistory.Append(",*" + e.Message);
			}
			finally
			{
				// The finally block runs on success, abort and error alike, so the wait indicator
				// is ended, history posted and libChanged set on every exit.
				if (callback != null)
				{
					callback.End();
				}
				TimeSpan processTime = DateTime.Now - start;
				detailedHistory.Append(",Process took " + processTime + "mS");
				// Updates the History Panel
				mainForm.AddHistoryInfo(detailedHistory.ToString(), errors);
				// Tells the Main thread that there was a change in library
				// chanes to directories
				libChanged.Set();
			}
		}
	}
}

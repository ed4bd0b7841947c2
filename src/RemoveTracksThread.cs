namespace pridaLia.iTOrganize
{
	using System;
	using System.Windows.Forms;
	using System.Threading;
	using System.Resources;
	using System.Text;
	using iTunesLib;

	/// <summary>
	/// Removes the selected tracks from the library on a thread-pool thread, optionally deleting
	/// their files.
	/// </summary>
	public class RemoveTracksThread
	{
		private ListViewItem[] selectedItems;
		private IWaitCallback callback;
		private iTunes itunes;
		private AutoResetEvent libChanged;
		private iTOrgCore core;
		private Form1 mainForm;
		private char[] seps = new char[] { '\\', '/' };
		private bool delete = false;

		public RemoveTracksThread(iTOrgCore cr, IWaitCallback cb, ListView lv, iTunes it, AutoResetEvent lc, bool deleteFiles, Form1 form)
		{
			itunes = it;
			callback = cb;
			// The selection is copied here, on the form's thread, for the worker to read
			selectedItems = new ListViewItem[lv.SelectedItems.Count];
			lv.SelectedItems.CopyTo(selectedItems, 0);
			libChanged = lc;
			core = cr;
			delete = deleteFiles;
			mainForm = form;
		}

		public void Start()
		{
			ThreadPool.QueueUserWorkItem(new WaitCallback(removeTracksThread));
		}

		private void removeTracksThread(object status)
		{
			StringBuilder histInfo = new StringBuilder();
			bool updateErr = false;
			DateTime curTime = DateTime.Now;

			callback.Begin();
			try
			{
				if (callback.IsAborting)
					throw new UserStoppedThreadException();
				if (delete)
				{
					callback.SetText("Deleting Selected Tracks");
				}
				else
				{
					callback.SetText("Removing Selected Tracks");
				}
				callback.SetRange(0, selectedItems.Length);
				for (int i = 0; i < selectedItems.Length; i++)
				{
					// The Location subitem holds the track path; its parent folder is found by
					// dropping the last segment.
					string str = selectedItems[i].SubItems[(int)Form1.TRACK_COLUMNS.Location].Text;
					string[] split = str.Split(seps);
					string directory;
					if (split.Length > 1)
					{
						// Either separator is accepted, and the parts are rejoined with a
						// backslash, e.g. "C:/Music/a.mp3" gives "C:\Music".
						directory = String.Join("\\", split, 0, split.Length - 1);
					}
					else
					{
						// With no separator the whole string is used as the directory name.
						directory = str;
					}
					int ndx = core.FindDirectory(directory);
					directoryInfo di = core.GetDirectory(ndx);
					// A negative index means the track is not in the loaded library.
					int trackNdx = core.FindTrack(ndx, str); 
					if (trackNdx >= 0)
					{
						trackInfo ti = (trackInfo)di.trkInfo[trackNdx];
						if (callback.IsAborting)
							throw new UserStoppedThreadException();
						if (delete)
						{
							callback.SetText("Deleting track " + ti.songName);
						}
						else
						{
							callback.SetText("Removing track " + ti.songName);
						}
						bool removed = itunes.removeSingleTrack(ti.songName, ti.location);
						if (removed)
						{
							// The track leaves the directory list only once iTunes removed it.
							di.trkInfo.RemoveAt(trackNdx);
							histInfo.Append(",'" + ti.artist + "-" + ti.songName + "' successfully removed ");
							histInfo.Append("from iTunes.");
						}
						else
						{
							histInfo.Append(",*Could not remove '" + ti.artist + "-" + ti.songName);
							histInfo.Append("' from iTunes.");
							updateErr = true;
						}
						// A track whose kind is "ITTrackKindMissing" has no file, so deletion is
						// skipped and logged as an error. A track iTunes kept keeps its file.
						if (delete && removed && selectedItems[i].SubItems[(int)Form1.TRACK_COLUMNS.Kind].Text != "ITTrackKindMissing")
						{
							OrgGlobals.deleteFile(ti.location);
							histInfo.Append(",'" + ti.artist + "-" + ti.songName + "' successfully deleted ");
							histInfo.Append("from " + ti.location);
						}
						else if (delete && removed)
						{
							histInfo.Append(",*Could not delete '" + ti.artist + "-" + ti.songName);
							histInfo.Append("' because it does not exist.");
							updateErr = true;
						}
						if (callback.IsAborting)
							throw new UserStoppedThreadException();
						// Steps to the count of tracks done, so the bar ends at the full range.
						callback.StepTo(i + 1);
					}
					else
					{
						// The Name subitem names the track in the history text.
						if (selectedItems[i].SubItems[(int)Form1.TRACK_COLUMNS.Kind].Text == "ITTrackKindMissing")
						{
							histInfo.Append(",*Could not remove " + selectedItems[i].SubItems[(int)Form1.TRACK_COLUMNS.Name].Text +
								" because it does not exist in iTunes.");
						}
						else
						{
							histInfo.Append(",*Could not find " + selectedItems[i].SubItems[(int)Form1.TRACK_COLUMNS.Name].Text + " please re-load your iTunes library.");
						}
						updateErr = true;
					}
					if (callback.IsAborting)
						throw new UserStoppedThreadException();
					Thread.Sleep(10);
				}
			}
			catch (UserStoppedThreadException)
			{
				histInfo.Append(",Process was aborted by user");
			}
			catch (ThreadAbortException)
			{
				//Just return
			}
			catch (ThreadInterruptedException)
			{
				//Just return
			}
			catch (Exception et)
			{
				updateErr = true;
				histInfo.Append(",*" + et.Message);
			}
			finally
			{
				if (callback != null)
					callback.End();
				TimeSpan diff = DateTime.Now - curTime;
				histInfo.Append(",Process took " + diff + "mS");
				mainForm.AddHistoryInfo(histInfo.ToString(), updateErr);
				libChanged.Set();
			}
		}
	}
}

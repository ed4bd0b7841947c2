/*
 * Removes each selected directory's tracks from iTunes on a thread-pool thread, optionally
 * deleting the files and folder from disk, then drops the emptied directory from the core's list.
 * The constructor snapshots the selected list-view items, and Start queues the worker. The worker
 * drives the wait callback for text and progress, and checks IsAborting between steps. Outcomes
 * build up in a comma-separated history string that goes to the form with an error flag in the
 * finally block, after which libChanged is set.
 */
namespace pridaLia.iTOrganize
{
	using System;
	using System.Windows.Forms;
	using System.Threading;
	using System.Resources;
	using System.Text;
	using iTunesLib;

	public class RemoveDirectoriesThread
	{
		private ListViewItem[] selectedItems;
		private IWaitCallback callback;
		private iTOrgCore core;
		private Form1 mainForm;
		private AutoResetEvent libChanged;
		private iTunes itunes;
		/// <summary>
		/// When true, each file iTunes removed is deleted from disk, and an emptied directory is
		/// deleted as well.
		/// </summary>
		private bool delete = false;

		public RemoveDirectoriesThread(iTOrgCore cr, IWaitCallback cb, ListView lv, iTunes it, AutoResetEvent lc, bool deleteDir, Form1 form)
		{
			callback = cb;
			// The selection is copied here, on the form's thread, so the selected directories are
			// fixed for the run.
			selectedItems = new ListViewItem[lv.SelectedItems.Count];
			lv.SelectedItems.CopyTo(selectedItems, 0);
			core = cr;
			libChanged = lc;
			itunes = it;
			delete = deleteDir;
			mainForm = form;
		}

		public void Start()
		{
			ThreadPool.QueueUserWorkItem(new WaitCallback(removeDirectoriesThread));
		}

		private void removeDirectoriesThread(object status)
		{
			int selCount = selectedItems.Length;
			StringBuilder histInfo = new StringBuilder();
			bool updateErr = false;
			DateTime curTime = DateTime.Now;

			callback.Begin();
			try
			{
				if (callback.IsAborting)
					throw new UserStoppedThreadException();
				callback.SetText("Deleting Selected Directories");
				for (int i = 0; i < selCount; i++)
				{
					string dirName = selectedItems[i].Text;
					int ndx = core.FindDirectory(dirName);
					directoryInfo di = core.GetDirectory(ndx);
					int count = di.trkInfo.Count;
					if (callback.IsAborting)
						throw new UserStoppedThreadException();
					callback.SetRange(0, count);
					// Walks backward so RemoveAt(v) never shifts the tracks still to visit; for
					// count 3, v runs 2, 1, 0.
					for (int v = count-1; v >= 0; v--)
					{
						trackInfo ti = (trackInfo)di.trkInfo[v];
						if (itunes.removeSingleTrack(ti.songName, ti.location))
						{
							// The track leaves the directory list only once iTunes removed it.
							di.trkInfo.RemoveAt(v);
							histInfo.Append(",'" + ti.artist + "-" + ti.songName + "' successfully removed ");
							histInfo.Append("from iTunes.");
							if (delete)
							{
								// Reached only after iTunes removed the track, so a track iTunes
								// kept also keeps its file.
								OrgGlobals.deleteFile(ti.location);
								histInfo.Append(",'" + ti.artist + "-" + ti.songName + "' successfully deleted from ");
								histInfo.Append(ti.location);
							}
						}
						else
						{
							histInfo.Append(",*Could not remove '" + ti.artist + "-" + ti.songName);
							histInfo.Append("' from iTunes.");
							updateErr = true;
						}
						if (callback.IsAborting)
							throw new UserStoppedThreadException();
						if (delete)
						{
							callback.SetText("Deleting '" + ti.artist + "-" + ti.songName + "' from " + dirName);
						}
						else
						{
							callback.SetText("Removing '" + ti.artist + "-" + ti.songName + "' from " + dirName);
						}
						// Converts the backward index into tracks done: with count 3, v=2 steps to
						// 1 and v=0 steps to 3, the range end.
						callback.StepTo(count-v);
						Thread.Sleep(10);
					}
					// Any track left in the list means the directory stays; RemoveDirectory is
					// tried only when all tracks went.
					if (di.trkInfo.Count > 0)
					{
						histInfo.Append("," + di.dirLocation + " could not be removed because not all tracks were removed.");
						updateErr = true;
					}
					else if (core.RemoveDirectory(ndx))
					{
						if (delete)
						{
							OrgGlobals.deleteDirectory(di.dirLocation);
						}
						histInfo.Append("," + di.dirLocation + " successfully removed.");
					}
					else
					{
						histInfo.Append("," + di.dirLocation + " could not be removed because it could not be found.");
						updateErr = true;
					}
				}
			}
			catch (UserStoppedThreadException)
			{
				// A user abort is noted in the history but does not set the error flag.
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
				// End runs on every exit path from the try, including aborts and errors.
				if (callback != null)
					callback.End();
				TimeSpan diff = DateTime.Now - curTime;
				histInfo.Append(",Process took " + diff + "mS");
				mainForm.AddHistoryInfo(histInfo.ToString(), updateErr);
				// Set last, after the history has been handed to the form.
				libChanged.Set();
			}
		}
	}
}

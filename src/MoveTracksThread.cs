/*
 * Moves a comma-separated list of track file paths into a target directory on a thread-pool
 * worker, keeping iTunes and the core's directory and track lists in step. For each track it finds
 * the source directory and index in the core, removes the track from iTunes and from that list,
 * moves the file, then adds it to iTunes again and to the target directory's list. Progress and
 * abort checks go through the wait callback. History entries are comma-separated, and those
 * starting with '*' mark errors. The finally block always ends the callback, posts the history to
 * the main form and sets libChanged.
 */
using System;
using System.Text;
using System.Threading;

namespace pridaLia.iTOrganize
{
	public class MoveTracksThread
	{
		// Some private members

		private IWaitCallback callback;

		private iTunes itunes;
		private AutoResetEvent libChanged;
		private iTOrgCore core;
		private Form1 mainForm;

		/// <summary>
		/// Full file paths separated by commas; the worker splits this on ',' to get one path per
		/// track.
		/// </summary>
		private string tracksToMove;
		private string directoryTarget;

		public MoveTracksThread(iTOrgCore cr, IWaitCallback cb, iTunes it, AutoResetEvent lc, string tD, string tToM, Form1 form)
		{
			itunes = it;
			callback = cb;
			libChanged = lc;
			core = cr;
			directoryTarget = tD;
			tracksToMove = tToM;
			mainForm = form;
		}

		public void Start()
		{
			ThreadPool.QueueUserWorkItem(new WaitCallback(this.moveTracksThread));
		}

		char[] seps = new char[] { '\\', '/' };

		private void moveTracksThread(Object status)
		{
			StringBuilder detailedHistory = new StringBuilder();
			bool errors = false;
			DateTime start = DateTime.Now;

			// Implement the Wait Interface
			callback.Begin();
			try
			{
				// Returning here still runs the finally block, so the callback ends, the history
				// is posted with errors set, and libChanged is signalled.
				if (tracksToMove == "" || directoryTarget == "")
				{
					detailedHistory.Append(",*No tracks selected or no target directory selected");
					errors = true;
					return;
				}

				int directoryTargetNum = core.FindDirectory(directoryTarget);
				directoryInfo directoryTargetInfo = core.GetDirectory(directoryTargetNum);
				string[] tracksArray = tracksToMove.Split(new char[] { ',' });
				if (callback.IsAborting)
				{
					throw new UserStoppedThreadException();
				}
				callback.SetText("Moving Selected Tracks");
				// Update progress bar for tracks selected, set to zero
				// programmatically
				callback.SetRange(0, tracksArray.Length);

				for (int i = 0; i < tracksArray.Length; i++)
				{
					string[] origPath = tracksArray[i].Split(seps);
					// Example: "C:\Music\a.mp3" splits into {"C:","Music","a.mp3"}, and joining
					// all but the last part with a backslash gives "C:\Music", the key looked up
					// in the core.
					string origDir = String.Join("\\", origPath, 0, origPath.Length - 1);
					int directorySourceNum = core.FindDirectory(origDir);
					directoryInfo directorySourceInfo = core.GetDirectory(directorySourceNum);

					// A negative index means the path is not in the source directory's list, so
					// the track is only reported and neither iTunes nor the file is touched.
					int trackSourceNum = core.FindTrack(directorySourceNum, tracksArray[i]);
					if (trackSourceNum < 0)
					{
						detailedHistory.Append(",*Could not move '" + tracksArray[i] + "' because it does not exist in iTunes.");
						detailedHistory.Append(" Please add this file and try again.");
						errors = true;
					}
					else
					{
						trackInfo trackSourceInfo = (trackInfo)directorySourceInfo.trkInfo[trackSourceNum];
						if (callback.IsAborting)
						{
							throw new UserStoppedThreadException();
						}

						callback.SetText("Moving track " + trackSourceInfo.artist + " - " + trackSourceInfo.songName);

						// Update progress bar for song completed
						callback.StepTo(i);

						// The track leaves iTunes and its source list before the file moves. A
						// failed move must therefore undo both, and the catch below does this by
						// reinserting the track at the same index and adding the old location back
						// to iTunes.
						if (itunes.removeSingleTrack(trackSourceInfo.songName, trackSourceInfo.location))
						{
							// after getting the track info , remove it from directory
							directorySourceInfo.trkInfo.RemoveAt(trackSourceNum);
							// move the file; a file that can't be moved goes back into iTunes and its
							// directory where it was, and the next track is taken
							try
							{
								OrgGlobals.moveFile(trackSourceInfo.location, (directoryTarget + "\\" + origPath[origPath.Length - 1]));
							}
							catch (Exception moveError)
							{
								directorySourceInfo.trkInfo.Insert(trackSourceNum, trackSourceInfo);
								detailedHistory.Append(",*Could not move '" + trackSourceInfo.artist + "-" + trackSourceInfo.songName + "': " + moveError.Message);
								if (!itunes.addSingleTrack(trackSourceInfo.location))
								{
									detailedHistory.Append(",*Please manually add this file to iTunes.");
								}
								errors = true;
								continue;
							}

							string oldLoc = trackSourceInfo.location;

							// change the track location
							trackSourceInfo.location = (directoryTarget + "\\" + origPath[origPath.Length - 1]);
							// finally, add the track back into iTunes (and still retaining playlists)
							if (itunes.addSingleTrack(trackSourceInfo.location))
							{
								// add the track into the destination directory here
								directoryTargetInfo.trkInfo.Add(trackSourceInfo);

								detailedHistory.Append(",Successfully moved '" + trackSourceInfo.artist + "-" + trackSourceInfo.songName);
								detailedHistory.Append("' from " + oldLoc + " to " + trackSourceInfo.location + ".");
							}
							else
							{
								// Here the file already sits in the target and location points
								// there, but the track is in neither the source list nor the
								// target list.
								detailedHistory.Append(",*Could not move '" + trackSourceInfo.artist + "-" + trackSourceInfo.songName);
								detailedHistory.Append("'");
								detailedHistory.Append(",'" + trackSourceInfo.songName + "' was removed from iTunes and moved to ");
								detailedHistory.Append(directoryTarget);
								detailedHistory.Append(",*Please manually add this file to iTunes.");
								errors = true;
							}
						}
						else
						{
							detailedHistory.Append(",*Could not move '" + trackSourceInfo.artist + "-" + trackSourceInfo.songName);
							detailedHistory.Append("'");
							detailedHistory.Append(",'" + trackSourceInfo.songName + "' was not removed from iTunes");
							errors = true;
						}
					}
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
				detailedHistory.Append(",*" + e.Message);
				errors = true;
			}
			finally
			{
				if (callback != null)
				{
					callback.End();
				}
				// Clearing these means a second run of the same object stops at the empty-input
				// check.
				tracksToMove = "";
				directoryTarget = "";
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

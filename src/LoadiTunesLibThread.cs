using System;
using System.Collections;
using System.Windows.Forms;
using System.Threading;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Reads every track from iTunes and groups them by containing folder into the core's directory
	/// list.
	/// </summary>
	public class LoadiTunesLibThread
	{
		private IWaitCallback callback;
		
		private iTunes itunes;
		private AutoResetEvent libChanged;
		private iTOrgCore core;
		private Form1 mainForm;

		public LoadiTunesLibThread(iTOrgCore cr, IWaitCallback cb, iTunes it, AutoResetEvent lc, Form1 form)
		{
			callback = cb;
			itunes = it;
			libChanged = lc;
			core = cr;
			mainForm = form;
		}

		public void Start()
		{
			ThreadPool.QueueUserWorkItem(new WaitCallback(this.loadiTunesLibrary));
		}

		char[] seps = new char[] { '\\', '/' };

		public void loadiTunesLibrary(Object status)
		{
			ArrayList tracks = new ArrayList();
			// Failure paths append to this text, so an aborted or failed load still carries this
			// first entry; errors tells the history panel which case it was.
			String detailedHistory = "&iTunes Library Loaded Successfully";
			bool errors = false;
			DateTime start = DateTime.Now;

			// Implement the Wait Interface
			callback.Begin();

			try
			{
				// Check if the user pressed stop
				if (callback.IsAborting)
				{
					throw new UserStoppedThreadException();
				}

				// Update the Wait Indicator, playlists loaded
				callback.SetText("Gathering playlist information");

				itunes.populateTracks(ref tracks, callback);

				/// Check if the user pressed stop
				if (callback.IsAborting)
				{
					throw new UserStoppedThreadException();
				}
				// Update the Wait Indicator, tracks populated into playlist
				callback.SetText("Analyzing iTunes playlist");

				// Update progress bar, set to zero programmatically
				callback.SetRange(0, tracks.Count);
				
				for (int i = 0; i < tracks.Count; i++)
				{
					trackInfo curTrack = (trackInfo)tracks[i];
					directoryInfo curDir = new directoryInfo();
					string[] curTrackDir = curTrack.location.Split(seps);
					String curDirectory = "";
					// A location with no separator is used whole as its own directory key: "a.mp3"
					// gives "a.mp3".
					if (curTrackDir.Length <= 1)
					{
						curDirectory = curTrackDir[0];
					}
					else
					{
						// "D:/Music/x.mp3" gives "D:\Music"; both slash kinds end up as
						// backslashes so lookups match.
						curDirectory = String.Join("\\", curTrackDir, 0, curTrackDir.Length - 1);
					}
					// A negative result means the folder is new and a fresh entry is added;
					// otherwise the existing entry gets the track and is stored back at the same
					// index.
					int dirNum = core.FindDirectory(curDirectory);
					if (dirNum < 0)
					{
						curDir.dirLocation = curDirectory;
						curDir.trkInfo.Add(curTrack);
						core.AddDirectory(curDir);
					}
					else
					{
						curDir = core.GetDirectory(dirNum);
						curDir.trkInfo.Add(curTrack);
						core.AddDirectory(curDir, dirNum);
					}

					/// Check if the user pressed stop
					if (callback.IsAborting)
					{
						throw new UserStoppedThreadException();
					}

					// Update progress bar for song completed
					callback.StepTo(i);
				}

				// Update the Wait Indicator, the playlist has been generated
				callback.SetText("Finished");
				// errors is set true only in the catch blocks.
				errors = false;
			}
			catch (UserStoppedThreadException)
			{
				detailedHistory += ",*Process was aborted by user";
				detailedHistory += ",*No library loaded";
				errors = true;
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
				detailedHistory += (e.Message + ",*No library loaded");
			}
			finally
			{
				if (callback != null)
				{
					callback.End();
				}
				TimeSpan processTime = DateTime.Now - start;
				detailedHistory += (",Process took " + processTime + "mS");
				// Updates the History Panel
				mainForm.AddHistoryInfo(detailedHistory, errors);
				// Tells the Main thread that there was a change in library
				// chanes to directories
				libChanged.Set();
			}
		}

		
	}
}

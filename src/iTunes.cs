using System;
using System.IO;
using System.Threading;
using iTunesLib;
using System.Collections;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// iTunes class handles most communications with iTunes. Including watching the iTunes
	/// channels for new changes in the iTunes database.  Addition and deletion of songs from
	/// the Ituenes database. See propreties and methods for more information.
	/// </summary>
	public class iTunes
	{
		//member objects
		iTunesLib.iTunesApp	iTunesApp = null;

		/// <summary>
		/// Set whenever iTunes reports a change, waking the watch thread before its one-second
		/// timeout.
		/// </summary>
		AutoResetEvent				dbChanged = null;
//object to hold incoming database changes on a worker thread
				
		Queue						iTunesChangedQueue = null;

//object to hold local database changes
		ArrayList					localChangedList = null;

//notifies that the library changed and needs to be reloaded
		Form1.iTunesLibChangedHandler	OnLibraryChanged = null;

		//Holds the objects of a single database change event
		private class DBChangedItem
		{
			//member objects
			public object deletedObjects;
			/// <summary>
			/// Both fields hold the raw COM payload: rows of four ids (source, playlist, track,
			/// database) for each item that changed.
			/// </summary>
			public object changedObjects;

			//constructor
			public DBChangedItem(object dO, object cO)
			{
				deletedObjects = dO;
				changedObjects = cO;
			}
		}//end class DBChangedItem
		//Holds the ids of a change made by this application
		private struct DBChangedItemStruct
		{
			/// <summary>
			/// Holds the same four ids iTunes reports, plus whether the change was a delete, so an
			/// incoming event can be matched to a change made here.
			/// </summary>
			public int sourceID;
			public int playlistID;
			public int trackID;
			public int databaseID;
			public bool deleted;
		} //end DBChangedItemStruct

		//constructor, connects to iTunes and starts watching its database
		public iTunes(Form1.iTunesLibChangedHandler reloadLibNotify)
		{
			OnLibraryChanged = reloadLibNotify;
			dbChanged = new AutoResetEvent(false);
			iTunesChangedQueue = new Queue();
			localChangedList = new ArrayList();

			iTunesApp = new iTunesLib.iTunesAppClass();
			iTunesApp.OnDatabaseChangedEvent += new _IiTunesEvents_OnDatabaseChangedEventEventHandler(DatabaseChangedEventHandler);

			ThreadPool.QueueUserWorkItem(new WaitCallback(iTunesWorkerThread));
		}//end constructor

		//Closes iTunes correctely releasing it back to the COM interface
		public void close()
		{
			//Check that iTunes has a connection and release it from the COM
			if(iTunesApp != null)
			{
				// Releases the runtime callable wrapper so the iTunes process is not held open.
				// Nulling the field guards against a second release.
				if(System.Runtime.InteropServices.Marshal.IsComObject(iTunesApp))
					System.Runtime.InteropServices.Marshal.ReleaseComObject(iTunesApp);

				iTunesApp = null;
			}//end if

			return;
		}//end close

		//Connect to the iTunes Library and retrieve a list of all tracks
		public void populateTracks(ref ArrayList tracks, IWaitCallback callback)
		{
			// Counts file tracks only, while the range is set to all tracks, so the progress bar
			// may stop short of full.
			int count = 0;

			IITLibraryPlaylist lib = iTunesApp.LibraryPlaylist;

			//Initialize the Progress bar with the count of the library
			callback.SetRange(0,lib.Tracks.Count);

			//holds each track in the iTunes library
			trackInfo trkInfo;

			//Enumerate the Library for all tracks, compare contents from Interop COM objectd
			foreach(iTunesLib.IITTrack trk in lib.Tracks)
			{
				// Skips non-file tracks such as streams and CD tracks, since GetTrackInfo needs
				// IITFileOrCDTrack.
				if(trk.Kind == ITTrackKind.ITTrackKindFile)
				{
					//create a new trackInfo object to hold the iTunes track
					trkInfo = new trackInfo();

					//populate the track info object
					GetTrackInfo(trk,ref trkInfo);

					//add the track to the tracks	
					tracks.Add(trkInfo);

					//do any checks for Abort
					if(callback.IsAborting)
						return;
					
					//step
					callback.StepTo(count++);

					// Yields briefly for each track so COM enumeration does not starve the UI
					// thread. 10 ms for each track adds about 10 s for every 1000 tracks.
					Thread.Sleep(10);
					
				}//end if
			
			}//end foreach for populating tracks in iTunes
			
		}//end populateTracks


		//Retrieve all Track Info from the passed OLE object
		private void GetTrackInfo(iTunesLib.IITTrack track, ref trackInfo trkInfo)
		{

			// Leaves trkInfo unchanged for non-file tracks, since the cast below would fail.
			if(track.Kind != ITTrackKind.ITTrackKindFile)
				return;

			//Cast to an ITFileOrCDtrack in order to get information about song
			iTunesLib.IITFileOrCDTrack fileTrk = (iTunesLib.IITFileOrCDTrack)track;

			//Below determines if the current track is a valid track Name			
			if(track.Name == null)
				trkInfo.songName = "Track name could not be found";
			else
				trkInfo.songName = track.Name;

			//Below determines if the current track is a valid Artist tag
			if(track.Artist == null)
				trkInfo.artist = "Track artist could not be found";
			else
				trkInfo.artist = track.Artist;		

			//Below determines if the current track has a valid file location
			if(fileTrk.Location == null || OrgGlobals.fileExists(fileTrk.Location) == false)
				trkInfo.location = "File does not exists at this location";
			else
				trkInfo.location = fileTrk.Location;
									
			//Below determines if the album is valid
			if(track.Album == null)
				trkInfo.album = "Track album could not be found";
			else
				trkInfo.album = track.Album;

			//Assign Track size
			trkInfo.size = track.Size;

			//Below Creates a DateTime Stamp
			trkInfo.dateAdded = track.DateAdded.ToShortDateString() + " " 
				+ track.DateAdded.ToShortTimeString();
	
			//Get track play time
			trkInfo.playTime = track.Time;

			//Get track format(.mp3 .wav, etc)
			trkInfo.format = track.KindAsString;

			//Get track kind
			trkInfo.kind = track.Kind.ToString();

			//Get track index 'NOTE iTunes uses a 1 based numbering scheme'
			trkInfo.iTunesIndex = track.Index.ToString();

			//Get track ID
			trkInfo.trackID = track.trackID.ToString();

			//Get track play count
			trkInfo.playedCount = track.PlayedCount;

			//Get bit rate of track
			trkInfo.bitRate = track.BitRate;

			//Get track genre
			trkInfo.genre = track.Genre;

			// A missing or moved file gets a placeholder text in place of its location, so later
			// location searches will not find it.
			return;

		}//end GetTrackInfo

		//Overloaded method ...
		//Add a file to iTunes Library. Returns false if track was not added
		public bool addSingleTrack(string file)
		{
			//Create a throw away object to track info
			trackInfo tInfo = new trackInfo();

			// Used when the caller does not need the track details. The filled trackInfo is
			// discarded.
			return addSingleTrack(file, ref tInfo);
		}//end addSingleTrack

		//Add a file to iTunes library for specified file
		public bool addSingleTrack(string file, ref trackInfo trkInfo)
		{
			bool success = false;

			// Allows about 20 polls of about 1 ms each. If AddFile is still running after that,
			// count drops to 0 or below and the add is treated as failed.
			int count = 20;

			try
			{

				//**********Confirmed, does not create a copy of the track and
				//stores only a RELATIVE path to the file once added.
				//Add the track to iTunes Library
				iTunesLib.IITOperationStatus status = iTunesApp.LibraryPlaylist.AddFile(file);
				// The loop only ends when InProgress goes false. count limits whether the result
				// is accepted, not how long the wait lasts.
				do
				{	
					//Should not put the thread to sleep on the first pass
					if(count-- < 20)
						Thread.Sleep(1);

				} while(status.InProgress != false);

////////////VERY IMPORTANT. UNDER CERTAIN CIRCUMSTANCES THE COMOBJECT MIGHT RETURN AND IMPROPER VALUE
////////////COUNT IS USED TO ONLY ACCEPT THE ADDED TRACK IF THE OPERATION FINISHED IN TIME. THIS IS AN iTUNES BUG
				if(count > 0)
				{
					// status.Tracks is 1-based, so [1] is the first track added.
					success = true;
					iTunesLib.IITTrack trk = status.Tracks[1];
					// The change is recorded before the COM database event arrives, so the watch
					// thread sees it as a change made here and does not ask for a reload.
					AddLocalChangedItem(trk,false);
					//populate the trackInfo object
					GetTrackInfo(trk,ref trkInfo);
				}//end if

			}//end try

			catch(System.Exception)
			{
			}//end catch exception
			
			//just return it to the user
			return success;
		}//end addSingleTrack

		/// <summary>
		/// The index is the 1-based iTunes library index. Any COM failure turns into a return value
		/// of false.
		/// </summary>
		public bool removeSingleTrack(int index)
		{
			bool success = false;
			try
			{
				iTunesLib.IITLibraryPlaylist lib = iTunesApp.LibraryPlaylist;

				// Recorded before Delete because the track object cannot be read once it is gone.
				AddLocalChangedItem(lib.Tracks[index],true);
				//delete the track from the library
				lib.Tracks[index].Delete();

				//if we can delete track from library
				success = true;

			}//end try

			catch(System.Exception)
			{
			}//end catch exception

			return success;
		}//end remove track index from library

		/// <summary>
		/// Searches by name, then matches the location exactly, including case, to choose among
		/// tracks that share a name.
		/// </summary>
		public bool removeSingleTrack(string songName, string songLocation)
		{
			bool success = false;
			iTunesLib.IITFileOrCDTrack track= null;

			try
			{
				iTunesLib.IITLibraryPlaylist lib = iTunesApp.LibraryPlaylist;

				IITTrackCollection trk = lib.Search(songName, ITPlaylistSearchField.ITPlaylistSearchFieldSongNames);
				
				// The COM collection is 1-based, so the loop runs from 1 to Count inclusive.
				for(int i = 1; i <= trk.Count; ++i)
				{
					if(trk[i].Kind == ITTrackKind.ITTrackKindFile)
					{
						track = (iTunesLib.IITFileOrCDTrack)trk[i];

						if(track.Location == songLocation)
						{
							// Only the first matching file is removed, even if more than one share
							// the name and location.
							success = removeSingleTrack(track.Index);
							break;
						}//end if found file

					}//end if found file
				}//end for

			}//end try

			catch(System.Exception)
			{
			}//end catch exception

			return success;
		}//end remove single track

		/// <summary>
		/// Called by iTunes on a COM thread. It only enqueues the change so that the COM callback
		/// returns fast.
		/// </summary>
		public void DatabaseChangedEventHandler(object deletedObjects, object changedObjects)
		{		
			AddiTunesChangedItem(new DBChangedItem(deletedObjects,changedObjects));
		}//end DatabaseChangedEventHandler


		//Add Database change event to queue
		private void AddiTunesChangedItem(DBChangedItem newDatabaseChange)
		{
			//Add the item to the queue in order for other thread to process item asynchrously
			//*********************Shared Buffer
			lock(iTunesChangedQueue.SyncRoot)
			{
				//Add the change object to the shared queue for processing
				iTunesChangedQueue.Enqueue(newDatabaseChange);
			}//end lock for buffer

			//Set the event so the database thread will wake and process queue
			dbChanged.Set();
		}//end AddiTunesChangedItem

		//Records track changes made by the user through this application so they
		//can be told apart from changes made by other applications.
		private void AddLocalChangedItem(iTunesLib.IITTrack track, bool deleted)
		{
			//Create a Structure to hold only the minimum amout of data needed
			//also have ability to differentiate between deleted tracks
			DBChangedItemStruct localTrackChange = new DBChangedItemStruct();

			localTrackChange.databaseID = track.TrackDatabaseID;
			localTrackChange.sourceID = track.sourceID;
			localTrackChange.playlistID = track.playlistID;
			localTrackChange.trackID = track.trackID;
			localTrackChange.deleted = deleted;

			//cross critical section
			lock(localChangedList.SyncRoot)
			{
				localChangedList.Add(localTrackChange);
			}//end lock for getting a copy
		}//end AddLOcalChangedItem


		//Helper class used to sort the collection by trackID
		private class SortByTrackID : IComparer
		{

			public int Compare(object x, object y )
			{

				//Cast both objects to a track id
				DBChangedItemStruct tID1 = (DBChangedItemStruct)x;
				DBChangedItemStruct tID2 = (DBChangedItemStruct)y;

				//compare the track ids
				return tID1.trackID.CompareTo(tID2.trackID);

			}//end Compare

		}//end class SortByTrackID

		//Helper class used to search the collection by trackID
		private class CompareByTrackID : IComparer
		{

			public int Compare(object x, object y )
			{
				//Cast the object to a track change, i.e unboxing value types
				DBChangedItemStruct tID1 = (DBChangedItemStruct)x;

				//compare the track id with the searched id
				return tID1.trackID.CompareTo(y);

			}//end Compare

		}//end class CompareByTrackID

		//Watches iTunes channels for any changes to database
		private void iTunesWorkerThread(Object stateInfo)
		{
			//flag if long loop without any changes occurred
			bool checkEnabled = false;

			//Keep checking iTunes for new changes
			while(true)
			{
				//check for in coming database changes
				if(dbChanged.WaitOne(1000,false))
				{
					//while there are changes in the buffer, process them and discard
					while(iTunesChangedQueue.Count > 0)
					{
						//Create a reference to the change
						DBChangedItem changed;

						//*************Critical section, make a copy then process to save time
						lock(iTunesChangedQueue.SyncRoot)
						{
							//Get the object from the changed array
							changed = (DBChangedItem)iTunesChangedQueue.Dequeue();
						}//end lock
						
						//Method compares iTunes received object to an internal list of
						//local changes made by the current user. If these object to not
						//match then we know the changes are made to the database by another
						//user. In this case it returns false so that the library gets
						//reloaded on the next timeout.
						if(processiTunesObject(changed) == false)
						{
							//flag the reload of the library
							checkEnabled = true;
							// One unknown change is enough to need a reload, so the rest of the
							// queue is left for the clear step below.
							break;
						}//end if processing database object returns false

					}//end while

				}//end if iTunesBuffer event waiting
				else
				{
					//Check to see if thread should be enabled:
					//1. checkEnabled flag is set for previous false condotion instance
					//2. or There are database changes AND there are none local changes
					if(checkEnabled == true || 
						(iTunesChangedQueue.Count != 0 && localChangedList.Count == 0))
					{
						//Clear the local changes list to prevent array from getting large
						lock(localChangedList.SyncRoot)
						{
							// Entries that were never matched are dropped here, so a reload starts
							// with an empty list of local changes.
							localChangedList.Clear();
						}//end lock for adding change

						lock(iTunesChangedQueue.SyncRoot)
						{
							// Changes still queued are covered by the full reload, so they are
							// discarded.
							iTunesChangedQueue.Clear();
						}//end lock iTunesBuffer

						//Call the eventhandler to notify of a change to the database.
						//Reset flag so we wont always call the on Change library method
						if(OnLibraryChanged != null)
							OnLibraryChanged();

						// Reset so the next timeout does not start another reload unless a new
						// unknown change arrives.
						checkEnabled = false;
					}//end if program enabled checks

				}//end else no database changes on timer

			}//end while running iTunes watch thread
		}//end watchiTunesLibrary n seperate thread

		//compares objects received from iTunes COM with internal library to see
		//if thr received object is user modified or made by another application
		//Returns false if database object was made by another application and
		//local library does not match, causing need for total library reload
		//Method retyurn true if object was made from local library and
		//eliminates the need for a library reload.
		private bool processiTunesObject(DBChangedItem changed)
		{
			// If the payload is not a 2D object array, the cast gives null and that part is
			// skipped.
			object[,] deletedObjects = changed.deletedObjects as object[,];
			object[,] changedObjects = changed.changedObjects as object[,];
			// If not connected this stays -1, which matches no playlist, so every change is
			// ignored as known.
			int playlistId	= -1;

			//Get the playlist id used to VERIFY that we know of changes made to iTunes obj
			if(iTunesApp != null)
				playlistId = iTunesApp.LibraryPlaylist.playlistID;

			//Check the deleted changes to database if any exists
			if(deletedObjects != null)
			{
				//Objects are a two dimensional array of four ids so we enumerate all objects
				for(int i = 0; i < deletedObjects.Length / 4; i++)
				{
					// Each row holds four ids in the order source, playlist, track, database.
					// Length / 4 gives the row count, so 3 rows give Length 12.
					int sourceID		= (int)deletedObjects[i,0];
					int iplaylistID		= (int)deletedObjects[i,1];
					int trackID			= (int)deletedObjects[i,2];
					int tDatabaseID		= (int)deletedObjects[i,3];

					//verify we are only looking at the library playlist from db
					if(playlistId == iplaylistID)
					{
						//verify that this refers to a track but don't get it
						if((CheckForValidTrack(sourceID,iplaylistID,trackID,tDatabaseID,true) == true))
						{
							//get the local change based on id
							if(SearchLocalChanges(sourceID, iplaylistID, trackID, tDatabaseID, true) == false)
							{
								//object was not found and num tracks will not match	
								return false;
							}//end if search local changes returns false
						}//end if track is valid

					}//end if searching the library playlist

				}//end for

			}//end if deleted Objects

			//again very similar functionality for added changed object
			//Check changed objects and check for new move,adds
			if(changedObjects != null)
			{
				//Objects are a two dimensional array of four ids so we enumerate all objects
				for(int i = 0; i < changedObjects.Length / 4; i++)
				{
					// Same layout as deleted rows. These rows cover tracks that were added or
					// modified.
					int sourceID		= (int)changedObjects[i,0];
					int iplaylistID		= (int)changedObjects[i,1];
					int trackID			= (int)changedObjects[i,2];
					int tDatabaseID		= (int)changedObjects[i,3];

					//verify we are only looking at the library playlist from db
					if(playlistId == iplaylistID)
					{
						//verify that this refers to a valid track
						if((CheckForValidTrack(sourceID,iplaylistID,trackID,tDatabaseID,false) == true))
						{
							// A changed track that is valid but has no matching local record was
							// changed by another application.
							if(SearchLocalChanges(sourceID, iplaylistID, trackID, tDatabaseID, false) == false)
							{
								//object was not found and num tracks will not match	
								return false;
							}//end if search local changes returns false
						}//end if track is valid

					}//end if searching the library playlist

				}//end for

			}//end if changed Objects

			//if we make it here all the objects that were received from the database are 
			//recognized as user made changes, so return true
			return true;
		}//end processiTunesObject

		//Verifies that the ids of a change refer to a valid track. For deleted changes
		//only the track id and track database id are checked, for other changes the
		//track is looked up in iTunes and its file must exist.
		private bool CheckForValidTrack(int sID, int pID, int tID, int dID, bool deletedChange)
		{
			// Returns false for non-track objects or missing files, so processiTunesObject ignores
			// them and asks for no reload.
			bool IsValidTrack = false;

			if(deletedChange == true)
			{
				//means all id's are valid
				//only trackID and databaseID are of importance
				if(tID != 0 && dID != 0)
					IsValidTrack = true;
			}//end if deletedChange
			else
			{
				// A track deleted since the change, or a connection already closed, throws here;
				// such a change is no valid track.
				try
				{
					//just verify that the track actually exists in expensive search
					iTunesLib.IITObject obj = iTunesApp.GetITObjectByID(sID, pID, tID, dID);

					//verify track and tracks database ids are intact to make sure that the IITObject
					//item passed to us from database is a track and not a playlist or source.
					if(obj.trackID != 0 && obj.TrackDatabaseID != 0)
					{
						// obj.Index is 1-based, matching the Tracks collection.
						iTunesLib.IITTrack trk = iTunesApp.LibraryPlaylist.Tracks[obj.Index];
					
						if(trk.Kind == ITTrackKind.ITTrackKindFile)
						{
							iTunesLib.IITFileOrCDTrack fTrk = (iTunesLib.IITFileOrCDTrack)trk;

							//Verify that the file exists on the device to verify track is valid and not 
							//removed. Meaning the were multiple changes to the event against the same track
							if(fTrk.Location != null)
								IsValidTrack = OrgGlobals.fileExists(fTrk.Location);
						}//end if trk is a file track

					}//end if track is valid
				}//end try
				catch(System.Exception)
				{
				}//end catch exception
			}//end else

			// A deleted change cannot be looked up in iTunes, so only nonzero ids are checked for
			// it.
			return IsValidTrack;
		}//end PermNotFoundTrack

		//Method used to verify change(delete or add actions) is real or was made in iTunes
		private bool SearchLocalChanges(int sID, int pID, int tID, int dID, bool deleted)
		{
			bool foundLocalTrack = false;
			// Holds a BinarySearch result; a negative value means no entry with this track id.
			int trackLocation = -1;

			//use the sort and compare class for static members for ints
			SortByTrackID eSortByID = new SortByTrackID();
			// Uses a sort and a search comparer on trackID alone, so if two entries share a track
			// id either may be found.
			CompareByTrackID eCompByID = new CompareByTrackID();

			DBChangedItemStruct potentialTrack;

			// Sorting, searching and removing happen under one lock because the add and remove
			// threads append to this list.
			lock(localChangedList.SyncRoot)
			{
				//sort the local changed list by track id
				localChangedList.Sort(eSortByID);

				//search the local changed list
				if((trackLocation = localChangedList.BinarySearch(tID, eCompByID)) >= 0)
				{
					// Each local record is consumed once, so a second event for the same id is
					// treated as unknown.
					potentialTrack = (DBChangedItemStruct)localChangedList[trackLocation];

					//verify sourceID and dataBase ID match in order
					//to confirm that the track was really added
					if(potentialTrack.sourceID == sID && potentialTrack.databaseID == dID && 
						potentialTrack.deleted == deleted)
					{
						//set return to true and clear the track from the local list
						foundLocalTrack = true;
						// Removing the match keeps the list small and stops an old record from
						// excusing a later change made elsewhere.
						localChangedList.RemoveAt(trackLocation);
					}//end if db and source id match

				}//end if track is found 
			}//end lock for getting a copy

			// False causes a full reload. This is what happens when iTunes reports a change that
			// has no matching local record.
			return foundLocalTrack;
		}//end verifyDatabaseObject
	}//end class iTunes
}//end namespace

using System.Threading;
using System.Windows.Forms;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Passes requests from the UI form to the worker threads that act on iTunes.
	/// </summary>
	public class iTOrganize : iTOrgCore
	{
		/// <summary>
		/// Shared with the UI form, which passes it on to every worker thread so a thread can
		/// signal that the library changed.
		/// </summary>
		private AutoResetEvent						libChanged = null;
		private Form1.iTunesLibChangedHandler		reloadLibNotify = null;
		Form1 mainForm = null;
		iTunes itunes = null;

		/// <summary>
		/// The watch callback goes to the iTunes wrapper, so changes made outside this tool can ask
		/// the form for a reload.
		/// </summary>
		public iTOrganize(AutoResetEvent libChangedForm, Form1 form, Form1.iTunesLibChangedHandler reloadLib)
		{
			
			//pass in a callback method for reloading library on callback
			reloadLibNotify = reloadLib;

			//set local autoResetEvent to signal UI form that library changed
			libChanged = libChangedForm;

			//set local value of main Form1 object
			mainForm = form;

			//Contact the iTunes Library
			itunes = new iTunes(reloadLibNotify);
		}//end contructor****************

		//Connect to the iTunes Library
		public void ConnectiTunesLibrary()
		{
			//Contact the iTunes Library if not yet connected
			if(itunes == null)
			{
				// close() releases the COM object but does not set this field to null, so this
				// branch runs only if the field was never set.
				itunes = new iTunes(reloadLibNotify);
			}
		}//end connectiTunesLibrary**************************************

		public void CloseiTunesConnection()
		{
			//Release itunes from the COM if connected
			if(itunes != null)
			{
				itunes.close();
			}
		}//end closeiTunesConnection

//*********************BELOW ARE REQUESTS FROM UI FORM
		//main driver functions*****************************
		//*********************Add iTunes Files 
		public void AddiTunesFiles(IWaitCallback wait, ListView lv)
		{
			// Each request starts its own thread and returns at once. Progress and abort go
			// through the IWaitCallback.
			if(itunes == null)
			{
				//Connect to iTunesLibrary
				ConnectiTunesLibrary();
			}//iTunes is null

			//start thread for adding files to iTunes
			AddTracksThread addTracksThread = new AddTracksThread(this,wait,lv,itunes,libChanged,mainForm);

			//Start adding the tracks to iTunes
			addTracksThread.Start();
		}//AddiTunesFiles

		//Remove Tracks from iTunes**********************
		public void RemoveTracks(IWaitCallback wait, ListView lv)
		{
			if(itunes == null)
			{
				ConnectiTunesLibrary();
			}

			//start remove thread, passes in the method to call library changed event
			RemoveTracksThread removeTracksThread = new RemoveTracksThread(this,wait,lv,itunes,libChanged,false,mainForm);

			//Start removing tracks from Library
			removeTracksThread.Start();
		}//end RemoveTracks*****************


		//Delete Tracks from iTunes and External Location ***********
		public void DeleteTracks(IWaitCallback wait, ListView lv)
		{
			if(itunes == null)
			{
				ConnectiTunesLibrary();
			}

			//start thread for deleting tracks from iTunes Library and External Location
			RemoveTracksThread removeTracksThread = new RemoveTracksThread(this,wait,lv,itunes,libChanged,true,mainForm);

			//Start removing tracks from Library and External Location
			removeTracksThread.Start();
		}//end deleteTracks************
		
		//Moving tracks
		public void MoveTracks(IWaitCallback wait, string dir, string tracksToMove)
		{
			if(itunes == null)
			{
				ConnectiTunesLibrary();
			}

			// The move thread is given the destination directory and a string of tracks instead of
			// the ListView.
			MoveTracksThread moveThread = new MoveTracksThread(this, wait, itunes, libChanged, dir, tracksToMove, mainForm);

			moveThread.Start();
		}//end moving tracks
		
		//Loading the Library
		public void LoadLibrary(IWaitCallback wait)
		{
			if(itunes == null)
			{
				ConnectiTunesLibrary();
			}

			//Start loading the music library to local members
			LoadiTunesLibThread loadThread = new LoadiTunesLibThread(this, wait, itunes, libChanged, mainForm);

			// Fills this object's directory collection from iTunes on a worker thread, so the UI
			// stays responsive while loading.
			loadThread.Start();
		}//end LoadLibrary

		//Removing/Deleting directories.
		public void DeleteDirectories(IWaitCallback wait, ListView lv)
		{
			if(itunes == null)
			{
				ConnectiTunesLibrary();
			}

			//Start deleting the supplied directories in thread.
			RemoveDirectoriesThread removeDirectoriesThread = new RemoveDirectoriesThread(this,wait,lv,itunes,libChanged,true,mainForm);

			//Start removing/deleting directories
			removeDirectoriesThread.Start();
		}//end Deletedirectories

		public void RemoveDirectories(IWaitCallback wait, ListView lv)
		{
			if(itunes == null)
			{
				ConnectiTunesLibrary();
			}

			//Start removing the supplied directories in thread.
			RemoveDirectoriesThread removeDirectoriesThread = new RemoveDirectoriesThread(this,wait,lv,itunes,libChanged,false,mainForm);

			//Start removing directories
			removeDirectoriesThread.Start();
		}//RemoveDirectories
	}//end class iTOrganize*****************
}//end namespace

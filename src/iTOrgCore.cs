using System;
using System.Collections;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Holds the collection of directories and their tracks.
	/// </summary>
	public class iTOrgCore
	{
		/// <summary>
		/// Kept sorted by directory location so lookups can binary search; every method that reads
		/// or writes it re-sorts it first while holding its SyncRoot lock.
		/// </summary>
		ArrayList libraryCollection = new ArrayList();
		
		//constructor
		public iTOrgCore()
		{
		}

		//find directory from library collection**********************************
		public int FindDirectory(string dirLocation)
		{
			// Follows BinarySearch: a negative result means not found, and its bitwise complement
			// is where the location would be inserted.
			int dirIndex = 0;

			//Create the Comparator class
			CompareByLocationClass ecomparer = new CompareByLocationClass();
		
			//Create The SortByLocationClass
			SortByLocationClass sortClass = new SortByLocationClass();
			
			//**************Critical Section Library Collection
			lock(libraryCollection.SyncRoot)
			{
				//Sort the Library and search for file
				//BinarySearch a sorted ArrayList
				libraryCollection.Sort(sortClass);
				// The key is a plain path string and not a directoryInfo, so the comparer compares
				// the element's dirLocation with y.ToString().
				dirIndex = libraryCollection.BinarySearch(dirLocation,ecomparer);
			}//end lock for libraryCollection

			return dirIndex;
		}//end FindLibrary

		public bool AddDirectory(directoryInfo dir, int dirIndex)
		{
			bool success = false;

			//Create a new SortByLocationClass object and this pass it to sort library
			SortByLocationClass eSort = new SortByLocationClass();
			
			//Create the Comparator class
			CompareByLocationClass ecomparer = new CompareByLocationClass();
					
			//**************Critical Section Library Collection
			lock(libraryCollection.SyncRoot)
			{
				//Sort the Library and search for file
				//BinarySearch a sorted ArrayList
				libraryCollection.Sort(eSort);

				// A caller with an index from FindDirectory replaces that entry in place, so
				// success stays false even though the directory is stored.
				if(dirIndex != -1)
				{
					// The index refers to the order after sorting, so it has to come from
					// FindDirectory with no other change in between.
					libraryCollection[dirIndex] = dir;
				}
				else if(libraryCollection.BinarySearch(dir.dirLocation,ecomparer) < 0)
				{
					// A path that differs only in case or separator counts as a duplicate and is
					// not added. Appending at the end is fine because the next call re-sorts.
					libraryCollection.Add(dir);
					success = true;
				}
			} //end lock libraryCollection

			//return true on success
			return success;
		}//end AddLibrary
		
		/// <summary>
		/// Wraps a bare path in an empty directoryInfo, with no tracks and userAdded left false.
		/// </summary>
		public bool AddDirectory(string dirLocation)
		{
			directoryInfo newDir = new directoryInfo();

			newDir.dirLocation = dirLocation;

			return AddDirectory(newDir,-1);
		}

		public bool AddDirectory(directoryInfo dir)
		{
			//use the default of -1 (user added directory)
			return AddDirectory(dir,-1);
		}

		public bool RemoveDirectory(string dirLocation)
		{
			int dirIndex = -1;
			bool success = false;
			//locate the library in the library collection and remove it.

			//Create a new comparator class object
			CompareByLocationClass ecomparer = new CompareByLocationClass();
			
			//Initialize a SortByLocationClass instance
			SortByLocationClass eSort = new SortByLocationClass();
			
			//**************Critical Section Library Collection
			lock(libraryCollection.SyncRoot)
			{
				//Sort the Library and search for file
				//BinarySearch a sorted ArrayList
				libraryCollection.Sort(eSort);
				// Paths are matched ignoring case and '/' versus '\', so "C:/Music" removes
				// "c:\music".
				if((dirIndex = libraryCollection.BinarySearch(dirLocation,ecomparer)) >= 0)
				{
					//remove the library at the index
					libraryCollection.RemoveAt(dirIndex);
					success = true;
				}
			}//end lock for libraryCollection

			return success;
		}//end RemoveLibrary

		public bool RemoveDirectory(int index)
		{
			bool success = false;

			//Initialize a SortByLocationClass instance
			SortByLocationClass eSort = new SortByLocationClass();

			//************************************Critical Section
			lock(libraryCollection.SyncRoot)
			{
				// Sorting before RemoveAt makes the index mean the same sorted position that
				// FindDirectory returned.
				libraryCollection.Sort(eSort);

				// A negative index, such as a failed search result, is turned away, but an index
				// at or past Count still throws ArgumentOutOfRangeException.
				if(index >= 0)
				{
					libraryCollection.RemoveAt(index);
					success = true;
				}
				else
					success = false;
				
			} //end lock for libraryCollection

			return success;
		}//end RemoveLibrary*************************************************

		public directoryInfo GetDirectory(int dirIndex)
		{
			directoryInfo dInfo;

			//Initialize a SortByLocationClass instance
			SortByLocationClass eSort = new SortByLocationClass();

			//*****************************************Critical Section
			lock(libraryCollection.SyncRoot)
			{
				//First sort the Library
				libraryCollection.Sort(eSort);

				// A negative index gives null and is not treated as an error, so callers can pass
				// a FindDirectory result straight in.
				if(dirIndex >= 0)
				{
					//return the directory object
					dInfo = (directoryInfo)(libraryCollection[dirIndex]);
				}//end if
				else
				{
					//return null for an invalid index
					dInfo = null;
				}//end else
			} //end lock for libraryCollection

			//return the appropriate directory info object
			return dInfo;
		} //end GetLibraryObject

		/// <summary>
		/// The directoryIndex must come from FindDirectory. Only the directory's own track list
		/// gets sorted here, not the directory collection.
		/// </summary>
		public int FindTrack(int directoryIndex, string trackLocation)
		{
			int foundIndex = -1;

			//Create a comparator
			CompareByTrackLocation cByLocation = new CompareByTrackLocation();

			//Create a track sort class
			SortByTrackLocation sByLocation = new SortByTrackLocation();

			directoryInfo dirInfo;

			//********** Critical Section Library
			lock(libraryCollection.SyncRoot)
			{
				// A negative directory index returns -1. A negative result from the track search
				// is the BinarySearch complement.
				if(directoryIndex >= 0)
				{
					//get a reference to the directory object
					dirInfo = (directoryInfo)(libraryCollection[directoryIndex]);

					//Sort the directory info
					//Directory not sorted need to do it on the fly just before searching
					dirInfo.trkInfo.Sort(sByLocation);

					//Find the index of the desired track in the array
					foundIndex = dirInfo.trkInfo.BinarySearch(trackLocation,cByLocation);
				}//end if directoryIndex negative
			} //end lock for library object

			//return the index
			return foundIndex;
		}//end FindTrack

		public int GetDirCount()
		{
			int count;

			//*********************************Critical Section
			lock(libraryCollection.SyncRoot)
			{
				// Read under the lock so the count agrees with a sort or removal happening on a
				// worker thread.
				count = libraryCollection.Count;
			}//end lock for libraryCollection

			return count;
		}//end iTunes count

		public void ClearLibraryCollection()
		{
			//****************************Critical Section Library****
			lock(libraryCollection.SyncRoot)
			{
				libraryCollection.Clear();
			} //end lock for library
		}//end clear library collection
	}
}

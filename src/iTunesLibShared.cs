using System;
using System.Collections;
using System.IO;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Class used to encapsulate the information of a single track
	/// </summary>
	public class trackInfo
	{
		public string	songName;			//track Name
		public string	artist;				//Artist Name in track
		public string	location;			//Location of the file on disk
		public string	dateAdded;			//Date added to iTunes Library
		public string	playTime;			//Play time of track
		public string	kind;				//iTunes kind of track
		public string	album;				//album name for track
		public int		size;				//track size
		/// <summary>
		/// A decimal string of the iTunes trackID, used as the primary key.
		/// </summary>
		public string	trackID;			//trackID in iTunes for this track. Also used for primary key
		public int		playedCount;		//Number of times track has been played in iTunes
		public int		bitRate;			//Track Bitrate
		public string	genre;				//track genre
		public string	format;				//the format of the track(.mp3, .wav, etc)
		/// <summary>
		/// A string of a 1-based iTunes index, so a COM Tracks collection takes it as it is, with
		/// no -1.
		/// </summary>
		public string	iTunesIndex;		//Track iTunes index.
	}//end class trackInfo

	//Encapsulation for Directory object that holds trackInfo objects
	public class directoryInfo
	{
		public string	dirLocation;
		/// <summary>
		/// True only for directories the user added that may not be in the library yet.
		/// AddDirectory(string) leaves it false.
		/// </summary>
		public bool		userAdded;			//to determine whether directory was added by user or existing in library

		/// <summary>
		/// Holds trackInfo objects only. FindTrack sorts it by location just before each search.
		/// </summary>
		public ArrayList trkInfo = new ArrayList();
	}//end class directoryInfo

	//*************************************************
	/// <summary>
	/// Class used for finding a track object in a directory's track collection
	/// </summary>
	public class CompareByTrackLocation : IComparer 
	{
		/// <summary>
		/// x is always a list element and y is the searched path string. The two sides differ in
		/// type, so this comparer is for BinarySearch only and must not be used to sort.
		/// </summary>
		public int Compare(object x, object y )
		{
			//Cast the track object in the Library from the collection of tracks
			trackInfo tInfoLib = (trackInfo)x;

			//normalize the path separators and compare ignoring case
			return String.Compare(tInfoLib.location.Replace('/','\\'),y.ToString().Replace('/','\\'),true);	

		}//end Compare

		
	}//end class CompareByTrackLocation

	//*****************************************************
	/// <summary>
	/// Helper Class used for sorting a collection of traks in a directory
	/// </summary>
	public class SortByTrackLocation : IComparer 
	{
		/// <summary>
		/// Must give the same order as CompareByTrackLocation, meaning the same separator
		/// replacement and ignoring case. Otherwise BinarySearch misses items.
		/// </summary>
		public int Compare(object x, object y )
		{
			//Get the trackInfo objects from the supplied objects
			trackInfo xTrackInfo = (trackInfo)x;
			trackInfo yTrackInfo = (trackInfo)y;

			return String.Compare(xTrackInfo.location.Replace('/','\\'),yTrackInfo.location.Replace('/','\\'),true);	

		}//end Compare

		
	}//end class SortByLocation

	/// <summary>
	/// Class used to sort library collection, note this class is different in that
	/// it sorts a directoryInfo object while the above SortByTrackLocation class sorts a trackInfo object
	/// </summary>
	/// 

	//*************************Sort By directory
	public class SortByLocationClass : IComparer
	{

		/// <summary>
		/// Must match CompareByLocationClass exactly, or BinarySearch on the sorted collection
		/// stops finding directories.
		/// </summary>
		public int Compare(object x, object y )
		{
			//Get the DirectoryInfo objects from the supplied objects
			directoryInfo xDirInfo = (directoryInfo)x;
			directoryInfo yDirInfo = (directoryInfo)y;

			//normalize the path separators and compare ignoring case
			return String.Compare(xDirInfo.dirLocation.Replace('/','\\'),yDirInfo.dirLocation.Replace('/','\\'),true);	

		}//end Compare

		
	}//end class SortByLocation

	/// <summary>
	/// Helper class used for locating a directoryInfo object from the collection
	/// </summary>
	/// 

	//*************************Compare by Directory
	public class CompareByLocationClass : IComparer 
	{
		/// <summary>
		/// Used only for searching. y is the key path, taken through ToString(), so it must not be
		/// a directoryInfo.
		/// </summary>
		public int Compare(object x, object y )
		{
			//Cast to DirectoryInfo object from x
			directoryInfo xDirInfo = (directoryInfo)x;

			//normalize the path separators and compare ignoring case
			return String.Compare(xDirInfo.dirLocation.Replace('/','\\'),y.ToString().Replace('/','\\'),true);	

		}//end Compare

		public CompareByLocationClass()
		{
		}
	}//end class CompareByLocation
}//end namespace

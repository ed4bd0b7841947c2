// STAND-IN for the iTunes COM library (iTunesLib). iTunes can't run here, so this keeps the
// library in a plain text file, one track a line, tab-separated: location, name, artist, album,
// genre (a missing field stays null). The file is ITUNES_LIBRARY, else
// "iTunes/iTunes Library.txt" in the user's Music folder, made empty when missing. Only the
// members that iTOrganize calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace iTunesLib
{
	public enum ITTrackKind
	{
		ITTrackKindFile = 1
	}

	public enum ITPlaylistSearchField
	{
		ITPlaylistSearchFieldSongNames = 5
	}

	/// <summary>
	/// Each argument is an object[n,4] with a row of source, playlist, track and database id for
	/// each object.
	/// </summary>
	public delegate void _IiTunesEvents_OnDatabaseChangedEventEventHandler(object deletedObjectIDs, object changedObjectIDs);

	public interface IITObject
	{
		string Name { get; }
		int Index { get; }
		int sourceID { get; }
		int playlistID { get; }
		int trackID { get; }
		int TrackDatabaseID { get; }
	}

	public interface IITTrack : IITObject
	{
		ITTrackKind Kind { get; }
		string Artist { get; }
		string Album { get; }
		string Genre { get; }
		int Size { get; }
		DateTime DateAdded { get; }
		string Time { get; }
		string KindAsString { get; }
		int PlayedCount { get; }
		int BitRate { get; }
		void Delete();
	}

	public interface IITFileOrCDTrack : IITTrack
	{
		string Location { get; }
	}

	public interface IITTrackCollection : IEnumerable
	{
		int Count { get; }
		IITTrack this[int index] { get; }
	}

	public interface IITOperationStatus
	{
		bool InProgress { get; }
		IITTrackCollection Tracks { get; }
	}

	public interface IITLibraryPlaylist
	{
		int playlistID { get; }
		IITTrackCollection Tracks { get; }
		IITOperationStatus AddFile(string filePath);
		IITTrackCollection Search(string searchText, ITPlaylistSearchField searchFields);
	}

	public interface iTunesApp
	{
		IITLibraryPlaylist LibraryPlaylist { get; }
		IITObject GetITObjectByID(int sourceID, int playlistID, int trackID, int databaseID);
		event _IiTunesEvents_OnDatabaseChangedEventEventHandler OnDatabaseChangedEvent;
	}

	/// <summary>
	/// The application and its library playlist. Changes are told through OnDatabaseChangedEvent
	/// half a second later on the watch thread, never inside the call that made them.
	/// </summary>
	public class iTunesAppClass : iTunesApp, IITLibraryPlaylist
	{
		private const int SOURCE_ID = 1;
		private const int LIBRARY_ID = 1;
		private const int EVENT_DELAY = 500;

		private readonly object sync = new object();
		private readonly string file;
		private List<Track> tracks = new List<Track>();
		private string lastText = "";
		private int lastID = 0;
		private readonly List<object[]> pending = new List<object[]>();

		public event _IiTunesEvents_OnDatabaseChangedEventEventHandler OnDatabaseChangedEvent;

		public iTunesAppClass()
		{
			file = Environment.GetEnvironmentVariable("ITUNES_LIBRARY");
			if(String.IsNullOrEmpty(file))
				file = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "iTunes"), "iTunes Library.txt");
			if(!File.Exists(file))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
				File.WriteAllText(file, "");
			}
			ReadFile(false);

			Thread watch = new Thread(new ThreadStart(Watch));
			watch.IsBackground = true;
			watch.Start();
		}

		public IITLibraryPlaylist LibraryPlaylist
		{
			get { return this; }
		}

		public int playlistID
		{
			get { return LIBRARY_ID; }
		}

		public IITTrackCollection Tracks
		{
			get { lock(sync) { return new TrackCollection(tracks); } }
		}

		public IITObject GetITObjectByID(int sourceID, int playlistID, int trackID, int databaseID)
		{
			lock(sync)
			{
				foreach(Track t in tracks)
				{
					if(sourceID == SOURCE_ID && playlistID == LIBRARY_ID && t.trackID == trackID && t.TrackDatabaseID == databaseID)
						return t;
				}
			}
			return new Track(this, null, 0);
		}

		/// <summary>
		/// Adds the file as it is named; a file already in the library gives its track again.
		/// </summary>
		public IITOperationStatus AddFile(string filePath)
		{
			if(!File.Exists(filePath))
				throw new FileNotFoundException("iTunes could not add the file", filePath);

			Track track;
			lock(sync)
			{
				track = tracks.Find(delegate(Track t) { return t.Location == filePath; });
				if(track == null)
				{
					track = new Track(this, new string[] { filePath, Path.GetFileNameWithoutExtension(Track.FileName(filePath)) }, ++lastID);
					tracks.Add(track);
					WriteFile();
					Tell(new List<Track>(), new List<Track> { track });
				}
			}
			return new OperationStatus(new TrackCollection(new List<Track> { track }));
		}

		public IITTrackCollection Search(string searchText, ITPlaylistSearchField searchFields)
		{
			lock(sync)
			{
				return new TrackCollection(tracks.FindAll(delegate(Track t)
					{ return t.Name != null && t.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0; }));
			}
		}

		internal int IndexOf(Track track)
		{
			lock(sync)
			{
				return tracks.IndexOf(track) + 1;
			}
		}

		internal void Delete(Track track)
		{
			lock(sync)
			{
				if(tracks.Remove(track))
				{
					WriteFile();
					Tell(new List<Track> { track }, new List<Track>());
				}
			}
		}

		//Queues the change to be told after EVENT_DELAY on the watch thread
		private void Tell(List<Track> deleted, List<Track> changed)
		{
			pending.Add(new object[] { DateTime.UtcNow.AddMilliseconds(EVENT_DELAY), Rows(deleted), Rows(changed) });
		}

		private static object[,] Rows(List<Track> list)
		{
			object[,] rows = new object[list.Count, 4];
			for(int i = 0; i < list.Count; i++)
			{
				rows[i, 0] = list[i].sourceID;
				rows[i, 1] = list[i].playlistID;
				rows[i, 2] = list[i].trackID;
				rows[i, 3] = list[i].TrackDatabaseID;
			}
			return rows;
		}

		//Watches the file for changes by other programs and tells the changes that are due
		private void Watch()
		{
			while(true)
			{
				Thread.Sleep(100);
				List<object[]> due;
				lock(sync)
				{
					try
					{
						if(File.ReadAllText(file) != lastText)
							ReadFile(true);
					}//end try
					catch(IOException)
					{
					}//end catch while another program writes

					due = pending.FindAll(delegate(object[] p) { return (DateTime)p[0] <= DateTime.UtcNow; });
					pending.RemoveAll(delegate(object[] p) { return due.Contains(p); });
				}//end lock

				_IiTunesEvents_OnDatabaseChangedEventEventHandler handler = OnDatabaseChangedEvent;
				foreach(object[] change in due)
				{
					if(handler != null)
						handler(change[1], change[2]);
				}
			}//end while
		}//end Watch

		//Reads the file: a known location keeps its track and ids, a new one is a changed row, a
		//location gone is a deleted row
		private void ReadFile(bool tell)
		{
			lastText = File.ReadAllText(file);
			List<Track> old = new List<Track>(tracks);
			List<Track> added = new List<Track>();
			List<Track> read = new List<Track>();

			foreach(string line in lastText.Split('\n'))
			{
				string[] fields = line.TrimEnd('\r').Split('\t');
				if(fields[0].Length == 0)
					continue;

				Track track = old.Find(delegate(Track t) { return t.Location == fields[0]; });
				if(track == null)
				{
					track = new Track(this, fields, ++lastID);
					added.Add(track);
				}
				else
				{
					old.Remove(track);
					track.fields = fields;
				}
				read.Add(track);
			}//end foreach

			tracks = read;
			if(tell && added.Count + old.Count > 0)
				Tell(old, added);
		}//end ReadFile

		private void WriteFile()
		{
			StringBuilder text = new StringBuilder();
			foreach(Track t in tracks)
				text.Append(String.Join("\t", new string[] { t.Location, t.Name, t.Artist, t.Album, t.Genre }) + "\n");
			lastText = text.ToString();
			File.WriteAllText(file, lastText);
		}
	}//end class iTunesAppClass

	internal class Track : IITFileOrCDTrack
	{
		private readonly iTunesAppClass app;
		private readonly int id;
		private readonly DateTime added = DateTime.Now;
		internal string[] fields;

		internal Track(iTunesAppClass app, string[] fields, int id)
		{
			this.app = app;
			this.fields = fields;
			this.id = id;
		}

		private string Field(int i)
		{
			return (fields == null || fields.Length <= i || fields[i].Length == 0) ? null : fields[i];
		}

		public string Location { get { return Field(0); } }
		public string Name { get { return Field(1); } }
		public string Artist { get { return Field(2); } }
		public string Album { get { return Field(3); } }
		public string Genre { get { return Field(4); } }
		public int Index { get { return id == 0 ? 0 : app.IndexOf(this); } }
		public int sourceID { get { return id == 0 ? 0 : 1; } }
		public int playlistID { get { return id == 0 ? 0 : app.playlistID; } }
		public int trackID { get { return id; } }
		public int TrackDatabaseID { get { return id; } }
		public ITTrackKind Kind { get { return ITTrackKind.ITTrackKindFile; } }
		public int Size { get { return File.Exists(Location) ? (int)new FileInfo(Location).Length : 0; } }
		public DateTime DateAdded { get { return added; } }
		public string Time { get { return ""; } }
		public string KindAsString { get { return Path.GetExtension(FileName(Location)).TrimStart('.').ToUpper() + " audio file"; } }
		public int PlayedCount { get { return 0; } }
		public int BitRate { get { return 0; } }

		//The code names files with '\\', which is no separator to Path here
		internal static string FileName(string path)
		{
			return path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
		}

		public void Delete()
		{
			app.Delete(this);
		}
	}//end class Track

	internal class TrackCollection : IITTrackCollection
	{
		private readonly List<Track> tracks;

		internal TrackCollection(List<Track> list)
		{
			tracks = new List<Track>(list);
		}

		public int Count { get { return tracks.Count; } }

		//1-based, as in iTunes
		public IITTrack this[int index] { get { return tracks[index - 1]; } }

		public IEnumerator GetEnumerator()
		{
			return tracks.GetEnumerator();
		}
	}//end class TrackCollection

	internal class OperationStatus : IITOperationStatus
	{
		private readonly IITTrackCollection tracks;

		internal OperationStatus(IITTrackCollection added)
		{
			tracks = added;
		}

		public bool InProgress { get { return false; } }
		public IITTrackCollection Tracks { get { return tracks; } }
	}//end class OperationStatus
}

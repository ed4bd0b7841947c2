/*
 * Runs each library job end to end against a fresh Program, driving the main form by control and
 * menu names. Each test checks the lists, the history entries and their colours, the status text
 * and the library file on disk. The assertions expect this fixture: the library holds Alpha, Beta,
 * Delta and Gone; folder A holds a.mp3, b.mp3 and c.mp3; folder B holds d.mp3; and c.mp3 is not in
 * the library. Replies to the prompts a job raises are queued in Answers beforehand, and Seen is
 * checked for the prompts that appeared.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace pridaLia.iTOrganize.Tests
{
	/// <summary>
	/// The library jobs, started from the main window as a user starts them.
	/// </summary>
	public class LibraryTests
	{
		/// <summary>
		/// Backslashes become slashes first, so "/A" matches a row for C:\x\A as well as one for
		/// /x/A.
		/// </summary>
		internal static bool EndsWith(ListViewItem item, string end)
		{
			return item.Text.Replace('\\', '/').EndsWith(end);
		}

		[Fact]
		public void LoadLibraryListsTracksStatsAndHistory()
		{
			using(Program p = new Program().Start())
			{
				ListView lib = p.Get<ListView>("listViewLibrary");
				PrefOptions options = p.Get<PrefOptions>("prefoptions");

				// Gone is the dead track: its row, at index 3, takes the dead track colour.
				Assert.Equal(new[] { "Alpha", "Beta", "Delta", "Gone" }, p.Column("listViewLibrary", Form1.TRACK_COLUMNS.Name));
				Assert.Equal(13, lib.Items[0].SubItems.Count);
				Assert.Equal("2 KB", lib.Items[0].SubItems[(int)Form1.TRACK_COLUMNS.Size].Text);
				// Only the first row is checked for the row indicator colour, and only the second
				// for its absence.
				Assert.Equal(options.RowIndicatorColor, lib.Items[0].BackColor);
				Assert.NotEqual(options.RowIndicatorColor, lib.Items[1].BackColor);
				Assert.Equal(options.DeadTrackColor, lib.Items[3].BackColor);
				Assert.Equal(new[] { "4", "3", "1", "1" }, new[] { p.Get<Label>("lblLibTracks").Text,
					p.Get<Label>("lblDirCount").Text, p.Get<Label>("lblDeadCount").Text, p.Get<Label>("lblAveTrkDir").Text });
				Assert.Equal(Color.Blue, p.HistoryColor("iTunes Library Loaded Successfully"));
			}
		}

		[Fact]
		public void StopEndsTheLoadAndAsksToCheckHistory()
		{
			Program p = new Program();
			using(p)
			{
				// The 300 extra tracks make the load long enough for the queued Stop to arrive
				// before the load ends.
				for(int i = 0; i < 300; i++)
					File.AppendAllText(p.Library, p.Line("B/x" + i + ".mp3", "X" + i, "Xavier"));
				p.Answers.Enqueue("Continue");
				p.Answers.Enqueue("Stop");
				p.Start(false);
				// The "Process took" entry is taken as the end of the job.
				p.PumpUntil(delegate { return p.History.Contains("Process took"); });

				Assert.Contains("Process was aborted by user", p.History);
				Assert.Equal(Color.Red, p.HistoryColor("No library loaded"));
				Assert.Equal("Please check the History tab.", p.Status);
				// Selecting the History tab turns the status back to "Ready.".
				p.Get<TabControl>("tabMain").SelectedIndex = (int)Form1.TAB_PAGES.History;
				Assert.Equal("Ready.", p.Status);
			}
		}

		[Fact]
		public void RefreshRebuildsAndKeepsSelectedFolders()
		{
			using(Program p = new Program().Start())
			{
				p.OpenFolder("A");
				// After the refresh only A is still selected, and the library list is rebuilt with
				// its four tracks.
				p.Job(Form1.TAB_PAGES.Directories, "mnuRefresh");
				ListView dirs = p.Get<ListView>("listViewDir");
				Assert.Equal(2, dirs.Items.Count);
				Assert.True(EndsWith(dirs.SelectedItems[0], "/A") && dirs.SelectedItems.Count == 1);
				Assert.Equal(4, p.Get<ListView>("listViewLibrary").Items.Count);
			}
		}

		[Fact]
		public void SelectedFoldersListTheirTracksAndMissingFiles()
		{
			using(Program p = new Program().Start())
			{
				p.Get<TabControl>("tabMain").SelectedIndex = (int)Form1.TAB_PAGES.Directories;
				p.Select("listViewDir", delegate(ListViewItem i) { return true; });
				ListView tracks = p.Get<ListView>("listViewDirTracks");

				// c.mp3 has no library track, so its row shows the file name, the missing kind and
				// the missing colour.
				Assert.Equal(new[] { "Alpha", "Beta", "c.mp3", "Delta" }, p.Column("listViewDirTracks", Form1.TRACK_COLUMNS.Name));
				Assert.Equal("ITTrackKindMissing", tracks.Items[2].SubItems[(int)Form1.TRACK_COLUMNS.Kind].Text);
				Assert.Equal(p.Get<PrefOptions>("prefoptions").MissingTrackColor, tracks.Items[2].BackColor);
				Assert.Equal("4 file(s)   3 iTunes files(s)   1 missing file(s)", p.Status);
			}
		}

		[Fact]
		public void MissingSearchTakesFileTypesUpToTheFirstEmptyOne()
		{
			using(Program p = new Program().Start())
			{
				File.WriteAllText(p.PathOf("A/e.wav"), "");
				File.WriteAllText(p.PathOf("A/f.ogg"), "");
				File.WriteAllText(p.PathOf("A/notes.txt"), "");
				string[] types = p.Get<PrefOptions>("prefoptions").searchFileTypes;
				// Entry 2 stays empty, so .ogg at entry 3 is never searched: e.wav is listed, but
				// f.ogg and notes.txt are not.
				Array.Clear(types, 0, types.Length);
				types[0] = ".wav";
				types[1] = ".mp3";
				types[3] = ".ogg";
				p.OpenFolder("A");

				Assert.Equal(new[] { "Alpha", "Beta", "e.wav", "c.mp3" }, p.Column("listViewDirTracks", Form1.TRACK_COLUMNS.Name));
			}
		}

		[Fact]
		public void AddNewDirectoryListsANewFolderAndSelectsAListedOne()
		{
			using(Program p = new Program().Start())
			{
				Directory.CreateDirectory(p.PathOf("C"));
				FolderBrowserDialog browser = p.Get<FolderBrowserDialog>("folderBrowserDialog1");
				browser.SelectedPath = p.PathOf("C");
				// C is not yet listed, so it is added and the list grows to three.
				p.Answers.Enqueue("OK");
				p.Job(Form1.TAB_PAGES.Directories, "mnuNewDir");
				Assert.Contains("Added '" + p.PathOf("C") + "' to the directory listing.", p.History);
				Assert.Equal(3, p.Get<ListView>("listViewDir").Items.Count);

				browser.SelectedPath = p.PathOf("A");
				p.Answers.Enqueue("OK");
				// Adding A again adds no row and selects A's existing row instead; the wait ends
				// once the queued OK has been used.
				p.Click("mnuNewDir");
				p.PumpUntil(delegate { return p.Answers.Count == 0; });
				Assert.Equal(3, p.Get<ListView>("listViewDir").Items.Count);
				Assert.True(EndsWith(p.Get<ListView>("listViewDir").SelectedItems[0], "/A"));
			}
		}

		[Fact]
		public void AddTracksAddsMissingFilesAndRefusesTracksITunesHas()
		{
			using(Program p = new Program().Start())
			{
				p.OpenFolder("A");
				p.Select("listViewDirTracks", delegate(ListViewItem i) { return i.SubItems[1].Text == "c.mp3" || i.SubItems[1].Text == "Alpha"; });
				// Alpha is refused because a.mp3 is already in the library, while c.mp3 is added
				// and, being named from its file, now shows as "c".
				p.Job(Form1.TAB_PAGES.Directories, "mnuAddFile");

				Assert.Contains("c.mp3", File.ReadAllText(p.Library));
				Assert.Contains("Successfully added", p.History);
				Assert.Equal(Color.Red, p.HistoryColor("Could not add 'a.mp3' because it already exists in iTunes"));
				Assert.Equal(new[] { "Alpha", "Beta", "c" }, p.Column("listViewDirTracks", Form1.TRACK_COLUMNS.Name));
				Assert.Equal(5, p.Get<ListView>("listViewLibrary").Items.Count);
				// Library change events arrive after a delay, so this pause gives them time to
				// come; a change the program made itself must raise no reload prompt.
				p.Pump(2500);
				Assert.DoesNotContain(p.Seen, delegate(string s) { return s.StartsWith("iTunes Library Changed"); });
			}
		}

		[Fact]
		public void RemoveTracksFromEitherListLeavesTheFiles()
		{
			using(Program p = new Program().Start())
			{
				p.Select("listViewLibrary", delegate(ListViewItem i) { return i.SubItems[1].Text == "Beta"; });
				p.Job(Form1.TAB_PAGES.Library, "mnuRemoveTrack");
				p.OpenFolder("B");
				p.Select("listViewDirTracks", delegate(ListViewItem i) { return i.SubItems[1].Text == "Delta"; });
				// menuItem16 removes the selected folder tracks from the library, as
				// mnuRemoveTrack does for library rows.
				p.Job(Form1.TAB_PAGES.Directories, "menuItem16");

				Assert.Equal(new[] { "Alpha", "Gone" }, p.Column("listViewLibrary", Form1.TRACK_COLUMNS.Name));
				Assert.DoesNotContain("b.mp3", File.ReadAllText(p.Library));
				Assert.DoesNotContain("d.mp3", File.ReadAllText(p.Library));
				// Removal touches only the library: both files stay on disk.
				Assert.True(File.Exists(p.PathOf("A/b.mp3")) && File.Exists(p.PathOf("B/d.mp3")));
				Assert.Contains("'Bob-Beta' successfully removed from iTunes.", p.History);
			}
		}

		[Fact]
		public void DeleteTracksDeletesFilesAfterConfirmingAndReportsMissingOnes()
		{
			using(Program p = new Program().Start())
			{
				p.OpenFolder("A");
				// Alpha and c.mp3 are chosen; c.mp3 is not in the library, so its file is kept and
				// its removal is reported in red.
				p.Select("listViewDirTracks", delegate(ListViewItem i) { return i.SubItems[1].Text != "Beta"; });
				p.Answers.Enqueue("Yes");
				p.Job(Form1.TAB_PAGES.Directories, "mnuDeleteFile");

				Assert.Contains("Confirm Delete: Are you sure you wish to delete the selected file(s)?", p.Seen);
				Assert.False(File.Exists(p.PathOf("A/a.mp3")));
				Assert.True(File.Exists(p.PathOf("A/c.mp3")));
				Assert.DoesNotContain("a.mp3", File.ReadAllText(p.Library));
				Assert.Equal(Color.Red, p.HistoryColor("Could not remove c.mp3 because it does not exist in iTunes."));
			}
		}

		[Fact]
		public void DroppingTracksOnAFolderMovesThem()
		{
			using(Program p = new Program().Start())
			{
				// A b.mp3 already in B makes Beta's move fail, so Beta stays at A/b.mp3 in the
				// library.
				File.WriteAllText(p.PathOf("B/b.mp3"), "");
				p.OpenFolder("A");
				p.Select("listViewDirTracks", delegate(ListViewItem i) { return i.SubItems[1].Text != "c.mp3"; });
				string dragged = p.Form.GetItemText(p.Get<ListView>("listViewDirTracks"));
				ListView dirs = p.Get<ListView>("listViewDir");
				// The order of the folder rows is not fixed, so B's row is looked up, and the
				// cursor is put over that row before the drop.
				ListViewItem target = dirs.Items[EndsWith(dirs.Items[0], "/B") ? 0 : 1];
				Cursor.Position = dirs.PointToScreen(new Point(target.Bounds.X + 5, target.Bounds.Y + 5));
				p.Pump(200);
				// The private drop handler is called through reflection, with the dragged text as
				// a DataObject and 0,0 as its coordinates.
				typeof(Form1).GetMethod("listViewDir_DragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(p.Form, new object[] { dirs, new DragEventArgs(new DataObject(DataFormats.Text, dragged), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
				p.Pump(500);

				Assert.True(File.Exists(p.PathOf("B/a.mp3")) && !File.Exists(p.PathOf("A/a.mp3")));
				// The library path is written with a backslash.
				Assert.Contains("B\\a.mp3", File.ReadAllText(p.Library));
				Assert.Contains("Successfully moved 'Ann-Alpha' from " + p.PathOf("A/a.mp3"), p.History);
				Assert.Equal(Color.Red, p.HistoryColor("Could not move 'Bob-Beta'"));
				Assert.Contains(p.PathOf("A/b.mp3"), File.ReadAllText(p.Library));
				p.OpenFolder("B");
				Assert.Equal(new[] { "Delta", "Alpha", "b.mp3" }, p.Column("listViewDirTracks", Form1.TRACK_COLUMNS.Name));
				p.OpenFolder("A");
				Assert.Equal(new[] { "Beta", "c.mp3" }, p.Column("listViewDirTracks", Form1.TRACK_COLUMNS.Name));
			}
		}

		[Fact]
		public void RemoveDirectoryTakesItsTracksOutOfITunesThenTheFolderOutOfTheList()
		{
			using(Program p = new Program().Start())
			{
				p.OpenFolder("A");
				p.Answers.Enqueue("Yes");
				p.Job(Form1.TAB_PAGES.Directories, "mnuRemoveDir");

				// Removing A takes Alpha and Beta out of the library and A out of the folder list,
				// but leaves A's files on disk.
				Assert.Equal(new[] { "Delta", "Gone" }, p.Column("listViewLibrary", Form1.TRACK_COLUMNS.Name));
				Assert.Equal(1, p.Get<ListView>("listViewDir").Items.Count);
				Assert.True(File.Exists(p.PathOf("A/a.mp3")));
				Assert.Contains("successfully removed.", p.History);

				// A track iTunes no longer has can't be removed, so its folder stays
				p.Answers.Enqueue("No");
				// The library file is rewritten as if by another program, so it holds only Gone.
				// The reload prompt this raises is answered No, so B's Delta becomes a track the
				// library no longer has.
				File.WriteAllText(p.Library, p.Line("A/gone.mp3", "Gone", "Gil"));
				p.PumpUntil(delegate { return p.Answers.Count == 0; });
				p.OpenFolder("B");
				p.Answers.Enqueue("Yes");
				p.Job(Form1.TAB_PAGES.Directories, "mnuRemoveDir");
				Assert.Contains(" could not be removed because not all tracks were removed.", p.History);
				Assert.Equal(1, p.Get<ListView>("listViewDir").Items.Count);
			}
		}

		[Fact]
		public void DeleteDirectoryWarnsOfSubfoldersThenDeletesFilesAndFolder()
		{
			using(Program p = new Program().Start())
			{
				Directory.CreateDirectory(p.PathOf("A/sub"));
				p.OpenFolder("A");
				p.Answers.Enqueue("Yes");
				p.Answers.Enqueue("Yes");
				p.Job(Form1.TAB_PAGES.Directories, "mnuDeleteDir");

				// The subfolder makes the first of the two prompts a subdirectory warning.
				Assert.StartsWith("Confirm Subdirectory Delete", p.Seen[1]);
				Assert.StartsWith("Confirm Delete", p.Seen[2]);
				Assert.False(Directory.Exists(p.PathOf("A")));
				Assert.Equal(new[] { "Delta", "Gone" }, p.Column("listViewLibrary", Form1.TRACK_COLUMNS.Name));
			}
		}

		[Fact]
		public void AChangeByAnotherProgramAsksToReload()
		{
			using(Program p = new Program().Start())
			{
				p.Answers.Enqueue("Yes");
				// Appending a line, as another program would, raises the change prompt; answering
				// Yes reloads the list to five tracks.
				File.AppendAllText(p.Library, p.Line("A/c.mp3", "Charlie", "Cy"));
				p.PumpUntil(delegate { return p.Answers.Count == 0; });
				p.PumpUntil(delegate { return p.Get<ListView>("listViewLibrary").Items.Count == 5; });

				Assert.StartsWith("iTunes Library Changed", p.Seen[1]);
				Assert.Contains("Charlie", p.Column("listViewLibrary", Form1.TRACK_COLUMNS.Name));
			}
		}
	}
}

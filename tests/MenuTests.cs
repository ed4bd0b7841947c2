/*
 * Drives the main window's menu items through the Program harness and checks the dialogs, lists
 * and files each one leaves behind. Each test starts a fresh program on its own temporary music
 * folder, queues the button names for the dialogs it expects, clicks a menu item by its field
 * name, then reads private form fields, entries of Seen or files under the config folder. In these
 * tests Seen[0] holds the evaluation dialog answered at start, so a menu's own message is read at
 * Seen[1].
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace pridaLia.iTOrganize.Tests
{
	/// <summary>
	/// The menus and dialogs, started from the main window.
	/// </summary>
	public class MenuTests
	{
		[Fact]
		public void PreferencesCancelLeavesOkAppliesAndTheyLastToTheNextStart()
		{
			using(Program p = new Program().Start())
			{
				// OnDialog runs before the answer button is pressed, so these edits reach the
				// Preferences dialog whichever button ends it; Cancel must then discard them and
				// OK keep them.
				p.OnDialog = delegate(Form f)
				{
					// The predicate accepts any text box, so this edits whichever TextBox comes
					// first in the dialog's control tree.
					Program.Find<TextBox>(f, delegate(TextBox t) { return true; }).Text = ".wav";
					Program.Find<CheckBox>(f, delegate(CheckBox c) { return c.Text.StartsWith("Load"); }).Checked = false;
					Program.Find<Button>(f, delegate(Button b) { return b.Text == "Dead Tracks"; }).BackColor = Color.Red;
				};
				p.Answers.Enqueue("Cancel");
				p.Click("mnuPrefs");
				// After Cancel the first search type is still .mp3 and library loading is still
				// on.
				Assert.Equal(".mp3", p.Get<PrefOptions>("prefoptions").searchFileTypes[0]);
				Assert.True(p.Get<PrefOptions>("prefoptions").LoadLibrary);

				p.Answers.Enqueue("OK");
				// Job waits for the library list to be rebuilt after OK, so Items[3], the fourth
				// library line and the dead A/gone.mp3 track, already shows the new colour.
				p.Job(Form1.TAB_PAGES.Library, "mnuPrefs");
				Assert.Equal(Color.Red.ToArgb(), p.Get<ListView>("listViewLibrary").Items[3].BackColor.ToArgb());
				File.WriteAllText(p.PathOf("A/e.wav"), "");
				p.OpenFolder("A");
				// The folder now lists e.wav but not c.mp3, so the saved .wav type took effect.
				Assert.Equal(new[] { "Alpha", "Beta", "e.wav" }, p.Column("listViewDirTracks", Form1.TRACK_COLUMNS.Name));

				// Cleared so the exit and restart below do not run the edits again.
				p.OnDialog = null;
				p.Click("mnuExit");
				// The library is not waited for because loading was switched off, and lblLibTracks
				// would stay "0" until PumpUntil timed out.
				p.Start(false);
				p.Pump(1000);
				PrefOptions restored = p.Get<PrefOptions>("prefoptions");
				Assert.Empty(p.Get<ListView>("listViewLibrary").Items);
				// Slot 99 is read to show that unused search type slots come back as empty
				// strings.
				Assert.Equal(new[] { ".wav", "" }, new[] { restored.searchFileTypes[0], restored.searchFileTypes[99] });
				Assert.Equal(Color.Red.ToArgb(), restored.DeadTrackColor.ToArgb());
			}
		}

		[Fact]
		public void OpenInExplorerWithNothingSelectedDoesNothing()
		{
			using(Program p = new Program().Start())
			{
				// Both Explore items are clicked with nothing selected; the only check is that the
				// main form is still open.
				p.Click("mnuExplore");
				p.Click("mnuExploreDir");
				Assert.False(p.Form.IsDisposed);
			}
		}

		[Fact]
		public void HelpShowsTheHelpFileOrSaysItIsMissing()
		{
			// helpFileLocation is static and shared by all tests, so the finally block restores it
			// even when an assertion fails.
			string helpFile = OrgGlobals.helpFileLocation;
			using(Program p = new Program().Start())
			{
				try
				{
					p.Click("mnuHelp");
					// The menu click returns no reference to the help window, so it is found among
					// the open forms by its type.
					Form help = null;
					foreach(Form f in Application.OpenForms)
						if(f is OrgHelp)
							help = f;
					Assert.Contains("iTOrganize Help", Program.Find<RichTextBox>(help, delegate(RichTextBox r) { return true; }).Text);
					help.Close();

					OrgGlobals.helpFileLocation = p.PathOf("none.rtf");
					// The missing file is reported in a message box, so an OK answer is queued for
					// it.
					p.Answers.Enqueue("OK");
					p.Click("mnuHelp");
					Assert.Contains("Could not load help file: Help file could not be found.", p.Seen);
				}
				finally
				{
					OrgGlobals.helpFileLocation = helpFile;
				}
			}
		}

		[Fact]
		public void AboutShowsVersionUnregisteredAndWebSite()
		{
			using(Program p = new Program().Start())
			{
				p.Answers.Enqueue("OK");
				p.Click("mnuAbout");
				// The \s+ parts let any line breaks or spaces separate the three lines of the
				// About text.
				Assert.Matches("^About iTOrganize: iTOrganize Version 1.0\\s+This copy of iTOrganize is not registered.\\s+http://www.pridalia.com", p.Seen[1]);
			}
		}

		[Fact]
		public void ActivateIsRefusedAndTheEvaluationGoesOn()
		{
			using(Program p = new Program().Start())
			{
				p.Answers.Enqueue("OK");
				p.Click("mnuActivate");
				Assert.Equal("Error During Registration: Error", p.Seen[1]);

				string response = "";
				// A new Shareware over the same trial file confirms the refused activation left
				// the copy unregistered with all 30 days.
				Shareware sw = new Shareware(30, OrgGlobals.programConfigLoc + "iTOrganize.dat");
				Assert.False(sw.isRegistered(ref response));
				Assert.Equal(30, sw.GetEvalDays());
			}
		}

		[Fact]
		public void CheckForUpdateFindsNoConnectionAndTheStartShowsNothing()
		{
			using(Program p = new Program().Start())
			{
				// Pumping gives any check run at start time to show a dialog; Single proves only
				// the evaluation dialog appeared.
				p.Pump(500);
				Assert.Single(p.Seen);
				p.Answers.Enqueue("OK");
				p.Click("mnuCheckUpdate");
				Assert.Equal("Check for Update: No internet connection detected", p.Seen[1]);
			}
		}

		[Fact]
		public void ExitSavesClosesITunesAndWritesTheErrorLog()
		{
			using(Program p = new Program().Start())
			{
				// The iTunes wrapper is read before exit so its iTunesApp field can still be
				// checked after the form is disposed.
				object itunes = typeof(iTOrganize).GetField("itunes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.GetValue(p.Get<iTOrganize>("iTOrg"));
				// Text appended to the static error log here must reach the error log file written
				// on exit.
				OrgGlobals.errorLog.Append("logged before exit");
				p.Click("mnuExit");

				Assert.True(p.Form.IsDisposed);
				Assert.True(File.Exists(OrgGlobals.programConfig));
				Assert.Contains("logged before exit", File.ReadAllText(OrgGlobals.errorLogLocation));
				Assert.Null(typeof(iTunes).GetField("iTunesApp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(itunes));
				// Exit must not show any dialog beyond the evaluation one.
				Assert.Single(p.Seen);
			}
		}

		[Fact]
		public void ADamagedTrialFileEndsTheEvaluationAndTheProgram()
		{
			using(Program p = new Program().Start())
			{
				// The program is ended first, before its trial file in the config folder is
				// overwritten.
				p.Click("mnuExit");
				string trial = OrgGlobals.programConfigLoc + "iTOrganize.dat";
				// FileMode.Open keeps the file's length and overwrites only its first three bytes.
				using(FileStream f = new FileStream(trial, FileMode.Open))
					f.Write(new byte[] { 0x61, 0x62, 0x63 }, 0, 3);

				// The evaluation dialog is answered with Close and the library is not waited for,
				// because the program is expected to end.
				p.Start(false, "Close");
				p.PumpUntil(delegate { return p.Form.IsDisposed; });
				Assert.Contains("Your evaluation of iTOrganize has ended.", p.Seen[1]);
			}
		}
	}
}

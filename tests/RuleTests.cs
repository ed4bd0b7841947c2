/*
 * Checks the rules the jobs rely on by calling the core classes directly instead of through the
 * menus: directory and track lookup, when the iTunes side asks for a reload, the settings store,
 * the trial day count and the registration check. Only the reload test builds a Program, and only
 * for its folder and library file; the settings, trial and registration tests use temporary files
 * or registry values they remove in finally.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace pridaLia.iTOrganize.Tests
{
	/// <summary>
	/// The rules the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void FoldersAndTracksMatchIgnoringCaseAndSeparators()
		{
			iTOrgCore core = new iTOrgCore();
			directoryInfo music = new directoryInfo();
			trackInfo track = new trackInfo();
			track.location = "/music/B/song.mp3";
			music.dirLocation = "\\music\\B";
			music.trkInfo.Add(track);

			// Adding a directoryInfo keeps its track list, so FindTrack can search it by index.
			Assert.True(core.AddDirectory(music));
			Assert.True(core.AddDirectory("/music/A"));
			// "/MUSIC/b" matches "\music\B" when case and separators are ignored, so it is refused
			// as a duplicate and the count stays 2.
			Assert.False(core.AddDirectory("/MUSIC/b"));
			Assert.Equal(2, core.GetDirCount());
			int b = core.FindDirectory("/Music/B");
			Assert.Same(music, core.GetDirectory(b));
			Assert.Equal(0, core.FindTrack(b, "\\music\\b\\SONG.mp3"));
			Assert.True(core.FindTrack(b, "/music/B/other.mp3") < 0);
			// A missing folder gives the complement of its place in sorted order: "/music/C" sorts
			// after A and B, so the result is ~2.
			Assert.Equal(~2, core.FindDirectory("/music/C"));
			Assert.Null(core.GetDirectory(-1));
			Assert.True(core.RemoveDirectory("\\music\\a"));
			Assert.False(core.RemoveDirectory("/music/A"));
		}

		[Fact]
		public void OnlyChangesMadeByAnotherProgramAskForAReload()
		{
			using(Program p = new Program())
			{
				int asked = 0;
				// The callback is counted with Interlocked because it may run off the test thread.
				iTunes it = new iTunes(delegate { Interlocked.Increment(ref asked); });
				trackInfo added = new trackInfo();
				Assert.True(it.addSingleTrack(p.PathOf("A/c.mp3"), ref added));
				Assert.Equal("c", added.songName);
				Assert.True(it.removeSingleTrack("Beta", p.PathOf("A/b.mp3")));
				Assert.False(it.removeSingleTrack("Beta", p.PathOf("A/b.mp3")));
				// The 2.5 second waits give a change watcher time to fire; the wrapper's own add
				// and remove must not ask for a reload.
				Thread.Sleep(2500);
				Assert.Equal(0, asked);

				// Appending a line is not expected to ask for a reload either, while rewriting the
				// file must do so once within about five seconds.
				File.AppendAllText(p.Library, p.Line("A/none.mp3", "None", "Nobody"));
				Thread.Sleep(2500);
				Assert.Equal(0, asked);

				File.WriteAllText(p.Library, p.Line("A/a.mp3", "Alpha", "Ann"));
				for(int i = 0; i < 50 && asked == 0; i++)
					Thread.Sleep(100);
				Assert.Equal(1, asked);
				it.close();
			}
		}

		[Fact]
		public void SettingsKeepValuesAndGiveNullForAbsentOnes()
		{
			string file = Path.GetTempFileName();
			try
			{
				Settings settings = new Settings(file);
				Assert.Null(settings.GetValue("Options", "CheckUpdate"));
				settings.SetValue("Options", "CheckUpdate", "False");
				settings.SetValue("Options", "CheckUpdate", "True");
				settings.Save();

				Settings again = new Settings(file);
				Assert.Equal("True", again.GetValue("Options", "CheckUpdate"));
				Assert.Null(again.GetValue("Options", "LoadLibrary"));
				Assert.Null(again.GetValue("Window", "CheckUpdate"));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void TrialCountsDaysAndAnyTamperingLeavesNone()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			try
			{
				Assert.Equal(30, new Trial(file, 30).DaysRemaining());
				Assert.Equal(30, new Trial(file, 30).DaysRemaining());
				// A file made for 30 days gives no days when read with a 45-day length.
				Assert.Equal(0, new Trial(file, 45).DaysRemaining());

				byte[] bytes = File.ReadAllBytes(file);
				// Flipping bits in the middle byte must be detected and leave no days.
				bytes[bytes.Length / 2] ^= 0x55;
				File.WriteAllBytes(file, bytes);
				Assert.Equal(0, new Trial(file, 30).DaysRemaining());
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void RegistrationNeedsAValidSerialWithTheProductPrefixAndActivation()
		{
			string response = "";
			Shareware sw = new Shareware(30, Path.GetTempFileName());
			try
			{
				// Accept is a static flag on the activation control class that decides whether
				// activation succeeds; finally resets it for other tests.
				ESELLERATECONTROL350Lib.eSellerClass.Accept = true;
				Assert.False(sw.isRegistered(ref response));
				OrgGlobals.writeToRegistry("OTHERPRODUCT-1234", "SerialNumber");
				// A serial with another product prefix is refused even when activation is
				// accepted.
				Assert.False(sw.isRegistered(ref response));
				OrgGlobals.writeToRegistry("GSTORGI-1234", "SerialNumber");
				Assert.True(sw.isRegistered(ref response));

				ESELLERATECONTROL350Lib.eSellerClass.Accept = false;
				Assert.False(sw.isRegistered(ref response));
			}
			finally
			{
				ESELLERATECONTROL350Lib.eSellerClass.Accept = false;
				// Removes the serial so later tests start unregistered; false keeps DeleteValue
				// from throwing when it is absent.
				Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\iTOrganize").DeleteValue("SerialNumber", false);
			}
		}
	}
}

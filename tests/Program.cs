/*
 * Runs the real main form against a private temporary copy of its world so tests can drive it
 * without a user. The constructor builds the music folder and a tab-separated library file, points
 * the ITUNES_LIBRARY variable and the OrgGlobals paths at them and starts a timer that answers
 * dialogs. Start shows Form1; tests then click MenuItem fields and read private controls through
 * reflection while Pump or PumpUntil pump messages so the timer can fire. Because OrgGlobals
 * statics are overwritten per instance, test parallelization is turned off for the assembly.
 * Dispose closes the form and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace pridaLia.iTOrganize.Tests
{
	/// <summary>
	/// The program as its start joins it, on a music folder of its own: A holds a.mp3 and b.mp3
	/// (in iTunes) and c.mp3 (missing from iTunes), B holds d.mp3, and the library also names the
	/// dead track A/gone.mp3. Its dialogs are answered in turn from Answers, each one seen is kept
	/// in Seen as "caption: text".
	/// </summary>
	public class Program : IDisposable
	{
		/// <summary>
		/// A GUID in "N" form, 32 hex digits, gives each instance its own folder so tests share no
		/// files.
		/// </summary>
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "itorg-" + Guid.NewGuid().ToString("N"));
		public readonly string Library;
		public readonly Queue<string> Answers = new Queue<string>();
		public readonly List<string> Seen = new List<string>();
		/// <summary>
		/// Called with the dialog just before its button is clicked, so a test can change the
		/// dialog's controls first.
		/// </summary>
		public Action<Form> OnDialog;
		public Form1 Form;
		/// <summary>
		/// A WinForms timer ticks on the UI thread and only while messages are pumped, including
		/// inside a modal dialog's own loop, which is how Answer reaches dialogs that block a
		/// click.
		/// </summary>
		private System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer();

		public Program()
		{
			// Raises the thread pool's minimum so pool work starts at once instead of waiting for
			// gradual thread injection.
			ThreadPool.SetMinThreads(100, 100);
			Directory.CreateDirectory(Path.Combine(Dir, "A"));
			Directory.CreateDirectory(Path.Combine(Dir, "B"));
			foreach(string f in new string[] { "A/a.mp3", "A/b.mp3", "A/c.mp3", "B/d.mp3" })
				File.WriteAllBytes(Path.Combine(Dir, f), new byte[2048]);
			Library = Path.Combine(Dir, "library.txt");
			// Each line is full path, name and artist; A/gone.mp3 is listed but never created,
			// which makes it the dead track.
			File.WriteAllText(Library, Line("A/a.mp3", "Alpha", "Ann") + Line("A/b.mp3", "Beta", "Bob") +
				Line("B/d.mp3", "Delta", "Dan") + Line("A/gone.mp3", "Gone", "Gil"));

			Environment.SetEnvironmentVariable("ITUNES_LIBRARY", Library);
			// The trailing "/" is needed because callers join names straight onto
			// programConfigLoc, as in programConfigLoc + "iTOrganize.dat".
			OrgGlobals.programConfigLoc = Path.Combine(Dir, "config") + "/";
			OrgGlobals.programConfig = OrgGlobals.programConfigLoc + OrgGlobals.programConfigName;
			OrgGlobals.iTOrgSystem = Path.Combine(Dir, "System");
			OrgGlobals.errorLogLocation = Path.Combine(OrgGlobals.iTOrgSystem, "error_log.dat");
			// errorLog is static and outlives each test, so it is emptied here.
			OrgGlobals.errorLog.Length = 0;

			answerer.Interval = 50;
			answerer.Tick += delegate { Answer(); };
			answerer.Start();
		}

		public string Line(string file, string name, string artist)
		{
			// Each line ends in "\n" so lines can be concatenated or appended to the file as they
			// are.
			return Path.Combine(Dir, file) + "\t" + name + "\t" + artist + "\n";
		}

		/// <summary>
		/// Starts the program as Main does, continues past the evaluation and waits for the
		/// library to be loaded.
		/// </summary>
		public Program Start(bool waitForLibrary = true, string evaluationButton = "Continue")
		{
			// Queued before the form exists because the evaluation dialog comes up while the
			// program starts.
			Answers.Enqueue(evaluationButton);
			Form = new Form1();
			Form.Show();
			if(waitForLibrary)
				PumpUntil(delegate { return Form.IsDisposed || Get<Label>("lblLibTracks").Text != "0"; });
			return this;
		}

		public T Get<T>(string field)
		{
			// Reads a private instance field of Form1; a misspelt name makes GetField return null
			// and the call throw.
			return (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
		}

		public void Click(string menuItem)
		{
			// PerformClick runs the handler at once, so a modal dialog it opens keeps this call
			// waiting until the timer answers it.
			Get<MenuItem>(menuItem).PerformClick();
		}

		public void PumpUntil(Func<bool> done, int seconds = 15)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while(!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			// On time-out the message lists every dialog seen so far, which shows where the
			// program stalled.
			Assert.True(done(), "timed out; dialogs seen: " + String.Join(" | ", Seen.ToArray()));
		}

		public void Pump(int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while(DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		public void Select(string list, Predicate<ListViewItem> which)
		{
			foreach(ListViewItem item in Get<ListView>(list).Items)
				item.Selected = which(item);
			Application.DoEvents();
		}

		/// <summary>
		/// Picks the tab, then runs the job and waits for its Wait dialog, and the rebuild of the
		/// lists that follows it, to end.
		/// </summary>
		public void Job(Form1.TAB_PAGES tab, string menuItem)
		{
			Get<TabControl>("tabMain").SelectedIndex = (int)tab;
			// The rebuild clears this placeholder, so the wait below ends once the list is empty
			// or starts with another item; the 300 ms pump lets work queued after the rebuild
			// finish.
			Get<ListView>("listViewLibrary").Items.Add("rebuild pending");
			Click(menuItem);
			PumpUntil(delegate { return Get<ListView>("listViewLibrary").Items.Count == 0 ||
				Get<ListView>("listViewLibrary").Items[0].Text != "rebuild pending"; });
			Pump(300);
		}

		public void OpenFolder(string folder)
		{
			Get<TabControl>("tabMain").SelectedIndex = (int)Form1.TAB_PAGES.Directories;
			Select("listViewDir", delegate(ListViewItem i) { return LibraryTests.EndsWith(i, "/" + folder); });
		}

		public List<string> Column(string list, Form1.TRACK_COLUMNS column)
		{
			List<string> texts = new List<string>();
			foreach(ListViewItem item in Get<ListView>(list).Items)
				texts.Add(item.SubItems[(int)column].Text);
			return texts;
		}

		public string History
		{
			get { return Get<RichTextBox>("rTBHistory").Text; }
		}

		public System.Drawing.Color HistoryColor(string line)
		{
			RichTextBox history = Get<RichTextBox>("rTBHistory");
			// The line must be present in the history text; IndexOf gives -1 otherwise and Select
			// would throw.
			history.Select(history.Text.IndexOf(line), line.Length);
			return history.SelectionColor;
		}

		public string Status
		{
			get { return Get<StatusBar>("statusBar1").Panels[0].Text; }
		}

		public string PathOf(string name)
		{
			return Path.Combine(Dir, name);
		}

		//Answers the first open dialog that has the button named first in Answers
		private void Answer()
		{
			// Open forms are copied first because a click can close a form and change the
			// collection while it is walked.
			foreach(Form dialog in new List<Form>(EachOpenForm()))
			{
				if(dialog == Form || !dialog.Visible || Answers.Count == 0)
					continue;

				// Only the head of Answers is tried, so answers must be queued in the order their
				// dialogs appear; a dialog without that button is passed over.
				Button button = Find<Button>(dialog, delegate(Button b) { return b.Text == Answers.Peek(); });
				if(button == null)
					continue;

				FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				// Message boxes with a msgbox_text field are recorded by that text, others by
				// their label and rich text, giving entries such as "Check for Update: No internet
				// connection detected".
				Seen.Add(dialog.Text + ": " + (text != null ? (string)text.GetValue(dialog) : Texts(dialog)));
				// Dequeued before the click, so a dialog opened by this click, whose modal loop
				// can run Answer again, is matched against the next answer.
				Answers.Dequeue();
				if(OnDialog != null)
					OnDialog(dialog);
				button.PerformClick();
				// At most one dialog is answered per tick.
				return;
			}
		}

		private static IEnumerable<Form> EachOpenForm()
		{
			foreach(Form f in Application.OpenForms)
				yield return f;
		}

		public static T Find<T>(Control parent, Predicate<T> which) where T : Control
		{
			// Searches depth first in control order and returns the first match, or null when none
			// matches.
			foreach(Control c in parent.Controls)
			{
				if(c is T && which((T)c))
					return (T)c;
				T inner = Find<T>(c, which);
				if(inner != null)
					return inner;
			}
			return null;
		}

		private static string Texts(Control parent)
		{
			string all = "";
			foreach(Control c in parent.Controls)
				all += (c is Label || c is RichTextBox ? c.Text + " " : "") + Texts(c);
			return all;
		}

		public void Dispose()
		{
			// The timer is stopped first so no answer runs against a closing form.
			answerer.Stop();
			if(Form != null && !Form.IsDisposed)
				Form.Close();
			Application.DoEvents();
			try
			{
				// An IOException, such as from a file still in use, is ignored and leaves the
				// folder in the temp directory.
				Directory.Delete(Dir, true);
			}
			catch(IOException)
			{
			}
		}
	}
}

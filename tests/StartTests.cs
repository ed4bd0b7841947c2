/*
 * Checks what a normal start shows and that window size and column widths survive an exit and a
 * restart. Each test uses the Program harness; sorting is tested by calling the private column
 * click handler through reflection, since no mouse click is made.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace pridaLia.iTOrganize.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsEvaluationThenMainWindow()
		{
			using(Program p = new Program().Start())
			{
				// A fresh config folder gives the full 30 evaluation days.
				Assert.Contains("30 evaluation day(s) left", p.Seen[0]);
				Assert.Equal(3, p.Get<TabControl>("tabMain").TabPages.Count);
				Assert.Equal(new string[] { "iTOrganize", "Help" },
					new string[] { p.Form.Menu.MenuItems[0].Text, p.Form.Menu.MenuItems[1].Text });
				Assert.Equal(4, p.Get<StatusBar>("statusBar1").Panels.Count);
			}
		}

		[Fact]
		public void ColumnHeaderClickSortsAndReverses()
		{
			using(Program p = new Program().Start())
			{
				ListView lib = p.Get<ListView>("listViewLibrary");
				// The first click on column 1 sorts names ascending and a second click on the same
				// column reverses the order.
				MethodInvokerClick(p, 1);
				Assert.Equal(new[] { "Alpha", "Beta", "Delta", "Gone" }, p.Column("listViewLibrary", Form1.TRACK_COLUMNS.Name));
				MethodInvokerClick(p, 1);
				Assert.Equal(new[] { "Gone", "Delta", "Beta", "Alpha" }, p.Column("listViewLibrary", Form1.TRACK_COLUMNS.Name));
			}
		}

		private static void MethodInvokerClick(Program p, int column)
		{
			// The sender is passed as null, so the handler must not rely on it.
			typeof(Form1).GetMethod("listViewLibrary_ColumnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(p.Form, new object[] { null, new ColumnClickEventArgs(column) });
		}

		[Fact]
		public void ExitSavesWindowAndColumnsAndNextStartRestoresThem()
		{
			using(Program p = new Program().Start())
			{
				p.Form.ClientSize = new System.Drawing.Size(900, 600);
				p.Get<ListView>("listViewLibrary").Columns[1].Width = 222;
				p.Click("mnuExit");
				Assert.True(File.Exists(OrgGlobals.programConfig));
				Assert.True(p.Form.IsDisposed);

				// The restart reuses this instance's config folder, so the values saved by Exit
				// are read back.
				p.Start();
				Assert.Equal(new System.Drawing.Size(900, 600), p.Form.ClientSize);
				Assert.Equal(222, p.Get<ListView>("listViewLibrary").Columns[1].Width);
			}
		}
	}
}

namespace pridaLia.iTOrganize
{
	using System;
	using System.Windows.Forms;
	using System.Threading;

	/// <summary>
	/// Watches the given events on a pool thread and rebuilds the library views when the first
	/// event fires.
	/// </summary>
	public class UIThread
	{
		private AutoResetEvent[] events;
		private Form1 mainFrm;
		private iTOrganize iTOrg;

		public UIThread(AutoResetEvent[] events, Form1 form, iTOrganize iTOrg)
		{
			this.events = events;
			this.mainFrm = form;
			this.iTOrg = iTOrg;
			ThreadPool.QueueUserWorkItem(new WaitCallback(updateUIThread));
		}

		private void updateUIThread(object nothing)
		{
			while(true)
			{
				// Only Lib_Changed triggers a rebuild; any other signalled event just resumes the
				// wait.
				int handle = WaitHandle.WaitAny(events);
				if (handle == (int)Form1.EVENT_TYPES.Lib_Changed)
					LibraryChanged();
			}
		}

		// Update the UI
		private void LibraryChanged()
		{
			int libCount = 0;
			int dirMiss = 0;
			int dirCount = 0;
			// With no directories nothing is redrawn, which also keeps the average below from
			// dividing by zero.
			if (iTOrg.GetDirCount() == 0)
				return;

			try
			{
				mainFrm.BeginUpdate(Form1.LISTVIEWS.Library);
				mainFrm.BeginUpdate(Form1.LISTVIEWS.Directory);
				mainFrm.ClearListview(Form1.LISTVIEWS.Library);
				mainFrm.ClearListview(Form1.LISTVIEWS.Directory);
				mainFrm.ClearListview(Form1.LISTVIEWS.DirectoryTracks);
				dirCount = iTOrg.GetDirCount();
				for (int idx=0; idx < dirCount; idx++)
				{
					directoryInfo curDir = iTOrg.GetDirectory(idx);
					for (int trkIdx=0; trkIdx < curDir.trkInfo.Count; trkIdx++)
					{
						trackInfo ti = (trackInfo)curDir.trkInfo[trkIdx];
						mainFrm.UpdateListviewLibrary(ti);
						libCount++;
					}
					// Directories marked with this text are not listed; only the last such
					// directory's track count is kept as the missing count.
					if (curDir.dirLocation != "File does not exists at this location")
					{
						mainFrm.UpdateListviewDir(curDir.dirLocation);
					}
					else
	 				{ 
						dirMiss = curDir.trkInfo.Count;
					}
				}
			}
			catch (Exception)
			{
			}
			// Runs after the catch, so stats post and updates end even if the rebuild threw; the
			// average uses integer division, and is 0 when no directory was counted.
			mainFrm.PostLibraryStats(libCount, dirMiss, dirCount, dirCount == 0 ? 0 : libCount / dirCount);
			mainFrm.EndUpdate(Form1.LISTVIEWS.Library);
			mainFrm.EndUpdate(Form1.LISTVIEWS.Directory);
		}
	}
}

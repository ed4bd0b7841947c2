/*
 * Main window of a tool that shows a music library's tracks and folders in three list views and
 * lets the user move, add, remove or delete tracks and folders. Worker threads feed the lists
 * through the public helper methods, which re-run themselves on the form's thread with Invoke. The
 * form and those threads share the AutoResetEvent array updateLV: menu actions and sorts set an
 * event, and the iTOrganize object and UIThread receive the same events. Form1_Load must run
 * first: it applies saved settings, checks the evaluation state and only then creates UIThread and
 * a one-shot timer that may load the library. Window layout, column widths and preferences are
 * read on load and written back when the form closes.
 */
namespace pridaLia.iTOrganize {
  using System;
  using System.IO;
  using System.Text;
  using System.Drawing;
  using System.Collections;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.Security.Permissions;
  using System.Diagnostics;
  using System.Reflection;
  using System.Threading;
  using System.Resources;
  using System.Management;

  /// <summary>
  /// The form owns every control, the shared signalling events and the preference values that the
  /// list-filling code reads for row colours and file types.
  /// </summary>
  public class Form1 : Form {
    /// <summary>
    /// Values follow the order in which tPLib, tPDir and tPHist are added to tabMain, because the
    /// code casts tabMain.SelectedIndex to this type.
    /// </summary>
    public enum TAB_PAGES { Library = 0, Directories, History };
    /// <summary>
    /// Each value is an index into updateLV, and the array length is taken from the number of
    /// values, so a new value here adds an event.
    /// </summary>
    public enum EVENT_TYPES { Lib_Changed = 0, Update_Listview };
    /// <summary>
    /// Chooses the list that BeginUpdate, EndUpdate and ClearListview act on; their switches have
    /// no History case, so for History they only change the cursor.
    /// </summary>
    public enum LISTVIEWS { Library = 0, Directory, DirectoryTracks, History };
    /// <summary>
    /// The order must match the column order in both track lists and the SubItems.Add order.
    /// Location, index 12, is read by GetItemText, mnuExplore_Click and the worker threads.
    /// </summary>
    public enum TRACK_COLUMNS { TrackID = 0, Name, Artist, DateAdded, Time, Format, Kind, Album, Size, PlayCount, BitRate, Genre, Location };

    /// <summary>
    /// The constructor wraps iTunesLibChangedEventHandler in this delegate for iTOrganize, and the
    /// handler uses it again to re-run itself through Invoke.
    /// </summary>
    public delegate void iTunesLibChangedHandler();
    public event iTunesLibChangedHandler OnLibraryChanged;

    /// <summary>
    /// Each delegate below matches one public helper method, which passes it to Invoke when a
    /// worker thread calls it.
    /// </summary>
    public delegate void UpdateListviewLibraryCallback(trackInfo track);
    public delegate void UpdateListviewDirCallback(String directory);
    public delegate void AddHistoryInfoCallback(String info, bool alertUser);
    public delegate void BeginUpdateCallback(LISTVIEWS listview);
    public delegate void EndUpdateCallback(LISTVIEWS lstview);
    public delegate void PostLibraryStatsCallback(int trackCount, int deadTrackCount, int uniqueDirectories, int aveTracksPerDir);
    public delegate void ClearListviewCallback(LISTVIEWS listview);
    
    private System.Windows.Forms.MainMenu mainMenu1;
    /// <summary>
    /// Passed to every Shareware instance the form creates, together with the trial file path.
    /// </summary>
    private const int EVAL_DAYS = 30;
    private System.Windows.Forms.MenuItem menuItem1;
    private System.Windows.Forms.MenuItem menuItem2;
    private System.Windows.Forms.StatusBar statusBar1;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TabPage tPLib;
    private System.Windows.Forms.TabPage tPDir;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label lblLibTracks;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label lblDirCount;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label lblAveTrkDir;
    private System.Windows.Forms.ColumnHeader cH1Name;
    private System.Windows.Forms.ColumnHeader cH1Artist;
    private System.Windows.Forms.ColumnHeader cH1DateAdded;
    private System.Windows.Forms.ColumnHeader cH1PlayTime;
    private System.Windows.Forms.ColumnHeader cH1Kind;
    private System.Windows.Forms.ColumnHeader cH1Album;
    private System.Windows.Forms.ColumnHeader cH1Size;
    private System.Windows.Forms.ColumnHeader cH1PlayedCount;
    private System.Windows.Forms.ColumnHeader cH1BitRate;
    private System.Windows.Forms.ColumnHeader cH1Genre;
    private System.Windows.Forms.ColumnHeader cH1Location;
    private System.Windows.Forms.ColumnHeader cH1ID;
    private System.Windows.Forms.ColumnHeader cH1Format;
    private System.Windows.Forms.ColumnHeader cH2Location;
    private System.Windows.Forms.ColumnHeader cH3ID;
    private System.Windows.Forms.ColumnHeader cH3Name;
    private System.Windows.Forms.ColumnHeader cH3Artist;
    private System.Windows.Forms.ColumnHeader cH3Date;
    private System.Windows.Forms.ColumnHeader cH3Time;
    private System.Windows.Forms.ColumnHeader cH3Format;
    private System.Windows.Forms.ColumnHeader cH3Kind;
    private System.Windows.Forms.ColumnHeader cH3Album;
    private System.Windows.Forms.ColumnHeader cH3Size;
    private System.Windows.Forms.ColumnHeader cH3PlayCount;
    private System.Windows.Forms.ColumnHeader cH3BitRate;
    private System.Windows.Forms.ColumnHeader cH3Genre;
    private System.Windows.Forms.ColumnHeader cH3Location;
    private System.Windows.Forms.ContextMenu contextMenuDir;
    private System.Windows.Forms.MenuItem mnuNewDir;
    private System.Windows.Forms.MenuItem mnuExploreDir;
    private System.Windows.Forms.MenuItem mnuDeleteDir;
    private System.Windows.Forms.MenuItem menuItem6;
    private System.Windows.Forms.MenuItem menuItem7;

    private System.Windows.Forms.ListView listViewLibrary;
    private System.Windows.Forms.ListView listViewDir;
    private System.Windows.Forms.ListView listViewDirTracks;

    private System.Windows.Forms.MenuItem mnuExit;
    private System.Windows.Forms.MenuItem menuItem4;
    private System.Windows.Forms.MenuItem mnuLoadLib;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.MenuItem mnuPrefs;
    private System.Windows.Forms.MenuItem menuItem5;
    private System.Windows.Forms.MenuItem mnuHelp;
    private System.Windows.Forms.MenuItem menuItem9;
    private System.Windows.Forms.MenuItem mnuActivate;
    private System.Windows.Forms.MenuItem mnuCheckUpdate;
    private System.Windows.Forms.MenuItem mnuAbout;
    private System.Windows.Forms.MenuItem menuItem13;
    private System.Windows.Forms.MenuItem mnuSupport;
    private System.Windows.Forms.MenuItem menuItem8;
    private System.Windows.Forms.Splitter splitter1;
    private System.Windows.Forms.MenuItem mnuBug;
    private System.Windows.Forms.MenuItem menuItem10;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;

    private System.Windows.Forms.ContextMenu contextMenuDirTracks;
    private System.Windows.Forms.MenuItem mnuAddFile;
    private System.Windows.Forms.MenuItem mnuDeleteFile;
    private System.Windows.Forms.MenuItem menuItem12;

    private System.Windows.Forms.Label lblDeadCount;
    private System.Windows.Forms.ContextMenu contextMenuLib;
    private System.Windows.Forms.MenuItem mnuDeleteTrack;
    private System.Windows.Forms.MenuItem mnuRemoveTrack;
    private System.Windows.Forms.MenuItem menuItem14;
    private System.Windows.Forms.MenuItem menuItem15;
    private System.Windows.Forms.MenuItem mnuGetInfo;
    private System.Windows.Forms.MenuItem mnuRemoveDir;
    private System.Windows.Forms.MenuItem menuItem11;
    private System.Windows.Forms.StatusBarPanel sBMissing;
    private System.Windows.Forms.StatusBarPanel sBDeadTrack;
    private System.Windows.Forms.StatusBarPanel sBRowIndicator;
    private System.Windows.Forms.StatusBarPanel SbMain;
    private System.Windows.Forms.TabControl tabMain;
    private System.Windows.Forms.MenuItem menuItem16;
    private System.Windows.Forms.MenuItem menuItem17;
    private System.Windows.Forms.TabPage tPHist;
    private System.Windows.Forms.RichTextBox rTBHistory;
    private System.Windows.Forms.MenuItem mnuExplore;
    private System.Windows.Forms.MenuItem menuItem18;

    /// <summary>
    /// AutoResetEvent releases one waiter and then resets itself, so several Set calls made before
    /// the next wait count as a single signal. Lib_Changed is set by Refresh, by a row colour
    /// change and after a directory is added; Update_Listview is set after each column sort.
    /// </summary>
    private AutoResetEvent[] updateLV;
    private Color alertColor;
    /// <summary>
    /// Holds the texts of the directory rows that were selected when a Directory refresh began;
    /// kept sorted so UpdateListviewDir can use BinarySearch on it.
    /// </summary>
    private ArrayList dirSelectedItems;
    /// <summary>
    /// Status-bar text held while another tab is shown, restored when the Directories tab comes
    /// back.
    /// </summary>
    private string selectedDirInformationSaved;

    /// <summary>
    /// One sorter per list, so each list keeps its own sort column and direction.
    /// </summary>
    private ListViewColumnSorter lvwColumnSorterLib;
    private ListViewColumnSorter lvwColumnSorterDir;
    private ListViewColumnSorter lvwColumnSorterDirTracks;

    /// <summary>
    /// Created in Form1_Load with a due time of 100 ms and period -1, so its callback runs once;
    /// the callback disposes it.
    /// </summary>
    System.Threading.Timer singleEventTimer;
    private MenuItem mnuRefresh;

    #region Private Variables

    /// <summary>
    /// Path of the trial data file, passed to every Shareware instance.
    /// </summary>
    private string path;
    /// <summary>
    /// Last position and client size seen while the window was in the Normal state; this rectangle,
    /// not the current bounds, is what SaveProgramSettings writes.
    /// </summary>
    private Rectangle windowSettings;
    /// <summary>
    /// Built in the constructor but read only in Form1_Load, after the controls exist.
    /// </summary>
    private Settings settings;
    /// <summary>
    /// Shared preference values: the Preferences dialog starts from them, and the list-filling
    /// methods read the row colours and search file types from them.
    /// </summary>
    private PrefOptions prefoptions;
    /// <summary>
    /// True between a mouse-down on the directory track list and the next mouse-up, drag start or
    /// drop.
    /// </summary>
    private bool lvTracks_mdown;
    /// <summary>
    /// Row whose colours listViewDir_DragDrop restores to the stripe pattern before clearing this
    /// field.
    /// </summary>
    private ListViewItem oldLvi;

    /// <summary>
    /// Set on each drop together with tracksToMove and passed to iTOrg.MoveTracks.
    /// </summary>
    private string directoryTarget;
    private string tracksToMove;

    /// <summary>
    /// The form calls it to connect to the library, load it and to find, move, add, remove and
    /// delete tracks and directories.
    /// </summary>
    private iTOrganize iTOrg;


    #endregion
    private MenuItem menuItem3;
    private MenuItem menuItem19;

    /// <summary>
    /// Order matters: InitializeComponent must create the lists before sorters are attached, and
    /// updateLV must exist before iTOrganize is given one of its events. Saved settings are only
    /// read later, in Form1_Load.
    /// </summary>
    public Form1() {
      InitializeComponent();

      // One event for each EVENT_TYPES value; UIThread waits on all of them.
      updateLV = new AutoResetEvent[Enum.GetValues(typeof(EVENT_TYPES)).Length];
      for(int i = 0; i < updateLV.Length; i++) {
        updateLV[i] = new AutoResetEvent(false);
      }
      dirSelectedItems = new ArrayList();
      prefoptions = new PrefOptions();

      lvwColumnSorterLib = new ListViewColumnSorter();
      lvwColumnSorterDir = new ListViewColumnSorter();
      lvwColumnSorterDirTracks = new ListViewColumnSorter();
      // From here on each list orders its items through its sorter whenever Sort is called.
      listViewLibrary.ListViewItemSorter = lvwColumnSorterLib;
      listViewDir.ListViewItemSorter = lvwColumnSorterDir;
      listViewDirTracks.ListViewItemSorter = lvwColumnSorterDirTracks;
      // Mono drops the column headers of a list filled while its tab is hidden; laying the lists
      // out again when a tab is shown brings them back.
      tabMain.SelectedIndexChanged += delegate {
        foreach(ListView list in new ListView[] { listViewLibrary, listViewDir, listViewDirTracks }) {
          list.BeginUpdate();
          list.EndUpdate();
        }
      };

      // The trial file is kept beside the settings.
      OrgGlobals.createDirectory(OrgGlobals.programConfigLoc);
      // Both folders are created before any file in them is read or written.
      OrgGlobals.createDirectory(OrgGlobals.iTOrgSystem);
      path = OrgGlobals.programConfigLoc + "iTOrganize.dat";
      settings = new Settings(OrgGlobals.programConfig);

      // iTOrganize receives the Lib_Changed event, this form and the library-changed handler.
      iTOrg = new iTOrganize(updateLV[(int)EVENT_TYPES.Lib_Changed], this, new iTunesLibChangedHandler(iTunesLibChangedEventHandler));
    }

    /// <summary>
    /// Disposes the designer container, which holds imageList1.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds every control and wires its events. The thirteen columns of both track lists are
    /// added in TRACK_COLUMNS order. Status panels 1 to 3 are owner-drawn by statusBar1_DrawItem,
    /// and the directory track menu reuses mnuExploreDir_Click, mnuRemoveTrack_Click and
    /// mnuDeleteTrack_Click.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.mnuRefresh = new System.Windows.Forms.MenuItem();
      this.mnuLoadLib = new System.Windows.Forms.MenuItem();
      this.menuItem5 = new System.Windows.Forms.MenuItem();
      this.mnuPrefs = new System.Windows.Forms.MenuItem();
      this.menuItem4 = new System.Windows.Forms.MenuItem();
      this.mnuExit = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      this.mnuHelp = new System.Windows.Forms.MenuItem();
      this.menuItem9 = new System.Windows.Forms.MenuItem();
      this.mnuSupport = new System.Windows.Forms.MenuItem();
      this.menuItem8 = new System.Windows.Forms.MenuItem();
      this.mnuBug = new System.Windows.Forms.MenuItem();
      this.menuItem10 = new System.Windows.Forms.MenuItem();
      this.mnuActivate = new System.Windows.Forms.MenuItem();
      this.mnuCheckUpdate = new System.Windows.Forms.MenuItem();
      this.menuItem13 = new System.Windows.Forms.MenuItem();
      this.mnuAbout = new System.Windows.Forms.MenuItem();
      this.statusBar1 = new System.Windows.Forms.StatusBar();
      this.SbMain = new System.Windows.Forms.StatusBarPanel();
      this.sBMissing = new System.Windows.Forms.StatusBarPanel();
      this.sBDeadTrack = new System.Windows.Forms.StatusBarPanel();
      this.sBRowIndicator = new System.Windows.Forms.StatusBarPanel();
      this.tabMain = new System.Windows.Forms.TabControl();
      this.tPLib = new System.Windows.Forms.TabPage();
      this.lblDeadCount = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.lblAveTrkDir = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.lblDirCount = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.lblLibTracks = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.listViewLibrary = new System.Windows.Forms.ListView();
      this.cH1ID = new System.Windows.Forms.ColumnHeader();
      this.cH1Name = new System.Windows.Forms.ColumnHeader();
      this.cH1Artist = new System.Windows.Forms.ColumnHeader();
      this.cH1DateAdded = new System.Windows.Forms.ColumnHeader();
      this.cH1PlayTime = new System.Windows.Forms.ColumnHeader();
      this.cH1Format = new System.Windows.Forms.ColumnHeader();
      this.cH1Kind = new System.Windows.Forms.ColumnHeader();
      this.cH1Album = new System.Windows.Forms.ColumnHeader();
      this.cH1Size = new System.Windows.Forms.ColumnHeader();
      this.cH1PlayedCount = new System.Windows.Forms.ColumnHeader();
      this.cH1BitRate = new System.Windows.Forms.ColumnHeader();
      this.cH1Genre = new System.Windows.Forms.ColumnHeader();
      this.cH1Location = new System.Windows.Forms.ColumnHeader();
      this.contextMenuLib = new System.Windows.Forms.ContextMenu();
      this.mnuRemoveTrack = new System.Windows.Forms.MenuItem();
      this.menuItem18 = new System.Windows.Forms.MenuItem();
      this.mnuExplore = new System.Windows.Forms.MenuItem();
      this.menuItem14 = new System.Windows.Forms.MenuItem();
      this.mnuDeleteTrack = new System.Windows.Forms.MenuItem();
      this.menuItem15 = new System.Windows.Forms.MenuItem();
      this.mnuGetInfo = new System.Windows.Forms.MenuItem();
      this.tPDir = new System.Windows.Forms.TabPage();
      this.splitter1 = new System.Windows.Forms.Splitter();
      this.listViewDir = new System.Windows.Forms.ListView();
      this.cH2Location = new System.Windows.Forms.ColumnHeader();
      this.contextMenuDir = new System.Windows.Forms.ContextMenu();
      this.mnuNewDir = new System.Windows.Forms.MenuItem();
      this.menuItem6 = new System.Windows.Forms.MenuItem();
      this.mnuExploreDir = new System.Windows.Forms.MenuItem();
      this.menuItem7 = new System.Windows.Forms.MenuItem();
      this.mnuRemoveDir = new System.Windows.Forms.MenuItem();
      this.menuItem11 = new System.Windows.Forms.MenuItem();
      this.mnuDeleteDir = new System.Windows.Forms.MenuItem();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.listViewDirTracks = new System.Windows.Forms.ListView();
      this.cH3ID = new System.Windows.Forms.ColumnHeader();
      this.cH3Name = new System.Windows.Forms.ColumnHeader();
      this.cH3Artist = new System.Windows.Forms.ColumnHeader();
      this.cH3Date = new System.Windows.Forms.ColumnHeader();
      this.cH3Time = new System.Windows.Forms.ColumnHeader();
      this.cH3Format = new System.Windows.Forms.ColumnHeader();
      this.cH3Kind = new System.Windows.Forms.ColumnHeader();
      this.cH3Album = new System.Windows.Forms.ColumnHeader();
      this.cH3Size = new System.Windows.Forms.ColumnHeader();
      this.cH3PlayCount = new System.Windows.Forms.ColumnHeader();
      this.cH3BitRate = new System.Windows.Forms.ColumnHeader();
      this.cH3Genre = new System.Windows.Forms.ColumnHeader();
      this.cH3Location = new System.Windows.Forms.ColumnHeader();
      this.contextMenuDirTracks = new System.Windows.Forms.ContextMenu();
      this.mnuAddFile = new System.Windows.Forms.MenuItem();
      this.menuItem12 = new System.Windows.Forms.MenuItem();
      this.menuItem3 = new System.Windows.Forms.MenuItem();
      this.menuItem19 = new System.Windows.Forms.MenuItem();
      this.menuItem16 = new System.Windows.Forms.MenuItem();
      this.menuItem17 = new System.Windows.Forms.MenuItem();
      this.mnuDeleteFile = new System.Windows.Forms.MenuItem();
      this.tPHist = new System.Windows.Forms.TabPage();
      this.rTBHistory = new System.Windows.Forms.RichTextBox();
      this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
      ((System.ComponentModel.ISupportInitialize)(this.SbMain)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sBMissing)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sBDeadTrack)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sBRowIndicator)).BeginInit();
      this.tabMain.SuspendLayout();
      this.tPLib.SuspendLayout();
      this.panel1.SuspendLayout();
      this.tPDir.SuspendLayout();
      this.tPHist.SuspendLayout();
      this.SuspendLayout();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem2});
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 0;
      this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuRefresh,
            this.mnuLoadLib,
            this.menuItem5,
            this.mnuPrefs,
            this.menuItem4,
            this.mnuExit});
      this.menuItem1.Text = "iTOrganize";
      // 
      // mnuRefresh
      // 
      this.mnuRefresh.Index = 0;
      this.mnuRefresh.Text = "Refresh";
      this.mnuRefresh.Click += new System.EventHandler(this.mnuRefresh_Click);
      // 
      // mnuLoadLib
      // 
      this.mnuLoadLib.Index = 1;
      this.mnuLoadLib.Text = "Load Library";
      this.mnuLoadLib.Click += new System.EventHandler(this.mnuLoadLib_Click);
      // 
      // menuItem5
      // 
      this.menuItem5.Index = 2;
      this.menuItem5.Text = "-";
      // 
      // mnuPrefs
      // 
      this.mnuPrefs.Index = 3;
      this.mnuPrefs.Text = "Preferences";
      this.mnuPrefs.Click += new System.EventHandler(this.mnuPrefs_Click);
      // 
      // menuItem4
      // 
      this.menuItem4.Index = 4;
      this.menuItem4.Text = "-";
      // 
      // mnuExit
      // 
      this.mnuExit.Index = 5;
      this.mnuExit.Text = "Exit";
      this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
      // 
      // menuItem2
      // 
      this.menuItem2.Index = 1;
      this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuHelp,
            this.menuItem9,
            this.mnuSupport,
            this.menuItem8,
            this.mnuBug,
            this.menuItem10,
            this.mnuActivate,
            this.mnuCheckUpdate,
            this.menuItem13,
            this.mnuAbout});
      this.menuItem2.Text = "Help";
      // 
      // mnuHelp
      // 
      this.mnuHelp.Index = 0;
      this.mnuHelp.Text = "Help";
      this.mnuHelp.Click += new System.EventHandler(this.mnuHelp_Click);
      // 
      // menuItem9
      // 
      this.menuItem9.Index = 1;
      this.menuItem9.Text = "-";
      // 
      // mnuSupport
      // 
      this.mnuSupport.Index = 2;
      this.mnuSupport.Text = "Web Support";
      this.mnuSupport.Click += new System.EventHandler(this.mnuSupport_Click);
      // 
      // menuItem8
      // 
      this.menuItem8.Index = 3;
      this.menuItem8.Text = "-";
      // 
      // mnuBug
      // 
      this.mnuBug.Index = 4;
      this.mnuBug.Text = "Report a Bug";
      this.mnuBug.Visible = false;
      this.mnuBug.Click += new System.EventHandler(this.mnuBug_Click);
      // 
      // menuItem10
      // 
      this.menuItem10.Enabled = false;
      this.menuItem10.Index = 5;
      this.menuItem10.Text = "-";
      this.menuItem10.Visible = false;
      // 
      // mnuActivate
      // 
      this.mnuActivate.Index = 6;
      this.mnuActivate.Text = "Activate iTOrganize";
      this.mnuActivate.Click += new System.EventHandler(this.mnuActivate_Click);
      // 
      // mnuCheckUpdate
      // 
      this.mnuCheckUpdate.Index = 7;
      this.mnuCheckUpdate.Text = "Check for Update";
      this.mnuCheckUpdate.Click += new System.EventHandler(this.mnuCheckUpdate_Click);
      // 
      // menuItem13
      // 
      this.menuItem13.Index = 8;
      this.menuItem13.Text = "-";
      // 
      // mnuAbout
      // 
      this.mnuAbout.Index = 9;
      this.mnuAbout.Text = "About";
      this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
      // 
      // statusBar1
      // 
      this.statusBar1.Location = new System.Drawing.Point(0, 682);
      this.statusBar1.Name = "statusBar1";
      this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.SbMain,
            this.sBMissing,
            this.sBDeadTrack,
            this.sBRowIndicator});
      this.statusBar1.ShowPanels = true;
      this.statusBar1.Size = new System.Drawing.Size(1392, 22);
      this.statusBar1.TabIndex = 0;
      this.statusBar1.Text = "Ready";
      this.statusBar1.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.statusBar1_DrawItem);
      // 
      // SbMain
      // 
      this.SbMain.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
      this.SbMain.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
      this.SbMain.Text = "Ready";
      this.SbMain.Width = 1041;
      // 
      // sBMissing
      // 
      this.sBMissing.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
      this.sBMissing.Text = "Missing Tracks:";
      this.sBMissing.ToolTipText = "Missing Track Color Identifier";
      this.sBMissing.Width = 120;
      // 
      // sBDeadTrack
      // 
      this.sBDeadTrack.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
      this.sBDeadTrack.Text = "Dead Tracks:";
      this.sBDeadTrack.ToolTipText = "Dead Track Color Identifier";
      this.sBDeadTrack.Width = 105;
      // 
      // sBRowIndicator
      // 
      this.sBRowIndicator.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
      this.sBRowIndicator.Text = "Row Indicator:";
      this.sBRowIndicator.ToolTipText = "Row Indicator";
      this.sBRowIndicator.Width = 110;
      // 
      // tabMain
      // 
      this.tabMain.Controls.Add(this.tPLib);
      this.tabMain.Controls.Add(this.tPDir);
      this.tabMain.Controls.Add(this.tPHist);
      this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabMain.Location = new System.Drawing.Point(0, 0);
      this.tabMain.Name = "tabMain";
      this.tabMain.SelectedIndex = 0;
      this.tabMain.Size = new System.Drawing.Size(1392, 682);
      this.tabMain.TabIndex = 1;
      this.tabMain.SelectedIndexChanged += new System.EventHandler(this.tabMain_SelectedIndexChanged);
      // 
      // tPLib
      // 
      this.tPLib.Controls.Add(this.lblDeadCount);
      this.tPLib.Controls.Add(this.label4);
      this.tPLib.Controls.Add(this.lblAveTrkDir);
      this.tPLib.Controls.Add(this.label5);
      this.tPLib.Controls.Add(this.lblDirCount);
      this.tPLib.Controls.Add(this.label3);
      this.tPLib.Controls.Add(this.lblLibTracks);
      this.tPLib.Controls.Add(this.label1);
      this.tPLib.Controls.Add(this.panel1);
      this.tPLib.Location = new System.Drawing.Point(4, 25);
      this.tPLib.Name = "tPLib";
      this.tPLib.Size = new System.Drawing.Size(1384, 653);
      this.tPLib.TabIndex = 0;
      this.tPLib.Text = "iTunes Library";
      this.tPLib.ToolTipText = "iTunes Library";
      // 
      // lblDeadCount
      // 
      this.lblDeadCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lblDeadCount.Font = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblDeadCount.Location = new System.Drawing.Point(1160, 608);
      this.lblDeadCount.Name = "lblDeadCount";
      this.lblDeadCount.Size = new System.Drawing.Size(152, 23);
      this.lblDeadCount.TabIndex = 9;
      this.lblDeadCount.Text = "0";
      // 
      // label4
      // 
      this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label4.Font = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label4.Location = new System.Drawing.Point(1072, 608);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(88, 23);
      this.label4.TabIndex = 8;
      this.label4.Text = "Dead Tracks:";
      // 
      // lblAveTrkDir
      // 
      this.lblAveTrkDir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lblAveTrkDir.Font = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblAveTrkDir.Location = new System.Drawing.Point(880, 608);
      this.lblAveTrkDir.Name = "lblAveTrkDir";
      this.lblAveTrkDir.Size = new System.Drawing.Size(152, 23);
      this.lblAveTrkDir.TabIndex = 7;
      this.lblAveTrkDir.Text = "0";
      // 
      // label5
      // 
      this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label5.Font = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label5.Location = new System.Drawing.Point(624, 608);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(264, 23);
      this.label5.TabIndex = 6;
      this.label5.Text = "Average Number of Tracks per Directory:";
      // 
      // lblDirCount
      // 
      this.lblDirCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lblDirCount.Font = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblDirCount.Location = new System.Drawing.Point(440, 608);
      this.lblDirCount.Name = "lblDirCount";
      this.lblDirCount.Size = new System.Drawing.Size(144, 23);
      this.lblDirCount.TabIndex = 5;
      this.lblDirCount.Text = "0";
      // 
      // label3
      // 
      this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label3.Font = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label3.Location = new System.Drawing.Point(312, 608);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(128, 23);
      this.label3.TabIndex = 4;
      this.label3.Text = "Unique Directories:";
      // 
      // lblLibTracks
      // 
      this.lblLibTracks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lblLibTracks.Font = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblLibTracks.Location = new System.Drawing.Point(128, 608);
      this.lblLibTracks.Name = "lblLibTracks";
      this.lblLibTracks.Size = new System.Drawing.Size(144, 23);
      this.lblLibTracks.TabIndex = 3;
      this.lblLibTracks.Text = "0";
      // 
      // label1
      // 
      this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label1.Font = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label1.Location = new System.Drawing.Point(24, 608);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(104, 23);
      this.label1.TabIndex = 2;
      this.label1.Text = "Library Tracks:";
      // 
      // panel1
      // 
      this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.panel1.Controls.Add(this.listViewLibrary);
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(1384, 576);
      this.panel1.TabIndex = 1;
      // 
      // listViewLibrary
      // 
      this.listViewLibrary.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cH1ID,
            this.cH1Name,
            this.cH1Artist,
            this.cH1DateAdded,
            this.cH1PlayTime,
            this.cH1Format,
            this.cH1Kind,
            this.cH1Album,
            this.cH1Size,
            this.cH1PlayedCount,
            this.cH1BitRate,
            this.cH1Genre,
            this.cH1Location});
      this.listViewLibrary.ContextMenu = this.contextMenuLib;
      this.listViewLibrary.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listViewLibrary.FullRowSelect = true;
      this.listViewLibrary.HideSelection = false;
      this.listViewLibrary.Location = new System.Drawing.Point(0, 0);
      this.listViewLibrary.Name = "listViewLibrary";
      this.listViewLibrary.Size = new System.Drawing.Size(1384, 576);
      this.listViewLibrary.TabIndex = 0;
      this.listViewLibrary.View = System.Windows.Forms.View.Details;
      this.listViewLibrary.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewLibrary_ColumnClick);
      // 
      // cH1ID
      // 
      this.cH1ID.Text = "Track ID";
      this.cH1ID.Width = 75;
      // 
      // cH1Name
      // 
      this.cH1Name.Text = "Name";
      this.cH1Name.Width = 91;
      // 
      // cH1Artist
      // 
      this.cH1Artist.Text = "Artist";
      this.cH1Artist.Width = 69;
      // 
      // cH1DateAdded
      // 
      this.cH1DateAdded.Text = "Date Added";
      this.cH1DateAdded.Width = 102;
      // 
      // cH1PlayTime
      // 
      this.cH1PlayTime.Text = "Time";
      this.cH1PlayTime.Width = 68;
      // 
      // cH1Format
      // 
      this.cH1Format.Text = "Format";
      // 
      // cH1Kind
      // 
      this.cH1Kind.Text = "Kind";
      this.cH1Kind.Width = 74;
      // 
      // cH1Album
      // 
      this.cH1Album.Text = "Album";
      this.cH1Album.Width = 96;
      // 
      // cH1Size
      // 
      this.cH1Size.Text = "Size";
      this.cH1Size.Width = 101;
      // 
      // cH1PlayedCount
      // 
      this.cH1PlayedCount.Text = "Play Count";
      this.cH1PlayedCount.Width = 113;
      // 
      // cH1BitRate
      // 
      this.cH1BitRate.Text = "Bit Rate";
      this.cH1BitRate.Width = 92;
      // 
      // cH1Genre
      // 
      this.cH1Genre.Text = "Genre";
      this.cH1Genre.Width = 83;
      // 
      // cH1Location
      // 
      this.cH1Location.Text = "Location";
      this.cH1Location.Width = 371;
      // 
      // contextMenuLib
      // 
      this.contextMenuLib.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuRemoveTrack,
            this.menuItem18,
            this.mnuExplore,
            this.menuItem14,
            this.mnuDeleteTrack,
            this.menuItem15,
            this.mnuGetInfo});
      // 
      // mnuRemoveTrack
      // 
      this.mnuRemoveTrack.Index = 0;
      this.mnuRemoveTrack.Text = "Remove Track(s)";
      this.mnuRemoveTrack.Click += new System.EventHandler(this.mnuRemoveTrack_Click);
      // 
      // menuItem18
      // 
      this.menuItem18.Index = 1;
      this.menuItem18.Text = "-";
      // 
      // mnuExplore
      // 
      this.mnuExplore.Index = 2;
      this.mnuExplore.Text = "Open in Explorer";
      this.mnuExplore.Click += new System.EventHandler(this.mnuExplore_Click);
      // 
      // menuItem14
      // 
      this.menuItem14.Index = 3;
      this.menuItem14.Text = "-";
      // 
      // mnuDeleteTrack
      // 
      this.mnuDeleteTrack.Index = 4;
      this.mnuDeleteTrack.Text = "Delete Track(s)";
      this.mnuDeleteTrack.Click += new System.EventHandler(this.mnuDeleteTrack_Click);
      // 
      // menuItem15
      // 
      this.menuItem15.Index = 5;
      this.menuItem15.Text = "-";
      this.menuItem15.Visible = false;
      // 
      // mnuGetInfo
      // 
      this.mnuGetInfo.Index = 6;
      this.mnuGetInfo.Text = "Get Info";
      this.mnuGetInfo.Visible = false;
      // 
      // tPDir
      // 
      this.tPDir.Controls.Add(this.splitter1);
      this.tPDir.Controls.Add(this.listViewDir);
      this.tPDir.Controls.Add(this.listViewDirTracks);
      this.tPDir.Location = new System.Drawing.Point(4, 25);
      this.tPDir.Name = "tPDir";
      this.tPDir.Size = new System.Drawing.Size(1384, 653);
      this.tPDir.TabIndex = 1;
      this.tPDir.Text = "iTunes Directories";
      // 
      // splitter1
      // 
      this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.splitter1.Location = new System.Drawing.Point(0, 509);
      this.splitter1.Name = "splitter1";
      this.splitter1.Size = new System.Drawing.Size(1384, 8);
      this.splitter1.TabIndex = 1;
      this.splitter1.TabStop = false;
      // 
      // listViewDir
      // 
      this.listViewDir.AllowDrop = true;
      this.listViewDir.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cH2Location});
      this.listViewDir.ContextMenu = this.contextMenuDir;
      this.listViewDir.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listViewDir.FullRowSelect = true;
      this.listViewDir.HideSelection = false;
      this.listViewDir.Location = new System.Drawing.Point(0, 0);
      this.listViewDir.Name = "listViewDir";
      this.listViewDir.SmallImageList = this.imageList1;
      this.listViewDir.Size = new System.Drawing.Size(1384, 517);
      this.listViewDir.TabIndex = 0;
      this.listViewDir.View = System.Windows.Forms.View.Details;
      this.listViewDir.DragDrop += new System.Windows.Forms.DragEventHandler(this.listViewDir_DragDrop);
      this.listViewDir.DragEnter += new System.Windows.Forms.DragEventHandler(this.listViewDir_DragEnter);
      this.listViewDir.SelectedIndexChanged += new System.EventHandler(this.listViewDir_SelectedIndexChanged);
      this.listViewDir.ColumnClick += new ColumnClickEventHandler(listViewDir_ColumnClick);
      // 
      // cH2Location
      // 
      this.cH2Location.Text = "Location";
      this.cH2Location.Width = 1218;
      // 
      // contextMenuDir
      // 
      this.contextMenuDir.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuNewDir,
            this.menuItem6,
            this.mnuExploreDir,
            this.menuItem7,
            this.mnuRemoveDir,
            this.menuItem11,
            this.mnuDeleteDir});
      // 
      // mnuNewDir
      // 
      this.mnuNewDir.Index = 0;
      this.mnuNewDir.Text = "Add New Directory";
      this.mnuNewDir.Click += new System.EventHandler(this.mnuNewDir_Click);
      // 
      // menuItem6
      // 
      this.menuItem6.Index = 1;
      this.menuItem6.Text = "-";
      // 
      // mnuExploreDir
      // 
      this.mnuExploreDir.Index = 2;
      this.mnuExploreDir.Text = "Open in Explorer";
      this.mnuExploreDir.Click += new System.EventHandler(this.mnuExploreDir_Click);
      // 
      // menuItem7
      // 
      this.menuItem7.Index = 3;
      this.menuItem7.Text = "-";
      // 
      // mnuRemoveDir
      // 
      this.mnuRemoveDir.Index = 4;
      this.mnuRemoveDir.Text = "Remove Directory";
      this.mnuRemoveDir.Click += new System.EventHandler(this.mnuRemoveDir_Click);
      // 
      // menuItem11
      // 
      this.menuItem11.Index = 5;
      this.menuItem11.Text = "-";
      // 
      // mnuDeleteDir
      // 
      this.mnuDeleteDir.Index = 6;
      this.mnuDeleteDir.Text = "Delete Directory";
      this.mnuDeleteDir.Click += new System.EventHandler(this.mnuDeleteDir_Click);
      // 
      // imageList1
      // 
      this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // listViewDirTracks
      // 
      this.listViewDirTracks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cH3ID,
            this.cH3Name,
            this.cH3Artist,
            this.cH3Date,
            this.cH3Time,
            this.cH3Format,
            this.cH3Kind,
            this.cH3Album,
            this.cH3Size,
            this.cH3PlayCount,
            this.cH3BitRate,
            this.cH3Genre,
            this.cH3Location});
      this.listViewDirTracks.ContextMenu = this.contextMenuDirTracks;
      this.listViewDirTracks.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.listViewDirTracks.FullRowSelect = true;
      this.listViewDirTracks.HideSelection = false;
      this.listViewDirTracks.Location = new System.Drawing.Point(0, 517);
      this.listViewDirTracks.Name = "listViewDirTracks";
      this.listViewDirTracks.Size = new System.Drawing.Size(1384, 136);
      this.listViewDirTracks.TabIndex = 0;
      this.listViewDirTracks.View = System.Windows.Forms.View.Details;
      this.listViewDirTracks.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listViewDirTracks_MouseMove);
      this.listViewDirTracks.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listViewDirTracks_MouseDown);
      this.listViewDirTracks.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewDirTracks_MouseUp);
      this.listViewDirTracks.ColumnClick += new ColumnClickEventHandler(listViewDirTracks_ColumnClick);
      // 
      // cH3ID
      // 
      this.cH3ID.Text = "Track ID";
      this.cH3ID.Width = 81;
      // 
      // cH3Name
      // 
      this.cH3Name.Text = "Track Name";
      this.cH3Name.Width = 104;
      // 
      // cH3Artist
      // 
      this.cH3Artist.Text = "Artist";
      this.cH3Artist.Width = 85;
      // 
      // cH3Date
      // 
      this.cH3Date.Text = "Date Added";
      this.cH3Date.Width = 106;
      // 
      // cH3Time
      // 
      this.cH3Time.Text = "Time";
      this.cH3Time.Width = 84;
      // 
      // cH3Format
      // 
      this.cH3Format.Text = "Format";
      this.cH3Format.Width = 87;
      // 
      // cH3Kind
      // 
      this.cH3Kind.Text = "Kind";
      this.cH3Kind.Width = 80;
      // 
      // cH3Album
      // 
      this.cH3Album.Text = "Album";
      this.cH3Album.Width = 90;
      // 
      // cH3Size
      // 
      this.cH3Size.Text = "Size";
      this.cH3Size.Width = 91;
      // 
      // cH3PlayCount
      // 
      this.cH3PlayCount.Text = "Play Count";
      this.cH3PlayCount.Width = 109;
      // 
      // cH3BitRate
      // 
      this.cH3BitRate.Text = "Bit Rate";
      this.cH3BitRate.Width = 89;
      // 
      // cH3Genre
      // 
      this.cH3Genre.Text = "Genre";
      this.cH3Genre.Width = 77;
      // 
      // cH3Location
      // 
      this.cH3Location.Text = "Location";
      this.cH3Location.Width = 177;
      // 
      // contextMenuDirTracks
      // 
      this.contextMenuDirTracks.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuAddFile,
            this.menuItem12,
            this.menuItem3,
            this.menuItem19,
            this.menuItem16,
            this.menuItem17,
            this.mnuDeleteFile});
      // 
      // mnuAddFile
      // 
      this.mnuAddFile.Index = 0;
      this.mnuAddFile.Text = "Add Track(s)";
      this.mnuAddFile.Click += new System.EventHandler(this.mnuAddFile_Click);
      // 
      // menuItem12
      // 
      this.menuItem12.Index = 1;
      this.menuItem12.Text = "-";
      // 
      // menuItem3
      // 
      this.menuItem3.Index = 2;
      this.menuItem3.Text = "Open in Explorer";
      this.menuItem3.Click += new System.EventHandler(this.mnuExploreDir_Click);
      // 
      // menuItem19
      // 
      this.menuItem19.Index = 3;
      this.menuItem19.Text = "-";
      // 
      // menuItem16
      // 
      this.menuItem16.Index = 4;
      this.menuItem16.Text = "Remove Track(s)";
      this.menuItem16.Click += new System.EventHandler(this.mnuRemoveTrack_Click);
      // 
      // menuItem17
      // 
      this.menuItem17.Index = 5;
      this.menuItem17.Text = "-";
      // 
      // mnuDeleteFile
      // 
      this.mnuDeleteFile.Index = 6;
      this.mnuDeleteFile.Text = "Delete Track(s)";
      this.mnuDeleteFile.Click += new System.EventHandler(this.mnuDeleteTrack_Click);
      // 
      // tPHist
      // 
      this.tPHist.Controls.Add(this.rTBHistory);
      this.tPHist.Location = new System.Drawing.Point(4, 25);
      this.tPHist.Name = "tPHist";
      this.tPHist.Size = new System.Drawing.Size(1384, 653);
      this.tPHist.TabIndex = 2;
      this.tPHist.Text = "History";
      // 
      // rTBHistory
      // 
      this.rTBHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.rTBHistory.BulletIndent = 1;
      this.rTBHistory.Cursor = System.Windows.Forms.Cursors.IBeam;
      this.rTBHistory.Location = new System.Drawing.Point(16, 16);
      this.rTBHistory.Name = "rTBHistory";
      this.rTBHistory.ReadOnly = true;
      this.rTBHistory.Size = new System.Drawing.Size(1352, 624);
      this.rTBHistory.TabIndex = 1;
      this.rTBHistory.Text = "";
      // 
      // folderBrowserDialog1
      // 
      this.folderBrowserDialog1.Description = "Select the Folder you wish to add";
      // 
      // Form1
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
      this.ClientSize = new System.Drawing.Size(1392, 704);
      this.Controls.Add(this.tabMain);
      this.Controls.Add(this.statusBar1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Menu = this.mainMenu1;
      this.Name = "Form1";
      this.Text = "iTOrganize";
      this.Resize += new System.EventHandler(this.Form1_Resize);
      this.Load += new System.EventHandler(this.Form1_Load);
      this.Move += new System.EventHandler(this.Form1_Move);
      this.Closed += new System.EventHandler(this.Form1_Closed);
      ((System.ComponentModel.ISupportInitialize)(this.SbMain)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sBMissing)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sBDeadTrack)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sBRowIndicator)).EndInit();
      this.tabMain.ResumeLayout(false);
      this.tPLib.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.tPDir.ResumeLayout(false);
      this.tPHist.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Windows Forms needs the main thread in a single-threaded apartment for drag and drop and
    /// dialogs.
    /// </summary>
    [STAThread]
    static void Main() {
      Application.DoEvents();
      Application.EnableVisualStyles();
      Application.DoEvents();
      // Runs the message loop until the form closes.
      Application.Run(new Form1());
    }

    /// <summary>
    /// Steps run in a set order: saved settings, a snapshot of the window, the history box handle,
    /// the evaluation check, and only then UIThread and the timer. When the evaluation has run out
    /// the method returns before either is created.
    /// </summary>
    private void Form1_Load(object sender, System.EventArgs e) {
      // Applied after the form has scaled itself to its font, so saved sizes are not scaled again.
      LoadProgramSettings();
      // Snapshot taken so that closing without moving or resizing still saves the current position
      // and size.
      windowSettings = new Rectangle(this.DesktopLocation, this.ClientSize);
      // The history box gets its window now: Mono drops the colours of text added before it has one.
      IntPtr historyWindow = rTBHistory.Handle;
      // isRegistered fills this through ref; the value is not used further here.
      string serial = "";
      Shareware sw = new Shareware(EVAL_DAYS, path);
      
      //Test for Eval
      if(!sw.isRegistered(ref serial)) {
        // The evaluation dialog is shown to each unregistered user; only a day count of zero or
        // less closes the form after it.
        int evalDays = sw.GetEvalDays();      

        Evaluation eval = new Evaluation(evalDays, sw);
        eval.ShowDialog();
        if(evalDays <= 0) {
          // Closed once the form is up: Mono cannot close a form while it loads.
          this.BeginInvoke(new MethodInvoker(this.Close));
          return;
        }
      }
 
      // UIThread gets the whole event array, the form and iTOrg.
      UIThread uiThread = new UIThread(updateLV, this, iTOrg);
      // The callback runs once, 100 ms from now, on a thread-pool thread rather than the form's
      // thread, which is why mnuLoadLib_Click checks InvokeRequired.
      singleEventTimer = new System.Threading.Timer(new TimerCallback(singleTimerEvent), null, 100, -1);
    }
    /// <summary>
    /// Runs on whichever thread raises the library change and asks the user whether to reload.
    /// </summary>
    private void iTunesLibChangedEventHandler() {
      // This comes from the iTunes watch thread, so the question is asked on the form's thread.
      if(this.InvokeRequired) {
        this.Invoke(new iTunesLibChangedHandler(iTunesLibChangedEventHandler));
        return;
      }
      // A Yes answer follows the same load path as the Load Library menu item.
      DialogResult rslt = MessageBox.Show("iTOrganize has detected that the iTunes library changed\r\nReload?",
                                          "iTunes Library Changed",
                                          MessageBoxButtons.YesNo, MessageBoxIcon.Question);

      if(rslt == DialogResult.Yes) {
        // Populate Library List
        mnuLoadLib.PerformClick();
      }
      
    }

    /// <summary>
    /// Runs once on a thread-pool thread. Both choices come from prefoptions, which Form1_Load has
    /// already filled from the saved settings. The update question is shown from this thread, and
    /// PerformClick reaches mnuLoadLib_Click, which moves itself to the form's thread.
    /// </summary>
    private void singleTimerEvent(object nothing) {
      if(prefoptions.LoadLibrary == true) {
        // Populate Library List
        // Connect to iTunes and Load Library
        mnuLoadLib.PerformClick();
      }

      if(prefoptions.CheckUpdate == true) {
        Shareware sw = new Shareware(EVAL_DAYS, path);

        // An update is offered only when silentCheckForUpdate returns true.
        if(sw.silentCheckForUpdate()) {
          DialogResult rslt = MessageBox.Show("Update available. Would you like to download the update?",
            "Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
          if(rslt == DialogResult.Yes) {
            // Opens the download page with the system's default handler for web addresses.
            Process.Start("http://www.vendor.example/download.htm");
          }
        }
      }

      // Frees the timer after its single run.
      singleEventTimer.Dispose();
    }
    ///////////////////////////////////////////////////////////////////////////////////////
    /////////////////////////// Threading helper functions ///////////////////////////////
    public void UpdateListviewLibrary(trackInfo track) {
      //Check to see if the calling thread is the thread that instantiated this class.
      if(this.InvokeRequired) { // If not the owning thread, invoke it to execute the delegate
        // Invoke is synchronous, so the worker thread waits until the row has been added on the
        // form's thread. The same pattern is used by every helper below.
        UpdateListviewLibraryCallback delegateLib = new UpdateListviewLibraryCallback(UpdateListviewLibrary);
        object[] args = { track };
        this.Invoke(delegateLib, args);
      } else { // Thread is owner, update control
        ListViewItem lVI = new ListViewItem();

        // Stripes by the list's current count: with 4 rows the new row has index 4, which is even,
        // and gets RowIndicatorColor; with 5 rows it keeps the default colour.
        if(listViewLibrary.Items.Count % 2 == 0) {
          lVI.BackColor = prefoptions.RowIndicatorColor;
        }
        // The dead-track marker is matched as exact text and replaces the stripe colour;
        // mnuExplore_Click and listViewDir_SelectedIndexChanged test the same text.
        if(track.location == "File does not exists at this location") {
          lVI.BackColor = prefoptions.DeadTrackColor;
        }

        // The columns must be added in TRACK_COLUMNS order, because other code reads the Location
        // column by that index.
        lVI.Text = track.trackID;
        lVI.SubItems.Add(track.songName);
        lVI.SubItems.Add(track.artist);
        lVI.SubItems.Add(track.dateAdded);
        lVI.SubItems.Add(track.playTime);
        lVI.SubItems.Add(track.format);
        lVI.SubItems.Add(track.kind);
        lVI.SubItems.Add(track.album);
        // The Size column holds formatted text from convertSizeToString, not a byte count.
        lVI.SubItems.Add(OrgGlobals.convertSizeToString(track.size));
        lVI.SubItems.Add(track.playedCount.ToString());
        lVI.SubItems.Add(track.bitRate.ToString());
        lVI.SubItems.Add(track.genre);
        lVI.SubItems.Add(track.location);

        listViewLibrary.Items.Add(lVI);
      }
    }
    /// <summary>
    /// Adds one directory row and selects it again if it was selected before the refresh started.
    /// </summary>
    public void UpdateListviewDir(String directory) {
      //Check to see if the calling thread is the thread that instantiated this class.
      if(this.InvokeRequired) { // If not the owning thread, invoke it to execute the delegate
        UpdateListviewDirCallback delegateDir = new UpdateListviewDirCallback(UpdateListviewDir);
        object[] args = { directory };
        this.Invoke(delegateDir, args);
      } else { // Thread is owner, update control
        ListViewItem lVI = new ListViewItem();
        int ndx;

        // Index 0 is the first image in imageList1, the list's small image list.
        lVI.ImageIndex = 0;

        if(listViewDir.Items.Count % 2 == 0) {
          lVI.BackColor = prefoptions.RowIndicatorColor;
        }
       
        // Select item in ListView if it needs to be selected
        if((ndx = dirSelectedItems.BinarySearch(directory)) >= 0) {
          lVI.Selected = true;
          dirSelectedItems.RemoveAt(ndx);
        }

        lVI.Text = directory;
        listViewDir.Items.Add(lVI);
      }
    }
    /// <summary>
    /// Writes one history line per comma-separated piece. A leading "*" gives red text and "&amp;"
    /// blue; the marker itself is removed. For example "*Failed,Done" gives a red "Failed" line and
    /// a black "Done" line. A comma anywhere in the text starts a new line, and an empty piece
    /// gives an empty line.
    /// </summary>
    public void AddHistoryInfo(String info, bool alertUser) {
      //Check to see if the calling thread is the thread that instantiated this class.
      if(this.InvokeRequired) { // If not the owning thread, invoke it to execute the delegate
        AddHistoryInfoCallback delegateDir = new AddHistoryInfoCallback(AddHistoryInfo);
        object[] args = { info, alertUser };
        this.Invoke(delegateDir, args);
      } else { // Thread is owner, update control
        Cursor.Current = Cursors.WaitCursor;
        String[] infomsgs = info.Split(new char[] { ',' });

        for(int i = 0; i < infomsgs.Length; i++) {
          if(infomsgs[i].StartsWith("*")) {
            infomsgs[i] = infomsgs[i].Remove(0, 1);
            rTBHistory.SelectionColor = Color.Red;
          } else if(infomsgs[i].StartsWith("&")) {
            infomsgs[i] = infomsgs[i].Remove(0, 1);
            rTBHistory.SelectionColor = Color.Blue;
          } else {
            rTBHistory.SelectionColor = Color.Black;
          }
          // The new text takes the SelectionColor chosen above.
          rTBHistory.SelectedText += infomsgs[i] + Environment.NewLine;
        }

        // The alert text stays until the History tab is shown; tabMain_SelectedIndexChanged then
        // clears it.
        if(alertUser) {
          statusBar1.Panels[0].Text = "Please check the History tab.";
        }
        Cursor.Current = Cursors.Default;
      }
    }
    /// <summary>
    /// Pairs with EndUpdate: drawing of the chosen list is suspended until EndUpdate is called for
    /// the same list.
    /// </summary>
    public void BeginUpdate(LISTVIEWS listview) {
      //Check to see if the calling thread is the thread that instantiated this class.
      if(this.InvokeRequired) { // If not the owning thread, invoke it to execute the delegate
        BeginUpdateCallback delegateDir = new BeginUpdateCallback(BeginUpdate);
        object[] args = { listview };
        this.Invoke(delegateDir, args);
      } else { // Thread is owner, update control

        switch(listview) {
          case LISTVIEWS.Library:
            listViewLibrary.BeginUpdate();
            break;
          case LISTVIEWS.Directory:
            // Selected texts are saved before the list is cleared and refilled, so
            // UpdateListviewDir can select the same directories again.
            listViewDir.BeginUpdate();
            // Remember which items were selected
            for(int i = 0; i < listViewDir.SelectedItems.Count; i++) {
              dirSelectedItems.Add(listViewDir.SelectedItems[i].Text);
            }
            // Sorted because UpdateListviewDir looks entries up with BinarySearch.
            dirSelectedItems.Sort();
            break;
          case LISTVIEWS.DirectoryTracks:
            listViewDirTracks.BeginUpdate();
            break;
        }

        Cursor.Current = Cursors.WaitCursor;
      }
    }
    /// <summary>
    /// Resumes drawing of the list suspended by BeginUpdate and resets the cursor.
    /// </summary>
    public void EndUpdate(LISTVIEWS listview) {
      //Check to see if the calling thread is the thread that instantiated this class.
      if(this.InvokeRequired) { // If not the owning thread, invoke it to execute the delegate
        EndUpdateCallback delegateDir = new EndUpdateCallback(EndUpdate);
        object[] args = { listview };
        this.Invoke(delegateDir, args);
      } else { // Thread is owner, update control

        switch(listview) {
          case LISTVIEWS.Library:
            listViewLibrary.EndUpdate();
            break;
          case LISTVIEWS.Directory:
            listViewDir.EndUpdate();
            break;
          case LISTVIEWS.DirectoryTracks:
            listViewDirTracks.EndUpdate();
            break;
        }

        Cursor.Current = Cursors.Arrow;
      }
    }
    /// <summary>
    /// Writes the four counts into the labels on the library tab; the values arrive already
    /// computed from the caller.
    /// </summary>
    public void PostLibraryStats(int trackCount, int deadTrackCount, int uniqueDirectories, int aveTracksPerDir) {
      //Check to see if the calling thread is the thread that instantiated this class.
      if(this.InvokeRequired) { // If not the owning thread, invoke it to execute the delegate
        PostLibraryStatsCallback delegateDir = new PostLibraryStatsCallback(PostLibraryStats);
        object[] args = { trackCount, deadTrackCount, uniqueDirectories, aveTracksPerDir };
        this.Invoke(delegateDir, args);
      } else { // Thread is owner, update control

        lblLibTracks.Text = trackCount.ToString();
        lblDirCount.Text = uniqueDirectories.ToString();
        lblDeadCount.Text = deadTrackCount.ToString();
        lblAveTrkDir.Text = aveTracksPerDir.ToString();
      }
    }
    /// <summary>
    /// Empties the chosen list and resets the cursor to Default.
    /// </summary>
    public void ClearListview(LISTVIEWS listview) {
      // Clear List
      //Check to see if the calling thread is the thread that instantiated this class.
      if(this.InvokeRequired) { // If not the owning thread, invoke it to execute the delegate
        ClearListviewCallback delegateDir = new ClearListviewCallback(ClearListview);
        object[] args = { listview };
        this.Invoke(delegateDir, args);
      } else { // Thread is owner, update control
        Cursor.Current = Cursors.WaitCursor;

        switch(listview) {
          case LISTVIEWS.Library:
            listViewLibrary.Items.Clear();
            break;
          case LISTVIEWS.Directory:
            listViewDir.Items.Clear();
            break;
          case LISTVIEWS.DirectoryTracks:
            listViewDirTracks.Items.Clear();
            break;
        }

        Cursor.Current = Cursors.Default;
      }
    }

    ///////////////////////////////////////////////////////////////////////////////////////

    private void listViewDir_SelectedIndexChanged(object sender, System.EventArgs e) {
      CompareByTrackLocation cByLocation = new CompareByTrackLocation();
      SortByTrackLocation sByLocation = new SortByTrackLocation();

      int nTrackCount = 0;
      int nTrackCountiTunes = 0;
      int nTrackCountMissing = 0;

      // With no directory selected the track list is emptied and the status text is left as it
      // was.
      if(listViewDir.SelectedItems.Count < 1) {
        listViewDirTracks.Items.Clear();
        return;
      }

      Cursor.Current = Cursors.WaitCursor;

      listViewDirTracks.Items.Clear();

      for(int i = 0; i < listViewDir.SelectedItems.Count; i++) {

        // Lookup Directory In Collection
        int ndx;
        // A directory not found in the collection stops the method, keeping the rows already added
        // for earlier directories.
        if((ndx = iTOrg.FindDirectory(listViewDir.SelectedItems[i].Text)) < 0) {
          return;
        }

        directoryInfo dirInfo = iTOrg.GetDirectory(ndx);

        // Add Tracks inside of iTunes
        for(int x = 0; x < dirInfo.trkInfo.Count; x++) {
          trackInfo trackInfo = (trackInfo)dirInfo.trkInfo[x];
          ListViewItem lVI = new ListViewItem();

          // x counts rows within one directory, so the stripes start again for each selected
          // directory.
          if(x % 2 == 0) {
            lVI.BackColor = prefoptions.RowIndicatorColor;
          }
          if(trackInfo.location == "File does not exists at this location") {
            lVI.BackColor = prefoptions.DeadTrackColor;
          }

          lVI.Text = trackInfo.trackID;          
          lVI.SubItems.Add(trackInfo.songName);
          lVI.SubItems.Add(trackInfo.artist);
          lVI.SubItems.Add(trackInfo.dateAdded);
          lVI.SubItems.Add(trackInfo.playTime);
          lVI.SubItems.Add(trackInfo.format);
          lVI.SubItems.Add(trackInfo.kind);
          lVI.SubItems.Add(trackInfo.album);
          lVI.SubItems.Add(OrgGlobals.convertSizeToString(trackInfo.size));
          lVI.SubItems.Add(trackInfo.playedCount.ToString());
          lVI.SubItems.Add(trackInfo.bitRate.ToString());
          lVI.SubItems.Add(trackInfo.genre);
          lVI.SubItems.Add(trackInfo.location);
          listViewDirTracks.Items.Add(lVI);
          nTrackCount++;
          nTrackCountiTunes++;
        }
        
        // Add Missing Tracks
        dirInfo.trkInfo.Sort(sByLocation);

        DirectoryInfo di = new DirectoryInfo(dirInfo.dirLocation);
        // The file types are read until the first empty or null entry, or 100 entries at most. "*"
        // plus an empty or null entry has length 1 and stops the scan. A type of ".mp3" becomes
        // the pattern "*.mp3". A folder gone from disk has no missing files to list.
        for(int j = 0; j < OrgGlobals.SIZE_OF_SEARCH_ARRAY && di.Exists; j++) {
          String fileType = "*" + prefoptions.searchFileTypes[j];

          if(fileType.Length <= 1) {
            break;
          }

          // GetFiles searches only the top level of the folder, not its subfolders.
          foreach(FileInfo fi in di.GetFiles(fileType)) {
            
            //Search to see if file is missing
            if(dirInfo.trkInfo.BinarySearch(dirInfo.dirLocation + @"\" + fi.Name, cByLocation) < 0) {
              ListViewItem lVI = new ListViewItem();
              lVI.BackColor = prefoptions.MissingTrackColor;

              // Only the name, creation time, size and full path are known for a file outside the
              // library; the path goes into the Location column so GetItemText can use it for
              // drags and adds.
              lVI.Text = "Not Available";
              lVI.SubItems.Add(fi.Name);
              lVI.SubItems.Add("Not Available");
              lVI.SubItems.Add(fi.CreationTime.ToShortDateString() + " " + fi.CreationTime.ToShortTimeString());
              lVI.SubItems.Add("Not Available");
              lVI.SubItems.Add("Not Available");              
              lVI.SubItems.Add("ITTrackKindMissing");
              lVI.SubItems.Add("Not Available");
              lVI.SubItems.Add(OrgGlobals.convertSizeToString(fi.Length));
              lVI.SubItems.Add("Not Available");
              lVI.SubItems.Add("Not Available");
              lVI.SubItems.Add("Not Available");
              lVI.SubItems.Add(dirInfo.dirLocation + @"\" + fi.Name);
              listViewDirTracks.Items.Add(lVI);

              nTrackCount++;
              nTrackCountMissing++;
            }
          }
        }
      }

      // Update Status Bar
      listViewDirTracks.EndUpdate();
      // For example 3 library tracks and 2 missing files give a total of 5 with counts 3 and 2.
      statusBar1.Panels[0].Text = nTrackCount + " file(s)   " + nTrackCountiTunes + " iTunes files(s)   " + nTrackCountMissing + " missing file(s)";
      Cursor.Current = Cursors.Default;
    }
    /// <summary>
    /// Only signals the event; the reload work is done by whatever waits on it.
    /// </summary>
    private void mnuRefresh_Click(object sender, System.EventArgs e) {
      // Lib_Changed is the refresh request. It is also set after a colour change and after
      // a directory is added.
      updateLV[(int)EVENT_TYPES.Lib_Changed].Set();
    }
    /// <summary>
    /// Connects, clears the old collection, hands LoadLibrary the progress window and then shows it
    /// modally. Calls from the timer thread or from another thread are first moved to the form's
    /// thread.
    /// </summary>
    private void mnuLoadLib_Click(object sender, System.EventArgs e) {

      if(this.InvokeRequired) {
        EventHandler delegateEvent = new EventHandler(mnuLoadLib_Click);
        object[] args = { sender, e };
        this.Invoke(delegateEvent, args);
      } else {

        iTOrg.ConnectiTunesLibrary();
        iTOrg.ClearLibraryCollection();
        Wait progress = new Wait();
        progress.Text = "Scanning iTunes Library";
        iTOrg.LoadLibrary(progress);
        progress.ShowDialog();
      }
    }
    /// <summary>
    /// Clicking the sorted column flips its direction; clicking another column sorts that one
    /// ascending. For example clicking column 2 twice sorts ascending then descending, and a click
    /// on column 5 then sorts column 5 ascending.
    /// </summary>
    private void listViewLibrary_ColumnClick(object sender, ColumnClickEventArgs e) {
      // Determine if clicked column is already the column that is being sorted.
      if(e.Column == lvwColumnSorterLib.SortColumn) {
        // Reverse the current sort direction for this column.
        if(lvwColumnSorterLib.Order == SortOrder.Ascending) {
          lvwColumnSorterLib.Order = SortOrder.Descending;
        } else {
          lvwColumnSorterLib.Order = SortOrder.Ascending;
        }
      } else {
        // Set the column number that is to be sorted; default to ascending.
        lvwColumnSorterLib.SortColumn = e.Column;
        lvwColumnSorterLib.Order = SortOrder.Ascending;
      }

      // Perform the sort with these new sort options.
      this.listViewLibrary.Sort();
      // Each sort signals Update_Listview for whatever waits on that event.
      updateLV[(int)EVENT_TYPES.Update_Listview].Set();
    }
    /// <summary>
    /// Same toggling rule as the library list, applied to the directory list's own sorter.
    /// </summary>
    private void listViewDir_ColumnClick(object sender, ColumnClickEventArgs e) {
      // Determine if clicked column is already the column that is being sorted.
      if(e.Column == lvwColumnSorterDir.SortColumn) {
        // Reverse the current sort direction for this column.
        if(lvwColumnSorterDir.Order == SortOrder.Ascending) {
          lvwColumnSorterDir.Order = SortOrder.Descending;
        } else {
          lvwColumnSorterDir.Order = SortOrder.Ascending;
        }
      } else {
        // Set the column number that is to be sorted; default to ascending.
        lvwColumnSorterDir.SortColumn = e.Column;
        lvwColumnSorterDir.Order = SortOrder.Ascending;
      }

      // Perform the sort with these new sort options.
      this.listViewDir.Sort();
      updateLV[(int)EVENT_TYPES.Update_Listview].Set();
    }
    /// <summary>
    /// Same toggling rule again, with the directory track list's sorter.
    /// </summary>
    private void listViewDirTracks_ColumnClick(object sender, ColumnClickEventArgs e) {
      // Determine if clicked column is already the column that is being sorted.
      if(e.Column == lvwColumnSorterDirTracks.SortColumn) {
        // Reverse the current sort direction for this column.
        if(lvwColumnSorterDirTracks.Order == SortOrder.Ascending) {
          lvwColumnSorterDirTracks.Order = SortOrder.Descending;
        } else {
          lvwColumnSorterDirTracks.Order = SortOrder.Ascending;
        }
      } else {
        // Set the column number that is to be sorted; default to ascending.
        lvwColumnSorterDirTracks.SortColumn = e.Column;
        lvwColumnSorterDirTracks.Order = SortOrder.Ascending;
      }

      // Perform the sort with these new sort options.
      this.listViewDirTracks.Sort();
      updateLV[(int)EVENT_TYPES.Update_Listview].Set();
    }
    /// <summary>
    /// The help window opens only when the help file exists on disk; otherwise a message is shown.
    /// </summary>
    private void mnuHelp_Click(object sender, System.EventArgs e) {
      if(File.Exists(OrgGlobals.helpFileLocation)) {
        OrgHelp helpForm = new OrgHelp(OrgGlobals.helpFileLocation);
        helpForm.Show();
      } else {
        MessageBox.Show("Help file could not be found.", "Could not load help file");
      }
    }
    /// <summary>
    /// msg starts as "Error", and register may replace it; it is shown in both the success and the
    /// failure box.
    /// </summary>
    private void mnuActivate_Click(object sender, System.EventArgs e) {
      String msg = "Error";
      Shareware sw = new Shareware(EVAL_DAYS, path);

      if(sw.register(ref msg)) {
        MessageBox.Show(msg, "Successful Registration", MessageBoxButtons.OK, MessageBoxIcon.Information);
      } else {
        MessageBox.Show(msg, "Error During Registration", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    /// <summary>
    /// When no update is found, the message filled by checkForUpdate is shown instead.
    /// </summary>
    private void mnuCheckUpdate_Click(object sender, System.EventArgs e) {

      String msg = "";
      Shareware sw = new Shareware(EVAL_DAYS, path);

      if(sw.checkForUpdate(ref msg)) {
        DialogResult ans = MessageBox.Show("Update available. Would you like to download the update?",
          "Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
        if(ans == DialogResult.Yes) {
          Process.Start("http://www.vendor.example/download.htm");
        }
      } else {
        MessageBox.Show(msg, "Check for Update");
      }
    }
    private void mnuAbout_Click(object sender, System.EventArgs e) {
      String verifiedSerialNum = "";
      Shareware sw = new Shareware(EVAL_DAYS, path);
      
      // The About form gets the registration result and the serial number, and is disposed after
      // its modal run.
      Form about = new about(sw.isRegistered(ref verifiedSerialNum), sw.getSerialNumber());
      about.ShowDialog();
      about.Dispose();
    }
    private void mnuSupport_Click(object sender, System.EventArgs e) {
      Process.Start(OrgGlobals.supportLink);
    }
    /// <summary>
    /// Builds a mail link whose body lists three file paths and the history and error text; %0D%0A
    /// is an encoded line break. The second path is made by replacing the library XML file name
    /// with the binary library file name. This menu item is hidden by InitializeComponent.
    /// </summary>
    private void mnuBug_Click(object sender, System.EventArgs e) {
      String subject = "?Subject=Bug Report";
      String body;
      body = "&Body=Thank you for reporting bugs found in iTOrganize Version 1.0. In order to resolve your issues as quickly as possible please attach the following three files to this email and describe the issues you have encountered." +
             "%0D%0A1- " + OrgGlobals.iTunesLibraryLoc +
             "%0D%0A2- " + OrgGlobals.iTunesLibraryLoc.Replace("iTunes Music Library.xml", @"iTunes Library.itl") +
             "%0D%0A3- " + OrgGlobals.errorLogLocation +
             "%0D%0A%0D%0AError Log:%0D%0A" + rTBHistory.Text + OrgGlobals.errorLog.ToString();

      try {
        // Any pending error log text is written to its file and then emptied before the mail is
        // composed.
        if(OrgGlobals.errorLog.Length > 0) {
          OrgGlobals.writeToFile(OrgGlobals.errorLog.ToString(), OrgGlobals.errorLogLocation);
          OrgGlobals.errorLog.Remove(0, OrgGlobals.errorLog.Length);
        }
        MessageBox.Show("iTOrganize is composing a bug report. Please read the email carefully. It contains actions necessary for a quick resolution of your issues.", "Please read the email carefully",
          MessageBoxButtons.OK, MessageBoxIcon.Warning);
        Process.Start(@"mailto:bugreports@vendor.example" + subject + body);
      } catch(Exception bugError) {
        // A failure here goes into the error log, which Form1_Closed writes to its file.
        OrgGlobals.errorLog.Append(bugError.ToString() + "\n" + bugError.StackTrace.ToString());
      }
    }
    private void mnuExit_Click(object sender, System.EventArgs e) {
      // Closing raises Form1_Closed, which saves settings and ends the connection.
      this.Close();
    }
    /// <summary>
    /// Copies the dialog's values into prefoptions only when the user presses OK. The colours are
    /// compared before they are overwritten so the method can tell which ones changed.
    /// </summary>
    private void mnuPrefs_Click(object sender, System.EventArgs e) {
      Preferences dialogPref = new Preferences(prefoptions);
      
      bool colorChanged = false;
      bool missingTrkColorChanged = false;

      if(dialogPref.ShowDialog() == DialogResult.OK) {
        prefoptions.CheckUpdate = dialogPref.PrefOptions.CheckUpdate;
        prefoptions.LoadLibrary = dialogPref.PrefOptions.LoadLibrary;
        prefoptions.searchFileTypes = dialogPref.PrefOptions.searchFileTypes;

        // Dead-track and stripe colours are baked into existing rows, so a change signals
        // Lib_Changed, the same signal as Refresh.
        if(prefoptions.DeadTrackColor != dialogPref.PrefOptions.DeadTrackColor ||
           prefoptions.RowIndicatorColor != dialogPref.PrefOptions.RowIndicatorColor) {
          colorChanged = true;
        }
        // Missing-track rows are rebuilt on each directory selection, so only the status bar
        // legend needs repainting here.
        if(prefoptions.MissingTrackColor != dialogPref.PrefOptions.MissingTrackColor) {
          missingTrkColorChanged = true;
        }
        prefoptions.DeadTrackColor = dialogPref.PrefOptions.DeadTrackColor;
        prefoptions.MissingTrackColor = dialogPref.PrefOptions.MissingTrackColor;
        prefoptions.RowIndicatorColor = dialogPref.PrefOptions.RowIndicatorColor;
               
        if(colorChanged) {
          updateLV[(int)EVENT_TYPES.Lib_Changed].Set();
          statusBar1.Invalidate();
        } else if(missingTrkColorChanged) {
          statusBar1.Invalidate();
        }
      }
      // The dialog is disposed whether or not the user pressed OK.
      dialogPref.Dispose();
    }
    /// <summary>
    /// Only the Normal state is recorded, so a maximized or minimized window does not replace the
    /// saved position.
    /// </summary>
    private void Form1_Move(object sender, System.EventArgs e) {
      if(this.WindowState == FormWindowState.Normal) {
        windowSettings.X = this.DesktopLocation.X;
        windowSettings.Y = this.DesktopLocation.Y;
      }
    }
    /// <summary>
    /// Saves first, so any error from saving is already in the error log when that log is written
    /// out below.
    /// </summary>
    private void Form1_Closed(object sender, System.EventArgs e) {
      SaveProgramSettings();

      iTOrg.CloseiTunesConnection();
      if(OrgGlobals.errorLog.Length > 0) {
        OrgGlobals.writeToFile(OrgGlobals.errorLog.ToString(), OrgGlobals.errorLogLocation);
      }
    }
    /// <summary>
    /// As in Form1_Move, only a Normal window updates the saved size.
    /// </summary>
    private void Form1_Resize(object sender, System.EventArgs e) {
      if(this.WindowState == FormWindowState.Normal) {
        windowSettings.Width = this.ClientSize.Width;
        windowSettings.Height = this.ClientSize.Height;
      }
    }

    /// <summary>
    /// All window and column values are parsed before any of them is applied, so one missing or
    /// unreadable value leaves the whole layout at the designer defaults. The options are parsed
    /// and applied one by one after the layout, so a failure there keeps the layout but stops at
    /// the failing option. Every exception is swallowed.
    /// </summary>
    private void LoadProgramSettings() {
      try {
        // Get Window Settings
        int dtLeft = int.Parse(settings.GetValue("Window", "Left"));
        int dtTop = int.Parse(settings.GetValue("Window", "Top"));
        int dtWidth = int.Parse(settings.GetValue("Window", "Width"));
        int dtHeight = int.Parse(settings.GetValue("Window", "Height"));

        // Get Library ListView information
        int libCol1 = int.Parse(settings.GetValue("LibListBox", "One"));
        int libCol2 = int.Parse(settings.GetValue("LibListBox", "Two"));
        int libCol3 = int.Parse(settings.GetValue("LibListBox", "Three"));
        int libCol4 = int.Parse(settings.GetValue("LibListBox", "Four"));
        int libCol5 = int.Parse(settings.GetValue("LibListBox", "Five"));
        int libCol6 = int.Parse(settings.GetValue("LibListBox", "Six"));
        int libCol7 = int.Parse(settings.GetValue("LibListBox", "Seven"));
        int libCol8 = int.Parse(settings.GetValue("LibListBox", "Eight"));
        int libCol9 = int.Parse(settings.GetValue("LibListBox", "Nine"));
        int libCol10 = int.Parse(settings.GetValue("LibListBox", "Ten"));
        int libCol11 = int.Parse(settings.GetValue("LibListBox", "Eleven"));
        int libCol12 = int.Parse(settings.GetValue("LibListBox", "Twelve"));
        int libCol13 = int.Parse(settings.GetValue("LibListBox", "Thirteen"));

        // Get Dir ListView information
        int dirCol1 = int.Parse(settings.GetValue("DirListBox", "One"));
        int split1 = int.Parse(settings.GetValue("Split", "Split1"));

        //Get Dir Tracks ListView information
        int dirTrkCol1 = int.Parse(settings.GetValue("DirTrkListBox", "One"));
        int dirTrkCol2 = int.Parse(settings.GetValue("DirTrkListBox", "Two"));
        int dirTrkCol3 = int.Parse(settings.GetValue("DirTrkListBox", "Three"));
        int dirTrkCol4 = int.Parse(settings.GetValue("DirTrkListBox", "Four"));
        int dirTrkCol5 = int.Parse(settings.GetValue("DirTrkListBox", "Five"));
        int dirTrkCol6 = int.Parse(settings.GetValue("DirTrkListBox", "Six"));
        int dirTrkCol7 = int.Parse(settings.GetValue("DirTrkListBox", "Seven"));
        int dirTrkCol8 = int.Parse(settings.GetValue("DirTrkListBox", "Eight"));
        int dirTrkCol9 = int.Parse(settings.GetValue("DirTrkListBox", "Nine"));
        int dirTrkCol10 = int.Parse(settings.GetValue("DirTrkListBox", "Ten"));
        int dirTrkCol11 = int.Parse(settings.GetValue("DirTrkListBox", "Eleven"));
        int dirTrkCol12 = int.Parse(settings.GetValue("DirTrkListBox", "Twelve"));
        int dirTrkCol13 = int.Parse(settings.GetValue("DirTrkListBox", "Thirteen"));

        // Apply Settings

        // Window
        this.StartPosition = FormStartPosition.Manual;
        this.DesktopLocation = new Point(dtLeft, dtTop);
        this.ClientSize = new Size(dtWidth, dtHeight);

        // Library ListView
        listViewLibrary.Columns[0].Width = libCol1;
        listViewLibrary.Columns[1].Width = libCol2;
        listViewLibrary.Columns[2].Width = libCol3;
        listViewLibrary.Columns[3].Width = libCol4;
        listViewLibrary.Columns[4].Width = libCol5;
        listViewLibrary.Columns[5].Width = libCol6;
        listViewLibrary.Columns[6].Width = libCol7;
        listViewLibrary.Columns[7].Width = libCol8;
        listViewLibrary.Columns[8].Width = libCol9;
        listViewLibrary.Columns[9].Width = libCol10;
        listViewLibrary.Columns[10].Width = libCol11;
        listViewLibrary.Columns[11].Width = libCol12;
        listViewLibrary.Columns[12].Width = libCol13;

        // Dir ListView
        listViewDir.Columns[0].Width = dirCol1;
        splitter1.SplitPosition = split1;

        // Dir Tracks ListView
        listViewDirTracks.Columns[0].Width = dirTrkCol1;
        listViewDirTracks.Columns[1].Width = dirTrkCol2;
        listViewDirTracks.Columns[2].Width = dirTrkCol3;
        listViewDirTracks.Columns[3].Width = dirTrkCol4;
        listViewDirTracks.Columns[4].Width = dirTrkCol5;
        listViewDirTracks.Columns[5].Width = dirTrkCol6;
        listViewDirTracks.Columns[6].Width = dirTrkCol7;
        listViewDirTracks.Columns[7].Width = dirTrkCol8;
        listViewDirTracks.Columns[8].Width = dirTrkCol9;
        listViewDirTracks.Columns[9].Width = dirTrkCol10;
        listViewDirTracks.Columns[10].Width = dirTrkCol11;
        listViewDirTracks.Columns[11].Width = dirTrkCol12;
        listViewDirTracks.Columns[12].Width = dirTrkCol13;

        prefoptions.CheckUpdate = Boolean.Parse(settings.GetValue("Options", "CheckUpdate"));
        prefoptions.LoadLibrary = Boolean.Parse(settings.GetValue("Options", "LoadLibrary"));
        // Colours are stored as the signed integer from ToArgb and rebuilt with FromArgb.
        prefoptions.MissingTrackColor = Color.FromArgb(int.Parse(settings.GetValue("Options", "MissingTrackColor")));
        prefoptions.DeadTrackColor = Color.FromArgb(int.Parse(settings.GetValue("Options", "DeadTrackColor")));
        prefoptions.RowIndicatorColor = Color.FromArgb(int.Parse(settings.GetValue("Options", "RowIndicatorColor")));
        // For example ".mp3;.m4a" becomes the two entries ".mp3" and ".m4a".
        prefoptions.searchFileTypes = settings.GetValue("Options", "SearchFileTypes").Split(';');

      } catch(Exception) {
      }
    }

    /// <summary>
    /// Writes the same keys that LoadProgramSettings reads. Errors are added to the error log
    /// instead of being raised.
    /// </summary>
    private void SaveProgramSettings() {
      try {

        // Window Settings
        settings.SetValue("Window", "Left", windowSettings.Left.ToString());
        settings.SetValue("Window", "Top", windowSettings.Top.ToString());
        settings.SetValue("Window", "Width", windowSettings.Width.ToString());
        settings.SetValue("Window", "Height", windowSettings.Height.ToString());

        // Library ListView
        settings.SetValue("LibListBox", "One", listViewLibrary.Columns[0].Width.ToString());
        settings.SetValue("LibListBox", "Two", listViewLibrary.Columns[1].Width.ToString());
        settings.SetValue("LibListBox", "Three", listViewLibrary.Columns[2].Width.ToString());
        settings.SetValue("LibListBox", "Four", listViewLibrary.Columns[3].Width.ToString());
        settings.SetValue("LibListBox", "Five", listViewLibrary.Columns[4].Width.ToString());
        settings.SetValue("LibListBox", "Six", listViewLibrary.Columns[5].Width.ToString());
        settings.SetValue("LibListBox", "Seven", listViewLibrary.Columns[6].Width.ToString());
        settings.SetValue("LibListBox", "Eight", listViewLibrary.Columns[7].Width.ToString());
        settings.SetValue("LibListBox", "Nine", listViewLibrary.Columns[8].Width.ToString());
        settings.SetValue("LibListBox", "Ten", listViewLibrary.Columns[9].Width.ToString());
        settings.SetValue("LibListBox", "Eleven", listViewLibrary.Columns[10].Width.ToString());
        settings.SetValue("LibListBox", "Twelve", listViewLibrary.Columns[11].Width.ToString());
        settings.SetValue("LibListBox", "Thirteen", listViewLibrary.Columns[12].Width.ToString());

        // Dir ListView
        settings.SetValue("DirListBox", "One", listViewDir.Columns[0].Width.ToString());
        settings.SetValue("Split", "Split1", splitter1.SplitPosition.ToString());

        // Dir Tracks ListView
        settings.SetValue("DirTrkListBox", "One", listViewDirTracks.Columns[0].Width.ToString());
        settings.SetValue("DirTrkListBox", "Two", listViewDirTracks.Columns[1].Width.ToString());
        settings.SetValue("DirTrkListBox", "Three", listViewDirTracks.Columns[2].Width.ToString());
        settings.SetValue("DirTrkListBox", "Four", listViewDirTracks.Columns[3].Width.ToString());
        settings.SetValue("DirTrkListBox", "Five", listViewDirTracks.Columns[4].Width.ToString());
        settings.SetValue("DirTrkListBox", "Six", listViewDirTracks.Columns[5].Width.ToString());
        settings.SetValue("DirTrkListBox", "Seven", listViewDirTracks.Columns[6].Width.ToString());
        settings.SetValue("DirTrkListBox", "Eight", listViewDirTracks.Columns[7].Width.ToString());
        settings.SetValue("DirTrkListBox", "Nine", listViewDirTracks.Columns[8].Width.ToString());
        settings.SetValue("DirTrkListBox", "Ten", listViewDirTracks.Columns[9].Width.ToString());
        settings.SetValue("DirTrkListBox", "Eleven", listViewDirTracks.Columns[10].Width.ToString());
        settings.SetValue("DirTrkListBox", "Twelve", listViewDirTracks.Columns[11].Width.ToString());
        settings.SetValue("DirTrkListBox", "Thirteen", listViewDirTracks.Columns[12].Width.ToString());

        // Options
        settings.SetValue("Options", "CheckUpdate", prefoptions.CheckUpdate.ToString());
        settings.SetValue("Options", "LoadLibrary", prefoptions.LoadLibrary.ToString());
        settings.SetValue("Options", "MissingTrackColor", prefoptions.MissingTrackColor.ToArgb().ToString());
        settings.SetValue("Options", "DeadTrackColor", prefoptions.DeadTrackColor.ToArgb().ToString());
        settings.SetValue("Options", "RowIndicatorColor", prefoptions.RowIndicatorColor.ToArgb().ToString());
        // Joined with ";" so that the Split in LoadProgramSettings gives back the same entries.
        settings.SetValue("Options", "SearchFileTypes", String.Join(";", prefoptions.searchFileTypes));

        // Save Settings
        settings.Save();

      } catch(Exception setError) {
        OrgGlobals.errorLog.Append(setError.ToString() + "\n" + setError.StackTrace.ToString());
      }

    }
    /// <summary>
    /// Only text data can be dropped on the directory list; this is the format that
    /// listViewDirTracks_MouseMove puts in a drag.
    /// </summary>
    private void listViewDir_DragEnter(object sender, System.Windows.Forms.DragEventArgs e) {
      if(e.Data.GetDataPresent(DataFormats.Text)) {
        e.Effect = DragDropEffects.Copy;
      } else {
        e.Effect = DragDropEffects.None;
      }
    }
    /// <summary>
    /// Joins the Location column of every selected row with commas and drops the final comma. Two
    /// rows at "C:\a.mp3" and "C:\b.mp3" give "C:\a.mp3,C:\b.mp3"; no selection gives an empty
    /// string.
    /// </summary>
    public string GetItemText(ListView LVIEW) {
      int count = LVIEW.SelectedIndices.Count;
      if(count <= 0)
        return "";
      string buffer = "";
      for(int i = 0; i < count; i++)
        buffer += LVIEW.SelectedItems[i].SubItems[(int)TRACK_COLUMNS.Location].Text + ",";
      buffer = buffer.Substring(0, buffer.Length - 1);
      return buffer;
    }
    private void listViewDirTracks_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
      if(lvTracks_mdown != true)
        return;
      if(e.Button != System.Windows.Forms.MouseButtons.Left)
        return;
      string str = GetItemText(listViewDirTracks);
      if(str == "")
        return;
      // A drag starts on the first mouse move while the left button is held. The right button is
      // skipped so the context menu still works, and so is a move with no button held. Moves
      // during the drag start no second one.
      lvTracks_mdown = false;
      // DoDragDrop blocks until the drop finishes or is cancelled.
      listViewDirTracks.DoDragDrop(str, DragDropEffects.Move | DragDropEffects.Copy);
    }
    /// <summary>
    /// Moves the dragged tracks into the directory row under the cursor, then resets the drag
    /// state.
    /// </summary>
    private void listViewDir_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
      string tracks = e.Data.GetData(DataFormats.Text).ToString();

      ListViewItem target;
      // Cursor.Position is in screen coordinates, so it is converted before GetItemAt.
      Point point = listViewDir.PointToClient(Cursor.Position);
      target = listViewDir.GetItemAt(point.X, point.Y);

      // A drop on empty space below the rows finds no item and moves nothing.
      if(target != null) {
        directoryTarget = target.Text;
        tracksToMove = tracks;

        Wait progress = new Wait();
        progress.Text = "Moving Selected Tracks";
        iTOrg.MoveTracks(progress, directoryTarget, tracksToMove);
        progress.ShowDialog();
      }
      lvTracks_mdown = false;
      if(oldLvi != null) {
        // Puts the stripe back: an even index gets RowIndicatorColor and an odd one white, both
        // with black text.
        if((oldLvi.Index % 2) == 0) {
          oldLvi.BackColor = prefoptions.RowIndicatorColor;
        } else {
          oldLvi.BackColor = Color.White;
        }
        oldLvi.ForeColor = Color.Black;
        oldLvi = null;
      }
    }
    private void listViewDirTracks_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
      lvTracks_mdown = true;
    }
    private void listViewDirTracks_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
      lvTracks_mdown = false;
    }


    /// <summary>
    /// Shared by the library menu and the directory track menu; the Library tab picks the library
    /// list and any other tab the directory track list.
    /// </summary>
    private void mnuRemoveTrack_Click(object sender, System.EventArgs e) {
      ListView selectedLstView;

      if((TAB_PAGES)tabMain.SelectedIndex == TAB_PAGES.Library) {
        selectedLstView = listViewLibrary;
      } else {
        selectedLstView = listViewDirTracks;
      }

      Wait progress = new Wait();
      progress.Text = "Removing Selected Tracks";
      iTOrg.RemoveTracks(progress, selectedLstView);
      progress.ShowDialog();
    }
    /// <summary>
    /// Nothing is deleted unless the user answers Yes; the list is then chosen by tab as in
    /// mnuRemoveTrack_Click.
    /// </summary>
    private void mnuDeleteTrack_Click(object sender, System.EventArgs e) {

      // Confirm to make sure delete is wanted
      if(MessageBox.Show("Are you sure you wish to delete the selected file(s)?", "Confirm Delete",
                         MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) != DialogResult.Yes) {
        return;
      }

      ListView selectedLstView;

      if((TAB_PAGES)tabMain.SelectedIndex == TAB_PAGES.Library) {
        selectedLstView = listViewLibrary;
      } else {
        selectedLstView = listViewDirTracks;
      }

      Wait progress = new Wait();
      progress.Text = "Deleting Selected Tracks";
      iTOrg.DeleteTracks(progress, selectedLstView);
      progress.ShowDialog();
    }
    /// <summary>
    /// Opens the folder of the first selected library track.
    /// </summary>
    private void mnuExplore_Click(object sender, EventArgs e) {
      // With nothing selected there is no folder to open.
      if(listViewLibrary.SelectedItems.Count == 0)
        return;
      // Both separators are split on and the last part dropped: "C:/Music/A/x.mp3" becomes
      // "C:\Music\A". The dead-track marker has no separator, stays whole and is caught by the
      // test below.
      char[] delimiter = { '\\', '/' };
      String dir = listViewLibrary.SelectedItems[0].SubItems[(int)TRACK_COLUMNS.Location].Text;
      String[] tokens = dir.Split(delimiter);
      if(tokens.Length > 1) {
        dir = String.Join("\\", tokens, 0, tokens.Length - 1);
      }
      if(dir != "File does not exists at this location") {
        Process.Start(dir);
      } else {
        MessageBox.Show("Directory does not exist.", "Error");
      }
    }
    /// <summary>
    /// AddDirectory returning false leads to selecting the existing row; true leads to logging the
    /// addition and signalling Lib_Changed.
    /// </summary>
    private void mnuNewDir_Click(object sender, System.EventArgs e) {
      if(folderBrowserDialog1.ShowDialog() == DialogResult.OK) {
        
        if(!iTOrg.AddDirectory(folderBrowserDialog1.SelectedPath)) {
          // Trigger ClickFocused selected event
          for(int i = 0; i < listViewDir.Items.Count; i++) {
            // Paths are compared in lower case with "/" turned into "\", so "C:/Music" matches
            // "c:\music". Selecting the row fires listViewDir_SelectedIndexChanged, which fills
            // the track list.
            if(folderBrowserDialog1.SelectedPath.Replace('/', '\\').ToLower() == listViewDir.Items[i].Text.Replace('/', '\\').ToLower()) {
              listViewDir.Items[i].Selected = true;
            } else {
              listViewDir.Items[i].Selected = false;
            }
          }
        } else {
           // The leading comma makes AddHistoryInfo write an empty line before the message.
           AddHistoryInfo(", Added '" + folderBrowserDialog1.SelectedPath + "' to the directory listing.", false);
           updateLV[(int)EVENT_TYPES.Lib_Changed].Set();
        }
      }
    }    
    /// <summary>
    /// Opens the first selected directory; the directory track menu also uses this handler, so it
    /// opens the selected directory, not a track's folder.
    /// </summary>
    private void mnuExploreDir_Click(object sender, System.EventArgs e) {
      if(listViewDir.SelectedItems.Count == 0)
        return;
      Process.Start(listViewDir.SelectedItems[0].Text);
    }
    /// <summary>
    /// Asks up to two questions before deleting: first about selected folders that contain
    /// subfolders, then a singular or plural delete question. Every question shown must be answered
    /// Yes.
    /// </summary>
    private void mnuDeleteDir_Click(object sender, System.EventArgs e) {

      DialogResult confirmResult;
      StringBuilder subs = new StringBuilder();

      for(int i = 0; i < listViewDir.SelectedItems.Count; i++) {
        // Each selected folder is read from disk here to find those that have subfolders.
        var subdir = new DirectoryInfo(listViewDir.SelectedItems[i].Text);
        var subdirs = subdir.GetDirectories();
        if(subdirs.Length != 0) {
          subs.Append(listViewDir.SelectedItems[i].Text + "\n");
        }
      }

      // Confirm to make sure delete is wanted
      if(subs.Length != 0) {
        confirmResult = MessageBox.Show("iTOrganize has detected the following directories contain subdirectories.\n" + subs.ToString() +
          "\n\niTOrganize highly advises it's users to not delete directories that contain subdirectories because these subdirectories will not be removed from iTunes potentially causing dead tracks and unwanted loss of tracks to occur." +
          "This action cannot be reversed.\n\nDo you wish to continue?", "Confirm Subdirectory Delete",
          MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        if(confirmResult != DialogResult.Yes) {
          return;
        }
      }     

      // The wording depends on whether one or several directories are selected.
      if(listViewDir.SelectedItems.Count == 1) {
        // Confirm to make sure delete is wanted
        confirmResult = MessageBox.Show("Are you sure you wish to delete the selected directory?\n" +
          "All files and subdirectories associated with this directory will be removed permanently.", "Confirm Delete",
          MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
      } else {
        confirmResult = MessageBox.Show("Are you sure you wish to delete the selected directories?\n" +
          "All files and subdirectories associated with these directories will be removed permanently.", "Confirm Delete",
          MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
      }
      
      if(confirmResult != DialogResult.Yes) {
        return;
      }

      // Remove directories
      Wait progress = new Wait();
      progress.Text = "Deleting Selected Directories";
      // The whole list is passed, so the selection is read inside DeleteDirectories.
      iTOrg.DeleteDirectories(progress, listViewDir);
      progress.ShowDialog();
    }
    /// <summary>
    /// Asks one singular or plural question, then passes the directory list to RemoveDirectories
    /// with a progress window.
    /// </summary>
    private void mnuRemoveDir_Click(object sender, System.EventArgs e) {
      DialogResult confirmResult;
      if(listViewDir.SelectedItems.Count == 1) { // Confirm to make sure delete is wanted
        confirmResult = MessageBox.Show("Are you sure you wish to remove the selected directory\n" +
          "and all associated files from iTunes?", "Confirm Remove",
          MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
      } else {
        confirmResult = MessageBox.Show("Are you sure you wish to remove the selected directories\n" +
          "and all associated files from iTunes?", "Confirm Remove",
          MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
      }

      if(confirmResult != DialogResult.Yes) {
        return;
      }

      // Remove directories
      Wait progress = new Wait();
      progress.Text = "Removing Selected Directories";
      iTOrg.RemoveDirectories(progress, listViewDir);
      progress.ShowDialog();
    }
    /// <summary>
    /// Passes the whole track list, so AddiTunesFiles reads the selection itself, including
    /// missing-file rows.
    /// </summary>
    private void mnuAddFile_Click(object sender, System.EventArgs e) {
      Wait progress = new Wait();
      progress.Text = "Adding Selected Missing Tracks";
      iTOrg.AddiTunesFiles(progress, listViewDirTracks);
      progress.ShowDialog();
    }
    /// <summary>
    /// Panels 1 to 3 are owner-drawn; each paint creates its own pen and brush and disposes them
    /// afterwards, so a colour change appears on the next repaint.
    /// </summary>
    private void statusBar1_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent) {

      if(sbdevent.Panel == statusBar1.Panels[1]) {
        Pen pen = new Pen(System.Drawing.Color.Black, 1);
        SolidBrush brush = new SolidBrush(prefoptions.MissingTrackColor);
        DrawIndicatorPanels(pen, brush, "Missing Tracks:", sbdevent);
        pen.Dispose();
        brush.Dispose();
      } else if(sbdevent.Panel == statusBar1.Panels[2]) {
        Pen pen = new Pen(System.Drawing.Color.Black, 1);
        SolidBrush brush = new SolidBrush(prefoptions.DeadTrackColor);
        DrawIndicatorPanels(pen, brush, "Dead Tracks: ", sbdevent);
        pen.Dispose();
        brush.Dispose();
      } else if(sbdevent.Panel == statusBar1.Panels[3]) {
        Pen pen = new Pen(System.Drawing.Color.Black, 1);
        SolidBrush brush = new SolidBrush(prefoptions.RowIndicatorColor);
        DrawIndicatorPanels(pen, brush, "Row Indicator:", sbdevent);
        pen.Dispose();
        brush.Dispose();
      }
    }
    /// <summary>
    /// Draws a filled square at the right end of the panel, outlines it, and writes the label on
    /// the left. With bounds X 100, width 120, height 20 and a 1-pixel pen, the fill starts at x
    /// 200 and is 20 wide and 19 high, and the outline starts at x 200 and is 19 by 19.
    /// </summary>
    private void DrawIndicatorPanels(System.Drawing.Pen pen, System.Drawing.SolidBrush brush, String text, StatusBarDrawItemEventArgs sbdevent) {

      sbdevent.Graphics.FillRectangle(brush, sbdevent.Bounds.X + (sbdevent.Bounds.Width - sbdevent.Bounds.Height),
        sbdevent.Bounds.Y, sbdevent.Bounds.Height, sbdevent.Bounds.Height - pen.Width);
      sbdevent.Graphics.DrawRectangle(pen, sbdevent.Bounds.X + (sbdevent.Bounds.Width - (sbdevent.Bounds.Height - pen.Width) - pen.Width),
        sbdevent.Bounds.Y, sbdevent.Bounds.Height - pen.Width, sbdevent.Bounds.Height - pen.Width);

      StringFormat format = new StringFormat();
      format.LineAlignment = StringAlignment.Center;
      format.Alignment = StringAlignment.Near;

      // The label uses the whole panel rectangle, left-aligned and vertically centred.
      sbdevent.Graphics.DrawString(text, statusBar1.Font, System.Drawing.Brushes.Black,
        new RectangleF(sbdevent.Bounds.X, sbdevent.Bounds.Y, sbdevent.Bounds.Width, sbdevent.Bounds.Height), format);
    }
    /// <summary>
    /// Keeps the directory counts on the status bar only while the Directories tab is shown. For
    /// example the counts show on Directories; moving to Library saves them and shows "Ready.";
    /// moving back restores them.
    /// </summary>
    private void tabMain_SelectedIndexChanged(object sender, System.EventArgs e) {
      // Dir History Update
      if(tabMain.SelectedIndex == (int)TAB_PAGES.History && statusBar1.Panels[0].Text == "Please check the History tab.") {
        statusBar1.Panels[0].Text = "Ready.";
      }

      // Manage Saved Status Bar Text when changing to/from Dirs
      // Only a text other than "Ready." is saved, so moving between the other tabs keeps it, and
      // the history alert stays until the History tab is shown.
      if(tabMain.SelectedIndex != (int)TAB_PAGES.Directories && statusBar1.Panels[0].Text != "Please check the History tab." && statusBar1.Panels[0].Text != "Ready.") {
        selectedDirInformationSaved = statusBar1.Panels[0].Text;
        statusBar1.Panels[0].Text = "Ready.";
      } else if(tabMain.SelectedIndex == (int)TAB_PAGES.Directories) {
        statusBar1.Panels[0].Text = selectedDirInformationSaved;
      }
    }
  }
}

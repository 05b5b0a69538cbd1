/*
 * Drives the main window of a demo browser. It wires the frame's controls to handlers, lists
 * folders and demo files from disk, decodes demos on background workers, and launches the game to
 * play the selected demo. Settings live as strings in the current user's registry through
 * RegistryGet and RegistrySet, so InitRegistry must run before anything reads them. Demos are
 * cached in _demoList under their full path. The list view shows only cached demos whose Show flag
 * RefreshFilter leaves set. The _decoding flag admits one background job at a time, and worker
 * code reaches the UI only through the Invoke-based wrappers such as PrintMessage and
 * UpdateTaskState.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Management;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using MediaManager.GUI;
using MediaManager.GUI.Panels;
using ManagedDemoReader;
using Ultraviolet.MovieMaker;
using System.Diagnostics;

namespace MediaManager.Core
{
    public class GUIManager
    {
        private delegate void MiscDelegate();

        /// <summary>
        /// Each member's ToString text is the registry value name that RegistryGet and RegistrySet
        /// use. Every value is stored as a string. The grouping comments give the type that callers
        /// parse it into, for example with short.Parse, int.Parse or bool.Parse.
        /// </summary>
        public enum RegistryValues
        {
            //int
            STARTS,

            //string
            ETGAMEPATH,
            Q3GAMEPATH,
            RTCWGAMEPATH,

            //boolean
            PLAYBEEP,
            AUTOFILTERS,

            AUTOSCANFRAGS,
            AUTOSCANTIME,
            AUTOSCANTK,
            LASTDEMOFOLDER
        }

        /// <summary>
        /// Configured with its root key and subkey in InitRegistry, which the constructor calls
        /// before any other method reads settings.
        /// </summary>
        private readonly RegistryWriter _registry = new RegistryWriter();

        private MainFrame _frame;
        private SettingsFrame _settings;
        private AboutBox _about;
        private StartSplash _splash;

        /// <summary>
        /// Replaced with a full path by FillFolderList. Every demo lookup key is built as
        /// Path.Combine(_currentDirectory, item text), so it must match the folder the demo list
        /// was filled from.
        /// </summary>
        private string _currentDirectory = Application.StartupPath;

        /// <summary>
        /// Stays true until the end of the constructor. Handlers return early while it is set, so
        /// events raised as the constructor selects combo entries and fills lists do no work.
        /// </summary>
        private bool initializing = true;

        /// <summary>
        /// Entries persist across folder changes, so decoded data and Show flags survive leaving
        /// and revisiting a folder.
        /// </summary>
        private readonly Dictionary<string, Demo> _demoList = new Dictionary<string, Demo>();
        private readonly ManagedParser _decoder = new ManagedParser();
        /// <summary>
        /// The last demo chosen in the list. Play, clipboard and export act on it, and each shows a
        /// message and returns while it is null.
        /// </summary>
        private Demo _currentDemo;
        /// <summary>
        /// Set before a background worker starts and cleared in its completed handler. The decode
        /// entry points refuse to start while it is true.
        /// </summary>
        private bool _decoding;

        private SqlManager _db;
        private GameConsole _console;

        /// <summary>
        /// Path of the copy StartDemo last placed in the game's demo folder. That copy is deleted
        /// when the next copy is made.
        /// </summary>
        private string _lastDemo;

        /// <summary>
        /// The steps run in a fixed order. _frame is assigned before InitRegistry because
        /// RegistrySet reports errors through PrintMessage. The registry is filled before
        /// InitDrives and the LASTDEMOFOLDER lookup read from it. Events are attached before
        /// InitDrives sets the drive index, but initializing keeps the drive handler idle, so the
        /// constructor opens the saved folder itself.
        /// </summary>
        public GUIManager(MainFrame frame)
        {
            _splash = new StartSplash(true, frame);

            _splash.step("Loading Debug Subsystem");

            _frame = frame;
            _splash.step("Loading Registry Subsystem");
            InitRegistry();

            _splash.step("Loading Events Subsystem");
            LoadEvents();
            _splash.step("Loading Drives Subsystem");
            InitDrives();
            // Index 0 selects name filtering in RefreshFilter and the rescan action in
            // btnRunEvent_Click.
            _frame.cmbFilters.SelectedIndex = 0;
            _frame.cmbOption.SelectedIndex = 0;

            _splash.step("Loading Debug Subsystem");
            String path = RegistryGet(RegistryValues.LASTDEMOFOLDER);
            // An empty or deleted saved folder fails this check and leaves both lists empty.
            if (Directory.Exists(path))
            {
               FillFolderList(path);
            }

            _splash.step("Loading Threading Subsystem");
            PrintMessage("MediaManager: welcome!");
            _frame.Text = "Ultraviolet MediaManager v2 RC 1";
            _db = new SqlManager(this);
            // Stays disabled until DoUpdateGUI shows a decoded demo.
            _frame.tabControl1.Enabled = false;

            _frame.demoControl1.UpdateTab(null, this);
            // From here on the event handlers respond.
            initializing = false;

            _splash.step("Loading done");
        }


        /// <summary>
        /// Assigned from outside this class. StartDemo does nothing while it is null.
        /// </summary>
        public GameConsole GameConsole
        {
            get
            {
                return _console;
            }
            set
            {
                _console = value;
            }
        }

        private void LoadEvents()
        {
            _frame.lstFolders.DoubleClick += lstFolders_DoubleClick;
            _frame.cmbDrive.SelectedIndexChanged += cmbDrive_SelectedIndexChanged;

            _frame.demoListView.ItemSelectionChanged += demoListView_ItemSelectionChanged;
            _frame.demoListView.ItemChecked += demoListView_ItemChecked;

            _frame.programSettingsToolStripMenuItem.Click += programSettingsToolStripMenuItem_Click;
            _frame.aboutToolStripMenuItem.Click += aboutToolStripMenuItem_Click;
            _frame.quitToolStripMenuItem.Click += quitToolStripMenuItem_Click;

            _frame.btnFilters.Click += btnFilters_Click;
            _frame.txtFilter.KeyUp += txtFilter_KeyUp;

            _frame.chkSelectAll.CheckedChanged += chkSelectAll_CheckedChanged;

            _frame.btnRunEvent.Click += btnRunEvent_Click;

            _frame.Disposed += _frame_Disposed;


            _frame.lstFolders.KeyDown += lstFolders_KeyDown;
            // The demo list reuses the folder list's handler, so Backspace in either list moves to
            // the parent directory.
            _frame.demoListView.KeyDown += lstFolders_KeyDown;
            _frame.btnClipboard.Click += btnClipboard_Click;

            _frame.btnXMLExport.Click += btnXMLExport_Click;
            _frame.btnPlay.Click += btnPlay_Click;
        }


        /// <summary>
        /// Puts "/demo " plus the current demo's DemoName on the clipboard. For a demo named
        /// "final" the text is "/demo final".
        /// </summary>
        private void btnClipboard_Click(object sender, EventArgs e)
        {
            if (_currentDemo == null)
            {
                MessageBox.Show("No demo to copy playstring for");
                return;
            }
            String playString = String.Format("/demo {0}", _currentDemo.DemoName);

            Clipboard.SetText(playString);

        }

        private void btnXMLExport_Click(object sender, EventArgs e)
        {
            if (_currentDemo == null)
            {
                MessageBox.Show("No demo to export");
                return;
            }
            new XMLExport(_currentDemo);
        }




        /// <summary>
        /// Backspace moves to the parent of the current directory. At a drive root Parent is null
        /// and nothing happens.
        /// </summary>
        private void lstFolders_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Back)
            {
                DirectoryInfo dir = new DirectoryInfo(_currentDirectory);
                if (dir.Parent != null)
                {
                    FillFolderList(dir.Parent.FullName);
                }
            }
        }




        private void btnPlay_Click(object sender, EventArgs e)
        {
            if (_currentDemo == null)
            {
                MessageBox.Show("No demo to play");
                return;
            }
            StartDemo();
        }


        /// <summary>
        /// Option 0 decodes every checked demo and option 1 frag-scans them. Any other index does
        /// nothing.
        /// </summary>
        private void btnRunEvent_Click(object sender, EventArgs e)
        {
            switch (_frame.cmbOption.SelectedIndex)
            {
                case 0:
                    RescanDemos();
                    break;

                case 1:
                    FragScanDemos();
                    break;
            }
        }

        private void btnFilters_Click(object sender, EventArgs e)
        {
            RefreshFilter();
        }
        /// <summary>
        /// Live filtering runs only when AUTOFILTERS reads "true", which InitRegistry sets as the
        /// default. Otherwise the filter is applied by the filter button.
        /// </summary>
        private void txtFilter_KeyUp(object sender, KeyEventArgs e)
        {
            if (initializing)
                return;

            if (bool.Parse(RegistryGet(RegistryValues.AUTOFILTERS)))
            {
                RefreshFilter();
            }
        }

        private void quitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _frame.Close();
        }
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenAboutDialog();
        }
        private void programSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenSettings();
        }

        /// <summary>
        /// Saves the folder open at close, so the constructor and InitDrives can reopen it on the
        /// next start.
        /// </summary>
        void _frame_Disposed(object sender, EventArgs e)
        {
            RegistrySet(RegistryValues.LASTDEMOFOLDER, _currentDirectory);
        }
        /// <summary>
        /// Only rows backed by a cached demo change. Setting Checked raises ItemChecked, which
        /// copies the state into each Demo.Selected.
        /// </summary>
        private void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            if (initializing)
                return;

            foreach (ListViewItem item in _frame.demoListView.Items)
            {
                String key = Path.Combine(_currentDirectory, item.Text);
                if (_demoList.ContainsKey(key))
                {
                    item.Checked = _frame.chkSelectAll.Checked;
                }
            }
        }

        /// <summary>
        /// Mirrors the row's check box into Demo.Selected and reports the change in the status bar.
        /// </summary>
        private void demoListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (initializing)
                return;

            String key = Path.Combine(_currentDirectory, e.Item.Text);
            if (_demoList.ContainsKey(key))
            {
                Demo demo = _demoList[key];
                demo.Selected = e.Item.Checked;
                PrintMessage((e.Item.Checked ? "Checked demo: " : "Unchecked demo: ") + demo.DemoName);
            }
        }


        /// <summary>
        /// Colours are set by hand: deselected rows go back to black on white and the selected row
        /// is highlighted. The matching demo then becomes current and is shown, which starts a
        /// decode if it has no data yet.
        /// </summary>
        private void demoListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (initializing)
                return;

            if (!e.IsSelected)
            {
                e.Item.BackColor = Color.White;
                e.Item.ForeColor = Color.Black;
                return;
            }
            e.Item.BackColor = Color.FromKnownColor(KnownColor.MenuHighlight);
            e.Item.ForeColor = Color.White;

            String key = Path.Combine(_currentDirectory, e.Item.Text);

            if (_demoList.ContainsKey(key))
            {
                _currentDemo = _demoList[key];
                UpdateDemoInfo(_currentDemo);
                PrintMessage("Selected demo: " + _currentDemo.DemoName);
            }
        }


        /// <summary>
        /// Drive entries look like "C: System" (see InitDrives). The first space-separated token is
        /// kept and made a root, so "C:" becomes "C:\". A bare "D" is not rooted, so it becomes
        /// "D:\".
        /// </summary>
        private void cmbDrive_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initializing)
                return;

            String item = _frame.cmbDrive.SelectedItem.ToString();
            item = item.Split(' ')[0];
            if (item.EndsWith(":"))
            {
                item += "\\";
            }
            else
            {
                item += Path.IsPathRooted(item) ? "" : ":\\";
            }
            FillFolderList(item);
        }

        /// <summary>
        /// Row 0 is the "Parent Directory" entry added by FillFolderList. The separator row at
        /// index 1 combines into a path that does not exist, so double-clicking it is ignored.
        /// </summary>
        private void lstFolders_DoubleClick(object sender, EventArgs e)
        {
            if (initializing)
                return;

            if (_frame.lstFolders.SelectedItems.Count == 0) return;

            String item = _frame.lstFolders.SelectedItems[0].Text;

            if (_frame.lstFolders.Items[0].Selected)
            {
                DirectoryInfo dir = new DirectoryInfo(_currentDirectory);
                if (dir.Parent != null)
                {
                    FillFolderList(dir.Parent.FullName);
                }
            }
            else
            {
                item = Path.Combine(_currentDirectory, item);
                if (Directory.Exists(item))
                {
                    FillFolderList(item);
                }
            }
        }

        /// <summary>
        /// Carries a demo's full path, its _demoList key, into DoDecodeDemo and back out through
        /// e.Result to DoDecodeDemoCompleted.
        /// </summary>
        public struct LoadInfo
        {
            private string demoKey;

            public LoadInfo(string k)
            {
                demoKey = k;
            }

            public string DemoKey
            {
                get { return demoKey; }
            }
        }
        /// <summary>
        /// Closes any open settings window before creating a new one, so only one instance is
        /// tracked.
        /// </summary>
        private void OpenSettings()
        {
            if (_settings != null)
            {
                _settings.Close();
                _settings = null;
            }
            _settings = new SettingsFrame(this);
            _settings.Visible = true;
        }

        private void OpenAboutDialog()
        {
            if (_about != null)
            {
                _about.Close();
                _about = null;
            }

            _about = new AboutBox();
            _about.Visible = true;
        }


        /// <summary>
        /// PrintDelegate's string signature binds the FillDemoList(string) overload. The call
        /// therefore reruns the listing on the UI thread with the current directory.
        /// </summary>
        private void FillDemoList()
        {
            if (_frame.InvokeRequired)
            {
                _frame.Invoke(new PrintDelegate(FillDemoList), _currentDirectory);
                return;
            }
            FillDemoList(_currentDirectory);
        }

        /// <summary>
        /// Lists local fixed disks (WMI drivetype 3) as "name volumename". It then selects the
        /// entry whose root equals the saved folder's root. If no entry matches, i equals the item
        /// count, setting SelectedIndex throws, and the catch selects index 0. If no folder is
        /// saved, nothing is selected.
        /// </summary>
        private void InitDrives()
        {
            SelectQuery query = new SelectQuery("select name, volumename from win32_logicaldisk where drivetype=3");
            ManagementObjectSearcher moSearcher = new ManagementObjectSearcher(query);
            foreach (ManagementObject output in moSearcher.Get())
            {
                _frame.cmbDrive.Items.Add(output["name"].ToString() + " " + output["volumename"].ToString());
            }

            String savedPath;
            try
            {
                // An empty or unreadable setting leaves savedPath null, either through the empty
                // check or through the catch. For a saved "D:\Demos\x" the root is "D:\", which
                // matches the entry "D: Data" once that entry is normalised below.
                savedPath = Path.GetPathRoot(RegistryGet(RegistryValues.LASTDEMOFOLDER));
                if (savedPath.Equals(String.Empty))
                    savedPath = null;
            }
            catch
            {
                savedPath = null;
            }
           

            int i = 0;
            foreach (string items in _frame.cmbDrive.Items)
            {
                string val = items.Split(' ')[0];
                if (val.EndsWith(":"))
                {
                    val += "\\";
                }
                else
                {
                    val += Path.IsPathRooted(val) ? "" : ":\\";
                }
                if (savedPath != null && val.Equals(savedPath))
                {
                    break;
                }
                i++;
            }
            try
            {
                if (savedPath != null)
                {
                    _frame.cmbDrive.SelectedIndex = i;
                }
            }
            catch
            {
                _frame.cmbDrive.SelectedIndex = 0;
            }


        }

        /// <summary>
        /// Rows 0 and 1 are the parent and separator rows, so only folder rows from index 2 on
        /// change icon. A null argument gives every folder row image 4. Otherwise lv gets image 5
        /// and the rest get image 4.
        /// </summary>
        private void SetSelectedFolder(ListViewItem lv)
        {
            if (lv == null)
            {
                foreach (ListViewItem item in _frame.lstFolders.Items)
                {
                    if (item.Index >= 2)
                    {
                        item.ImageIndex = 4;
                    }
                }
                return;
            }
            foreach (ListViewItem item in _frame.lstFolders.Items)
            {
                if (item.Index >= 2)
                {
                    if (item == lv)
                    {
                        item.ImageIndex = 5;
                    }
                    else
                    {
                        item.ImageIndex = 4;
                    }
                }
            }
        }

        /// <summary>
        /// The root of the open folder, for example "C:\" for "C:\Demos".
        /// </summary>
        public string CurrentDrive
        {
            get { return Path.GetPathRoot(_currentDirectory); }
        }

        /// <summary>
        /// Rebuilds the folder list with the parent row first, then the separator, then each
        /// subfolder, and refills the demo list. _currentDirectory is updated before enumeration.
        /// If GetDirectories then fails, the title already names the new folder and the catch
        /// clears the demo list.
        /// </summary>
        private void FillFolderList(String newFolder)
        {
            try
            {
                _frame.lstFolders.Items.Clear();

                ListViewItem parent = new ListViewItem("Parent Directory");
                parent.ImageIndex = 3;
                _frame.lstFolders.Items.Add(parent);

                ListViewItem sep = new ListViewItem("---------------------------------------------");
                _frame.lstFolders.Items.Add(sep);
                _currentDirectory = Path.GetFullPath(newFolder);

                DirectoryInfo dinfo = new DirectoryInfo(_currentDirectory);

                DirectoryInfo[] dirs = dinfo.GetDirectories();
                ListViewItem lv;
                foreach (DirectoryInfo dir in dirs)
                {
                    lv = _frame.lstFolders.Items.Add(dir.Name);
                    lv.ImageIndex = 4;
                }
                FillDemoList(_currentDirectory);

                PrintMessage("Changed Directory to: " + _currentDirectory);

                _frame.Text = "Ultraviolet MediaManager v2 RC 1 | Directory: " + _currentDirectory;

                
            }
            catch (Exception ex)
            {
                _frame.demoListView.Items.Clear();
                _frame.Text = "Ultraviolet MediaManager v2 RC 1 | Directory: " + _currentDirectory;
                PrintMessage("Could not open directory " + newFolder + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Library.IsValidFilePath decides which files count as demos. Cached demos are re-added
        /// only while Show is true. Files seen for the first time are created, cached under their
        /// full path and listed whatever filter is active. A failure is reported in the status bar.
        /// </summary>
        private void FillDemoList(string path)
        {
            
            _frame.Cursor = Cursors.Default;
            try
            {

                _frame.demoListView.Items.Clear();
                DirectoryInfo dinfo = new DirectoryInfo(path);

                FileInfo[] files = dinfo.GetFiles();

                foreach (FileInfo finfo in files)
                {
                    if (Library.IsValidFilePath(finfo.FullName))
                    {
                        if (_demoList.ContainsKey(finfo.FullName))
                        {
                            Demo demo = _demoList[finfo.FullName];
                            if (demo.Show)
                            {
                                _frame.demoListView.Items.Add(demo.ListViewItem);
                            }
                        }
                        else
                        {
                            Demo demo = new Demo(finfo.Name, finfo.DirectoryName);
                            _frame.demoListView.Items.Add(demo.ListViewItem);
                            _demoList.Add(finfo.FullName, demo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PrintMessage("Could not list the demos in " + path + ": " + ex.Message);
            }

        }

        /// <summary>
        /// Hands out the live cache itself, so callers see and change the same Demo objects.
        /// </summary>
        public Dictionary<string, Demo> DemoList
        {
            get { return _demoList; }
        }

        public ListView DemoGUIList
        {
            get { return _frame.demoListView; }
        }

        /// <summary>
        /// Renames every row whose text equals the old name. The _demoList keys are not changed
        /// here.
        /// </summary>
        public void UpdateDemoListViewAfterManualRename(String newDemoName, String oldDemoName)
        {
            foreach (ListViewItem item in _frame.demoListView.Items)
            {
                if (item.Text.Equals(oldDemoName))
                {
                    item.Text = newDemoName;
                }
            }
        }

        /// <summary>
        /// Safe to call from worker threads. Invoke blocks the caller until the UI thread has set
        /// the status text.
        /// </summary>
        public void PrintMessage(String p)
        {
            if (_frame.InvokeRequired)
            {
                _frame.Invoke(new PrintDelegate(DoPrintMessage), p);
                return;
            }
            DoPrintMessage(p);
        }

        private void DoPrintMessage(string msg)
        {
            _frame.toolStripStatusLabel.Text = msg;
        }

        protected delegate void PrintDelegate(string msg);


        /// <summary>
        /// Sets Show on every cached demo, not just those in the current folder, and then relists
        /// the folder. An empty filter shows everything. Index 0 matches DemoName, index 1 uses
        /// ContainsPlayer with the raw text, and index 2 matches DemoName or MapName. Name and map
        /// tests ignore case, so "Goal" shows "goal_final". Any other index leaves flags untouched.
        /// </summary>
        private void RefreshFilter()
        {
            if (initializing)
                return;

            if (_frame.txtFilter.Text.Equals(String.Empty))
            {
                foreach (String key in _demoList.Keys)
                {
                    _demoList[key].Show = true;
                }
                FillDemoList(_currentDirectory);
                return;
            }

            foreach (String key in _demoList.Keys)
            {
                switch (_frame.cmbFilters.SelectedIndex)
                {
                    case 0:
                        if (_demoList[key].DemoName.ToLower().Contains(_frame.txtFilter.Text.ToLower()))
                        {
                            _demoList[key].Show = true;
                        }
                        else
                        {
                            _demoList[key].Show = false;
                        }
                        break;
                    case 1:
                        if(_demoList[key].ContainsPlayer(_frame.txtFilter.Text))
                        {
                            _demoList[key].Show = true;
                        }
                        else
                        {
                            _demoList[key].Show = false;
                        }
                        break;
                    case 2:
                        if (_demoList[key].DemoName.ToLower().Contains(_frame.txtFilter.Text.ToLower()))
                        {
                            _demoList[key].Show = true;
                        }
                        else if (_demoList[key].MapName.ToLower().Contains(_frame.txtFilter.Text.ToLower()))
                        {
                            _demoList[key].Show = true;
                        }
                        else
                        {
                            _demoList[key].Show = false;
                        }
                        break;
                }
            }
            FillDemoList(_currentDirectory);
        }


        /// <summary>
        /// Returns the text, meaning the file name rather than the full path, of each checked row
        /// in list order.
        /// </summary>
        public List<String> SelectedItems
        {
            get
            {
                List<String> selItems = new List<String>();
                foreach (ListViewItem item in _frame.demoListView.Items)
                {
                    if (item.Checked)
                    {
                        selItems.Add(item.Text);
                    }
                }
                return selItems;
            }
        }


        delegate void UpdateGUIDelegate(Demo demo);

        /// <summary>
        /// Marshals onto the UI thread before touching controls, because the decode completion
        /// paths also call it.
        /// </summary>
        private void UpdateDemoInfo(Demo currentDemo)
        {
            if (_frame.InvokeRequired)
            {
                _frame.Invoke(new UpdateGUIDelegate(DoUpdateGUI), currentDemo);
                return;
            }
            DoUpdateGUI(currentDemo);
        }

        /// <summary>
        /// A demo without data starts a background decode and returns. DoDecodeDemoCompleted calls
        /// back in once HasData is true, and only then are the comment and rating loaded, each tab
        /// refreshed and the comment written to the row's second column.
        /// </summary>
        private void DoUpdateGUI(Demo demo)
        {
            if (demo == null)
                return;

            _currentDemo = demo;

            if (!demo.HasData)
            {
                DecodeSingleDemo(demo);
                return;
            }
            demo.Comment = _db.GetComment(demo);
            demo.Rating = _db.GetRating(demo);

            foreach (TabPage tab in _frame.tabControl1.TabPages)
            {
                // The first control of every tab page must implement IPanel, or this cast throws.
                IPanel panel = (IPanel)tab.Controls[0];
                if (panel != null)
                {

                    panel.UpdateTab(demo, this);
                }
            }
            _frame.tabControl1.Enabled = true;

            
            demo.ListViewItem.SubItems[1].Text = demo.Comment;
            _frame.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Refuses while another decode runs. It hands the worker the demo's key rather than the
        /// object, and the demo is looked up again on each side.
        /// </summary>
        private void DecodeSingleDemo(Demo demo)
        {
            if (_decoding)
            {
                PrintMessage("Decoding already, please wait and try again");
                return;
            }
            _decoding = true;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += DoDecodeDemo;
            bw.RunWorkerCompleted += DoDecodeDemoCompleted;
            LoadInfo info = new LoadInfo(demo.DemoFullPath);
            bw.RunWorkerAsync(info);
        }

        /// <summary>
        /// On error the busy flag is cleared and the failure is shown. On success the echoed
        /// LoadInfo locates the demo, its panels are refreshed, and it is stored through _db before
        /// the flag is cleared.
        /// </summary>
        private void DoDecodeDemoCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                _decoding = false;
                UpdateTaskState("Decoding failed: " + e.Error.Message, false);
                return;
            }
            LoadInfo info = (LoadInfo)e.Result;
            Demo demo = _demoList[info.DemoKey];
            if (demo == null)
            {
                _decoding = false;
                return;
            }
            UpdateTaskState("Decoded demo: " + demo.DemoName + " in " + demo.DecodeTime, false);

            UpdateDemoInfo(demo);

            _db.InsertDemo(demo);
            _decoding = false;
        }

        /// <summary>
        /// Runs on the worker thread. The decode is timed with QueryPerfCounter and its TimeString
        /// is kept in DecodeTime for the status message.
        /// </summary>
        private void DoDecodeDemo(object sender, DoWorkEventArgs e)
        {
            LoadInfo info = (LoadInfo)e.Argument;
            Demo demo = _demoList[info.DemoKey];
            if (demo == null)
            {
                _decoding = false;
                return;
            }
            UpdateTaskState("Decoding demo: " + demo.DemoName, true);

            QueryPerfCounter counter = new QueryPerfCounter();

            counter.Start();
            if (Library.IsETDemo(demo.DemoExtension))
            {
                _decoder.DecodeDemo(demo);
            }
            else
            {
                _decoder.DecodeDemo(demo);
            }
            counter.Stop();
            demo.DecodeTime = counter.TimeString;
            counter = null;


            // Echoing the LoadInfo is what lets the completed handler find the demo. Without it
            // e.Result stays null and the unboxing cast there throws.
            e.Result = e.Argument;
        }

        public void SetComment(Demo demo, String comment)
        {
            _db.SetComment(demo, comment);
        }

        public void SetRating(Demo demo, int rating)
        {
            _db.SetRating(demo, rating);
        }

        delegate void UpdateTaskStateDelegate(String message, bool running);

        /// <summary>
        /// With running true it shows a marquee bar and the running label. With false it hides both
        /// and restores the default cursor.
        /// </summary>
        public void UpdateTaskState(String msg, bool running)
        {
            if (_frame.InvokeRequired)
            {
                _frame.Invoke(new UpdateTaskStateDelegate(DoUpdateTaskState), msg, running);
                return;
            }
            DoUpdateTaskState(msg, running);
        }

        private void DoUpdateTaskState(String msg, bool running)
        {
            PrintMessage(msg);
            
            // The bar is reset to 0 of 0–100 on every call, whichever state follows.
            _frame.progressBar.Minimum = 0;
            _frame.progressBar.Maximum = 100;
            _frame.progressBar.Value = 0;

            if (running)
            {
                _frame.progressBar.Style = ProgressBarStyle.Marquee;
                _frame.progressBar.Visible = true;
                _frame.lblIndicateRunning.Visible = true;
            }
            else
            {
                _frame.Cursor = Cursors.Default;
                _frame.progressBar.Style = ProgressBarStyle.Blocks;
                _frame.progressBar.Visible = false;
                _frame.lblIndicateRunning.Visible = false;
            }
        }

        /// <summary>
        /// Called from worker loops. It scrolls the demo list to the demo's row on the list's own
        /// thread.
        /// </summary>
        private void EnsureVisibility(Demo demo)
        {
            if (_frame.demoListView.InvokeRequired)
            {
                _frame.demoListView.Invoke(new UpdateGUIDelegate(DoEnsureVisibility), demo);
                return;
            }
            DoEnsureVisibility(demo);
        }

        private void DoEnsureVisibility(Demo demo)
        {
            _frame.demoListView.EnsureVisible(demo.ListViewItem.Index);
        }

        private void RescanDemos()
        {
            if (initializing)
                return;
            DecodeSelectedDemos();
        }

        /// <summary>
        /// Checked rows are read on the UI thread and turned into full-path keys before the worker
        /// starts, so the worker never reads the ListView. The busy flag and wait cursor are set
        /// first. The completed handler clears both.
        /// </summary>
        private void DecodeSelectedDemos()
        {
            if (_decoding)
            {
                System.Windows.Forms.MessageBox.Show("The decoder is busy, please wait until the current operation is finished");
                return;
            }
            if (initializing)
                return;
            
            _decoding = true;
            _frame.Cursor = Cursors.WaitCursor;

            List<String> items = new List<string>();
            foreach (ListViewItem item in _frame.demoListView.Items)
            {
                if (item.Checked)
                {
                    items.Add(Path.Combine(_currentDirectory, item.Text));
                }
            }

            BackgroundWorker bw = new BackgroundWorker();
            bw.RunWorkerCompleted += doDecodeSelectedDemosCompleted;
            bw.DoWork += doDecodeSelectedDemos;

            bw.RunWorkerAsync(items.ToArray());
        }

        /// <summary>
        /// Decodes every key again, even demos that already hold data, and skips keys not in the
        /// cache. e.Result is overwritten on each pass, so it ends as the last decoded demo, or
        /// null if none was found. An exception ends the loop and reaches the completed handler as
        /// e.Error.
        /// </summary>
        private void doDecodeSelectedDemos(object sender, DoWorkEventArgs e)
        {
            String[] items = (string[]) e.Argument;
            
            foreach (String item in items)
            {
                Demo demo;
                _demoList.TryGetValue(item, out demo);
                if (demo == null)
                    continue;
                UpdateTaskState("Decoding Demo " + demo.DemoName, true);

                QueryPerfCounter counter = new QueryPerfCounter();

                counter.Start();
                if (Library.IsETDemo(demo.DemoExtension))
                {
                    _decoder.DecodeDemo(demo);
                }
                else
                {
                    _decoder.DecodeDemo(demo);
                }
                counter.Stop();
                demo.DecodeTime = counter.TimeString;
                counter = null;

                EnsureVisibility(demo);

                UpdateTaskState("Decoded Demo " + demo.DemoName + " in " + demo.DecodeTime, false);

                e.Result = demo;


            }
         
        }
        /// <summary>
        /// The flag and cursor are reset before the error check, so a failure does not leave the
        /// decoder blocked. A null result makes DoUpdateGUI return at once.
        /// </summary>
        private void doDecodeSelectedDemosCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _decoding = false;
            _frame.Cursor = Cursors.Default;
            if (e.Error != null)
            {
                UpdateTaskState("Decoding failed: " + e.Error.Message, false);
                return;
            }
            UpdateDemoInfo((Demo)e.Result);
        }

        private void FragScanDemos()
        {
            if (initializing)
                return;
            DecodeFragscanDemos();
        }

        /// <summary>
        /// Mirrors DecodeSelectedDemos, but the worker frag-scans each checked demo instead of only
        /// decoding it.
        /// </summary>
        private void DecodeFragscanDemos()
        {
            if (_decoding)
            {
                System.Windows.Forms.MessageBox.Show("The decoder is busy, please wait until the current operation is finished");
                return;
            }
            if (initializing)
                return;

            _decoding = true;
            _frame.Cursor = Cursors.WaitCursor;

            List<String> items = new List<string>();
            foreach (ListViewItem item in _frame.demoListView.Items)
            {
                if (item.Checked)
                {
                    items.Add(Path.Combine(_currentDirectory, item.Text));
                }
            }

            BackgroundWorker bw = new BackgroundWorker();
            bw.RunWorkerCompleted += doFragscanSelectedDemosCompleted;
            bw.DoWork += doFragscanSelectedDemos;
            bw.RunWorkerAsync(items.ToArray());
        }

        /// <summary>
        /// Decodes only demos without data. For the others DecodeTime keeps its earlier value,
        /// which the status message then repeats. Each scan result has its colour codes removed and
        /// is written next to the demo as "&lt;full path&gt;.txt", so "C:\d\final.dm" yields
        /// "C:\d\final.dm.txt". The file is overwritten if it already exists.
        /// </summary>
        private void doFragscanSelectedDemos(object sender, DoWorkEventArgs e)
        {
            String[] items = (string[])e.Argument;

            foreach (String item in items)
            {
                Demo demo;
                _demoList.TryGetValue(item, out demo);
                if (demo == null)
                    continue;
                UpdateTaskState("Decoding Demo " + demo.DemoName, true);

                QueryPerfCounter counter = new QueryPerfCounter();
                if(!demo.HasData)
                {
                    counter.Start();
                    if (Library.IsETDemo(demo.DemoExtension))
                    {
                        _decoder.DecodeDemo(demo);
                    }
                    else
                    {
                        _decoder.DecodeDemo(demo);
                    }
                    counter.Stop();
                    demo.DecodeTime = counter.TimeString;
                }
                counter = null;
                
                UpdateTaskState("Decoded Demo " + demo.DemoName + " in " + demo.DecodeTime, false);

                // The three settings are read and parsed again for every demo. InitRegistry
                // defaults them to "3", "30" and "false". Text that will not parse throws and ends
                // the worker with e.Error.
                string fraglist = ManagedDemoReader.Library.FragScanner(demo, -1, int.Parse(RegistryGet(RegistryValues.AUTOSCANFRAGS)), int.Parse(RegistryGet(RegistryValues.AUTOSCANTIME)),bool.Parse(RegistryGet(RegistryValues.AUTOSCANTK)));
                fraglist = Library.RemoveColorCodes(fraglist);
                if (fraglist != null)
                {
                    using (StreamWriter wr = new StreamWriter(demo.DemoFullPath + ".txt"))
                    {
                        wr.Write(fraglist);
                        wr.Flush();
                        wr.Close();
                    }
                }

                EnsureVisibility(demo);

                UpdateTaskState("Fragscanned Demo " + demo.DemoName, false);

                e.Result = demo;
            }

        }

        /// <summary>
        /// Only failures are reported here. Unlike the decode path, no panel is refreshed
        /// afterwards.
        /// </summary>
        private void doFragscanSelectedDemosCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _decoding = false;
            _frame.Cursor = Cursors.Default;
            if (e.Error != null)
                UpdateTaskState("Fragscan failed: " + e.Error.Message, false);
        }

        /// <summary>
        /// Needs a current demo and a console, and refuses demos with the ".tv_84" extension.
        /// Before any other step it sends "disconnect" to the console. The demo is then copied into
        /// the game's demo folder, the game is started if it is not running, and a demo command is
        /// sent through the console.
        /// </summary>
        public void StartDemo()
        {
            if (_currentDemo == null)
            {
                return;
            }
            if (_console == null)
                return;

            if (_currentDemo.DemoExtension.ToLower().Equals(".tv_84"))
            {
                MessageBox.Show("ETTV demos cant be played out of the box. Ask google for help!");
                return;
            }
            _console.PrintConsole("disconnect");

            String exe;
            String exePath;
            String mod;
            String demoPath;
            if (!GetGameInfo(out exe, out exePath, out mod, out demoPath, _currentDemo))
            {
                MessageBox.Show("No Game Directory set, please adjust the settings in the Settings Page");
                return;
            }
            // Copies only when no file of that name exists yet. _lastDemo therefore names only
            // files this method created, and a demo that was already in the folder is never
            // deleted by it. Failures deleting the previous copy are ignored.
            if (!File.Exists(Path.Combine(demoPath, _currentDemo.DemoName)))
            {
                File.Copy(_currentDemo.DemoFullPath, Path.Combine(demoPath, _currentDemo.DemoName));

                if(_lastDemo != null && File.Exists(_lastDemo))
                {
                    try {
                        File.Delete(_lastDemo);
                    }
                    catch {
                    }
                }

                _lastDemo = Path.Combine(demoPath, _currentDemo.DemoName);
            }
            if (!_console.IsGameRunning)
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = exe;
                // Quotes are stripped from the mod name so it cannot close the quoted argument. A
                // mod "mymod" gives: +set fs_game "mymod".
                info.Arguments = "+set fs_game \"" + mod.Replace("\"", "") + "\"";
                info.WorkingDirectory = exePath;
                Process.Start(info);

                // Gives the new process a moment to start before the console rescans.
                Thread.Sleep(400);
            }
            _console.ReScan();
            _console.ReScan();

            // The command uses the file name without extension, so "C:\d\final.dm" sends demo
            // "final". A false return is reported as the game not running.
            if (!_console.PrintConsole("demo \"" + Path.GetFileNameWithoutExtension(_currentDemo.DemoFullPath) + "\""))
            {
                MessageBox.Show("Could not launch demo, is the Game running?");
            }
        }

        /// <summary>
        /// Demos that Library.IsETDemo accepts use the ETGAMEPATH setting. All others use
        /// Q3GAMEPATH.
        /// </summary>
        public String GetGamePath(Demo demo)
        {
            if (Library.IsETDemo(demo.DemoExtension))
            {
                return RegistryGet(RegistryValues.ETGAMEPATH);
            }
            return RegistryGet(RegistryValues.Q3GAMEPATH);
        }

        /// <summary>
        /// Expects the demo folder setting to be laid out as &lt;game
        /// folder&gt;\&lt;mod&gt;\&lt;demo folder&gt;, with no trailing separator. From
        /// "C:\G\mymod\demo", dropping the last part gives "C:\G\mymod\". Dropping one more gives
        /// "C:\G\" plus the executable name, so exePath is "C:\G". Removing exePath and the
        /// separators from the first string leaves the mod "mymod". The method returns false for an
        /// empty setting, an empty exe directory or a missing executable.
        /// </summary>
        private bool GetGameInfo(out string exe, out string exePath, out string mod, out string demoPath, Demo demo)
        {
            exe = null;
            exePath = null;
            mod = null;
            demoPath = GetGamePath(demo);
            if (demoPath == null || demoPath.Equals(""))
            {
                return false;
            }
            List<String> dirraw = new List<String>();
            dirraw.AddRange(demoPath.Split(Path.DirectorySeparatorChar));
            dirraw.RemoveAt(dirraw.Count - 1);
            StringBuilder builder = new StringBuilder();
            foreach (String str in dirraw)
            {
                builder.Append(str + Path.DirectorySeparatorChar);
            }

            mod = builder.ToString();

            dirraw.RemoveAt(dirraw.Count - 1);
            StringBuilder commandBuilder = new StringBuilder();
            foreach (String str in dirraw)
            {
                commandBuilder.Append(str + Path.DirectorySeparatorChar);
            }
            if (Library.IsETDemo(demo.DemoExtension))
            {
                commandBuilder.Append("ET.exe");
            }
            else
            {
                commandBuilder.Append("quake3.exe");
            }
            exe = commandBuilder.ToString();
            exePath = Path.GetDirectoryName(exe);

            if (exePath.Equals(string.Empty))
            {
                return false;
            }
            mod = mod.Replace(exePath, "");
            mod = mod.Replace(Path.DirectorySeparatorChar.ToString(), "");

            if (!File.Exists(exe))
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Uses HKCU\Software\UVMediaManager\. It creates every enum value as "" when RegistryGet
        /// returns null, adds one to the start counter, and writes defaults for any boolean or scan
        /// setting that is still empty.
        /// </summary>
        private void InitRegistry()
        {
            _registry.ShowError = true;
            _registry.BaseRegistryKey = Microsoft.Win32.Registry.CurrentUser;
            _registry.SubKey = "Software\\UVMediaManager\\";

            foreach (RegistryValues value in Enum.GetValues(typeof(RegistryValues)))
            {
                if (RegistryGet(value) == null)
                {
                    RegistrySet(value, "");
                }
            }

            int i = 0;
            try
            {
                // An empty or non-numeric count, or one above short.MaxValue, throws, and the
                // catch leaves the count at 1. A stored "4" becomes "5".
                i = short.Parse(RegistryGet(RegistryValues.STARTS));
                i++;
            }
            catch
            {
                i++;
            }
            RegistrySet(RegistryValues.STARTS, i.ToString());

            if (RegistryGet(RegistryValues.PLAYBEEP).Equals(""))
            {
                RegistrySet(RegistryValues.PLAYBEEP, "true");
            }
            if (RegistryGet(RegistryValues.AUTOFILTERS).Equals(""))
            {
                RegistrySet(RegistryValues.AUTOFILTERS, "true");
            }

            if (RegistryGet(RegistryValues.AUTOSCANTK).Equals(""))
            {
                RegistrySet(RegistryValues.AUTOSCANTK, "false");
            }
            if (RegistryGet(RegistryValues.AUTOSCANTIME).Equals(""))
            {
                RegistrySet(RegistryValues.AUTOSCANTIME, "30");
            }
            if (RegistryGet(RegistryValues.AUTOSCANFRAGS).Equals(""))
            {
                RegistrySet(RegistryValues.AUTOSCANFRAGS, "3");
            }
        }

        /// <summary>
        /// Any exception while reading gives an empty string. A null from Read is passed through,
        /// and InitRegistry relies on that null to detect a missing value.
        /// </summary>
        public string RegistryGet(RegistryValues name)
        {
            String value = String.Empty;
            try
            {
                value = _registry.Read(name.ToString());
            }
            catch
            {
                return String.Empty;
            }
            return value;
        }

        /// <summary>
        /// Write failures go to the status bar instead of propagating. This needs _frame to be set,
        /// which the constructor does before InitRegistry.
        /// </summary>
        public void RegistrySet(RegistryValues key, string value)
        {
            try
            {
                _registry.Write(key.ToString(), value);
            }
            catch (Exception ex)
            {
                PrintMessage(ex.Message);
            }
        }
        
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ManagedDemoReader;
using MediaManager.Core;
using MediaManager.GUI;
using Microsoft.Win32;
using Xunit;
using static MediaManager.Tests.TestHelpers;

namespace MediaManager.Tests
{
    /// <summary>
    /// Each test gets its own demo folder. Dispose removes it together with the window.
    /// </summary>
    public class GuiTests : IDisposable
    {
        private readonly string _folder = DemoFolder();
        private MainFrame _frame;

        public void Dispose()
        {
            if (_frame != null && !_frame.IsDisposed)
                _frame.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void StartWritesTheDefaultsAndOpensTheLastFolder()
        {
            // Removing the key makes every setting fall back to its default. Passing false avoids
            // an exception when the key is absent.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\UVMediaManager", false);
            SetSetting("STARTS", "41");

            _frame = Start(_folder);

            Assert.Equal("Ultraviolet MediaManager v2 RC 1", _frame.Text);
            Assert.Equal("MediaManager: welcome!", _frame.toolStripStatusLabel.Text);
            Assert.NotEmpty(_frame.cmbDrive.Items);
            Assert.False(_frame.tabControl1.Enabled);
            GUIManager manager = _frame.Manager;
            // The start counter rises by one on each start: 41 becomes 42.
            Assert.Equal("42", manager.RegistryGet(GUIManager.RegistryValues.STARTS));
            Assert.Equal("true", manager.RegistryGet(GUIManager.RegistryValues.AUTOFILTERS));
            Assert.Equal("3", manager.RegistryGet(GUIManager.RegistryValues.AUTOSCANFRAGS));
            Assert.Equal("30", manager.RegistryGet(GUIManager.RegistryValues.AUTOSCANTIME));
            Assert.Equal("false", manager.RegistryGet(GUIManager.RegistryValues.AUTOSCANTK));
            // Only .dm_84 files are listed: notes.txt and the sub folder are not.
            Assert.Equal(new[] { "other.dm_84", "sample_260b.dm_84" },
                         _frame.demoListView.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t));
        }

        [Fact]
        public void BrowsesFoldersAndSavesTheLastOneOnQuit()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "sub", "inner"));
            File.Copy(Sample, Path.Combine(_folder, "sub", "inner", "a.dm_84"));
            _frame = Start(_folder);
            // Rows starting with "---" are separators and are left out of the comparison.
            Assert.Equal(new[] { "Parent Directory", "sub" },
                         _frame.lstFolders.Items.Cast<ListViewItem>().Select(i => i.Text).Where(t => !t.StartsWith("---")));

            // Here index 2 is the first sub folder.
            _frame.lstFolders.Items[2].Selected = true;
            Raise(_frame, "lstFolders_DoubleClick", EventArgs.Empty);
            Assert.Equal("Ultraviolet MediaManager v2 RC 1 | Directory: " + Path.Combine(_folder, "sub"), _frame.Text);
            // sub holds only the inner folder, so there are no demos to list.
            Assert.Empty(_frame.demoListView.Items);

            // Going up into a folder removed meanwhile, and listing it again, say why nothing is shown
            _frame.lstFolders.Items[2].Selected = true;
            Raise(_frame, "lstFolders_DoubleClick", EventArgs.Empty);
            Assert.Single(_frame.demoListView.Items);
            Directory.Delete(Path.Combine(_folder, "sub"), true);
            // Backspace goes up one folder, into sub, which no longer exists.
            Raise(_frame, "lstFolders_KeyDown", new KeyEventArgs(Keys.Back));
            Assert.StartsWith("Could not open directory " + Path.Combine(_folder, "sub") + ": ", _frame.toolStripStatusLabel.Text);
            Assert.Empty(_frame.demoListView.Items);
            // The title still names the folder that could not be opened.
            Assert.EndsWith("Directory: " + Path.Combine(_folder, "sub"), _frame.Text);
            _frame.btnFilters.PerformClick();
            // Filtering lists the current folder again and fails the same way.
            Assert.StartsWith("Could not list the demos in ", _frame.toolStripStatusLabel.Text);

            Raise(_frame, "lstFolders_KeyDown", new KeyEventArgs(Keys.Back));
            // A second Backspace reaches the test folder and its two demos.
            Assert.Equal(2, _frame.demoListView.Items.Count);

            _frame.lstFolders.Items[0].Selected = true;
            Raise(_frame, "lstFolders_DoubleClick", EventArgs.Empty);
            // GetTempPath ends in a separator, which the title's path lacks.
            Assert.EndsWith("Directory: " + Path.GetTempPath().TrimEnd('/'), _frame.Text);

            // A drive opens its root folder
            _frame.cmbDrive.SelectedIndex = 0;
            Raise(_frame, "cmbDrive_SelectedIndexChanged", EventArgs.Empty);
            Assert.EndsWith("Directory: " + Path.GetPathRoot(_folder), _frame.Text);

            _frame.quitToolStripMenuItem.PerformClick();
            // Quitting closes the window later, so the registry is read only once the window is
            // disposed.
            WaitFor(() => _frame.IsDisposed);
            Assert.Equal(Path.GetPathRoot(_folder), Registry.CurrentUser.OpenSubKey("Software\\UVMediaManager").GetValue("LASTDEMOFOLDER"));
        }

        [Fact]
        public void SelectingADemoDecodesAndShowsIt()
        {
            _frame = Start(_folder);

            Demo demo = Show(_frame, _folder, "sample_260b.dm_84");

            Assert.True(demo.HasData);
            Assert.True(_frame.tabControl1.Enabled);
            Assert.Equal("sample_260b.dm_84", _frame.infoPanel1.txt_DemoInfoName.Text);
            Assert.Equal("oasis", _frame.infoPanel1.grpMap.Text);
            Assert.Contains(_frame.infoPanel1.groupBox2.Controls.Cast<Control>(), c => c.Text == "DemoTest Server");

            // The garbage demo leaves the program usable
            Show(_frame, _folder, "other.dm_84");
            Assert.Equal("n/a", _frame.infoPanel1.grpMap.Text);
            Assert.DoesNotContain(_frame.infoPanel1.groupBox2.Controls.Cast<Control>(), c => c.Text == "DemoTest Server");
        }

        [Fact]
        public void ADecodeThatFailsIsReportedAndTheNextOneRuns()
        {
            File.Copy(Path.Combine(Path.GetDirectoryName(Sample), "broken_info.dm_84"), Path.Combine(_folder, "broken_info.dm_84"));
            _frame = Start(_folder);

            Row(_frame, "broken_info.dm_84").Selected = true;
            // Decoding runs in the background; the status text is the only sign that it has ended.
            WaitFor(() => _frame.toolStripStatusLabel.Text.StartsWith("Decoding failed: "));
            // Deselecting it makes the next Show select the sample alone.
            Row(_frame, "broken_info.dm_84").Selected = false;
            Assert.True(Show(_frame, _folder, "sample_260b.dm_84").HasData);

            // Rescan and fragscan end with their message too
            Row(_frame, "broken_info.dm_84").Checked = true;
            // Option 0 rescans the checked demos; option 1 fragscans them.
            _frame.cmbOption.SelectedIndex = 0;
            _frame.btnRunEvent.PerformClick();
            WaitFor(() => _frame.toolStripStatusLabel.Text.StartsWith("Decoding failed: "));
            _frame.cmbOption.SelectedIndex = 1;
            _frame.btnRunEvent.PerformClick();
            WaitFor(() => _frame.toolStripStatusLabel.Text.StartsWith("Fragscan failed: "));
            // The progress bar is hidden even after a failed run.
            Assert.False(_frame.progressBar.Visible);

            // A scan that cannot be written (a full disk) is reported, and its file is closed
            Row(_frame, "broken_info.dm_84").Checked = false;
            Row(_frame, "sample_260b.dm_84").Checked = true;
            // Writes through a link to /dev/full fail as if the disk were full. The scan file is
            // the demo's name plus ".txt".
            using (Process ln = Process.Start("ln", "-s /dev/full \"" + Path.Combine(_folder, "sample_260b.dm_84.txt") + "\""))
                ln.WaitForExit();
            _frame.toolStripStatusLabel.Text = "";
            _frame.btnRunEvent.PerformClick();
            WaitFor(() => _frame.toolStripStatusLabel.Text.StartsWith("Fragscan failed: "));
            // This lists this process's open descriptors that point at /dev/full. Empty output
            // means the scan file was closed.
            ProcessStartInfo open = new ProcessStartInfo("find", "/proc/" + Process.GetCurrentProcess().Id + "/fd -lname /dev/full")
                { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process find = Process.Start(open))
                Assert.Equal("", find.StandardOutput.ReadToEnd());
        }

        [Fact]
        public void RescanDecodesTheCheckedDemosAndTheFiltersPickFromThem()
        {
            _frame = Start(_folder);
            _frame.chkSelectAll.Checked = true;
            Assert.All(_frame.demoListView.Items.Cast<ListViewItem>(), i => Assert.True(i.Checked));

            _frame.cmbOption.SelectedIndex = 0;
            _frame.btnRunEvent.PerformClick();
            // The cursor returning to default marks the end of the run, after the last decode.
            WaitFor(() => _frame.Manager.DemoList.Values.All(d => d.HasData) && _frame.Cursor == Cursors.Default);

            Func<int, string, string[]> filter = (kind, text) =>
            {
                _frame.cmbFilters.SelectedIndex = kind;
                _frame.txtFilter.Text = text;
                _frame.btnFilters.PerformClick();
                return _frame.demoListView.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t).ToArray();
            };
            // Kind 1 matches player names and kind 2 the map, both ignoring case. Kind 0 matches
            // the file name, and empty text lists every demo.
            Assert.Equal(new[] { "sample_260b.dm_84" }, filter(1, "charlie"));
            Assert.Equal(new[] { "sample_260b.dm_84" }, filter(2, "OASIS"));
            Assert.Equal(new[] { "other.dm_84" }, filter(0, "oth"));
            Assert.Equal(new[] { "other.dm_84", "sample_260b.dm_84" }, filter(0, ""));
        }

        [Fact]
        public void FragscanWritesTheSpreesBesideTheDemo()
        {
            _frame = Start(_folder);
            _frame.chkSelectAll.Checked = true;

            _frame.cmbOption.SelectedIndex = 1;
            _frame.btnRunEvent.PerformClick();
            string scan = Path.Combine(_folder, "sample_260b.dm_84.txt");
            // The garbage demo, which has no recorder, does not stop the scan
            string last = _frame.demoListView.Items[_frame.demoListView.Items.Count - 1].Text;
            // The status names the last row only once the whole scan has ended.
            WaitFor(() => _frame.toolStripStatusLabel.Text == "Fragscanned Demo " + last);
            Assert.True(File.Exists(Path.Combine(_folder, "other.dm_84.txt")));

            Assert.Contains("BravoRenamed was killed by Alpha's MP40", File.ReadAllText(scan));
            Assert.Contains("Local Player was killed | Damage given: 270", File.ReadAllText(scan));
        }

        [Fact]
        public void RatingAndCommentAreKeptInTheDatabase()
        {
            _frame = Start(_folder);
            Demo demo = Show(_frame, _folder, "sample_260b.dm_84");

            _frame.infoPanel1.radioRating4.PerformClick();
            _frame.tabControl1.SelectedIndex = 1;
            _frame.demoControl1.txtComment.Text = "great spree";
            _frame.demoControl1.btnSaveComment.PerformClick();

            // The comment appears in column 1 of the demo's row.
            Assert.Equal("great spree", Row(_frame, "sample_260b.dm_84").SubItems[1].Text);
            // A new SqlManager reads from the database, so this checks what was stored, not what
            // the window holds.
            SqlManager restarted = new SqlManager(_frame.Manager);
            Assert.Equal(4, restarted.GetRating(demo));
            Assert.Equal("great spree", restarted.GetComment(demo));

            Show(_frame, _folder, "other.dm_84");
            Row(_frame, "sample_260b.dm_84").Selected = true;
            Pump();
            Assert.True(_frame.infoPanel1.radioRating4.Checked);
            Assert.Equal("great spree", _frame.demoControl1.txtComment.Text);
        }

        [Fact]
        public void RenameAndDeleteFromTheInfoPanel()
        {
            _frame = Start(_folder);
            Show(_frame, _folder, "sample_260b.dm_84");

            _frame.infoPanel1.txt_DemoInfoName.Text = "renamed.dm_84";
            _frame.infoPanel1.btnRename.PerformClick();

            Assert.True(File.Exists(Path.Combine(_folder, "renamed.dm_84")));
            Assert.False(File.Exists(Path.Combine(_folder, "sample_260b.dm_84")));
            Assert.NotNull(Row(_frame, "renamed.dm_84"));
            Demo renamed = _frame.Manager.DemoList[Path.Combine(_folder, "renamed.dm_84")];

            // A name that exists already is refused, and both files stay
            renamed.NewDemoName = "other.dm_84";
            // The rename is refused with false instead of overwriting the other file.
            Assert.False(renamed.RenameDemo());
            Assert.True(File.Exists(Path.Combine(_folder, "renamed.dm_84")));

            // The renamed demo is decoded again when shown
            Row(_frame, "renamed.dm_84").Selected = false;
            Show(_frame, _folder, "renamed.dm_84");

            // A file that cannot be deleted stays in the list
            string path = Path.Combine(_folder, "renamed.dm_84");
            // The immutable flag makes the delete fail even for root.
            Chattr("+i", path);
            // The failed delete shows exactly one message box.
            Assert.Equal(1, ClickPastMessageBox(_frame.infoPanel1.btnDelete));
            Chattr("-i", path);
            Assert.True(_frame.Manager.DemoList.ContainsKey(path));
            Assert.NotNull(Row(_frame, "renamed.dm_84"));

            // A successful delete must show no message box; otherwise this click would block on
            // it.
            _frame.infoPanel1.btnDelete.PerformClick();

            Assert.False(File.Exists(Path.Combine(_folder, "renamed.dm_84")));
            Assert.Null(Row(_frame, "renamed.dm_84"));
            // With no demo shown, the tabs are disabled again.
            Assert.False(_frame.tabControl1.Enabled);
        }

        [Fact]
        public void CopiesThePlayStringAndExportsTheDemo()
        {
            _frame = Start(_folder);
            Show(_frame, _folder, "sample_260b.dm_84");

            _frame.btnClipboard.PerformClick();
            // The play string uses the file name with its extension.
            Assert.Equal("/demo sample_260b.dm_84", Clipboard.GetText());

            _frame.btnXMLExport.PerformClick();
            XElement xml = XElement.Load(Path.Combine(_folder, "sample_260b.dm_84.xml"));
            Assert.Equal("oasis", (string)xml.Attribute("map"));
            // Names are exported without colour codes, and in player order.
            Assert.Equal(new[] { "Alpha", "BravoRenamed", "Charlie", "Delta" },
                         xml.Element("players").Elements().Select(p => (string)p.Attribute("name")));
            Assert.Equal(7, xml.Element("kills").Elements().Count());
            Assert.Equal(3, xml.Element("chat").Elements().Count());
        }

        [Fact]
        public void SettingsAreSavedAndTheAboutBoxOpens()
        {
            _frame = Start(_folder);
            _frame.programSettingsToolStripMenuItem.PerformClick();
            SettingsFrame settings = Application.OpenForms.OfType<SettingsFrame>().Single();

            settings.txtETPath.Text = "/games/et/etmain/demos";
            settings.chkAutoFilters.Checked = false;
            settings.numFragKills.Value = 4;
            settings.numFragSeconds.Value = 20;
            settings.chkFragTeamKills.Checked = true;
            settings.btnSave.PerformClick();

            GUIManager manager = _frame.Manager;
            // The saved game path is returned whatever the demo.
            Assert.Equal("/games/et/etmain/demos", manager.GetGamePath(new Demo("a.dm_84", _folder)));
            Assert.Equal("false", manager.RegistryGet(GUIManager.RegistryValues.AUTOFILTERS));
            Assert.Equal("4", manager.RegistryGet(GUIManager.RegistryValues.AUTOSCANFRAGS));
            Assert.Equal("20", manager.RegistryGet(GUIManager.RegistryValues.AUTOSCANTIME));
            Assert.Equal("true", manager.RegistryGet(GUIManager.RegistryValues.AUTOSCANTK));

            _frame.aboutToolStripMenuItem.PerformClick();
            AboutBox about = Application.OpenForms.OfType<AboutBox>().Single();
            Assert.Contains(about.Controls.Cast<Control>(), c => c.Text == "Ultraviolet MediaManager");
            about.Close();
        }
    }
}

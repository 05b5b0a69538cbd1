using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ManagedDemoReader;
using MediaManager.GUI;
using Microsoft.Win32;
using Xunit;

// The GUI tests share one registry key, one database and the game's console port
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MediaManager.Tests
{
    internal static class TestHelpers
    {
        public static string Sample
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample_260b.dm_84"); }
        }

        public static Demo Decode(string file)
        {
            Demo demo = new Demo(Path.GetFileName(file), Path.GetDirectoryName(file));
            new ManagedParser().DecodeDemo(demo);
            return demo;
        }

        // A folder holding the sample, a file of garbage, a text file and a sub folder
        public static string DemoFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "uvmm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.Copy(Sample, Path.Combine(dir, "sample_260b.dm_84"));
            File.WriteAllBytes(Path.Combine(dir, "other.dm_84"), new byte[] { 1, 0, 0, 0, 9, 0, 0, 0, 7, 7, 7, 7, 7, 7, 7, 7, 7 });
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "not a demo");
            return dir;
        }

        public static void SetSetting(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\UVMediaManager\\"))
            {
                key.SetValue(name, value);
            }
        }

        // The main window, started on the given folder, as Main starts it
        public static MainFrame Start(string folder)
        {
            // This is set before the window is built, because the window opens this folder when it
            // starts.
            SetSetting("LASTDEMOFOLDER", folder);
            // As under Application.Run, background work reports back on the window's thread
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            MainFrame frame = new MainFrame();
            frame.Show();
            // Pumping lets the load handlers run before the test goes on.
            Pump();
            return frame;
        }

        public static void Pump()
        {
            Application.DoEvents();
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Every wait fails with "timed out" after 20 seconds.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                // Pumping delivers the results that background work posts to the window's thread.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static ListViewItem Row(MainFrame frame, string name)
        {
            foreach (ListViewItem item in frame.demoListView.Items)
            {
                if (item.Text == name)
                    return item;
            }
            // Null means the row is absent; some tests assert exactly that.
            return null;
        }

        // Selects a demo in the list and waits until it is decoded and shown
        public static Demo Show(MainFrame frame, string folder, string name)
        {
            Row(frame, name).Selected = true;
            // This status text is the sign that the background decode has finished.
            WaitFor(() => frame.toolStripStatusLabel.Text.StartsWith("Decoded demo: " + name + " in "));
            Pump();
            // DemoList is keyed by the full path.
            return frame.Manager.DemoList[Path.Combine(folder, name)];
        }

        // Clicks the button and closes each message box that it shows; returns how many it showed
        public static int ClickPastMessageBox(Button button)
        {
            int shown = 0;
            // A Forms timer ticks on the window's thread, even inside a message box's modal loop,
            // so it can close the box.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToArray copies the forms first, so closing one does not change the
                    // collection being walked.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        shown++;
                        box.Close();
                    }
                };
                timer.Start();
                // PerformClick returns only once every message box it opened has been closed.
                button.PerformClick();
            }
            return shown;
        }

        // Sets or clears a file's immutable flag, which keeps even root from deleting it
        public static void Chattr(string flag, string file)
        {
            using (Process chattr = Process.Start("chattr", flag + " \"" + file + "\""))
            {
                chattr.WaitForExit();
                // A nonzero exit, such as a lack of permission, fails the test.
                Assert.Equal(0, chattr.ExitCode);
            }
        }

        // Raises one of GUIManager's private event handlers, as the control's event would
        public static void Raise(MainFrame frame, string handler, EventArgs args)
        {
            // The handlers belong to GUIManager and get the window as the sender.
            typeof(MediaManager.Core.GUIManager).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(frame.Manager, new object[] { frame, args });
        }
    }
}

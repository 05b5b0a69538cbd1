using System;
using System.Windows.Forms;
using MediaManager.GUI;

namespace MediaManager
{
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for the clipboard and dialogs.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainFrame());
        }
    }
}

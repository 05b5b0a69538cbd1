using System;
using System.Drawing;
using System.Windows.Forms;

namespace MediaManager.GUI
{
    // Shows the start-up steps until the main window is up
    public class StartSplash : Form
    {
        private readonly Label _lblStep;

        public StartSplash(bool show, MainFrame frame)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 90);
            BackColor = Color.FromArgb(40, 20, 70);
            ShowInTaskbar = false;

            Label title = new Label { Text = "Ultraviolet MediaManager", ForeColor = Color.White, Location = new Point(12, 14),
                                      Size = new Size(336, 26), Font = new Font(Font.FontFamily, 14F, FontStyle.Bold) };
            _lblStep = new Label { ForeColor = Color.White, Location = new Point(12, 56), Size = new Size(336, 20) };
            Controls.Add(title);
            Controls.Add(_lblStep);

            frame.Shown += delegate { Close(); };
            if (show)
            {
                Show();
            }
        }

        public void step(string text)
        {
            _lblStep.Text = text + "...";
            Application.DoEvents();
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using ManagedDemoReader;
using MediaManager.Core;

namespace MediaManager.GUI.Panels {
    // The current demo's comment, saved through GUIManager.SetComment
    public class CommentPanel : UserControl, IPanel {
        private Demo _demo;
        private GUIManager _manager;
        public TextBox txtComment;
        public Button btnSaveComment;

        public CommentPanel() {
            txtComment = new TextBox { Multiline = true, Location = new Point(3, 3), Size = new Size(430, 120),
                                       Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            btnSaveComment = new Button { Text = "Save comment", Location = new Point(3, 129), Size = new Size(110, 23) };
            btnSaveComment.Click += btnSaveComment_Click;
            Controls.Add(txtComment);
            Controls.Add(btnSaveComment);
        }

        public void UpdateTab(Demo demo, GUIManager manager) {
            _demo = demo;
            _manager = manager;
            txtComment.Text = demo == null ? string.Empty : demo.Comment;
        }

        private void btnSaveComment_Click(object sender, EventArgs e) {
            if (_demo == null) {
                return;
            }
            _manager.SetComment(_demo, txtComment.Text);
            _demo.Comment = txtComment.Text;
            _demo.ListViewItem.SubItems[1].Text = txtComment.Text;
        }
    }
}

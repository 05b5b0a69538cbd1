/*
 * A WinForms panel shows one demo's details: its name, map, four message-of-the-day lines, server
 * hostname and the full server config table, plus a rating selector and rename and delete buttons.
 * UpdateTab stores the demo and the GUIManager, then FillServerInfo copies the demo's data into
 * the controls. The rating, rename and delete handlers write changes back through the stored
 * manager and demo, so UpdateTab has to run before the user acts. The inner map box paints its own
 * image on every repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;
using ManagedDemoReader;
using MediaManager.Core;
using Resources;
using Ultraviolet.MovieMaker;
using Library = MediaManager.Core.Library;

namespace MediaManager.GUI.Panels {
    /// <summary>
    /// Implements IPanel so the GUI can hand it the selected demo through UpdateTab.
    /// </summary>
    public class InfoPanel : UserControl, IPanel {
        private Demo _demo;
        private GUIManager _manager;
        private IContainer components;
        private ListView listView2;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        public GroupBox groupBox2;
        private Label txtmotd4;
        private Label label9;
        private Label txtmotd3;
        private Label label7;
        private Label txtmotd2;
        private Label label5;
        private Label txtmotd1;
        private Label textbox1;
        private Label txtServerName;
        private Label label2;
        public GroupBox grpMap;
        public GroupBox groupBox1;
        public GroupBox grpb_DemoInfosName;
        private Label lblNewName;
        private Panel panel1;
        public Button btnRename;
        public RadioButton radioRating5;
        private ImageList starsImageList;
        public RadioButton radioRating4;
        public RadioButton radioRating3;
        public RadioButton radioRating2;
        public RadioButton radioRating1;
        private Label lbl_DemoInfos_Rating;
        private Label lbl_DemoInfo_Name;
        public TextBox txt_DemoInfoName;
        public Button btnDelete;

        /// <summary>
        /// Supplies the map images by name that groupBox1_Paint draws.
        /// </summary>
        private Resource res = new Resource();

        public InfoPanel() {
            InitializeComponent();
            // Subscribed after InitializeComponent, because groupBox1 only exists once that has
            // run.
            groupBox1.Paint += groupBox1_Paint;
        }

        #region IPanel Members

        public void UpdateTab(Demo demo, GUIManager manager) {
            _demo = demo;
            _manager = manager;
            Enabled = true;
            // Passes 0 to GameConsole when Library.IsETDemo accepts the demo's extension, and 1
            // for any other demo.
            if (Library.IsETDemo(demo.DemoExtension)) {
                manager.GameConsole = new GameConsole(0);
            }
            else {
                manager.GameConsole = new GameConsole(1);
            }
            FillServerInfo();
        }

        #endregion

        private void groupBox1_Paint(object sender, PaintEventArgs e) {
            // Any exception while drawing is swallowed, which leaves the box unpainted instead of
            // failing the paint.
            try {
                Graphics g = e.Graphics;
                string filename;
                if (_demo == null) {
                    filename = "unknown";
                }
                else {
                    filename = _demo.MapName;
                    // A null image for the map name switches to the "unknown" image, which is also
                    // used when no demo is loaded.
                    if (res.MapImage(filename) == null) {
                        filename = "unknown";
                    }
                }
                var img = res.MapImage(filename);
                g.DrawImage(img, new RectangleF(0, 0, groupBox1.Width, groupBox1.Height));
            }
            catch {
            }
        }

        private void FillServerInfo() {
            // Returns early after a delete, which sets _demo to null.
            if (_demo == null) {
                return;
            }
            txt_DemoInfoName.Text = _demo.DemoName;
            grpMap.Text = _demo.MapName;
            // Assumes Motd has at least four entries; indexes 0 to 3 are read without a check.
            txtmotd1.Text = Library.RemoveColorCodes(_demo.Motd[0]);
            txtmotd2.Text = Library.RemoveColorCodes(_demo.Motd[1]);
            txtmotd3.Text = Library.RemoveColorCodes(_demo.Motd[2]);
            txtmotd4.Text = Library.RemoveColorCodes(_demo.Motd[3]);
            txtServerName.Text = string.Empty;
            if (_demo.ServerConfig.ContainsKey("sv_hostname")) {
                txtServerName.Text = Library.RemoveColorCodes(_demo.ServerConfig["sv_hostname"].ToString());
            }

            // A 55-character hostname keeps only its first 40 characters, after colour codes are
            // removed.
            int maxchars = 40;
            if (txtServerName.Text.Length > maxchars) {
                txtServerName.Text = txtServerName.Text.Substring(0, maxchars);
            }

            listView2.Items.Clear();
            // Keys and values are copied into two arrays and paired by index, which relies on both
            // collections enumerating in the same order.
            object[] objKeys = new object[_demo.ServerConfig.Keys.Count];
            object[] objValues = new object[_demo.ServerConfig.Keys.Count];

            _demo.ServerConfig.Keys.CopyTo(objKeys, 0);
            _demo.ServerConfig.Values.CopyTo(objValues, 0);
            for (int i = 0; i < objKeys.Length; i++) {
                ListViewItem s = new ListViewItem();
                s.Text = objKeys[i].ToString();
                ListViewItem.ListViewSubItem sb = new ListViewItem.ListViewSubItem();
                sb.Text = Library.RemoveColorCodes(objValues[i].ToString());
                s.SubItems.Add(sb);
                listView2.Items.Add(s);
            }

            // Setting Checked raises the CheckedChanged handlers, so loading a demo also sends its
            // rating through SetRating. A rating outside 1 to 5 checks no button, and the previous
            // selection stays.
            switch (_demo.Rating) {
                case 1:
                    radioRating1.Checked = true;
                    break;
                case 2:
                    radioRating2.Checked = true;
                    break;
                case 3:
                    radioRating3.Checked = true;
                    break;
                case 4:
                    radioRating4.Checked = true;
                    break;
                case 5:
                    radioRating5.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Each rating handler passes its fixed value, 1 to 5, for the current demo.
        /// </summary>
        private void radioRating5_CheckedChanged(object sender, EventArgs e) {
            _manager.SetRating(_demo, 5);
        }

        private void radioRating2_CheckedChanged(object sender, EventArgs e) {
            _manager.SetRating(_demo, 2);
        }

        private void radioRating3_CheckedChanged(object sender, EventArgs e) {
            _manager.SetRating(_demo, 3);
        }

        private void radioRating4_CheckedChanged(object sender, EventArgs e) {
            _manager.SetRating(_demo, 4);
        }

        private void radioRating1_CheckedChanged(object sender, EventArgs e) {
            _manager.SetRating(_demo, 1);
        }

        private void btnRename_Click(object sender, EventArgs e) {
            if (_demo == null) {
                return;
            }
            // The old path is captured first because RenameDemo changes DemoFullPath, and DemoList
            // is keyed by full path.
            string oldPath = _demo.DemoFullPath;
            _demo.NewDemoPath = _demo.DemoPath;
            _demo.NewDemoName = txt_DemoInfoName.Text;
            // On failure, DemoList keeps the old key and the demo is left under its old path.
            if (!_demo.RenameDemo()) {
                MessageBox.Show("Rename failed, file exists already");
                return;
            }
            _manager.DemoList.Remove(oldPath);
            // Re-keys the same Demo object under its new full path.
            _manager.DemoList.Add(_demo.DemoFullPath, _demo);
        }

        private void btnDelete_Click(object sender, EventArgs e) {
            if (_demo == null) {
                return;
            }
            // A missing file stops the delete before any list or object is changed.
            if (!File.Exists(_demo.DemoFullPath)) {
                MessageBox.Show("Delete failed, file does not exist");
                return;
            }
            try {
                File.Delete(_demo.DemoFullPath);
            }
            catch (Exception exc) {
                MessageBox.Show("Delete failed, " + exc.Message);
                return;
            }
            // List cleanup runs only after File.Delete succeeds. It removes the DemoList entry and
            // the list-view row, then disposes the demo. With _demo null, later paints show
            // "unknown" and the rename and delete handlers return early.
            _manager.DemoList.Remove(_demo.DemoFullPath);
            _demo.ListViewItem.Remove();
            _demo.Dispose();
            _demo = null;
            // Disables the grandparent control, because the panel has no demo left to show.
            Parent.Parent.Enabled = false;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the Click and CheckedChanged handlers. Each rating button
        /// takes its star image from starsImageList at index rating minus one.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof (InfoPanel));
            this.listView2 = new ListView();
            this.columnHeader4 = new ColumnHeader();
            this.columnHeader5 = new ColumnHeader();
            this.groupBox2 = new GroupBox();
            this.txtmotd4 = new Label();
            this.label9 = new Label();
            this.txtmotd3 = new Label();
            this.label7 = new Label();
            this.txtmotd2 = new Label();
            this.label5 = new Label();
            this.txtmotd1 = new Label();
            this.textbox1 = new Label();
            this.txtServerName = new Label();
            this.label2 = new Label();
            this.grpMap = new GroupBox();
            this.groupBox1 = new GroupBox();
            this.grpb_DemoInfosName = new GroupBox();
            this.lblNewName = new Label();
            this.btnRename = new Button();
            this.lbl_DemoInfos_Rating = new Label();
            this.lbl_DemoInfo_Name = new Label();
            this.txt_DemoInfoName = new TextBox();
            this.starsImageList = new ImageList(this.components);
            this.panel1 = new Panel();
            this.radioRating5 = new RadioButton();
            this.radioRating4 = new RadioButton();
            this.radioRating3 = new RadioButton();
            this.radioRating2 = new RadioButton();
            this.radioRating1 = new RadioButton();
            this.btnDelete = new Button();
            this.groupBox2.SuspendLayout();
            this.grpMap.SuspendLayout();
            this.grpb_DemoInfosName.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView2
            // 
            this.listView2.Anchor =
                ((AnchorStyles)
                 ((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.listView2.Columns.AddRange(new[] {this.columnHeader4, this.columnHeader5});
            this.listView2.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.listView2.Location = new Point(3, 232);
            this.listView2.Name = "listView2";
            this.listView2.Size = new Size(430, 135);
            this.listView2.TabIndex = 32;
            this.listView2.UseCompatibleStateImageBehavior = false;
            this.listView2.View = View.Details;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Config String";
            this.columnHeader4.Width = 210;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Value";
            this.columnHeader5.Width = 214;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.groupBox2.BackColor = Color.Transparent;
            this.groupBox2.Controls.Add(this.txtmotd4);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.txtmotd3);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.txtmotd2);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.txtmotd1);
            this.groupBox2.Controls.Add(this.textbox1);
            this.groupBox2.Controls.Add(this.txtServerName);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.groupBox2.ForeColor = Color.Black;
            this.groupBox2.Location = new Point(3, 113);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(309, 113);
            this.groupBox2.TabIndex = 31;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Server Details";
            // 
            // txtmotd4
            // 
            this.txtmotd4.AutoSize = true;
            this.txtmotd4.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtmotd4.ImeMode = ImeMode.NoControl;
            this.txtmotd4.Location = new Point(59, 89);
            this.txtmotd4.Name = "txtmotd4";
            this.txtmotd4.Size = new Size(0, 13);
            this.txtmotd4.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label9.ImeMode = ImeMode.NoControl;
            this.label9.Location = new Point(6, 89);
            this.label9.Name = "label9";
            this.label9.Size = new Size(48, 13);
            this.label9.TabIndex = 9;
            this.label9.Text = "Motd 4:";
            // 
            // txtmotd3
            // 
            this.txtmotd3.AutoSize = true;
            this.txtmotd3.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtmotd3.ImeMode = ImeMode.NoControl;
            this.txtmotd3.Location = new Point(59, 74);
            this.txtmotd3.Name = "txtmotd3";
            this.txtmotd3.Size = new Size(0, 13);
            this.txtmotd3.TabIndex = 8;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label7.ImeMode = ImeMode.NoControl;
            this.label7.Location = new Point(6, 74);
            this.label7.Name = "label7";
            this.label7.Size = new Size(48, 13);
            this.label7.TabIndex = 7;
            this.label7.Text = "Motd 3:";
            // 
            // txtmotd2
            // 
            this.txtmotd2.AutoSize = true;
            this.txtmotd2.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtmotd2.ImeMode = ImeMode.NoControl;
            this.txtmotd2.Location = new Point(59, 59);
            this.txtmotd2.Name = "txtmotd2";
            this.txtmotd2.Size = new Size(0, 13);
            this.txtmotd2.TabIndex = 6;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label5.ImeMode = ImeMode.NoControl;
            this.label5.Location = new Point(6, 59);
            this.label5.Name = "label5";
            this.label5.Size = new Size(48, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "Motd 2:";
            // 
            // txtmotd1
            // 
            this.txtmotd1.AutoSize = true;
            this.txtmotd1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtmotd1.ImeMode = ImeMode.NoControl;
            this.txtmotd1.Location = new Point(59, 44);
            this.txtmotd1.Name = "txtmotd1";
            this.txtmotd1.Size = new Size(0, 13);
            this.txtmotd1.TabIndex = 4;
            // 
            // textbox1
            // 
            this.textbox1.AutoSize = true;
            this.textbox1.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.textbox1.ImeMode = ImeMode.NoControl;
            this.textbox1.Location = new Point(6, 44);
            this.textbox1.Name = "textbox1";
            this.textbox1.Size = new Size(48, 13);
            this.textbox1.TabIndex = 3;
            this.textbox1.Text = "Motd 1:";
            // 
            // txtServerName
            // 
            this.txtServerName.AutoSize = true;
            this.txtServerName.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point,
                                               ((byte)(0)));
            this.txtServerName.ImeMode = ImeMode.NoControl;
            this.txtServerName.Location = new Point(59, 21);
            this.txtServerName.Name = "txtServerName";
            this.txtServerName.Size = new Size(0, 13);
            this.txtServerName.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label2.ImeMode = ImeMode.NoControl;
            this.label2.Location = new Point(6, 21);
            this.label2.Name = "label2";
            this.label2.Size = new Size(41, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Name:";
            // 
            // grpMap
            // 
            this.grpMap.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.grpMap.Controls.Add(this.groupBox1);
            this.grpMap.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.grpMap.Location = new Point(318, 113);
            this.grpMap.Name = "grpMap";
            this.grpMap.Size = new Size(114, 113);
            this.grpMap.TabIndex = 30;
            this.grpMap.TabStop = false;
            this.grpMap.Text = "Map Name";
            // 
            // groupBox1
            // 
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.ForeColor = SystemColors.ButtonHighlight;
            this.groupBox1.Location = new Point(3, 18);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(108, 92);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "groupBox1";
            // 
            // grpb_DemoInfosName
            // 
            this.grpb_DemoInfosName.Anchor =
                ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.grpb_DemoInfosName.BackColor = Color.Transparent;
            this.grpb_DemoInfosName.Controls.Add(this.btnDelete);
            this.grpb_DemoInfosName.Controls.Add(this.txt_DemoInfoName);
            this.grpb_DemoInfosName.Controls.Add(this.lblNewName);
            this.grpb_DemoInfosName.Controls.Add(this.panel1);
            this.grpb_DemoInfosName.Controls.Add(this.btnRename);
            this.grpb_DemoInfosName.Controls.Add(this.radioRating5);
            this.grpb_DemoInfosName.Controls.Add(this.radioRating4);
            this.grpb_DemoInfosName.Controls.Add(this.radioRating3);
            this.grpb_DemoInfosName.Controls.Add(this.radioRating2);
            this.grpb_DemoInfosName.Controls.Add(this.radioRating1);
            this.grpb_DemoInfosName.Controls.Add(this.lbl_DemoInfos_Rating);
            this.grpb_DemoInfosName.Controls.Add(this.lbl_DemoInfo_Name);
            this.grpb_DemoInfosName.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.grpb_DemoInfosName.ForeColor = Color.Black;
            this.grpb_DemoInfosName.Location = new Point(3, 3);
            this.grpb_DemoInfosName.Name = "grpb_DemoInfosName";
            this.grpb_DemoInfosName.Size = new Size(430, 104);
            this.grpb_DemoInfosName.TabIndex = 29;
            this.grpb_DemoInfosName.TabStop = false;
            this.grpb_DemoInfosName.Text = "Demo Details";
            // 
            // lblNewName
            // 
            this.lblNewName.AutoSize = true;
            this.lblNewName.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblNewName.ImeMode = ImeMode.NoControl;
            this.lblNewName.Location = new Point(41, 67);
            this.lblNewName.Name = "lblNewName";
            this.lblNewName.Size = new Size(0, 13);
            this.lblNewName.TabIndex = 30;
            // 
            // btnRename
            // 
            this.btnRename.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnRename.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnRename.Location = new Point(266, 66);
            this.btnRename.Name = "btnRename";
            this.btnRename.Size = new Size(75, 22);
            this.btnRename.TabIndex = 26;
            this.btnRename.Text = "Rename";
            this.btnRename.UseVisualStyleBackColor = true;
            this.btnRename.Click += new EventHandler(this.btnRename_Click);
            // 
            // lbl_DemoInfos_Rating
            // 
            this.lbl_DemoInfos_Rating.Anchor =
                ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lbl_DemoInfos_Rating.AutoSize = true;
            this.lbl_DemoInfos_Rating.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point,
                                                      ((byte)(0)));
            this.lbl_DemoInfos_Rating.ImeMode = ImeMode.NoControl;
            this.lbl_DemoInfos_Rating.Location = new Point(300, 13);
            this.lbl_DemoInfos_Rating.Name = "lbl_DemoInfos_Rating";
            this.lbl_DemoInfos_Rating.Size = new Size(44, 13);
            this.lbl_DemoInfos_Rating.TabIndex = 8;
            this.lbl_DemoInfos_Rating.Text = "Rating:";
            // 
            // lbl_DemoInfo_Name
            // 
            this.lbl_DemoInfo_Name.AutoSize = true;
            this.lbl_DemoInfo_Name.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lbl_DemoInfo_Name.ImeMode = ImeMode.NoControl;
            this.lbl_DemoInfo_Name.Location = new Point(6, 21);
            this.lbl_DemoInfo_Name.Name = "lbl_DemoInfo_Name";
            this.lbl_DemoInfo_Name.Size = new Size(41, 13);
            this.lbl_DemoInfo_Name.TabIndex = 1;
            this.lbl_DemoInfo_Name.Text = "Name:";
            // 
            // txt_DemoInfoName
            // 
            this.txt_DemoInfoName.Anchor =
                ((AnchorStyles)
                 (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txt_DemoInfoName.BackColor = SystemColors.ControlLightLight;
            this.txt_DemoInfoName.BorderStyle = BorderStyle.FixedSingle;
            this.txt_DemoInfoName.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point,
                                                  ((byte)(0)));
            this.txt_DemoInfoName.Location = new Point(6, 40);
            this.txt_DemoInfoName.Name = "txt_DemoInfoName";
            this.txt_DemoInfoName.Size = new Size(335, 22);
            this.txt_DemoInfoName.TabIndex = 0;
            // 
            // starsImageList
            // 
            this.starsImageList.ImageStream =
                ((ImageListStreamer)(resources.GetObject("starsImageList.ImageStream")));
            this.starsImageList.TransparentColor = Color.Transparent;
            this.starsImageList.Images.SetKeyName(0, "1.png");
            this.starsImageList.Images.SetKeyName(1, "2.png");
            this.starsImageList.Images.SetKeyName(2, "3.png");
            this.starsImageList.Images.SetKeyName(3, "4.png");
            this.starsImageList.Images.SetKeyName(4, "5.png");
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = ((Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.BackgroundImageLayout = ImageLayout.Stretch;
            this.panel1.Location = new Point(6, 66);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(32, 17);
            this.panel1.TabIndex = 29;
            this.panel1.Visible = false;
            // 
            // radioRating5
            // 
            this.radioRating5.Anchor =
                ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.radioRating5.BackgroundImageLayout = ImageLayout.None;
            this.radioRating5.ImageAlign = ContentAlignment.TopLeft;
            this.radioRating5.ImageIndex = 4;
            this.radioRating5.ImageList = this.starsImageList;
            this.radioRating5.ImeMode = ImeMode.NoControl;
            this.radioRating5.Location = new Point(352, 72);
            this.radioRating5.Name = "radioRating5";
            this.radioRating5.Size = new Size(72, 18);
            this.radioRating5.TabIndex = 16;
            this.radioRating5.TabStop = true;
            this.radioRating5.UseVisualStyleBackColor = true;
            this.radioRating5.CheckedChanged += new EventHandler(this.radioRating5_CheckedChanged);
            // 
            // radioRating4
            // 
            this.radioRating4.Anchor =
                ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.radioRating4.BackgroundImageLayout = ImageLayout.None;
            this.radioRating4.ImageAlign = ContentAlignment.TopLeft;
            this.radioRating4.ImageIndex = 3;
            this.radioRating4.ImageList = this.starsImageList;
            this.radioRating4.ImeMode = ImeMode.NoControl;
            this.radioRating4.Location = new Point(352, 57);
            this.radioRating4.Name = "radioRating4";
            this.radioRating4.Size = new Size(72, 18);
            this.radioRating4.TabIndex = 15;
            this.radioRating4.TabStop = true;
            this.radioRating4.UseVisualStyleBackColor = true;
            this.radioRating4.CheckedChanged += new EventHandler(this.radioRating4_CheckedChanged);
            // 
            // radioRating3
            // 
            this.radioRating3.Anchor =
                ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.radioRating3.BackgroundImageLayout = ImageLayout.None;
            this.radioRating3.ImageAlign = ContentAlignment.TopLeft;
            this.radioRating3.ImageIndex = 2;
            this.radioRating3.ImageList = this.starsImageList;
            this.radioRating3.ImeMode = ImeMode.NoControl;
            this.radioRating3.Location = new Point(352, 42);
            this.radioRating3.Name = "radioRating3";
            this.radioRating3.Size = new Size(72, 18);
            this.radioRating3.TabIndex = 14;
            this.radioRating3.TabStop = true;
            this.radioRating3.UseVisualStyleBackColor = true;
            this.radioRating3.CheckedChanged += new EventHandler(this.radioRating3_CheckedChanged);
            // 
            // radioRating2
            // 
            this.radioRating2.Anchor =
                ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.radioRating2.BackgroundImageLayout = ImageLayout.None;
            this.radioRating2.ImageAlign = ContentAlignment.TopLeft;
            this.radioRating2.ImageIndex = 1;
            this.radioRating2.ImageList = this.starsImageList;
            this.radioRating2.ImeMode = ImeMode.NoControl;
            this.radioRating2.Location = new Point(352, 27);
            this.radioRating2.Name = "radioRating2";
            this.radioRating2.Size = new Size(72, 18);
            this.radioRating2.TabIndex = 13;
            this.radioRating2.TabStop = true;
            this.radioRating2.UseVisualStyleBackColor = true;
            this.radioRating2.CheckedChanged += new EventHandler(this.radioRating2_CheckedChanged);
            // 
            // radioRating1
            // 
            this.radioRating1.Anchor =
                ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.radioRating1.BackgroundImageLayout = ImageLayout.None;
            this.radioRating1.ImageAlign = ContentAlignment.TopLeft;
            this.radioRating1.ImageIndex = 0;
            this.radioRating1.ImageList = this.starsImageList;
            this.radioRating1.ImeMode = ImeMode.NoControl;
            this.radioRating1.Location = new Point(352, 12);
            this.radioRating1.Name = "radioRating1";
            this.radioRating1.Size = new Size(72, 18);
            this.radioRating1.TabIndex = 12;
            this.radioRating1.TabStop = true;
            this.radioRating1.UseVisualStyleBackColor = true;
            this.radioRating1.CheckedChanged += new EventHandler(this.radioRating1_CheckedChanged);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnDelete.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnDelete.Location = new Point(185, 66);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(75, 22);
            this.btnDelete.TabIndex = 31;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // InfoPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.listView2);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.grpMap);
            this.Controls.Add(this.grpb_DemoInfosName);
            this.Margin = new Padding(0);
            this.Name = "InfoPanel";
            this.Size = new Size(436, 371);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.grpMap.ResumeLayout(false);
            this.grpb_DemoInfosName.ResumeLayout(false);
            this.grpb_DemoInfosName.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TallyConsoleApplication.Communication;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Manages the configuration directories on a TSI-4000 over UDP. The directory list comes
    /// from the unit's reply to a discovery query sent to the chosen TSI (field 21, read into
    /// TSIDiscoveryInfo.ConfigDirectoryList). Select, rename, copy and delete are sent with the
    /// TSIDiscovery config-directory commands, after which the list is queried again.
    /// </summary>
    public class frmTSI4000ConfigDirectory : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label tsiLabel;
        private ComboBox tsiComboBox;
        private Label directoryLabel;
        private ListBox directoryListBox;
        private Label statusLabel;
        private Glass.GlassButton refreshButton;
        private Glass.GlassButton selectButton;
        private Glass.GlassButton renameButton;
        private Glass.GlassButton copyButton;
        private Glass.GlassButton deleteButton;
        private Glass.GlassButton closeButton;

        private TSIDiscovery _discovery;

        public frmTSI4000ConfigDirectory()
        {
            InitializeComponent();

            this.ShowMaximizeBox = false;
            this.ShowMinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // Session TSIs with an address; the combo shows "ID: IP (name)".
            if (TSISystemList.tsiSystemList != null)
            {
                foreach (TSISystem tsi in TSISystemList.tsiSystemList)
                {
                    if (!String.IsNullOrEmpty(tsi.IPAddress))
                        tsiComboBox.Items.Add(new TsiItem(tsi));
                }
            }
            UpdateButtons();
        }

        private string SelectedIP
        {
            get
            {
                TsiItem item = tsiComboBox.SelectedItem as TsiItem;
                return item != null ? item.Tsi.IPAddress : null;
            }
        }

        private string SelectedDirectory
        {
            get { return directoryListBox.SelectedItem as string; }
        }

        private void UpdateButtons()
        {
            bool haveTsi = SelectedIP != null && _discovery != null && _discovery.IsRunning();
            bool haveDir = haveTsi && SelectedDirectory != null;

            refreshButton.Enabled = haveTsi;
            selectButton.Enabled = haveDir;
            renameButton.Enabled = haveDir;
            copyButton.Enabled = haveDir;
            deleteButton.Enabled = haveDir;
        }

        private void frmTSI4000ConfigDirectory_Load(object sender, EventArgs e)
        {
            _discovery = new TSIDiscovery();
            if (_discovery.InitializeUDP())
            {
                _discovery.DiscoveredTSI += new DiscoveredTSIHandler(discovery_DiscoveredTSI);
                statusLabel.Text = tsiComboBox.Items.Count > 0 ? "Select a TSI." : "The session has no TSIs.";
            }
            else
            {
                statusLabel.Text = "UDP communication could not be started.";
            }

            if (tsiComboBox.Items.Count > 0)
                tsiComboBox.SelectedIndex = 0;
            UpdateButtons();
        }

        private void frmTSI4000ConfigDirectory_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_discovery != null)
            {
                _discovery.DiscoveredTSI -= new DiscoveredTSIHandler(discovery_DiscoveredTSI);
                _discovery.Stop();
                _discovery = null;
            }
        }

        private void QueryDirectories()
        {
            string ip = SelectedIP;
            if (ip == null || _discovery == null || !_discovery.IsRunning())
                return;

            statusLabel.Text = "Reading configuration directories from " + ip + "...";
            _discovery.StartSingleQuery(ip, false);
        }

        /// <summary>
        /// Runs on the UDP receive thread; only replies from the chosen TSI that carry a
        /// directory list are used.
        /// </summary>
        private void discovery_DiscoveredTSI(object sender, DiscoveredTSIEventArgs e)
        {
            if (e == null || e.TSIDiscoveryInfo == null || e.TSIDiscoveryInfo.ConfigDirectoryList == null)
                return;

            string ip = e.TSIDiscoveryInfo.IPAddress;
            List<string> directories = new List<string>(e.TSIDiscoveryInfo.ConfigDirectoryList);

            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.BeginInvoke(new Action(() => ShowDirectories(ip, directories)));
            }
        }

        private void ShowDirectories(string ip, List<string> directories)
        {
            if (ip != SelectedIP)
                return;

            string previous = SelectedDirectory;
            directoryListBox.BeginUpdate();
            directoryListBox.Items.Clear();
            foreach (string dir in directories)
            {
                if (!String.IsNullOrEmpty(dir))
                    directoryListBox.Items.Add(dir);
            }
            directoryListBox.EndUpdate();

            if (previous != null && directoryListBox.Items.Contains(previous))
                directoryListBox.SelectedItem = previous;

            statusLabel.Text = directoryListBox.Items.Count + " configuration director" + (directoryListBox.Items.Count == 1 ? "y" : "ies") + " on " + ip + ".";
            UpdateButtons();
        }

        private void tsiComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            directoryListBox.Items.Clear();
            UpdateButtons();
            QueryDirectories();
        }

        private void directoryListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            QueryDirectories();
        }

        private void selectButton_Click(object sender, EventArgs e)
        {
            string dir = SelectedDirectory;
            if (dir == null)
                return;

            if (MessageBox.Show("Make \"" + dir + "\" the active configuration directory of " + SelectedIP + "?", this.Text,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                _discovery.SetTSIConfigDirectory(SelectedIP, dir);
                QueryDirectories();
            }
        }

        private void renameButton_Click(object sender, EventArgs e)
        {
            string dir = SelectedDirectory;
            if (dir == null)
                return;

            string newName = AskDirectoryName("Rename Configuration Directory", "New name for \"" + dir + "\":", dir);
            if (newName != null && newName != dir)
            {
                _discovery.RenameTSIConfigDirectory(SelectedIP, dir, newName);
                QueryDirectories();
            }
        }

        private void copyButton_Click(object sender, EventArgs e)
        {
            string dir = SelectedDirectory;
            if (dir == null)
                return;

            string newName = AskDirectoryName("Copy Configuration Directory", "Name of the copy of \"" + dir + "\":", dir + "_copy");
            if (newName != null && newName != dir)
            {
                _discovery.CopyTSIConfigDirectory(SelectedIP, dir, newName);
                QueryDirectories();
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            string dir = SelectedDirectory;
            if (dir == null)
                return;

            if (MessageBox.Show("Delete the configuration directory \"" + dir + "\" on " + SelectedIP + "?", this.Text,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                _discovery.DeleteTSIConfigDirectory(SelectedIP, dir);
                QueryDirectories();
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Returns the trimmed name, or null when it is empty or holds a comma (the rename and
        /// copy messages separate the two names with a comma).
        /// </summary>
        private string AskDirectoryName(string caption, string text, string defaultName)
        {
            InputBox inputBox = new InputBox();
            string name = inputBox.Show(this, caption, text, defaultName);
            inputBox.Dispose();

            if (name == null)
                return null;
            name = name.Trim();
            if (name.Length == 0)
                return null;
            if (name.Contains(","))
            {
                MessageBox.Show("A configuration directory name cannot contain a comma.", caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            return name;
        }

        /// <summary>
        /// Combo box entry for a TSI.
        /// </summary>
        private class TsiItem
        {
            public readonly TSISystem Tsi;

            public TsiItem(TSISystem tsi)
            {
                Tsi = tsi;
            }

            public override string ToString()
            {
                string text = Tsi.InterfaceNumberAndIPAddress ?? Tsi.IPAddress;
                if (!String.IsNullOrEmpty(Tsi.Name))
                    text += " (" + Tsi.Name + ")";
                return text;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private static void SetButtonStyle(Glass.GlassButton button, string name, string text, int x, int y, int tabIndex)
        {
            button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            button.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            button.Font = new System.Drawing.Font("Arial", 9F);
            button.Location = new System.Drawing.Point(x, y);
            button.Name = name;
            button.OuterBorderColor = System.Drawing.Color.Gray;
            button.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            button.ShowInnerBorder = false;
            button.Size = new System.Drawing.Size(85, 30);
            button.TabIndex = tabIndex;
            button.Text = text;
        }

        private void InitializeComponent()
        {
            this.tsiLabel = new System.Windows.Forms.Label();
            this.tsiComboBox = new System.Windows.Forms.ComboBox();
            this.directoryLabel = new System.Windows.Forms.Label();
            this.directoryListBox = new System.Windows.Forms.ListBox();
            this.statusLabel = new System.Windows.Forms.Label();
            this.refreshButton = new Glass.GlassButton();
            this.selectButton = new Glass.GlassButton();
            this.renameButton = new Glass.GlassButton();
            this.copyButton = new Glass.GlassButton();
            this.deleteButton = new Glass.GlassButton();
            this.closeButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // tsiLabel
            // 
            this.tsiLabel.AutoSize = true;
            this.tsiLabel.BackColor = System.Drawing.Color.Transparent;
            this.tsiLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.tsiLabel.ForeColor = System.Drawing.Color.White;
            this.tsiLabel.Location = new System.Drawing.Point(12, 48);
            this.tsiLabel.Name = "tsiLabel";
            this.tsiLabel.Size = new System.Drawing.Size(28, 15);
            this.tsiLabel.TabIndex = 20;
            this.tsiLabel.Text = "TSI:";
            // 
            // tsiComboBox
            // 
            this.tsiComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.tsiComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tsiComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.tsiComboBox.Font = new System.Drawing.Font("Arial", 9F);
            this.tsiComboBox.ForeColor = System.Drawing.Color.White;
            this.tsiComboBox.Location = new System.Drawing.Point(60, 45);
            this.tsiComboBox.Name = "tsiComboBox";
            this.tsiComboBox.Size = new System.Drawing.Size(293, 23);
            this.tsiComboBox.TabIndex = 0;
            this.tsiComboBox.SelectedIndexChanged += new System.EventHandler(this.tsiComboBox_SelectedIndexChanged);
            // 
            // directoryLabel
            // 
            this.directoryLabel.AutoSize = true;
            this.directoryLabel.BackColor = System.Drawing.Color.Transparent;
            this.directoryLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.directoryLabel.ForeColor = System.Drawing.Color.White;
            this.directoryLabel.Location = new System.Drawing.Point(12, 80);
            this.directoryLabel.Name = "directoryLabel";
            this.directoryLabel.Size = new System.Drawing.Size(170, 15);
            this.directoryLabel.TabIndex = 21;
            this.directoryLabel.Text = "Configuration directories:";
            // 
            // directoryListBox
            // 
            this.directoryListBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.directoryListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.directoryListBox.Font = new System.Drawing.Font("Arial", 9F);
            this.directoryListBox.ForeColor = System.Drawing.Color.White;
            this.directoryListBox.IntegralHeight = false;
            this.directoryListBox.ItemHeight = 15;
            this.directoryListBox.Location = new System.Drawing.Point(15, 100);
            this.directoryListBox.Name = "directoryListBox";
            this.directoryListBox.Size = new System.Drawing.Size(338, 200);
            this.directoryListBox.TabIndex = 1;
            this.directoryListBox.SelectedIndexChanged += new System.EventHandler(this.directoryListBox_SelectedIndexChanged);
            // 
            // statusLabel
            // 
            this.statusLabel.BackColor = System.Drawing.Color.Transparent;
            this.statusLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Italic);
            this.statusLabel.ForeColor = System.Drawing.Color.White;
            this.statusLabel.Location = new System.Drawing.Point(12, 308);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(341, 30);
            this.statusLabel.TabIndex = 22;
            // 
            // buttons
            // 
            SetButtonStyle(this.refreshButton, "refreshButton", "Refresh", 365, 42, 2);
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            SetButtonStyle(this.selectButton, "selectButton", "Select", 365, 100, 3);
            this.selectButton.Click += new System.EventHandler(this.selectButton_Click);
            SetButtonStyle(this.renameButton, "renameButton", "Rename...", 365, 136, 4);
            this.renameButton.Click += new System.EventHandler(this.renameButton_Click);
            SetButtonStyle(this.copyButton, "copyButton", "Copy...", 365, 172, 5);
            this.copyButton.Click += new System.EventHandler(this.copyButton_Click);
            SetButtonStyle(this.deleteButton, "deleteButton", "Delete", 365, 208, 6);
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            SetButtonStyle(this.closeButton, "closeButton", "Close", 365, 308, 7);
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // frmTSI4000ConfigDirectory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(462, 350);
            this.Controls.Add(this.tsiLabel);
            this.Controls.Add(this.tsiComboBox);
            this.Controls.Add(this.directoryLabel);
            this.Controls.Add(this.directoryListBox);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.selectButton);
            this.Controls.Add(this.renameButton);
            this.Controls.Add(this.copyButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.closeButton);
            this.Name = "frmTSI4000ConfigDirectory";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TSI-4000 Configuration Directory";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Load += new System.EventHandler(this.frmTSI4000ConfigDirectory_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmTSI4000ConfigDirectory_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

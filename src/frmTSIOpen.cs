using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TallyConsoleApplication.SSH_handler;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Lists the TSI-4000s of the TSI list (frmTallySystem.TsiSettingsList, stored in the TSI list
    /// file) and the session files held on the selected one, reached over SFTP. The list can be
    /// edited here (add, edit, remove). In open mode a configuration is downloaded into the local
    /// temp folder with its support and extension files and handed to the main form's session
    /// loader.
    ///
    /// The static members handle the TSI's current-configuration list, TSIROOT.TXT in the TC2
    /// directory: one configuration file name per line, the first being the configuration the TSI
    /// runs. It is kept in TSIOpenSettings.SelectedConfig.
    /// </summary>
    public class frmTSIOpen : ShadedForm
    {
        /// <summary>
        /// Set while a configuration opened with "make current and restart" is being loaded; taken
        /// up by frmTSIRestartDownloadedTsi once the session load has finished.
        /// </summary>
        private static TSIOpenSettings restartTsi = null;
        private static string restartConfig = null;

        /// <summary>
        /// Tag of the information lines in the configuration tree, which cannot be opened.
        /// </summary>
        private static readonly object InfoNodeTag = new object();

        private System.ComponentModel.IContainer components = null;
        private frmTallySystem mainForm;
        private dlgInitializeSessionLoad loadSession;
        private bool tsiListFileExists;
        private bool openMode;
        /// <summary>
        /// Configurations are listed only once the dialog is on screen, since listing connects to
        /// the TSI.
        /// </summary>
        private bool dialogShown = false;
        private TsiSSH RemoteInterface = new TsiSSH();

        private Label tsiLabel;
        private ListView tsiListView;
        private ColumnHeader nameColumn;
        private ColumnHeader ip1Column;
        private ColumnHeader ip2Column;
        private ColumnHeader onlineColumn;
        private Glass.GlassButton addTsiButton;
        private Glass.GlassButton editTsiButton;
        private Glass.GlassButton removeTsiButton;
        private Label configLabel;
        private TreeView configTree;
        private Label currentConfigLabel;
        private Glass.GlassButton refreshButton;
        private CheckBox restartCheckBox;
        private Glass.GlassButton openButton;
        private Glass.GlassButton closeButton;

        #region Dialog

        /// <summary>
        /// Open mode: pick a configuration on a TSI and load it through LoadSession.
        /// </summary>
        public frmTSIOpen(frmTallySystem ts, dlgInitializeSessionLoad LoadSession)
        {
            Setup(ts, LoadSession, true, true);
        }

        /// <summary>
        /// TSI list mode. tsiListFileExists false means there is no TSI list yet, so the dialog
        /// starts by asking for the first TSI. With allowOpen a configuration can also be opened,
        /// through the main form's loader.
        /// </summary>
        public frmTSIOpen(frmTallySystem ts, bool tsiListFileExists, bool allowOpen)
        {
            Setup(ts, allowOpen ? new dlgInitializeSessionLoad(ts.InitializeSessionLoad) : null, tsiListFileExists, allowOpen);
        }

        private void Setup(frmTallySystem ts, dlgInitializeSessionLoad LoadSession, bool listFileExists, bool allowOpen)
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;

            mainForm = ts;
            loadSession = LoadSession;
            tsiListFileExists = listFileExists;
            openMode = allowOpen && LoadSession != null;

            if (!openMode)
            {
                this.Text = "TSI-4000 List";
                openButton.Visible = false;
                restartCheckBox.Visible = false;
            }

            FillTsiList(null);
            UpdateButtons();
        }

        private static List<TSIOpenSettings> TsiList
        {
            get { return frmTallySystem.TsiSettingsList.List; }
        }

        private TSIOpenSettings SelectedTsi
        {
            get
            {
                if (tsiListView.SelectedItems.Count == 0)
                    return null;
                return tsiListView.SelectedItems[0].Tag as TSIOpenSettings;
            }
        }

        private string SelectedConfigFile
        {
            get
            {
                TreeNode node = configTree.SelectedNode;
                if (node == null || node.Tag == InfoNodeTag)
                    return null;
                return node.Text;
            }
        }

        /// <summary>
        /// Rebuilds the TSI list view and selects the TSI named selectName, or the first TSI
        /// assumed online, or the first one.
        /// </summary>
        private void FillTsiList(string selectName)
        {
            tsiListView.BeginUpdate();
            tsiListView.Items.Clear();

            ListViewItem select = null;
            foreach (TSIOpenSettings tsi in TsiList)
            {
                ListViewItem item = new ListViewItem(new string[] { tsi.TSIName, tsi.IPAddress1, tsi.IPAddress2, tsi.AssumeOnline ? "Yes" : "No" });
                item.Tag = tsi;
                tsiListView.Items.Add(item);

                if (selectName != null)
                {
                    if (tsi.TSIName == selectName)
                        select = item;
                }
                else if (select == null && tsi.AssumeOnline)
                {
                    select = item;
                }
            }
            if (select == null && tsiListView.Items.Count > 0)
                select = tsiListView.Items[0];

            tsiListView.EndUpdate();

            if (select != null)
            {
                select.Selected = true;
                select.Focused = true;
                select.EnsureVisible();
            }
            else
            {
                ShowConfigInfo(TsiList.Count == 0 ? "(no TSI in the list - press Add)" : String.Empty);
            }
        }

        private void ShowConfigInfo(string text)
        {
            configTree.Nodes.Clear();
            if (!String.IsNullOrEmpty(text))
            {
                TreeNode node = configTree.Nodes.Add(text);
                node.Tag = InfoNodeTag;
                node.ForeColor = Color.Gray;
            }
        }

        /// <summary>
        /// Lists the session files in the TC2 directory of the selected TSI; its current
        /// configurations are highlighted. A TSI not assumed online is only contacted when
        /// askToGoOnline is set and the user agrees to take it online.
        /// </summary>
        private void ListConfigurations(bool askToGoOnline)
        {
            TSIOpenSettings tsi = SelectedTsi;
            if (tsi == null)
            {
                ShowConfigInfo(String.Empty);
                UpdateButtons();
                return;
            }

            if (!tsi.AssumeOnline)
            {
                if (!askToGoOnline || !frmTallySystem.TsiOnlineCheck(tsi.TSIName, "List the configurations on the TSI"))
                {
                    ShowConfigInfo("(TSI offline - press Refresh to connect)");
                    UpdateButtons();
                    return;
                }
                // TsiOnlineCheck may have stored the TSI as online.
                tsiListView.SelectedItems[0].SubItems[onlineColumn.Index].Text = tsi.AssumeOnline ? "Yes" : "No";
            }

            string ip = TSIRemoteSession.GetValidIPAddressForTSI(tsi);
            if (ip == null)
            {
                ShowConfigInfo("(TSI has no valid IP address)");
                UpdateButtons();
                return;
            }

            Cursor previousCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                configTree.BeginUpdate();
                configTree.Nodes.Clear();

                TreeView tree = configTree;
                RemoteInterface.ListDirectory(ip, TsiSSH.default_tc2_directory, ref tree,
                                              TSIRemoteSession.GetCurrentConfigsFromSettingList(tsi), mainForm);
                configTree.Sort();
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
                configTree.Nodes.Clear();
            }
            finally
            {
                configTree.EndUpdate();
                this.Cursor = previousCursor;
            }

            if (configTree.Nodes.Count == 0)
                ShowConfigInfo("(no configurations found on " + ip + ")");

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            bool tsiSelected = SelectedTsi != null;
            editTsiButton.Enabled = tsiSelected;
            removeTsiButton.Enabled = tsiSelected;
            refreshButton.Enabled = tsiSelected;
            openButton.Enabled = openMode && tsiSelected && SelectedConfigFile != null;
            restartCheckBox.Enabled = openButton.Enabled;
        }

        private bool StoreTsiList()
        {
            if (TSIOpenSettings.StoreTSISettings(frmTallySystem.TsiSettingsList))
                return true;

            MessageBox.Show("Unable to write the TSI list file " + Config.TsiListFilePath, "List of Tally System Interfaces",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// A TSI needs a name not used by another TSI and at least one valid IPv4 address.
        /// </summary>
        private bool ValidateTsiEntry(TSIOpenSettings tsi)
        {
            if (String.IsNullOrEmpty(tsi.TSIName) || tsi.TSIName.Trim().Length == 0)
            {
                MessageBox.Show("The TSI needs a name.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            foreach (TSIOpenSettings other in TsiList)
            {
                if (other != tsi && other.TSIName == tsi.TSIName)
                {
                    MessageBox.Show("A TSI named " + tsi.TSIName + " is already in the list.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            if (!PhysicalSessionFile.ValidIPv4String(tsi.IPAddress1) && !PhysicalSessionFile.ValidIPv4String(tsi.IPAddress2))
            {
                MessageBox.Show("TSI " + tsi.TSIName + " needs at least one valid IP address.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        private void frmTSIOpen_Shown(object sender, EventArgs e)
        {
            dialogShown = true;

            // Without a TSI list the user asked to add TSIs, so the first one is asked for at
            // once.
            if (!tsiListFileExists && TsiList.Count == 0)
            {
                addTsiButton_Click(this, EventArgs.Empty);
                return;
            }

            if (SelectedTsi != null)
            {
                this.Refresh();
                ListConfigurations(false);
            }
        }

        private void tsiListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clicking from one item to another first deselects; only the new selection lists.
            if (tsiListView.SelectedItems.Count == 0 || !dialogShown)
            {
                ShowConfigInfo(String.Empty);
                UpdateButtons();
                return;
            }
            ListConfigurations(false);
        }

        private void tsiListView_DoubleClick(object sender, EventArgs e)
        {
            editTsiButton_Click(sender, e);
        }

        private void configTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateButtons();
        }

        private void configTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (openMode && e.Node != null && e.Node.Tag != InfoNodeTag)
            {
                configTree.SelectedNode = e.Node;
                openButton_Click(sender, e);
            }
        }

        private void addTsiButton_Click(object sender, EventArgs e)
        {
            TSIOpenSettings tsi = new TSIOpenSettings();
            frmTsiOpenSettings settingsForm = new frmTsiOpenSettings(tsi, ref tsi);

            if (settingsForm.ShowDialog(this) != DialogResult.OK)
                return;

            tsi.TSIName = (tsi.TSIName ?? String.Empty).Trim();
            if (!ValidateTsiEntry(tsi))
                return;

            TsiList.Add(tsi);
            StoreTsiList();
            FillTsiList(tsi.TSIName);
        }

        private void editTsiButton_Click(object sender, EventArgs e)
        {
            TSIOpenSettings tsi = SelectedTsi;
            if (tsi == null)
                return;

            // The settings dialog writes into the entry itself, so the old values are kept to
            // undo an invalid change.
            string oldName = tsi.TSIName;
            string oldIP1 = tsi.IPAddress1;
            string oldIP2 = tsi.IPAddress2;
            bool oldOnline = tsi.AssumeOnline;

            TSIOpenSettings edited = tsi;
            frmTsiOpenSettings settingsForm = new frmTsiOpenSettings(tsi, ref edited);
            if (settingsForm.ShowDialog(this) != DialogResult.OK)
                return;

            tsi.TSIName = (tsi.TSIName ?? String.Empty).Trim();
            if (!ValidateTsiEntry(tsi))
            {
                tsi.TSIName = oldName;
                tsi.IPAddress1 = oldIP1;
                tsi.IPAddress2 = oldIP2;
                tsi.AssumeOnline = oldOnline;
                return;
            }

            StoreTsiList();
            FillTsiList(tsi.TSIName);
        }

        private void removeTsiButton_Click(object sender, EventArgs e)
        {
            TSIOpenSettings tsi = SelectedTsi;
            if (tsi == null)
                return;

            if (MessageBox.Show("Remove TSI " + tsi.TSIName + " from the TSI list?", this.Text,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            TsiList.Remove(tsi);
            StoreTsiList();
            FillTsiList(null);
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            ListConfigurations(true);
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            TSIOpenSettings tsi = SelectedTsi;
            string file = SelectedConfigFile;
            if (!openMode || tsi == null || file == null)
                return;

            string ip = TSIRemoteSession.GetValidIPAddressForTSI(tsi);
            if (ip == null)
                return;

            if (Session.Modified)
            {
                DialogResult result = MessageBox.Show("Save changes to current session before opening configuration file?", "Save Session (" + Utils.GetFileName(Session.Filename) + ")",
                                                      MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                if (result == DialogResult.Cancel)
                    return;
                if (result == DialogResult.Yes && !mainForm.ShowSaveSessionDialog())
                    return;
            }

            Cursor previousCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            bool downloaded;
            try
            {
                downloaded = RemoteInterface.TsiSSHdownload(ip, TsiSSH.default_tc2_directory, file, Config.LocalTempFolder, file, mainForm);
                if (downloaded)
                {
                    // Support and extension files go to the temp folder first, where the loader
                    // looks for them.
                    frmTsiRemoteFiles.DownloadSupportFiles(tsi, Config.LocalTempFolder + file);
                    frmTsiRemoteFiles.DownloadExtensionFile(tsi, file, mainForm);
                }
            }
            finally
            {
                this.Cursor = previousCursor;
            }

            if (!downloaded)
            {
                MessageBox.Show("Unable to download " + file + " from TSI " + tsi.TSIName + " (" + ip + ")", this.Text,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The dialog goes away before the load, which reports its own progress.
            this.DialogResult = DialogResult.OK;
            this.Hide();

            if (restartCheckBox.Checked)
            {
                restartTsi = tsi;
                restartConfig = file;
            }
            try
            {
                loadSession(Config.LocalTempFolder, file, tsi.TSIName, ip, TsiSSH.default_tc2_directory, file);
            }
            finally
            {
                // Not taken up when the load did not finish.
                restartTsi = null;
                restartConfig = null;
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #endregion

        #region Current configuration list and TSI list helpers

        /// <summary>
        /// Reads TSIROOT.TXT from the TSI (first valid address) into TSI.SelectedConfig and returns
        /// the number of configurations in it. Returns 0, leaving SelectedConfig as it was, when
        /// the file cannot be read.
        /// </summary>
        public static int ReadCurrentConfigList(TSIOpenSettings TSI)
        {
            if (TSI == null)
                return 0;

            string localFile = TsiSSH.default_tsiroot_file;
            TsiSSH ssh = new TsiSSH();

            try
            {
                if (!TSIOpenSettings.TSIFilesRead(TSI, TsiSSH.default_tsiroot_directory, TsiSSH.default_tsiroot_file,
                                                  Config.LocalTempFolder, localFile,
                                                  new TSIOpenSettings.LocalFileTransfer(ssh.TsiSSHdownload), null))
                    return 0;

                string localPath = Utils.ConcatenatePathAndFile(Config.LocalTempFolder, localFile);
                if (!File.Exists(localPath))
                    return 0;

                List<string> configs = new List<string>();
                foreach (string line in File.ReadAllLines(localPath))
                {
                    string name = line.Trim();
                    // A "key=value" line gives its value.
                    int equals = name.IndexOf('=');
                    if (equals >= 0)
                        name = name.Substring(equals + 1).Trim();
                    if (name.Length > 0)
                        configs.Add(Path.GetFileName(name));
                }

                if (TSI.SelectedConfig == null || TSI.SelectedConfig.Length == 0)
                    TSI.SelectedConfig = new string[100];

                Array.Clear(TSI.SelectedConfig, 0, TSI.SelectedConfig.Length);
                int count = Math.Min(configs.Count, TSI.SelectedConfig.Length);
                for (int i = 0; i < count; i++)
                {
                    TSI.SelectedConfig[i] = configs[i];
                }
                return count;
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
                return 0;
            }
        }

        /// <summary>
        /// Writes TSI.SelectedConfig as TSIROOT.TXT to every valid address of the TSI. With reboot
        /// the TSI is then told to load its current configuration again (Redis "changeconfig").
        /// </summary>
        public static bool WriteRemoteRootFile(TSIOpenSettings TSI, frmTallySystem ts, bool reboot)
        {
            if (TSI == null)
                return false;

            string[] configs = TSIRemoteSession.GetCurrentConfigsFromSettingList(TSI);
            if (configs == null || !WriteLocalRootFile(configs))
                return false;

            TsiSSH ssh = new TsiSSH();
            bool written = TSIOpenSettings.TSIFilesWrite(TSI, TsiSSH.default_tsiroot_directory, TsiSSH.default_tsiroot_file,
                                                         Config.LocalTempFolder, TsiSSH.default_tsiroot_file,
                                                         new TSIOpenSettings.LocalFileTransfer(ssh.TsiSSHupload), ts);

            if (written && reboot)
            {
                int n = 0;
                string address;
                while ((address = TSI.GetIPAddress(ref n)) != null)
                {
                    TSIOpenSettings.CommandRedisChangeCurrentConfig(address, configs[0]);
                }
            }

            return written;
        }

        /// <summary>
        /// Same as the TSI overload, for the one address given; the configuration list is that of
        /// the TSI-list entry holding the address.
        /// </summary>
        public static bool WriteRemoteRootFile(string IPAddress, frmTallySystem ts, bool reboot)
        {
            TSIOpenSettings TSI = frmTallySystem.GetTsiByIP(IPAddress);
            if (TSI == null)
                return false;

            string[] configs = TSIRemoteSession.GetCurrentConfigsFromSettingList(TSI);
            if (configs == null || !WriteLocalRootFile(configs))
                return false;

            TsiSSH ssh = new TsiSSH();
            bool written = TSIOpenSettings.TSIFilesWrite(IPAddress, TsiSSH.default_tsiroot_directory, TsiSSH.default_tsiroot_file,
                                                         Config.LocalTempFolder, TsiSSH.default_tsiroot_file,
                                                         new TSIOpenSettings.LocalFileTransfer(ssh.TsiSSHupload), ts);

            if (written && reboot)
            {
                TSIOpenSettings.CommandRedisChangeCurrentConfig(IPAddress, configs[0]);
            }

            return written;
        }

        private static bool WriteLocalRootFile(string[] configs)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                foreach (string config in configs)
                {
                    sb.Append(config);
                    // The TSI is a Linux unit, so lines end in LF only.
                    sb.Append('\n');
                }
                File.WriteAllText(Utils.ConcatenatePathAndFile(Config.LocalTempFolder, TsiSSH.default_tsiroot_file), sb.ToString(), Encoding.ASCII);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
                Utils.WriteErrorLog("Unable to write " + TsiSSH.default_tsiroot_file, Utils.__FUNCTION__("WriteLocalRootFile"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
                return false;
            }
        }

        /// <summary>
        /// Adds the TSI to the TSI list, or gives an existing entry of that name the addresses
        /// given, and stores the list.
        /// </summary>
        public static void SaveTSI(string TSIName, string IPAddress1, string IPAddress2, frmTallySystem ts)
        {
            if (String.IsNullOrEmpty(TSIName))
                return;

            TSIOpenSettings tsi = frmTallySystem.GetTsiByName(TSIName);
            if (tsi == null)
            {
                tsi = new TSIOpenSettings(TSIName, IPAddress1, IPAddress2, true);
                frmTallySystem.TsiSettingsList.List.Add(tsi);
            }
            else
            {
                tsi.IPAddress1 = IPAddress1;
                tsi.IPAddress2 = IPAddress2;
            }

            if (!TSIOpenSettings.StoreTSISettings(frmTallySystem.TsiSettingsList))
            {
                new TsiSSH().SshStatusUpdate(ts, "Unable to write the TSI list file", Constants.ErrorState.Error);
            }
        }

        /// <summary>
        /// Deletes the files left in the local temp folder (downloaded sessions, support, extension
        /// and list files). Files in use are left.
        /// </summary>
        public static void ClearTempFiles(string folder)
        {
            if (String.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;

            foreach (string file in Directory.GetFiles(folder))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    Trace.WriteException(ex, false);
                }
            }
        }

        /// <summary>
        /// Called when a session load has finished. When the configuration was opened with "make
        /// current and restart", it becomes the TSI's current configuration and the TSI is told
        /// to load it.
        /// </summary>
        public static void frmTSIRestartDownloadedTsi(frmTallySystem ts)
        {
            TSIOpenSettings tsi = restartTsi;
            string config = restartConfig;
            restartTsi = null;
            restartConfig = null;

            if (tsi == null || String.IsNullOrEmpty(config))
                return;

            if (Config.PromptOnTsiReboot &&
                MessageBox.Show("Make " + config + " the current configuration of TSI-4000 " + tsi.TSIName + " and restart it?", "Restart TSI-4000",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            if (tsi.SelectedConfig == null || tsi.SelectedConfig.Length == 0)
                tsi.SelectedConfig = new string[100];

            // The current configuration is the first entry; it is removed from further down the
            // list so it is not listed twice.
            List<string> configs = new List<string>();
            configs.Add(config);
            foreach (string other in tsi.SelectedConfig)
            {
                if (!String.IsNullOrEmpty(other) && other != config)
                    configs.Add(other);
            }
            Array.Clear(tsi.SelectedConfig, 0, tsi.SelectedConfig.Length);
            for (int i = 0; i < configs.Count && i < tsi.SelectedConfig.Length; i++)
            {
                tsi.SelectedConfig[i] = configs[i];
            }

            bool ok = WriteRemoteRootFile(tsi, ts, true);
            new TsiSSH().SshStatusUpdate(ts, ok ? "" : "Unable to update the current configuration of TSI " + tsi.TSIName,
                                         ok ? Constants.ErrorState.Neutral : Constants.ErrorState.Error);
            if (ts != null)
                ts.RefreshTitleHeader(ts);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tsiLabel = new System.Windows.Forms.Label();
            this.tsiListView = new System.Windows.Forms.ListView();
            this.nameColumn = new System.Windows.Forms.ColumnHeader();
            this.ip1Column = new System.Windows.Forms.ColumnHeader();
            this.ip2Column = new System.Windows.Forms.ColumnHeader();
            this.onlineColumn = new System.Windows.Forms.ColumnHeader();
            this.addTsiButton = new Glass.GlassButton();
            this.editTsiButton = new Glass.GlassButton();
            this.removeTsiButton = new Glass.GlassButton();
            this.configLabel = new System.Windows.Forms.Label();
            this.configTree = new System.Windows.Forms.TreeView();
            this.currentConfigLabel = new System.Windows.Forms.Label();
            this.refreshButton = new Glass.GlassButton();
            this.restartCheckBox = new System.Windows.Forms.CheckBox();
            this.openButton = new Glass.GlassButton();
            this.closeButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // tsiLabel
            // 
            this.tsiLabel.AutoSize = true;
            this.tsiLabel.BackColor = System.Drawing.Color.Transparent;
            this.tsiLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.tsiLabel.ForeColor = System.Drawing.Color.White;
            this.tsiLabel.Location = new System.Drawing.Point(15, 44);
            this.tsiLabel.Name = "tsiLabel";
            this.tsiLabel.Size = new System.Drawing.Size(70, 15);
            this.tsiLabel.TabIndex = 0;
            this.tsiLabel.Text = "TSI-4000s:";
            // 
            // nameColumn
            // 
            this.nameColumn.Text = "Name";
            this.nameColumn.Width = 130;
            // 
            // ip1Column
            // 
            this.ip1Column.Text = "IP Address 1";
            this.ip1Column.Width = 105;
            // 
            // ip2Column
            // 
            this.ip2Column.Text = "IP Address 2";
            this.ip2Column.Width = 105;
            // 
            // onlineColumn
            // 
            this.onlineColumn.Text = "Online";
            this.onlineColumn.Width = 55;
            // 
            // tsiListView
            // 
            this.tsiListView.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.tsiListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tsiListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameColumn,
            this.ip1Column,
            this.ip2Column,
            this.onlineColumn});
            this.tsiListView.Font = new System.Drawing.Font("Arial", 9F);
            this.tsiListView.ForeColor = System.Drawing.Color.White;
            this.tsiListView.FullRowSelect = true;
            this.tsiListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.tsiListView.HideSelection = false;
            this.tsiListView.Location = new System.Drawing.Point(15, 64);
            this.tsiListView.MultiSelect = false;
            this.tsiListView.Name = "tsiListView";
            this.tsiListView.Size = new System.Drawing.Size(420, 300);
            this.tsiListView.TabIndex = 1;
            this.tsiListView.UseCompatibleStateImageBehavior = false;
            this.tsiListView.View = System.Windows.Forms.View.Details;
            this.tsiListView.SelectedIndexChanged += new System.EventHandler(this.tsiListView_SelectedIndexChanged);
            this.tsiListView.DoubleClick += new System.EventHandler(this.tsiListView_DoubleClick);
            // 
            // addTsiButton
            // 
            this.addTsiButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.addTsiButton.Font = new System.Drawing.Font("Arial", 9F);
            this.addTsiButton.Location = new System.Drawing.Point(15, 372);
            this.addTsiButton.Name = "addTsiButton";
            this.addTsiButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.addTsiButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.addTsiButton.ShowInnerBorder = false;
            this.addTsiButton.Size = new System.Drawing.Size(85, 30);
            this.addTsiButton.TabIndex = 2;
            this.addTsiButton.Text = "Add...";
            this.addTsiButton.Click += new System.EventHandler(this.addTsiButton_Click);
            // 
            // editTsiButton
            // 
            this.editTsiButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.editTsiButton.Font = new System.Drawing.Font("Arial", 9F);
            this.editTsiButton.Location = new System.Drawing.Point(106, 372);
            this.editTsiButton.Name = "editTsiButton";
            this.editTsiButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.editTsiButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.editTsiButton.ShowInnerBorder = false;
            this.editTsiButton.Size = new System.Drawing.Size(85, 30);
            this.editTsiButton.TabIndex = 3;
            this.editTsiButton.Text = "Edit...";
            this.editTsiButton.Click += new System.EventHandler(this.editTsiButton_Click);
            // 
            // removeTsiButton
            // 
            this.removeTsiButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.removeTsiButton.Font = new System.Drawing.Font("Arial", 9F);
            this.removeTsiButton.Location = new System.Drawing.Point(197, 372);
            this.removeTsiButton.Name = "removeTsiButton";
            this.removeTsiButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.removeTsiButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.removeTsiButton.ShowInnerBorder = false;
            this.removeTsiButton.Size = new System.Drawing.Size(85, 30);
            this.removeTsiButton.TabIndex = 4;
            this.removeTsiButton.Text = "Remove";
            this.removeTsiButton.Click += new System.EventHandler(this.removeTsiButton_Click);
            // 
            // configLabel
            // 
            this.configLabel.AutoSize = true;
            this.configLabel.BackColor = System.Drawing.Color.Transparent;
            this.configLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.configLabel.ForeColor = System.Drawing.Color.White;
            this.configLabel.Location = new System.Drawing.Point(450, 44);
            this.configLabel.Name = "configLabel";
            this.configLabel.Size = new System.Drawing.Size(140, 15);
            this.configLabel.TabIndex = 5;
            this.configLabel.Text = "Configurations on TSI:";
            // 
            // configTree
            // 
            this.configTree.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.configTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.configTree.Font = new System.Drawing.Font("Arial", 9F);
            this.configTree.ForeColor = System.Drawing.Color.White;
            this.configTree.FullRowSelect = true;
            this.configTree.HideSelection = false;
            this.configTree.Location = new System.Drawing.Point(450, 64);
            this.configTree.Name = "configTree";
            this.configTree.ShowLines = false;
            this.configTree.ShowPlusMinus = false;
            this.configTree.ShowRootLines = false;
            this.configTree.Size = new System.Drawing.Size(275, 300);
            this.configTree.TabIndex = 6;
            this.configTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.configTree_AfterSelect);
            this.configTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.configTree_NodeMouseDoubleClick);
            // 
            // currentConfigLabel
            // 
            this.currentConfigLabel.AutoSize = true;
            this.currentConfigLabel.BackColor = System.Drawing.Color.Transparent;
            this.currentConfigLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Italic);
            this.currentConfigLabel.ForeColor = System.Drawing.Color.White;
            this.currentConfigLabel.Location = new System.Drawing.Point(541, 380);
            this.currentConfigLabel.Name = "currentConfigLabel";
            this.currentConfigLabel.Size = new System.Drawing.Size(180, 14);
            this.currentConfigLabel.TabIndex = 8;
            this.currentConfigLabel.Text = "Highlighted: current configuration";
            // 
            // refreshButton
            // 
            this.refreshButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.refreshButton.Font = new System.Drawing.Font("Arial", 9F);
            this.refreshButton.Location = new System.Drawing.Point(450, 372);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.refreshButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.refreshButton.ShowInnerBorder = false;
            this.refreshButton.Size = new System.Drawing.Size(85, 30);
            this.refreshButton.TabIndex = 7;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // restartCheckBox
            // 
            this.restartCheckBox.AutoSize = true;
            this.restartCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.restartCheckBox.Font = new System.Drawing.Font("Arial", 9F);
            this.restartCheckBox.ForeColor = System.Drawing.Color.White;
            this.restartCheckBox.Location = new System.Drawing.Point(15, 416);
            this.restartCheckBox.Name = "restartCheckBox";
            this.restartCheckBox.Size = new System.Drawing.Size(420, 19);
            this.restartCheckBox.TabIndex = 9;
            this.restartCheckBox.Text = "After loading, make it the current configuration and restart the TSI";
            this.restartCheckBox.UseVisualStyleBackColor = false;
            // 
            // openButton
            // 
            this.openButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.openButton.Font = new System.Drawing.Font("Arial", 9F);
            this.openButton.Location = new System.Drawing.Point(549, 446);
            this.openButton.Name = "openButton";
            this.openButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.openButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.openButton.ShowInnerBorder = false;
            this.openButton.Size = new System.Drawing.Size(85, 30);
            this.openButton.TabIndex = 10;
            this.openButton.Text = "Open";
            this.openButton.Click += new System.EventHandler(this.openButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Font = new System.Drawing.Font("Arial", 9F);
            this.closeButton.Location = new System.Drawing.Point(640, 446);
            this.closeButton.Name = "closeButton";
            this.closeButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.closeButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.closeButton.ShowInnerBorder = false;
            this.closeButton.Size = new System.Drawing.Size(85, 30);
            this.closeButton.TabIndex = 11;
            this.closeButton.Text = "Close";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // frmTSIOpen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(740, 488);
            this.ControlBox = false;
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.openButton);
            this.Controls.Add(this.restartCheckBox);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.currentConfigLabel);
            this.Controls.Add(this.configTree);
            this.Controls.Add(this.configLabel);
            this.Controls.Add(this.removeTsiButton);
            this.Controls.Add(this.editTsiButton);
            this.Controls.Add(this.addTsiButton);
            this.Controls.Add(this.tsiListView);
            this.Controls.Add(this.tsiLabel);
            this.Name = "frmTSIOpen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Open Configuration From TSI";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Shown += new System.EventHandler(this.frmTSIOpen_Shown);
            this.Controls.SetChildIndex(this.tsiLabel, 0);
            this.Controls.SetChildIndex(this.tsiListView, 0);
            this.Controls.SetChildIndex(this.addTsiButton, 0);
            this.Controls.SetChildIndex(this.editTsiButton, 0);
            this.Controls.SetChildIndex(this.removeTsiButton, 0);
            this.Controls.SetChildIndex(this.configLabel, 0);
            this.Controls.SetChildIndex(this.configTree, 0);
            this.Controls.SetChildIndex(this.currentConfigLabel, 0);
            this.Controls.SetChildIndex(this.refreshButton, 0);
            this.Controls.SetChildIndex(this.restartCheckBox, 0);
            this.Controls.SetChildIndex(this.openButton, 0);
            this.Controls.SetChildIndex(this.closeButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * Fills the configuration form's controls from the shared Config settings, lists the .lib files of
 * the library folder with their metadata, and runs a network discovery view of TSI units. On load
 * the controls are set from Config, the three tree roots are rebuilt and UDP discovery is
 * initialised; the discover button then subscribes to discovery events and starts a broadcast
 * query. Each reply goes through tsiDiscovery_DiscoveredTSI, which records or refreshes an entry
 * in discoveredTSIEntries matched by MAC address and marks its tree node online, while timer ticks
 * age the entries so units that stop replying turn offline. Selecting a tree node sets
 * selectedTSIEntry, which drives the details labels, the networked-TSI list and the
 * add/remove-session buttons. Methods that can be reached from another thread test InvokeRequired
 * and re-enter themselves on the form's thread.
 */
using Microsoft.Win32;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Renci.SshNet;

namespace TallyConsoleApplication
{
    public partial class frmConfiguration : Form
    {
        /// <summary>
        /// The entry whose details the panel shows, or null when nothing is selected. Set by
        /// tsiTreeView_AfterSelect and read by the discovery reply handler and
        /// removeNetworkedTSI_Click; for a session TSI that has not replied it is a temporary entry
        /// held in neither discovered nor undiscovered list.
        /// </summary>
        TSIConfigureEntry selectedTSIEntry = null;

        /// <summary>
        /// Copies each Config value into its control, normalises the backup-query flags, then
        /// resets the discovery view and prepares UDP. Setting SelectedIndex on a combo box or
        /// Value on a numeric up-down throws ArgumentOutOfRangeException when the stored value
        /// falls outside the control's range, so Config values must match the designer's item
        /// counts and limits.
        /// </summary>
        private void frmConfiguration_Load(object sender, EventArgs e)
        {
            // Runs before the tree is rebuilt at the end of this method, because
            // AddCurrentSessionTSIsToTree lists copyOfTSISystems.
            UpdateCopiedListOfTSISystems();

            //  Set the tally configuration settings
            zeroBasedGPI.Checked = Config.GPIInputBeginAtZero;
            // The box shows the opposite of the stored filter flag: FilterDADevice false means the
            // box is checked.
            showDADevice.Checked = !Config.FilterDADevice;
            createAllSourceOverride_Checkbox.Checked = Config.CreateAllSourceOverride;
            predefTallyTypePGM.Text = Config.DefinedTallyTypePGM;
            predefTallyTypePVW.Text = Config.DefinedTallyTypePST;
            defaultTallyAreaBox.Text = Config.DefaultTallyArea;

            useActiveTSIInterface.Checked = Config.UseActiveTSIForDAInterface;
            interfaceNumber.Value = Config.DAInterfaceNumber;
            incrementalTSIUpdate.Checked = Config.IncrementalTSIUpdate;

            definitionLocationBox.Text = Config.DefinitionsFolder;
            libraryLocationBox.Text = Config.LibraryFolder;
            wizardsLocationBox.Text = Config.WizardsFolder;
            RemoteSessionTempFolderBox.Text = Config.BaseLocalTempFolder;
            BackupFilesLocationBox.Text = Config.BackupFilesFolder;

            validateTables.Checked = Config.ValidateTables;
            showFullSessionPath.Checked = Config.ShowFullSessionPath;
            styleADefaultCombo.SelectedIndex = Config.StyleADefaultIdx;
            styleBDefaultCombo.SelectedIndex = Config.StyleBDefaultIdx;
            RedisWebconsoleFirmwareSupport_comboBox.SelectedIndex = Config.RedisWebconsoleFirmwareSupport;
            Gpi3rdPartyFirmwareSupport_comboBox.SelectedIndex = Config.Gpi3rdPartyFirmwareSupport;
            customInterfaceBox.Text = Config.CustomInterfaceFile;
            startupSessionBox.Text = Config.StartupSessionFile;

            addStatusDevicePrefix.Checked = Config.AddStatusDevicePrefix;
            selectDefaultOnDragDrop.Checked = Config.SelectDefaultStyleOnDragDrop;
            DAImportDeviceNameBox.Text = Config.DefaultDAImportName;
            layoutObjEditTypeBox.SelectedIndex = (int)Config.DisplayObjectOverrideMethod;
            addDefaultNameBox.Checked = Config.AddDefaultIONameWhenUsed;
            nameColumnReadOnlyBox.Checked = Config.NameColumnReadOnly;
            ignoreBuildDateBox.Checked = Config.IgnoreOlderSavedBuildDate;
            // The stored bool picks one of two radio buttons; true selects direct, false selects
            // broadcast.
            if (Config.TSIDirectCommunicationMode)
                radioCommDirect.Checked = true;
            else
                radioCommBroadcast.Checked = true;

            tallyTextSizeCombo.SelectedIndex = Config.DefaultTallyTextSize;
            discoveryDirectBroadcastBox.Checked = Config.DirectedNICBroadcastDiscovery;
            customFontSizeSelector.Value = (Decimal)Config.CustomTallyFontSize;
            autoCreateBusBox.Checked = Config.CreateSwitcherBus;
            autoConnectOnOpenBox.Checked = Config.AutoConnect;

            //  Initialize the backup query controls
            maxBackupSizeCheckBox.Checked = Config.UseMaxBackupSize;
            udpIntervalCheckBox.Checked = Config.UseUdpQueryIntval;
            minBackupSpaceCheckBox.Checked = Config.UseMinBackupFreeSpace;
            // Config values are converted to decimal because NumericUpDown.Value is decimal.
            minBackupSpaceUpDown.Value = Convert.ToDecimal(Config.MinBackupFreeSpace);
            maxBackupSizeUpDown.Value = Convert.ToDecimal(Config.MaxBackupSize);
            UdpIntervalUpDown.Value = Convert.ToDecimal(Config.UdpQueryInterval);
            liveEditLogVerbosityUpDown.Value = Convert.ToDecimal(Config.LiveEditLogVerbosityBitMap);
            liveEditLogCheckBox.Checked = Config.LiveEditLogEnable;

            EnableErrorLogMessageBoxCheckbox.Checked = Config.ErrorLogMessageBoxEnabled;
           
            ShowTempFolderCheckBox.Checked = Config.ShowTempFolder;
            NoTempFileDeleteOnExitCheckBox.Checked = Config.NoTempFileDeleteOnExit;

            tableSortBox.SelectedIndex = (int)Config.TableSortMethod;
            xmitReadOnlyBox.Checked = Config.TransmitReadOnlyEntries;
            vgpiOutPrefixBox.Text = Config.VGPIOutputDefaultPrefix;
            // These two "no prompt" boxes are stored as the inverse of the Show...Prompt flags.
            noPromptSaveCfgOnExitBox.Checked = !Config.ShowSaveConfigOnExitPrompt;
            noPromptSetDefaultCfgOnExitBox.Checked = !Config.ShowSetDefaultConfigOnExitPrompt;
            // The matching automatic-action box is usable only while its prompt is turned off, so
            // the prompt and the automatic action are never both active.
            autoSaveCfgOnExitBox.Enabled = !Config.ShowSaveConfigOnExitPrompt;
            autoSetDefaultCfgOnExitBox.Enabled = !Config.ShowSetDefaultConfigOnExitPrompt;
            autoSaveCfgOnExitBox.Checked = Config.AutoSaveConfigOnExit;
            disableIOSelectionBox.Checked = Config.DisableIOSelection;
            TransmitShortLongNameBox.Checked = Config.SendOnlySrcWithShortLongName;

            SendCFGToRedisCheckBox.Checked = Config._SendCFGToRedis;
            UploadOnConfigSend_CheckBox.Checked = Config.UploadTc2FileOnConfigSend;
            PublishLoadOnSaveOnConfigSend_Checkbox.Checked = Config.PublishLoadOnSaveOnConfigSend;
            LoadConfigurationDirectlyfromRedisServer_Checkbox.Checked = Config.LoadConfigurationDirectlyfromRedisServer;
            UploadOnFileSave_Checkbox.Checked = Config.UploadTc2FileOnFileSave;
            UploadOnExit_Checkbox.Checked = Config.UploadTc2FileOnExit;
            UploadOnlyOnChange_Checkbox.Checked = Config.UploadTc2FileOnlyOnChange;
            TSIRebootOnCurrentUpload_Checkbox.Checked = Config.TSIRebootOnCurrentUpload;
            AllowRedisContinueCommand_Checkbox.Checked = Config.AllowRedisContinueCommand;
            NoRedisForUnknownTSIs_Checkbox.Checked = Config.NoRedisForUnknownTSIs;
            KeepDialogBoxesOnTop_Checkbox.Checked = Config.KeepDialogBoxesOnTop;
            DisablePacketStuffing_checkbox.Checked = Config.DisablePacketStuffing;
            PromptOnRunningConfigChange_CheckBox.Checked = Config.PromptOnRunningConfigChange;
            PromptOnTsiReboot_CheckBox.Checked = Config.PromptOnTsiReboot;
            CopyTemplateFilesToTSI4000_Checkbox.Checked = Config.CopyTemplateFilesToTSI4000;

            ExtractUsedTemplates_CheckBox.Checked = Config.ExtractUsedTemplates;
            
            ReadTsiListFromTc2File.Checked = Config.ReadTsiListFromTc2File;

            EnableTxiTcp_Checkbox.Checked = Config.EnableTxiTcpFlag;
            legacyGPIDTspecBox.Checked = Config.LegacyGPIDTSpec;
          
            LeanEditing_checkBox.Checked = Config.LeanEditing;
            LeanEditingSave_checkBox.Checked = Config.LeanEditingSave;
            configOpenCloseMsgsBox.Checked = Config.ConfigOpenCloseMsgs;
            DisableColumnSortsBox.Checked = !Config.EnableColumnSorts;
            DisableNullProcessDetectBox.Checked = !Config.EnableNullProcessDetect;

            PrecheckTimeout_NumericUpDown.Value = Convert.ToDecimal(Config.PrecheckTimeout);
            PrecheckTsiConnections_Checkbox.Checked = Config.PrecheckTsiConnections;
            UploadDelay_numericUpDown.Value = Convert.ToDecimal(Config.SchedulerDelay);
            UploadBurst_numericUpDown.Value = Convert.ToDecimal(Config.SchedulerBurst);

            autoSetDefaultCfgOnExitBox.Checked = Config.AutoSetDefaultConfigOnExit;
            uploadDestDefCheckBox.Checked = Config.uploadDestinationDef;
            uploadInputNamesCheckBox.Checked = Config.uploadInputNames;
            uploadOutpuNamesCheckBox.Checked = Config.uploadOutputNames;

            // Normalises the three backup-query flags so at most one is true. Example: TCP true,
            // UDP true, auto false gives auto true; the next two lines then clear TCP and UDP.
            // With auto already true, a set TCP or UDP flag is cleared. With none set, all three
            // stay false and no radio button is checked.
            Config.autoBackupQuery = Config.autoBackupQuery || (Config.TCPBackupQuery && Config.UDPBackupQuery );
            Config.TCPBackupQuery = Config.TCPBackupQuery && !Config.autoBackupQuery;
            Config.UDPBackupQuery = Config.UDPBackupQuery && !Config.autoBackupQuery;

            radioBtnAutoBackupQuery.Checked = Config.autoBackupQuery;
            radioBtnUDPBackupQuery.Checked = Config.UDPBackupQuery;
            radioBtnTCPBackupQuery.Checked = Config.TCPBackupQuery;

            radioBtnMergeBkup.Checked = Config.MergeBkup;
            radioBtnNormalBkup.Checked = Config.NormalBkup;

            // Runs after the controls were filled from Config, so anything it changes is not
            // reflected by the assignments above.
            Config.LoadConfigurationXML();

            // Starts the form with a clean network table, no right-clicked node, a freshly built
            // tree and an empty details panel.
            networkTableIsDirty = false;
            hitTestNode = null;
            ClearDiscoveredTSITree();
            ShowDiscoveredTSISystemInfo(null);

            // UDP is prepared last; the broadcast query itself starts only when the discover
            // button is pressed.
            tsiDiscovery.InitializeUDP();
        }

        /// <summary>
        /// Select a complete directory and all the definition files within it are moved.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void definitionFolderSelect_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog leaves the current path untouched.
            DialogResult result = folderBrowserDialog.ShowDialog();

            if (result == DialogResult.OK)
            {
                definitionLocationBox.Text = folderBrowserDialog.SelectedPath;
                // Adds a trailing backslash so later path concatenation yields a file inside the
                // folder. Example: "C:\Defs" becomes "C:\Defs\", while a drive root "C:\" is left
                // as is.
                if (definitionLocationBox.Text.EndsWith("\\") == false) definitionLocationBox.Text += "\\";
            }
        }

        private void libraryFolderSelect_Click(object sender, System.EventArgs e)
        {
            DialogResult result = folderBrowserDialog.ShowDialog();

            if (result == DialogResult.OK)
            {
                libraryLocationBox.Text = folderBrowserDialog.SelectedPath;
                // Same trailing-backslash rule as the definitions folder.
                if (libraryLocationBox.Text.EndsWith("\\") == false) libraryLocationBox.Text += "\\";
            }
        }

        private void wizardFolderSelect_Click(object sender, System.EventArgs e)
        {
            DialogResult result = folderBrowserDialog.ShowDialog();

            if (result == DialogResult.OK)
            {
                wizardsLocationBox.Text = folderBrowserDialog.SelectedPath;

                // Same trailing-backslash rule as the other folder pickers.
                if (wizardsLocationBox.Text.EndsWith(@"\") == false)
                    wizardsLocationBox.Text += @"\";
            }
        }

        private void interfaceFileSelect_Click(object sender, System.EventArgs e)
        {
            // CheckFileExists and CheckPathExists make the dialog reject names that do not exist,
            // so only an existing path reaches the text box.
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.AutoUpgradeEnabled = true;
            ofd.AddExtension = true;
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            ofd.DefaultExt = "ini";
            ofd.Filter = "Customized Interface Files (*.ini)|*.ini|All files (*.*)|*.*";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                customInterfaceBox.Text = ofd.FileName;
            }
        }

        private void sessionFileSelect_Click(object sender, System.EventArgs e)
        {
            // Same dialog setup as the interface picker, defaulting to the tc2 extension.
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.AutoUpgradeEnabled = true;
            ofd.AddExtension = true;
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            ofd.DefaultExt = "tc2";
            ofd.Filter = "Tally Console 3.5 Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                startupSessionBox.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// Switching to the tab at index 2 rescans the library folder and then re-marks active
        /// libraries; other tabs do nothing here.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (RemoteSessionTab.SelectedIndex == 2)
            {
                // Population must come first because SetActiveLibraryStates marks rows in the list
                // it builds.
                PopulateLibraryGridView();
                SetActiveLibraryStates();
            }
        }

        /// <summary>
        /// Rebuilds libraryList from scratch on each call. An empty folder box leaves it empty; a
        /// missing folder gives an empty list; an exception is written to the trace and leaves
        /// whatever rows were added before it.
        /// </summary>
        private void PopulateLibraryGridView()
        {
            libraryList.Clear();
            if (string.IsNullOrEmpty(libraryLocationBox.Text) == false)
            {
                try
                {
                    DirectoryInfo directory = new DirectoryInfo(libraryLocationBox.Text);
                    if (directory.Exists)
                    {
                        // The pattern alone can let through longer extensions that begin with
                        // "lib" (for example ".libx"), which is why the exact extension is
                        // compared again below, case-insensitively.
                        foreach (FileInfo file in directory.GetFiles("*.lib"))
                        {
                            if (file.Extension.ToLower() == ".lib")
                            {
                                SessionProperties sessionProperties = new SessionProperties();
                                // Files whose metadata cannot be read are skipped and get no row.
                                if (Session.PeekSessionMetadata(file.FullName, ref sessionProperties))
                                {
                                    LibraryEntry entry = new LibraryEntry();

                                    entry.Filename = file.Name;
                                    entry.Name = sessionProperties.name;
                                    entry.Description = sessionProperties.description;
                                    entry.Version = sessionProperties.version;
                                    entry.Notes = sessionProperties.notes;

                                    libraryList.Add(entry);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Marks rows whose file name equals a name from Config.GetActiveLibraries. The comparison
        /// is exact and case-sensitive against FileInfo.Name, and only the first matching row is
        /// marked; rows named nowhere are left as they are.
        /// </summary>
        private void SetActiveLibraryStates()
        {
            string[] activeLibraries = Config.GetActiveLibraries();
            foreach (string activeLibrary in activeLibraries)
            {
                for (int row = 0; row < libraryList.Count; ++row)
                {
                    if (libraryList[row].Filename == activeLibrary)
                    {
                        libraryList[row].Active = true;
                        break;
                    }
                }
            }
        }

        private void libraryGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only a change in column 0 marks the library table dirty; edits in other columns do
            // not.
            if (e.ColumnIndex == 0)
            {
                libraryTableIsDirty = true;
            }
        }

        private void libraryGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (libraryGridView.CurrentRow != null)
            {
                // Guards against a current row with no backing entry; an index equal to
                // libraryList.Count, for example, clears the notes box instead of indexing past
                // the list.
                if ((libraryGridView.CurrentRow.Index >= 0) && (libraryGridView.CurrentRow.Index < libraryList.Count))
                {
                    libraryNotesBox.Text = libraryList[libraryGridView.CurrentRow.Index].Notes;
                }
                else
                {
                    libraryNotesBox.Text = "";
                }
            }
        }

        /// <summary>
        /// Each text change rescans the folder and flags the table dirty, but active states are not
        /// re-applied here, unlike the tab-change path.
        /// </summary>
        private void libraryLocationBox_TextChanged(object sender, EventArgs e)
        {
            PopulateLibraryGridView();
            libraryTableIsDirty = true;
        }


        /// <summary>
        /// Delegate matching AddDiscoveredTSIEntry so the method can re-invoke itself through
        /// Control.Invoke.
        /// </summary>
        public delegate TSIConfigureEntry AddDiscoveredTSIEntryDelegate(string name, string idHex, string ip, string subnet, string gateway, string mac, List<NetInfoType> networkInfoList);
        /// <summary>
        /// Records a reply from a discovered unit, reusing the entry with the same MAC address or
        /// appending a new one, and returns it. Off the UI thread it uses Invoke, which waits for
        /// the UI thread, so the caller receives the entry.
        /// </summary>
        private TSIConfigureEntry AddDiscoveredTSIEntry(string name, string idHex, string ip, string subnet, string gateway, string mac, List<NetInfoType> networkInfoList)
        {
            if (this.InvokeRequired == false)
            {
                TSIConfigureEntry entry = null;

                // Converts the hexadecimal unit ID to a decimal string, e.g. "1A" becomes "26". A
                // value that is not hexadecimal throws FormatException before any entry is
                // touched.
                string idString = Int32.Parse(idHex, System.Globalization.NumberStyles.HexNumber).ToString();
                foreach (TSIConfigureEntry item in discoveredTSIEntries)
                {
                    if (item.MACAddress == mac)
                    {
                        entry = item;
                        entry.Alive = true;
                        break;
                    }
                }

                if (entry == null)
                {
                    discoveredTSIEntries.Add(new TSIConfigureEntry());
                    entry = discoveredTSIEntries[discoveredTSIEntries.Count - 1];
                }

                entry.Name = name;
                entry.InterfaceNumber = idString;
                entry.IPAddress = ip;
                entry.SubnetMask = subnet;
                entry.Gateway = gateway;
                entry.MACAddress = mac;
                entry.Alive = true;
                // The networked list is replaced on each reply rather than merged, so a peer
                // absent from the latest reply disappears; each copy is tagged NetType.LOCAL
                // whatever its type in the reply.
                entry.NetworkedTSIs.Clear();
                if (networkInfoList != null)
                {
                    foreach (NetInfoType value in networkInfoList)
                    {
                        entry.NetworkedTSIs.Add(new NetInfoType { FieldInstance = value.FieldInstance, NetType = NetType.LOCAL, TSIInterfaceID = value.TSIInterfaceID, TSIIPAddress = value.TSIIPAddress });
                    }
                }

                return entry;
            }
            else
            {
                return (TSIConfigureEntry)this.Invoke(new AddDiscoveredTSIEntryDelegate(AddDiscoveredTSIEntry), new object[] { name, idHex, ip, subnet, gateway, mac, networkInfoList });
            }
        }

        /// <summary>
        /// Finds or creates an undiscovered entry matched on both interface number and IP. Unlike
        /// discovered entries the ID is stored as given, without hex conversion, and the entry is
        /// marked alive.
        /// </summary>
        private TSIConfigureEntry AddUnknownTSIEntry(string unknownTSIID, string unknownTSIIPAddress)
        {
            if (this.InvokeRequired == false)
            {
                TSIConfigureEntry entry = null;
                string idString = unknownTSIID;

                foreach (TSIConfigureEntry entt in undiscoveredTSIEntries)
                {
                    if ((entt.InterfaceNumber == unknownTSIID) && (entt.IPAddress == unknownTSIIPAddress))
                    {
                        entry = entt;
                        break;
                    }
                }

                if (entry == null)
                {
                    undiscoveredTSIEntries.Add(new TSIConfigureEntry());
                    entry = undiscoveredTSIEntries[undiscoveredTSIEntries.Count - 1];
                }

                entry.InterfaceNumber = idString;
                entry.IPAddress = unknownTSIIPAddress;
                entry.Alive = true;

                return entry;
            }
            else
            {
                // Uses Invoke, not BeginInvoke, because the caller needs the returned entry.
                return (TSIConfigureEntry)this.Invoke(new Func<string, string, TSIConfigureEntry>(AddUnknownTSIEntry), new object[] { unknownTSIID, unknownTSIIPAddress });
            }
        }

        public delegate void AddConfiguredTSIEntryDelegate(TSIConfigureEntry entry);
        /// <summary>
        /// Adds the entry to the current session unless a session TSI already has the same
        /// interface number and IP, then marks the session modified. Off the UI thread the call is
        /// posted with BeginInvoke and the caller does not wait.
        /// </summary>
        private void AddConfiguredTSIEntry(TSIConfigureEntry entry)
        {
            if (this.InvokeRequired == false)
            {
                foreach (TSISystem tsiSystem in TSISystemList.tsiSystemList)
                {
                    if ((tsiSystem.InterfaceNumber == entry.InterfaceNumber) && (tsiSystem.IPAddress == entry.IPAddress))
                    {
                        return;
                    }
                }

                DataGridView tsiSystems = frmTallySystem.GetGridView(GridType.TSI_SYSTEMS);
                // No cell of the session TSI grid is current while the new row is added to the
                // list behind it.
                tsiSystems.CurrentCell = null;

                TSISystem tsi = new TSISystem();
                tsi.Name = entry.Name;
                tsi.InterfaceNumber = entry.InterfaceNumber;
                tsi.IPAddress = entry.IPAddress;

                Tables.Add(TSISystemList.tsiSystemList, tsi);

                frmTallySystem.SetModifiedSession(true);
            }
            else
            {
                this.BeginInvoke(new AddConfiguredTSIEntryDelegate(AddConfiguredTSIEntry), new object[] { entry });
            }
        }

        /// <summary>
        /// A running discovery is stopped without waiting; the returned shutdown task goes to the
        /// main form, so closing is not blocked on the UDP shutdown.
        /// </summary>
        private void frmConfiguration_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (tsiDiscovery.IsRunning())
            {
                Task task = tsiDiscovery.Stop();
                frmTallySystem.mainFormControl.SetCfgFormUDPShutdownTask(task);
            }
        }

        #region DISCOVERED TSI TREE HANDLERS
        /// <summary>
        /// Rebuilds the three fixed roots in order: 0 discovered, 1 undiscovered, 2 current
        /// session; the other handlers address the roots by these indexes. The discovered root
        /// starts empty, while the other two are refilled from undiscoveredTSIEntries and
        /// copyOfTSISystems.
        /// </summary>
        private void ClearDiscoveredTSITree()
        {
            tsiTreeView.Nodes.Clear();
            tsiTreeView.Nodes.Add("Discovered TSIs");
            tsiTreeView.Nodes.Add("Undiscovered TSIs");
            tsiTreeView.Nodes.Add("Current Session TSIs");

            tsiTreeView.Nodes[0].NodeFont = new Font("Arial", 9, FontStyle.Bold);
            tsiTreeView.Nodes[1].NodeFont = new Font("Arial", 9, FontStyle.Bold);
            tsiTreeView.Nodes[2].NodeFont = new Font("Arial", 9, FontStyle.Bold);
            tsiTreeView.Nodes[0].Expand();
            tsiTreeView.Nodes[1].Expand();
            tsiTreeView.Nodes[2].Expand();

            AddCurrentUndiscoveredTSIsToTree();
            AddCurrentSessionTSIsToTree();
        }

        /// <summary>
        /// The numeric values double as tree image indexes: ONLINE is image 0 and OFFLINE image 1.
        /// Undiscovered and session nodes use image 3.
        /// </summary>
        public enum TSIStatus { ONLINE, OFFLINE };

        /// <summary>
        /// When a TSI is discovered, it associates the TSI to an existing
        /// node, if exists, otherwise it creates the node and associates
        /// the TSI to the new entry.
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="tsiStatus"></param>
        public void AddDiscoveredTSIsToTree(TSIConfigureEntry entry, TSIStatus tsiStatus)
        {
            if (this.InvokeRequired == false)
            {
                if (entry != null)
                {
                    // Nodes are keyed by IP address, and Find with false searches only the direct
                    // children of the discovered root.
                    TreeNode[] previousNode = tsiTreeView.Nodes[0].Nodes.Find(entry.IPAddress, false);
                    if (previousNode.Length == 0)
                    {
                        TreeNode newNode = tsiTreeView.Nodes[0].Nodes.Add(entry.IPAddress, String.Format("{0:d2}: {1}", (Convert.ToInt32(entry.InterfaceNumber)), entry.IPAddress));
                        int imageIndex = (int)tsiStatus;

                        newNode.ImageIndex = imageIndex;
                        newNode.SelectedImageIndex = imageIndex;
                    }
                    else
                    {
                        // An existing node only gets its status image updated; its label text is
                        // kept from when it was created.
                        TreeNode existingNode = previousNode[0];
                        int imageIndex = (int)tsiStatus;

                        existingNode.ImageIndex = imageIndex;
                        existingNode.SelectedImageIndex = imageIndex;
                    }
                    tsiTreeView.Nodes[0].Expand();
                }
            }
            else
            {
                // Posted with BeginInvoke, so a discovery thread calling this does not wait for
                // the tree update.
                this.BeginInvoke(new Action<TSIConfigureEntry, TSIStatus>(AddDiscoveredTSIsToTree), new object[] { entry, tsiStatus });
            }
        }

        /// <summary>
        /// Same find-or-add by IP as the discovered branch, under root 1, always with image 3.
        /// </summary>
        private void AddUndiscoveredTSIsToTree(TSIConfigureEntry entry)
        {
            if (this.InvokeRequired == false)
            {
                if (entry != null)
                {
                    TreeNode[] previousNode = tsiTreeView.Nodes[1].Nodes.Find(entry.IPAddress, false);
                    if (previousNode.Length == 0)
                    {
                        TreeNode newNode = tsiTreeView.Nodes[1].Nodes.Add(entry.IPAddress, String.Format("{0:d2}: {1}", (Convert.ToInt32(entry.InterfaceNumber)), entry.IPAddress));
                        newNode.SelectedImageIndex = newNode.ImageIndex = 3;
                    }
                    else
                    {
                        previousNode[0].SelectedImageIndex = previousNode[0].ImageIndex = 3;
                    }
                    tsiTreeView.Nodes[1].Expand();
                }
            }
            else
            {
                this.BeginInvoke(new Action<TSIConfigureEntry>(AddUndiscoveredTSIsToTree), new object[] { entry });
            }
        }

        /// <summary>
        /// ImageIndex alone is set here; tsiTreeView_AfterSelect copies it into SelectedImageIndex
        /// when a node is selected.
        /// </summary>
        private void AddCurrentUndiscoveredTSIsToTree()
        {
            foreach (TSIConfigureEntry configEntry in undiscoveredTSIEntries)
            {
                tsiTreeView.Nodes[1].Nodes.Add(configEntry.IPAddress, String.Format("{0:d2}: {1}", (Convert.ToInt32(configEntry.InterfaceNumber)), configEntry.IPAddress)).ImageIndex = 3;
            }
            tsiTreeView.Nodes[1].Expand();
        }

        private void AddCurrentSessionTSIsToTree()
        {
            foreach (TSISystem tsiSystem in copyOfTSISystems)
            {
                tsiTreeView.Nodes[2].Nodes.Add(tsiSystem.IPAddress, String.Format("{0:d2}: {1} ({2})", (Convert.ToInt32(tsiSystem.InterfaceNumber)), tsiSystem.IPAddress, tsiSystem.Name)).ImageIndex = 3;
            }
            tsiTreeView.Nodes[2].Expand();
        }
        #endregion
        #region DISCOVER TSIs AND SYSTEM INFORMATION
        /// <summary>
        /// Starts a fresh discovery pass with an empty discovered list and tree.
        /// </summary>
        private void discoverTSIsButton_Click(object sender, EventArgs e)
        {
            ClearDiscoveredTSITree();
            discoveredTSIEntries.Clear();

            // Removing the handlers before adding them keeps exactly one subscription each,
            // however many times the button is pressed; removing a handler that is not attached
            // has no effect.
            tsiDiscovery.ElapsedTimer -= new ElapsedTimerHandler(tsiDiscovery_ElapsedTimer);
            tsiDiscovery.DiscoveredTSI -= new DiscoveredTSIHandler(tsiDiscovery_DiscoveredTSI);
            tsiDiscovery.ElapsedTimer += new ElapsedTimerHandler(tsiDiscovery_ElapsedTimer);
            tsiDiscovery.DiscoveredTSI += new DiscoveredTSIHandler(tsiDiscovery_DiscoveredTSI);
            tsiDiscovery.StartBroadcastQuery();
        }

        /// <summary>
        /// Runs for each discovery reply and ignores empty event data.
        /// </summary>
        private void tsiDiscovery_DiscoveredTSI(object sender, DiscoveredTSIEventArgs e)
        {
            if ((e != null) && (e.TSIDiscoveryInfo != null))
            {
                string tsiName = "TSI-" + e.TSIDiscoveryInfo.UnitID + "-" + e.TSIDiscoveryInfo.IPAddress;
                TSIConfigureEntry entry = AddDiscoveredTSIEntry(tsiName,
                                                        e.TSIDiscoveryInfo.UnitID,
                                                        e.TSIDiscoveryInfo.IPAddress,
                                                        e.TSIDiscoveryInfo.SubnetMask,
                                                        e.TSIDiscoveryInfo.Gateway,
                                                        e.TSIDiscoveryInfo.MACAddress,
                                                        e.TSIDiscoveryInfo.NetInfoList);
                AddDiscoveredTSIsToTree(entry, TSIStatus.ONLINE);
                // Refreshes the panel for the current selection, since the reply may have changed
                // the shown entry's networked list.
                if (selectedTSIEntry != null) ShowDiscoveredTSISystemInfo(selectedTSIEntry);
            }
        }

        /// <summary>
        /// Two-tick liveness check: a tick clears Alive on entries that replied since the last tick
        /// and marks the rest offline. Example: a unit replies, the next tick clears its flag, and
        /// if no reply arrives before the following tick its node turns OFFLINE; a later reply sets
        /// it alive and ONLINE again.
        /// </summary>
        private void tsiDiscovery_ElapsedTimer(object sender, ElapsedTimerEventArgs e)
        {
            for (int x = 0; x < discoveredTSIEntries.Count; x++)
            {
                if (discoveredTSIEntries[x].Alive == true)
                {
                    discoveredTSIEntries[x].Alive = false;
                }
                else
                {
                    AddDiscoveredTSIsToTree(discoveredTSIEntries[x], TSIStatus.OFFLINE);
                }
            }
        }

        /// <summary>
        /// Resolves the clicked node to an entry, shows its details and sets which edit buttons are
        /// usable. Nodes under roots 0 and 1 are matched by IP through the node key.
        /// </summary>
        private void tsiTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Keeps the selected node showing its status image instead of the tree's default
            // selected image.
            e.Node.SelectedImageIndex = e.Node.ImageIndex;

            selectedTSIEntry = null;
            if (e.Node.Parent == tsiTreeView.Nodes[0]) //Discovered TSIs
            {
                foreach (TSIConfigureEntry entry in discoveredTSIEntries)
                {
                    if (entry.IPAddress == e.Node.Name)
                    {
                        selectedTSIEntry = entry;
                        ShowDiscoveredTSISystemInfo(selectedTSIEntry);
                        break;
                    }
                }

                EnableSystemInfoModifyButtons();
            }
            else if (e.Node.Parent == tsiTreeView.Nodes[1]) //Undiscovered TSIs
            {
                foreach (TSIConfigureEntry entry in undiscoveredTSIEntries)
                {
                    if (entry.IPAddress == e.Node.Name)
                    {
                        selectedTSIEntry = entry;
                        ShowDiscoveredTSISystemInfo(selectedTSIEntry);
                        break;
                    }
                }

                EnableSystemInfoModifyButtons();
            }
            else if (e.Node.Parent == tsiTreeView.Nodes[2]) //Current Session TSIs
            {
                int idx = e.Node.Text.LastIndexOf('(');
                if (idx > 0)
                {
                    TSISystem tsiSystem = TSISystemList.GetTSISystem(e.Node.Text.Substring(idx + 1, e.Node.Text.Length - idx - 2));
                    if (tsiSystem != null)
                    {
                        foreach (TSIConfigureEntry entry in discoveredTSIEntries)
                        {
                            if ((entry.InterfaceNumber == tsiSystem.InterfaceNumber) && (entry.IPAddress == tsiSystem.IPAddress))
                            {
                                selectedTSIEntry = entry;
                                ShowDiscoveredTSISystemInfo(selectedTSIEntry);
                                break;
                            }
                        }
                        // A session TSI that has not replied gets a temporary entry with only ID,
                        // IP and name; it can be viewed but not modified, and the early return
                        // skips the panel logic below.
                        if (selectedTSIEntry == null)
                        {
                            TSIConfigureEntry entry = new TSIConfigureEntry();
                            entry.InterfaceNumber = tsiSystem.InterfaceNumber;
                            entry.IPAddress = tsiSystem.IPAddress;
                            entry.Name = tsiSystem.Name;
                            DisableSystemInfoModifyButtons();
                            systemInfoPanel.Enabled = true;

                            selectedTSIEntry = entry;
                            ShowDiscoveredTSISystemInfo(entry);
                            return;
                        }

                        EnableSystemInfoModifyButtons();
                    }
                }
            }

            // The panel is enabled only when an entry was found; with none, the call below clears
            // the labels and the networked list.
            systemInfoPanel.Enabled = (selectedTSIEntry == null) ? false : true;
            ShowDiscoveredTSISystemInfo(selectedTSIEntry);
        }

        /// <summary>
        /// The undiscovered node that was right-clicked; read by RemoveUndiscoveredNode and reset
        /// to null on load and after removal.
        /// </summary>
        TreeNode hitTestNode;
        private void tsiTreeView_MouseClick(object sender, MouseEventArgs e)
        {
            // Only a right-click on the label of a child of the undiscovered root opens the menu;
            // that node is selected first so the panel matches the item being removed.
            if (e.Button == MouseButtons.Right)
            {
                TreeViewHitTestInfo info = tsiTreeView.HitTest(e.X, e.Y);
                if ((info.Location == TreeViewHitTestLocations.Label) &&
                    (info.Node != null) &&
                    (info.Node.Parent != null) &&
                    (info.Node.Parent == tsiTreeView.Nodes[1]))
                {
                    hitTestNode = info.Node;
                    tsiTreeView.SelectedNode = hitTestNode;
                    ContextMenu removeUndiscoveredMenu = new ContextMenu();
                    removeUndiscoveredMenu.MenuItems.Add("&Remove", new EventHandler(RemoveUndiscoveredNode));
                    removeUndiscoveredMenu.Show(tsiTreeView, e.Location);
                }
            }
        }

        /// <summary>
        /// Takes the node out of the tree and clears the panel; undiscoveredTSIEntries is not
        /// changed here, so rebuilding the tree from that list brings the node back.
        /// </summary>
        private void RemoveUndiscoveredNode(Object sender, EventArgs e)
        {
            if (hitTestNode != null)
            {
                tsiTreeView.Nodes.Remove(hitTestNode);
                hitTestNode = null;
                tsiTreeView.SelectedNode = null;
                ShowDiscoveredTSISystemInfo(null);
            }
        }

        /// <summary>
        /// Disables the six controls that modify a TSI or its networked list;
        /// EnableSystemInfoModifyButtons re-enables the same six.
        /// </summary>
        private void DisableSystemInfoModifyButtons()
        {
            modifyTSIIDButton.Enabled = false;
            modifyTSIIPButton.Enabled = false;
            modifyTSINetmaskButton.Enabled = false;
            modifyTSIGatewayButton.Enabled = false;
            addNetworkedTSI.Enabled = false;
            removeNetworkedTSI.Enabled = false;
        }

        private void EnableSystemInfoModifyButtons()
        {
            modifyTSIIDButton.Enabled = true;
            modifyTSIIPButton.Enabled = true;
            modifyTSINetmaskButton.Enabled = true;
            modifyTSIGatewayButton.Enabled = true;
            addNetworkedTSI.Enabled = true;
            removeNetworkedTSI.Enabled = true;
        }

        /// <summary>
        /// Syncs the list control with entry.NetworkedTSIs, matching items by interface ID and IP
        /// address: first it drops items the entry lacks, then adds entries the list lacks. Items
        /// kept keep their position. A null entry leaves the list unchanged.
        /// </summary>
        private void UpdateNetworkedTSIListView(TSIConfigureEntry entry)
        {
            if (entry != null)
            {
                for (int index = 0; index < networkedTSIListView.Items.Count; index++)
                {
                    NetInfoType item = (NetInfoType)networkedTSIListView.Items[index];
                    bool remove = true;
                    foreach (NetInfoType value in entry.NetworkedTSIs)
                    {
                        if ((value.TSIInterfaceID == item.TSIInterfaceID) &&
                            (value.TSIIPAddress == item.TSIIPAddress))
                        {
                            remove = false;
                            break;
                        }
                    }
                    if (remove == true)
                    {
                        networkedTSIListView.Items.Remove(item);
                        // Stepping the index back after a removal keeps the item that moved into
                        // this slot from being skipped.
                        index--;
                    }
                }
                foreach (NetInfoType value in entry.NetworkedTSIs)
                {
                    bool newTSI = true;
                    for (int index = 0; index < networkedTSIListView.Items.Count; index++)
                    {
                        NetInfoType item = (NetInfoType)networkedTSIListView.Items[index];
                        if ((value.TSIInterfaceID == item.TSIInterfaceID) &&
                            (value.TSIIPAddress == item.TSIIPAddress))
                        {
                            newTSI = false;
                            break;
                        }
                    }
                    if (newTSI == true)
                    {
                        networkedTSIListView.Items.Add(value);
                    }
                }
            }
        }

        public delegate void ShowTSISystemInfoDelegate(TSIConfigureEntry entry);
        /// <summary>
        /// Shows the entry's address details and networked list and sets the add/remove-session
        /// buttons; a null entry clears the labels and list but leaves the buttons as they were.
        /// Off the UI thread the call is posted with BeginInvoke.
        /// </summary>
        private void ShowDiscoveredTSISystemInfo(TSIConfigureEntry entry)
        {
            if (this.InvokeRequired == false)
            {
                if (entry != null)
                {
                    ipLabel.Text = entry.IPAddress;
                    idLabel.Text = entry.InterfaceNumber;
                    subnetLabel.Text = entry.SubnetMask;
                    gatewayLabel.Text = entry.Gateway;
                    UpdateNetworkedTSIListView(entry);

                    bool tsiInSession = false;
                    // A TSI counts as in the session only when both IP and interface number match;
                    // then remove is enabled and add disabled, otherwise the reverse.
                    for (int i = 0; i < TSISystemList.tsiSystemList.Count; i++)
                    {
                        if ((TSISystemList.tsiSystemList[i].IPAddress == entry.IPAddress) &&
                            (TSISystemList.tsiSystemList[i].InterfaceNumber == entry.InterfaceNumber))
                        {
                            addTSItoSessionButton.Enabled = false;
                            removeTSIFromSessionButton.Enabled = true;
                            tsiInSession = true;
                            break;
                        }
                    }

                    if (tsiInSession == false)
                    {
                        addTSItoSessionButton.Enabled = true;
                        removeTSIFromSessionButton.Enabled = false;
                    }
                }
                else
                {
                    ipLabel.Text = "";
                    idLabel.Text = "";
                    subnetLabel.Text = "";
                    gatewayLabel.Text = "";
                    networkedTSIListView.Items.Clear();
                }
            }
            else
            {
                this.BeginInvoke(new ShowTSISystemInfoDelegate(ShowDiscoveredTSISystemInfo), new object[] { entry });
            }
        }

        /// <summary>
        /// Acts only with a selected TSI and a selected networked item.
        /// </summary>
        private void removeNetworkedTSI_Click(object sender, EventArgs e)
        {
            if ((selectedTSIEntry != null) && (networkedTSIListView.SelectedIndex >= 0))
            {
                NetInfoType item = (NetInfoType)networkedTSIListView.SelectedItem;
                // The item whose IP equals the selected TSI's own IP represents the unit itself
                // and is refused with an error message.
                if (item.TSIIPAddress == selectedTSIEntry.IPAddress)
                {
                    MessageBox.Show("The local IP address cannot be removed from the list of networked TSIs", "Remove Networked TSI", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    NetInfoType networkInfo = (NetInfoType)networkedTSIListView.SelectedItem;
                    // The removal request goes through discovery only while it runs; otherwise
                    // nothing happens and no message is shown, and the list control is not changed
                    // here in either case.
                    if (tsiDiscovery.IsRunning())
                    {
                        tsiDiscovery.RemoveAttachedTSI(selectedTSIEntry, networkInfo);
                    }
                }
            }
        }
        #endregion
    }
}

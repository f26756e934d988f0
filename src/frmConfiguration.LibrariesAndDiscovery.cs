/*
 * Copies the saved Config settings into the configuration form's controls, keeps folder and file
 * paths chosen through dialogs, lists the valid .lib files of the library folder, and runs the TSI
 * discovery view. The view is a tree with three fixed root nodes: index 0 holds discovered TSIs,
 * index 1 undiscovered ones and index 2 the current session's systems. Discovery callbacks and the
 * elapsed-timer tick can arrive off the UI thread, so the methods that touch the entry lists or
 * the tree marshal themselves onto the UI thread with Invoke or BeginInvoke. The handlers share
 * discoveredTSIEntries, undiscoveredTSIEntries, copyOfTSISystems, selectedTSIEntry and
 * hitTestNode. Every lookup of a root by index relies on ClearDiscoveredTSITree having built the
 * roots in that order.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	public partial class frmConfiguration : ShadedForm
	{
		#region Private Methods

        /// <summary>
        /// Fills each control from its Config value, rebuilds the TSI tree and clears the details
        /// panel. A NumericUpDown Value or ComboBox SelectedIndex outside the control's range
        /// throws ArgumentOutOfRangeException, so the stored Config values must fit the control
        /// limits set in the designer.
        /// </summary>
        private void frmConfiguration_Load(object sender, EventArgs e)
        {
            UpdateCopiedListOfTSISystems();

            // Read boolean config options and enable check boxes
            PrecheckTsiConnections_Checkbox.Checked = Config.PrecheckTsiConnections;
            zeroBasedGPI.Checked = Config.GPIInputBeginAtZero;
            // The check box shows the device, while the setting filters it out, so the stored flag
            // is inverted.
            showDADevice.Checked = !Config.FilterDADevice;
            createAllSourceOverride_Checkbox.Checked = Config.CreateAllSourceOverride;
            predefTallyTypePGM.Text = Config.DefinedTallyTypePGM;
            predefTallyTypePVW.Text = Config.DefinedTallyTypePST;
            defaultTallyAreaBox.Text = Config.DefaultTallyArea;
            useActiveTSIInterface.Checked = Config.UseActiveTSIForDAInterface;
            // Like every Value assignment below, this throws if the stored number lies outside the
            // control's Minimum to Maximum range.
            interfaceNumber.Value = Config.DAInterfaceNumber;
            incrementalTSIUpdate.Checked = Config.IncrementalTSIUpdate;

            // Read config options and configure controls
            definitionLocationBox.Text = Config.DefinitionsFolder;
            libraryLocationBox.Text = Config.LibraryFolder;
            wizardsLocationBox.Text = Config.WizardsFolder;
            RemoteSessionTempFolderBox.Text = Config.BaseLocalTempFolder;
            BackupFilesLocationBox.Text = Config.BackupFilesFolder;
            validateTables.Checked = Config.ValidateTables;
            showFullSessionPath.Checked = Config.ShowFullSessionPath;
            // A stored index must be -1 or less than the combo's item count, or the assignment
            // throws.
            styleADefaultCombo.SelectedIndex = Config.StyleADefaultIdx;
            styleBDefaultCombo.SelectedIndex = Config.StyleBDefaultIdx;
            RedisWebconsoleFirmwareSupport_comboBox.SelectedIndex = Config.RedisWebconsoleFirmwareSupport;
            Gpi3rdPartyFirmwareSupport_comboBox.SelectedIndex = Config.Gpi3rdPartyFirmwareSupport;
            GPIODeviceEnableFirmwareSupport_ComboBox.SelectedIndex = Config.GpioDeviceEnableFirmwareSupport;
            customInterfaceBox.Text = Config.CustomInterfaceFile;
            startupSessionBox.Text = Config.StartupSessionFile;
            addStatusDevicePrefix.Checked = Config.AddStatusDevicePrefix;
            selectDefaultOnDragDrop.Checked = Config.SelectDefaultStyleOnDragDrop;
            DAImportDeviceNameBox.Text = Config.DefaultDAImportName;
            layoutObjEditTypeBox.SelectedIndex = (int)Config.DisplayObjectOverrideMethod;
            addDefaultNameBox.Checked = Config.AddDefaultIONameWhenUsed;
            nameColumnReadOnlyBox.Checked = Config.NameColumnReadOnly;
            ignoreBuildDateBox.Checked = Config.IgnoreOlderSavedBuildDate;

            // Only one of the two radio buttons is set, chosen by the direct-mode flag.
            if (Config.TSIDirectCommunicationMode)
                radioCommDirect.Checked = true;
            else
                radioCommBroadcast.Checked = true;

            tallyTextSizeCombo.SelectedIndex = Config.DefaultTallyTextSize;
            discoveryDirectBroadcastBox.Checked = Config.DirectedNICBroadcastDiscovery;
            customFontSizeSelector.Value = Config.CustomTallyFontSize;
            autoCreateBusBox.Checked = Config.CreateSwitcherBus;
            autoConnectOnOpenBox.Checked = Config.AutoConnect;
            maxBackupSizeCheckBox.Checked = Config.UseMaxBackupSize;
            udpIntervalCheckBox.Checked = Config.UseUdpQueryIntval;
            minBackupSpaceCheckBox.Checked = Config.UseMinBackupFreeSpace;
            // The stored numbers are converted to decimal because NumericUpDown.Value is a
            // decimal.
            minBackupSpaceUpDown.Value = Convert.ToDecimal(Config.MinBackupFreeSpace);
            maxBackupSizeUpDown.Value = Convert.ToDecimal(Config.MaxBackupSize);
            UdpIntervalUpDown.Value =Convert.ToDecimal(Config.UdpQueryInterval);
            liveEditLogVerbosityUpDown.Value = Convert.ToDecimal(Config.LiveEditLogVerbosityBitMap64_1);
            liveEditLogCheckBox.Checked = Config.LiveEditLogEnable;
            EnableErrorLogMessageBoxCheckbox.Checked = Config.ErrorLogMessageBoxEnabled;
            ShowTempFolderCheckBox.Checked = Config.ShowTempFolder;
            NoTempFileDeleteOnExitCheckBox.Checked = Config.NoTempFileDeleteOnExit;
            tableSortBox.SelectedIndex = (int)Config.TableSortMethod;
            xmitReadOnlyBox.Checked = Config.TransmitReadOnlyEntries;
            vgpiOutPrefixBox.Text = Config.VGPIOutputDefaultPrefix;
            // The "no prompt" boxes are the inverse of the prompt settings. Each auto-action box
            // is enabled only while its prompt is suppressed.
            noPromptSaveCfgOnExitBox.Checked = !Config.ShowSaveConfigOnExitPrompt;
            noPromptSetDefaultCfgOnExitBox.Checked = !Config.ShowSetDefaultConfigOnExitPrompt;
            autoSaveCfgOnExitBox.Enabled = !Config.ShowSaveConfigOnExitPrompt;
            autoSetDefaultCfgOnExitBox.Enabled = !Config.ShowSetDefaultConfigOnExitPrompt;
            autoSaveCfgOnExitBox.Checked = Config.AutoSaveConfigOnExit;
            disableIOSelectionBox.Checked = Config.DisableIOSelection;
            TransmitShortLongNameBox.Checked = Config.SendOnlySrcWithShortLongName;
			SourceTreeShowNameOverrides_checkbox.Checked = Config.SourceTreeShowNameOverrides;
			// Emulator Upload TC2
			UploadOnConfigSend_CheckBox.Checked = Config.UploadTc2FileOnConfigSend;
            PublishLoadOnSaveOnConfigSend_Checkbox.Checked = Config.PublishLoadOnSaveOnConfigSend;
			LoadConfigurationDirectlyfromRedisServer_Checkbox.Checked = Config.LoadConfigurationDirectlyfromRedisServer;
            UploadOnFileSave_Checkbox.Checked = Config.UploadTc2FileOnFileSave;
			UploadOnExit_Checkbox.Checked = Config.UploadTc2FileOnExit;
			UploadOnlyOnChange_Checkbox.Checked = Config.UploadTc2FileOnlyOnChange;
			TSIRebootOnCurrentUpload_Checkbox.Checked = Config.TSIRebootOnCurrentUpload;
            RestartSystemOnStatusDeviceRename_Checkbox.Checked = Config.RestartSystemOnStatusDeviceRename;
            AllowRedisContinueCommand_Checkbox.Checked = Config.AllowRedisContinueCommand;
            NoRedisForUnknownTSIs_Checkbox.Checked = Config.NoRedisForUnknownTSIs;
			KeepDialogBoxesOnTop_Checkbox.Checked = Config.KeepDialogBoxesOnTop;
			DisablePacketStuffing_checkbox.Checked = Config.DisablePacketStuffing;
            PromptOnRunningConfigChange_CheckBox.Checked = Config.PromptOnRunningConfigChange;
            PromptOnTsiReboot_CheckBox.Checked = Config.PromptOnTsiReboot;
            CopyTemplateFilesToTSI4000_Checkbox.Checked = Config.CopyTemplateFilesToTSI4000;
            ExtractUsedTemplates_CheckBox.Checked = Config.ExtractUsedTemplates;
            ReadTsiListFromTc2File.Checked = Config.ReadTsiListFromTc2File;
            TsiOnlineByDefault_Checkbox.Checked = Config.TsiOnlineByDefault;
            TsiOnlineIfPingable_Checkbox.Checked = Config.TsiOnlineIfPingable;
            EnableTxiTcp_Checkbox.Checked = Config.EnableTxiTcpFlag;
            legacySdMsgFormat_Checkbox.Checked = Config.legacySdMsgFormat;
            legacyGPIDTspecBox.Checked = Config.LegacyGPIDTSpec;
			EnableTsiControl_checkBox.Checked = Config.EnableTsiControl;
			LeanEditing_checkBox.Checked = Config.LeanEditing;
			LeanEditingSave_checkBox.Checked = Config.LeanEditingSave;
            configOpenCloseMsgsBox.Checked = Config.ConfigOpenCloseMsgs;
			// These two boxes disable features, so they show the inverse of the enable flags.
			DisableColumnSortsBox.Checked = !Config.EnableColumnSorts;
			DisableNullProcessDetectBox.Checked = !Config.EnableNullProcessDetect;
            PrecheckTimeout_NumericUpDown.Value = Convert.ToDecimal(Config.PrecheckTimeout);
            DefaultControlTypeIsBcs_CheckBox.Checked = Config.DefaultControlTypeIsBcs;
            UseDefaultCredentialsBox.Checked = Config.UseDefaultCredentials;
            defaultCredentialsUsageCode_NumericUpDown.Value = Convert.ToDecimal(Config.defaultCredentialsUsageCode);
            SendCFGToRedisCheckBox.Checked = Config._SendCFGToRedis;

            UploadDelay_numericUpDown.Value = Convert.ToDecimal(Config.SchedulerDelay);
            UploadBurst_numericUpDown.Value = Convert.ToDecimal(Config.SchedulerBurst);

            autoSetDefaultCfgOnExitBox.Checked = Config.AutoSetDefaultConfigOnExit;
            uploadDestDefCheckBox.Checked = Config.uploadDestinationDef;
            uploadInputNamesCheckBox.Checked = Config.uploadInputNames;
            uploadOutpuNamesCheckBox.Checked = Config.uploadOutputNames;
            // Normalises the backup query mode and writes the result back into Config. Auto stays
            // on if it was on, and is also switched on when TCP and UDP are both set; once auto is
            // on, both single flags are cleared. Example: auto false, TCP true, UDP true gives
            // auto true, TCP false, UDP false. TCP true alone is left unchanged.
            Config.autoBackupQuery = Config.autoBackupQuery || (Config.TCPBackupQuery && Config.UDPBackupQuery);
            if (Config.autoBackupQuery)
            {
                Config.TCPBackupQuery = false;
                Config.UDPBackupQuery = false;
            }
            radioBtnAutoBackupQuery.Checked = Config.autoBackupQuery;
            radioBtnUDPBackupQuery.Checked = Config.UDPBackupQuery;
            radioBtnTCPBackupQuery.Checked = Config.TCPBackupQuery;
            radioBtnMergeBkup.Checked = Config.MergeBkup;
            radioBtnNormalBkup.Checked = Config.NormalBkup;

            // Load the last saved data from the config.xml file
            Config.LoadConfigurationXML();

            // A fresh load starts with no pending network edits and no right-clicked node.
            networkTableIsDirty = false;
            hitTestNode = null;

            // Rebuilds the three root branches, then passes null to empty the details panel
            // because nothing is selected yet.
            ClearDiscoveredTSITree();
            ShowDiscoveredTSISystemInfo(null);

            // Reinitialize the UDP instances to retrigger push notifications
            tsiDiscovery.InitializeUDP();
        }

        /// <summary>
        /// Cancelling the dialog leaves the box unchanged. A chosen path always gets a trailing
        /// backslash: "C:\Defs" becomes "C:\Defs\", while a drive root such as "C:\" already ends
        /// with one.
        /// </summary>
        private void definitionFolderSelect_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                definitionLocationBox.Text = folderBrowserDialog.SelectedPath;

                if (definitionLocationBox.Text.EndsWith("\\") == false)
                    definitionLocationBox.Text += "\\";
            }
        }

        /// <summary>
        /// Each assignment to the box fires libraryLocationBox_TextChanged. Picking "D:\Libs"
        /// therefore rescans the folder twice: once for the raw path and again after the backslash
        /// is appended.
        /// </summary>
        private void libraryFolderSelect_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                libraryLocationBox.Text = folderBrowserDialog.SelectedPath;

                if (libraryLocationBox.Text.EndsWith("\\") == false)
                    libraryLocationBox.Text += "\\";
            }
        }

        /// <summary>
        /// Uses the same trailing-backslash rule as the other folder pickers.
        /// </summary>
        private void wizardFolderSelect_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                wizardsLocationBox.Text = folderBrowserDialog.SelectedPath;

                if (wizardsLocationBox.Text.EndsWith("\\") == false)
                    wizardsLocationBox.Text += "\\";
            }
        }

        /// <summary>
        /// CheckFileExists and CheckPathExists make the dialog accept only an existing file.
        /// Cancelling leaves the box as it was.
        /// </summary>
        private void interfaceFileSelect_Click(object sender, EventArgs e)
        {
            OpenFileDialog o = new OpenFileDialog();
            o.AutoUpgradeEnabled = true;
            o.AddExtension = true;
            o.CheckFileExists = true;
            o.CheckPathExists = true;
            o.DefaultExt = "ini";
            o.Filter = "Customized Interface Files (*.ini)|*.ini|All files (*.*)|*.*";

            if (o.ShowDialog() == DialogResult.OK)
            {
                customInterfaceBox.Text = o.FileName;
            }
        }

        /// <summary>
        /// Accepts only an existing file; tc2 is the extension added by default.
        /// </summary>
        private void sessionFileSelect_Click(object sender, EventArgs e)
        {
            OpenFileDialog o = new OpenFileDialog();
            o.AutoUpgradeEnabled = true;
            o.AddExtension = true;
            o.CheckFileExists = true;
            o.CheckPathExists = true;
            o.DefaultExt = "tc2";
            o.Filter = "Tally Console 3.8 Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";

            if (o.ShowDialog() == DialogResult.OK)
            {
                startupSessionBox.Text = o.FileName;
            }
        }

        /// <summary>
        /// Tab index 2 is treated as the library tab. The list is rebuilt on every visit so folder
        /// changes show up. Active flags are then reapplied because the rebuilt entries have them
        /// set only by SetActiveLibraryStates.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {   
            // Library tab
            if(RemoteSessionTab.SelectedIndex == 2) 
            {
                PopulateLibraryGridView();
                SetActiveLibraryStates();
            }
        }

        /// <summary>
        /// The list is cleared first, so an empty box or a missing folder leaves it empty. If an
        /// exception is thrown, it is traced and the entries added before the failure stay in the
        /// list.
        /// </summary>
        private void PopulateLibraryGridView()
        {
            //Populate the list with lib file names present in the folder
            libraryList.Clear();
            if (!string.IsNullOrEmpty(libraryLocationBox.Text))
            {
                try
                {
                    DirectoryInfo d = new DirectoryInfo(libraryLocationBox.Text);
                    if (d.Exists)
                    {
                        // Search all .lib files in the folder
                        foreach (FileInfo file in d.GetFiles("*.lib"))
                        {
                            if (file.Extension.ToLower() == ".lib")
                            {
                                // Validate the lib files by opening the lib file stream and peeking meta data
                                SessionProperties metaData = new SessionProperties();
                                // Files whose metadata cannot be peeked are skipped without a
                                // message, so only readable libraries appear in the grid.
                                if (Session.PeekSessionMetadata(file.FullName, ref metaData))
                                {
                                    // Valid lib file Add properties into libraryList
                                    LibraryEntry librarEntry = new LibraryEntry();

                                    // Only the bare file name is stored. SetActiveLibraryStates
                                    // matches against it.
                                    librarEntry.Filename = file.Name;
                                    librarEntry.Name = metaData.name;
                                    librarEntry.Description = metaData.description;
                                    librarEntry.Version = metaData.version;
                                    librarEntry.Notes = metaData.notes;

                                    libraryList.Add(librarEntry);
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
        /// Marks each listed library whose file name appears in the active list from Config. The
        /// comparison is exact and case-sensitive, and only the first match is used. Active names
        /// with no listed file are ignored. Flags are only ever set here, never cleared.
        /// </summary>
        private void SetActiveLibraryStates()
        {
            string[] activeLibsList = Config.GetActiveLibraries();
            foreach (string activeLibFilename in activeLibsList)
            {
                for (int i = 0; i < libraryList.Count; i++)
                {
                    if (libraryList[i].Filename == activeLibFilename)
                    {
                        libraryList[i].Active = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only edits in the first column mark the library table as changed.
        /// </summary>
        private void libraryGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if(e.ColumnIndex == 0)
                libraryTableIsDirty = true;
        }
        
        /// <summary>
        /// A current row whose index falls outside libraryList empties the notes box instead of
        /// indexing past the list.
        /// </summary>
        private void libraryGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (libraryGridView.CurrentRow != null)
            {
                if(libraryGridView.CurrentRow.Index >= 0 && libraryGridView.CurrentRow.Index < libraryList.Count)
                    libraryNotesBox.Text = libraryList[libraryGridView.CurrentRow.Index].Notes;
                else
                    libraryNotesBox.Text = "";
            }
        }

        /// <summary>
        /// Every change to the text, including each keystroke, rescans the folder and marks the
        /// table as changed, even when the result is the same.
        /// </summary>
        private void libraryLocationBox_TextChanged(object sender, EventArgs e)
        {
            PopulateLibraryGridView();
            libraryTableIsDirty = true;
        }

        /// <summary>
        /// Creates or updates the discovered entry for one TSI reply and returns it. When called
        /// off the UI thread, Invoke blocks the caller until the UI thread has run the same method,
        /// so the caller still gets the entry back.
        /// </summary>
        private TSIConfigureEntry AddDiscoveredTSIEntry(string name, string idHex, string ip, string subnet, string gateway, string mac, List<NetInfoType> networkInfoList)
        {
            if (!InvokeRequired)
            {
                TSIConfigureEntry tsiEntry = null;
                // The unit ID arrives as hex and is stored as a decimal string: "1A" becomes "26",
                // and "FFFFFFFF" becomes "-1". Text that is empty, not hex, or longer than eight
                // hex digits makes int.Parse throw.
                string id = int.Parse(idHex, System.Globalization.NumberStyles.HexNumber).ToString();

                // Search for existing entry
                foreach (TSIConfigureEntry entry in discoveredTSIEntries)
                {
                    // Discovered entries are keyed by MAC address. A match is updated in place, so
                    // a reference already held in selectedTSIEntry sees the new values.
                    if (entry.MACAddress == mac)
                    {
                        tsiEntry = entry;
                        tsiEntry.Alive = true;
                        break;
                    }
                }

                // Add new entry if not already found in list
                if (tsiEntry == null)
                {
                    discoveredTSIEntries.Add(new TSIConfigureEntry());
                    tsiEntry = discoveredTSIEntries[discoveredTSIEntries.Count - 1];
                }

                tsiEntry.Name = name;
                tsiEntry.InterfaceNumber = id;
                tsiEntry.IPAddress = ip;
                tsiEntry.SubnetMask = subnet;
                tsiEntry.Gateway = gateway;
                tsiEntry.MACAddress = mac;
                tsiEntry.Alive = true;

                // The networked list is rebuilt on each reply. Every copy is marked LOCAL whatever
                // type the reply carried.
                tsiEntry.NetworkedTSIs.Clear();
				// Network settings for local tsi
				if (networkInfoList != null)
		        foreach (NetInfoType netInfo in networkInfoList)
                    tsiEntry.NetworkedTSIs.Add(new NetInfoType() { FieldInstance = netInfo.FieldInstance, NetType = NetType.LOCAL, TSIInterfaceID = netInfo.TSIInterfaceID, TSIIPAddress = netInfo.TSIIPAddress });

                return tsiEntry;
            }
            else
            {
                // The recursive call runs on the UI thread and takes the first branch.
                return (TSIConfigureEntry)Invoke(new AddDiscoveredTSIEntryDelegate(AddDiscoveredTSIEntry), new object[] { name, idHex, ip, subnet, gateway, mac, networkInfoList });
            }
        }

        /// <summary>
        /// Undiscovered entries are keyed by the pair of interface ID and IP address, unlike
        /// discovered entries, which are keyed by MAC. A match is reused and refreshed, and its
        /// Name is left untouched.
        /// </summary>
        private TSIConfigureEntry AddUnknownTSIEntry(string unknownTSIID, string unknownTSIIPAddress)
        {
            if (!InvokeRequired)
            {
                TSIConfigureEntry tsiEntry = null;
                string id = unknownTSIID;

                // Search for existing entry
                foreach (TSIConfigureEntry entry in undiscoveredTSIEntries)
                {
                    if (entry.InterfaceNumber == unknownTSIID && entry.IPAddress == unknownTSIIPAddress)
                    {
                        tsiEntry = entry;
                        break;
                    }
                }

                // Add new entry if not already found in list
                if (tsiEntry == null)
                {
                    // Add new entry
                    undiscoveredTSIEntries.Add(new TSIConfigureEntry());
                    tsiEntry = undiscoveredTSIEntries[undiscoveredTSIEntries.Count - 1];
                }

                tsiEntry.InterfaceNumber = id;
                tsiEntry.IPAddress = unknownTSIIPAddress;
                tsiEntry.Alive = true;

                return tsiEntry;
            }
            else
            {
                // Invoke waits for the UI thread so the found or created entry can be returned.
                return (TSIConfigureEntry)Invoke(new Func<string, string, TSIConfigureEntry>(AddUnknownTSIEntry), new object[] { unknownTSIID, unknownTSIIPAddress });
            }
        }

        /// <summary>
        /// Adds the entry to the session's TSI table unless a system with the same interface number
        /// and IP address already exists; in that case it returns silently. Off the UI thread,
        /// BeginInvoke queues the call and returns at once, so the caller does not wait for the
        /// add.
        /// </summary>
        private void AddConfiguredTSIEntry(TSIConfigureEntry entry)
        {
            if (!InvokeRequired)
            {
                // search for duplicate
                foreach (TSISystem tsiSys in TSISystemList.tsiSystemList)
                {
                    if (tsiSys.InterfaceNumber == entry.InterfaceNumber && tsiSys.IPAddress == entry.IPAddress)
                        return;
                }

                // If we get here, it's not a duplicate, so add the TSI
                frmTallySystem.GetGridView(GridType.TSI_SYSTEMS).CurrentCell = null;

                TSISystem tsiSystem = new TSISystem();
                tsiSystem.Name = entry.Name;
                tsiSystem.InterfaceNumber = entry.InterfaceNumber;
                tsiSystem.IPAddress = entry.IPAddress;

                // The new system carries only the name, interface number and IP address. Adding it
                // flags the session as modified.
                Tables.Add(TSISystemList.tsiSystemList, tsiSystem);
                frmTallySystem.SetModifiedSession(true);
            }
            else
            {
                BeginInvoke(new AddConfiguredTSIEntryDelegate(AddConfiguredTSIEntry), new object[] { entry });
            }
        }

        

        /// <summary>
        /// If discovery is running it is stopped without waiting. The shutdown task is handed to
        /// the main form so the UDP shutdown can finish after this form has closed.
        /// </summary>
        private void frmConfiguration_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (tsiDiscovery.IsRunning())
            {
                Task udpShutdownTask = tsiDiscovery.Stop();
                frmTallySystem.mainFormControl.SetCfgFormUDPShutdownTask(udpShutdownTask);
            }
        }

        /// <summary>
        /// Initialize the discovered TSIs tree with the Discovered and Undiscovered groupings
        /// Also add all undiscovered TSIs from TSIConfigureEntry Undiscovered list
        ///  Populates the "Current Session TSIs" branch
        /// </summary>
        private void ClearDiscoveredTSITree()
        {
            // The three roots are added in a fixed order. Index 0 is discovered, 1 is undiscovered
            // and 2 is the current session, and every other method finds them by these indexes.
            tsiTreeView.Nodes.Clear();
            tsiTreeView.Nodes.Add("Discovered TSIs");
            tsiTreeView.Nodes.Add("Undiscovered TSIs");
            tsiTreeView.Nodes.Add("Current Session TSIs");

            tsiTreeView.Nodes[0].NodeFont = new System.Drawing.Font("Arial", 9, System.Drawing.FontStyle.Bold);
            tsiTreeView.Nodes[1].NodeFont = new System.Drawing.Font("Arial", 9, System.Drawing.FontStyle.Bold);
            tsiTreeView.Nodes[2].NodeFont = new System.Drawing.Font("Arial", 9, System.Drawing.FontStyle.Bold);
            tsiTreeView.Nodes[0].Expand();
            tsiTreeView.Nodes[1].Expand();
            tsiTreeView.Nodes[2].Expand();

            // Add all undiscovered entries from TSIConicureEntry Undiscovered list
            AddCurrentUndiscoveredTSIsToTree();

            // Add all TSIs from the current session
            AddCurrentSessionTSIsToTree();
        }

        /// <summary>
        /// Add discovered TSI to tree
        /// </summary>
        /// <param name="entry"></param>
        public void AddDiscoveredTSIsToTree(TSIConfigureEntry entry, TSIStatus tsiStatus)
        {
            if (!InvokeRequired)
            {
                if(entry != null)
                {
                    // Find the IP address node
                    TreeNode[] treeNodes = tsiTreeView.Nodes[0].Nodes.Find(entry.IPAddress, false);
                    if(treeNodes.Length == 0)
                    {
                        // Add the entry
                        TreeNode newTreeNode = tsiTreeView.Nodes[0].Nodes.Add(entry.IPAddress, string.Format("{0:d2}: {1}", Convert.ToInt32(entry.InterfaceNumber), entry.IPAddress));
                        TSIStatus status = tsiStatus;
                        newTreeNode.ImageIndex = newTreeNode.SelectedImageIndex = (int)status;
                    }
                    else
                    {
                        TreeNode olderTreeNode = treeNodes[0];
                        TSIStatus status = tsiStatus;
                        treeNodes[0].ImageIndex = treeNodes[0].SelectedImageIndex = (int)status;
                    }

                    tsiTreeView.Nodes[0].Expand();
                }
            }
            else
            {
                // Queued to the UI thread without waiting for it to run.
                BeginInvoke(new Action<TSIConfigureEntry,TSIStatus>(AddDiscoveredTSIsToTree), new object[] { entry, tsiStatus});
            }
        }

        /// <summary>
        /// Add undiscovered TSI to tree
        /// </summary>
        /// <param name="entry"></param>
        private void AddUndiscoveredTSIsToTree(TSIConfigureEntry entry)
        {
            // Works like AddDiscoveredTSIsToTree but on root 1, with the fixed icon 3 instead of a
            // status icon.
            if (!InvokeRequired)
            {
                if (entry != null)
                {
                    // Find the IP address node
                    TreeNode[] treeNodes = tsiTreeView.Nodes[1].Nodes.Find(entry.IPAddress, false);
                    if (treeNodes.Length == 0)
                    {
                        // Add the entry
                        TreeNode newTreeNode = tsiTreeView.Nodes[1].Nodes.Add(entry.IPAddress, string.Format("{0:d2}: {1}", Convert.ToInt32(entry.InterfaceNumber), entry.IPAddress));
                        newTreeNode.SelectedImageIndex = newTreeNode.ImageIndex = 3;    
                    }
                    else
                    {
                        treeNodes[0].SelectedImageIndex = treeNodes[0].ImageIndex = 3; 
                    }

                    tsiTreeView.Nodes[1].Expand();
                }
            }
            else
            {
                BeginInvoke(new Action<TSIConfigureEntry>(AddUndiscoveredTSIsToTree), new object[] { entry });
            }
        }

        /// <summary>
        /// Add all undiscovered TSIs to tree
        /// </summary>
        private void AddCurrentUndiscoveredTSIsToTree()
        {
            // Adds nodes without checking for duplicates, so it relies on root 1 having just been
            // cleared. Only ImageIndex is set; tsiTreeView_AfterSelect copies it into
            // SelectedImageIndex on selection.
            foreach (TSIConfigureEntry tsiEntry in undiscoveredTSIEntries)
            {
                TreeNode newTreeNode = tsiTreeView.Nodes[1].Nodes.Add(tsiEntry.IPAddress, string.Format("{0:d2}: {1}", Convert.ToInt32(tsiEntry.InterfaceNumber), tsiEntry.IPAddress));
                newTreeNode.ImageIndex = 3;
            }

            tsiTreeView.Nodes[1].Expand();
        }

        private void AddCurrentSessionTSIsToTree()
        {
            foreach (TSISystem tsiSystem in copyOfTSISystems)
            {
                TreeNode newTreeNode = tsiTreeView.Nodes[2].Nodes.Add(tsiSystem.IPAddress, string.Format("{0:d2}: {1} ({2})", Convert.ToInt32(tsiSystem.InterfaceNumber), tsiSystem.IPAddress,tsiSystem.Name));
                newTreeNode.ImageIndex = 3;
            }

            tsiTreeView.Nodes[2].Expand();
        }

        /// <summary>
        /// Rebuilds the tree and forgets earlier discoveries, but undiscoveredTSIEntries is kept
        /// and reappears under root 1. Each handler is removed before being added again, so
        /// repeated clicks leave one subscription each; removing a handler that is not attached
        /// does nothing.
        /// </summary>
        private void discoverTSIsButton_Click(object sender, EventArgs e)
        {
            ClearDiscoveredTSITree();

            discoveredTSIEntries.Clear();

            tsiDiscovery.ElapsedTimer -= new ElapsedTimerHandler(tsiDiscovery_ElapsedTimer);
            tsiDiscovery.DiscoveredTSI -= new DiscoveredTSIHandler(tsiDiscovery_DiscoveredTSI);

            tsiDiscovery.ElapsedTimer += new ElapsedTimerHandler(tsiDiscovery_ElapsedTimer);
            tsiDiscovery.DiscoveredTSI += new DiscoveredTSIHandler(tsiDiscovery_DiscoveredTSI);
            tsiDiscovery.StartBroadcastQuery();
        }

        private void tsiDiscovery_DiscoveredTSI(object sender, DiscoveredTSIEventArgs e)
        {
            // Events without discovery info are ignored.
            if (e == null)
                return;

            if (e.TSIDiscoveryInfo == null)
                return;

            string tsiName = "TSI-" + e.TSIDiscoveryInfo.UnitID + "-" + e.TSIDiscoveryInfo.IPAddress;
            TSIConfigureEntry tsiEntry = AddDiscoveredTSIEntry(tsiName, e.TSIDiscoveryInfo.UnitID, e.TSIDiscoveryInfo.IPAddress, e.TSIDiscoveryInfo.SubnetMask, e.TSIDiscoveryInfo.Gateway, e.TSIDiscoveryInfo.MACAddress, e.TSIDiscoveryInfo.NetInfoList);
            AddDiscoveredTSIsToTree(tsiEntry, TSIStatus.ONLINE);

            // The selected entry may be the one just updated, so its details are redrawn.
            if (selectedTSIEntry != null)
                ShowDiscoveredTSISystemInfo(selectedTSIEntry);
        }

        /// <summary>
        /// Ages entries over two ticks. A reply sets Alive to true, and the next tick clears it. If
        /// no reply arrives before the following tick, the entry is drawn OFFLINE, and it is
        /// redrawn OFFLINE on every later tick until a reply sets Alive again. Entries are never
        /// removed here.
        /// </summary>
        void tsiDiscovery_ElapsedTimer(object sender, ElapsedTimerEventArgs e)
        {
            // Check if any TSIs were not discovered
            for (int i = 0; i < discoveredTSIEntries.Count; i++)
            {
                if (discoveredTSIEntries[i].Alive)
                    discoveredTSIEntries[i].Alive = false;
                else
                    AddDiscoveredTSIsToTree(discoveredTSIEntries[i], TSIStatus.OFFLINE);
            }
        }

        private void tsiTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Keeps the node's status icon when it is selected instead of switching to the tree's
            // selected-image default.
            e.Node.SelectedImageIndex = e.Node.ImageIndex;
            selectedTSIEntry = null;

            // Which branch a node is in is decided by its parent root. A root itself has no
            // parent, so selecting one matches no branch and leaves the selection null.
            if (e.Node.Parent == tsiTreeView.Nodes[0])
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
            else if (e.Node.Parent == tsiTreeView.Nodes[1])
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
            else if(e.Node.Parent == tsiTreeView.Nodes[2]) // assume this is in "Current Session TSIs" tree
            {
                // Find substring between last instance of '(' and empty space at end of selected node text
                int j = e.Node.Text.LastIndexOf('(');
                if (j > 0)
                {
                    TSISystem selectedTSISystem = TSISystemList.GetTSISystem(e.Node.Text.Substring(j+1, e.Node.Text.Length - j - 2));
                    if (selectedTSISystem != null)
                    {
                        // check if we already have this one in the discovery or undiscovered list - if so, work from that instead of making a copy
                        foreach(TSIConfigureEntry entry in discoveredTSIEntries)
                        {
                            // Only discoveredTSIEntries is searched, matching on interface number
                            // and IP address.
                            if(entry.InterfaceNumber == selectedTSISystem.InterfaceNumber && entry.IPAddress == selectedTSISystem.IPAddress)
                            {
                                selectedTSIEntry = entry;
                                ShowDiscoveredTSISystemInfo(selectedTSIEntry);
                                break;
                            }
                        }

                        // otherwise, make a copy
                        if(selectedTSIEntry == null)
                        {
                            // A session system that has not been discovered is shown from a
                            // temporary copy. Its modify buttons are disabled, and the early
                            // return skips the panel and refresh lines at the end.
                            TSIConfigureEntry entry = new TSIConfigureEntry();
                            entry.InterfaceNumber = selectedTSISystem.InterfaceNumber;
                            entry.IPAddress = selectedTSISystem.IPAddress;
                            entry.Name = selectedTSISystem.Name;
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

            // Shared exit for the discovered and undiscovered branches, and for session nodes that
            // matched a discovered entry. The panel is enabled only when an entry was found.
            systemInfoPanel.Enabled = (selectedTSIEntry != null);
            ShowDiscoveredTSISystemInfo(selectedTSIEntry);
        }

        /// <summary>
        /// The context menu appears only for a right-click on the label of a node under root 1. The
        /// node is saved in hitTestNode for RemoveUndiscoveredNode and is also selected.
        /// </summary>
        private void tsiTreeView_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeViewHitTestInfo info = tsiTreeView.HitTest(e.X, e.Y);
                if (info.Location == TreeViewHitTestLocations.Label && info.Node != null)
                {
                    // Allow right-click removal only if it's under undiscovered TSI tree branch
                    if (info.Node.Parent != null && info.Node.Parent == tsiTreeView.Nodes[1])
                    {
                        hitTestNode = info.Node;
                        tsiTreeView.SelectedNode = hitTestNode;

                        MenuItem[] menuItems = new MenuItem[] { new MenuItem("&Remove", new EventHandler(RemoveUndiscoveredNode)) };
                        ContextMenu menu = new ContextMenu();
                        menu.MenuItems.AddRange(menuItems);
                        menu.Show(tsiTreeView, e.Location);
                    }
                }
            }
        }

        /// <summary>
        /// Only the tree node is removed. Its entry stays in undiscoveredTSIEntries, so
        /// AddCurrentUndiscoveredTSIsToTree adds it back on the next rebuild.
        /// </summary>
        private void RemoveUndiscoveredNode(object sender, EventArgs e)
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
        /// Turns off all six editing controls together.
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

        /// <summary>
        /// Turns the same six controls back on.
        /// </summary>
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
        /// Brings the list view into line with the entry's NetworkedTSIs, matching on interface ID
        /// and IP address. A first pass removes items the entry no longer has, and a second pass
        /// adds the missing ones; items already present stay put. A null entry leaves the list
        /// unchanged.
        /// </summary>
        private void UpdateNetworkedTSIListView(TSIConfigureEntry entry)
        {
			// Network Settings for local tsi
			if(entry != null)
			{
				// Update existing entries
				for (int i = 0; i < networkedTSIListView.Items.Count; i++)
				{
					NetInfoType listViewEntry = (NetInfoType)networkedTSIListView.Items[i];
					bool remove = true;

					foreach (NetInfoType netInfo in entry.NetworkedTSIs)
					{
						if (netInfo.TSIInterfaceID == listViewEntry.TSIInterfaceID && netInfo.TSIIPAddress == listViewEntry.TSIIPAddress)
						{
							remove = false;
							break;
						}
					}
					if (remove)
					{
						networkedTSIListView.Items.Remove(listViewEntry);
						// Removing an item shifts the later items down one index, so i is stepped
						// back to examine the item that moved into this slot.
						i--;
					}
				}

				// Add new entries
				foreach(NetInfoType netInfo in entry.NetworkedTSIs)
				{
					bool add = true;
					for(int i=0;i<networkedTSIListView.Items.Count;i++)
					{
						NetInfoType listViewEntry = (NetInfoType)networkedTSIListView.Items[i];
						if(netInfo.TSIInterfaceID == listViewEntry.TSIInterfaceID && netInfo.TSIIPAddress == listViewEntry.TSIIPAddress)
						{
							add = false;
							break;
						}
					}
					// Items are added as the entry's own NetInfoType objects, which the casts
					// above rely on.
					if(add)
						networkedTSIListView.Items.Add(netInfo);
				}
			}            
        }

		#endregion
	}
}

/*
 * Event handlers for the configuration form's TSI panel and its option tabs. The TSI handlers work
 * on the shared form state: selectedTSIEntry, the discovered and undiscovered entry lists,
 * copyOfTSISystems and lastTSIID. Session membership lives in TSISystemList.tsiSystemList and is
 * mirrored as child nodes under the third top-level node of tsiTreeView, keyed by IP address.
 * Changes to a TSI's networked list, ID, IP, mask or gateway are passed to tsiDiscovery only while
 * it reports IsRunning, so they are dropped without notice when discovery is stopped. The option
 * handlers either enable a dependent control from a checkbox or write the checkbox state straight
 * into Config.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmConfiguration : ShadedForm
    {
        #region Private methods

        /// <summary>
        /// Shows the given entry's network settings and sets the session add/remove buttons to
        /// match its membership. When called off the UI thread it re-posts itself with BeginInvoke
        /// and returns at once, so the update happens later on the UI thread. A null entry clears
        /// the labels and the networked list but leaves both session buttons as they were.
        /// </summary>
        void ShowDiscoveredTSISystemInfo(TSIConfigureEntry entry)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ShowTSISystemInfoDelegate(ShowDiscoveredTSISystemInfo), entry);
            }
            else
            {
                if (entry != null)
                {
                    ipLabel.Text = entry.IPAddress;
                    idLabel.Text = entry.InterfaceNumber;
                    subnetLabel.Text = entry.SubnetMask;
                    gatewayLabel.Text = entry.Gateway;
                    UpdateNetworkedTSIListView(entry);

                    bool isSessionMember = false;

                    // Membership needs both IP address and interface number to match, so the same
                    // IP with another interface number counts as a different system; exactly one
                    // of the two buttons ends up enabled.
                    for (int n = 0; n < TSISystemList.tsiSystemList.Count; n++)
                    {
                        TSISystem system = TSISystemList.tsiSystemList[n];

                        if (system.IPAddress == entry.IPAddress && system.InterfaceNumber == entry.InterfaceNumber)
                        {
                            addTSItoSessionButton.Enabled = false;
                            removeTSIFromSessionButton.Enabled = true;
                            isSessionMember = true;
                            break;
                        }
                    }

                    if (!isSessionMember)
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

        }

        /// <summary>
        /// Nothing happens unless a TSI entry is selected and a row is selected in the networked
        /// list. The row whose IP equals the selected TSI's own IP is refused with a message.
        /// </summary>
        private void removeNetworkedTSI_Click(object sender, EventArgs e)
        {
            if (selectedTSIEntry != null && networkedTSIListView.SelectedIndex >= 0)
            {
                // You cannot remove the local IP address from the networked list
                if (((NetInfoType)networkedTSIListView.SelectedItem).TSIIPAddress == selectedTSIEntry.IPAddress)
                {
                    MessageBox.Show("The local IP address cannot be removed from the list of networked TSIs", "Remove Networked TSI", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            else
            {
                return;
            }

            NetInfoType networkedTSI = (NetInfoType)networkedTSIListView.SelectedItem;

            // The removal is requested only while discovery runs; otherwise the click has no
            // effect and shows no message.
            if(tsiDiscovery.IsRunning())
                tsiDiscovery.RemoveAttachedTSI(selectedTSIEntry, networkedTSI);

        }

        /// <summary>
        /// Builds the candidate list for the "Add Networked TSIs" picker from three sources in
        /// turn: discovered entries, undiscovered entries, then copyOfTSISystems. Entries from the
        /// first two are left out when their IP is already in selectedTSIEntry.NetworkedTSIs. Each
        /// TSI the user checks goes through AddNetworkedTSI, which assigns its field instance.
        /// </summary>
        private void addDiscoveredTSI_Click(object sender, EventArgs e)
        {
            bool networkTSIExists = false;
            List<TSISystem> systemList = new List<TSISystem>();

            foreach (TSIConfigureEntry tsiEntry in discoveredTSIEntries)
            {
                networkTSIExists = false;

                TSISystem system = new TSISystem();
                system.IPAddress = tsiEntry.IPAddress;
                system.InterfaceNumber =tsiEntry.InterfaceNumber;

               // Matching here is by IP only; the interface number is not compared.
               foreach (NetInfoType tsi in selectedTSIEntry.NetworkedTSIs)
               {
                   if (tsi.TSIIPAddress == tsiEntry.IPAddress)
                   {
                       networkTSIExists = true;
                       break;
                   }
               }

               if (!networkTSIExists)
                   systemList.Add(system);
            }

            foreach (TSIConfigureEntry tsiEntry in undiscoveredTSIEntries)
            {
                networkTSIExists = false;

                TSISystem system = new TSISystem();
                system.IPAddress = tsiEntry.IPAddress;
                system.InterfaceNumber = tsiEntry.InterfaceNumber;

                foreach (NetInfoType tsi in selectedTSIEntry.NetworkedTSIs)
                {
                    if (tsi.TSIIPAddress == tsiEntry.IPAddress)
                    {
                        networkTSIExists = true;
                        break;
                    }
                }

                if (!networkTSIExists)
                    systemList.Add(system);
            }

            // Systems from copyOfTSISystems are taken only if the interface number is non-empty
            // and numeric and the IP is non-empty and a valid octet address. They are checked for
            // duplicates against the candidates gathered so far, not against the networked list.
            foreach (TSISystem system in copyOfTSISystems)
            {             
                if (!String.IsNullOrEmpty(system.InterfaceNumber) &&
                    Utils.IsNumeric(system.InterfaceNumber) &&
                    !String.IsNullOrEmpty(system.IPAddress))
                {
                    IPAddress tsi_ip = new IPAddress(system.IPAddress);

                    if (tsi_ip.IsValidOctetAddress())
                    {
                        bool isSessionTSI = false;

                        // Determine if one of the TSIs is part of the current session tsis
                        for (int n = 0; n < systemList.Count; n++)
                        {                      
                            // Compares against the octet form of the IP, so a candidate already in
                            // the list under that form keeps the copy out.
                            if (systemList[n].IPAddress == tsi_ip.GetOctetAddress())
                            {
                                isSessionTSI = true;
                                break;
                            }
                        }
                        
                        if (!isSessionTSI)
                            systemList.Add(system);
                    }
                    
                }
            }

            // With no candidates the user sees a message and the picker is never created.
            if (systemList.Count == 0)
            {
                MessageBox.Show("No TSIs were found!", "Add TSIs", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }


            frmTSISelection picker = new frmTSISelection(systemList);
            picker.Text = "Add Networked TSIs";
            picker.Description = string.Concat("Select one or more TSIs that will be\n\rnetworked with " + selectedTSIEntry.IPAddress);
            picker.MultiCheck = true;

            // Only OK adds anything; the picker allows several checks because MultiCheck is set.
            if (picker.ShowDialog() == DialogResult.OK)
            {
                foreach (TSISystem system in picker.GetSelectedTSIList())
                {
                    AddNetworkedTSI(system.InterfaceNumber, system.IPAddress);
                }
                
            }

            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // explicitly.
            picker.Close();
            picker.Dispose();
            picker = null;
        }

        /// <summary>
        /// Adds one networked TSI typed in by hand. The dialog starts from lastTSIID and writes its
        /// value back on OK, so the next dialog opens with the last ID used.
        /// </summary>
        private void addNetworkedTSI_Click(object sender, EventArgs e)
        {
            string id = null;
            string ip = null;
            DialogResult result;

            if (selectedTSIEntry == null)
                return;

            frmNetworkNewToTSI frmNewTSI = new frmNetworkNewToTSI(lastTSIID);
            result = frmNewTSI.ShowDialog();

            if(result == DialogResult.OK)
            {
                id = frmNewTSI.id;
                ip = frmNewTSI.ip;
                lastTSIID = frmNewTSI.GetIDValue();
                
            }

            frmNewTSI.Close();
            frmNewTSI.Dispose();
            frmNewTSI = null;

            // Only Cancel returns here. Any other non-OK result continues with null id and ip,
            // which AddNetworkedTSI then ignores because it skips empty values.
            if (result == DialogResult.Cancel)
                return;

            // Check for duplicate entry in the list
            for (int n = 0; n < selectedTSIEntry.NetworkedTSIs.Count; n++)
            {
                // A duplicate IP ends the handler silently, with no message to the user.
                if (selectedTSIEntry.NetworkedTSIs[n].TSIIPAddress == ip)
                    return;
            }
            
            // Add fieldInstance
            AddNetworkedTSI(id, ip);
        }

        /// <summary>
        /// Gives the new networked TSI the lowest free field instance of 1 or more among the
        /// selected entry's networked TSIs and sends it to discovery as a LOCAL entry. Both
        /// arguments must be non-empty or nothing happens. Convert.ToInt32 throws a FormatException
        /// on a non-numeric ID, so callers pass validated IDs.
        /// </summary>
        private void AddNetworkedTSI(string attachedTSIID, string attachedTSIIPAddress)
        {
            if (!String.IsNullOrEmpty(attachedTSIID) && !String.IsNullOrEmpty(attachedTSIIPAddress))
            {
                int iid = Convert.ToInt32(attachedTSIID);
                int newFieldInstance = -1;
                int maxFieldInstance = -1;


                //We need to find what field instances are available to assign to
                //the new local TSI. So we need to find which interface field instances
                //are in use. So we first need to find the maximum field instance number in use
                for (int n = 0; n < selectedTSIEntry.NetworkedTSIs.Count; n++)
                {
                    if (selectedTSIEntry.NetworkedTSIs[n].FieldInstance > maxFieldInstance)
                        maxFieldInstance = selectedTSIEntry.NetworkedTSIs[n].FieldInstance;
                }

                // If M is the highest instance in use, the array built below has indexes 0 to M+1.
                // Index M+1 is never flagged, so the search below always finds a free slot. With
                // instances {1,2,4}: M=4, array length 6, index 3 is free and chosen. With
                // {1,2,3}: 4 is chosen. With an empty list: M=-1 becomes 0, the length is
                // Math.Max(0,1)+1=2, and 1 is chosen.
                maxFieldInstance++; //we declare an int array one size larger than the maximum field instance

                if (maxFieldInstance >= 0)
                {
                    // Declare an array to flag the elements at the field instance value
                    int[] fieldInstance = new int[Math.Max(maxFieldInstance, 1) + 1];

                    for (int n = 0; n < selectedTSIEntry.NetworkedTSIs.Count; n++)
                    {
                        // Each instance in use marks its own index. Values are used directly as
                        // array indexes.
                        fieldInstance[selectedTSIEntry.NetworkedTSIs[n].FieldInstance] = 1;
                    }

                    // Find the first array value that is unassigned
                    for (int n = 1; n < fieldInstance.Length; n++)
                    {
                        if (fieldInstance[n] != 1)
                        {
                            newFieldInstance = n;
                            break;
                        }
                    }
                }
                else
                {
                    //Otherwise, maxFieldInstance could not be determined, so assume it is a never before scanned TSI                

                    bool alreadyAdded = false;
                    foreach (TSIConfigureEntry e in undiscoveredTSIEntries)
                    {
                        if (e.IPAddress == selectedTSIEntry.IPAddress)
                        {
                            alreadyAdded = true;
                        }
                    }

                    if (!alreadyAdded)
                    {
                        MessageBox.Show("Unable to add TSI - Max field instance # could not be determined", "Add Networked TSI", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }

                // Add the local TSI to the networked list
                NetInfoType arn = new NetInfoType
                {
                    FieldInstance = newFieldInstance,
                    NetType = NetType.LOCAL,
                    TSIInterfaceID = attachedTSIID,
                    TSIIPAddress = attachedTSIIPAddress
                };

                // The new entry is recorded only through discovery. If it is not running, the TSI
                // is not added and no message is shown.
                if(tsiDiscovery.IsRunning())
                    tsiDiscovery.AddAttachedTSI(selectedTSIEntry, arn);
            }
        }

        /// <summary>
        /// Adds the selected TSI to the session unless a member with the same interface number and
        /// IP already exists. It then refreshes the main form's tree names, adds a tree node under
        /// the session node if none is keyed by this IP, and calls ShowDiscoveredTSISystemInfo so
        /// the add/remove buttons flip.
        /// </summary>
        private void addTSItoSessionButton_Click(object sender, EventArgs e)
        {
            if (selectedTSIEntry != null)
            {

                // Check if the user is trying to add an entry which is already a member of the session
                for (int n = 0; n < TSISystemList.tsiSystemList.Count; n++)
                {
                    TSISystem system = TSISystemList.tsiSystemList[n];

                    if (system.InterfaceNumber == selectedTSIEntry.InterfaceNumber && system.IPAddress == selectedTSIEntry.IPAddress)
                    {
                        return;
                    }
                }


                AddConfiguredTSIEntry(selectedTSIEntry);

                frmTallySystem.mainFormControl.UpdateTreeListTSINames();

                if (tsiTreeView.Nodes[2].Nodes.Find(selectedTSIEntry.IPAddress, false).Length == 0)
                {
                    // The node key is the IP and its text pads the interface number to two digits.
                    // For example, interface "7" gives "07: <ip> (<name>)". Convert.ToInt32 throws
                    // if the interface number is not numeric.
                    tsiTreeView.Nodes[2].Nodes.Add(selectedTSIEntry.IPAddress, 
                        String.Format("{0:d2}: {1} ({2})", Convert.ToInt32(selectedTSIEntry.InterfaceNumber), selectedTSIEntry.IPAddress, selectedTSIEntry.Name));

                    tsiTreeView.Nodes[2].LastNode.ImageIndex = 3;
                }

                tsiTreeView.Nodes[2].Expand();

                ShowDiscoveredTSISystemInfo(selectedTSIEntry);


                
            }

        }

        /// <summary>
        /// Removes the first session member whose interface number and IP match the selected entry.
        /// It removes every session-tree node keyed by that IP, marks the session modified, and
        /// then refreshes the button states.
        /// </summary>
        private void removeTSIFromSessionButton_Click(object sender, EventArgs e)
        {
            if (selectedTSIEntry != null)
            {
                for (int n = 0; n < TSISystemList.tsiSystemList.Count; n++)
                {
                    TSISystem system = TSISystemList.tsiSystemList[n];

                    if (system.InterfaceNumber == selectedTSIEntry.InterfaceNumber && system.IPAddress == selectedTSIEntry.IPAddress)
                    {
                        // Find with searchAllChildren false looks only at the direct children of
                        // the session node.
                        var node = tsiTreeView.Nodes[2].Nodes.Find(selectedTSIEntry.IPAddress, false);

                        foreach (TreeNode subnode in node)
                        {
                            tsiTreeView.Nodes[2].Nodes.Remove(subnode);
                        }

                        Tables.RemoveAt(TSISystemList.tsiSystemList, n);
                        n--;

                        frmTallySystem.SetModifiedSession(true, false);

                        break;
                    }
                }

                ShowDiscoveredTSISystemInfo(selectedTSIEntry);
            }
        }

        /// <summary>
        /// Asks for a new unit ID prefilled with the current one. Only numeric values from 1 to 55
        /// are accepted, so 0, 56 or text show the error box instead.
        /// </summary>
        private void modifyTSIIDButton_Click(object sender, EventArgs e)
        {

            if (selectedTSIEntry != null)
            {
                InputBox ib = new InputBox();
                string id = ib.Show("Modify TSI System",
                    "Specify new TSI Unit ID# (1-55):",
                    "Note: Clicking OK will update Tally System, possibly causing a reboot.",
                    selectedTSIEntry.InterfaceNumber);

                // Utils.IsNumeric runs first, so the Convert.ToInt32 calls are reached only for
                // numeric input.
                if (Utils.IsNumeric(id) &&
                    (Convert.ToInt32(id) >= 1 && Convert.ToInt32(id) <= 55))
                {
                    if(tsiDiscovery.IsRunning())
                        tsiDiscovery.ModifyTSIInterfaceID(selectedTSIEntry, id);
                    
                }
                else
                {
                    MessageBox.Show("TSI Unit ID value must be between 1 and 55", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// The typed IP must pass IsValidOctetAddress. Its octet form, not the raw text, is sent to
        /// discovery.
        /// </summary>
        private void modifyTSIIPButton_Click(object sender, EventArgs e)
        {

            if (selectedTSIEntry != null)
            {
                InputBox ib = new InputBox();
                IPAddress tsiIP = new IPAddress(ib.Show("Modify TSI System", "Specify new TSI IP address:", "Note: Clicking OK will update Tally System, possibly causing a reboot.", selectedTSIEntry.IPAddress));

                if (tsiIP.IsValidOctetAddress() == true)
                {
                    if (tsiDiscovery.IsRunning())
                        tsiDiscovery.ModifyTSIIPAddress(selectedTSIEntry, tsiIP.GetOctetAddress());
                }
                else
                {
                    MessageBox.Show("An invalid IP address was entered", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Same flow as the IP change: the mask must be a valid octet address and is sent in octet
        /// form.
        /// </summary>
        private void modifyTSINetmaskButton_Click(object sender, EventArgs e)
        {

            if (selectedTSIEntry != null)
            {
                InputBox ib = new InputBox();
                IPAddress tsiSubnetMask = new IPAddress(ib.Show("Modify TSI System", "Specify new TSI subnet mask:", "Note: Clicking OK will update Tally System, possibly causing a reboot.", selectedTSIEntry.SubnetMask));

                if (tsiSubnetMask.IsValidOctetAddress() == true)
                {
                    if(tsiDiscovery.IsRunning())
                        tsiDiscovery.ModifyTSISubnetMask(selectedTSIEntry, tsiSubnetMask.GetOctetAddress());
                }
                else
                {
                    MessageBox.Show("An invalid subnet mask IP address was entered", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        private void modifyTSIGatewayButton_Click(object sender, EventArgs e)
        {

            if (selectedTSIEntry != null)
            {
                InputBox ib = new InputBox();
                IPAddress tsiGatewayIP = new IPAddress(ib.Show("Modify TSI System", "Specify new TSI gateway address:", "Note: Clicking OK will update Tally System, possibly causing a reboot.", selectedTSIEntry.Gateway));

                // The gateway is checked with IsValidAddress rather than IsValidOctetAddress, but
                // is still sent in octet form.
                if (tsiGatewayIP.IsValidAddress() == true)
                {
                    if(tsiDiscovery.IsRunning())
                        tsiDiscovery.ModifyTSIGateway(selectedTSIEntry, tsiGatewayIP.GetOctetAddress());
                    
                }
                else
                {
                    MessageBox.Show("An invalid gateway IP address was entered", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Both radio handlers store radioCommDirect.Checked, so whichever of the pair raises the
        /// event, Config ends up matching the direct button.
        /// </summary>
        private void radioCommBroadcast_CheckedChanged(object sender, EventArgs e)
        {
            Config.TSIDirectCommunicationMode = radioCommDirect.Checked;
        }

        private void radioCommDirect_CheckedChanged(object sender, EventArgs e)
        {
            Config.TSIDirectCommunicationMode = radioCommDirect.Checked;
        }

        /// <summary>
        /// The spin box is usable only while its checkbox is ticked; the next handler does the same
        /// for the maximum size.
        /// </summary>
        private void minBackupSpaceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            minBackupSpaceUpDown.Enabled = minBackupSpaceCheckBox.Checked;
        }

        private void maxBackupSizeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            maxBackupSizeUpDown.Enabled = maxBackupSizeCheckBox.Checked;
        }

        /// <summary>
        /// Registers a TSI that discovery cannot find, from an ID and IP typed by the user. Unlike
        /// the networked add, it needs no selected entry. The entry returned by AddUnknownTSIEntry
        /// is then placed in the tree.
        /// </summary>
        private void addUnknownTSIsButton_Click(object sender, EventArgs e)
        {
            string id = null;
            string ip = null;
            DialogResult result;


            frmNetworkNewToTSI frmNewTSI = new frmNetworkNewToTSI(lastTSIID);
            frmNewTSI.Text = "Add Undiscovered TSI";
            frmNewTSI.SetDescription("Enter in the ID and IP address of the undiscoverable TSI:");

            result = frmNewTSI.ShowDialog();

            if (result == DialogResult.OK)
            {
                id = frmNewTSI.id;
                ip = frmNewTSI.ip;
                lastTSIID = frmNewTSI.GetIDValue();
               
            }

            frmNewTSI.Close();
            frmNewTSI.Dispose();
            frmNewTSI = null;

            // As in the networked add, only Cancel stops here, and lastTSIID is updated only on
            // OK.
            if (result == DialogResult.Cancel)
                return;

            TSIConfigureEntry entry = AddUnknownTSIEntry(id, ip);
            AddUndiscoveredTSIsToTree(entry);

        }

        /// <summary>
        /// Automatic save on exit can be set only when the save prompt is turned off; the next
        /// handler applies the same rule to the default configuration.
        /// </summary>
        private void noPromptSaveCfgOnExitBox_CheckedChanged(object sender, EventArgs e)
        {
            autoSaveCfgOnExitBox.Enabled = noPromptSaveCfgOnExitBox.Checked;
        }

        private void noPromptSetDefaultCfgOnExitBox_CheckedChanged(object sender, EventArgs e)
        {
            autoSetDefaultCfgOnExitBox.Enabled = noPromptSetDefaultCfgOnExitBox.Checked;
        }

        /// <summary>
        /// Opens TCR setup for the selected TSI. It uses the live connection with the same IP and
        /// interface number if there is one; otherwise it builds a new TSISystem from the entry's
        /// IP, name and interface number. SingleOrDefault throws an InvalidOperationException if
        /// more than one live connection matches.
        /// </summary>
        private void setTCRButton_Click(object sender, EventArgs e)
        {
            TSISystem tSISystem = null;
            
            if (selectedTSIEntry != null)
            {
                TSISystem tsiMatch = frmTallySystem.mainFormControl.currentTSIConnections.GetCurrentConnections()
                    .SingleOrDefault(p =>  p.IPAddress == selectedTSIEntry.IPAddress
                    && p.InterfaceNumber == selectedTSIEntry.InterfaceNumber);

                if (tsiMatch != null)
                {
                    tSISystem = tsiMatch;
                }
                else
                {
                    tSISystem = new TSISystem();
                    tSISystem.IPAddress = selectedTSIEntry.IPAddress;
                    tSISystem.Name = selectedTSIEntry.Name;
                    tSISystem.InterfaceNumber = selectedTSIEntry.InterfaceNumber;
                }

                frmTCRSetup tcrSetup = new frmTCRSetup(tSISystem);

                tcrSetup.ShowDialog();
            }

        }

        private void udpQueryIntvlCBx_CheckedChanged(object sender, EventArgs e)
        {
            UdpIntervalUpDown.Enabled = udpIntervalCheckBox.Checked;
        }

        /// <summary>
        /// These two click handlers only set the session-modified flag; they save nothing
        /// themselves.
        /// </summary>
        private void radioBtnBackupQuery_Clicked(object sender, EventArgs e)
        {
            sessionDataModified = true;
        }

        private void uploadCheckBox_Clicked(object sender, EventArgs e)
        {
            sessionDataModified = true;
        }

        /// <summary>
        /// Makes the chosen folder path always end in a backslash, so "C:\Temp" is stored as
        /// "C:\Temp\". Cancelling the dialog leaves the box unchanged.
        /// </summary>
        private void RemoteSessionTempFolderSelect_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                RemoteSessionTempFolderBox.Text = folderBrowserDialog.SelectedPath;

                if (!RemoteSessionTempFolderBox.Text.EndsWith(@"\"))
                    RemoteSessionTempFolderBox.Text += @"\";
            }
        }

        private void generalTab_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Verbosity can be set only while live edit logging is ticked.
        /// </summary>
        private void liveEditLogCheckBox_Changed(object sender, EventArgs e)
        {
            liveEditLogVerbosityUpDown.Enabled = liveEditLogCheckBox.Checked;
        }

        /// <summary>
        /// Same trailing-backslash rule as the remote session folder, applied to the backup
        /// location.
        /// </summary>
        private void BackupFilesLocationBox_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                BackupFilesLocationBox.Text = folderBrowserDialog.SelectedPath;

                if (!BackupFilesLocationBox.Text.EndsWith(@"\"))
                    BackupFilesLocationBox.Text += @"\";
            }
        }

        /// <summary>
        /// Written to Config as soon as the box changes, not when the form is saved.
        /// </summary>
        private void NoTempFileDeleteOnExitCheckBox_Changed(object sender, EventArgs e)
        {
            Config.NoTempFileDeleteOnExit = NoTempFileDeleteOnExitCheckBox.Checked;
        }

        private void diagnosticTab_Click(object sender, EventArgs e)
        {

        }

        private void UploadOnConfigSend_CheckBox_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void PromptOnTsiReboot_CheckBox_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void liveEditLogVerbosityUpDown_ValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Reads Config.DefaultControlTypeIsBcs rather than the sender, so the result follows
        /// whatever Config holds when the event fires. In the BCS case it forces the usage code to
        /// 7 and default credentials on, then locks both controls. Otherwise it only unlocks them
        /// and leaves the values as they are.
        /// </summary>
        private void DefaultControlTypeIsBcsChanged(object sender, EventArgs e)
        {
            if (Config.DefaultControlTypeIsBcs)
            {
                Config.defaultCredentialsUsageCode = 7;
                Config.UseDefaultCredentials = true;
                UseDefaultCredentialsBox.Enabled = false;
                defaultCredentialsUsageCode_NumericUpDown.Enabled = false;
            }
            else
            {
                UseDefaultCredentialsBox.Enabled = true;
                defaultCredentialsUsageCode_NumericUpDown.Enabled = true;
            }
                
            
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Standard form disposal: the designer's components container is disposed only on an
        /// explicit Dispose, not from the finalizer, and the base form always gets the call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}

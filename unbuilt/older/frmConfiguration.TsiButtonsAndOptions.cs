/*
 * Handlers for the TSI pages and option controls of the configuration form, working on the TSI
 * entry picked in the tree (selectedTSIEntry). Networked TSIs are offered from the discovered,
 * undiscovered and copied session lists, or typed in by hand, then funnelled through
 * AddNetworkedTSI. That method picks a free field instance and passes the link to tsiDiscovery.
 * ID, IP, mask and gateway edits are checked first and then sent through tsiDiscovery, but only
 * while it is running. Session membership is kept in TSISystemList.tsiSystemList and mirrored
 * under the third root node of tsiTreeView. The option handlers mostly enable dependent controls,
 * write a Config value or flag the session as modified.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmConfiguration : System.Windows.Forms.Form
    {
        /// <summary>
        /// Builds the candidate list for the multi-select dialog. Discovered and undiscovered
        /// entries are included only when their IP is not already among the selected entry's
        /// networked TSIs. Copied session systems are added only when not already listed by IP.
        /// </summary>
        private void addDiscoveredTSI_Click(object sender, EventArgs e)
        {
            bool isFound;
            // Only IP address and interface number are copied into each candidate, since those are
            // all AddNetworkedTSI needs.
            List<TSISystem> tsilist = new List<TSISystem>();
            foreach (TSIConfigureEntry tsi in discoveredTSIEntries)
            {
                isFound = false;
                TSISystem tsiSys = new TSISystem();
                tsiSys.IPAddress = tsi.IPAddress;
                tsiSys.InterfaceNumber = tsi.InterfaceNumber;
                foreach (NetInfoType netInfo in selectedTSIEntry.NetworkedTSIs)
                {
                    if (netInfo.TSIIPAddress == tsi.IPAddress)
                    {
                        isFound = true;
                        break;
                    }
                }
                if (!isFound)
                {
                    tsilist.Add(tsiSys);
                }
            }

            foreach (TSIConfigureEntry tsi in undiscoveredTSIEntries)
            {
                isFound = false;
                TSISystem tsiSys = new TSISystem(); 
                tsiSys.IPAddress = tsi.IPAddress;
                tsiSys.InterfaceNumber = tsi.InterfaceNumber; 
                foreach (NetInfoType netInfo in selectedTSIEntry.NetworkedTSIs)
                {
                    if (netInfo.TSIIPAddress == tsi.IPAddress)
                    {
                        isFound = true;
                        break;
                    }
                }
                if (!isFound) 
                {
                    tsilist.Add(tsiSys);
                }
            }

            // Copied systems need a numeric interface number and a non-empty IP that parses as a
            // valid octet address. The list comparison uses the normalized GetOctetAddress form,
            // not the raw string.
            foreach (TSISystem tsi in copyOfTSISystems)
            {
                if (false == String.IsNullOrEmpty(tsi.InterfaceNumber) && Utils.IsNumeric(tsi.InterfaceNumber) &&
                    false == String.IsNullOrEmpty(tsi.IPAddress))
                {
                    IPAddress tsiIP = new IPAddress(tsi.IPAddress);
                    if (tsiIP.IsValidOctetAddress())
                    {
                        bool isFound2 = false;
                        for (int i = 0; i < tsilist.Count; i++)
                        {
                            if (tsilist[i].IPAddress == tsiIP.GetOctetAddress())
                            {
                                isFound2 = true;
                                break;
                            }
                        }

                        if (!isFound2)
                        {
                            tsilist.Add(tsi);
                        }
                    }
                }
            }

            // With nothing to offer, a warning is shown and no dialog opens.
            if (tsilist.Count == 0)
            {
                MessageBox.Show("No TSIs were found!", "Add TSIs", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            frmTSISelection frmTSI = new frmTSISelection(tsilist);
            frmTSI.Text = "Add Networked TSIs";
            frmTSI.Description = "Select one or more TSIs that will be\n\rnetworked with " + selectedTSIEntry.IPAddress;
            frmTSI.MultiCheck = true;
            // Each checked TSI is added on its own, so AddNetworkedTSI picks a new field instance
            // for every one.
            if (frmTSI.ShowDialog() == DialogResult.OK)
            {
                foreach (TSISystem tsi in frmTSI.GetSelectedTSIList())
                {
                    AddNetworkedTSI(tsi.InterfaceNumber, tsi.IPAddress);
                }
            }
            frmTSI.Close();
            frmTSI.Dispose();
            frmTSI = null;
        }

        /// <summary>
        /// Adds a single networked TSI typed by the user, after making sure a TSI is selected and
        /// that its IP is not already networked to it.
        /// </summary>
        private void addNetworkedTSI_Click(object sender, EventArgs e)
        {
            string attachedTSIID = null;
            string attachedTSIIPAddress = null;

            if (selectedTSIEntry == null)
            {
                return;
            }

            // The dialog is seeded with lastTSIID, and after OK lastTSIID takes the dialog's
            // value, so the next add starts from the ID used last.
            frmNetworkNewToTSI frmNewTSI = new frmNetworkNewToTSI(lastTSIID);
            DialogResult result = frmNewTSI.ShowDialog();
            if (result == DialogResult.OK)
            {
                attachedTSIID = frmNewTSI.id;
                attachedTSIIPAddress = frmNewTSI.ip;
                lastTSIID = frmNewTSI.GetIDValue();
            }

            frmNewTSI.Close();
            frmNewTSI.Dispose();
            frmNewTSI = null;

            // Only Cancel returns here; for any other non-OK result the ID and IP stay null and
            // AddNetworkedTSI ignores them.
            if (result == DialogResult.Cancel)
            {
                return;
            }

            // A matching IP ends the handler silently, without a message.
            for (int i = 0; i < selectedTSIEntry.NetworkedTSIs.Count; i++)
            {
                if (selectedTSIEntry.NetworkedTSIs[i].TSIIPAddress == attachedTSIIPAddress)
                {
                    return;
                }
            }

            AddNetworkedTSI(attachedTSIID, attachedTSIIPAddress);
        }

        /// <summary>
        /// Both values must be non-empty, or nothing happens. The new link is handed to
        /// tsiDiscovery only while discovery is running; otherwise it is dropped without notice.
        /// </summary>
        private void AddNetworkedTSI(string attachedTSIID, string attachedTSIIPAddress)
        {

            if (false == String.IsNullOrEmpty(attachedTSIID) &&
                false == String.IsNullOrEmpty(attachedTSIIPAddress))
            {
                // Convert.ToInt32 throws a FormatException if the ID is not numeric.
                int id = Convert.ToInt32(attachedTSIID);

                // fieldInstance stays -1 unless a free slot is found. With no networked entries fi
                // has length 2 and slot 1 is picked.
                int fieldInstance = -1;
                int maxFieldInstance = -1;

                // Finds the largest field instance in use, or leaves -1 if there are none.
                for (int i = 0; i < selectedTSIEntry.NetworkedTSIs.Count; i++)
                {
                    if (selectedTSIEntry.NetworkedTSIs[i].FieldInstance > maxFieldInstance)
                    {
                        maxFieldInstance = selectedTSIEntry.NetworkedTSIs[i].FieldInstance;
                    }
                }

                maxFieldInstance++;

                if (maxFieldInstance >= 0)
                {
                    // The array reaches one past the incremented maximum, so the index just above
                    // the largest used instance is never marked. Example: instances 1 and 3 give
                    // max 3, incremented 4, length 5; slots 1 and 3 are marked and slot 2 is
                    // picked. Instances 1 and 2 give length 4 and slot 3 is picked.
                    int[] fi = new int[Math.Max(maxFieldInstance + 1, 2)];

                    for (int i = 0; i < selectedTSIEntry.NetworkedTSIs.Count; i++)
                    {
                        // A negative stored FieldInstance would throw IndexOutOfRangeException
                        // here.
                        fi[selectedTSIEntry.NetworkedTSIs[i].FieldInstance] = 1;
                    }

                    // The scan starts at 1, so field instance 0 is never handed out.
                    for (int i = 1; i < fi.Length; i++)
                    {
                        if (fi[i] != 1)
                        {
                            fieldInstance = i;
                            break;
                        }
                    }
                }
                else
                {
                    bool isAMatch = false;

                    foreach (TSIConfigureEntry p in undiscoveredTSIEntries)
                    {
                        if (p.IPAddress == selectedTSIEntry.IPAddress)
                        {
                            isAMatch = true;
                        }
                    }

                    if (!isAMatch)
                    {
                        MessageBox.Show("Unable to add TSI - Max field instance # could not be determined", "Add Networked TSI", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }

                NetInfoType netinfo = new NetInfoType();
                netinfo.FieldInstance = fieldInstance;
                // Every link added here is typed LOCAL.
                netinfo.NetType = NetType.LOCAL;
                netinfo.TSIInterfaceID = attachedTSIID;
                netinfo.TSIIPAddress = attachedTSIIPAddress;

                if (tsiDiscovery.IsRunning())
                {
                    tsiDiscovery.AddAttachedTSI(selectedTSIEntry, netinfo);
                }
            }
        }

        /// <summary>
        /// Adds the selected TSI to the session unless an entry with the same interface number and
        /// IP is already there.
        /// </summary>
        private void addTSItoSessionButton_Click(object sender, EventArgs e)
        {
            if (selectedTSIEntry != null)
            {
                for (int i = 0; i < TSISystemList.tsiSystemList.Count; i++)
                {
                    TSISystem tsi = TSISystemList.tsiSystemList[i];
                    if ((tsi.InterfaceNumber == selectedTSIEntry.InterfaceNumber) &&
                        (tsi.IPAddress == selectedTSIEntry.IPAddress))
                    {
                        return;
                    }
                }

                AddConfiguredTSIEntry(selectedTSIEntry);

                // Names are refreshed on the main form before the local tree is updated.
                frmTallySystem.mainFormControl.UpdateTreeListTSINames();

                // Tree nodes under the third root are keyed by IP, so a node is added only once
                // per address. The label pads the interface number to two digits: interface "7"
                // gives the prefix "07: ", followed by the IP and the name in brackets. A
                // non-numeric interface number makes Convert.ToInt32 throw.
                if (tsiTreeView.Nodes[2].Nodes.Find(selectedTSIEntry.IPAddress, false).Length == 0)
                {
                    tsiTreeView.Nodes[2].Nodes.Add(selectedTSIEntry.IPAddress, String.Format("{0:d2}: {1} ({2})", Convert.ToInt32(selectedTSIEntry.InterfaceNumber), selectedTSIEntry.IPAddress, selectedTSIEntry.Name));
                    tsiTreeView.Nodes[2].LastNode.ImageIndex = 3;
                }

                tsiTreeView.Nodes[2].Expand();

                // Redrawn so the info pane shows the new session state.
                ShowDiscoveredTSISystemInfo(selectedTSIEntry);
            }


        }

        /// <summary>
        /// Removes the first session entry that matches the selected TSI by interface number and
        /// IP. It also removes every tree node keyed by that IP and marks the session modified.
        /// </summary>
        private void removeTSIFromSessionButton_Click(object sender, EventArgs e)
        {
            if (selectedTSIEntry != null)
            {
                for (int i = 0; i < TSISystemList.tsiSystemList.Count; i++)
                {
                    TSISystem tsi = TSISystemList.tsiSystemList[i];
                    if ((tsi.InterfaceNumber == selectedTSIEntry.InterfaceNumber) &&
                        (tsi.IPAddress == selectedTSIEntry.IPAddress))
                    {
                        foreach (TreeNode tn in tsiTreeView.Nodes[2].Nodes.Find(selectedTSIEntry.IPAddress, false))
                        {
                            tsiTreeView.Nodes[2].Nodes.Remove(tn);
                        }

                        Tables.RemoveAt(TSISystemList.tsiSystemList, i);
                        i--;

                        frmTallySystem.SetModifiedSession(true, false);
                        break;
                    }
                }

                // Runs even when no match was found, so the info pane is refreshed either way.
                ShowDiscoveredTSISystemInfo(selectedTSIEntry);
            }
        }

        /// <summary>
        /// Asks for a new unit ID, prefilled with the current one, and accepts only numbers from 1
        /// to 55. IsNumeric is checked first, so Convert.ToInt32 never sees non-numeric text.
        /// Example: "0" or "56" show the error, "12" is sent if discovery is running.
        /// </summary>
        private void modifyTSIIDButton_Click(object sender, EventArgs e)
        {
            if (selectedTSIEntry != null)
            {
                InputBox idInBox = new InputBox();
                string newID = idInBox.Show("Modify TSI System", "Specify new TSI Unit ID# (1-55):",
                    "Note: Clicking OK will update Tally System, possibly causing a reboot.", selectedTSIEntry.InterfaceNumber);

                if (Utils.IsNumeric(newID) && (Convert.ToInt32(newID) >= 1) && (Convert.ToInt32(newID) <= 55))
                {
                    if (tsiDiscovery.IsRunning())
                    {
                        tsiDiscovery.ModifyTSIInterfaceID(selectedTSIEntry, newID);
                    }
                }
                else
                {
                    MessageBox.Show("TSI Unit ID value must be between 1 and 55", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// The typed address must pass the octet check. The normalized octet form, not the raw
        /// text, is sent to the device.
        /// </summary>
        private void modifyTSIIPButton_Click(object sender, EventArgs e)
        {
            if (selectedTSIEntry != null)
            {
                InputBox ipInBox = new InputBox();
                IPAddress ipaddress = new IPAddress(ipInBox.Show("Modify TSI System", "Specify new TSI IP address:",
                    "Note: Clicking OK will update Tally System, possibly causing a reboot.", selectedTSIEntry.IPAddress));

                if (ipaddress.IsValidOctetAddress())
                {
                    if (tsiDiscovery.IsRunning())
                    {
                        tsiDiscovery.ModifyTSIIPAddress(selectedTSIEntry, ipaddress.GetOctetAddress());
                    }
                }
                else
                {
                    MessageBox.Show("An invalid IP address was entered", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Validated and normalized the same way as the IP address, with the current mask as the
        /// default text.
        /// </summary>
        private void modifyTSINetmaskButton_Click(object sender, EventArgs e)
        {
            if (selectedTSIEntry != null)
            {
                InputBox ipInBox = new InputBox();
                IPAddress ipaddress = new IPAddress(ipInBox.Show("Modify TSI System", "Specify new TSI subnet mask:",
                    "Note: Clicking OK will update Tally System, possibly causing a reboot.", selectedTSIEntry.SubnetMask));

                if (ipaddress.IsValidOctetAddress())
                {
                    if (tsiDiscovery.IsRunning())
                    {
                        tsiDiscovery.ModifyTSISubnetMask(selectedTSIEntry, ipaddress.GetOctetAddress());
                    }
                }
                else
                {
                    MessageBox.Show("An invalid subnet mask IP address was entered", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// The gateway is checked with IsValidAddress rather than the octet check used for the IP
        /// and mask, but is still sent in octet form.
        /// </summary>
        private void modifyTSIGatewayButton_Click(object sender, EventArgs e)
        {
            if (selectedTSIEntry != null)
            {
                InputBox ipInBox = new InputBox();
                IPAddress ipaddress = new IPAddress(ipInBox.Show("Modify TSI System", "Specify new TSI gateway address:",
                    "Note: Clicking OK will update Tally System, possibly causing a reboot.", selectedTSIEntry.Gateway));

                if (ipaddress.IsValidAddress())
                {
                    if (tsiDiscovery.IsRunning())
                    {
                        tsiDiscovery.ModifyTSIGateway(selectedTSIEntry, ipaddress.GetOctetAddress());
                    }
                }
                else
                {
                    MessageBox.Show("An invalid gateway IP address was entered", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Both radio handlers store radioCommDirect.Checked, so the setting follows the direct
        /// button whichever event fires; selecting broadcast stores false.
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
        /// The limit value can only be edited while its checkbox is ticked.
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
        /// Adds a TSI that discovery cannot find. It uses the same ID/IP dialog with its own title
        /// and prompt, and keeps lastTSIID in step the same way. Unlike addNetworkedTSI_Click, it
        /// does no duplicate check here.
        /// </summary>
        private void addUnknownTSIsButton_Click(object sender, EventArgs e)
        {
            string attachedTSIID = null;
            string attachedTSIIPAddress = null;

            frmNetworkNewToTSI frmNewTSI = new frmNetworkNewToTSI(lastTSIID);
            frmNewTSI.Text = "Add Undiscovered TSI";
            frmNewTSI.SetDescription("Enter in the ID and IP address of the undiscoverable TSI:");
            DialogResult result = frmNewTSI.ShowDialog();
            if (result == DialogResult.OK)
            {
                attachedTSIID = frmNewTSI.id;
                attachedTSIIPAddress = frmNewTSI.ip;
                lastTSIID = frmNewTSI.GetIDValue();
            }

            frmNewTSI.Close();
            frmNewTSI.Dispose();
            frmNewTSI = null;

            if (result == DialogResult.Cancel)
            {
                return;
            }

            // The entry that is created is then placed in the tree under the undiscovered list.
            TSIConfigureEntry tsientry = AddUnknownTSIEntry(attachedTSIID, attachedTSIIPAddress);

            AddUndiscoveredTSIsToTree(tsientry);
        }

        /// <summary>
        /// Auto-save on exit can only be set while the exit prompt is suppressed.
        /// </summary>
        private void noPromptSaveCfgOnExitBox_CheckedChanged(object sender, EventArgs e)
        {
            autoSaveCfgOnExitBox.Enabled = noPromptSaveCfgOnExitBox.Checked;
        }

        /// <summary>
        /// Likewise, auto-setting the default config needs its prompt suppressed.
        /// </summary>
        private void noPromptSetDefaultCfgOnExitBox_CheckedChanged(object sender, EventArgs e)
        {
            autoSetDefaultCfgOnExitBox.Enabled = noPromptSetDefaultCfgOnExitBox.Checked;
        }

        /// <summary>
        /// Opens TCR setup for the selected TSI. It prefers the live connection object that matches
        /// both IP and interface number.
        /// </summary>
        private void setTCRButton_Click(object sender, EventArgs e)
        {
            /* Get TSISystem object from TSIConfigureEntry object */
            TSISystem _tsi = null;

            if (selectedTSIEntry != null)
            {
                // SingleOrDefault returns null when there is no match, but throws
                // InvalidOperationException if more than one connection matches.
                TSISystem tsi = frmTallySystem.mainFormControl.currentTSIConnections.GetCurrentConnections()
                    .SingleOrDefault<TSISystem>(p => p.IPAddress == selectedTSIEntry.IPAddress && (p.InterfaceNumber == selectedTSIEntry.InterfaceNumber));

                if (tsi != null)
                {
                    _tsi = tsi;
                }
                else
                {
                    // Without a live connection, a new TSISystem carrying only the IP, name and
                    // interface number is passed to the dialog.
                    _tsi = new TSISystem();
                    _tsi.IPAddress = selectedTSIEntry.IPAddress;
                    _tsi.Name = selectedTSIEntry.Name;
                    _tsi.InterfaceNumber = selectedTSIEntry.InterfaceNumber;
                }

                frmTCRSetup tcr = new frmTCRSetup(_tsi);
                tcr.ShowDialog();
            }
        }

        private void udpQueryIntvlCBx_CheckedChanged(object sender, EventArgs e)
        {
            UdpIntervalUpDown.Enabled = udpIntervalCheckBox.Checked;
        }

        /// <summary>
        /// These clicks only flag the session as modified; the values themselves are read
        /// elsewhere.
        /// </summary>
        private void radioBtnBackupQuery_Clicked(object sender, EventArgs e)
        {
            this.sessionDataModified = true;
        }

        private void uploadCheckBox_Clicked(object sender, EventArgs e)
        {
            this.sessionDataModified = true;
        }

        /// <summary>
        /// Stores the chosen folder with a trailing backslash. For example C:\Temp becomes
        /// C:\Temp\, while a drive root such as C:\ is left as it is.
        /// </summary>
        private void RemoteSessionTempFolderSelect_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                RemoteSessionTempFolderBox.Text = folderBrowserDialog.SelectedPath;
                if (!RemoteSessionTempFolderBox.Text.EndsWith("\\"))
                {
                    RemoteSessionTempFolderBox.Text += "\\";
                }
            }
            return;
        }

        private void generalTab_Click(object sender, EventArgs e)
        {

        }

        private void liveEditLogCheckBox_Changed(object sender, EventArgs e)
        {
            liveEditLogVerbosityUpDown.Enabled = liveEditLogCheckBox.Checked;
        }

        /// <summary>
        /// Same trailing-backslash rule as the remote session temp folder.
        /// </summary>
        private void BackupFilesLocationBox_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                BackupFilesLocationBox.Text = folderBrowserDialog.SelectedPath;
                if (!BackupFilesLocationBox.Text.EndsWith("\\"))
                {
                    BackupFilesLocationBox.Text += "\\";
                }
            }
        }
        /// <summary>
        /// Writes straight to Config when toggled, rather than waiting for the form to be applied.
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
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer-created components are released only on an explicit Dispose, not from the
            // finalizer path; the base class then disposes the form itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Microsoft.Win32;
using TallyConsoleApplication.API;
using TallyConsoleApplication.Forms;
using TallyConsoleApplication.TallySystem;
using TallyConsoleApplication.TSIConfigRead;
using Timer = System.Timers.Timer;
using TreeView = System.Windows.Forms.TreeView;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        // we have more than one input window (TCP/IP serial port and real serial port)
        // data received from TCP/IP or the serial port is used to set the indicator
        // use a dictionary to get the label that we want to change

        public void SetGPIInputStatusInTreeView(string tsiID, int commPortNumber, string inputAddress, bool result)
        {
            // Routes one received GPI input change to a tree node. Devices are searched in the
            // order of the array below, then GPI output groups. The first device whose tree holds
            // the address ends the search, so a later device on the same TSI with the same address
            // is not updated.
            var mask = 0;

            // locate the TSI device based on the ID 
            var tsi = TSISystemList.GetTSISystemFromID(tsiID);

            if (tsi == null)
            {
                Trace.LogError("Error parsing received data. Incorrect TSI ID");
                return;
            }

            if (tsi.IPAddress == "192.168.0.164")
            {
                Utils.Breakpoint();
            }

            Utils.WriteDebugOutput29($"{Utils.__FUNCTION__("SetGPIInputStatusInTreeView")} " +
                                     $"{Utils.__LINE__()} tsi={tsiID} " +
                                     $"port={commPortNumber} addr={inputAddress} state={result}");

            // Find downstream parallel I/O boards attached to TSI/Control Panels
            // NOTE: There is no destination controller option in the Control Panel port parallel interface
            var interfaceDevicesList = new IList[]
            {
                Tables.interfaceDevice4211List,
                Tables.interfaceDevice4212List,
                Tables.interfaceDeviceVGPIList,
                Tables.interfaceDeviceRCPList,
                Tables.interfaceDeviceEmberPlusList,
                Tables.interfaceDeviceGrassValleyLDKList,
                Tables.interfaceDeviceModbusRtuList,
                Tables.interfaceDeviceModbusAsciiList,
                Tables.interfaceDeviceSmpte2110List,
                Tables.interfaceDeviceFutureList
            };

            // convert from hex value inputAddress to an integer value that we can use to mask the status
            try
            {
                // get rid of the moving dots at the end
                mask = int.Parse(inputAddress.Substring(0, 4), NumberStyles.HexNumber);
            }
            catch 
            {
                // Reached for non-hex characters and also for input shorter than four characters,
                // since Substring throws on that too. No node changes in either case.
                Trace.LogError("Error parsing received data. Unable to parse input address: " + inputAddress);
                return;
            }

            // Setup parallel I/O boards that have multiple channel mappings with a base port number.
            PortDeviceList.BuildBasePortAddress(); 

            foreach (IList i in interfaceDevicesList)
            {
                foreach (ParallelInterfaceDevice pd in i)
                {
                    if (pd.Name == "VGPI-RX-B")
                    {
                        Utils.Breakpoint();
                    }
                    // Devices with no port assigned are never matched, so their inputs never show
                    // a status.
                    if (pd.Port != null)
                    {
                        // only process devices that are attached to the TSI that we are interested in
                        if (pd.Port.TSISystem != null && pd.Port.TSISystem == tsi)
                        {
                            Utils.WriteDebugOutput29($"{Utils.__FUNCTION__("SetGPIInputStatusInTreeView")} " +
                                                     $"{Utils.__LINE__()} {pd.Name} {mask} " +
                                                     $"offs={PortDeviceList.basePortAddressTable.GetBaseAddress(pd.Port)} " +
                                                     $"tcp={pd.Port.PortUsage.UseTCPIP} ");

                            // Show parallel I/O status on the TSI's TreeView page:
                            // - Ensure the parallel I/O device uses its serial port 
                            // - match the port numbers
                            if (commPortNumber >= 0 && commPortNumber <= TSI_SYSTEMS_TAB)
                            {
                                if (pd.Port.PortUsage.UseComm)
                                {
                                    // commPortNumber is zero-based while COM names start at 1:
                                    // port 0 matches "COM1" and port 2 matches "COM3".
                                    if (pd.Port.PrimaryCOMPort == "COM" + (commPortNumber + 1))
                                    {
                                        var controlAddress = mask;
                                        Utils.WriteDebugOutput29($"{Utils.__FUNCTION__("SetGPIInputStatusInTreeView")} " +
                                                                 $"{Utils.__LINE__()} tsi={tsiID} " +
                                                                 $"port={commPortNumber} base={controlAddress} " +
                                                                 $"addr={inputAddress} state={result}");

                                        if (LocateAndSetGPIInputStatus(pd,
                                                controlAddress, result,
                                                Utils.__FUNCTION__("SetGPIInputStatusInTreeView"),
                                                Utils.__LINE__()) == true)
                                        {
                                            return;
                                        }
                                    }
                                }
                            }

                            // For a destination controller show GPI Inputs that are using the TCP/IP interface:
                            // - Ensure the parallel I/O device uses it's TCP/IP port
                            // - Display the parallel I/O TCP/IP data in the destination controller's GPI Inputs tab (8C)
                            else if (commPortNumber == DESTINATIONS_TAB ||
                                     commPortNumber == OUTPUT_CTRL_TAB)
                            {
                                // This branch and the 103..122 branch below are reached only when
                                // commPortNumber is outside 0..TSI_SYSTEMS_TAB, because both hang
                                // off the range test by else. Both update only devices with
                                // UseTCPIP set. A number in none of the three ranges updates
                                // nothing here or in the group loop.
                                if (pd.Port.PortUsage.UseTCPIP)
                                {
                                    var controlAddress = mask;
                                    Utils.WriteDebugOutput29($"{Utils.__FUNCTION__("SetGPIInputStatusInTreeView")} " +
                                                             $"{Utils.__LINE__()} tsi={tsiID} " +
                                                             $"port={commPortNumber} base={controlAddress} " +
                                                             $"addr={inputAddress} state={result}");

                                    if (LocateAndSetGPIInputStatus(pd,
                                            controlAddress, result,
                                            Utils.__FUNCTION__("SetGPIInputStatusInTreeView"),
                                            Utils.__LINE__()) == true)
                                    {
                                        return;
                                    }
                                }
                            }

                            // For a control panel show GPI Inputs that are connected to the Control Panel:
                            // - The GPI Inputs use either the serial port or the TCP/IP interface
                            // - Display the parallel I/O device's data on the Control Panel's GPI Inputs tab (8C)
                            else if (commPortNumber >= 103 && commPortNumber <= 122)
                            {
                                // is the interface for TCP/IP?
                                if (pd.Port.PortUsage.UseTCPIP)
                                {
                                    // show this data
                                    var controlAddress = mask;
                                    Utils.WriteDebugOutput29($"{Utils.__FUNCTION__("SetGPIInputStatusInTreeView")} " +
                                                             $"{Utils.__LINE__()} tsi={tsiID} " +
                                                             $"port={commPortNumber} base={controlAddress} " +
                                                             $"addr={inputAddress} state={result}");

                                    if (LocateAndSetGPIInputStatus(pd,
                                            controlAddress, result,
                                            Utils.__FUNCTION__("SetGPIInputStatusInTreeView"),
                                            Utils.__LINE__()) == true)
                                    {
                                        return;
                                    }
                                }
                            }
                        } // TSI matched
                    } // port not null
                }
            }

            Utils.WriteDebugOutput29($"{Utils.__FUNCTION__("SetGPIInputStatusInTreeView")} " +
                                     $"{Utils.__LINE__()} ");

            // also check the GPI output groups - they use the same interfaces
            foreach (GPIOutputUnit g in Tables.gpiOutList)
            {
                // Reached only when no interface device took the update. Groups are matched only
                // on TSI and the range of commPortNumber, not on UseComm, UseTCPIP or the COM
                // name. InterfaceUnit is dereferenced without a check, so every group in
                // gpiOutList must have one.
                if (g.InterfaceUnit.Port != null && g.InterfaceUnit.Port.TSISystem == tsi)
                {
                    // Show parallel I/O status on the TSI's TreeView page:
                    // - Ensure the parallel I/O device uses its serial port 
                    // - match the port numbers
                    if (commPortNumber >= 0 && commPortNumber <= TSI_SYSTEMS_TAB)
                    {
                        if (LocateAndSetGPIInputStatus(g.InterfaceUnit,
                                mask, result,
                                Utils.__FUNCTION__("SetGPIInputStatusInTreeView"),
                                Utils.__LINE__()) == true)
                        {
                            return;
                        }
                    }

                    // For a destination controller show GPI Inputs that are using the TCP/IP interface:
                    // - Ensure the parallel I/O device uses it's TCP/IP port
                    // - Display the parallel I/O TCP/IP data in the destination controller's GPI Inputs tab (8C)
                    else if (commPortNumber == DESTINATIONS_TAB ||
                             commPortNumber == OUTPUT_CTRL_TAB)
                    {
                        if (LocateAndSetGPIInputStatus(g.InterfaceUnit,
                                mask, result,
                                Utils.__FUNCTION__("SetGPIInputStatusInTreeView"),
                                Utils.__LINE__()) == true)
                        {
                            return;
                        }
                    }

                    // For a control panel show GPI Inputs that are connected to the Control Panel:
                    // - The GPI Inputs use either the serial port or the TCP/IP interface
                    // - Display the parallel I/O device's data on the Control Panel's GPI Inputs tab (8C)
                    else if (commPortNumber >= 103 && commPortNumber <= 122)
                    {
                        if (LocateAndSetGPIInputStatus(g.InterfaceUnit,
                                mask, result,
                                Utils.__FUNCTION__("SetGPIInputStatusInTreeView"),
                                Utils.__LINE__()) == true)
                        {
                            return;
                        }
                    }
                } // TSI matched
            }
        }

        /// <summary>
        /// Looks under "GPIOutNode" for the node tagged with this device. Tag is object, so == is a
        /// reference comparison and the node must hold this same instance. Returns true once the
        /// named output is painted. Returns false when the device node or the name is absent.
        /// </summary>
        public bool LocateAndSetGPIOutputStatus(ParallelInterfaceDevice pd, string gpiOutputName, string gpiOutputColor, bool gpiIsActive)
        {
            // find the interface in the TreeView
            foreach (TreeNode mainNode in GPIInputTree.Nodes["GPIOutNode"].Nodes)
            {
                if (mainNode.Tag == pd)
                {
                    // found the interface device

                    // look for the trigger name
                    foreach (TreeNode n in mainNode.Nodes)
                    {
                        // Child tags are compared through ToString(), so a child with a null Tag
                        // throws.
                        if (n.Tag.ToString() == gpiOutputName)
                        {
                            // found! check if it is a green or a red tally
                            if (gpiIsActive)
                            {
                                // set the color of the node
                                if (string.IsNullOrEmpty(gpiOutputColor))
                                {
                                    // An active output with no colour given shows red.
                                    gpiOutputColor = "Red";
                                }
                                ChangeTreeNodeColor(n, gpiOutputColor);
                            }
                            else
                            {
                                ChangeTreeNodeColor(n, "White");
                            }
                            return true;
                        }
                    }

                    // if we are here, we found the interface but the animation point wasn't found
                    // should never happen
                    break;
                }
            }

            // animation point was not found in the control tree
            return false;
        }

        /// <summary>
        /// Paints the node whose int Tag equals adrs with the given colour and stores that colour
        /// in its definition. Only triggers whose TriggerLiveUpdate is on take part. Children with
        /// no matching definition keep their current colours.
        /// </summary>
        private void LocateAndSetAllGPIInputStatus(ParallelInterfaceDevice pd, int adrs, string color)
        {
            // find the interface in the TreeView
            foreach (TreeNode mainNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
            {
                if (mainNode.Tag == pd)
                {
                    // found the interface device

                    // look for the trigger address
                    foreach (TreeNode n in mainNode.Nodes)
                    {
                        for (int i = 0; i < pd.GPIInputDefTable.Count; i++)
                        {
                            if (n.Tag.ToString() == pd.GPIInputDefTable[i].Address)
                            {
                                // found! check if it is a green or a red tally
                                if (pd.GPIInputDefTable[i].TriggerLiveUpdate.IsOn)
                                {
                                    // Unboxing cast: the tags here must be ints, and the string
                                    // match above must also hold.
                                    if ((int)n.Tag == adrs)
                                    {
                                        // set the color of the node
                                        ChangeTreeNodeColor(n, color);
                                        pd.GPIInputDefTable[i].TriggerLiveUpdate =
                                            new LiveStatus(true, color);

                                        // signal a live update
                                        GetGridView(GridType.GPI_INPUT_DEFINITIONS).Invalidate();

                                    }
                                    // Runs for every live trigger, including the one just set, so
                                    // each shows its stored colour after the pass.
                                    ChangeTreeNodeColor(n, pd.GPIInputDefTable[i].TriggerLiveUpdate.Color);
                                }
                                else
                                {
                                    ChangeTreeNodeColor(n, "White");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the device has no node under GPIInNode, or that node has no
        /// child with this address; the caller then tries the next device. When the child exists
        /// but has no definition, it still returns true and gets the default red or white. In that
        /// case TriggerLiveUpdate is left alone and the grid is not invalidated.
        /// </summary>
        private bool LocateAndSetGPIInputStatus(ParallelInterfaceDevice pd, int gpiInputAddress, bool gpiIsActive, string fnc, string line)
        {
            Utils.WriteDebugOutput29($"{fnc} " +
                                     $"{line} " +
                                     $"{Utils.__LINE__()} {pd.Name} {gpiInputAddress} ");

            // find the interface in the TreeView
            foreach (TreeNode mainNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
            {
                if (mainNode.Tag == pd)
                {
                    // found the interface device

                    // look for the trigger address
                    foreach (TreeNode n in mainNode.Nodes)
                    {
                        // This is an unboxing cast, so every trigger node under a device node must
                        // carry an int Tag. Any other Tag type throws InvalidCastException, and a
                        // null Tag throws NullReferenceException.
                        if ((int)n.Tag == gpiInputAddress)
                        {
                            // Found the address in GPI INPUTS tree
                            // Now determine the pd's input window color type
                            for (int i = 0; i < pd.GPIInputDefTable.Count; i++)
                            {
                                // Address is compared as a decimal string. A received "001A" gives
                                // 26, which matches an Address of "26" but not "1A" or "001A".
                                if (gpiInputAddress.ToString() == pd.GPIInputDefTable[i].Address)
                                {
                                    // found! check if it is a green or a red tally
                                    // set the color of the node
                                    var statusColor = "Red";

                                    if (gpiIsActive)
                                    {
                                        // use the color that was defined in the GPI input setup for this GPI channel
                                        if (!string.IsNullOrEmpty(pd.GPIInputDefTable[i].SelectedColor))
                                        {
                                            // An empty SelectedColor keeps the red default.
                                            statusColor = pd.GPIInputDefTable[i].SelectedColor;
                                        }

                                        pd.GPIInputDefTable[i].TriggerLiveUpdate = new LiveStatus(true, statusColor);
                                        ChangeTreeNodeColor(n, statusColor);
                                    }
                                    else
                                    {
                                        pd.GPIInputDefTable[i].TriggerLiveUpdate = new LiveStatus(false);
                                        ChangeTreeNodeColor(n, "White");
                                    }

                                    // signal data grid view control to update on status changed event
                                    GetGridView(GridType.GPI_INPUT_DEFINITIONS).Invalidate();

                                    Utils.WriteDebugOutput29($"{fnc} " +
                                                             $"{line} " +
                                                             $"{Utils.__LINE__()} {pd.Name} {gpiInputAddress} ");

                                    return true;
                                }
                            }

                            // not found, assume interface input type, set to default color (red or white)
                            if (gpiIsActive)
                            {
                                ChangeTreeNodeColor(n, "Red");
                            }
                            else
                            {
                                ChangeTreeNodeColor(n, "White");
                            }

                            Utils.WriteDebugOutput29($"{fnc} " +
                                                     $"{line} " +
                                                     $"{Utils.__LINE__()} {pd.Name} {gpiInputAddress} ");

                            return true;
                        }
                    }
                }
            }

            Utils.WriteDebugOutput29($"{fnc} " +
                                     $"{line} " +
                                     $"{Utils.__LINE__()} {pd.Name} {gpiInputAddress} (failed) ");

            // did not find the trigger point related to the animation point
            return false;
        }

        /// <summary>
        /// Names are case sensitive. Any name other than these four leaves the node's colours
        /// unchanged.
        /// </summary>
        private void ChangeTreeNodeColor(TreeNode tNode, string color)
        {
            // switch colors
            switch (color)
            {
                case "Red":
                    tNode.BackColor = Color.Red;
                    tNode.ForeColor = Color.White;
                    break;
                case "Amber":
                    tNode.BackColor = Color.Yellow;
                    tNode.ForeColor = Color.White;
                    break;
                case "Green":
                    tNode.BackColor = Color.FromArgb(255, 37, 255, GPI_INPUT_DEFINITION_TAB);
                    tNode.ForeColor = Color.White;
                    break;
                case "White":
                    tNode.BackColor = Color.White;
                    tNode.ForeColor = Color.Black;
                    break;
            }
        }

        // the tree view may be disposed. use dictionaries to track the nodes that may 
        // eventually change their status
        public void ResetGPIInputStatusInTreeList()
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke only queues the call and returns. When the caller resumes from a
                // worker thread, the reset may not have happened yet. The other reset methods
                // below behave the same way.
                BeginInvoke((MethodInvoker)delegate { ResetGPIInputStatusInTreeList(); });
                return;
            }

            paintTree = false;
            // Only trigger nodes, the children of each device node, are reset. TriggerLiveUpdate
            // in the definition tables is untouched, so a later LocateAndSetAllGPIInputStatus
            // repaints live triggers with their stored colours.
            foreach (TreeNode n in GPIInputTree.Nodes["GPIInNode"].Nodes)
            {
                foreach (TreeNode trigger in n.Nodes)
                {
                    trigger.BackColor = Color.White;
                    trigger.ForeColor = Color.Black;
                }
            }
            paintTree = true;
        }

        public void ResetGPILiveDisplayColumn()
        {
            if (this.InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { ResetGPILiveDisplayColumn(); });
                return;
            }

            // Reset to default color
            DynamicTableGridView gpiInDefGridView = GetGridView(GridType.GPI_INPUT_DEFINITIONS);
            for (int i = 0; i < gpiInDefGridView.RowCount; i++)
            {
                // Each row gets its own new LiveStatus(false) instead of a shared instance.
                gpiInDefGridView[gpiInputLiveDispColumn.Index, i].Value = new LiveStatus(false);
            }
            gpiInDefGridView.Invalidate();


            // Reset GPI Output status
            DynamicTableGridView gpiOutputGridView = GetGridView(GridType.GPI_OUTPUT);
            for (int i = 0; i < gpiOutputGridView.RowCount; i++)
            {
                gpiOutputGridView[GPIOutLiveDispColumn.Index, i].Value = new LiveStatus(false);
            }
            gpiOutputGridView.Invalidate();
        }

        public void ResetGPIOutputStatusInTreeList()
        {
            if (this.InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { ResetGPIOutputStatusInTreeList(); });
                return;
            }

            // disable painting
            paintTree = false;

            foreach (TreeNode n in GPIInputTree.Nodes["GPIOutNode"].Nodes)
            {
                foreach (TreeNode trigger in n.Nodes)
                {
                    trigger.BackColor = Color.White;
                    trigger.ForeColor = Color.Black;
                }
            }

            // enable painting
            paintTree = true;
        }

        /// <summary>
        /// Clears TriggeredOutput on every GPI output group's outputs and every control panel LED,
        /// then repaints the GPI output grid.
        /// </summary>
        public void ResetGPIOutputStatus()
        {
            if (this.InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { ResetGPIOutputStatus(); });
                return;
            }

            // loop all groups
            foreach (GPIOutputUnit g in Tables.gpiOutList)
            {
                // loop all LEDs in this group
                foreach (GPIOutput led in g.GPIOutput)
                {
                    led.TriggeredOutput = false;
                }
            }

            // loop all control panels
            foreach (CPanel p in Tables.controlPanelList)
            {
                // loop all LEDs in this group
                foreach (CPanelLED led in p.PanelLEDs)
                {
                    led.TriggeredOutput = false;
                }
            }

            GPIOutGridView.Invalidate();
        }

        public void ResetUMDLiveDisplayStatus()
        {
            if (this.InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { ResetUMDLiveDisplayStatus(); });
                return;
            }

            // loop all umd devices
            foreach (UMDDevice umd in Tables.umdDeviceList)
            {
                // reset status
                if (umd.LiveDisplayContent != null)
                {
                    umd.LiveDisplayContent = null;
                }                           
            }

            UMDGridView.Invalidate();
        }

        public Control GetTallyMapProfileControl()
        {
            return tallyMapProfileControl;
        }

        private void frmTallySystem_Activated(object sender, EventArgs e)
        {
            // seems to fix paint glitches with statovision
            if (mainFormControl != null)
            {
                mainFormControl.Refresh();
            }

            // This can only clear TopMost, never set it. The form stays topmost only when it
            // already was and KeepDialogBoxesOnTop is off.
            TopMost = !Config.KeepDialogBoxesOnTop && TopMost;
        }

        public Rectangle GetLayoutViewRectangle()
        {
            // The rectangle starts under tableControlPanel and fills the rest of Panel2. With
            // Panel2 600 high and tableControlPanel.Bottom at 40, it starts at y 40 and is 560
            // high.
            return new Rectangle(tableControlPanel.Left, tableControlPanel.Bottom,
                splitContainerConsole.Panel2.Width, splitContainerConsole.Panel2.Height - tableControlPanel.Bottom);
        }

        /// <summary>
        /// Hides the drop overlay on the tally map's output axis whenever a drag enters one of the
        /// trees, so the overlay does not stay visible over a tree.
        /// </summary>
        private void RemoveDragDropOverlayFromTallyMapControl()
        {
            if (tallyMapControl != null && tallyMapControl.OutputAxisControl != null)
            {
                tallyMapControl.OutputAxisControl.ShowDragDropOverlay = false;
                tallyMapControl.OutputAxisControl.Refresh();
            }
        }

        private void displaysTree_DragEnter(object sender, DragEventArgs e)
        {
            // do not accept any drag and drop for this tree
            RemoveDragDropOverlayFromTallyMapControl();
        }

        private void hardwareTree_DragEnter(object sender, DragEventArgs e)
        {
            // do not accept any drag and drop for this tree
            RemoveDragDropOverlayFromTallyMapControl();
        }

        private void GPIInputTree_DragEnter(object sender, DragEventArgs e)
        {
            // do not accept any drag and drop for this tree
            RemoveDragDropOverlayFromTallyMapControl();
        }

        private void sourceSignalTree_DragEnter(object sender, DragEventArgs e)
        {
            // do not accept any drag and drop for this tree
            RemoveDragDropOverlayFromTallyMapControl();
        }

        private void layoutTree_DragEnter(object sender, DragEventArgs e)
        {
            // do not accept any drag and drop for this tree
            RemoveDragDropOverlayFromTallyMapControl();
        }

        private void expressionTree_DragEnter(object sender, DragEventArgs e)
        {
            DoDragAcceptance(ref e, new[] {"UMDExpression"});
            RemoveDragDropOverlayFromTallyMapControl();
        }

        /// <summary>
        /// The tab is kept 4 pixels taller than the splitter distance: a distance of 200 gives a
        /// height of 204.
        /// </summary>
        private void mainSplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // move the "Configuration" and "Console" tabs with the splitter
            resourceTableTab.Height = mainSplitContainer.SplitterDistance + 4;
        }

        public void SetRichTextBoxContent(RichTextBox rtb, string s, bool isRTF)
        {
            // A null box returns before any marshalling, so nothing is queued for it.
            if (rtb == null) return;

            // Invoke is synchronous, so a worker-thread caller waits until the text has been set.
            if (this.InvokeRequired)
            {
                // recall this method on the main thread
                this.Invoke(new Action<RichTextBox, string, bool>(SetRichTextBoxContent), new object[] { rtb, s, isRTF });
                return;
            }

            if (isRTF)
            {
                rtb.Rtf = s;
            }
            else
            {
                rtb.Text = s;
            }
        }

        private void selectiveSendTSIMenuItem_Click(object sender, EventArgs e)
        {
            isFullTSIUpldate = true;  // true = "CFG_Filename_Include_IP_Address_And_Counter" -> TC2_20180123_172000_TSI_192_168_0_1
            // false = "CFG_Filename_Include_Date_And_Counter" "CFG_Filename_Include_IP_Address_And_Counter" -> TC2


            frmSelectiveUpdateTSI selectiveTSI = new frmSelectiveUpdateTSI();
            List<frmTallySystem.MsgGroups> selectedUpdates = new List<frmTallySystem.MsgGroups>();
            foreach (var item in SelectiveUpdateLookup)
            {
                if (item.Value == true)
                {
                    selectedUpdates.Add(item.Key);
                }
            }
            selectiveTSI.UpdateTSISelectedItems = selectedUpdates;
            // Cancelling leaves isFullTSIUpldate true and SelectiveUpdateLookup unchanged.
            if (selectiveTSI.ShowDialog() == DialogResult.OK)
            {
                selectedUpdates = selectiveTSI.UpdateTSISelectedItems;
                // Every group is reset to false before the chosen ones are set, so groups the user
                // deselected drop out.
                ResetSelectiveTSIUpdateVars();
                foreach (var item in selectedUpdates)
                {
                    SelectiveUpdateLookup[item] = true;
                }
                // The flag is cleared before InitTSIConfigurationTask starts, so that task sees a
                // selective update.
                isFullTSIUpldate = false;
                selectiveTSI.Close();
                InitTSIConfigurationTask();
            }
        }

        private void ResetSelectiveTSIUpdateVars()
        {
            // A new dictionary holds every MsgGroups value as a key, so the indexer assignment in
            // the dialog handler always finds its key.
            SelectiveUpdateLookup = new Dictionary<MsgGroups, bool>();
            foreach (MsgGroups item in Enum.GetValues(typeof(MsgGroups)))
            {
                SelectiveUpdateLookup.Add(item, false);
            }
        }

        private void TSIGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks report -1 for the row or column and are ignored.
            if (e.ColumnIndex < 0 || e.RowIndex < 0) return;
            
            // Clicking the Active or Backup cell makes it writable. It stays writable afterwards.
            if (e.ColumnIndex == ActiveTSIColumn.Index)
            {
                // make the cell read/writable
                TSIGridView[e.ColumnIndex, e.RowIndex].ReadOnly = false;
                return;
            }
            
            if (e.ColumnIndex == BackupTSIColumn.Index)
            {
                // make the cell read/writable
                TSIGridView[e.ColumnIndex, e.RowIndex].ReadOnly = false;
                return;
            }
        }

        private void deviceExpGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // this is called for all catagories on startup and closing of the program
            if (e.RowIndex < 0) return;
            if (e.ColumnIndex != deviceExpTallyMapCtrlColumn.Index && e.ColumnIndex != deviceExpControlColumn.Index) return;

            // An edit that did not end with the Enter key is undone by restoring the value saved
            // in CellBeginEdit. The saved value is dropped either way.
            if (!deviceExpGridViewEnterKeyPress)
            {
                if (orignalExprValue != null)
                {
                    deviceExpGridView[e.ColumnIndex, e.RowIndex].Value = orignalExprValue;
                }
                orignalExprValue = null;
                return;
            }

            // 3 means no control list matched. Then no device expressions are changed, but tally
            // map inputs linked to this control are still refreshed below.
            var expressionType = 3; //not an expression type
            // The Enter flag is consumed here, so each Enter press covers one edit.
            deviceExpGridViewEnterKeyPress = false;

            // update available inputs when done editing
            availableTallyMapInputStyles.UpdateAvailabilityList();

            // first, update control expressions in the control lists
            StatusDeviceControlExpression statusDeviceControl = (StatusDeviceControlExpression)((IList)deviceExpGridView.DataSource)[e.RowIndex];
            // This is reference identity: it matches only when the grid is bound to the unfiltered
            // list object itself. Any other data source leaves expressionType at 3.
            if (deviceExpGridView.DataSource == Tables.umdControlExpList.GetUnfilteredList())
            {
                expressionType = 0;
            }
            else if (deviceExpGridView.DataSource == Tables.gpiControlExpList.GetUnfilteredList())
            {
                expressionType = 1;
            }
            else if (deviceExpGridView.DataSource == Tables.LEDControlExpList.GetUnfilteredList())
            {
                expressionType = 2;
            }

            // keep a list of all tally map inputs, we'll update them once the list of controls all get updated
            List<IList> tallyMapInputs = new List<IList>();
            // The inputs are gathered before the device handlers run. They are updated only after
            // every control has been changed.
            foreach (TallyMap tallyMap in Tables.tallyMapList)
            {
                tallyMapInputs.Add(tallyMap.GetTallyMapInputs());
            }

            ControlExpression controlExpression = statusDeviceControl;
            if (expressionType == 0)
            {
                foreach (UMDDevice umd in Tables.umdDeviceList)
                {
                    // change all status expressions that use this control
                    ChangedControlExpressionHandler(umd, controlExpression);
                }
                UpdateUMDGridViewRawExpressions();
            }
            else if (expressionType == 1)
            {
                // loop through all groups
                for (int i = 0; i < Tables.gpiOutList.Count; i++)
                {
                    // loop through all gpi
                    foreach (GPIOutput led in Tables.gpiOutList[i].GPIOutput)
                    {
                        ChangedControlExpressionHandler(led, controlExpression);
                    }
                }
                UpdateGPIOutputGridViewRawExpressions();
            }
            else if (expressionType == 2)
            {
                for (int i = 0; i < Tables.controlPanelList.Count; i++)
                {
                    // loop through all gpi
                    foreach (CPanelLED led in Tables.controlPanelList[i].PanelLEDs)
                    {
                        ChangedControlExpressionHandler(led, controlExpression);
                    }
                }
                UpdateLEDOutputGridViewRawExpressions();
            }

            // if a control expression was renamed, update all of the tally map inputs where it is used
            if (controlExpression != null)
            {
                // now that all controls are updated, update all tally map inputs
                foreach (IList list in tallyMapInputs)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Only inputs linked to this same expression object get its text and
                        // description copied.
                        if (((IMonitorControl)list[i]).GetControlExpression() == controlExpression)
                        {
                            ((IMonitorControl)list[i]).ControlExpression = controlExpression.Expression;
                            ((IMonitorControl)list[i]).ControlDescription = controlExpression.Description;
                        }
                    }
                }
                UpdateTallyMapInputRawExpressions();
            }
        }

        /// <summary>
        /// Saves the cell value so CellEndEdit can restore it when the edit is not confirmed with
        /// Enter.
        /// </summary>
        private void deviceExpGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // get the original value, so if the value is causes the GUI to generate an exception, the value can
            // be set back in the event processor just above.
            orignalExprValue = deviceExpGridView[e.ColumnIndex, e.RowIndex].Value;
        }

        /// <summary>
        /// The flag is static, so one value is shared by every instance of this form.
        /// </summary>
        public static void deviceExpGridViewKeyPress(bool keyPress)
        {
            deviceExpGridViewEnterKeyPress = keyPress;
        }

        private void clearTSIBackupDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var activeBackupList = new List<TSISystem>();
                
                foreach (TSISystem tsiitem in TSISystemList.tsiSystemList)
                {
                    if (tsiitem.Active == true && tsiitem.Backup == true)
                    {
                        activeBackupList.Add(tsiitem);
                    }
                }
                
                DialogResult warningMsgResult;

                // With no active backup TSIs, an OK-only box is shown. Its result is never Yes, so
                // nothing is cleared.
                if (activeBackupList.Count <= 0)
                {
                    warningMsgResult = MessageBox.Show("No action will be taken: No TSIs have \"Active\" and \"Backup\" checked in the Tally System Interface Units menu.", "WARNING");
                }
                else
                {
                    string tsiIpList = string.Empty;
                    foreach (var acitveTsiItem in activeBackupList)
                    {
                        tsiIpList += Environment.NewLine + acitveTsiItem.IPAddress.ToString();
                    }

                    // Button3 is Cancel, so pressing Enter on this box cancels.
                    warningMsgResult = MessageBox.Show("This action will remove all TC2 backup files from the following TSIs: " + tsiIpList + Environment.NewLine + "Do you wish to continue?", "WARNING", MessageBoxButtons.YesNoCancel,
                                                       MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);
                }

                if (warningMsgResult == DialogResult.Yes)
                {
                    // Each click creates its own TSIBackup with its own handlers.
                    var tsiBackup = new TSIBackup();
                    tsiBackup.FailedBackup += ClearTSIProc_FailedBackup;
                    tsiBackup.FinishedBackup += ClearTSIProc_FinishedBackup;
                    tsiBackup.ClearFilesFromTSI(activeBackupList);
                }
            }
            catch (Exception t)
            {
                // Failures here are only logged. The user sees no message.
                Trace.LogError("Error Clearing Files From TSI: " + t.Message);
            }
        }

        private void UpdateAfterClearTSI(List<TSISystem> list)
        {
            foreach (var item in list)
            {
                item.RunBackupQuery();
            }
        }

        private void ClearTSIProc_FinishedBackup(object sender, FinishedBackupEventArgs e)
        {
            // e.TSISystem is the list of cleared TSIs. Each one re-runs its backup query so its
            // state reflects the cleared files.
            UpdateAfterClearTSI(e.TSISystem);
        }

        private void ClearTSIProc_FailedBackup(object sender, FailedBackupEventArgs e)
        {
            Trace.LogError("Error Clearing Backup on TSI: " + e.TSIIPAddress.ToString());
        }
        
        private void ShowBackupSessionToTSIToolStripMenuItem()
        {
            // The developer registry keys are read again on each call, so the menu item follows
            // their current value.
            Config.GetDevRegKeys();
            backupSessionToTSIToolStripMenuItem.Visible = Config.DeveloperForceBkup;
        }

        private void backupSessionToTSIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The comms task is started before scheduling. Only active backup TSIs that have a
                // scheduler get a backup scheduled.
                InitTSICommsTask();
                var activeBackupConnections = new List<TSISystem>();

                foreach (TSISystem tsiitem in TSISystemList.tsiSystemList)
                {
                    if (tsiitem.Backup == true && tsiitem.Active == true && tsiitem.scheduler != null)
                    {
                        tsiitem.scheduler.ScheduleBackupConfiguration(tsiitem);
                    }
                }
            }
            catch (Exception p)
            {
                string errMsg = "Fail to Backup session to TSI. Error:" + Environment.NewLine + p.Message;
                MessageBox.Show(errMsg, "Backup Session to TSI");
                Trace.LogError(errMsg);
            }
        }   
        
        private void UpdateDataComsStatusLabel()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate { UpdateDataComsStatusLabel(); });
                return;
            }

            // Counts are zero-padded to five digits: 42 shows as "00042". UpdateDataComsCounters
            // keeps them at 65535 or below, so five digits always suffice.
            RxDataComsLabel.Text = "Rx: " + $"{rxDataComsCount:00000}";
            TxDataComsLabel.Text = "Tx: " + $"{txDataComsCount:00000}";
            HBDataComsLabel.Text = "HB: " + $"{hbDataComsCount:00000}";
        }

        private void ClearDataComsCounters()
        {
            rxDataComsCount = 0;
            txDataComsCount = 0;
            hbDataComsCount = 0;
            UpdateDataComsStatusLabel();
        }

        private void DataComsStatusVisible(bool isVisible)
        {
            // Repeating the current state does nothing, so counters are cleared only on a real
            // show or hide change.
            if (currentComsLblStatus == isVisible)
            {
                return;
            }

            // Clear and hide
            ClearDataComsCounters();            
            RxDataComsLabel.Visible = isVisible;
            TxDataComsLabel.Visible = isVisible;
            HBDataComsLabel.Visible = isVisible;

            if (isVisible)
            {
                tmr_UpdateDataComStatusLbl.Start();
            }
            else
            {
                tmr_UpdateDataComStatusLbl.Stop();
            }

            currentComsLblStatus = isVisible;
        }

        private void UpdateDataComsCounters(DataComsStatusType type, int count)
        {
            // A value above 65535 or below zero is stored as 0: 70000 becomes 0. While the summed
            // total stays above 65535, each tick sets it to 0 again.
            if (count > 65535 || count < 0)
            {
                count = 0;
            }

            switch (type)
            {
                case DataComsStatusType.RX:
                    rxDataComsCount = count;
                    break;
                case DataComsStatusType.TX:
                    txDataComsCount = count;
                    break;
                case DataComsStatusType.HB:
                    hbDataComsCount = count;
                    break;
            }
        }

        /// <summary>
        /// Sums Tx, Rx and heartbeat counts across the current connections. The label update
        /// marshals itself to the UI thread, so this handler may run on a timer thread.
        /// </summary>
        private void tmr_UpdateDataComStatusLbl_Elapsed(object sender, ElapsedEventArgs e)
        {
            var activeTSIConnections = currentTSIConnections.GetCurrentConnections();
            int currentTXCount = 0;
            int currentRXCount = 0;
            int currentHBCount = 0;

            foreach (TSISystem item in activeTSIConnections)
            {
                int read_TX = 0;
                int read_RX = 0;
                int read_HB = 0;

                // Only TSIs with both sockets connected contribute. Others add 0. scheduler is
                // read only in this case, so a connected TSI must have one.
                if (item.TSISocket != null && item.TSCSocket != null &&
                    item.TSISocket.IsConnected() && item.TSCSocket.IsConnected()) // TSI is online and initialized
                {                    
                    read_TX = item.scheduler.MsgSendCounter;
                    read_RX = item.RxDataCount;
                    read_HB = item.HbDataCount;
                }

                // Update Tx Com counts 
                currentTXCount += read_TX;
                // A stored counter only ever grows. When a TSI drops out and the total falls, the
                // label keeps the higher value until the counters are cleared.
                if (txDataComsCount < currentTXCount)
                {
                    UpdateDataComsCounters(DataComsStatusType.TX, currentTXCount);
                }

                // Update Rx Com counts
                currentRXCount += read_RX;
                if (rxDataComsCount < currentRXCount)
                {
                    UpdateDataComsCounters(DataComsStatusType.RX, currentRXCount);
                }

                // Update Hb Com counts
                currentHBCount += read_HB;
                if (hbDataComsCount < currentHBCount)
                {
                    UpdateDataComsCounters(DataComsStatusType.HB, currentHBCount);
                }

                // Recover Extension data in case of Connect event
                if (item.ConnectEvent == true)
                {
                    // ConnectEvent is cleared before LoadExtension, so the extension data loads
                    // once per connect event.
                    item.ConnectEvent = false;
                    LoadExtension(this, item);
                }
            }

            UpdateDataComsStatusLabel();
        }

        private void selectConfigDirectOnTSITSMenuItem_Click(object sender, EventArgs e)
        {
            var tsi4kConfigDir = new frmTSI4000ConfigDirectory();
            tsi4kConfigDir.ShowDialog();
        }

        private void licensesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var licenseDlg = new ShowLicensesDialog();
            licenseDlg.ShowDialog();
        }

        /// <summary>
        /// message must not be null. An empty message resets the label. Invoke is synchronous, and
        /// the debug line is written before marshalling, so a worker-thread call logs it twice.
        /// </summary>
        public void SSHStatusToolbarUpdate(string message, Constants.ErrorState highlight = Constants.ErrorState.Neutral)
        {
            Utils.WriteDebugOutput03($"{Utils.__FUNCTION__("SSHStatusToolbarUpdate")} {message} ");

            if (this.InvokeRequired)
            {
                this.Invoke(new SSHStatusToolbarUpdateDelegate(SSHStatusToolbarUpdate), new object[] { message, highlight });
                return;
            }

            if (message.Length > 0)
            {
                SSHStatusLabel.Text = "SSH " + message;
                SSHStatusLabel.Image = null;
                SSHStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.All;
                SSHStatusLabel.BorderStyle = Border3DStyle.SunkenOuter;

                // highlight some nasty errors
                switch (highlight)
                {
                    // Highlight values other than these three keep the previous text colour.
                    case Constants.ErrorState.Neutral:
                        SSHStatusLabel.ForeColor = Color.White;
                        break;
                    case Constants.ErrorState.AllOk:
                        SSHStatusLabel.ForeColor = Color.LightGreen;
                        break;
                    case Constants.ErrorState.Error:
                        SSHStatusLabel.ForeColor = Color.Red;
                        break;
                }
            }
            // TSIClient shutdown
            else
            {
                SSHStatusLabel.Text = "...";
                SSHStatusLabel.Image = null;
                SSHStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.None;
                SSHStatusLabel.ForeColor = Color.White;
            }
        }

        private void SoftwareTest_Click(object sender, EventArgs e)
        {
            Utils.CompareVersionsTest();
            if (!Utils.False())
            {
                return;
            }

            TSIConfigRead.SrcObject.ExportSourceObject();

            // get first online TSI
            var firstOnlineTSI = getFirstOnlineTsi();
            if (firstOnlineTSI is null)
            {
                return;
            }

            // get current config list ( TSIA...TSIG ) on TSI ( cc_sc )
            frmTSIOpen.ReadCurrentConfigList(firstOnlineTSI);
                       
            var tse = new TSIRedisExtract(firstOnlineTSI);
            tse.ExtractSN(this, "");
            if (!Utils.False())
            {
                return;
            }
            tse.ExtractSources(this, "");
            tse.ExtractSD(this, "");
        }

        public static void PrintGridViewRowCount(string function, string line)
        {
            DynamicTableGridView gridview = GetGridView(GridType.SOURCE);
            Trace.WriteLine2("PrintGridViewRowCount " + gridview.RowCount + " " + function + " " + line);
        }

        private void editTSIListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item does nothing unless _SendCFGToRedis is set.
            if (!Config._SendCFGToRedis)
            {
                return;
            }

            frmTSIOpen openTSIDialog = new frmTSIOpen(this, true, false);

            openTSIDialog.ShowDialog();
        }

        public void UpdateSourceCellLongName(DynamicTableGridView sourceGridView, int row, string value)
        {
            sourceGridView[SourceLongNameColumn.Index, row].Value = value;
        }
        public void UpdateSourceCellShortName(DynamicTableGridView sourceGridView, int row, string value)
        {
            sourceGridView[SourceShortNameColumn.Index, row].Value = value;
        }
        public void UpdateSourceCellAliasName(DynamicTableGridView sourceGridView, int row, string value)
        {
            sourceGridView[SourceAliasColumn.Index, row].Value = value;
        }
    }
}

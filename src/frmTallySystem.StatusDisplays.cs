/*
 * Keeps the main form's GPI input and output tree nodes, live-status grid columns, UMD live
 * content, data-coms counters and SSH status label in step with what the TSI units report, and
 * handles several menu, grid and drag events. A GPI input change enters through
 * SetGPIInputStatusInTreeView. It resolves the TSI, parses the hex address and picks a device by
 * port kind. It then hands off to LocateAndSetGPIInputStatus, which colours the tree node through
 * ChangeTreeNodeColor and stores a LiveStatus on the matching input definition. The reset and
 * label methods queue themselves onto the UI thread with BeginInvoke or Invoke when called from
 * another thread. A timer tick adds up the counters of each TSI into the rx, tx and hb fields, and
 * UpdateDataComsStatusLabel prints those fields; DataComsStatusVisible starts and stops that
 * timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Reflection;
using System.Diagnostics;
using DataGridViewRichTextBox;
using System.Linq;
using System.Linq.Expressions;
using static System.Net.Mime.MediaTypeNames;
using static TallyConsoleApplication.Utils;
using System.Drawing;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Sets the tree colour of one GPI input reported by a TSI. tsiID selects the TSI,
        /// commPortNumber selects the kind of port, inputAddress carries the address in hex, and
        /// result is the active state. Interface devices are searched first and the interface units
        /// in Tables.gpiOutList second. The search stops at the first device whose tree node
        /// LocateAndSetGPIInputStatus finds.
        /// </summary>
        public void SetGPIInputStatusInTreeView(string tsiID, int commPortNumber, string inputAddress, bool result)
        {
            int address = 0;
            TSISystem tsi;
            IList[] tmpList;

            // An unknown ID logs an error and leaves every node unchanged.
            tsi = TSISystemList.GetTSISystemFromID(tsiID);
            if (tsi == null)
            {
                Trace.LogError("Error parsing received data. Incorrect TSI ID");
                return;
            }
            if (tsi.IPAddress == "192.168.0.164")
                Utils.Breakpoint();


            Utils.WriteDebugOutput29(String.Format("{0} {1} tsi={2} port={3} addr={4} state={5}", __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(32926), tsiID, commPortNumber, inputAddress, result), true);

            #region Setup temporary list of Devices:

            // The order of this array is the search order, so a device in an earlier list wins
            // when several devices on the same TSI expose the same address.
            tmpList = new IList[]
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
            
            #endregion

            try
            {
                // Only the first four characters are read, as hex. For example, "001A" gives 26. A
                // string shorter than four characters or with non-hex digits throws, and the catch
                // turns that into a logged error and an early return.
                address = Int32.Parse(inputAddress.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);
            }
            catch
            {
                Trace.LogError("Error parsing received data. Unable to parse input address: " + inputAddress);
                return;
            }

            // Rebuilds the base address table that the debug output inside the loop reads through
            // GetBaseAddress.
            PortDeviceList.BuildBasePortAddress();

            foreach (var interfaceList in tmpList)
            {
                // Search the devices for GPI inputs:
                foreach (ParallelInterfaceDevice pd in interfaceList)
                {
                    if (pd.Name == "VGPI-RX-B")
                    {
                        Utils.Breakpoint();
                    }

                    // Devices with no port, or with a port on another TSI (compared by reference),
                    // are never considered.
                    if (pd.Port == null || pd.Port.TSISystem != tsi)
                        continue;

                    // The GPI In port # ranges from zero - TSI_SYSTEMS_TAB (but is not CommPortNumberEnum!)
                    Utils.WriteDebugOutput29(String.Format("{0} {1} {2} {3} offs={4} tcp={5} ", __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(32974), pd.Name, address, PortDeviceList.basePortAddressTable.GetBaseAddress(pd.Port), pd.Port.PortUsage.UseTCPIP), true);
                    // Ids from 0 up to TSI_SYSTEMS_TAB are treated as serial ports, so only
                    // devices whose port uses COM can match.
                    if (commPortNumber >= 0 && commPortNumber <= TSI_SYSTEMS_TAB)
                    {
                        // Assume COM usage ...
                        if (!pd.Port.PortUsage.UseComm)
                            continue;   // Devices not connected to this port

                        // The COM name is one-based: commPortNumber 0 must match "COM1", and 2
                        // must match "COM3".
                        if (pd.Port.PrimaryCOMPort != "COM" + (commPortNumber + 1).ToString())
                            continue;   // Devices not connected to this port

                        int calcAdrs= address ;
                        Utils.WriteDebugOutput29(String.Format("{0} {1} tsi={2} port={3} base={4} addr={5} state={6}", __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(32989), tsiID, commPortNumber, calcAdrs, inputAddress, result), true);
                        // A true result means the node was found and coloured, so the whole search
                        // ends. A false result moves on to the next device.
                        if (LocateAndSetGPIInputStatus(pd, address, result, __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(32991)))
                            return;
                    }
                    else if (commPortNumber == DESTINATIONS_TAB || commPortNumber == OUTPUT_CTRL_TAB)
                    {
                        // Destination ports don't support COM
                        if (!pd.Port.PortUsage.UseTCPIP)
                            continue;

                        // Destination and output-control ids reach this point only for TCP/IP
                        // ports, and no COM name is compared.
                        int calcAdrs = address; 
                        Utils.WriteDebugOutput29(String.Format("{0} {1} tsi={2} port={3} base={4} addr={5} state={6}", __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(33006), tsiID, commPortNumber, calcAdrs, inputAddress, result), true);
                        if (LocateAndSetGPIInputStatus(pd, address, result, __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(33008)))
                            return;
                    }
                    else if(commPortNumber>=Constants.GPI_3RD_PARTY_DGDT_PORT_ID_MIN && commPortNumber<= Constants.GPI_3RD_PARTY_DGDT_PORT_ID_MAX) // GPIOut Port From 103 to 121
                    {
                        // Ids in the third-party range also need a TCP/IP port. Any id outside all
                        // three ranges matches no device at all.
                        if (!pd.Port.PortUsage.UseTCPIP)
                            continue;

                        int calcAdrs = address; 
                        Utils.WriteDebugOutput29(String.Format("{0} {1} tsi={2} port={3} base={4} addr={5} state={6}", __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(33025), tsiID, commPortNumber, calcAdrs, inputAddress, result), true);
                        if (LocateAndSetGPIInputStatus(pd, calcAdrs, result, __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(33027)))
                            return;
                    }

                } // foreach (ParallelInterfaceDevice pd in interfaceList)
            } // foreach (var interfaceList in tmpList)

            // Reached only when no interface device's tree node held the address.
            Utils.WriteDebugOutput29(String.Format("{0} {1} ", __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(33038)), true);

            // Otherwise, search the GPIOutputUnits!
            foreach (GPIOutputUnit gpiuTmp in Tables.gpiOutList)
            {
                // GPI output units are filtered by TSI in the same way. Unlike the loop above, no
                // COM or TCP/IP usage check is made, so all three id ranges call
                // LocateAndSetGPIInputStatus the same way.
                if (gpiuTmp.InterfaceUnit.Port == null || gpiuTmp.InterfaceUnit.Port.TSISystem != tsi)
                    continue;

                // Handle COM positions ...
                if (commPortNumber >= 0 && commPortNumber <= TSI_SYSTEMS_TAB)
                {
                    if (LocateAndSetGPIInputStatus(gpiuTmp.InterfaceUnit, address, result, __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(33050)))
                        return;
                }
                else if (commPortNumber == DESTINATIONS_TAB || commPortNumber == OUTPUT_CTRL_TAB)
                {
                    // Handle respective IP ports:
                    if (LocateAndSetGPIInputStatus(gpiuTmp.InterfaceUnit, address, result, __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(33061)))
                        return;

                }

                else if(commPortNumber >=Constants.GPI_3RD_PARTY_DGDT_PORT_ID_MIN && commPortNumber <= Constants.GPI_3RD_PARTY_DGDT_PORT_ID_MAX) // GPIOut Port From 103 to 121
                {
                    if (LocateAndSetGPIInputStatus(gpiuTmp.InterfaceUnit, address, result, __FUNCTION__("SetGPIInputStatusInTreeView"), __LINE__(33075)))
                        return;
                }

            } // foreach (GPIOutputUnit gpiuTmp in Tables.gpiOutList)
        }

        /// <summary>
        /// Colours one GPI output under the "GPIOutNode" branch. It finds the root node whose Tag
        /// is pd itself and, under it, the child whose Tag text equals gpiOutputName. When active,
        /// the node takes the given colour; when inactive, it takes "White", which
        /// ChangeTreeNodeColor draws as a black background. The method returns true only when that
        /// child exists.
        /// </summary>
        public bool LocateAndSetGPIOutputStatus(ParallelInterfaceDevice pd, string gpiOutputName, string gpiOutputColor, bool gpiIsActive)
        {
            foreach (TreeNode rootNode in GPIInputTree.Nodes["GPIOutNode"].Nodes)
            {
                if (rootNode.Tag == pd)
                {
                    foreach (TreeNode tn in rootNode.Nodes)
                    {
                        if (tn.Tag.ToString() == gpiOutputName)
                        {
                            if (gpiIsActive)
                            {
                                if (String.IsNullOrEmpty(gpiOutputColor))
                                    gpiOutputColor = "Red"; // Use red when no specific color can be found.
                                ChangeTreeNodeColor(tn, gpiOutputColor);
                            }
                            else
                            {
                                ChangeTreeNodeColor(tn, "White");
                            }
                            return true;
                        }
                    }
                    // The search stops after the first root node tagged with pd, even when none of
                    // its children matched, so false is returned without checking further roots.
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Repaints every input node of pd under "GPIInNode" from its input definitions. A child
        /// matches a definition when the child's Tag text equals the definition's Address; for
        /// example, tag 5 matches Address "5". Definitions whose trigger is live keep their stored
        /// colour, except the one at adrs, which takes the new colour. Definitions whose trigger is
        /// not live show the idle look. Unlike the single-input version, this method checks every
        /// root node tagged pd.
        /// </summary>
        private void LocateAndSetAllGPIInputStatus(ParallelInterfaceDevice pd, int adrs, string color)
        {
            foreach (TreeNode rootNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
            {
                if (rootNode.Tag == pd)
                {
                    foreach (TreeNode tn in rootNode.Nodes)
                    {

                        for (int setCount = 0; setCount < pd.GPIInputDefTable.Count; setCount++)
                        {
                            if (tn.Tag.ToString() == pd.GPIInputDefTable[setCount].Address)
                            {
                                if (pd.GPIInputDefTable[setCount].TriggerLiveUpdate.IsOn)
                                {
                                    // Unboxes the Tag as an int, so child tags must hold int
                                    // addresses; any other type throws InvalidCastException.
                                    if ((int)tn.Tag == adrs)
                                    {
                                        ChangeTreeNodeColor(tn, color);
                                        pd.GPIInputDefTable[setCount].TriggerLiveUpdate = new LiveStatus(true, color);
                                        GetGridView(GridType.GPI_INPUT_DEFINITIONS).Invalidate();
                                    }
                                    ChangeTreeNodeColor(tn, pd.GPIInputDefTable[setCount].TriggerLiveUpdate.Color);
                                }
                                else
                                {
                                    ChangeTreeNodeColor(tn, "White");
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Colours the input node at gpiInputAddress for device pd and records the state on its
        /// definition. fnc and line are used only in the debug output. It returns true whenever the
        /// node exists, whether or not a definition matched, and false only when no root or child
        /// node was found.
        /// </summary>
        private bool LocateAndSetGPIInputStatus(ParallelInterfaceDevice pd, int gpiInputAddress, bool gpiIsActive, string fnc, string line)
        {
            Utils.WriteDebugOutput29(String.Format("{0} {1} {2} {3} {4} ", fnc, line, __LINE__(33169), pd.Name, gpiInputAddress), true);
            foreach (TreeNode rootNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
            {
                if (rootNode.Tag == pd)
                {
                    foreach (TreeNode tn in rootNode.Nodes)
                    {
                        // Child tags must be boxed ints holding the decimal address; the unboxing
                        // cast throws for any other type.
                        if ((int)tn.Tag == gpiInputAddress)
                        {
                            for (int setCount = 0; setCount < pd.GPIInputDefTable.Count; setCount++)
                            {
                                // Definitions store the address as decimal text. A hex input of
                                // "001A" becomes 26 and matches Address "26", not "1A".
                                if (gpiInputAddress.ToString() == pd.GPIInputDefTable[setCount].Address)
                                {
                                    // Red is used when the definition has no SelectedColor of its
                                    // own.
                                    var availableColor = "Red"; // Red as default
                                    if (gpiIsActive)
                                    {
                                        if (!string.IsNullOrEmpty(pd.GPIInputDefTable[setCount].SelectedColor))
                                        {
                                            availableColor = pd.GPIInputDefTable[setCount].SelectedColor;
                                        }
                                        pd.GPIInputDefTable[setCount].TriggerLiveUpdate = new LiveStatus(true, availableColor);
                                        ChangeTreeNodeColor(tn, availableColor);
                                    }
                                    else
                                    {
                                        // An inactive input clears the live flag, which the grid's
                                        // live column then shows after the Invalidate below.
                                        pd.GPIInputDefTable[setCount].TriggerLiveUpdate = new LiveStatus(false);
                                        ChangeTreeNodeColor(tn, "White");
                                    }
                                    GetGridView(GridType.GPI_INPUT_DEFINITIONS).Invalidate();
                                    Utils.WriteDebugOutput29(String.Format("{0} {1} {2} {3} {4} ", fnc, line, __LINE__(33204), pd.Name, gpiInputAddress), true);
                                    return true;
                                }
                            }
                            // A node with no matching definition still gets coloured, with plain
                            // Red or idle, but no LiveStatus is stored anywhere.
                            if (gpiIsActive)
                            {
                                ChangeTreeNodeColor(tn, "Red");
                            }
                            else
                            {
                                ChangeTreeNodeColor(tn, "White");
                            }
                            Utils.WriteDebugOutput29(String.Format("{0} {1} {2} {3} {4} ", fnc, line, __LINE__(33219), pd.Name, gpiInputAddress), true);
                            return true;
                        }
                    }
                }
            }
            Utils.WriteDebugOutput29(String.Format("{0} {1} {2} {3} {4} (failed) ", fnc, line, __LINE__(33227), pd.Name, gpiInputAddress), true);
            return false;
        }

        /// <summary>
        /// Maps a colour name to node colours, always with white text. "Red" gives a red
        /// background, "Amber" a yellow one, "Green" the ARGB (255, 37, 255, 19) green, and "White"
        /// a black background, which is the idle look. Any other name, or null, leaves the node
        /// unchanged.
        /// </summary>
        private void ChangeTreeNodeColor(TreeNode tNode, string color)
        {
            switch (color)
            {
                case "Red":
                    tNode.BackColor = System.Drawing.Color.Red;
                    tNode.ForeColor = System.Drawing.Color.White;
                    break;
                case "Amber":
                    tNode.BackColor = System.Drawing.Color.Yellow;
                    tNode.ForeColor = System.Drawing.Color.White;
                    break;
                case "Green":
                    tNode.BackColor = System.Drawing.Color.FromArgb(255, 37, 255, 19);
                    tNode.ForeColor = System.Drawing.Color.White;
                    break;
                case "White":
                    tNode.BackColor = System.Drawing.Color.Black;
                    tNode.ForeColor = System.Drawing.Color.White;
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Gives every input node a white background with black text. This differs from the black
        /// idle look that ChangeTreeNodeColor uses for "White". paintTree stays false while the
        /// nodes are recoloured. Off the UI thread, the call is queued with BeginInvoke and returns
        /// before the work is done.
        /// </summary>
        public void ResetGPIInputStatusInTreeList()
        {
            if (InvokeRequired == false)
            {
                paintTree = false;
                foreach (TreeNode parentNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
                {
                    foreach (TreeNode childNode in parentNode.Nodes)
                    {
                        childNode.BackColor = System.Drawing.Color.White;
                        childNode.ForeColor = System.Drawing.Color.Black;
                    }
                }
                paintTree = true;
            }
            else
            {
                BeginInvoke((MethodInvoker)ResetGPIInputStatusInTreeList);
            }
        }
        /// <summary>
        /// Writes an inactive LiveStatus into the live column of every row of both the GPI input
        /// definitions grid and the GPI output grid. It then invalidates each grid so the cleared
        /// cells repaint.
        /// </summary>
        public void ResetGPILiveDisplayColumn()
        {
            if (InvokeRequired == false)
            {
                DynamicTableGridView view = GetGridView(GridType.GPI_INPUT_DEFINITIONS);
                for (int rowCount = 0; rowCount < view.RowCount; rowCount++)
                {
                    view[gpiInputLiveDispColumn.Index, rowCount].Value = new LiveStatus(false);
                }
                view.Invalidate();

                DynamicTableGridView gpiOutView = GetGridView(GridType.GPI_OUTPUT);
                for (int gpiOutViewRowCount=0; gpiOutViewRowCount < gpiOutView.RowCount; gpiOutViewRowCount++)
                {
                    gpiOutView[GPIOutLiveDispColumn.Index, gpiOutViewRowCount].Value = new LiveStatus(false);
                }
                gpiOutView.Invalidate();
            }
            else
            {
                BeginInvoke((MethodInvoker)ResetGPILiveDisplayColumn);
            }
        }
        /// <summary>
        /// Same reset as the input tree, applied to the children of "GPIOutNode".
        /// </summary>
        public void ResetGPIOutputStatusInTreeList()
        {
            if (InvokeRequired == false)
            {
                paintTree = false;
                foreach (TreeNode parentNode in GPIInputTree.Nodes["GPIOutNode"].Nodes)
                {
                    foreach (TreeNode childNode in parentNode.Nodes)
                    {
                        childNode.BackColor = System.Drawing.Color.White;
                        childNode.ForeColor = System.Drawing.Color.Black;
                    }
                }
                paintTree = true;
            }
            else
            {
                BeginInvoke((MethodInvoker)ResetGPIOutputStatusInTreeList);
            }
        }

        #region UMD Area
        /// <summary>
        /// Clears TriggeredOutput on every output of every GPI output unit and on every LED of
        /// every control panel. Only GPIOutGridView is invalidated afterwards.
        /// </summary>
        public void ResetGPIOutputStatus()
        {

            if (InvokeRequired == false)
            {
                // Global
                foreach (GPIOutputUnit gpiOut in Tables.gpiOutList)
                {
                    foreach (GPIOutput gpiOutInput in gpiOut.GPIOutput)
                    {
                        gpiOutInput.TriggeredOutput = false;
                    }
                }

                // Global
                foreach (CPanel cPanel in Tables.controlPanelList)
                {
                    foreach (CPanelLED panelLed in cPanel.PanelLEDs)
                    {
                        panelLed.TriggeredOutput = false;
                    }
                }
                GPIOutGridView.Invalidate();

            }
            else
            {
                BeginInvoke((MethodInvoker)ResetGPIOutputStatus);
            }
        }
        /// <summary>
        /// Drops the live content of every UMD device. Devices that already hold null are left
        /// alone, and the UMD grid is then repainted.
        /// </summary>
        public void ResetUMDLiveDisplayStatus()
        {
            if (InvokeRequired == false)
            {
                foreach (UMDDevice umd in Tables.umdDeviceList)
                {
                    if (umd.LiveDisplayContent != null)
                    {
                        umd.LiveDisplayContent = null;
                    }
                }
                UMDGridView.Invalidate();
            }
            else
            {
                BeginInvoke((MethodInvoker)ResetUMDLiveDisplayStatus);
            }
        }
        #endregion // UMD Area

        public Control GetTallyMapProfileControl()
        {
            return tallyMapProfileControl;
        }
        /// <summary>
        /// Refreshes the main form control on activation when it exists. With KeepDialogBoxesOnTop
        /// set, a form that is currently TopMost loses that flag here.
        /// </summary>
        private void frmTallySystem_Activated(object sender, EventArgs e)
        {

            if (mainFormControl != null)
            {
                mainFormControl.Refresh();
            }

            if (Config.KeepDialogBoxesOnTop && this.TopMost)
                this.TopMost = false;

        }
        /// <summary>
        /// The rectangle starts at the left and bottom edges of tableControlPanel and takes
        /// Panel2's width. Its height is Panel2's height less that bottom edge; for example, with a
        /// height of 600 and a bottom of 40 it is 560.
        /// </summary>
        public System.Drawing.Rectangle GetLayoutViewRectangle()
        {
            return new System.Drawing.Rectangle(tableControlPanel.Left, tableControlPanel.Bottom,
                splitContainerConsole.Panel2.Width,
                splitContainerConsole.Panel2.Height - tableControlPanel.Bottom);
        }

        /// <summary>
        /// Hides the output axis drag overlay and repaints it. This does nothing when the tally map
        /// control or its axis control is null.
        /// </summary>
        private void RemoveDragDropOverlayFromTallyMapControl()
        {
            if (tallyMapControl != null && tallyMapControl.OutputAxisControl != null)
            {
                tallyMapControl.OutputAxisControl.ShowDragDropOverlay = false;
                tallyMapControl.OutputAxisControl.Refresh();
            }
        }

        /// <summary>
        /// Dragging into any of these trees hides the tally map's drag overlay.
        /// </summary>
        private void displaysTree_DragEnter(object sender, DragEventArgs e)
        {
            RemoveDragDropOverlayFromTallyMapControl();
        }

        private void hardwareTree_DragEnter(object sender, DragEventArgs e)
        {
            RemoveDragDropOverlayFromTallyMapControl();
        }

        private void GPIInputTree_DragEnter(object sender, DragEventArgs e)
        {
            RemoveDragDropOverlayFromTallyMapControl();
        }

        private void sourceSignalTree_DragEnter(object sender, DragEventArgs e)
        {
            RemoveDragDropOverlayFromTallyMapControl();
        }

        private void layoutTree_DragEnter(object sender, DragEventArgs e)
        {
            RemoveDragDropOverlayFromTallyMapControl();
        }

        private void expressionTree_DragEnter(object sender, DragEventArgs e)
        {
            // The expression tree also runs DoDragAcceptance with the "UMDExpression" format
            // before hiding the overlay; e is passed by ref to that call.
            DoDragAcceptance(ref e, new string[] { "UMDExpression" });
            RemoveDragDropOverlayFromTallyMapControl();
        }
        private void mainSplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {

            // Keeps the tab four pixels taller than the splitter distance; for example, 300 gives
            // 304.
            resourceTableTab.Height = mainSplitContainer.SplitterDistance + 4;
        }
        /// <summary>
        /// Sets a rich text box as RTF or plain text. A null box does nothing. Off the UI thread,
        /// this uses Invoke, which waits for the update, unlike the BeginInvoke calls elsewhere in
        /// this form.
        /// </summary>
        public void SetRichTextBoxContent(RichTextBox rtb, string s, bool isRTF)
        {
            if (rtb != null)
            {
                if (InvokeRequired == false)
                {
                    if (isRTF)
                    {
                        rtb.Rtf = s;
                        // For Mono: drop the line break its RTF reader adds (see RichEdit50.Rtf).
                        RichEdit50.DropClosingParLine(rtb);
                    }
                    else
                    {
                        rtb.Text = s;
                    }

                }
                else
                {
                    Invoke(new Action<RichTextBox, string, bool>(SetRichTextBoxContent), new object[] { rtb, s, isRTF });
                }
            }
        }

        private void selectiveSendTSIMenuItem_Click(object sender, EventArgs e)
        {
            // The full-update flag is set before the dialog opens and is cleared only after OK, so
            // a cancelled dialog leaves it set.
            isFullTSIUpldate = true;
            frmSelectiveUpdateTSI frmSelect = new frmSelectiveUpdateTSI();

            List<MsgGroups> list = new List<MsgGroups>();
            // Seeds the dialog with the message groups currently marked true.
            foreach (KeyValuePair<MsgGroups, bool> kvp in SelectiveUpdateLookup)
            {
                if (kvp.Value == true)
                {
                    list.Add(kvp.Key);
                }
            }
            frmSelect.UpdateTSISelectedItems = list;

            if (frmSelect.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // On OK, every group is reset to false and only the chosen groups are set true
                // before the configuration task starts.
                list = frmSelect.UpdateTSISelectedItems;

                // Reconfigure
                ResetSelectiveTSIUpdateVars();

                foreach (MsgGroups m in list)
                {
                    SelectiveUpdateLookup[m] = true;
                }

                isFullTSIUpldate = false;
                frmSelect.Close();
                InitTSIConfigurationTask();
            }
        }

        private void ResetSelectiveTSIUpdateVars()
        {
            // Assigns a new dictionary instance holding every MsgGroups value as false, so code
            // still holding the old instance does not see the change.
            SelectiveUpdateLookup = new Dictionary<MsgGroups, bool>();

            foreach (MsgGroups msg in Enum.GetValues(typeof(MsgGroups)))
            {
                SelectiveUpdateLookup.Add(msg, false);
            }
        }

        private void TSIGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicks on header cells (negative indexes) are ignored.
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
            {
                return;
            }

            // Clicking a cell in the Active or Backup column makes that one cell editable. Nothing
            // in this handler sets it back to read-only.
            if (e.ColumnIndex == this.ActiveTSIColumn.Index)
            {
                this.TSIGridView[e.ColumnIndex, e.RowIndex].ReadOnly = false;
            }
            else if (e.ColumnIndex == this.BackupTSIColumn.Index)
            {
                this.TSIGridView[e.ColumnIndex, e.RowIndex].ReadOnly = false;
            }
            return;
        }


        #region DEVICE EXPRESSION GridView Controls ..
        /// <summary>
        /// Commits or discards an edit in the device expression grid, but only in the tally-map
        /// control and control columns. When kept, the edited expression object is pushed to every
        /// device of the matching kind and to every tally map input that holds the same object. The
        /// raw expression text of each affected grid is then rebuilt.
        /// </summary>
        private void deviceExpGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            if (e.ColumnIndex != this.deviceExpTallyMapCtrlColumn.Index && e.ColumnIndex != this.deviceExpControlColumn.Index)
            {
                return;
            }





            // The flag is set through deviceExpGridViewKeyPress. Without it, the value saved in
            // CellBeginEdit is put back and the edit is discarded.
            if (!deviceExpGridViewEnterKeyPress)
            {
                if (orignalExprValue != null)
                {
                    this.deviceExpGridView[e.ColumnIndex, e.RowIndex].Value = orignalExprValue;
                }
                orignalExprValue = null;
                return;
            }



            // Stays -1 when the grid's DataSource is none of the three unfiltered lists; then no
            // device loop runs, but the tally map inputs are still updated below.
            int exprType = -1;
            // Cleared at once so the next edit must set the flag again to be kept.
            deviceExpGridViewEnterKeyPress = false;

            // Sort out availables
            availableTallyMapInputStyles.UpdateAvailabilityList();





            // The row index maps straight into the DataSource list, which holds
            // StatusDeviceControlExpression items.
            StatusDeviceControlExpression sdce = (StatusDeviceControlExpression)((IList)deviceExpGridView.DataSource)[e.RowIndex];
            // Type of datagrid source is also deduced from this when survey list:

            if (deviceExpGridView.DataSource == Tables.umdControlExpList.GetUnfilteredList())
            {
                exprType = (int)Constants.ExpressTypeIndex.UMDExpressionType;
            }
            else if (deviceExpGridView.DataSource == Tables.gpiControlExpList.GetUnfilteredList())
            {
                exprType = (int)Constants.ExpressTypeIndex.GPIOutExpressionType;
            }
            else if (deviceExpGridView.DataSource == Tables.LEDControlExpList.GetUnfilteredList())
            {
                exprType = (int)Constants.ExpressTypeIndex.PanelOutExpressionType;
            }

            List<IList> tmplist = new List<IList>();







            // ACL Reveal Mechanism to locate connected tables!
            foreach (TallyMap cm in Tables.tallyMapList)
            {
                // Collects the input list of each tally map so that inputs sharing this expression
                // can be updated below.
                tmplist.Add(cm.GetTallyMapInputs());
            }
            ControlExpression ctrlExpr = sdce;
            if (exprType == (int)Constants.ExpressTypeIndex.UMDExpressionType)
            {
                foreach (UMDDevice cm in Tables.umdDeviceList)
                {
                    ChangedControlExpressionHandler(cm, ctrlExpr);
                }
                UpdateUMDGridViewRawExpressions();
            }
            else if (exprType == (int)Constants.ExpressTypeIndex.GPIOutExpressionType)
            {
                for (int o = 0; o < Tables.gpiOutList.Count; o++)
                {
                    foreach (var cm in Tables.gpiOutList[o].GPIOutput)
                    {
                        ChangedControlExpressionHandler(cm, ctrlExpr);
                    }
                }
                UpdateGPIOutputGridViewRawExpressions();
            }
            else if (exprType == (int)Constants.ExpressTypeIndex.PanelOutExpressionType)
            {
                for (int o = 0; o < Tables.controlPanelList.Count; o++)
                {
                    foreach (var cm in Tables.controlPanelList[o].PanelLEDs)
                    {
                        ChangedControlExpressionHandler(cm, ctrlExpr);
                    }
                }
                UpdateLEDOutputGridViewRawExpressions();
            }

            // Iterate changes in list to table levels
            if (ctrlExpr != null)
            {
                // Inputs are matched by reference to the edited expression object, and each match
                // gets a copy of its expression text and description.
                foreach (var cm in tmplist)
                {
                    for (int idx2 = 0; idx2 < cm.Count; ++idx2)
                    {
                        if (((IMonitorControl)cm[idx2]).GetControlExpression() == ctrlExpr)
                        {
                            // Reflect change:
                            ((IMonitorControl)cm[idx2]).ControlExpression = ctrlExpr.Expression;
                            ((IMonitorControl)cm[idx2]).ControlDescription = ctrlExpr.Description;
                        }
                    }
                }
                // Handle tables
                UpdateTallyMapInputRawExpressions();
            }
        }

        private void deviceExpGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Saved so that CellEndEdit can restore the value when the edit is not committed.
            orignalExprValue = this.deviceExpGridView[e.ColumnIndex, e.RowIndex].Value;
        }

        /// <summary>
        /// Static setter for the flag that CellEndEdit reads to decide whether an edit is kept.
        /// </summary>
        public static void deviceExpGridViewKeyPress(bool keyPress)
        {
            deviceExpGridViewEnterKeyPress = keyPress;
        }

        #endregion DEVICE EXPRESSION GridView Controls ..

        /// <summary>
        /// Clears backup files only from TSIs marked both Active and Backup. The prompt lists their
        /// IP addresses and defaults to Cancel, and only Yes starts ClearFilesFromTSI, with the
        /// finish and failure handlers attached first. Any exception is logged, not shown.
        /// </summary>
        private void clearTSIBackupDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                List<TSISystem> activeBackupList = new List<TSISystem>();
                foreach (TSISystem entry in TSISystemList.tsiSystemList)
                {
                    if (entry.Active == true && entry.Backup == true)
                    {
                        activeBackupList.Add(entry);
                    }
                }

                #region Find Active and Backup TSI(s) ..
                if (activeBackupList.Count > 0)
                {
                    string msg = string.Empty;
                    foreach (TSISystem entry in activeBackupList)
                    {
                        msg += Environment.NewLine + entry.IPAddress.ToString();
                    }
                    DialogResult answer = MessageBox.Show("This action will remove all TC2 backup files from the following TSIs: " + msg + Environment.NewLine + "Do you wish to continue?", "WARNING",
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button3);
                    if (answer == DialogResult.Yes)
                    {
                        TSIBackup tsiClearTask = new TSIBackup();
                        tsiClearTask.FailedBackup += new FailedBackupHandler(ClearTSIProc_FailedBackup);
                        tsiClearTask.FinishedBackup += new FinishedBackupHandler(ClearTSIProc_FinishedBackup);
                        tsiClearTask.ClearFilesFromTSI(activeBackupList);
                    }
                }
                else
                {
                    MessageBox.Show("No action will be taken: No TSIs have \"Active\" and \"Backup\" checked in the Tally System Interface Units menu.", "WARNING");
                }
                #endregion // Find Active and Backup TSI(s) ..
            }
            catch (Exception ex)
            {
                Trace.LogError("Error Clearing Files From TSI: " + ex.Message);
            }
        }

        #region TSI Backup Task Handlers

        /// <summary>
        /// Runs a new backup query on each TSI in the finished event's list.
        /// </summary>
        private void UpdateAfterClearTSI(List<TSISystem> list)
        {
            foreach (TSISystem tsi in list)
            {
                tsi.RunBackupQuery();
            }
        }

        private void ClearTSIProc_FinishedBackup(object sender, FinishedBackupEventArgs e)
        {
            UpdateAfterClearTSI(e.TSISystem);
        }

        private void ClearTSIProc_FailedBackup(object sender, FailedBackupEventArgs e)
        {
            // A failed clear is only logged, with the IP address of the TSI concerned.
            Trace.LogError("Error Clearing Backup on TSI: " + e.TSIIPAddress.ToString());
        }

        #endregion TSI Backup Task Handlers

        /// <summary>
        /// Reads the developer registry settings first, so the menu item's visibility follows the
        /// current DeveloperForceBkup value.
        /// </summary>
        private void ShowBackupSessionToTSIToolStripMenuItem()
        {
            Config.GetDevRegKeys();

            this.backupSessionToTSIToolStripMenuItem.Visible = Config.DeveloperForceBkup;
        }

        private void backupSessionToTSIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Make sure port/tsi open!
                InitTSICommsTask();
                List<TSISystem> activeBackupList = new List<TSISystem>();
                foreach (TSISystem tsi in TSISystemList.tsiSystemList)
                {
                    if (tsi.Backup == true && tsi.Active == true && tsi.scheduler != null)
                    {
                        tsi.scheduler.ScheduleBackupConfiguration(tsi);
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = "Fail to Backup session to TSI. Error:" + Environment.NewLine + ex.Message;
                MessageBox.Show(msg, "Backup Session to TSI");
                Trace.LogError(msg);
            }
        }

        private void UpdateDataComsStatusLabel()
        {
            if (InvokeRequired == false)
            {
                // "D5" pads to five digits; for example, 42 prints as "00042". Counts are capped
                // at 65535 in UpdateDataComsCounters, so they never need more than five digits.
                RxDataComsLabel.Text = "Rx: " + rxDataComsCount.ToString("D" + 5);
                TxDataComsLabel.Text = "Tx: " + txDataComsCount.ToString("D" + 5);
                HBDataComsLabel.Text = "HB: " + hbDataComsCount.ToString("D" + 5);
                
            }
            else
            {
                BeginInvoke((MethodInvoker)UpdateDataComsStatusLabel);
            }
        }
        private void ClearDataComsCounters()
        {
            // Zeroes all three counters and reprints the label at once.
            this.rxDataComsCount = 0;
            this.txDataComsCount = 0;
            this.hbDataComsCount = 0;

            UpdateDataComsStatusLabel();
        }
        /// <summary>
        /// Control the visibility of data coms status int he status bar. Reset the counters when new visibility status is 
        /// different from the current one.
        /// </summary>
        /// <param name="isVisible"></param>
        private void DataComsStatusVisible(bool isVisible)
        {
            // Acts only when the visibility changes. The counters restart from zero, and the timer
            // runs only while the labels are shown.
            if (currentComsLblStatus != isVisible)
            {
                this.ClearDataComsCounters();
                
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
        }
        private void UpdateDataComsCounters(DataComsStatusType type, int count)
        {
            // Values above 65535 or below 0 wrap to 0; for example, 70000 stores 0.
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
                default:
                    break;
            }
        }
        /// <summary>
        /// Adds the tx, rx and hb counts of every current TSI connection into running totals. A TSI
        /// adds zero unless both of its sockets exist and are connected. A form field is raised
        /// whenever its running total passes it and is never lowered here. For example, with tx at
        /// 10 and TSIs reporting 4 and 8, the total reaches 4 and then 12, so tx becomes 12.
        /// </summary>
        private void tmr_UpdateDataComStatusLbl_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            List<TSISystem> list = this.currentTSIConnections.GetCurrentConnections();

            int txCount = 0, rxCount = 0, hbCount = 0;


            int localMsgSendCount = 0;
            int localRxDataCount = 0;
            int localHbDataCount = 0;


            frmTallySystem main = this;

            foreach (TSISystem tsi in list)
            {
                localMsgSendCount = 0;
                localRxDataCount = 0;
                localHbDataCount = 0;


                // If all sockets are connected, read the counters
                if (tsi.TSISocket != null && tsi.TSCSocket != null)
                {
                    if (tsi.TSISocket.IsConnected() && tsi.TSCSocket.IsConnected())
                    {
                        localMsgSendCount = tsi.scheduler.MsgSendCounter;
                        localRxDataCount = tsi.RxDataCount;
                        localHbDataCount = tsi.HbDataCount;
                    }
                }

                txCount += localMsgSendCount;
                if (txDataComsCount < txCount)
                {
                    UpdateDataComsCounters(DataComsStatusType.TX, txCount);
                }

                rxCount += localRxDataCount;
                if (rxDataComsCount < rxCount)
                {
                    UpdateDataComsCounters(DataComsStatusType.RX, rxCount);
                }

                hbCount += localHbDataCount;
                if (hbDataComsCount < hbCount)
                {
                    UpdateDataComsCounters(DataComsStatusType.HB, hbCount);
                }


                // ConnectEvent is cleared before it is handled, so each connect loads the
                // extension and refreshes the TSI settings lists once.
                if (tsi.ConnectEvent == true)
                {
                    tsi.ConnectEvent = false;
                    LoadExtension(main, tsi);

                    TSIOpenSettings.updateTSISettingsDictionaries(ref TsiSettingsList);
                    TSIOpenSettings.updateTSISettingsListWithCurrentConfigs(ref TsiSettingsList, main);

                }
            }

            // Prints the counters, moving to the UI thread if needed.
            UpdateDataComsStatusLabel();
        }

        private void selectConfigDirectOnTSITSMenuItem_Click(object sender, EventArgs e)
        {
            // For Mono: disposed once closed (see aboutToolStripMenuItem_Click).
            using (TallyConsoleApplication.frmTSI4000ConfigDirectory frmDct = new frmTSI4000ConfigDirectory())
            {
                frmDct.ShowDialog();
            }
        }

        private void licensesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // For Mono: disposed once closed (see aboutToolStripMenuItem_Click).
            using (TallyConsoleApplication.ShowLicensesDialog frmLicenses = new ShowLicensesDialog())
            {
                frmLicenses.ShowDialog();
            }
        }


        #region SSH Management Area:
        /// <summary>
        /// Shows an SSH message in the status bar. A non-empty message gets the "SSH " prefix, a
        /// sunken border and a colour set by highlight: white for Neutral, light green for AllOk
        /// and red for Error. An empty message shows "..." with no border. The debug line runs on
        /// the calling thread. Off the UI thread, Invoke waits while the same arguments are
        /// replayed.
        /// </summary>
        public void SSHStatusToolbarUpdate(string message, Constants.ErrorState highlight = Constants.ErrorState.Neutral)
        {
            // Debug:
            Utils.WriteDebugOutput03(String.Format("{0} {1} ", __FUNCTION__("SSHStatusToolbarUpdate"), message));

            if (this.InvokeRequired == false)
            {
                if (message.Length > 0)
                {
                    this.SSHStatusLabel.Text = "SSH " + message;
                    this.SSHStatusLabel.Image = null;
                    this.SSHStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.All;
                    this.SSHStatusLabel.BorderStyle = Border3DStyle.SunkenOuter;

                    switch (highlight)
                    {
                        case Constants.ErrorState.Neutral:
                            this.SSHStatusLabel.ForeColor = Color.White;
                            break;
                        case Constants.ErrorState.AllOk:
                            this.SSHStatusLabel.ForeColor = Color.LightGreen;
                            break;
                        case Constants.ErrorState.Error:
                            this.SSHStatusLabel.ForeColor = Color.Red;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    this.SSHStatusLabel.Text = "...";
                    this.SSHStatusLabel.Image = null;
                    this.SSHStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.None;
                    this.SSHStatusLabel.ForeColor = Color.White;
                }
            }
            else
            {
                this.Invoke(new SSHStatusToolbarUpdateDelegate(this.SSHStatusToolbarUpdate), new object[] { message, highlight });
            }
        }
        #endregion // SSH Management Area
    }

    
}

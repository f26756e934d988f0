/*
 * Keeps the configuration form's tree views in step with the data tables behind them: GPI input
 * nodes, GPI output and control panel LED nodes, input definitions, global expression tables and
 * their expressions, tally areas with their tally types and destinations, router and switcher
 * input icons and names, and RCP button groups. Each method checks mainFormControl.InvokeRequired
 * and, when called off the UI thread, posts itself back with BeginInvoke using the same arguments,
 * so all node edits run on the UI thread. Most updaters make two passes: they remove child nodes
 * that match no item, then walk the data list in order and insert missing nodes at the item's list
 * position or append them. The paintTree field is set false during most bulk edits and set back to
 * true afterwards, and most updaters run only while their grid view's UpdateTree flag is set.
 */
using System.Net.Sockets;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Reflection;
using GlassButton;


using StackExchange.Redis;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        #region Multi-Threaded Update Region

        /// <summary>
        /// Runs the per-group overload once for each group in Tables.RCPButtonGroupList, in list
        /// order; with an empty list nothing happens.
        /// </summary>
        public void UpdateTreeListRCPMacroDefinitionNames()
        {
            foreach (RCPButtonGroup btnGroup in Tables.RCPButtonGroupList)
            {
                UpdateTreeListRCPMacroDefinitionNames(btnGroup);
            }
        }

        /// <summary>
        /// Has the same signature as the method below, so BeginInvoke can post the call back to the
        /// UI thread with the node as its one argument.
        /// </summary>
        delegate void UpdateTreeListGPIInputValuesDelegate(TreeNode parentGPIUnitNode);
        /// <summary>
        /// Rebuilds the input children of one GPI unit node. The node's text is the lookup key: the
        /// device tables are tried in a fixed order and the first table holding the key supplies
        /// the device. Virtual GPI ports over TCP/IP or serial instead take the interface unit of
        /// the GPIOutputUnit with that name. If nothing is found, the node is left as it is.
        /// </summary>
        private void UpdateTreeListGPIInputValues(TreeNode parentGPIUnitNode)
        {
            ParallelInterfaceDevice               extendedPort = null;
            // On the UI thread the tree is edited directly; otherwise the else branch posts the
            // same call back and returns at once.
            if (mainFormControl.InvokeRequired == false)
            {
                if (parentGPIUnitNode != null)
                {
                    // A name present in several tables resolves to the first of them in this
                    // chain, so the order of these checks decides which device is used.
                    if (uniqueIDPKTables.interfaceDevice4211.ContainsKey(parentGPIUnitNode.Text))
                    {
                        extendedPort = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDevice4211[parentGPIUnitNode.Text];
                    }
                    else if (uniqueIDPKTables.interfaceDevice4212.ContainsKey(parentGPIUnitNode.Text))
                    {
                        extendedPort = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDevice4212[parentGPIUnitNode.Text];
                    }
                    else if (uniqueIDPKTables.interfaceDeviceRCP.ContainsKey(parentGPIUnitNode.Text))
                    {
                        extendedPort = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceRCP[parentGPIUnitNode.Text];
                    }
                    else if (uniqueIDPKTables.interfaceDeviceEmberPlus.ContainsKey(parentGPIUnitNode.Text))
                    {
                        extendedPort = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceEmberPlus[parentGPIUnitNode.Text];
                    }
                    else if (uniqueIDPKTables.interfaceDeviceGrassValleyLDK.ContainsKey(parentGPIUnitNode.Text))
                    {
                        extendedPort = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceGrassValleyLDK[parentGPIUnitNode.Text];
                    }
                    else if (uniqueIDPKTables.interfaceDeviceModbusRtu.ContainsKey(parentGPIUnitNode.Text))
                    {
                        extendedPort = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceModbusRtu[parentGPIUnitNode.Text];
                    }
                    else if (uniqueIDPKTables.interfaceDeviceModbusAscii.ContainsKey(parentGPIUnitNode.Text))
                    {
                        extendedPort = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceModbusAscii[parentGPIUnitNode.Text];
                    }
                    else if (uniqueIDPKTables.interfaceDeviceFuture.ContainsKey(parentGPIUnitNode.Text))
                    {
                        extendedPort = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceFuture[parentGPIUnitNode.Text];
                    }
                    else if (PortDeviceList.GetPortDevice(parentGPIUnitNode.Text, PortDeviceType.VIRTUAL_GPI_TCPIP) != null ||
                            PortDeviceList.GetPortDevice(parentGPIUnitNode.Text, PortDeviceType.VIRTUAL_GPI_SERIAL) != null)
                    {
                        GPIOutputUnit vgo;
                        vgo = Tables.GetGPIOutputUnit(parentGPIUnitNode.Text);
                        if(vgo != null)
                        {
                            extendedPort = vgo.InterfaceUnit;
                        }
                    }

                    if (extendedPort != null)
                    {
                        // The expanded state is saved before the node is collapsed and cleared,
                        // and is restored further down, so a user who had the unit open still sees
                        // it open after the rebuild.
                        bool expanded= parentGPIUnitNode.IsExpanded;

                        paintTree = false;
                        parentGPIUnitNode.Collapse();

                        // All old children are dropped before the rebuild. If Port is null below,
                        // the node is left with no children at all.
                        parentGPIUnitNode.Nodes.Clear();

                        string portName = extendedPort.PortName;
                        if (extendedPort.Port != null)      // GPI
                        {
                            int rowNum;
                            int logicalRowNum;
                            string name;

                            // rowNum walks the physical address range from MinAddressRange to
                            // MaxAddressRange inclusive. logicalRowNum starts at LogicalMinRange
                            // and moves in step with it, so both always differ by the same offset.
                            rowNum = extendedPort.MinAddressRange;
                            logicalRowNum = extendedPort.LogicalMinRange;

                            while (rowNum <= extendedPort.MaxAddressRange)
                            {
                                // When the port's GPIBaseAddress is not numeric, this row gets no
                                // node. Both counters still advance, so later rows keep their
                                // numbering.
                                if (extendedPort.Port != null && Utils.IsNumeric(extendedPort.Port.GPIBaseAddress))
                                {
                                    int baseAddress = Convert.ToInt32(extendedPort.Port.GPIBaseAddress);
                                    // gpiNum is the zero-based offset of this row from the device
                                    // Address. For example, Address 17 with rowNum 19 gives gpiNum
                                    // 2, which is shown as "Input 3".
                                    int gpiNum = rowNum - Convert.ToInt32(extendedPort.Address);
                                    // With GPIInputBeginAtZero set, the logical number is used as
                                    // it is; otherwise one is subtracted. For example,
                                    // logicalRowNum 5 shows as 5 or as 4.
                                    int logGpiNum = logicalRowNum - (Config.GPIInputBeginAtZero ? 0 : 1);
                                    // This default label, such as "4 - (Input 3)", is used when no
                                    // input definition names this input.
                                    name = logGpiNum + " - (Input " + (gpiNum + 1) + ")";

                                    // A definition's Value is compared as a string with the
                                    // one-based input number, so "3" matches input 3 but "03" does
                                    // not. The first match puts its Name into the label.
                                    foreach (GPIInputDefinition def in extendedPort.GPIInputDefTable)
                                    {
                                        if (def.Value == (gpiNum + 1).ToString())
                                        {
                                            name = logGpiNum + " - " + def.Name + " (Input " + (gpiNum + 1) + ")";
                                            break;
                                        }
                                    }


                                    //update GPIInputDefinition offset address
                                    foreach (GPIInputDefinition def in extendedPort.GPIInputDefTable)
                                    {
                                        // Every definition's Address is rewritten as device
                                        // Address + Value - 1. For example, Address 17 and Value
                                        // "3" give "19". A non-numeric Value makes Convert.ToInt32
                                        // throw here.
                                        def.Address = (Convert.ToInt32(extendedPort.Address) + Convert.ToInt32(def.Value) - 1).ToString();
                                    }

                                    // The node key comes from NodeName.Generate over
                                    // MakeGPIInputFormat(portName, logicalRowNum - 1 - base,
                                    // logicalRowNum). With base 0 and logicalRowNum 5, the second
                                    // argument is 4. The Tag keeps the physical address rowNum.
                                    TreeNode newNode = parentGPIUnitNode.Nodes.Add(NodeName.Generate("ParallelInputs", "GPIInput", Utils.MakeGPIInputFormat(portName, logicalRowNum - 1 - Convert.ToInt32(extendedPort.Port.GPIBaseAddress), logicalRowNum)), name);
                                    newNode.Tag = rowNum;
                                }

                                ++rowNum;
                                ++logicalRowNum;
                            }

                        }
                        // Restores the expansion saved before the rebuild.
                        if (expanded == true)
                        {
                            parentGPIUnitNode.Expand();
                        }
                        paintTree = true;
                    }  // End if updatedDevice != null
                }  // End if parentInterfaceUnit != null




            }
            else
            {
                // Posting is asynchronous: the caller returns before the rebuild has happened.
                mainFormControl.BeginInvoke(new UpdateTreeListGPIInputValuesDelegate(UpdateTreeListGPIInputValues), new object[] { parentGPIUnitNode });
            }
        }

        /// <summary>
        /// Brings the children of the GPI Outputs tree node into line with the data. Each row under
        /// it is matched by its text, first to a GPIOutputUnit and otherwise to a control panel,
        /// and its subnodes are synced to that unit's outputs or that panel's LEDs. Rows that match
        /// neither are left alone. Nothing happens unless GPIOutGridView.UpdateTree is set.
        /// </summary>
        public void UpdateTreeListGPIOutputNames()
        {
            if (GPIOutGridView.UpdateTree)  // GPI Outputs has been opened
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    paintTree = false;
                    TreeNode gpoTreeNode = GPIOutGridView.ParentTreeListNode;
                    GPIOutputUnit gpoUnit = null;
                    CPanel               panel;
                    string nodeName;
                    for (int row = 0; row < gpoTreeNode.Nodes.Count; ++row)
                    {
                        gpoUnit = Tables.GetGPIOutputUnit(gpoTreeNode.Nodes[row].Text);

                        // A GPIOutputUnit wins over a control panel with the same name, because
                        // the panel is looked up only when no unit is found.
                        if (gpoUnit != null) //X-Y Output
                        {
                            //remove node that do not exist anymore
                            for(int subRow = 0; subRow < gpoTreeNode.Nodes[row].Nodes.Count; ++subRow)
                            {
                                bool found = false;
                                foreach(GPIOutput gpo in gpoUnit.GPIOutput)
                                {
                                    if(gpoTreeNode.Nodes[row].Nodes[subRow].Text == gpo.Name)
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                if(!found)
                                {
                                    gpoTreeNode.Nodes[row].Nodes[subRow].Remove();
                                    --subRow;
                                }
                            }


                            //add/update node
                            for (int i = 0; i < gpoUnit.GPIOutput.Count; i++)
                            {
                                if (i < gpoTreeNode.Nodes[row].Nodes.Count)
                                {
                                    if (gpoTreeNode.Nodes[row].Nodes[i].Text != gpoUnit.GPIOutput[i].Name)
                                    {
                                        // The key joins the unit and output names with "::" under
                                        // the Hardware/GPIOUT prefix. The Tag holds the bare
                                        // output name.
                                        nodeName = NodeName.Generate("Hardware", "GPIOUT", gpoUnit.Name + "::" + gpoUnit.GPIOutput[i].Name);
                                        gpoTreeNode.Nodes[row].Nodes.Insert(i, nodeName, gpoUnit.GPIOutput[i].Name).Tag = gpoUnit.GPIOutput[i].Name;
                                    }
                                }
                                else
                                {
                                    // Past the end of the existing subnodes, outputs are appended
                                    // in list order.
                                    nodeName = NodeName.Generate("Hardware", "GPIOUT", gpoUnit.Name + "::" + gpoUnit.GPIOutput[i].Name);
                                    gpoTreeNode.Nodes[row].Nodes.Add(nodeName, gpoUnit.GPIOutput[i].Name).Tag = gpoUnit.GPIOutput[i].Name;
                                }
                            }
                        }
                        else if ((panel = Tables.GetControlPanel(gpoTreeNode.Nodes[row].Text)) != null) //CPanel
                        {
                            //remove node that do not exist anymore
                            for (int subRow = 0; subRow < gpoTreeNode.Nodes[row].Nodes.Count; ++subRow)
                            {
                                bool found = false;
                                foreach (CPanelLED led in panel.PanelLEDs)
                                {
                                    if (gpoTreeNode.Nodes[row].Nodes[subRow].Text == led.Name)
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    gpoTreeNode.Nodes[row].Nodes[subRow].Remove();
                                    --subRow;
                                }
                            }

                            //add/update node
                            for (int i = 0; i < panel.PanelLEDs.Count; i++)
                            {
                                if (i < gpoTreeNode.Nodes[row].Nodes.Count)
                                {
                                    if (gpoTreeNode.Nodes[row].Nodes[i].Text != panel.PanelLEDs[i].Name)
                                    {
                                        nodeName = NodeName.Generate("Hardware", "CPanelLED", panel.Name + "::" + panel.PanelLEDs[i].Name);
                                        gpoTreeNode.Nodes[row].Nodes.Insert(i, nodeName, panel.PanelLEDs[i].Name).Tag = panel.PanelLEDs[i].Name;
                                    }
                                }
                                else
                                {
                                    nodeName = NodeName.Generate("Hardware", "CPanelLED", panel.Name + "::" + panel.PanelLEDs[i].Name);
                                    gpoTreeNode.Nodes[row].Nodes.Add(nodeName, panel.PanelLEDs[i].Name).Tag = panel.PanelLEDs[i].Name;
                                }
                            }
                        }

                    }
                    paintTree = true;
                }
                else
                {
                    // Posted with no arguments, because the method reads everything it needs from
                    // GPIOutGridView and Tables.
                    mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListGPIOutputNames));
                }
            }
        }

        /// <summary>
        /// Syncs the Source Mapping children with Tables.inputDefinitionList. Nodes whose text is
        /// not a key in uniqueIDPKTables.inputDefinitions, or whose key maps to null, are removed.
        /// Missing definitions are then inserted at their list index. Nothing happens unless
        /// inputDefnGridView.UpdateTree is set.
        /// </summary>
        public void UpdateTreeListInputDefinitionNames()
        {
            if (inputDefnGridView.UpdateTree)  // Source Mapping has been opened
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    paintTree = false;
                    for (int i = 0; i < inputDefnGridView.ParentTreeListNode.Nodes.Count; i++)
                    {
                        TreeNode inputDefNode = inputDefnGridView.ParentTreeListNode.Nodes[i];
                        if (!uniqueIDPKTables.inputDefinitions.ContainsKey(inputDefNode.Text) || uniqueIDPKTables.inputDefinitions[inputDefNode.Text] == null)
                        {
                            inputDefnGridView.ParentTreeListNode.Nodes.Remove(inputDefNode);
                            // Steps i back after a removal so the sibling that moved into slot i
                            // is still checked.
                            --i;
                        }
                    }

                    for (int i = 0; i < Tables.inputDefinitionList.Count; i++)
                    {
                        string inputDefNodeName = NodeName.Generate("Signals&Sources", "InputDefinition", Tables.inputDefinitionList[i].Name);

                        if (i < inputDefnGridView.ParentTreeListNode.Nodes.Count)
                        {
                            // Alignment compares node keys, not displayed text. A key mismatch at
                            // position i inserts the definition there and pushes the existing node
                            // down one slot.
                            if (inputDefnGridView.ParentTreeListNode.Nodes[i].Name != inputDefNodeName)
                            {
                                inputDefnGridView.ParentTreeListNode.Nodes.Insert(i, inputDefNodeName, Tables.inputDefinitionList[i].Name);
                            }
                        }
                        else
                        {
                            // Once i passes the existing children, the remaining definitions are
                            // appended in order.
                            inputDefnGridView.ParentTreeListNode.Nodes.Add(inputDefNodeName, Tables.inputDefinitionList[i].Name);
                        }
                    }
                    paintTree = true;
                }
                else
                {
                    mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListInputDefinitionNames));
                }
            }
        }

        /// <summary>
        /// Syncs the root nodes of expressionTree that follow "globalControlNode" with
        /// Tables.extendedGlobalExpList. Nodes for tables that no longer exist are removed and
        /// unregistered as header nodes, and nodes for new named tables are inserted. The work is
        /// done only when globExpGridView.UpdateTree and AccessToTable are both set.
        /// </summary>
        public void UpdateTreeListExtendedGlobalExpressionTableNames()
        {
            if (globExpGridView.UpdateTree)         // Global Expressions have been changed
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    // The scan starts just after the control node itself, so that node is never
                    // checked or removed here.
                    int startIndex = expressionTree.Nodes["globalControlNode"].Index + 1;

                    ExtendedGlobalTable    tbl;
                    string              tableName = "";                        

                    if (globExpGridView.AccessToTable)
                    {
                        for (int i = startIndex; i < expressionTree.Nodes.Count; ++i)
                        {
                            TreeNode expressionNode = expressionTree.Nodes[i];

                            //remove non-existing tables
                            if (expressionNode.Name.StartsWith("globalControlNode:"))
                            {
                                tableName = expressionNode.Name.Substring(TALLY_AREAS_TAB);
                            }

                            tbl = Tables.GetExtendedGlobalTable(tableName);
                            if (tbl == null)
                            {
                                // The header registration is dropped before the node leaves the
                                // tree, and i is stepped back so the shifted sibling is still
                                // checked.
                                expressionTree.RemoveHeaderNode(expressionNode);
                                expressionTree.Nodes.Remove(expressionNode);
                                --i;
                            }
                        }

                        for (int i = 0; i < Tables.extendedGlobalExpList.Count; i++)
                        {
                            tbl = Tables.extendedGlobalExpList[i];
                            if (String.IsNullOrEmpty(tbl.Name) == false)
                            {
                                string globalTableNodeName = "globalControlNode" + ":" + tbl.Name;
                                // Tables with an empty name get no node and take no slot. A new
                                // table node goes at startIndex, which steps past the node of each
                                // named table, so root order follows table list order.
                                if (expressionTree.Nodes.ContainsKey(globalTableNodeName) == false )
                                {
                                    TreeNode treeNode = expressionTree.Nodes.Insert(startIndex, "globalControlNode:" + tbl.Name, Tables.extendedGlobalExpList[i].Name); ;
                                    expressionTree.AddHeaderNode(treeNode);
                                }
                                ++startIndex;
                            }
                        }
                    }
                    paintTree = true;
                }
                else
                {
                    mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListExtendedGlobalExpressionTableNames));
                }
            }
        }

        /// <summary>
        /// Syncs each table node's expression children with that table's
        /// globalExpressionTableEntries. Children whose expression can no longer be found are
        /// removed, and named entries without a node are inserted at their entry index. Nothing
        /// happens unless globExpGridView.UpdateTree is set.
        /// </summary>
        public void UpdateTreeListExtendedGlobalExpressions()
        {
            if (globExpGridView.UpdateTree)         // Global Expressions have been changed
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    paintTree = false;

                    // Unlike the table-name updater, the scan here starts at the control node
                    // itself. That node's name has no colon prefix, so it is looked up with
                    // tableName "".
                    int startIndex = expressionTree.Nodes["globalControlNode"].Index;

                    GlobalExpression              exp;
                    string                      nodeName;
                    string                      tableName = "";

                    if (expressionTree.Nodes.Count >= startIndex)
                    {
                        // Remove deleted expression nodes (that were not deleted by user explicitly)
                        for (int i = startIndex; i < expressionTree.Nodes.Count; i++)
                        {
                            TreeNode expressionNode = expressionTree.Nodes[i];

                            // tableName is reset to "" for nodes without the prefix, so a plain
                            // root node never borrows the previous table's name.
                            if (expressionNode.Name.StartsWith("globalControlNode:"))
                            {
                                tableName = expressionNode.Name.Substring(TALLY_AREAS_TAB);
                            }
                            else
                            {
                                tableName = "";
                            }

                            ExtendedGlobalTable  tbl = Tables.GetExtendedGlobalTable(tableName);

                            if (tbl != null)
                            {
                                // The table's entries are filtered before the removal pass, and
                                // the lookups in that pass go through the filtered-table accessor.
                                tbl.globalExpressionTableEntries.ApplyFilter();

                                for (int j = 0; j < expressionNode.Nodes.Count; j++)
                                {
                                    TreeNode globExpNode = expressionNode.Nodes[j];

                                    // NodeName.Read splits the node key, and its destNodeName part
                                    // is the expression name used for the lookup.
                                    exp = Tables.GetGlobalExpressionFromFilteredTable(NodeName.Read(globExpNode.Name).destNodeName);

                                    if (exp == null)
                                    {
                                        // Steps j back after a removal so the next child, now at
                                        // index j, is not skipped.
                                        expressionNode.Nodes.Remove(globExpNode);
                                        --j;
                                    }
                                }

                                // Entries with an empty name are skipped but still count in j. For
                                // example, entries [X,"",Z] insert a missing Z at index 2.
                                for (int j = 0; j < tbl.globalExpressionTableEntries.Count; j++)
                                {
                                    exp = tbl.globalExpressionTableEntries[j];

                                    if (String.IsNullOrEmpty(exp.Name) == false)
                                    {
                                        nodeName = NodeName.Generate("Expressions", "GlobalExpression", exp.Name);

                                        // Presence is checked by key anywhere among the children,
                                        // so a node that exists at another position is not added
                                        // twice.
                                        if (expressionNode.Nodes.ContainsKey(nodeName) == false)
                                        {
                                            expressionNode.Nodes.Insert(j, nodeName, exp.Name);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    paintTree = true;
                }
                else
                {
                    mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListExtendedGlobalExpressions));
                }
            }
        }

        #region TALLY AREAS

        /// <summary>
        /// Refreshes both tally area subtrees only while the layout tab is showing. Otherwise it
        /// only sets tallyTypeIOSpecPendingUpdate, so the refresh can be picked up later. Nothing
        /// happens while mainFormControl is null.
        /// </summary>
        public void UpdateTallyAreaTree()
        {
            if (mainFormControl != null)
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    if (areaSelectionTab.SelectedTab == layoutTabPage)
                    {
                        UpdateTreeListLegacyTallyAreaNames();
                        UpdateTreeListMultiCRTallyAreaNames();
                    }
                    else
                    {
                        tallyTypeIOSpecPendingUpdate = true;
                    }
                }
                else
                {
                    // Unlike most updaters, this one posts through the form's own BeginInvoke
                    // rather than through mainFormControl.
                    this.BeginInvoke(new MethodInvoker(UpdateTallyAreaTree));
                }
            }
        }


        /// <summary>
        /// Single control room areas live under TallyNode/singleCRNode. Both that node and
        /// TallyNode must exist, or the indexer returns null and the call fails.
        /// </summary>
        public void UpdateTreeListLegacyTallyAreaNames()
        {
            TreeNode parentTreeNode = layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"];
            UpdateTreeListTallyAreaNames(Tables.legacyTallyAreaList, parentTreeNode);
        }

        /// <summary>
        /// Multi control room areas live under TallyNode/multiCRNode and are synced from the
        /// multiCR list.
        /// </summary>
        public void UpdateTreeListMultiCRTallyAreaNames()
        {
            TreeNode parentTreeNode = layoutTree.Nodes["TallyNode"].Nodes["multiCRNode"];
            UpdateTreeListTallyAreaNames(Tables.multiCRTallyAreaList, parentTreeNode);
        }

        delegate void UpdateTreeListTallyAreaNamesDelegate(BindingList<TallyArea> tallyAreaDataSource, TreeNode parentTreeNode);
        /// <summary>
        /// Syncs the area nodes under one parent with a tally area list, then refreshes the tally
        /// types of every named area. Nothing happens unless tallyAreasListGridView.UpdateTree is
        /// set and mainFormControl is not null.
        /// </summary>
        private void UpdateTreeListTallyAreaNames(BindingList<TallyArea> tallyAreaDataSource, TreeNode parentTreeNode)
        {
            if (tallyAreasListGridView.UpdateTree)  // Tally Areas have changed
            {
                if (mainFormControl != null)
                {
                    if (mainFormControl.InvokeRequired == false)
                    {
                        //Remove non-existing nodes
                        for (int i = 0; i < parentTreeNode.Nodes.Count; ++i)
                        {
                            // An area node is kept when any area in the source has the same name
                            // as the node's text; otherwise its subtree is torn down.
                            if (tallyAreaDataSource.Any(a => a.Name == parentTreeNode.Nodes[i].Text) == false)
                            {
                                layoutTree.RemoveHeaderNode(parentTreeNode.Nodes[i]);

                                // The area's children are unregistered as header nodes and removed
                                // one at a time from index 0 until none are left. Only then is the
                                // area node itself removed.
                                while (parentTreeNode.Nodes[i].Nodes.Count > 0)
                                {
                                    layoutTree.RemoveHeaderNode(parentTreeNode.Nodes[i].Nodes[0]);
                                    parentTreeNode.Nodes[i].Nodes[0].Remove();
                                }

                                parentTreeNode.Nodes.RemoveAt(i);
                                // Steps i back because RemoveAt moved the next area node into slot
                                // i.
                                --i;
                            }
                        }

                        //Add new nodes and update node for tally types
                        for (int i = 0; i < tallyAreaDataSource.Count; i++)
                        {
                            TallyArea tallyArea = tallyAreaDataSource[i];

                            // Areas with an empty name get no node and no tally type refresh.
                            if (String.IsNullOrEmpty(tallyArea.Name) == false)
                            {
                                string areaNodeName = NodeName.Generate("Layout", "TallyArea", tallyArea.Name);

                                if (parentTreeNode.Nodes.ContainsKey(areaNodeName) == false)
                                {
                                    TreeNode areaTreeNode;
                                    // A missing area is inserted at its list index while that
                                    // index is inside the current children, and appended
                                    // otherwise. For example, with 2 children, the area at index 5
                                    // is appended.
                                    if (i < parentTreeNode.Nodes.Count)
                                    {
                                        areaTreeNode = parentTreeNode.Nodes.Insert(i, areaNodeName, tallyArea.Name);
                                    }
                                    else
                                    {
                                        areaTreeNode = parentTreeNode.Nodes.Add(areaNodeName, tallyArea.Name);
                                    }
                                    layoutTree.AddHeaderNode(areaTreeNode);
                                }

                                // Runs for every named area, whether its node already existed or
                                // was just added, so renamed or re-linked tally types are picked
                                // up.
                                UpdateTreeListTallyTypesForTallyArea(tallyArea);
                            }
                        }
                    }
                    else
                    {
                        mainFormControl.BeginInvoke(new UpdateTreeListTallyAreaNamesDelegate(UpdateTreeListTallyAreaNames), new object[] { tallyAreaDataSource, parentTreeNode });
                    }
                }
            }  // End if Tally Area box is open
        }

        delegate void UpdateTreeListTallyTypesForTallyAreaDelegate(TallyArea tallyArea);
        /// <summary>
        /// Syncs the tally type children of one area's node with
        /// tallyArea.GetAssociatedTallyTypes(). Nothing happens unless tallyAreaGridView.UpdateTree
        /// is set, which is a different grid from the area list gate. An area found in neither area
        /// list, or one with no node yet, is left alone.
        /// </summary>
        public void UpdateTreeListTallyTypesForTallyArea(TallyArea tallyArea)
        {
            if (tallyAreaGridView.UpdateTree)  // Tally Types have changed
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    TreeNode parentTreeNode = null;

                    if (Tables.legacyTallyAreaList.Contains(tallyArea))
                    {
                        parentTreeNode = layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"];
                    }
                    else if (Tables.multiCRTallyAreaList.Contains(tallyArea))
                    {
                        parentTreeNode = layoutTree.Nodes["TallyNode"].Nodes["multiCRNode"];
                    }

                    if (parentTreeNode != null)
                    {
                        string areaNodeName = NodeName.Generate("Layout", "TallyArea", tallyArea.Name);

                        // Find with false searches only the direct children of the parent, so an
                        // area key is never matched deeper in the tree.
                        TreeNode[] nodes = parentTreeNode.Nodes.Find(areaNodeName, false);
                        if( nodes.Length > 0 )
                        {
                            TreeNode areaTreeNode = nodes[0];

                            List<TallyType> tallyTypeList = tallyArea.GetAssociatedTallyTypes();

                            // Remove deleted nodes
                            for (int i = 0; i < areaTreeNode.Nodes.Count; i++)
                            {
                                bool isFound = false;
                                foreach (TallyType tt in tallyTypeList)
                                {
                                    if (tt.Name == areaTreeNode.Nodes[i].Text)
                                    {
                                        isFound = true;
                                        break;
                                    }
                                }
                                if (isFound == false)
                                {
                                    layoutTree.RemoveHeaderNode(areaTreeNode.Nodes[i]);
                                    areaTreeNode.Nodes[i].Remove();
                                    --i;
                                }
                            }

                            // Add new nodes
                            for (int i = 0; i < tallyTypeList.Count; i++)
                            {
                                // Type node keys join the area and type names with "::", so the
                                // same type under two areas gets two distinct keys.
                                areaNodeName = NodeName.Generate("Layout", "TallyType", tallyArea.Name + "::" + tallyTypeList[i].Name);

                                if (areaTreeNode.Nodes.ContainsKey(areaNodeName) == false)
                                {
                                    TreeNode newNode;

                                    // A missing type is inserted at its list position while that
                                    // position exists, and appended otherwise; each new node is
                                    // registered as a header.
                                    if ( i < areaTreeNode.Nodes.Count)
                                    {
                                        newNode = areaTreeNode.Nodes.Insert(i, areaNodeName, tallyTypeList[i].Name);
                                    }
                                    else
                                    {
                                        newNode = areaTreeNode.Nodes.Add(areaNodeName, tallyTypeList[i].Name);
                                    }
                                    

                                    layoutTree.AddHeaderNode(newNode);
                                }
                            }
                        }
                    }                        
                }
                else
                {
                    this.BeginInvoke(new UpdateTreeListTallyTypesForTallyAreaDelegate(UpdateTreeListTallyTypesForTallyArea), new object[] { tallyArea });
                }
            }  // End if Tally Area or Tally Area Individual Box open
        }

        delegate void UpdateTreeListTallyDestinationsForTallyAreaDelegate(TallyArea tallyArea, TallyType tallyType);
        /// <summary>
        /// Syncs the destination children of one area's tally type node with that type's
        /// _destinationList. This updater has no UpdateTree gate, and it does nothing if the area
        /// or type node cannot be found.
        /// </summary>
        public void UpdateTreeListTallyDestinations(TallyArea tallyArea, TallyType tallyType)
        {
            if (mainFormControl.InvokeRequired == false)
            {
                TreeNode parentTreeNode = null;

                if (Tables.legacyTallyAreaList.Contains(tallyArea))
                {
                    parentTreeNode = layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"];
                }
                else if (Tables.multiCRTallyAreaList.Contains(tallyArea))
                {
                    parentTreeNode = layoutTree.Nodes["TallyNode"].Nodes["multiCRNode"];
                }

                if (parentTreeNode != null)
                {
                    string areaNodeName = NodeName.Generate("Layout", "TallyArea", tallyArea.Name);

                    TreeNode[] nodes = parentTreeNode.Nodes.Find(areaNodeName, false);
                    if (nodes.Length > 0)
                    {

                        TreeNode areaTreeNode = nodes[0];

                        areaNodeName = NodeName.Generate("Layout", "TallyType", tallyArea.Name + "::" + tallyType.Name);
                        TreeNode[] ttNodes = areaTreeNode.Nodes.Find(areaNodeName, false);
                        if (ttNodes.Length > 0)
                        {

                            TreeNode ttNode = ttNodes[0];
                            // The destination list is read from the area's own tally type with the
                            // given name, not from the tallyType argument itself.
                            List<Destination> destList = tallyArea.GetTallyType(tallyType.Name)._destinationList;

                            // Remove deleted nodes
                            for (int i = 0; i < ttNode.Nodes.Count; i++)
                            {
                                bool isFound = false;
                                foreach (Destination dest in destList)
                                {
                                    // Null entries in the list never match, so a node is kept only
                                    // while some non-null destination carries its text.
                                    if (dest != null && dest.Name == ttNode.Nodes[i].Text)
                                    {
                                        isFound = true;
                                        break;
                                    }
                                }
                                if (isFound == false)
                                {
                                    ttNode.Nodes[i].Remove();
                                    --i;
                                }
                            }

                            // Add new nodes
                            for (int i = 0; i < destList.Count; i++)
                            {
                                // Null entries are skipped but still count in i. For example,
                                // [D1,null,D3] inserts a missing D3 at index 2, or appends it if
                                // fewer children exist.
                                if (destList[i] != null)
                                {
                                    // Destination keys carry only the destination name, without
                                    // the area or type prefix used by the parent nodes.
                                    areaNodeName = NodeName.Generate("Layout", "Destination", destList[i].Name);

                                    if (ttNode.Nodes.ContainsKey(areaNodeName) == false)
                                    {
                                        if (i < ttNode.Nodes.Count)
                                        {
                                            ttNode.Nodes.Insert(i, areaNodeName, destList[i].Name);
                                        }
                                        else
                                        {
                                            ttNode.Nodes.Add(areaNodeName, destList[i].Name);
                                        }
                                    }
                                }
                            }
                        }
                    }
                } 
            }
            else
            {
                this.BeginInvoke(new UpdateTreeListTallyDestinationsForTallyAreaDelegate(UpdateTreeListTallyDestinations), new object[] { tallyArea, tallyType });
            }
        }

        #endregion

        #region ROUTERS AND SWITCHERS


        delegate void UpdateTreeListResourceItemDelegate(ResourceItemIO item);
        /// <summary>
        /// Sets the icon of an input item's nodes in sourceSignalTree: ImageIndex 2 for re-entry
        /// inputs and 1 for all others. Items that are not inputs are ignored. The method walks the
        /// switcher and router list in order to find the root node holding the item's device.
        /// </summary>
        public void UpdateTreeListResourceInputIcon(ResourceItemIO item)
        {
            if (mainFormControl.InvokeRequired == false)
            {
                // Root nodes after DestinationsNode come in pairs, one pair per router level, per
                // router without levels, or per other device. The pair for the k-th block starts
                // at DestinationsNode.Index + 1 + 2k.
                int index = sourceSignalTree.Nodes["DestinationsNode"].Index + 1;

                if ((int)item.IOType == (int)ResourceItemType.INPUT)
                {
                    paintTree = false;
                    for (int i = 0; i < Tables.switcherRouterDeviceList.Count; i++)
                    {
                        // Devices with an empty name take no slot, so index does not advance for
                        // them.
                        if (Tables.switcherRouterDeviceList[i].Name != "")
                        {
                            TopologyObject switcherRouter = Tables.switcherRouterDeviceList[i];

                            if (Tables.switcherRouterDeviceList[i].GetDeviceType() == PortDeviceType.ROUTER)
                            {
                                // With FilterDADevice set, the router named Session.DADeviceName
                                // is skipped without advancing index, because it has no nodes in
                                // this tree.
                                if ( (Config.FilterDADevice == false ||
                                    ( Config.FilterDADevice && Tables.switcherRouterDeviceList[i].Name != Session.DADeviceName) ) )
                                {
                                    if (Tables.switcherRouterDeviceList[i].Levels.Count > 0)
                                    {
                                        List<string> levelList =  Tables.switcherRouterDeviceList[i].Levels.GetLevels();
                                        // Each level of a router uses its own pair of root nodes.
                                        // For example, with DestinationsNode at 3 and levels V and
                                        // A, V is at 4, A is at 6, and the next device is at 8.
                                        foreach (string level in levelList)
                                        {
                                            if (item.ResourceDevice.Level == level && item.ResourceDevice.ResourceDeviceObject == switcherRouter)
                                            {
                                                TreeNode parentNode = sourceSignalTree.Nodes[index];
                                                string areaNodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(switcherRouter.Name, level, item.Name, true));

                                                // Find with true searches all descendants of the
                                                // device's root node, and every node with the key
                                                // gets the icon.
                                                TreeNode[] nodes = parentNode.Nodes.Find(areaNodeName, true);
                                                if (nodes != null && nodes.Length > 0)
                                                {
                                                    foreach (TreeNode node in nodes)
                                                    {
                                                        node.ImageIndex = (ResourceItem.GetInputType(item.InputType) == ItemInputType.REENTRY) ? 2 : 1;
                                                    }
                                                }

                                                paintTree = true;
                                                // The method stops at the first block whose device
                                                // and level match. paintTree is set back before
                                                // returning.
                                                return;  // Done!
                                            }

                                            index += 2;
                                        }
                                    }
                                    else // Device has no levels
                                    {
                                        // A router without levels matches only items with an empty
                                        // level, and the router takes a single pair of root nodes.
                                        if (String.IsNullOrEmpty(item.ResourceDevice.Level) && item.ResourceDevice.ResourceDeviceObject == switcherRouter)
                                        {
                                            TreeNode parentNode = sourceSignalTree.Nodes[index];
                                            string areaNodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(switcherRouter.Name, "", item.Name, true));

                                            TreeNode[] nodes = parentNode.Nodes.Find(areaNodeName, true);
                                            if (nodes != null && nodes.Length > 0)
                                            {
                                                foreach (TreeNode node in nodes)
                                                {
                                                    node.ImageIndex = (ResourceItem.GetInputType(item.InputType) == ItemInputType.REENTRY) ? 2 : 1;
                                                }
                                            }

                                            paintTree = true;
                                            return;  // Done!
                                        }

                                        index += 2;
                                    }
                                }
                            }
                            else
                            {
                                // Switchers and other non-router devices match on the device
                                // object alone and build the key with an empty level.
                                if (item.ResourceDevice.ResourceDeviceObject == switcherRouter)
                                {
                                    TreeNode parentNode = sourceSignalTree.Nodes[index];
                                    string areaNodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(switcherRouter.Name, "", item.Name, true));

                                    TreeNode[] nodes = parentNode.Nodes.Find(areaNodeName, true);
                                    if (nodes != null && nodes.Length > 0)
                                    {
                                        foreach (TreeNode node in nodes)
                                        {
                                            node.ImageIndex = (ResourceItem.GetInputType(item.InputType) == ItemInputType.REENTRY) ? 2 : 1;
                                        }
                                    }
                                    paintTree = true;
                                    return;  // Done!
                                }

                                index += 2;
                            }
                        }
                    }
                    // Reached when no block matched; the tree is left unchanged apart from the
                    // flag.
                    paintTree = true;
                }
            }
            else
            {
                this.BeginInvoke(new UpdateTreeListResourceItemDelegate(UpdateTreeListResourceInputIcon), new object[] { item });
            }
        }

        /// <summary>
        /// Refreshes the displayed text of one router or switcher item. The device node for the
        /// item's device, level and direction is located, then its "Named Inputs Node" or "Named
        /// Outputs Node" child. The first child whose key holds the item's name is given the text
        /// from GetFallbackName(). Nothing happens if any step finds nothing.
        /// </summary>
        public void UpdateTreeListResourceItemDisplayedText(ResourceItemIO item)
        {
            string name = "";
            bool foundIONode = false;


            if (mainFormControl.InvokeRequired == false)
            {
                if (item != null && item.ResourceDevice != null)
                {
                    TreeNode    deviceNameNode = IOTreeLocateDeviceNameNode(item.ResourceDevice.ResourceDeviceObject, item.ResourceDevice.Level, (int)item.IOType == (int)ResourceItemType.INPUT ? IOTreeNodeType.INPUT_TYPE : IOTreeNodeType.OUTPUT_TYPE);
                    if (deviceNameNode != null)
                    {
                        // Finding the first direct child with the named-IO key for the item's
                        // direction replaces deviceNameNode with that child. Without such a child,
                        // foundIONode stays false and no text changes.
                        for (int i = 0; i < deviceNameNode.Nodes.Count; i++)
                        {
                            foundIONode = false;
                            if ((int)item.IOType == (int)ResourceItemType.INPUT && deviceNameNode.Nodes[i].Name == "Named Inputs Node")
                            {
                                deviceNameNode = deviceNameNode.Nodes[i];
                                foundIONode = true;
                                break;
                            }
                            else if (item.IOType == ResourceItemType.OUTPUT & deviceNameNode.Nodes[i].Name == "Named Outputs Node")
                            {
                                deviceNameNode = deviceNameNode.Nodes[i];
                                foundIONode = true;
                                break;
                            }
                        }
                    }

                    if (foundIONode == true)
                    {
                        paintTree = false;
                        for (int i = 0; i < deviceNameNode.Nodes.Count; i++)
                        {                            
                            // ReadSwitcherRouterIOName parses the IO name out of the node key into
                            // name and returns whether that worked. A node whose key cannot be
                            // parsed is skipped.
                            if (Utils.ReadSwitcherRouterIOName(NodeName.Read(deviceNameNode.Nodes[i].Name).destNodeName, ref name, false) && name == item.Name) 
                            {
                                string nodeNameText = item.GetFallbackName();

                                // The text is assigned only when it differs from the current text,
                                // and the loop stops at the first matching node.
                                if (deviceNameNode.Nodes[i].Text != nodeNameText)
                                {
                                    deviceNameNode.Nodes[i].Text = nodeNameText;
                                }
                                break;
                            }
                        }
                        paintTree = true;
                    }
                }
            }
            else
            {
                this.BeginInvoke(new UpdateTreeListResourceItemDelegate(UpdateTreeListResourceItemDisplayedText), new object[] { item });
            }
        }

        delegate void UpdateTreeListAllResourceItemsDelegate(TopologyObject rtr_swr, ResourceItemType ioType);
        /// <summary>
        /// Refreshes the displayed text of every named input or output of a router or switcher,
        /// level by level. A device without levels is handled as one level named "". For each
        /// level, the level's pkInputs or pkOutputs table, keyed by IO name, supplies each item's
        /// fallback name.
        /// </summary>
        public void UpdateTreeListResourceItemDisplayedText(TopologyObject rtr_swr, ResourceItemType ioType)
        {
            string name = "";
            bool foundIONode = false;


            if (mainFormControl.InvokeRequired == false)
            {
                if (rtr_swr != null)
                {
                    List<string> levelList;
                    if (rtr_swr.Levels.Count == 0) //Device has no levels
                    {
                        levelList = new List<string>();
                        levelList.Add("");
                    }
                    else
                    {
                        levelList = rtr_swr.Levels.GetLevels();
                    }
                    Hashtable ioHT;
                    foreach (string levelStr in levelList)
                    {
                        // Reset for each level, so a level whose device or named-IO node is
                        // missing is skipped without affecting the other levels.
                        foundIONode = false;
                        TreeNode deviceNameNode = IOTreeLocateDeviceNameNode(rtr_swr, levelStr, (int)ioType == (int)ResourceItemType.INPUT ? IOTreeNodeType.INPUT_TYPE : IOTreeNodeType.OUTPUT_TYPE);
                        if (deviceNameNode != null)
                        {
                            for (int i = 0; i < deviceNameNode.Nodes.Count; i++)
                            {
                                foundIONode = false;
                                if ((int)ioType == (int)ResourceItemType.INPUT && deviceNameNode.Nodes[i].Name == "Named Inputs Node")
                                {
                                    deviceNameNode = deviceNameNode.Nodes[i];
                                    foundIONode = true;
                                    break;
                                }
                                else if (ioType == ResourceItemType.OUTPUT & deviceNameNode.Nodes[i].Name == "Named Outputs Node")
                                {
                                    deviceNameNode = deviceNameNode.Nodes[i];
                                    foundIONode = true;
                                    break;
                                }
                            }
                        }

                        if (foundIONode == true)
                        {
                            paintTree = false;
                            ResourceDevice device = new ResourceDevice(rtr_swr, levelStr);
                            if ((int)ioType == (int)ResourceItemType.INPUT)
                            {
                                ioHT = rtr_swr[levelStr].pkInputs;
                            }
                            else
                            {
                                ioHT = rtr_swr[levelStr].pkOutputs;
                            }
                            for (int i = 0; i < deviceNameNode.Nodes.Count; i++)
                            {
                                // Only nodes whose parsed IO name is a key in the level's table
                                // are updated; the rest keep their text.
                                if (Utils.ReadSwitcherRouterIOName(NodeName.Read(deviceNameNode.Nodes[i].Name).destNodeName, ref name, false) && ioHT.ContainsKey(name))
                                {
                                    string nodeNameText = ((ResourceItemIO)ioHT[name]).GetFallbackName();

                                    if (deviceNameNode.Nodes[i].Text != nodeNameText)
                                    {
                                        deviceNameNode.Nodes[i].Text = nodeNameText;
                                    }
                                }
                            }
                            paintTree = true;
                        }
                    }
                }
            }
            else
            {
                this.BeginInvoke(new UpdateTreeListAllResourceItemsDelegate(UpdateTreeListResourceItemDisplayedText), new object[] { rtr_swr, ioType });
            }
        }

        /// <summary>
        /// Syncs the RCP button group children with Tables.RCPButtonGroupList, using the same
        /// passes as the input definition updater. Nodes whose text is not a key in
        /// uniqueIDPKTables.RCPButtonGroups, or maps to null, are removed. Groups whose key differs
        /// from the node at their index are then inserted there, and the rest are appended. Nothing
        /// happens unless RCPButtonGroupsGridView.UpdateTree is set.
        /// </summary>
        public void UpdateTreeListRCPButtonGroups()
        {
            if (RCPButtonGroupsGridView.UpdateTree)  // RCP Instances have changed
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    paintTree = false;

                    //Delete removed Instances
                    for (int i = 0; i < RCPButtonGroupsGridView.ParentTreeListNode.Nodes.Count; i++)
                    {
                        TreeNode destNode = RCPButtonGroupsGridView.ParentTreeListNode.Nodes[i];
                        if (!uniqueIDPKTables.RCPButtonGroups.ContainsKey(destNode.Text) || uniqueIDPKTables.RCPButtonGroups[destNode.Text] == null)
                        {
                            RCPButtonGroupsGridView.ParentTreeListNode.Nodes.Remove(destNode);
                            // Steps i back so the node that moved into slot i after the removal is
                            // still checked.
                            --i;
                        }
                    }

                    //Add/Update nodes
                    for (int i = 0; i < Tables.RCPButtonGroupList.Count; i++)
                    {
                        string nodeName = NodeName.Generate("Layout", "RCPButtonGroups", Tables.RCPButtonGroupList[i].Name);
                        if (i < RCPButtonGroupsGridView.ParentTreeListNode.Nodes.Count)
                        {
                            // Comparison is by node key. For example, groups [G1,G2] under nodes
                            // [G2] insert G1 at 0, and then G2 matches at index 1.
                            if (RCPButtonGroupsGridView.ParentTreeListNode.Nodes[i].Name != nodeName)
                            {
                                RCPButtonGroupsGridView.ParentTreeListNode.Nodes.Insert(i, nodeName, Tables.RCPButtonGroupList[i].Name);
                            }
                        }
                        else
                        {
                            RCPButtonGroupsGridView.ParentTreeListNode.Nodes.Add(nodeName, Tables.RCPButtonGroupList[i].Name);
                        }
                    }
                    paintTree = true;
                }
                else
                {
                    mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListRCPButtonGroups));
                }
            }
        }

        #endregion
        #endregion Multi-Threaded Update Region
    }
}

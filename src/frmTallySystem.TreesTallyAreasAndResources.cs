/*
 * Keeps the form's tree views in step with the in-memory tables: the GPI inputs of one unit, GPI
 * output and control panel LED names, input definitions, extended global expression tables and
 * their expressions, tally areas with their tally types and destinations, resource input icons and
 * names, and RCP button groups. Each updater called off the UI thread re-posts itself with
 * BeginInvoke and returns at once. On the UI thread most of them make two passes: first they drop
 * child nodes whose item is gone, then they walk the source list and insert or append the missing
 * nodes. Most of them also hold paintTree false while they edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using CSharpCustomTabControl;
using Newtonsoft.Json;
using StackExchange.Redis;
using TallyConsoleApplication.Properties;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Rebuilds the child nodes of one GPI unit node from scratch. The device is found by the
        /// node's Text. The lookup tries the interfaceDevice tables in the order written, from
        /// interfaceDevice4211 to interfaceDeviceFuture, then the virtual GPI ports, then the GPI
        /// output units. The first source that holds the key wins. If no source matches, the node
        /// is left as it is.
        /// </summary>
        private void UpdateTreeListGPIInputValues(TreeNode parentGPIUnitNode)
        {
            ParallelInterfaceDevice device = null;
            TreeNode tallyAddressNode;
            string gpi_name;
            // Work runs only on the UI thread. Other callers fall through to the BeginInvoke at
            // the end of the method.
            if (mainFormControl.InvokeRequired == false)
            {
                if (parentGPIUnitNode != null)
                {
                    if (uniqueIDPKTables.interfaceDevice4211.ContainsKey(parentGPIUnitNode.Text)) // GPI Unit this is a pk ref at moment
                        device = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDevice4211[parentGPIUnitNode.Text];
                    else if (uniqueIDPKTables.interfaceDevice4212.ContainsKey(parentGPIUnitNode.Text))
                        device = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDevice4212[parentGPIUnitNode.Text];
                    else if (uniqueIDPKTables.interfaceDeviceRCP.ContainsKey(parentGPIUnitNode.Text))
                        device = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceRCP[parentGPIUnitNode.Text];
                    else if (uniqueIDPKTables.interfaceDeviceEmberPlus.ContainsKey(parentGPIUnitNode.Text))
                        device = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceEmberPlus[parentGPIUnitNode.Text];
                    else if (uniqueIDPKTables.interfaceDeviceGrassValleyLDK.ContainsKey(parentGPIUnitNode.Text))
                        device = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceGrassValleyLDK[parentGPIUnitNode.Text];
                    else if (uniqueIDPKTables.interfaceDeviceModbusRtu.ContainsKey(parentGPIUnitNode.Text))
                        device = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceModbusRtu[parentGPIUnitNode.Text];
                    else if (uniqueIDPKTables.interfaceDeviceModbusAscii.ContainsKey(parentGPIUnitNode.Text))
                        device = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceModbusAscii[parentGPIUnitNode.Text];
                    else if (uniqueIDPKTables.interfaceDeviceFuture.ContainsKey(parentGPIUnitNode.Text))
                        device = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceFuture[parentGPIUnitNode.Text];
                    else if (PortDeviceList.GetVgpiPortDevice(parentGPIUnitNode.Text, PortDeviceType.VIRTUAL_GPI_TCPIP) != null || PortDeviceList.GetVgpiPortDevice(parentGPIUnitNode.Text, PortDeviceType.VIRTUAL_GPI_SERIAL) != null)
                        device = (ParallelInterfaceDevice)uniqueIDPKTables.interfaceDeviceVGPI[parentGPIUnitNode.Text];
                    else if (Tables.GetGPIOutputUnit(parentGPIUnitNode.Text) != null)
                        device = Tables.GetGPIOutputUnit(parentGPIUnitNode.Text).InterfaceUnit;
                    if (device != null)
                    {
                        // The expanded state is captured before Collapse so the node can be
                        // reopened after its children are replaced. Nodes.Clear drops every old
                        // input node, so no stale entry survives a rebuild.
                        bool nodeWasExpanded = parentGPIUnitNode.IsExpanded;
                        paintTree = false;
                        parentGPIUnitNode.Collapse();
                        parentGPIUnitNode.Nodes.Clear();

                        string portName = device.PortName;
                        // Without a Port the children stay cleared and the unit shows no inputs.
                        // Its expanded state is still restored below.
                        if (device.Port != null)                                // is a serial or tcp/ip port
                        {
                            // gpiAddress walks the physical address range and gpi walks the
                            // logical input number. Both advance together on every pass, including
                            // passes that add no node.
                            int gpiAddress = device.MinAddressRange;
                            int gpi = device.LogicalMinRange;

                            // The range is inclusive. MinAddressRange 5 and MaxAddressRange 8 give
                            // four passes, with gpi running from LogicalMinRange to
                            // LogicalMinRange + 3.
                            while (gpiAddress <= device.MaxAddressRange)                // ports can start and end mid module
                            {
                                // A node is added only when the port's GPIBaseAddress is numeric.
                                // Otherwise the pass adds nothing, but both counters still
                                // advance.
                                if (device.Port != null && Utils.IsNumeric(device.Port.GPIBaseAddress))
                                {
                                    int tableStart = Convert.ToInt32(device.Port.GPIBaseAddress);
                                    // input is the zero-based offset of this address from the
                                    // device's own Address, which must convert to an integer.
                                    // Address 4 and gpiAddress 6 give input 2, which is shown as
                                    // Input 3.
                                    int input = gpiAddress - Convert.ToInt32(device.Address);
                                    int display_gpi = gpi;
                                    // When GPIInputBeginAtZero is set, the displayed number is gpi
                                    // itself. Otherwise one is taken off, so gpi 10 is shown as 9.
                                    display_gpi -= Config.GPIInputBeginAtZero ? 0 : 1;
                                    // This is the default label used when no input definition
                                    // matches, for example "9 - (Input 3)".
                                    gpi_name = display_gpi + " - (Input " + (input + 1) + ")";
                                    // The first definition whose Value equals the one-based input
                                    // number supplies a name, giving "9 - <name> (Input 3)". Later
                                    // matches are ignored.
                                    foreach (GPIInputDefinition inDef in device.GPIInputDefTable)
                                    {
                                        if (inDef.Value == (input + 1).ToString())
                                        {
                                            gpi_name = display_gpi + " - " + inDef.Name + " (Input " + (input + 1) + ")";
                                            break;
                                        }
                                    }

                                    // Each definition's Address is set to device Address + Value -
                                    // 1, the absolute address of the input it names. Address 4
                                    // with Value "3" gives "6", the same value stored as the Tag
                                    // of the Input 3 node. Every Value must convert to an integer.
                                    foreach (GPIInputDefinition inDef in device.GPIInputDefTable)
                                    {
                                        inDef.Address = (Convert.ToInt32(device.Address) + Convert.ToInt32(inDef.Value) - 1).ToString();
                                    }

                                    // The key is built by NodeName.Generate from the port name,
                                    // the offset gpi - 1 - GPIBaseAddress, and gpi. For gpi 10 on
                                    // base 0 that passes 9 and 10. The label built above becomes
                                    // the node Text.
                                    tallyAddressNode = parentGPIUnitNode.Nodes.Add(NodeName.Generate("ParallelInputs", "GPIInput",
                                        Utils.MakeGPIInputFormat(portName, gpi - 1 - Convert.ToInt32(device.Port.GPIBaseAddress), gpi)), gpi_name);
                                    // The Tag holds the physical address, not the displayed
                                    // number.
                                    tallyAddressNode.Tag = gpiAddress;
                                }
                                gpiAddress++;
                                gpi++;
                            }
                        }
                        // The node is reopened only if it was open before the rebuild. paintTree
                        // is then set back to true.
                        if (nodeWasExpanded)
                            parentGPIUnitNode.Expand();
                        paintTree = true;
                    }
                }
            }
            else
            {
                // The same call is queued on mainFormControl with the same node, and this call
                // returns before the rebuild runs.
                mainFormControl.BeginInvoke(new UpdateTreeListGPIInputValuesDelegate(UpdateTreeListGPIInputValues), new object[] { parentGPIUnitNode });
            }
        }

        /// <summary>
        /// Syncs each GPI output unit or control panel node under GPIOutGridView.ParentTreeListNode
        /// with the names in its table entry. Nothing runs unless GPIOutGridView.UpdateTree is set
        /// and mainFormControl exists. Only second-level nodes are removed or added; the unit and
        /// panel nodes themselves stay.
        /// </summary>
        public void UpdateTreeListGPIOutputNames()
        {
            if (GPIOutGridView.UpdateTree && (mainFormControl != null))
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    paintTree = false;

                    TreeNode gpiOutListParentNode = GPIOutGridView.ParentTreeListNode;
                    GPIOutputUnit gpiOutputUnit = null;

                    // Remove any delete nodes
                    for (int i = 0; i < gpiOutListParentNode.Nodes.Count; i++)
                    {
                        // A top-level child is matched by Text to a GPI output unit first. It is
                        // matched to a control panel only when no unit has that name. A child that
                        // is neither is left untouched.
                        gpiOutputUnit = Tables.GetGPIOutputUnit(gpiOutListParentNode.Nodes[i].Text);
                        if (gpiOutputUnit != null)
                        {
                            for (int j = 0; j < gpiOutListParentNode.Nodes[i].Nodes.Count; j++)
                            {
                                // Output nodes are compared by Text with each output Name. A node
                                // with no matching output is removed, and j is stepped back so the
                                // node that slid into slot j is checked next.
                                bool gpiOutExistsInPackage = false;
                                foreach (GPIOutput gpiOutput in gpiOutputUnit.GPIOutput)
                                {
                                    if (gpiOutListParentNode.Nodes[i].Nodes[j].Text == gpiOutput.Name)
                                    {
                                        gpiOutExistsInPackage = true;
                                        break;
                                    }
                                }

                                if (!gpiOutExistsInPackage)
                                {
                                    gpiOutListParentNode.Nodes[i].Nodes[j].Remove();
                                    j--;
                                }
                            }

                            // In this positional pass, where the node at slot j does not show
                            // output j's name, a new node is inserted there; beyond the last node
                            // it is appended. With tree [A, C] and outputs [A, B, C], slot 0
                            // matches, B is inserted at 1, and slot 2 then holds C and matches,
                            // leaving [A, B, C].
                            for (int j = 0; j < gpiOutputUnit.GPIOutput.Count; j++)
                            {
                                if (j < gpiOutListParentNode.Nodes[i].Nodes.Count)
                                {
                                    if (gpiOutListParentNode.Nodes[i].Nodes[j].Text != gpiOutputUnit.GPIOutput[j].Name)
                                    {
                                        // The key joins the unit name and the output name with
                                        // "::". The Tag keeps the bare output name.
                                        TreeNode subGPINode = gpiOutListParentNode.Nodes[i].Nodes.Insert(j,
                                            NodeName.Generate("Hardware", "GPIOUT", gpiOutputUnit.Name + "::" + gpiOutputUnit.GPIOutput[j].Name),
                                            gpiOutputUnit.GPIOutput[j].Name);
                                        subGPINode.Tag = gpiOutputUnit.GPIOutput[j].Name;
                                    }
                                }
                                else
                                {
                                    TreeNode subGPINode = gpiOutListParentNode.Nodes[i].Nodes.Add(
                                        NodeName.Generate("Hardware", "GPIOUT", gpiOutputUnit.Name + "::" + gpiOutputUnit.GPIOutput[j].Name),
                                        gpiOutputUnit.GPIOutput[j].Name);
                                    subGPINode.Tag = gpiOutputUnit.GPIOutput[j].Name;
                                }
                            }
                        }
                        else
                        {
                            // A control panel's LEDs are handled as its outputs. They go through
                            // the same removal and positional passes, with keys of type
                            // "CPanelLED".
                            CPanel cPanel = Tables.GetControlPanel(gpiOutListParentNode.Nodes[i].Text);        // control panel is a gpi output
                            if (cPanel != null)
                            {
                                for (int j = 0; j < gpiOutListParentNode.Nodes[i].Nodes.Count; j++)
                                {
                                    bool gpiOutExistsInPackage = false;
                                    foreach (CPanelLED cPanelLED in cPanel.PanelLEDs)
                                    {
                                        if (gpiOutListParentNode.Nodes[i].Nodes[j].Text == cPanelLED.Name)
                                        {
                                            gpiOutExistsInPackage = true;
                                            break;
                                        }
                                    }

                                    if (!gpiOutExistsInPackage)
                                    {
                                        gpiOutListParentNode.Nodes[i].Nodes[j].Remove();
                                        j--;
                                    }
                                }

                                // This is the same slot-by-slot insert as for outputs. An LED
                                // whose name differs from the node at slot j is inserted there,
                                // and LEDs past the node count are appended, keyed by panel name +
                                // "::" + LED name.
                                for (int j = 0; j < cPanel.PanelLEDs.Count; j++)
                                {
                                    if (j < gpiOutListParentNode.Nodes[i].Nodes.Count)
                                    {
                                        if (gpiOutListParentNode.Nodes[i].Nodes[j].Text != cPanel.PanelLEDs[j].Name)
                                        {
                                            TreeNode subGPINode = gpiOutListParentNode.Nodes[i].Nodes.Insert(j,
                                                NodeName.Generate("Hardware", "CPanelLED", cPanel.Name + "::" + cPanel.PanelLEDs[j].Name),
                                                cPanel.PanelLEDs[j].Name);
                                            subGPINode.Tag = cPanel.PanelLEDs[j].Name;
                                        }
                                    }
                                    else
                                    {
                                        TreeNode subGPINode = gpiOutListParentNode.Nodes[i].Nodes.Add(
                                            NodeName.Generate("Hardware", "CPanelLED", cPanel.Name + "::" + cPanel.PanelLEDs[j].Name),
                                            cPanel.PanelLEDs[j].Name);
                                        subGPINode.Tag = cPanel.PanelLEDs[j].Name;
                                    }
                                }
                            }
                        }
                    }
                    paintTree = true;
                }
                else
                {
                    // The method re-queues itself through a MethodInvoker. The UpdateTree and
                    // mainFormControl checks run again when it executes.
                    mainFormControl.BeginInvoke(new MethodInvoker(delegate { UpdateTreeListGPIOutputNames(); }));
                }
            }
        }

        /// <summary>
        /// Syncs the input definition nodes under inputDefnGridView.ParentTreeListNode with
        /// Tables.inputDefinitionList. It runs only when inputDefnGridView.UpdateTree is set and
        /// mainFormControl is not null.
        /// </summary>
        public void UpdateTreeListInputDefinitionNames()
        {
            if (inputDefnGridView.UpdateTree && (mainFormControl != null))
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    paintTree = false;
                    for (int i = 0; i < inputDefnGridView.ParentTreeListNode.Nodes.Count; i++)
                    {
                        TreeNode inputDefnListNode = inputDefnGridView.ParentTreeListNode.Nodes[i];
                        // A node is removed when its Text is not a key of
                        // uniqueIDPKTables.inputDefinitions, or maps to null. i is stepped back so
                        // the node now at slot i is not skipped.
                        if (uniqueIDPKTables.inputDefinitions.ContainsKey(inputDefnListNode.Text) == false || uniqueIDPKTables.inputDefinitions[inputDefnListNode.Text] == null)
                        {
                            inputDefnGridView.ParentTreeListNode.Nodes.Remove(inputDefnListNode);
                            i--;
                        }
                    }

                    for (int i = 0; i < Tables.inputDefinitionList.Count; i++)
                    {
                        // The positional pass compares node keys (Name) rather than Text. Where
                        // the key at slot i differs from the generated key for definition i, a
                        // node is inserted at i; past the end it is appended. New nodes get no
                        // Tag.
                        string test = NodeName.Generate("Signals&Sources", "InputDefinition", Tables.inputDefinitionList[i].Name);
                        if (i < inputDefnGridView.ParentTreeListNode.Nodes.Count)
                        {
                            if (inputDefnGridView.ParentTreeListNode.Nodes[i].Name != test)
                            {
                                TreeNode x = inputDefnGridView.ParentTreeListNode.Nodes.Insert(i,
                                    NodeName.Generate("Signals&Sources", "InputDefinition", Tables.inputDefinitionList[i].Name),
                                    Tables.inputDefinitionList[i].Name);
                            }
                        }
                        else
                        {
                            TreeNode x = inputDefnGridView.ParentTreeListNode.Nodes.Add(
                                NodeName.Generate("Signals&Sources", "InputDefinition", Tables.inputDefinitionList[i].Name),
                                Tables.inputDefinitionList[i].Name);
                        }
                    }
                    paintTree = true;
                }
                else
                {
                    mainFormControl.BeginInvoke(new MethodInvoker(delegate { UpdateTreeListInputDefinitionNames(); }));
                }
            }
        }

        /// <summary>
        /// Keeps one top-level node in expressionTree for each named extended global table. These
        /// nodes sit after the "globalControlNode" node and are keyed "globalControlNode:" plus the
        /// table name. The method is gated on globExpGridView.UpdateTree and a non-null
        /// mainFormControl. Nodes change only when globExpGridView.AccessToTable is set.
        /// </summary>
        public void UpdateTreeListExtendedGlobalExpressionTableNames()
        {
            if (globExpGridView.UpdateTree && (mainFormControl != null))
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    // The "globalControlNode" node must exist at the top level, because the string
                    // indexer of TreeNodeCollection returns null for an unknown key. The first
                    // table slot is the node right after it, so a globals node at index 3 puts the
                    // first table node at 4.
                    int globalsNodeIndex = expressionTree.Nodes["globalControlNode"].Index + 1;
                    ExtendedGlobalTable tableName;
                    string area = "";
                    if (globExpGridView.AccessToTable)
                    {
                        for (int i = globalsNodeIndex; i < expressionTree.Nodes.Count; i++)             // +1 for new gpi switcher node
                        {
                            TreeNode gxtNode = expressionTree.Nodes[i];

                            // The area name is the part of the node Name starting at offset
                            // TALLY_AREAS_TAB. A node whose Name lacks the prefix is looked up
                            // with the area read before it in this walk.
                            if (gxtNode.Name.StartsWith("globalControlNode:"))
                            {
                                area = gxtNode.Name.Substring(TALLY_AREAS_TAB);
                            }

                            // A node whose area has no table is removed from the header list
                            // through RemoveHeaderNode and then from the tree. i is stepped back
                            // so the node that slides into slot i is still examined.
                            tableName = Tables.GetExtendedGlobalTable(area);
                            if (tableName == null)
                            {
                                expressionTree.RemoveHeaderNode(gxtNode);
                                expressionTree.Nodes.Remove(gxtNode);
                                i--;
                            }
                        }

                        for (int i = 0; i < Tables.extendedGlobalExpList.Count; i++)
                        {
                            tableName = Tables.extendedGlobalExpList[i];
                            // Tables with an empty name get no node and take no slot in the
                            // insert position below.
                            if (!string.IsNullOrEmpty(tableName.Name))
                            {
                                string test = $"globalControlNode:{tableName.Name}";
                                if (!expressionTree.Nodes.ContainsKey(test))
                                {
                                    // Inserting at globalsNodeIndex, which steps past the node of
                                    // each named table, places each table's node in list order
                                    // after the globals node. This is skipped when a node with
                                    // that key already exists anywhere at the top level.
                                    TreeNode x = expressionTree.Nodes.Insert(globalsNodeIndex, $"globalControlNode:{tableName.Name}", Tables.extendedGlobalExpList[i].Name);
                                    // Each inserted node is registered with AddHeaderNode, the
                                    // counterpart of the RemoveHeaderNode call made when a table
                                    // node is dropped above.
                                    expressionTree.AddHeaderNode(x);
                                }
                                globalsNodeIndex++;
                            }
                        }
                    }                    
                    // This method never clears paintTree before editing. It only sets it to true
                    // at the end, whether or not AccessToTable allowed any change.
                    paintTree = true;
                }
                else
                {
                    mainFormControl.BeginInvoke(new MethodInvoker(delegate { UpdateTreeListExtendedGlobalExpressionTableNames(); }));
                }
            }
        }

        /// <summary>
        /// Syncs the expression nodes under each extended global table node with that table's
        /// entries. It is gated like the table-name update. The walk starts at the
        /// "globalControlNode" node itself, not at the slot after it.
        /// </summary>
        public void UpdateTreeListExtendedGlobalExpressions()
        {
            if (globExpGridView.UpdateTree && (mainFormControl != null))
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    paintTree = false;
                    GlobalExpression glbExp;
                    string currentArea;
                    int rwGlobalListNode = expressionTree.Nodes["globalControlNode"].Index;
                    if (expressionTree.Nodes.Count >= rwGlobalListNode)
                    {
                        for (int i = rwGlobalListNode; i < expressionTree.Nodes.Count; i++)        // i node is the global control node
                        {
                            TreeNode glbNode = expressionTree.Nodes[i];
                            // Only names starting with "globalControlNode:" yield an area. Every
                            // other node from the start index on is looked up with an empty area,
                            // and any node whose table lookup returns null keeps its children
                            // unchanged.
                            if (glbNode.Name.StartsWith("globalControlNode:"))
                            {
                                currentArea = glbNode.Name.Substring(TALLY_AREAS_TAB);
                            }
                            else
                                currentArea = "";
                            ExtendedGlobalTable area = Tables.GetExtendedGlobalTable(currentArea);
                            if(area != null)
                            { 
                                // ApplyFilter runs on this area's entry list before any child is
                                // looked up. The GetGlobalExpressionFromFilteredTable calls below
                                // therefore all follow the filter call for this area.
                                area.globalExpressionTableEntries.ApplyFilter();
                                for (int j = 0; j < glbNode.Nodes.Count; j++)           // j node is a global expression
                                {
                                    TreeNode expTreeNode = glbNode.Nodes[j];
                                    // Each child is resolved by the destNodeName part of its key.
                                    // A child that does not resolve is removed, and j is stepped
                                    // back.
                                    glbExp = Tables.GetGlobalExpressionFromFilteredTable(NodeName.Read(expTreeNode.Name).destNodeName);
                                    if (glbExp == null)
                                    {
                                        glbNode.Nodes.Remove(expTreeNode);
                                        j--;
                                    }
                                }

                                // Named entries missing from the children are inserted at slot j.
                                // Existence is checked by key across all children, so a node
                                // already present elsewhere is not moved. Entries with an empty
                                // name get no node but still advance j.
                                for (int j = 0; j < area.globalExpressionTableEntries.Count; j++)           // j node is a global expression
                                {
                                    glbExp = area.globalExpressionTableEntries[j];
                                    if (!string.IsNullOrEmpty(glbExp.Name))
                                    {
                                        string test2 = NodeName.Generate("Expressions", "GlobalExpression", glbExp.Name);
                                        if (!glbNode.Nodes.ContainsKey(test2))
                                        {
                                            glbNode.Nodes.Insert(j, test2, glbExp.Name);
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
                    mainFormControl.BeginInvoke(new MethodInvoker(delegate { UpdateTreeListExtendedGlobalExpressions(); }));
                }
            }
        }

        /// <summary>
        /// Refreshes the legacy and multi-CR tally area lists only while layoutTabPage is the
        /// selected tab. Otherwise it only sets tallyTypeIOSpecPendingUpdate. Off the UI thread it
        /// re-queues through the form's own BeginInvoke rather than through mainFormControl.
        /// </summary>
        public void UpdateTallyAreaTree()
        {
            if (mainFormControl != null)
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    if (areaSelectionTab.SelectedTab == layoutTabPage)
                    {
                        // The legacy list is refreshed before the multi-CR list. Each call also
                        // refreshes the tally types of every named area in its list.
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
                    BeginInvoke(new MethodInvoker(delegate { UpdateTallyAreaTree(); }));
                }
            }
        }

        /// <summary>
        /// Points the shared routine at the "singleCRNode" child of "TallyNode" in layoutTree and
        /// at the legacy area list. Both nodes must exist.
        /// </summary>
        public void UpdateTreeListLegacyTallyAreaNames()
        {
            TreeNode singleCRNode = layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"];
            UpdateTreeListTallyAreaNames(Tables.legacyTallyAreaList, singleCRNode);
        }

        /// <summary>
        /// Works like the legacy version, using the "multiCRNode" child and
        /// Tables.multiCRTallyAreaList.
        /// </summary>
        public void UpdateTreeListMultiCRTallyAreaNames()
        {
            TreeNode multiCRNode = layoutTree.Nodes["TallyNode"].Nodes["multiCRNode"];
            UpdateTreeListTallyAreaNames(Tables.multiCRTallyAreaList, multiCRNode);
        }

        /// <summary>
        /// Shared by both tally area lists. It removes area nodes whose Text names no area in the
        /// list, adds nodes for named areas that lack one, and then refreshes the tally type
        /// children of every named area. It is gated on tallyAreasListGridView.UpdateTree and a
        /// non-null mainFormControl, and it leaves paintTree alone.
        /// </summary>
        private void UpdateTreeListTallyAreaNames(BindingList<TallyArea> tallyAreaDataSource, TreeNode parentTreeNode)
        {
            if (tallyAreasListGridView.UpdateTree && (mainFormControl != null))
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    for (int i = 0; i < parentTreeNode.Nodes.Count; i++)
                    {
                        if (tallyAreaDataSource.Any(a => a.Name == parentTreeNode.Nodes[i].Text) == false)
                        {
                            // The area node, and then each of its children, is passed to
                            // RemoveHeaderNode before leaving the tree, matching the AddHeaderNode
                            // calls made when areas and tally types were added. Children are taken
                            // from index 0 until none are left.
                            layoutTree.RemoveHeaderNode(parentTreeNode.Nodes[i]);
                            while (parentTreeNode.Nodes[i].Nodes.Count > 0)
                            {
                                layoutTree.RemoveHeaderNode(parentTreeNode.Nodes[i].Nodes[0]);
                                parentTreeNode.Nodes[i].Nodes[0].Remove();
                            }
                            // RemoveAt followed by i-- keeps the walk on the node that slid into
                            // slot i.
                            parentTreeNode.Nodes.RemoveAt(i);
                            i--;
                        }
                    }

                    for (int i = 0; i < tallyAreaDataSource.Count; i++)
                    {
                        TallyArea ta = tallyAreaDataSource[i];
                        // An area with an empty name gets no node but still uses up a list index
                        // i. A later area is therefore inserted at its list index, counted with
                        // the unnamed areas.
                        if (!string.IsNullOrEmpty(ta.Name))
                        {
                            string test = NodeName.Generate("Layout", "TallyArea", ta.Name);
                            // The existence check looks for the key among all children. An area
                            // that already has a node is left in place and not moved to slot i.
                            if (!parentTreeNode.Nodes.ContainsKey(test))
                            {
                                TreeNode x;
                                if (i < parentTreeNode.Nodes.Count)
                                {
                                    x = parentTreeNode.Nodes.Insert(i,
                                        NodeName.Generate("Layout", "TallyArea", ta.Name),
                                        ta.Name);
                                }
                                else
                                {
                                    x = parentTreeNode.Nodes.Add(
                                        NodeName.Generate("Layout", "TallyArea", ta.Name),
                                        ta.Name);
                                }
                                layoutTree.AddHeaderNode(x);
                            }

                            // This runs for every named area, whether its node is new or not.
                            // Tally type changes under areas that already had a node are therefore
                            // applied as well.
                            UpdateTreeListTallyTypesForTallyArea(ta);
                        }
                    }
                }
                else
                {
                    // The delegate re-queues the call with both the list and the parent node.
                    mainFormControl.BeginInvoke(new UpdateTreeListTallyAreaNamesDelegate(UpdateTreeListTallyAreaNames), new object[] { tallyAreaDataSource, parentTreeNode });
                }
            }
        }

        /// <summary>
        /// Syncs the tally type nodes under one area's node with
        /// tallyArea.GetAssociatedTallyTypes(). The parent group depends on whether the area is in
        /// the legacy list, checked first, or in the multi-CR list. An area in neither list, or
        /// whose node is not found, is ignored. The method is gated on tallyAreaGridView.UpdateTree
        /// and a non-null mainFormControl.
        /// </summary>
        public void UpdateTreeListTallyTypesForTallyArea(TallyArea tallyArea)
        {

            if (tallyAreaGridView.UpdateTree && (mainFormControl != null))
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

                    // Tally Area Node
                    if (parentTreeNode != null)
                    {

                        string ifNotNamedNode = NodeName.Generate("Layout", "TallyArea", tallyArea.Name);
                        // Find with false searches only the direct children of the group node, and
                        // the first match is used.
                        TreeNode[] searchNodes = parentTreeNode.Nodes.Find(ifNotNamedNode, false);
                        if (searchNodes.Length > 0)
                        {
                            TreeNode ourTallyAreaNode = searchNodes[0];
                            List<TallyType> tallyTypes = tallyArea.GetAssociatedTallyTypes();

                            // Removal compares node Text with the tally type names. Unmatched
                            // nodes are dropped from the header list and the tree, and j is
                            // stepped back.
                            for (int j = 0; j < ourTallyAreaNode.Nodes.Count; j++)
                            {
                                bool tallyTypeInTallyArea = false;
                                foreach (TallyType ty in tallyTypes)
                                {
                                    if (ty.Name == ourTallyAreaNode.Nodes[j].Text)
                                    {
                                        tallyTypeInTallyArea = true;
                                        break;
                                    }
                                }

                                if (!tallyTypeInTallyArea)
                                {
                                    layoutTree.RemoveHeaderNode(ourTallyAreaNode.Nodes[j]);
                                    ourTallyAreaNode.Nodes[j].Remove();
                                    j--;
                                }
                            }

                            for (int j = 0; j < tallyTypes.Count; j++)
                            {       // Tally Type
                                // Type keys join the area name and the type name with "::", so the
                                // same type under two areas gets distinct keys. A missing type is
                                // inserted at slot j or appended, and then registered with
                                // AddHeaderNode.
                                ifNotNamedNode = NodeName.Generate("Layout", "TallyType", tallyArea.Name + "::" + tallyTypes[j].Name);
                                if (!ourTallyAreaNode.Nodes.ContainsKey(ifNotNamedNode))
                                {
                                    TreeNode x;
                                    if (j < ourTallyAreaNode.Nodes.Count)
                                    {
                                        x = ourTallyAreaNode.Nodes.Insert(j,
                                            NodeName.Generate("Layout", "TallyType", tallyArea.Name + "::" + tallyTypes[j].Name),
                                            tallyTypes[j].Name);
                                    }
                                    else
                                    {
                                        x = ourTallyAreaNode.Nodes.Add(
                                            NodeName.Generate("Layout", "TallyType", tallyArea.Name + "::" + tallyTypes[j].Name),
                                            tallyTypes[j].Name);
                                    }
                                    layoutTree.AddHeaderNode(x);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The call is re-queued through the form's BeginInvoke with the same area.
                    BeginInvoke(new UpdateTreeListTallyTypesForTallyAreaDelegate(UpdateTreeListTallyTypesForTallyArea), new object[] { tallyArea });
                }
            }

        }

        /// <summary>
        /// Syncs the destination nodes under one tally type node with that type's _destinationList.
        /// It runs whenever called, with no UpdateTree gate. The area node is found in the legacy
        /// or multi-CR group as above, and the type node beneath it is found by its "Area::Type"
        /// key. If either node is missing, nothing changes.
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

                // Tally Area Node
                if (parentTreeNode != null)
                {

                    string nodeKey = NodeName.Generate("Layout", "TallyArea", tallyArea.Name);
                    TreeNode[] searchNodes = parentTreeNode.Nodes.Find(nodeKey, false);

                    if (searchNodes.Length != 0)
                    {
                        TreeNode ourTallyAreaNode = searchNodes[0];

                        nodeKey = NodeName.Generate("Layout", "TallyType", tallyArea.Name + "::" + tallyType.Name);
                        searchNodes = ourTallyAreaNode.Nodes.Find(nodeKey, false);                       // search for the tally type node

                        if (searchNodes.Length != 0)
                        {
                            // From here on, ourTallyAreaNode refers to the tally type node, not
                            // the area node.
                            ourTallyAreaNode = searchNodes[0];

                            for (int j = 0; j < ourTallyAreaNode.Nodes.Count; j++)
                            {       // Tally Type
                                bool destinationInTallyArea = false;
                                // Null entries in the destination list are skipped. A child whose
                                // Text names no destination is removed, and j is stepped back.
                                foreach (Destination destination in tallyArea.GetTallyType(tallyType.Name)._destinationList)
                                {
                                    if ((destination != null) && (destination.Name == ourTallyAreaNode.Nodes[j].Text))
                                    {
                                        destinationInTallyArea = true;
                                        break;
                                    }
                                }

                                if (!destinationInTallyArea)
                                {
                                    ourTallyAreaNode.Nodes[j].Remove();
                                    j--;
                                }
                            }

                            // The type is looked up by name through GetTallyType on every use in
                            // this loop. A destination key holds only the destination name, so it
                            // is unique only among the children of this type node. A missing
                            // destination is inserted at slot j or appended, and null entries
                            // advance j without adding a node.
                            for (int j = 0; j < tallyArea.GetTallyType(tallyType.Name)._destinationList.Count; j++)
                            {       // destination
                                if (tallyArea.GetTallyType(tallyType.Name)._destinationList[j] != null)
                                {
                                    nodeKey = NodeName.Generate("Layout", "Destination", tallyArea.GetTallyType(tallyType.Name)._destinationList[j].Name);

                                    if (!ourTallyAreaNode.Nodes.ContainsKey(nodeKey))
                                    {
                                        if (j < ourTallyAreaNode.Nodes.Count)
                                        {
                                            ourTallyAreaNode.Nodes.Insert(j,
                                                NodeName.Generate("Layout", "Destination", tallyArea.GetTallyType(tallyType.Name)._destinationList[j].Name),
                                                tallyArea.GetTallyType(tallyType.Name)._destinationList[j].Name);
                                        }
                                        else
                                        {
                                            ourTallyAreaNode.Nodes.Add(
                                                NodeName.Generate("Layout", "Destination", tallyArea.GetTallyType(tallyType.Name)._destinationList[j].Name),
                                                tallyArea.GetTallyType(tallyType.Name)._destinationList[j].Name);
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
                BeginInvoke(new UpdateTreeListTallyDestinationsForTallyAreaDelegate(UpdateTreeListTallyDestinations), new object[] { tallyArea, tallyType });
            }
        }

        /// <summary>
        /// Sets the image of an input resource item's nodes in sourceSignalTree to 2 when the
        /// item's input type is REENTRY and to 1 otherwise. Output items are ignored. The device's
        /// node is located by its position among the top-level nodes, not by its key.
        /// </summary>
        public void UpdateTreeListResourceInputIcon(ResourceItemIO item)
        {
            if (!mainFormControl.InvokeRequired)
            {
                // index starts at the top-level node right after "DestinationsNode". The loop
                // assumes that, from there, the tree holds two top-level nodes for each router
                // level, each unlevelled router and each other device, in the same order as
                // Tables.switcherRouterDeviceList. The first node of each pair is the one searched
                // for inputs.
                int index = sourceSignalTree.Nodes["DestinationsNode"].Index + 1;

                if (item.IOType == ResourceItemType.INPUT)
                {
                    paintTree = false;

                    for (int i = 0; i < Tables.switcherRouterDeviceList.Count; i++)
                    {
                        // A device with an empty name is skipped and takes no slots.
                        if (Tables.switcherRouterDeviceList[i].Name != "")
                        {
                            TopologyObject swrRtr = Tables.switcherRouterDeviceList[i];
                            if (Tables.switcherRouterDeviceList[i].GetDeviceType() == PortDeviceType.ROUTER)
                            {
                                // When Config.FilterDADevice is set, the device named
                                // Session.DADeviceName is skipped and takes no slots. When it is
                                // not set, every router counts.
                                if (!Config.FilterDADevice || Config.FilterDADevice && Tables.switcherRouterDeviceList[i].Name != Session.DADeviceName)
                                {
                                    if (Tables.switcherRouterDeviceList[i].Levels.Count > 0)
                                    {
                                        // For example, with "DestinationsNode" at 4, index starts
                                        // at 5. A first router with levels V and A owns slots 5
                                        // and 6 for V and slots 7 and 8 for A, so the next device
                                        // starts at 9.
                                        foreach (string levelName in Tables.switcherRouterDeviceList[i].Levels.GetLevels())
                                        {
                                            // A match needs both the item's level and its device
                                            // object. The nodes are then found with Find(key,
                                            // true), which searches the whole subtree of the slot
                                            // node. Every matching node gets the new image,
                                            // paintTree is restored, and the method returns
                                            // without looking at later devices.
                                            if (item.ResourceDevice.Level == levelName && item.ResourceDevice.ResourceDeviceObject == swrRtr)
                                            {
                                                TreeNode needingUpdatingNode = sourceSignalTree.Nodes[index];
                                                string ifNotNamedNode = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(swrRtr.Name, levelName, item.Name, true));
                                                TreeNode[] searchNodes = needingUpdatingNode.Nodes.Find(ifNotNamedNode, true);

                                                if ((searchNodes != null) && (searchNodes.Length > 0))
                                                {
                                                    foreach (TreeNode t in searchNodes)
                                                    {
                                                        t.ImageIndex = ResourceItem.GetInputType(item.InputType) == ItemInputType.REENTRY ? 2 : 1;
                                                    }
                                                }
                                                paintTree = true;
                                                return;
                                            }
                                            index += 2;
                                        }
                                    }
                                    else
                                    {
                                        // An unlevelled router matches only items whose Level is
                                        // null or empty. Its node name is built with an empty
                                        // level.
                                        if (string.IsNullOrEmpty(item.ResourceDevice.Level) && item.ResourceDevice.ResourceDeviceObject == swrRtr)
                                        {
                                            TreeNode needingUpdatingNode = sourceSignalTree.Nodes[index];
                                            string ifNotNamedNode = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(swrRtr.Name, "", item.Name, true));
                                            TreeNode[] searchNodes = needingUpdatingNode.Nodes.Find(ifNotNamedNode, true);

                                            if ((searchNodes != null) && (searchNodes.Length > 0))
                                            {
                                                foreach (TreeNode t in searchNodes)
                                                {
                                                    t.ImageIndex = ResourceItem.GetInputType(item.InputType) == ItemInputType.REENTRY ? 2 : 1;
                                                }
                                            }
                                            paintTree = true;
                                            return;
                                        }
                                        index += 2;       // there are 2 nodes for levels - inputsnode & outputsnode, add again for non levelled
                                    }
                                }
                            }
                            else
                            {   // other device types have no level
                                // Other device types match on the device object alone, and their
                                // node name is also built with an empty level.
                                if (item.ResourceDevice.ResourceDeviceObject == swrRtr)
                                {
                                    TreeNode needingUpdatingNode = sourceSignalTree.Nodes[index];
                                    string ifNotNamedNode = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(swrRtr.Name, "", item.Name, true));
                                    TreeNode[] searchNodes = needingUpdatingNode.Nodes.Find(ifNotNamedNode, true);

                                    if ((searchNodes != null) && (searchNodes.Length > 0))
                                    {
                                        foreach (TreeNode t in searchNodes)
                                        {
                                            t.ImageIndex = ResourceItem.GetInputType(item.InputType) == ItemInputType.REENTRY ? 2 : 1;
                                        }
                                    }
                                    paintTree = true;
                                    return;
                                }
                                index += 2;       // there are 2 nodes for levels - inputsnode & outputsnode, add again for non levelled
                            }
                        }
                    }
                    // This line is reached only when no device matched, so no node has changed.
                    paintTree = true;
                }
            }
            else
            {
                BeginInvoke(new UpdateTreeListResourceItemDelegate(UpdateTreeListResourceInputIcon), new object[] { item });
            }
        }

        /// <summary>
        /// Sets the Text of the node that names a single input or output item to the item's
        /// fallback name. IOTreeLocateDeviceNameNode finds the device's name node from the device
        /// object, the level and the direction. The item's node is then sought under that node's
        /// "Named Inputs Node" or "Named Outputs Node" child.
        /// </summary>
        public void UpdateTreeListResourceItemDisplayedText(ResourceItemIO item)
        {
            string tmp = "";
            bool foundIONode = false;
            if (!mainFormControl.InvokeRequired)
            {
                if (item != null && item.ResourceDevice != null)
                {
                    // Locate the switcher router by fallback name (even if DG delete has already deleted the name) and Level (Switcher Routers only)
                    TreeNode locatedDeviceNName = IOTreeLocateDeviceNameNode(item.ResourceDevice.ResourceDeviceObject, item.ResourceDevice.Level, item.IOType == ResourceItemType.INPUT ? IOTreeNodeType.INPUT : IOTreeNodeType.OUTPUT);

                    if (locatedDeviceNName != null)
                    {
                        // Locate the inputs node
                        for (int i = 0; i < locatedDeviceNName.Nodes.Count; i++)
                        {
                            foundIONode = false;
                            // The child is chosen by node Name to match the item's direction, and
                            // the first such child is used. If no such child exists, nothing
                            // changes.
                            if ((item.IOType == ResourceItemType.INPUT && locatedDeviceNName.Nodes[i].Name == "Named Inputs Node") ||
                                item.IOType == ResourceItemType.OUTPUT && locatedDeviceNName.Nodes[i].Name == "Named Outputs Node")
                            {
                                locatedDeviceNName = locatedDeviceNName.Nodes[i];
                                foundIONode = true;
                                break;
                            }
                        }
                    }

                    if (foundIONode)
                    {
                        paintTree = false;
                        for (int i = 0; i < locatedDeviceNName.Nodes.Count; i++)
                        {
                            // ReadSwitcherRouterIOName fills tmp from the destNodeName part of
                            // each child's key, and a child whose name cannot be read is passed
                            // over. Only the first child whose name equals item.Name is updated,
                            // and its Text is written only when it differs.
                            if (Utils.ReadSwitcherRouterIOName(NodeName.Read(locatedDeviceNName.Nodes[i].Name).destNodeName, ref tmp, false) && tmp == item.Name)
                            {
                                string fbName = item.GetFallbackName();
                                if (locatedDeviceNName.Nodes[i].Text != fbName)
                                {
                                    locatedDeviceNName.Nodes[i].Text = fbName;
                                }
                                break;
                            }
                        }
                        paintTree = true;
                    }
                }
            }
            else
                BeginInvoke(new UpdateTreeListResourceItemDelegate(UpdateTreeListResourceItemDisplayedText), new object[] { item });
        }

        /// <summary>
        /// This overload refreshes the Text of every named input or output node of a whole device,
        /// one level at a time. The fallback names come from that level's pkInputs or pkOutputs
        /// table.
        /// </summary>
        public void UpdateTreeListResourceItemDisplayedText(TopologyObject rtr_swr, ResourceItemType ioType)
        {
            string tmp = "";
            bool foundIONode = false;
            if (!mainFormControl.InvokeRequired)
            {
                if (rtr_swr != null)
                {
                    List<string> levels;
                    // An unlevelled device is handled as a single pass with an empty level.
                    if (rtr_swr.Levels.Count == 0)
                    {
                        levels = new List<string>();
                        levels.Add(""); // Need to pass String.empty for non switchers, as IoTreeNameGet below can receive level regardless
                    }
                    else
                        levels = rtr_swr.Levels.GetLevels();
                    Hashtable pkDATable;

                    foreach (string level in levels)
                    {
                        foundIONode = false;
                        // Locate the switcher router by fallback name (even if DG delete has already deleted the name) and Level (Switcher Routers only)
                        TreeNode locatedDeviceNName = IOTreeLocateDeviceNameNode(rtr_swr, level, ioType == ResourceItemType.INPUT ? IOTreeNodeType.INPUT : IOTreeNodeType.OUTPUT);
                        // Each level locates its own device name node and direction child, as in
                        // the single-item overload.
                        if (locatedDeviceNName != null)
                        {
                            for (int i = 0; i < locatedDeviceNName.Nodes.Count; i++)
                            {
                                foundIONode = false;
                                if ((ioType == ResourceItemType.INPUT && locatedDeviceNName.Nodes[i].Name == "Named Inputs Node") ||
                                    ioType == ResourceItemType.OUTPUT && locatedDeviceNName.Nodes[i].Name == "Named Outputs Node")
                                {
                                    locatedDeviceNName = locatedDeviceNName.Nodes[i];
                                    foundIONode = true;
                                    break;
                                }
                            }
                        }

                        // foundIONode is reset for each level and each child, so a level whose
                        // name node is missing or has no inputs or outputs child is skipped.
                        if (foundIONode)
                        {
                            paintTree = false;
                            ResourceDevice tempRsDev = new ResourceDevice(rtr_swr, level);
                            // The direction picks pkInputs or pkOutputs of rtr_swr[level]. That
                            // table is keyed by the I/O name read from each node, and each entry
                            // is cast to ResourceItemIO to get its fallback name.
                            if (ioType == ResourceItemType.INPUT)
                                pkDATable = rtr_swr[level].pkInputs;
                            else
                                pkDATable = rtr_swr[level].pkOutputs;
                            for (int i = 0; i < locatedDeviceNName.Nodes.Count; i++)
                            {
                                // A child whose name cannot be read, or whose name is not a key of
                                // the table, keeps its Text.
                                if (Utils.ReadSwitcherRouterIOName(NodeName.Read(locatedDeviceNName.Nodes[i].Name).destNodeName, ref tmp, false) && pkDATable.ContainsKey(tmp))
                                {
                                    string fbName = ((ResourceItemIO)pkDATable[tmp]).GetFallbackName();
                                    if (locatedDeviceNName.Nodes[i].Text != fbName)
                                    {
                                        locatedDeviceNName.Nodes[i].Text = fbName;
                                    }
                                }
                            }
                            paintTree = true;
                        }
                    }
                }
            }
            else
                BeginInvoke(new UpdateTreeListAllResourceItemsDelegate(UpdateTreeListResourceItemDisplayedText), new object[] { rtr_swr, ioType });
        }

        /// <summary>
        /// Syncs the RCP button group nodes under RCPButtonGroupsGridView.ParentTreeListNode with
        /// Tables.RCPButtonGroupList, using the same two passes as the input definitions. A node is
        /// removed when its Text is missing from uniqueIDPKTables.RCPButtonGroups or maps to null.
        /// Missing groups are then inserted by comparing keys at each position. The method is gated
        /// on RCPButtonGroupsGridView.UpdateTree and a non-null mainFormControl.
        /// </summary>
        public void UpdateTreeListRCPButtonGroups()
        {
            if (RCPButtonGroupsGridView.UpdateTree && (mainFormControl != null))
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    paintTree = false;
                    for (int i = 0; i < RCPButtonGroupsGridView.ParentTreeListNode.Nodes.Count; i++)
                    {
                        TreeNode rcpButtonGroupsListNode = RCPButtonGroupsGridView.ParentTreeListNode.Nodes[i];
                        // Calling i-- after Remove keeps the next node from being skipped.
                        if (uniqueIDPKTables.RCPButtonGroups.ContainsKey(rcpButtonGroupsListNode.Text) == false || uniqueIDPKTables.RCPButtonGroups[rcpButtonGroupsListNode.Text] == null)
                        {
                            RCPButtonGroupsGridView.ParentTreeListNode.Nodes.Remove(rcpButtonGroupsListNode);
                            i--;
                        }
                    }

                    for (int i = 0; i < Tables.RCPButtonGroupList.Count; i++)
                    {
                        // Keys are compared at slot i, and where they differ a node is inserted.
                        // Slots beyond the current node count are appended instead.
                        string test = NodeName.Generate("Layout", "RCPButtonGroups", Tables.RCPButtonGroupList[i].Name);
                        if (i < RCPButtonGroupsGridView.ParentTreeListNode.Nodes.Count)
                        {
                            if (RCPButtonGroupsGridView.ParentTreeListNode.Nodes[i].Name != test)
                            {
                                TreeNode x = RCPButtonGroupsGridView.ParentTreeListNode.Nodes.Insert(i,
                                    NodeName.Generate("Layout", "RCPButtonGroups", Tables.RCPButtonGroupList[i].Name),
                                    Tables.RCPButtonGroupList[i].Name);
                            }
                        }
                        else
                        {
                            TreeNode x = RCPButtonGroupsGridView.ParentTreeListNode.Nodes.Add(
                                NodeName.Generate("Layout", "RCPButtonGroups", Tables.RCPButtonGroupList[i].Name),
                                Tables.RCPButtonGroupList[i].Name);
                        }
                    }
                    paintTree = true;
                }
                else
                {
                    mainFormControl.BeginInvoke(new MethodInvoker(delegate { UpdateTreeListRCPButtonGroups(); }));
                }
            }
        }
	}
}

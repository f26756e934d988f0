/*
 * Keeps the form's tree views in step with the topology tables, and turns batches of changed
 * objects into scheduled messages for a TSI system. The tree half rebuilds the RCP button group
 * list in the layout tree. In the source signal tree it keeps a pair of top-level headers per
 * switcher or router device and level, " - Input Names" and " - Output Names". Each header holds
 * fixed range groups of 16 followed by a trailing "Named Inputs" or "Named Outputs" header, which
 * is always found as the last child. Several tree methods re-post themselves to the UI thread with
 * BeginInvoke, and edits run with paintTree cleared. The TSI half unpacks an Object[] of wrappers
 * or model objects per update kind and hands each one to tsi.scheduler, several first rebuilding
 * the shared base port address table.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Xml.XPath;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        /// <summary>
        /// Brings the layout tree's RCP button group children in line with the topology. It first
        /// drops children whose text no longer names a live entry in
        /// uniqueIDPKTables.RCPButtonGroups. It then walks Tables.RCPButtonGroupList so that child
        /// i carries the generated name of group i.
        /// </summary>
        public void UpdateTreeListRCPButtonGroupProperties()
        {
            //Get the root node in the tree for the RCPButtonGroupProperties node
            TreeNode rcpButtonGroupPropertiesNode = layoutTree.Nodes["RCPGroupPropNode"];

            // When called from another thread, the method is queued on the UI thread with
            // BeginInvoke and returns at once, so the caller gets no completion guarantee.
            if (mainFormControl.InvokeRequired)
            {
                mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListRCPButtonGroupProperties));
                return;
            }

            // paintTree is held false for the whole restructure and restored at the end.
            paintTree = false;

            //remove RCP button groups that have been removed in the topology
            for (int i = 0; i < rcpButtonGroupPropertiesNode.Nodes.Count; i++)
            {
                TreeNode node = rcpButtonGroupPropertiesNode.Nodes[i];
                // A child survives only when its Text is a key that maps to a non-null group; a
                // missing key and a null entry both count as removed.
                if (!uniqueIDPKTables.RCPButtonGroups.ContainsKey(node.Text) || uniqueIDPKTables.RCPButtonGroups[node.Text] == null)
                {
                    // The header registration is dropped before the node itself leaves the
                    // collection.
                    layoutTree.RemoveHeaderNode(node);
                    rcpButtonGroupPropertiesNode.Nodes.Remove(node);
                    // Stepping back one keeps the loop from skipping the node that slides into the
                    // freed index.
                    i--;
                }
            }

            //add RCP button groups in topology
            for (int groupIndex = 0; groupIndex < Tables.RCPButtonGroupList.Count; groupIndex++)
            {
                // Positions are compared by generated node name, while the removal pass above
                // compared by text.
                string nodeName = NodeName.Generate("Layout", "RCPButtonGroupProperties", Tables.RCPButtonGroupList[groupIndex].Name);
                if (groupIndex < rcpButtonGroupPropertiesNode.Nodes.Count)
                {
                    // A mismatch inserts rather than replaces, pushing the existing child down one
                    // slot. Example: list [A, B] with tree [B] inserts A at 0, giving [A, B], and
                    // index 1 then matches B with no change.
                    if (rcpButtonGroupPropertiesNode.Nodes[groupIndex].Name != nodeName)
                    {
                        TreeNode newTreeNode = rcpButtonGroupPropertiesNode.Nodes.Insert(groupIndex, nodeName, Tables.RCPButtonGroupList[groupIndex].Name);
                        layoutTree.AddHeaderNode(newTreeNode);
                    }
                }
                else
                {
                    // Groups beyond the current child count are appended in list order.
                    TreeNode newTreeNode = rcpButtonGroupPropertiesNode.Nodes.Add(nodeName, Tables.RCPButtonGroupList[groupIndex].Name);
                    layoutTree.AddHeaderNode(newTreeNode);
                }
            }

            paintTree = true;
        }

        /// <summary>
        /// Adds named items from a switcher or router level's resource list that have no node yet
        /// under the device's trailing named header. Tables.GetSwitcherRouterEntry resolves which
        /// device, level and direction own the list. The method returns quietly if the device, its
        /// port, its resource info or the device header in the tree is missing.
        /// </summary>
        private void AddNamedIONotInIOTree(BindingList<ResourceItemIO> resourceItemList)
        {
            if (this.InvokeRequired)
            {
                // The list rides in the delegate's argument array, so the UI-thread call sees the
                // same list instance.
                this.BeginInvoke(new NamedIONotInIOTreeDelegate(AddNamedIONotInIOTree), new object[] { resourceItemList });
                return;
            }

            TopologyObject device = null;
            string routerLevel = null;
            IOTreeNodeType ioType = IOTreeNodeType.INPUT;

            // The ioType from this lookup picks the input or output branch below; any other value
            // adds nothing.
            device = Tables.GetSwitcherRouterEntry(resourceItemList, out routerLevel, out ioType);

            if (device == null || device.Port == null)
                return;

            // The port's deviceInfo is cast directly, so an info object of another type would
            // throw InvalidCastException here rather than reach the null check.
            ResourceDeviceTemplate.ResourceDeviceInfo resourceDevice = (ResourceDeviceTemplate.ResourceDeviceInfo)device.Port.deviceInfo;

            if (resourceDevice == null)
                return;

            ResourceIO.GetResourceIOSpec(resourceDevice.DeviceID);
            TreeNode deviceRootNode = IOTreeLocateDeviceNameNode(device, routerLevel, ioType);
            if (deviceRootNode == null)
                return;

            paintTree = false;

            if (ioType == IOTreeNodeType.INPUT)
            {
                // The named header counts as present only as the last child named "Named Inputs
                // Node". When absent it is appended, which makes it the last child for the loop
                // below.
                if (deviceRootNode.LastNode == null || deviceRootNode.LastNode.Name != "Named Inputs Node")
                {
                    deviceRootNode.Nodes.Add("Named Inputs Node", "Named Inputs");
                    this.sourceSignalTree.AddHeaderNode(deviceRootNode.LastNode);
                }


                bool found;
                string destNodeName;
                // Iterates the device level's input list and compares each item's generated name
                // with the destNodeName read back from every existing named node. The scan is
                // linear for each item.
                foreach (ResourceItemIO resourceItemIO in device[routerLevel]._resourceItemInList)
                {
                    destNodeName = Utils.MakeSwitcherRouterName(device.Name, routerLevel, resourceItemIO.Name, true);
                    found = false;
                    for (int j = 0; j < deviceRootNode.LastNode.Nodes.Count; j++)
                    {
                        if (NodeName.Read(deviceRootNode.LastNode.Nodes[j].Name).destNodeName == destNodeName)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        // Because this now runs on the UI thread, AddNamedInputToTree adds
                        // directly without re-posting; it also skips items with an empty fallback
                        // name.
                        AddNamedInputToTree(device, routerLevel, resourceItemIO);
                    }
                }

            }
            else if (ioType == IOTreeNodeType.OUTPUT)
            {
                // Output branch, same as the input branch but keyed on the "Named Outputs Node"
                // header and the level's output list.
                if (deviceRootNode.LastNode == null || deviceRootNode.LastNode.Name != "Named Outputs Node")
                {
                    deviceRootNode.Nodes.Add("Named Outputs Node", "Named Outputs");
                    this.sourceSignalTree.AddHeaderNode(deviceRootNode.LastNode);
                }


                bool found;
                string destNodeName;
                foreach (ResourceItemIO resourceItemIO in device[routerLevel]._resourceItemOutList)
                {
                    destNodeName = Utils.MakeSwitcherRouterName(device.Name, routerLevel, resourceItemIO.Name, true);
                    found = false;
                    for (int j = 0; j < deviceRootNode.LastNode.Nodes.Count; j++)
                    {
                        if (NodeName.Read(deviceRootNode.LastNode.Nodes[j].Name).destNodeName == destNodeName)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        AddNamedOutputToTree(device, routerLevel, resourceItemIO);
                    }
                }

            }
            paintTree = true;
        }

        /// <summary>
        /// Deletes nodes under the trailing named header whose IO name no longer exists. A node is
        /// removed only when its destNodeName parses to an IO name that is absent from the device
        /// level's names. When the spec has a lookup table, the name must also be absent from that
        /// table. Nodes whose name does not parse are kept.
        /// </summary>
        private void RemoveNamedIOTreeItemsNotInResourceIOTable(BindingList<ResourceItemIO> resourceItemList)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new NamedIONotInIOTreeDelegate(RemoveNamedIOTreeItemsNotInResourceIOTable), new object[] { resourceItemList });
                return;
            }

            TopologyObject device = null;
            string routerLevel = null;
            IOTreeNodeType ioType = IOTreeNodeType.INPUT;
            string io_name = "";

            device = Tables.GetSwitcherRouterEntry(resourceItemList, out routerLevel, out ioType);

            if (device == null || device.Port == null)
                return;

            ResourceDeviceTemplate.ResourceDeviceInfo resourceDevice = (ResourceDeviceTemplate.ResourceDeviceInfo)device.Port.deviceInfo;

            if (resourceDevice == null)
                return;

            // The spec supplies the optional lookup tables that keep spec-defined names in the
            // tree.
            ResourceIO.ResourceIOSpec resourceIO = ResourceIO.GetResourceIOSpec(resourceDevice.DeviceID);
            TreeNode deviceRootNode = IOTreeLocateDeviceNameNode(device, routerLevel, ioType);

            if (deviceRootNode == null)
                return;

            paintTree = false;

            if (ioType == IOTreeNodeType.INPUT)
            {
                // Nothing is removed unless the last child is the Named Inputs header.
                if (deviceRootNode.LastNode != null && deviceRootNode.LastNode.Name == "Named Inputs Node")
                {
                    for (int j = 0; j < deviceRootNode.LastNode.Nodes.Count; j++)
                    {
                        NodeName.NodeNameStruct hndl = NodeName.Read(deviceRootNode.LastNode.Nodes[j].Name);
                        if (resourceIO.InputListLookupTable != null)
                        {
                            if (Utils.ReadSwitcherRouterIOName(hndl.destNodeName, out io_name, false) && !resourceIO.InputListLookupTable.Contains(io_name) && !device[routerLevel].ContainsInputName(io_name))
                            {
                                // RemoveAt plus j-- keeps the index on the node that moved into
                                // the removed slot.
                                deviceRootNode.LastNode.Nodes.RemoveAt(j);
                                j--;
                            }
                        }
                        else
                        {
                            if (Utils.ReadSwitcherRouterIOName(hndl.destNodeName, out io_name, false) && !device[routerLevel].ContainsInputName(io_name))
                            {
                                deviceRootNode.LastNode.Nodes.RemoveAt(j);
                                j--;
                            }
                        }
                    }
                }
            }
            else if (ioType == IOTreeNodeType.OUTPUT)
            {
                // Output branch, same rules against OutputListLookupTable and the level's output
                // names.
                if (deviceRootNode.LastNode != null && deviceRootNode.LastNode.Name == "Named Outputs Node")
                {
                    for (int j = 0; j < deviceRootNode.LastNode.Nodes.Count; j++)
                    {
                        NodeName.NodeNameStruct hndl = NodeName.Read(deviceRootNode.LastNode.Nodes[j].Name);
                        if (resourceIO.OutputListLookupTable != null)
                        {
                            if (Utils.ReadSwitcherRouterIOName(hndl.destNodeName, out io_name, false) && !resourceIO.OutputListLookupTable.Contains(io_name) && !device[routerLevel].ContainsOutputName(io_name))
                            {
                                deviceRootNode.LastNode.Nodes.RemoveAt(j);
                                j--;
                            }
                        }
                        else
                        {
                            if (Utils.ReadSwitcherRouterIOName(hndl.destNodeName, out io_name, false) && !device[routerLevel].ContainsOutputName(io_name))
                            {
                                deviceRootNode.LastNode.Nodes.RemoveAt(j);
                                j--;
                            }
                        }
                    }
                }
            }
            paintTree = true;
        }

        /// <summary>
        /// Rebuilds the input and output name trees of every switcher or router in
        /// Tables.switcherRouterDeviceList. For each level key, or a null level when the device has
        /// none, the fixed names are regenerated first. Named items from the level's input and
        /// output lists are then added back. The order matters: UpdateFixedResourceIONames clears
        /// every child, including the named header, so the additions must follow it.
        /// </summary>
        public void UpdateAllResourceItemNames()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(UpdateAllResourceItemNames));
                return;
            }

            //We are looping through all switcher router topology devices
            for (int i = 0; i < Tables.switcherRouterDeviceList.Count; i++)
            {
                if (Tables.switcherRouterDeviceList[i].Levels.Count > 0)
                {
                    foreach (string key in Tables.switcherRouterDeviceList[i].Levels.GetLevels())
                    {
                        UpdateFixedResourceIONames(Tables.switcherRouterDeviceList[i], key);
                        AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][key]._resourceItemInList);
                        AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][key]._resourceItemOutList);
                    }
                }
                else
                {
                    // A device without levels is addressed through the null level key; the header
                    // lookup then uses the device name with no " Level " suffix.
                    UpdateFixedResourceIONames(Tables.switcherRouterDeviceList[i], null);
                    AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][null]._resourceItemInList);
                    AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][null]._resourceItemOutList);
                }
            }
        }

        /// <summary>
        /// Clears and rebuilds the children of the device's input and output headers from the
        /// resource IO spec. It has no thread check of its own; its caller here already runs on the
        /// UI thread.
        /// </summary>
        private void UpdateFixedResourceIONames(TopologyObject device, string level)
        {
            paintTree = false;

            TreeNode parentNode;
            parentNode = IOTreeLocateDeviceNameNode(device, level, IOTreeNodeType.INPUT);
            if (parentNode != null)
            {
                // Removing index 0 until the header is empty unregisters each child header before
                // it goes, covering the range groups and the named header alike.
                while (parentNode.Nodes.Count > 0)
                {
                    this.sourceSignalTree.RemoveHeaderNode(parentNode.Nodes[0]);
                    parentNode.Nodes.RemoveAt(0);
                }
                AddFixedResourceInputs(device, level, parentNode);
            }

            parentNode = IOTreeLocateDeviceNameNode(device, level, IOTreeNodeType.OUTPUT);
            if (parentNode != null)
            {
                while (parentNode.Nodes.Count > 0)
                {
                    this.sourceSignalTree.RemoveHeaderNode(parentNode.Nodes[0]);
                    parentNode.Nodes.RemoveAt(0);
                }
                AddFixedResourceOutputs(device, level, parentNode);
            }

            paintTree = true;
        }

        /// <summary>
        /// Fills a device's input header from the spec's InputList. An entry matching the range
        /// pattern, like IN[1-32], expands into one node per number, grouped under headers of 16.
        /// Any other entry becomes a single node under the trailing Named Inputs header, labelled
        /// with the matching resource item's fallback name when one exists. The method returns
        /// without change for an unnamed device, a device that is neither router nor switcher, or a
        /// port device with no resource info.
        /// </summary>
        private void AddFixedResourceInputs(TopologyObject device, string level, TreeNode parentNode)
        {
            // The pattern requires a bracketed start-end digit range at the end of the entry, so
            // "IN[1-32]" matches and "Camera 1" does not.
            Regex contiguousMatrixExpr = new Regex(@"[a-zA-Z0-9]*[[0-9]+-[0-9]+]$");

            ArrayList inputList;
            int strStart, inputRangeBegin, inputRangeEnd;
            String[] ctlInputList;
            String prefix;
            TreeNode newNode;

            int numRows = 0;
            string rowString;
            string rangeEndString;

            if (device.Name == null || device.Name == "")
            {
                return;
            }

            PortDevice switcher = null;
            if (device.GetDeviceType() == PortDeviceType.ROUTER)
            {
                switcher = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.ROUTER);
            }
            else if (device.GetDeviceType() == PortDeviceType.SWITCHER)
            {
                switcher = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.SWITCHER);
            }
            else
            {
                return;
            }

            ResourceDeviceTemplate.ResourceDeviceInfo resourceDevice = null;
            if (switcher != null)
            {
                resourceDevice = (ResourceDeviceTemplate.ResourceDeviceInfo)switcher.deviceInfo;
                if (resourceDevice == null)
                {
                    return;
                }
            }
            else
            {
                return;
            }
            ResourceIO.ResourceIOSpec resourceIO = ResourceIO.GetResourceIOSpec(resourceDevice.DeviceID);

            //we are looping through all n by m rows that are supported
            //by the switcher (4x4,8x8,16x16 ...)
            if (resourceIO.InputList != null)
            {
                numRows = 1;
            }
            else if (resourceDevice.IODisplayFormat != null)
            {
                numRows = resourceDevice.IODisplayFormat.Count;
            }

            for (int j = 0; j < numRows; j++)
            {
                inputList = new ArrayList();

                if (resourceIO.InputList != null)
                {
                    foreach (string strIn in resourceIO.InputList)
                    {
                        inputList.Add(strIn);
                    }
                }

                // ToArray with typeof(String) requires every entry to be a string.
                ctlInputList = (String[])inputList.ToArray(typeof(String));
                for (int idx = 0; idx < ctlInputList.Length; idx++)
                {
                    if (ctlInputList[idx] != null)
                    {
                        if (contiguousMatrixExpr.IsMatch(ctlInputList[idx]))
                        {
                            // Worked example for "IN[1-32]": '[' is at 2 and '-' at 4. The prefix
                            // is "IN", the begin text is the one character after the bracket, "1",
                            // and the end text is the two characters between the hyphen and the
                            // closing bracket, "32".
                            strStart = ctlInputList[idx].IndexOf("[");
                            int divide = ctlInputList[idx].IndexOf("-");

                            prefix = ctlInputList[idx].Substring(0, strStart);
                            inputRangeBegin = Convert.ToInt32(ctlInputList[idx].Substring(strStart + 1, (divide - strStart - 1)));
                            inputRangeEnd = Convert.ToInt32(ctlInputList[idx].Substring(divide + 1, ctlInputList[idx].Length - divide - 2));

                            for (int input = inputRangeBegin; input <= inputRangeEnd; input++)
                            {
                                if (resourceIO.InputList == null)
                                {
                                    // Without a spec list the number goes through the row's
                                    // display format; with one it is written as a plain number.
                                    rowString = String.Format(resourceDevice.IODisplayFormat[j], input);
                                }
                                else
                                {
                                    rowString = input.ToString();
                                }

                                // add new input node headers
                                if ((input - inputRangeBegin) % 16 == 0)
                                {
                                    int m = input + 16 - 1 > inputRangeEnd ? inputRangeEnd : input + 16 - 1;

                                    if (resourceIO.InputList == null)
                                        rangeEndString = String.Format(resourceDevice.IODisplayFormat[j], m);
                                    else
                                        rangeEndString = m.ToString();

                                    string headerStr = "Inputs from " + prefix + rowString + " to " + prefix + rangeEndString;

                                    // The header text doubles as its key, so a header already
                                    // present is not inserted twice.
                                    if (!parentNode.Nodes.ContainsKey(headerStr))
                                    {
                                        // Inserting at the group index keeps the range headers
                                        // ahead of the Named Inputs header, which the named-item
                                        // code expects to be last.
                                        newNode = parentNode.Nodes.Insert((input - inputRangeBegin) / 16, headerStr, headerStr);
                                        this.sourceSignalTree.AddHeaderNode(newNode);
                                    }
                                }
                                String nodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(device.Name, level, prefix + rowString, true));
                                bool isReEntry = false;
                                // Re-entry inputs get image index 2 and ordinary inputs 1; outputs
                                // use 3 throughout.
                                if (resourceIO.ReEntryListLookupTable.ContainsKey(prefix + rowString))
                                    isReEntry = true;
                                // The node goes under the group header at (input - begin) / 16, so
                                // input 17 of a range starting at 1 lands under child 1. This
                                // relies on the range headers occupying the first children, in
                                // order.
                                parentNode.Nodes[(input - inputRangeBegin) / 16].Nodes.Add(nodeName, prefix + rowString, isReEntry ? 2 : 1);
                            }
                        }
                        else
                        {
                            TreeNode lastNode = parentNode.LastNode;
                            // The named header is created on first use and appended, so it stays
                            // the last child.
                            if (lastNode == null || lastNode.Name != "Named Inputs Node")
                            {
                                newNode = parentNode.Nodes.Add("Named Inputs Node", "Named Inputs");
                                this.sourceSignalTree.AddHeaderNode(newNode);
                            }

                            bool isReEntry = false;
                            if (resourceIO.ReEntryListLookupTable.ContainsKey(ctlInputList[idx]))
                                isReEntry = true;

                            // When the level has a resource item for this entry, its fallback name
                            // becomes the node text; otherwise the raw spec entry is shown.
                            ResourceItemIO resourceItemIO = Tables.GetResourceInputItem(device[level], ctlInputList[idx]);
                            String text;
                            if (resourceItemIO != null)
                            {
                                text = resourceItemIO.GetFallbackName();
                            }
                            else
                            {
                                text = ctlInputList[idx];
                            }
                            String nodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(device.Name, level, ctlInputList[idx], true));

                            parentNode.LastNode.Nodes.Add(nodeName, text, isReEntry ? 2 : 1);
                        }

                    }
                }
            }


        }

        /// <summary>
        /// Mirrors AddFixedResourceInputs for the output header. It uses OutputList,
        /// Tables.GetResourceOutputItem and "Outputs from" group headers, and gives every node
        /// image index 3 with no re-entry check.
        /// </summary>
        private void AddFixedResourceOutputs(TopologyObject device, string level, TreeNode parentNode)
        {
            Regex contiguousMatrixExpr = new Regex(@"[a-zA-Z0-9]*[[0-9]+-[0-9]+]$");

            ArrayList outputList;
            int strStart, outputRangeBegin, outputRangeEnd;
            String[] ctlOutputList;
            String prefix;
            TreeNode newNode;

            int numRows = 0;
            string rowString;
            string rangeEndString;

            if (device.Name == null || device.Name == "")
            {
                return;
            }

            PortDevice switcher = null;
            if (device.GetDeviceType() == PortDeviceType.ROUTER)
            {
                switcher = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.ROUTER);
            }
            else if (device.GetDeviceType() == PortDeviceType.SWITCHER)
            {
                switcher = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.SWITCHER);
            }
            else
            {
                return;
            }

            ResourceDeviceTemplate.ResourceDeviceInfo resourceDevice = null;
            if (switcher != null)
            {
                resourceDevice = (ResourceDeviceTemplate.ResourceDeviceInfo)switcher.deviceInfo;
                if (resourceDevice == null)
                {
                    return;
                }
            }
            else
            {
                return;
            }
            ResourceIO.ResourceIOSpec resourceIO = ResourceIO.GetResourceIOSpec(resourceDevice.DeviceID);

            //we are looping through all n by m rows that are supported
            //by the switcher (4x4,8x8,16x16 ...)
            if (resourceIO.OutputList != null)
            {
                numRows = 1;
            }
            else if (resourceDevice.IODisplayFormat != null)
            {
                numRows = resourceDevice.IODisplayFormat.Count;
            }

            for (int j = 0; j < numRows; j++)
            {
                outputList = new ArrayList();


                if (resourceIO.OutputList != null)
                {
                    foreach (string strOut in resourceIO.OutputList)
                    {
                        outputList.Add(strOut);
                    }
                }

                ctlOutputList = (String[])outputList.ToArray(typeof(String));
                for (int idx = 0; idx < ctlOutputList.Length; idx++)
                {
                    if (ctlOutputList[idx] != null)
                    {
                        if (contiguousMatrixExpr.IsMatch(ctlOutputList[idx]))
                        {
                            strStart = ctlOutputList[idx].IndexOf("[");
                            int divide = ctlOutputList[idx].IndexOf("-");

                            prefix = ctlOutputList[idx].Substring(0, strStart);
                            outputRangeBegin = Convert.ToInt32(ctlOutputList[idx].Substring(strStart + 1, (divide - strStart - 1)));
                            outputRangeEnd = Convert.ToInt32(ctlOutputList[idx].Substring(divide + 1, ctlOutputList[idx].Length - divide - 2));

                            // The loop variable keeps the name input, but here it runs over output
                            // numbers from the range.
                            for (int input = outputRangeBegin; input <= outputRangeEnd; input++)
                            {
                                if (resourceIO.OutputList == null)
                                {
                                    rowString = String.Format(resourceDevice.IODisplayFormat[j], input);
                                }
                                else
                                {
                                    rowString = input.ToString();
                                }

                                // add new output node headers
                                if ((input - outputRangeBegin) % 16 == 0)
                                {
                                    int m = input + 16 - 1 > outputRangeEnd ? outputRangeEnd : input + 16 - 1;

                                    if (resourceIO.OutputList == null)
                                        rangeEndString = String.Format(resourceDevice.IODisplayFormat[j], m);
                                    else
                                        rangeEndString = m.ToString();

                                    string headerStr = "Outputs from " + prefix + rowString + " to " + prefix + rangeEndString;

                                    if (!parentNode.Nodes.ContainsKey(headerStr))
                                    {
                                        newNode = parentNode.Nodes.Insert((input - outputRangeBegin) / 16, headerStr, headerStr);
                                        this.sourceSignalTree.AddHeaderNode(newNode);
                                    }
                                }
                                String nodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemOut", Utils.MakeSwitcherRouterName(device.Name, level, prefix + rowString, true));
                                parentNode.Nodes[(input - outputRangeBegin) / 16].Nodes.Add(nodeName, prefix + rowString, 3);
                            }
                        }
                        else
                        {
                            TreeNode lastNode = parentNode.LastNode;
                            if (lastNode == null || lastNode.Name != "Named Outputs Node")
                            {
                                newNode = parentNode.Nodes.Add("Named Outputs Node", "Named Outputs");
                                this.sourceSignalTree.AddHeaderNode(newNode);
                            }

                            ResourceItemIO resourceItemIO = Tables.GetResourceOutputItem(device[level], ctlOutputList[idx]);
                            String text;
                            if (resourceItemIO != null)
                            {
                                text = resourceItemIO.GetFallbackName();
                            }
                            else
                            {
                                text = ctlOutputList[idx];
                            }
                            String nodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemOut", Utils.MakeSwitcherRouterName(device.Name, level, ctlOutputList[idx], true));

                            parentNode.LastNode.Nodes.Add(nodeName, text, 3);
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Adds one named input node under the device level's input header, creating the trailing
        /// Named Inputs header when needed. The node is labelled with the item's fallback name and
        /// keyed by the generated name. An empty fallback name or an existing key skips the add, so
        /// repeated calls add nothing more. The method returns without change for an unnamed device
        /// or when the input header is absent.
        /// </summary>
        public void AddNamedInputToTree(TopologyObject device, string level, ResourceItemIO itemIO)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new AddNamedIOToTreeDelegate(AddNamedInputToTree), new object[] { device, level, itemIO });
                return;
            }

            if (device.Name == null || device.Name == "")
            {
                return;
            }

            paintTree = false;

            TreeNode rootNode = IOTreeLocateDeviceNameNode(device, level, IOTreeNodeType.INPUT);
            if (rootNode != null)
            {
                if (rootNode.LastNode == null || rootNode.LastNode.Name != "Named Inputs Node")
                {
                    rootNode.Nodes.Add("Named Inputs Node", "Named Inputs");
                    this.sourceSignalTree.AddHeaderNode(rootNode.LastNode);
                }

                String nodesubstr = itemIO.GetFallbackName();
                String nodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(device.Name, level, itemIO.Name, true));
                if (!String.IsNullOrEmpty(nodesubstr) && !rootNode.LastNode.Nodes.ContainsKey(nodeName))
                {
                    // The item's InputType is mapped to an ItemInputType; re-entry gets image
                    // index 2, all others 1.
                    ItemInputType inputType = ResourceItem.GetInputType(itemIO.InputType);
                    rootNode.LastNode.Nodes.Add(nodeName, nodesubstr, inputType == ItemInputType.REENTRY ? 2 : 1);
                }
            }

            paintTree = true;
        }

        /// <summary>
        /// Output counterpart of AddNamedInputToTree, with the same header creation and the same
        /// empty-name and duplicate checks, and image index 3. It also returns early when the
        /// device is neither router nor switcher, and it leaves paintTree as it found it.
        /// </summary>
        public void AddNamedOutputToTree(TopologyObject device, string level, ResourceItemIO itemIO)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new AddNamedIOToTreeDelegate(AddNamedOutputToTree), new object[] { device, level, itemIO });
                return;
            }

            if (device.Name == null || device.Name == "")
            {
                return;
            }

            PortDevice switcher = null;
            if (device.GetDeviceType() == PortDeviceType.ROUTER)
            {
                switcher = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.ROUTER);
            }
            else if (device.GetDeviceType() == PortDeviceType.SWITCHER)
            {
                switcher = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.SWITCHER);
            }
            else
            {
                return;
            }

            TreeNode rootNode = IOTreeLocateDeviceNameNode(device, level, IOTreeNodeType.OUTPUT);
            if (rootNode != null)
            {
                if (rootNode.LastNode == null || rootNode.LastNode.Name != "Named Outputs Node")
                {
                    rootNode.Nodes.Add("Named Outputs Node", "Named Outputs");
                    this.sourceSignalTree.AddHeaderNode(rootNode.LastNode);
                }

                String nodesubstr = itemIO.GetFallbackName();
                String nodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemOut", Utils.MakeSwitcherRouterName(device.Name, level, itemIO.Name, true));
                if (!String.IsNullOrEmpty(nodesubstr) && !rootNode.LastNode.Nodes.ContainsKey(nodeName))
                {
                    rootNode.LastNode.Nodes.Add(nodeName, nodesubstr, 3);
                }
            }
        }

        /// <summary>
        /// Creates the top-level input header at inputNodeIndexPos and its output partner right
        /// after it, then fills both from the resource spec. Node names come from NodeName.Generate
        /// with an empty IO name. Display text is the device name, plus " Level " and the level
        /// when a level is given. The method has no thread check of its own.
        /// </summary>
        public void AddResourceInputOutputNode(TopologyObject device, string level, int inputNodeIndexPos)
        {
            TreeNode newTreeInputNode = null;
            TreeNode newTreeOutputNode = null;

            if (String.IsNullOrEmpty(device.Name))
            {
                return;
            }

            String serializedDeviceInput;
            String serializedDeviceOutput;
            String deviceInputText = device.Name;
            if (!String.IsNullOrEmpty(level))
            {
                deviceInputText = deviceInputText + " Level " + level;
            }
            serializedDeviceInput = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(device.Name, level, "", false));
            serializedDeviceOutput = NodeName.Generate("Inputs&Outputs", "ResourceItemOut", Utils.MakeSwitcherRouterName(device.Name, level, "", false));

            // When the position already exists, the pair is inserted only if no top-level node
            // carries the input header's name, so a second call for the same device adds nothing.
            if (inputNodeIndexPos < this.sourceSignalTree.Nodes.Count)
            {
                bool found = false;
                for (int j = 0; j < this.sourceSignalTree.Nodes.Count; j++)
                {
                    if (this.sourceSignalTree.Nodes[j].Name == serializedDeviceInput)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    newTreeInputNode = this.sourceSignalTree.Nodes.Insert(inputNodeIndexPos, serializedDeviceInput, deviceInputText + " - Input Names");
                    this.sourceSignalTree.AddHeaderNode(newTreeInputNode);
                    AddFixedResourceInputs(device, level, newTreeInputNode);

                    newTreeOutputNode = this.sourceSignalTree.Nodes.Insert(inputNodeIndexPos + 1,
                    serializedDeviceOutput, deviceInputText + " - Output Names");
                    this.sourceSignalTree.AddHeaderNode(newTreeOutputNode);
                    AddFixedResourceOutputs(device, level, newTreeOutputNode);
                }

            }
            else
            {
                // Otherwise the tree is padded with blank nodes until the position exists. The
                // loop adds at least one node and stops with Count equal to inputNodeIndexPos + 1.
                // Example: with 2 nodes and position 4, blanks land at 2, 3 and 4, node 4 becomes
                // the input header, and the output header appended next sits at 5.
                do
                {
                    this.sourceSignalTree.Nodes.Add("");
                } while (inputNodeIndexPos >= this.sourceSignalTree.Nodes.Count);

                this.sourceSignalTree.Nodes[inputNodeIndexPos].Name = serializedDeviceInput;
                this.sourceSignalTree.Nodes[inputNodeIndexPos].Text = deviceInputText + " - Input Names";
                this.sourceSignalTree.AddHeaderNode(this.sourceSignalTree.Nodes[inputNodeIndexPos]);
                AddFixedResourceInputs(device, level, this.sourceSignalTree.Nodes[inputNodeIndexPos]);

                newTreeOutputNode = this.sourceSignalTree.Nodes.Add(serializedDeviceOutput, deviceInputText + " - Output Names");
                this.sourceSignalTree.AddHeaderNode(newTreeOutputNode);
                // That appended output header is the node at inputNodeIndexPos + 1, which is why
                // the index is used here.
                AddFixedResourceOutputs(device, level, this.sourceSignalTree.Nodes[inputNodeIndexPos + 1]);
            }
        }

        /// <summary>
        /// Finds a device's input or output header among the top-level nodes by display text, such
        /// as "Dev Level 2 - Input Names", or "Dev - Output Names" when the level is null or empty.
        /// It returns the first match or null. This text must stay identical to the text built in
        /// AddResourceInputOutputNode.
        /// </summary>
        private TreeNode IOTreeLocateDeviceNameNode(TopologyObject device, string level, IOTreeNodeType nodeType)
        {
            String locateText;

            String deviceText = device.Name;
            if (!String.IsNullOrEmpty(level))
            {
                deviceText = deviceText + " Level " + level;
            }
            if (nodeType == IOTreeNodeType.INPUT)
            {
                locateText = deviceText + " - Input Names";
            }
            else
            {
                locateText = deviceText + " - Output Names";
            }

            foreach (TreeNode node in this.sourceSignalTree.Nodes)
            {
                if (node.Text == locateText)
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Schedules a resource item update for each UpdateResourceItemWrapper in args. When
        /// Config.SendOnlySrcWithShortLongName is set, items with neither a short nor a long name
        /// are skipped; otherwise every item is scheduled. A debug line records the setting on each
        /// call.
        /// </summary>
        private void UpdateTSIResourceItem(TSISystem tsi, Object[] args)
        {
            Utils.WriteDebugOutput33(String.Format("SendOnlySrcWithShortLongName={0}", Config.SendOnlySrcWithShortLongName), Utils.__FUNCTION__("UpdateTSIResourceItem"), Utils.__LINE__(53), true);
            for (int i = 0; i < args.Length; i++)
            {
                UpdateResourceItemWrapper updateResourceItem = (UpdateResourceItemWrapper)args[i];
                if (!Config.SendOnlySrcWithShortLongName)
                {
                    tsi.scheduler.ScheduleUpdateResourceItem(updateResourceItem.ioType, updateResourceItem.item, updateResourceItem.resourceDevice.Name, updateResourceItem.level, 0, 1, Utils.__FUNCTION__("UpdateTSIResourceItem"), Utils.__LINE__(59));
                }
                else if (!String.IsNullOrEmpty(updateResourceItem.item.ShortName) || !String.IsNullOrEmpty(updateResourceItem.item.LongName))
                {
                    tsi.scheduler.ScheduleUpdateResourceItem(updateResourceItem.ioType, updateResourceItem.item, updateResourceItem.resourceDevice.Name, updateResourceItem.level, 0, 1, Utils.__FUNCTION__("UpdateTSIResourceItem"), Utils.__LINE__(63));
                }
            }
        }

        /// <summary>
        /// Schedules a properties update for each wrapper's item with the boolean argument false.
        /// Every element must be an UpdateResourceItemWrapper, or the cast throws.
        /// </summary>
        private void UpdateTSIPropertiesInput(TSISystem tsi, Object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                UpdateResourceItemWrapper updateResourceItem = (UpdateResourceItemWrapper)args[i];
                tsi.scheduler.ScheduleUpdatePropertiesIO(updateResourceItem.ioType, updateResourceItem.item, updateResourceItem.resourceDevice.Name, updateResourceItem.level, false, 0, 1);
            }
        }

        /// <summary>
        /// args[0] is a bool update flag applied to every Interconnect in the remaining elements.
        /// For example, { true, a, b } schedules a and b, each with update true.
        /// </summary>
        private void UpdateTSIInterconnect(TSISystem tsi, Object[] args)
        {
            bool update = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (i == 0)
                {
                    update = (bool)args[i];
                }
                else
                {
                    Interconnect interconnect = (Interconnect)args[i];
                    tsi.scheduler.ScheduleUpdateInterconnect(interconnect, update, 0, 1);
                }
            }
        }

        /// <summary>
        /// Rebuilds PortDeviceList.basePortAddressTable first so the scheduled calls receive the
        /// current table, then schedules each Parallel4212Device in args; elements of other types
        /// are ignored.
        /// </summary>
        private void UpdateTSIParallelDevice(TSISystem tsi, Object[] args)
        {
            PortDeviceList.BuildBasePortAddress();
            for (int i = 0; i < args.Length; i++)
            {
                Object argument = args[i];
                if (argument is Parallel4212Device)
                {
                    tsi.scheduler.ScheduleUpdateParallel4212Device((Parallel4212Device)argument, PortDeviceList.basePortAddressTable, 1, 1);
                }
            }
        }

        /// <summary>
        /// Rebuilds the same table, then for each UpdateVirtualGPIOutputWrapper schedules its
        /// device, cast to VirtualGPIDevice, with wrapper.deviceIndex + 1. Other elements are
        /// ignored.
        /// </summary>
        private void UpdateTSIVirtualGPIDevice(TSISystem tsi, Object[] args)
        {
            PortDeviceList.BuildBasePortAddress();
            for (int i = 0; i < args.Length; i++)
            {
                Object argument = args[i];
                if (argument is UpdateVirtualGPIOutputWrapper)
                {
                    UpdateVirtualGPIOutputWrapper wrapper = (UpdateVirtualGPIOutputWrapper)argument;
                    tsi.scheduler.ScheduleUpdateVirtualGPIDevice((VirtualGPIDevice)wrapper.device, PortDeviceList.basePortAddressTable, wrapper.deviceIndex + 1, 1);
                }
            }
        }

        /// <summary>
        /// args[0] is a Boolean for single data bit messages, and each later element is itself an
        /// Object[] of outputs. GPIOutput elements go to ScheduleUpdateGPIOut. Anything else is
        /// cast to CPanelLED and goes to ScheduleUpdateRCPLED, so any other type would throw.
        /// </summary>
        private void UpdateTSIStatusOutput(TSISystem tsi, Object[] args)
        {
            Boolean singleDataBitMessage = false;
            PortDeviceList.BuildBasePortAddress();
            for (int i = 0; i < args.Length; i++)
            {
                if (i == 0)
                {
                    singleDataBitMessage = (Boolean)args[i];
                }
                else
                {
                    Object[] outputs = (Object[])args[i];

                    for (int j = 0; j < outputs.Length; j++)
                    {
                        if (outputs[j] is GPIOutput)
                        {
                            tsi.scheduler.ScheduleUpdateGPIOut((GPIOutput)outputs[j], singleDataBitMessage, PortDeviceList.basePortAddressTable);
                        }
                        else
                        {
                            tsi.scheduler.ScheduleUpdateRCPLED((CPanelLED)outputs[j], singleDataBitMessage, PortDeviceList.basePortAddressTable);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wrappers lacking either the device or the status output are skipped rather than
        /// scheduled.
        /// </summary>
        private void UpdateTSIStatusOutputControl(TSISystem tsi, Object[] args)
        {
            PortDeviceList.BuildBasePortAddress();
            for (int i = 0; i < args.Length; i++)
            {
                UpdateStatusOutputControlWrapper updateStatus = (UpdateStatusOutputControlWrapper)args[i];
                if (updateStatus.device != null && updateStatus.statusOutput != null)
                {
                    tsi.scheduler.ScheduleUpdateStatusOutputControl(updateStatus.statusOutput, updateStatus.device, PortDeviceList.basePortAddressTable);
                }
            }
        }

        /// <summary>
        /// Each output is scheduled twice: first its state with the single data bit flag off, then
        /// a status output control call for its owning unit. For a GPI output that unit is
        /// GPIOutputUnit.InterfaceUnit, and for a panel LED it is ControlPanel.ControlPanel.
        /// Elements that are not GPIOutput are cast to CPanelLED.
        /// </summary>
        private void UpdateTSIStatusOutputMessages(TSISystem tsi, Object[] args)
        {
            PortDeviceList.BuildBasePortAddress();
            for (int i = 0; i < args.Length; i++)
            {
                Object argument = args[i];
                if (argument is GPIOutput)
                {
                    tsi.scheduler.ScheduleUpdateGPIOut((GPIOutput)argument, false, PortDeviceList.basePortAddressTable);
                    tsi.scheduler.ScheduleUpdateStatusOutputControl((GPIOutput)argument, ((GPIOutput)argument).GPIOutputUnit.InterfaceUnit, PortDeviceList.basePortAddressTable);
                }
                else
                {
                    tsi.scheduler.ScheduleUpdateRCPLED((CPanelLED)argument, false, PortDeviceList.basePortAddressTable);
                    tsi.scheduler.ScheduleUpdateStatusOutputControl((CPanelLED)argument, ((CPanelLED)argument).ControlPanel.ControlPanel, PortDeviceList.basePortAddressTable);
                }
            }
        }

        /// <summary>
        /// Passes the zero-based index and the total count with each Destination, whereas
        /// UpdateTSIVariableControl passes a one-based index.
        /// </summary>
        private void UpdateTSIOutputControl(TSISystem tsi, Object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                Destination argument = (Destination)args[i];
                tsi.scheduler.ScheduleUpdateResourceOutputControl(argument, i, args.Length);
            }
        }

        /// <summary>
        /// For three expressions the calls carry 1, 2 and 3, each with a count of 3.
        /// </summary>
        private void UpdateTSIVariableControl(TSISystem tsi, Object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                GlobalExpression argument = (GlobalExpression)args[i];
                tsi.scheduler.ScheduleUpdateGlobalExpression(argument, i + 1, args.Length);
            }
        }

        /// <summary>
        /// Each element must be a UMDDevice; each is scheduled on its own, with 1 and 1 as the last
        /// two arguments.
        /// </summary>
        private void UpdateTSIStatusDeviceOverride(TSISystem tsi, Object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                UMDDevice argument = (UMDDevice)args[i];
                tsi.scheduler.ScheduleUpdateStatusDeviceTextOverride(argument, 1, 1);
            }
        }


        /// <summary>
        /// Expects exactly three elements: the UMDDevice, the input text and the output text. Any
        /// other length schedules nothing.
        /// </summary>
        private void UpdateTSIStatusDeviceStaticVariables(TSISystem tsi, Object[] args)
        {
            UMDDevice umdDevice = null;
            if (args.Length == 3)
            {
                umdDevice = (UMDDevice)args[0];
                String inputText = (String)args[1];
                String outputText = (String)args[2];
                tsi.scheduler.ScheduleUpdateStatusDeviceStaticVariables(umdDevice, inputText, outputText, 1, 1);
            }
        }

        /// <summary>
        /// args holds the PortDevice, then the MAN target and source ports as boxed ints. Only
        /// TCP/IP screen devices that have status info and a port are handled. Each is split into
        /// three section children, and an update is scheduled for each child and IP address.
        /// </summary>
        private void UpdateTSIScreenDevice(TSISystem tsi, Object[] args)
        {
            PortDevice port = (PortDevice)args[0];

            StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = (StatusDeviceTemplate.StatusDeviceInfo)port.deviceInfo;
            int MANTargetPort = (int)args[1];
            int MANSourcePort = (int)args[2];

            if (statusDeviceInfo != null && statusDeviceInfo.Port != null)
            {
                if (statusDeviceInfo.Port.UseTCPIP)
                {
                    UMDDevice umdDevice = new UMDDevice();
                    umdDevice.Name = port.Name;
                    umdDevice.Port = port;
                    // The template's serial is "B000"; children built per address below replace it
                    // with "B" and the three-digit zero-padded index, so index 12 gives "B012".
                    umdDevice.SerialID = String.Format("B{0:D3}", 0);

                    if (statusDeviceInfo.IsScreenDevice == true)
                    {
                        // For TALLY_MAP_INPUTS_TAB, one set of three children is made per entry in
                        // MVPIPAddressList. Each child is named after the port plus "/" and the
                        // one-based position, for example "Screen/1" for entry 0.
                        if (statusDeviceInfo.LegacyDeviceIndex == TALLY_MAP_INPUTS_TAB)
                        {
                            for (int j = 0; j < port.MVPIPAddressList.Count; j++)
                            {
                                for (int k = 0; k < 3; k++)
                                {
                                    UMDDevice childDevice = umdDevice.Clone();
                                    childDevice.Name = port.Name + "/" + (j + 1).ToString();
                                    childDevice.SerialID = String.Format("B{0:D3}", j);
                                    childDevice.Section = k + 1;

                                    // Section 1 starts at 0 with width 160; sections 2 and 3 start
                                    // at 160 with width 0.
                                    if (k == 0)
                                    {
                                        childDevice.SectionStart = 0;
                                        childDevice.SectionWidth = 160;
                                    }
                                    else
                                    {
                                        childDevice.SectionStart = 160;
                                        childDevice.SectionWidth = 0;
                                    }
                                    tsi.scheduler.ScheduleUpdateDisplayUnitIP(childDevice, false, new IPAddress(childDevice.Port.MVPIPAddressList[j]), true, MANTargetPort, MANSourcePort);
                                }
                            }
                        }
                        else
                        {
                            // Other screen devices get a single set of three sections, sent to
                            // Port.IPAddress1.
                            for (int j = 0; j < 3; j++)
                            {
                                UMDDevice childDevice = umdDevice.Clone();
                                childDevice.Section = j + 1;

                                if (j == 0)
                                {
                                    childDevice.SectionStart = 0;
                                    childDevice.SectionWidth = 160;
                                }
                                else
                                {
                                    childDevice.SectionStart = 160;
                                    childDevice.SectionWidth = 0;
                                }
                                tsi.scheduler.ScheduleUpdateDisplayUnitIP(childDevice, false, new IPAddress(childDevice.Port.IPAddress1), true, MANTargetPort, MANSourcePort);
                            }
                        }
                    }
                }
            }
        }
    }
}

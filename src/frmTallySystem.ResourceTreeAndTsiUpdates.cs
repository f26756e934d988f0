/*
 * Keeps the form's tree views in step with the resource tables and queues updates for the TSI
 * scheduler. In the source signal tree, each switcher or router level gets a pair of top-level
 * header nodes titled "<device>[ Level <level>] - Input Names" and "... - Output Names". Their
 * children are numbered range groups of up to 16 items, followed by a "Named Inputs" or "Named
 * Outputs" group that the code expects to be the last child. Tree methods marshal themselves to
 * the UI thread with BeginInvoke and clear paintTree while they edit nodes. Each UpdateTSI method
 * reads its object[] args in a fixed layout and hands the items to tsi.scheduler.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Reflection;
using Renci.SshNet;
using Newtonsoft.Json;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form {

        /// <summary>
        /// Brings the children of the layout tree's RCP group node into line with the button group
        /// tables in two passes: first it prunes stale nodes, then it inserts or appends nodes by
        /// list position.
        /// </summary>
        public void UpdateTreeListRCPButtonGroupProperties() {
            TreeNode rcpButtonPropNode = layoutTree.Nodes["RCPGroupPropNode"];

            // This method tests mainFormControl rather than this form, and when called off the UI
            // thread it re-queues itself there asynchronously.
            if (!mainFormControl.InvokeRequired) {
                paintTree = false;
                for (int i = 0; i < rcpButtonPropNode.Nodes.Count; i++) {
                    TreeNode rcpButton = rcpButtonPropNode.Nodes[i];
                    // A child node is stale when its Text is not a key in RCPButtonGroups or when
                    // its entry there is null. Stale nodes are unregistered as header nodes and
                    // then removed.
                    if (!uniqueIDPKTables.RCPButtonGroups.ContainsKey(rcpButton.Text) ||  uniqueIDPKTables.RCPButtonGroups[rcpButton.Text] == null) {
                        layoutTree.RemoveHeaderNode(rcpButton);
                        rcpButtonPropNode.Nodes.Remove(rcpButton);
                        // Removing shifts the next sibling into slot i, so the index steps back to
                        // avoid skipping it.
                        i--;
                    }
                }


                // Walks the group list in order so that node i should carry group i's generated
                // name. Where the names match, nothing is done. Where they differ, a new node is
                // inserted at i and the existing nodes shift down one place.
                for (int i = 0; i < Tables.RCPButtonGroupList.Count; i++) {
                    string nodeName = NodeName.Generate("Layout", "RCPButtonGroupProperties", Tables.RCPButtonGroupList[i].Name);
                    if (i < rcpButtonPropNode.Nodes.Count) {
                        if (rcpButtonPropNode.Nodes[i].Name != nodeName) {
                            TreeNode rcpButton = rcpButtonPropNode.Nodes.Insert(i, nodeName, Tables.RCPButtonGroupList[i].Name);
                            layoutTree.AddHeaderNode(rcpButton);
                        }
                    } else {
                        // The list has more groups than the tree has nodes, so the remaining
                        // groups are appended at the end.
                        TreeNode rcpButton = rcpButtonPropNode.Nodes.Add(nodeName, Tables.RCPButtonGroupList[i].Name);
                        layoutTree.AddHeaderNode(rcpButton);
                    }

                }

                paintTree = true;
            } else {
                mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListRCPButtonGroupProperties));
            }
        }

        private void AddNamedIONotInIOTree(BindingList<ResourceItemIO> resourceItemList) {
            if (!this.InvokeRequired) {
                TopologyObject deviceFound = null;
                string devLevel = null;
                IOTreeNodeType devIOType = IOTreeNodeType.INPUT;

                // Finds the switcher or router that owns resourceItemList and fills devLevel and
                // devIOType through ref. The list itself is used only to identify the device, and
                // the items are read back from the device's level below.
                deviceFound = Tables.GetSwitcherRouterEntry(resourceItemList, ref devLevel, ref devIOType);

                // Only devices with a port whose deviceInfo is a non-null ResourceDeviceInfo are
                // handled. Otherwise the method returns and the tree is left untouched.
                if (deviceFound != null && deviceFound.Port != null) {
                    bool added;
                    string destNodeName;
                    ResourceDeviceTemplate.ResourceDeviceInfo resourceAddingDevice = (ResourceDeviceTemplate.ResourceDeviceInfo)deviceFound.Port.deviceInfo;

                    if (resourceAddingDevice != null) {
                        ResourceIO.GetResourceIOSpec(resourceAddingDevice.DeviceID);
                        // Locates the "- Input Names" or "- Output Names" header by its display
                        // text. If that header does not exist yet, nothing is added.
                        TreeNode deviceNameNode = IOTreeLocateDeviceNameNode(deviceFound, devLevel, devIOType);

                        if (deviceNameNode != null) {
                            paintTree = false;
                            if (devIOType == IOTreeNodeType.INPUT) {
                                // The Named group is only recognised as the header's last child,
                                // so if it is missing or another node is last, a new Named group
                                // is appended there.
                                if (deviceNameNode.LastNode == null  ||  deviceNameNode.LastNode.Name != "Named Inputs Node") {
                                    deviceNameNode.Nodes.Add("Named Inputs Node", "Named Inputs");
                                    sourceSignalTree.AddHeaderNode(deviceNameNode.LastNode);
                                }

                                // Adds each of the level's input items that has no node yet. A
                                // duplicate is detected by parsing each existing child's key with
                                // NodeName.Read and comparing its destNodeName with the name built
                                // for the item.
                                foreach (ResourceItemIO item in deviceFound[devLevel]._resourceItemInList) {
                                    destNodeName = Utils.MakeSwitcherRouterName(deviceFound.Name, devLevel, item.Name, true);
                                    added = false;
                                    for (int j = 0; j < deviceNameNode.LastNode.Nodes.Count; j++) {
                                        if (NodeName.Read(deviceNameNode.LastNode.Nodes[j].Name).destNodeName == destNodeName) {
                                            added = true;
                                            break;
                                        }
                                    }

                                    // AddNamedInputToTree runs synchronously here because this
                                    // code is already on the UI thread. It also skips items whose
                                    // key already exists or whose fallback name is empty.
                                    if (!added) {
                                        AddNamedInputToTree(deviceFound, devLevel, item);
                                    }
                                }
                            } else if (devIOType == IOTreeNodeType.OUTPUT) {
                                if (deviceNameNode.LastNode == null || deviceNameNode.LastNode.Name != "Named Outputs Node") {
                                    deviceNameNode.Nodes.Add("Named Outputs Node", "Named Outputs");
                                    sourceSignalTree.AddHeaderNode(deviceNameNode.LastNode);
                                }

                                // Same duplicate scan as the inputs branch, but it reads the
                                // level's output list and places items under "Named Outputs".
                                foreach (ResourceItemIO item in deviceFound[devLevel]._resourceItemOutList) {
                                    destNodeName = Utils.MakeSwitcherRouterName(deviceFound.Name, devLevel, item.Name, true);
                                    added = false;
                                    for (int j = 0; j < deviceNameNode.LastNode.Nodes.Count; j++) {
                                        if (NodeName.Read(deviceNameNode.LastNode.Nodes[j].Name).destNodeName == destNodeName) {
                                            added = true;
                                            break;
                                        }
                                    }

                                    if (!added) {
                                        AddNamedOutputToTree(deviceFound, devLevel, item);
                                    }
                                }
                            }

                            paintTree = true;
                        }
                    }
                }
            } else {
                // Re-queues itself on the UI thread with the same list.
                BeginInvoke(new NamedIONotInIOTreeDelegate(AddNamedIONotInIOTree), resourceItemList);
            }
        }

        /// <summary>
        /// Prunes children of the Named Inputs or Named Outputs group whose item name is no longer
        /// known, either to the device's resource IO spec or to the device level's own item list.
        /// </summary>
        private void RemoveNamedIOTreeItemsNotInResourceIOTable(BindingList<ResourceItemIO> resourceItemList) {
            if (!this.InvokeRequired) {
                TopologyObject deviceFound = null;
                string devLevel = null;
                IOTreeNodeType devIOType = IOTreeNodeType.INPUT;
                string itemName = "";

                deviceFound = Tables.GetSwitcherRouterEntry(resourceItemList, ref devLevel, ref devIOType);

                if (deviceFound != null && deviceFound.Port != null) {
                    ResourceDeviceTemplate.ResourceDeviceInfo resourceRemovingDevice = (ResourceDeviceTemplate.ResourceDeviceInfo)deviceFound.Port.deviceInfo;
                    if (resourceRemovingDevice != null) {
                        ResourceIO.ResourceIOSpec resourceIOSpec = ResourceIO.GetResourceIOSpec(resourceRemovingDevice.DeviceID);
                        TreeNode deviceNameNode = IOTreeLocateDeviceNameNode(deviceFound, devLevel, devIOType);

                        if (deviceNameNode != null) {
                            paintTree = false;
                            if (devIOType == IOTreeNodeType.INPUT) {
                                // Works only when the Named group is the header's last child;
                                // otherwise there is nothing to prune.
                                if (deviceNameNode.LastNode != null && deviceNameNode.LastNode.Name == "Named Inputs Node") {
                                    for (int j = 0; j < deviceNameNode.LastNode.Nodes.Count; j++) {
                                        NodeName.NodeNameStruct nodeNameData = NodeName.Read(deviceNameNode.LastNode.Nodes[j].Name);
                                        if (resourceIOSpec.InputListLookupTable != null) {
                                            // A node is removed only if three things hold: its key
                                            // parses to an item name, that name is absent from the
                                            // spec's lookup table, and the level has no input of
                                            // that name. A node whose key fails to parse is kept.
                                            if (Utils.ReadSwitcherRouterIOName(nodeNameData.destNodeName, ref itemName, false) && !resourceIOSpec.InputListLookupTable.Contains(itemName) && !deviceFound[devLevel].ContainsInputName(itemName)) {
                                                deviceNameNode.LastNode.Nodes.RemoveAt(j);
                                                // Steps back after RemoveAt so the sibling that
                                                // moved into slot j is still checked.
                                                j--;
                                            }
                                        } else if (Utils.ReadSwitcherRouterIOName(nodeNameData.destNodeName, ref itemName, false) && !deviceFound[devLevel].ContainsInputName(itemName)) {
                                            deviceNameNode.LastNode.Nodes.RemoveAt(j);
                                            j--;
                                        }
                                    }
                                }
                            } else if (devIOType == IOTreeNodeType.OUTPUT) {
                                if (deviceNameNode.LastNode != null && deviceNameNode.LastNode.Name == "Named Outputs Node") {
                                    for (int j = 0; j < deviceNameNode.LastNode.Nodes.Count; j++) {
                                        NodeName.NodeNameStruct nodeNameData = NodeName.Read(deviceNameNode.LastNode.Nodes[j].Name);
                                        // Mirrors the input rule, using the spec's output lookup
                                        // table and the level's output names.
                                        if (resourceIOSpec.OutputListLookupTable != null) {
                                            if (Utils.ReadSwitcherRouterIOName(nodeNameData.destNodeName, ref itemName, false) && !resourceIOSpec.OutputListLookupTable.Contains(itemName) && !deviceFound[devLevel].ContainsOutputName(itemName)) {
                                                deviceNameNode.LastNode.Nodes.RemoveAt(j);
                                                j--;
                                            }
                                        } else if (Utils.ReadSwitcherRouterIOName(nodeNameData.destNodeName, ref itemName, false) && !deviceFound[devLevel].ContainsOutputName(itemName)) {
                                            deviceNameNode.LastNode.Nodes.RemoveAt(j);
                                            j--;
                                        }
                                    }
                                }
                            }
                            paintTree = true;
                        }
                    }
                }
            } else {
                // Re-queues itself on the UI thread with the same list.
                BeginInvoke(new NamedIONotInIOTreeDelegate(RemoveNamedIOTreeItemsNotInResourceIOTable), resourceItemList);
            }
        }

        /// <summary>
        /// Rebuilds every switcher or router's IO name nodes. For each level it first rebuilds the
        /// fixed nodes, which wipes the Named groups as well, and then adds named items from the
        /// level's own lists that the rebuild did not create.
        /// </summary>
        public void UpdateAllResourceItemNames() {
            if (!this.InvokeRequired) {
                for (int i = 0; i < Tables.switcherRouterDeviceList.Count; i++) {
                    if (Tables.switcherRouterDeviceList[i].Levels.Count > 0) {
                        foreach (string level in Tables.switcherRouterDeviceList[i].Levels.GetLevels()) {
                            UpdateFixedResourceIONames(Tables.switcherRouterDeviceList[i], level);
                            AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][level]._resourceItemInList);
                            AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][level]._resourceItemOutList);
                        }
                    } else {
                        UpdateFixedResourceIONames(Tables.switcherRouterDeviceList[i], null);
                        AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][null]._resourceItemInList);
                        AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][null]._resourceItemOutList);
                    }
                }
            } else {
                BeginInvoke(new MethodInvoker(UpdateAllResourceItemNames));
            }
        }

        /// <summary>
        /// Clears and refills both the input and the output header of one device level. A header
        /// that is not found is skipped.
        /// </summary>
        private void UpdateFixedResourceIONames(TopologyObject device, string level) {
            paintTree = false;

            TreeNode deviceNameNode;
            if ((deviceNameNode = IOTreeLocateDeviceNameNode(device, level, IOTreeNodeType.INPUT)) != null) {
                // Removes every child, the Named group included, one at a time from the front,
                // unregistering each child as a header before removing it.
                while (deviceNameNode.Nodes.Count > 0) {
                    sourceSignalTree.RemoveHeaderNode(deviceNameNode.Nodes[0]);
                    deviceNameNode.Nodes.RemoveAt(0);
                }

                AddFixedResourceInputs(device, level, deviceNameNode);
            }

            if ((deviceNameNode = IOTreeLocateDeviceNameNode(device, level, IOTreeNodeType.OUTPUT)) != null) {
                while (deviceNameNode.Nodes.Count > 0) {
                    sourceSignalTree.RemoveHeaderNode(deviceNameNode.Nodes[0]);
                    deviceNameNode.Nodes.RemoveAt(0);
                }

                AddFixedResourceOutputs(device, level, deviceNameNode);
            }
            paintTree = true;
        }

        /// <summary>
        /// Fills parentNode from the spec's InputList. Range entries such as "Mic[1-20]" are
        /// expanded into numbered leaves grouped 16 per node, and other entries become leaves under
        /// the trailing Named Inputs group. Image 2 marks re-entry inputs and image 1 all other
        /// inputs.
        /// </summary>
        private void AddFixedResourceInputs(TopologyObject device, string level, TreeNode parentNode) {
            int x, endPos, tempInput1, tempInput2;
            int numIODisplayFormats = 0;
            String[] fullInputList;
            String n, prefix, input, inputName, endInputName;
            TreeNode newNode;
            ArrayList inputs;
            // Inside the pattern, "[[0-9]" is a character class of '[' and digits, and the final
            // ']' is literal. Because only the end is anchored, IsMatch succeeds on any entry
            // whose tail looks like "[1-10]", whatever comes before it.
            Regex regex = new Regex("[a-zA-Z0-9]*[[0-9]+-[0-9]+]$"); //match main_output[1-10] style patterns only

            // A device with a null or empty name gets no nodes.
            if (device.Name == null || device.Name == "")
                return;

            PortDevice port = null;
            // Only router and switcher devices have a port to look up. Any other device type, a
            // missing port or a null deviceInfo ends the method with nothing added.
            if (device.GetDeviceType() == PortDeviceType.ROUTER)
                port = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.ROUTER);
            else if (device.GetDeviceType() == PortDeviceType.SWITCHER)
                port = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.SWITCHER);
            else 
                return;

            ResourceDeviceTemplate.ResourceDeviceInfo resourceAddingDevice = null;
            if (port != null) {
                resourceAddingDevice = (ResourceDeviceTemplate.ResourceDeviceInfo)port.deviceInfo;
                if (resourceAddingDevice == null)
                    return;
            } else
                return;

            // If the spec has an InputList, the outer loop runs once. Otherwise it runs once per
            // IODisplayFormat entry, but the list of entries to expand is filled only from
            // InputList.
            ResourceIO.ResourceIOSpec resourceIOSpec = ResourceIO.GetResourceIOSpec(resourceAddingDevice.DeviceID);
            if (resourceIOSpec.InputList != null) {
                numIODisplayFormats = 1;
            } else if (resourceAddingDevice.IODisplayFormat != null) {
                numIODisplayFormats = resourceAddingDevice.IODisplayFormat.Count;
            }

            for (int i = 0; i < numIODisplayFormats; i++) {
                inputs = new ArrayList();
                if (resourceIOSpec.InputList != null) {
                    foreach (string s in resourceIOSpec.InputList)
                        inputs.Add(s);
                }

                // Copies the entries into a string array, so one pass over fullInputList visits
                // every InputList entry in order.
                fullInputList = (string[])inputs.ToArray(typeof(string));
                for (int j = 0; j < fullInputList.Length; j++) {
                    if (fullInputList[j] != null) {
                        if (regex.IsMatch(fullInputList[j])) {  //input is of the form XYZ[##-##]
                            // Worked example for "Mic[1-20]": '[' is at index 3 and '-' at index
                            // 5, so the prefix is "Mic" and Substring(4, 1) gives a start of 1.
                            tempInput1 = fullInputList[j].IndexOf("[");
                            endPos = fullInputList[j].IndexOf("-");
                            prefix = fullInputList[j].Substring(0, tempInput1);
                            tempInput2 = Convert.ToInt32(fullInputList[j].Substring(tempInput1 + 1, (endPos - tempInput1) - 1));
                            {
                                // The end value runs from after the hyphen up to, but not
                                // including, the closing bracket. For "Mic[1-20]" (length 9) that
                                // is Substring(6, 2), which gives 20.
                                int end = Convert.ToInt32(fullInputList[j].Substring(endPos + 1, (fullInputList[j].Length - endPos) - 2));
                                for (x = tempInput2; x <= end; x++) {
                                    if (resourceIOSpec.InputList == null) {
                                        input = string.Format(resourceAddingDevice.IODisplayFormat[i], x);
                                    } else {
                                        input = x.ToString();
                                    }

                                    // A group node starts at every 16th number counted from the
                                    // range start. For the range 1 to 20, x=1 opens "Inputs from
                                    // Mic1 to Mic16" and x=17 opens "Inputs from Mic17 to Mic20",
                                    // because nodeend is capped at end.
                                    if (((x - tempInput2) % 16) == 0) {
                                        int nodeend = x + (16 - 1) > end ? end : x + (16 - 1);
                                        if (resourceIOSpec.InputList == null)
                                            endInputName = string.Format(resourceAddingDevice.IODisplayFormat[i], nodeend);
                                        else
                                            endInputName = nodeend.ToString();
                                        n = "Inputs from " + prefix + input + " to " + prefix + endInputName;
                                        if (!parentNode.Nodes.ContainsKey(n)) {
                                            // The group is inserted at its block index, so for a
                                            // range starting at 1, block 0 holds 1 to 16 and block
                                            // 1 holds 17 onward. An existing group with the same
                                            // key is not inserted again.
                                            newNode = parentNode.Nodes.Insert((x - tempInput2) / 16, n, n);
                                            sourceSignalTree.AddHeaderNode(newNode);
                                        }
                                    }
                                    // The leaf key is built from the device, the level and the
                                    // expanded name, for example "Mic5", and its display text is
                                    // that expanded name.
                                    n = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(device.Name, level, prefix + input, true));

                                    bool isReentry = false;
                                    // Re-entry is decided by looking up the expanded name, such as
                                    // "Mic5", in the spec's re-entry table.
                                    if (resourceIOSpec.ReEntryListLookupTable.ContainsKey(prefix + input)) {
                                        isReentry = true;
                                    }
                                    // The leaf goes into the group for its block, (x - start) /
                                    // 16. For example, x=17 with a start of 1 lands in block 1.
                                    parentNode.Nodes[(x - tempInput2) / 16].Nodes.Add(n, prefix + input, (isReentry ? 2 : 1));
                                }
                            }
                        } else {
                            // A non-range entry needs the Named Inputs group as the last child, so
                            // the group is appended when the last child is anything else or when
                            // there are no children.
                            TreeNode namedIONode = parentNode.LastNode;
                            if (namedIONode == null || namedIONode.Name != "Named Inputs Node") {
                                newNode = parentNode.Nodes.Add("Named Inputs Node", "Named Inputs");
                                sourceSignalTree.AddHeaderNode(newNode);
                            }

                            bool isReentry = false;
                            if (resourceIOSpec.ReEntryListLookupTable.ContainsKey(fullInputList[j])) {
                                isReentry = true;
                            }

                            // The display text prefers the matching input item's fallback name and
                            // falls back to the raw entry when the level has no such item. The
                            // node key is always built from the raw entry.
                            ResourceItemIO tempRII = Tables.GetResourceInputItem(device[level], fullInputList[j]);
                            if (tempRII != null)
                                inputName = tempRII.GetFallbackName();
                            else
                                inputName = fullInputList[j];

                            parentNode.LastNode.Nodes.Add(NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(device.Name, level, fullInputList[j], true)), inputName, (isReentry ? 2 : 1));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Output counterpart of AddFixedResourceInputs. The range parsing, the 16-per-group
        /// blocking and the Named group handling are the same, but every output leaf uses image 3
        /// and no re-entry check is made.
        /// </summary>
        private void AddFixedResourceOutputs(TopologyObject device, string level, TreeNode parentNode) {
            int x, endPos, tempOutput1, tempOutput2;
            int numIODisplayFormats = 0;
            String[] fullOutputList;
            String n, prefix, output, outputName, endOutputName;
            TreeNode newNode;
            ArrayList outputs;
            Regex regex = new Regex("[a-zA-Z0-9]*[[0-9]+-[0-9]+]$"); //match main_output[1-10] style patterns only

            if (device.Name == null || device.Name == "")
                return;

            PortDevice port;
            if (device.GetDeviceType() == PortDeviceType.ROUTER)
                port = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.ROUTER);
            else if (device.GetDeviceType() == PortDeviceType.SWITCHER)
                port = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.SWITCHER);
            else
                return;

            ResourceDeviceTemplate.ResourceDeviceInfo resourceAddingDevice = null;
            if (port != null) {
                resourceAddingDevice = (ResourceDeviceTemplate.ResourceDeviceInfo)port.deviceInfo;
                if (resourceAddingDevice == null)
                    return;
            } else
                return;

            // If the spec has an OutputList, the outer loop runs once. Otherwise it runs once per
            // IODisplayFormat entry, but the entries are filled only from OutputList.
            ResourceIO.ResourceIOSpec resourceIOSpec = ResourceIO.GetResourceIOSpec(resourceAddingDevice.DeviceID);
            if (resourceIOSpec.OutputList != null) {
                numIODisplayFormats = 1;
            } else if (resourceAddingDevice.IODisplayFormat != null)
                numIODisplayFormats = resourceAddingDevice.IODisplayFormat.Count;

            for (int i = 0; i < numIODisplayFormats; i++) {
                outputs = new ArrayList();
                if (resourceIOSpec.OutputList != null) {
                    foreach (string s in resourceIOSpec.OutputList)
                        outputs.Add(s);

                }

                fullOutputList = (string[])outputs.ToArray(typeof(string));
                for (int j = 0; j < fullOutputList.Length; j++) {
                    if (fullOutputList[j] != null) {
                        if (regex.IsMatch(fullOutputList[j])) {  //output is of the form XYZ[##-##]
                            tempOutput1 = fullOutputList[j].IndexOf("[");
                            endPos = fullOutputList[j].IndexOf("-");
                            prefix = fullOutputList[j].Substring(0, tempOutput1);
                            tempOutput2 = Convert.ToInt32(fullOutputList[j].Substring(tempOutput1 + 1, (endPos - tempOutput1) - 1));
                            {
                                // The end number lies between the hyphen and the closing bracket.
                                // For example, "Out[5-40]" gives prefix "Out", start 5 and end 40,
                                // and that splits into blocks 5-20, 21-36 and 37-40.
                                int end = Convert.ToInt32(fullOutputList[j].Substring(endPos + 1, (fullOutputList[j].Length - endPos) - 2));
                                for (x = tempOutput2; x <= end; x++) {
                                    if (resourceIOSpec.OutputList == null) {
                                        output = string.Format(resourceAddingDevice.IODisplayFormat[i], x);
                                    } else {
                                        output = x.ToString();
                                    }

                                    if (((x - tempOutput2) % 16) == 0) {
                                        int nodeend = x + (16 - 1) > end ? end : x + (16 - 1);
                                        if (resourceIOSpec.OutputList == null)
                                            endOutputName = string.Format(resourceAddingDevice.IODisplayFormat[i], nodeend);
                                        else
                                            endOutputName = nodeend.ToString();
                                        n = "Outputs from " + prefix + output + " to " + prefix + endOutputName;
                                        if (!parentNode.Nodes.ContainsKey(n)) {
                                            newNode = parentNode.Nodes.Insert((x - tempOutput2) / 16, n, n);
                                            sourceSignalTree.AddHeaderNode(newNode);
                                        }
                                    }
                                    n = NodeName.Generate("Inputs&Outputs", "ResourceItemOut", Utils.MakeSwitcherRouterName(device.Name, level, prefix + output, true));
                                    // The leaf goes into block (x - start) / 16. For example, x=37
                                    // with a start of 5 gives block 2.
                                    parentNode.Nodes[(x - tempOutput2) / 16].Nodes.Add(n, prefix + output, 3);
                                }
                            }
                        } else {
                            // Same rule as the inputs: named outputs live under a "Named Outputs"
                            // group that must be the last child of the header.
                            TreeNode namedIONode = parentNode.LastNode;
                            if (namedIONode == null || namedIONode.Name != "Named Outputs Node") {
                                newNode = parentNode.Nodes.Add("Named Outputs Node", "Named Outputs");
                                sourceSignalTree.AddHeaderNode(newNode);
                            }

                            // The display text is the matching output item's fallback name when
                            // one exists; otherwise it is the raw entry.
                            ResourceItemIO tempRII = Tables.GetResourceOutputItem(device[level], fullOutputList[j]);
                            if (tempRII != null)
                                outputName = tempRII.GetFallbackName();
                            else
                                outputName = fullOutputList[j];
                            parentNode.LastNode.Nodes.Add(NodeName.Generate("Inputs&Outputs", "ResourceItemOut", Utils.MakeSwitcherRouterName(device.Name, level, fullOutputList[j], true)), outputName, 3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a single named input under its device level's Named Inputs group, creating the
        /// group as the last child when needed. It also posts itself to the UI thread when called
        /// from another thread.
        /// </summary>
        public void AddNamedInputToTree(TopologyObject device, string level, ResourceItemIO itemIO) {
            if (!this.InvokeRequired) {
                if (device.Name == null || device.Name == "")
                    return;

                // paintTree is cleared only after the empty-name check, so that early return
                // leaves the flag unchanged.
                paintTree = false;

                TreeNode deviceNameNode;
                if ((deviceNameNode = IOTreeLocateDeviceNameNode(device, level, IOTreeNodeType.INPUT)) != null) {
                    if (deviceNameNode.LastNode == null || deviceNameNode.LastNode.Name != "Named Inputs Node") {
                        deviceNameNode.Nodes.Add("Named Inputs Node", "Named Inputs");
                        sourceSignalTree.AddHeaderNode(deviceNameNode.LastNode);
                    }

                    string name = itemIO.GetFallbackName();
                    string nodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(device.Name, level, itemIO.Name, true));
                    // The node key comes from itemIO.Name, but the text shown is the fallback
                    // name. An item with an empty fallback name, or whose key is already present,
                    // adds nothing, so repeated calls are harmless.
                    if (!string.IsNullOrEmpty(name) && !deviceNameNode.LastNode.Nodes.ContainsKey(nodeName)) {
                        // Image 2 marks a re-entry input and image 1 any other input, matching the
                        // fixed-input leaves.
                        ItemInputType type = ResourceItem.GetInputType(itemIO.InputType);
                        deviceNameNode.LastNode.Nodes.Add(nodeName, name, (type == ItemInputType.REENTRY ? 2 : 1));
                    }
                }
                paintTree = true;
            } else {
                BeginInvoke(new AddNamedIOToTreeDelegate(AddNamedInputToTree), device, level, itemIO);
            }
        }

        /// <summary>
        /// Adds a single named output under its device level's Named Outputs group. Unlike the
        /// input version, it does not touch paintTree.
        /// </summary>
        public void AddNamedOutputToTree(TopologyObject device, string level, ResourceItemIO itemIO) {
            if (!this.InvokeRequired) {
                if (device.Name == null || device.Name == "")
                    return;

                // The port lookup only gates the device type, so devices that are neither router
                // nor switcher return with no node added.
                PortDevice port;
                if (device.GetDeviceType() == PortDeviceType.ROUTER) {
                    port = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.ROUTER);
                } else if (device.GetDeviceType() == PortDeviceType.SWITCHER) {
                    port = PortDeviceList.GetPortDevice(device.PortName, PortDeviceType.SWITCHER);
                } else {
                    return;
                }

                TreeNode deviceNameNode;
                if ((deviceNameNode = IOTreeLocateDeviceNameNode(device, level, IOTreeNodeType.OUTPUT)) != null) {
                    if (deviceNameNode.LastNode == null || deviceNameNode.LastNode.Name != "Named Outputs Node") {
                        deviceNameNode.Nodes.Add("Named Outputs Node", "Named Outputs");
                        sourceSignalTree.AddHeaderNode(deviceNameNode.LastNode);
                    }

                    string name = itemIO.GetFallbackName();
                    string nodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemOut", Utils.MakeSwitcherRouterName(device.Name, level, itemIO.Name, true));
                    // An empty fallback name or an existing key leaves the group unchanged. New
                    // output leaves use image 3.
                    if (!string.IsNullOrEmpty(name) && !deviceNameNode.LastNode.Nodes.ContainsKey(nodeName)) {
                        deviceNameNode.LastNode.Nodes.Add(nodeName, name, 3);
                    }
                }
            } else {
                BeginInvoke(new AddNamedIOToTreeDelegate(AddNamedOutputToTree), device, level, itemIO);
            }
        }
 
        /// <summary>
        /// Creates the Input Names and Output Names headers for one device level at a given
        /// top-level position and fills both. Unlike its neighbours, it has no InvokeRequired check
        /// of its own.
        /// </summary>
        public void AddResourceInputOutputNode(TopologyObject device, string level, int inputNodeIndexPos) {
            TreeNode addedNode = null;

            if (string.IsNullOrEmpty(device.Name))
                return;

            string deviceName = device.Name;
            if (!string.IsNullOrEmpty(level))
                deviceName += " Level " + level;
            string inputKey = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", Utils.MakeSwitcherRouterName(device.Name, level, "", false));       //don't check the UniqueID value for the resource node name
            string outputKey = NodeName.Generate("Inputs&Outputs", "ResourceItemOut", Utils.MakeSwitcherRouterName(device.Name, level, "", false));     //don't check the UniqueID value for the resource node name

            // When the position is inside the current node list, the headers are added only if no
            // top-level node already has the input key. In that case the input header is inserted
            // at the position and the output header directly after it.
            if (inputNodeIndexPos < sourceSignalTree.Nodes.Count) {
                bool isMatch = false;
                // The duplicate check compares keys (Name), while IOTreeLocateDeviceNameNode finds
                // headers by Text. Both come from the same device name and level.
                for (int i = 0; i < sourceSignalTree.Nodes.Count; i++) {
                    if (sourceSignalTree.Nodes[i].Name == inputKey) {
                        isMatch = true;
                        break;
                    }
                }

                if (!isMatch) {
                    addedNode = sourceSignalTree.Nodes.Insert(inputNodeIndexPos, inputKey, deviceName + " - Input Names");
                    sourceSignalTree.AddHeaderNode(addedNode);
                    AddFixedResourceInputs(device, level, addedNode);

                    addedNode = sourceSignalTree.Nodes.Insert((inputNodeIndexPos + 1), outputKey, deviceName + " - Output Names");
                    sourceSignalTree.AddHeaderNode(addedNode);
                    AddFixedResourceOutputs(device, level, addedNode);
                }
            } else {
                // When the position is past the end, blank nodes are appended until that index
                // exists. For example, with 2 nodes and a position of 4, nodes 2, 3 and 4 are
                // added.
                while (inputNodeIndexPos >= sourceSignalTree.Nodes.Count) {
                    sourceSignalTree.Nodes.Add("");
                }

                // The last padding node is reused as the input header and renamed in place. No
                // duplicate check is made on this path.
                sourceSignalTree.Nodes[inputNodeIndexPos].Name = inputKey;
                sourceSignalTree.Nodes[inputNodeIndexPos].Text = deviceName + " - Input Names";
                sourceSignalTree.AddHeaderNode(sourceSignalTree.Nodes[inputNodeIndexPos]);
                AddFixedResourceInputs(device, level, sourceSignalTree.Nodes[inputNodeIndexPos]);

                // Padding stops exactly at the position, so the appended output header is
                // Nodes[position + 1], which is the node the next call fills.
                addedNode = sourceSignalTree.Nodes.Add(outputKey, deviceName + " - Output Names");
                sourceSignalTree.AddHeaderNode(addedNode);
                AddFixedResourceOutputs(device, level, sourceSignalTree.Nodes[inputNodeIndexPos+1]);

            }
        }



        /// <summary>
        /// Returns the first top-level node of the source signal tree whose Text matches, or null.
        /// For device "R1" with level "Video" and INPUT, it looks for "R1 Level Video - Input
        /// Names".
        /// </summary>
        private TreeNode IOTreeLocateDeviceNameNode(TopologyObject device, string level, IOTreeNodeType nodeType) {
            string deviceName = device.Name;
            if (!string.IsNullOrEmpty(level))
                deviceName += " Level " + level;

            String searchName;
            if (nodeType == IOTreeNodeType.INPUT)
                searchName = deviceName + " - Input Names";
            else
                searchName = deviceName + " - Output Names";

            // Only top-level nodes are searched, and the match is on display text, not the node
            // key.
            foreach (TreeNode tn in sourceSignalTree.Nodes) {
                if (tn.Text == searchName) {
                    return tn;
                }
            }
            return null;
        }

        /// <summary>
        /// Each arg must be an UpdateResourceItemWrapper. When SendOnlySrcWithShortLongName is off,
        /// every item is scheduled; when it is on, items with neither a short nor a long name are
        /// skipped.
        /// </summary>
        private void UpdateTSIResourceItem(TSISystem tsi, object[] args) {
            Utils.WriteDebugOutput33(string.Format("SendOnlySrcWithShortLongName={0}", Config.SendOnlySrcWithShortLongName), Utils.__FUNCTION__("UpdateTSIResourceItem"), Utils.__LINE__(62), true);

            for (int i = 0; i < args.Length; i++) {
                UpdateResourceItemWrapper wrapper = (UpdateResourceItemWrapper)args[i];

                if (!Config.SendOnlySrcWithShortLongName) {
                    tsi.scheduler.ScheduleUpdateResourceItem(wrapper.ioType, wrapper.item, wrapper.resourceDevice.Name, wrapper.level, 0, 1, Utils.__FUNCTION__("UpdateTSIResourceItem"), Utils.__LINE__(68));
                } else {
                    if (!string.IsNullOrEmpty(wrapper.item.ShortName) || !string.IsNullOrEmpty(wrapper.item.LongName)) {
                        tsi.scheduler.ScheduleUpdateResourceItem(wrapper.ioType, wrapper.item, wrapper.resourceDevice.Name, wrapper.level, 0, 1, Utils.__FUNCTION__("UpdateTSIResourceItem"), Utils.__LINE__(72));
                    }
                }
            }
        }

        /// <summary>
        /// Each arg must be an UpdateResourceItemWrapper, and each one is scheduled as a properties
        /// update with the false flag.
        /// </summary>
        private void UpdateTSIPropertiesInput(TSISystem tsi, object[] args) {
            for (int i = 0; i < args.Length; i++) {
                UpdateResourceItemWrapper wrapper = (UpdateResourceItemWrapper)args[i];
                tsi.scheduler.ScheduleUpdatePropertiesIO(wrapper.ioType, wrapper.item, wrapper.resourceDevice.Name, wrapper.level, false, 0, 1);
            }
        }

        /// <summary>
        /// Layout: args[0] is the bool create flag, and every later element is an Interconnect
        /// scheduled with that flag. Empty args schedule nothing.
        /// </summary>
        private void UpdateTSIInterconnect(TSISystem tsi, object[] args) {
            bool createInterconnect = false;
            for (int i = 0; i < args.Length; i++) {
                if (i == 0) {
                    createInterconnect = (bool)args[i];
                } else {
                    Interconnect interconnect = (Interconnect)args[i];
                    tsi.scheduler.ScheduleUpdateInterconnect(interconnect, createInterconnect, 0, 1);
                }
            }
        }

        /// <summary>
        /// The base port address table is rebuilt before scheduling so that every update in this
        /// batch is handed the same freshly built table. Elements that are not Parallel4212Device
        /// are ignored.
        /// </summary>
        private void UpdateTSIParallelDevice(TSISystem tsi, object[] args) {
            PortDeviceList.BuildBasePortAddress();
            for (int i = 0; i < args.Length; i++) {
                object objectInfo = args[i];
                if (objectInfo is Parallel4212Device) {
                    tsi.scheduler.ScheduleUpdateParallel4212Device((Parallel4212Device)objectInfo, PortDeviceList.basePortAddressTable, 1, 1);
                }
            }
        }

        private void UpdateTSIVirtualGPIDevice(TSISystem tsi, object[] args) {
            PortDeviceList.BuildBasePortAddress();

            for (int i = 0; i < args.Length; i++) {
                object objectInfo = args[i];
                if (objectInfo is UpdateVirtualGPIOutputWrapper) {
                    UpdateVirtualGPIOutputWrapper objInfoWrapper = (UpdateVirtualGPIOutputWrapper)objectInfo;
                    // The wrapper's zero-based deviceIndex is passed on as a one-based number. For
                    // example, index 0 is sent as 1.
                    tsi.scheduler.ScheduleUpdateVirtualGPIDevice((VirtualGPIDevice)objInfoWrapper.device, PortDeviceList.basePortAddressTable, (objInfoWrapper.deviceIndex + 1), 1);
                }
            }
        }

        /// <summary>
        /// Layout: args[0] is the bool create flag, and each later element is an object[] of status
        /// outputs. Elements that are GPIOutput go to ScheduleUpdateGPIOut; all others are cast to
        /// CPanelLED, so they must be one of those two types.
        /// </summary>
        private void UpdateTSIStatusOutput(TSISystem tsi, object[] args) {
            bool createStatus = false;
            PortDeviceList.BuildBasePortAddress();
            for (int i = 0; i < args.Length; i++) {
                if (i == 0) {
                    createStatus = (bool)args[i];
                } else {
                    object[] destCopy = (object[])args[i];
                    for (int j = 0; j < destCopy.Length; j++) {
                        if (destCopy[j] is GPIOutput) {
                            tsi.scheduler.ScheduleUpdateGPIOut((GPIOutput)destCopy[j], createStatus, PortDeviceList.basePortAddressTable, "UpdateTSIStatusOutput", 199);
                        } else {
                            tsi.scheduler.ScheduleUpdateRCPLED((CPanelLED)destCopy[j], createStatus, PortDeviceList.basePortAddressTable);
                        }
                    }
                }
            }
        }

        private void UpdateTSIStatusOutputControl(TSISystem tsi, object[] args) {
            PortDeviceList.BuildBasePortAddress();
            for (int i = 0; i < args.Length; i++) {
                UpdateStatusOutputControlWrapper wrapper = (UpdateStatusOutputControlWrapper)args[i];
                // Wrappers with a null device or a null status output are skipped.
                if (wrapper.device != null  &&  wrapper.statusOutput != null) {
                    tsi.scheduler.ScheduleUpdateStatusOutputControl(wrapper.statusOutput, wrapper.device, PortDeviceList.basePortAddressTable);
                }
            }
        }

        /// <summary>
        /// Each arg is a GPIOutput or a CPanelLED. Each one gets a non-create update followed by a
        /// status output control update against its owner: the output unit's InterfaceUnit for a
        /// GPIOutput, or the LED's panel for a CPanelLED.
        /// </summary>
        private void UpdateTSIStatusOutputMessages(TSISystem tsi, object[] args) {
            PortDeviceList.BuildBasePortAddress();
            for (int i = 0; i < args.Length; i++) {
                object objectInfo = args[i];
                if (objectInfo is GPIOutput) {
                    tsi.scheduler.ScheduleUpdateGPIOut((GPIOutput)objectInfo, false, PortDeviceList.basePortAddressTable, "UpdateTSIStatusOutputMessages", 245);
                    tsi.scheduler.ScheduleUpdateStatusOutputControl((GPIOutput)objectInfo, ((GPIOutput)objectInfo).GPIOutputUnit.InterfaceUnit, PortDeviceList.basePortAddressTable);
                }
                else {
                    tsi.scheduler.ScheduleUpdateRCPLED((CPanelLED)objectInfo, false, PortDeviceList.basePortAddressTable);
                    tsi.scheduler.ScheduleUpdateStatusOutputControl((CPanelLED)objectInfo, ((CPanelLED)objectInfo).ControlPanel.ControlPanel, PortDeviceList.basePortAddressTable);
                }
            }
        }

        /// <summary>
        /// Each arg must be a GPIOutput. During a rename, the copy held in the shared field
        /// currentRowGpoCopy is scheduled first with the rename flag set, and then the current gpo
        /// without it.
        /// </summary>
        private void new_UpdateTSIStatusOutputMessages(TSISystem tsi, object[] args) {
            Utils.WriteDebugOutput63(Utils.__FUNCTION__("new_UpdateTSIStatusOutputMessages") + "-" + Utils.__LINE__(263), true);
            PortDeviceList.BuildBasePortAddress();

            for (int i = 0; i < args.Length; i++) {
                object objectInfo = args[i];
                GPIOutput gpo = (GPIOutput)objectInfo;

                // Worked case: with RenameInProgress set, count is 2. At j=0, rename is true and
                // the copy is sent; at j=1, rename is false and gpo is sent. Without a rename,
                // only gpo is sent, with false.
                int count = gpo.RenameInProgress ? 2 : 1;
                for (int j = 0; j < count; j++) {                                              //Use the current values of gpo (j=1) and the last values of gpo (j=0) if rename in progress
                    bool rename = (j == 0) && gpo.RenameInProgress;
                    objectInfo = rename ? currentRowGpoCopy : gpo;
                    if (objectInfo is GPIOutput) {
                        tsi.scheduler.ScheduleUpdateGPIOut((GPIOutput)objectInfo, rename, PortDeviceList.basePortAddressTable, "new_UpdateTSIStatusOutputMessages", 281);
                    } else {
                        tsi.scheduler.ScheduleUpdateRCPLED((CPanelLED)objectInfo, rename, PortDeviceList.basePortAddressTable);
                    }
                }

                // After the loop, objectInfo holds the last object sent, which is gpo, so the
                // control update always uses the current values.
                if (objectInfo is GPIOutput) {
                    tsi.scheduler.ScheduleUpdateStatusOutputControl((GPIOutput)objectInfo, ((GPIOutput)objectInfo).GPIOutputUnit.InterfaceUnit, PortDeviceList.basePortAddressTable);
                }
                else {
                    tsi.scheduler.ScheduleUpdateStatusOutputControl((CPanelLED)objectInfo, ((CPanelLED)objectInfo).ControlPanel.ControlPanel, PortDeviceList.basePortAddressTable);
                }
            }
        }

        private void UpdateTSIOutputControl(TSISystem tsi, object[] args) {
            for (int i = 0; i < args.Length; i++) {
                Destination dest = (Destination)args[i];
                // Passes a zero-based position and the total count with each destination, whereas
                // UpdateTSIVariableControl passes a one-based position.
                tsi.scheduler.ScheduleUpdateResourceOutputControl(dest, i, args.Length);
            }
        }

        private void UpdateTSIVariableControl(TSISystem tsi, object[] args) {
            for (int i = 0; i < args.Length; i++) {
                GlobalExpression varHolder = (GlobalExpression)args[i];
                // Positions are one-based here. For example, the third of five expressions is sent
                // as 3 of 5.
                tsi.scheduler.ScheduleUpdateGlobalExpression(varHolder, (i + 1), args.Length);
            }
        }

        /// <summary>
        /// Each arg must be a UMDDevice, and each one is scheduled on its own as 1 of 1.
        /// </summary>
        private void UpdateTSIStatusDeviceOverride(TSISystem tsi, object[] args) {
            for (int i = 0; i < args.Length; i++) {
                UMDDevice device = (UMDDevice) args[i];
                tsi.scheduler.ScheduleUpdateStatusDeviceTextOverride(device, 1, 1);
            }
        }

        private void UpdateTSIStatusDeviceStaticVariables(TSISystem tsi, object[] args) {
            UMDDevice device = null;

            // The update is scheduled only when args holds exactly three elements: the UMDDevice,
            // the variables string and the property name. Any other length does nothing.
            if (args.Length == 3) {
                device = (UMDDevice)args[0];
                String variables = (String)args[1];
                String propertyName = (String)args[2];
                tsi.scheduler.ScheduleUpdateStatusDeviceStaticVariables(device, variables, propertyName, 1, 1);
            }
        }
    }
}

/*
 * Keeps the form's device, port, resource, UMD, monitor-wall and layout trees in step with the
 * lists held in Tables and PortDeviceList. Most update methods check a grid view's UpdateTree
 * flag, re-post themselves to the UI thread when InvokeRequired is set, and clear the shared
 * paintTree flag. They then run two passes: a removal pass that drops child nodes whose key or
 * text no longer finds a table entry, and an insert pass that adds a node, at or near its list
 * position, for each named entry missing from the tree. Node keys come from NodeName.Generate or
 * from the plain entry name, and the removal pass must decode them the same way to find the entry
 * again. The parallel-input branches share UpdateTreeListInterfaceDevice, which is driven by an
 * iterate delegate and a lookup delegate; the resource tree instead takes routers and switchers in
 * name order and places them after DestinationsNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        #region LCP
        #endregion
        #region Interface 

        /// <summary>
        /// Walks the EmberPlus list one entry per call: it returns the entry at index and advances
        /// index by one, or returns null once index reaches the count, which ends the while loop in
        /// UpdateTreeListInterfaceDevice. With two entries, calls with index 0, 1 and 2 return the
        /// first entry, the second entry, then null, leaving index at 2.
        /// </summary>
        public ParallelInterfaceDevice DeviceListEmberPlusIterate(string name, ref int index)
        {
            Tables.GetEmberPlusInterfaceDevice(name);
            if (index < Tables.interfaceDeviceEmberPlusList.Count)
            {
                return Tables.interfaceDeviceEmberPlusList[index++];
            }
            return null;
        }

        /// <summary>
        /// Same walk as DeviceListEmberPlusIterate over the GrassValleyLDK list; the entry returned
        /// depends only on index, so every entry comes back in list order whatever name is passed.
        /// </summary>
        public ParallelInterfaceDevice DeviceListGrassValleyLDKIterate(string name, ref int index)
        {
            Tables.GetGrassValleyLDKInterfaceDevice(name);
            if (index < Tables.interfaceDeviceGrassValleyLDKList.Count)
            {
                return Tables.interfaceDeviceGrassValleyLDKList[index++];
            }
            return null;
        }

        /// <summary>
        /// Same index walk over the Modbus RTU list, returning null past the end.
        /// </summary>
        public ParallelInterfaceDevice DeviceListModbusRtuIterate(string name, ref int index)
        {
            Tables.GetModbusInterfaceRtuDevice(name);
            if (index < Tables.interfaceDeviceModbusRtuList.Count)
            {
                return Tables.interfaceDeviceModbusRtuList[index++];
            }
            return null;
        }

        /// <summary>
        /// Same index walk over the Modbus ASCII list, returning null past the end.
        /// </summary>
        public ParallelInterfaceDevice DeviceListModbusAsciiIterate(string name, ref int index)
        {
            Tables.GetModbusInterfaceAsciiDevice(name);
            if (index < Tables.interfaceDeviceModbusAsciiList.Count)
            {
                return Tables.interfaceDeviceModbusAsciiList[index++];
            }
            return null;
        }
        /// <summary>
        /// Same index walk over the SMPTE 2110 list, returning null past the end.
        /// </summary>
        public ParallelInterfaceDevice DeviceListSmpte2110Iterate(string name, ref int index)
        {
            Tables.GetSmpte2110InterfaceDevice(name);
            if (index < Tables.interfaceDeviceSmpte2110List.Count)
            {
                return Tables.interfaceDeviceSmpte2110List[index++];
            }
            return null;
        }

        /// <summary>
        /// Same index walk over the Future list, returning null past the end.
        /// </summary>
        public ParallelInterfaceDevice DeviceListFutureIterate(string name, ref int index)
        {
            Tables.GetFutureInterfaceDevice(name);
            if (index < Tables.interfaceDeviceFutureList.Count)
            {
                return Tables.interfaceDeviceFutureList[index++];
            }
            return null;
        }

        /// <summary>
        /// Each Get method here forwards to the matching Tables lookup, giving a method that fits
        /// the GetInterfaceDevice delegate built by the UpdateTreeList wrappers below; a null
        /// result is what marks a tree node as stale.
        /// </summary>
        public ParallelInterfaceDevice Get4212InterfaceDevice(string name)
        {
            return Tables.Get4212InterfaceDevice(name);
        }

        public ParallelInterfaceDevice GetLCPInterfaceDevice(string name)
        {
            return Tables.GetLCPInterfaceDevice(name);
        }

        public ParallelInterfaceDevice GetEmberPlusInterfaceDevice(string name)
        {
            return Tables.GetEmberPlusInterfaceDevice(name);
        }

        public ParallelInterfaceDevice GetGrassValleyLDKInterfaceDevice(string name)
        {
            return Tables.GetGrassValleyLDKInterfaceDevice(name);
        }

        public ParallelInterfaceDevice GetModbusInterfaceRtuDevice(string name)
        {
            return Tables.GetModbusInterfaceRtuDevice(name);
        }

        public ParallelInterfaceDevice GetModbusInterfaceAsciiDevice(string name)
        {
            return Tables.GetModbusInterfaceAsciiDevice(name);
        }

        public ParallelInterfaceDevice GetSmpte2110InterfaceDevice(string name)
        {
            return Tables.GetSmpte2110InterfaceDevice(name);
        }

        public ParallelInterfaceDevice GetFutureInterfaceDevice(string name)
        {
            return Tables.GetFutureInterfaceDevice(name);
        }

        /// <summary>
        /// Shared sync for the parallel-input device branches: the iterate delegate lists the
        /// devices in table order and getDevice looks one up by node key. deviceName is the key of
        /// the branch node under ParallelDeviceGridView.ParentTreeListNode, such as "device4212",
        /// and the node keys and texts under it are the plain device names.
        /// </summary>
        public void UpdateTreeListInterfaceDevice(DeviceListIterate iterate, GetInterfaceDevice getDevice, string deviceName)
        {
            // Skips all work while the grid view has tree updates turned off.
            if (!ParallelDeviceGridView.UpdateTree)
            {
                return;
            }

            // Called from another thread, it re-posts itself with the same three arguments through
            // BeginInvoke and returns at once; the tree is then changed later on the UI thread.
            if (mainFormControl.InvokeRequired)
            {
                BeginInvoke(new UpdateTreeListInterfaceDeviceDelegate(UpdateTreeListInterfaceDevice), iterate, getDevice, deviceName);
                return;
            }

            // paintTree is the form's shared flag; it is held false while the nodes change and set
            // true at the end.
            paintTree = false;
            ParallelInterfaceDevice nthDevice;
            // A missing branch node ends the call without touching the tree.
            TreeNode deviceNode = ParallelDeviceGridView.ParentTreeListNode.Nodes[deviceName];
            if (deviceNode == null) return;

            // First pass drops each child whose key no longer finds a device. After a removal i is
            // stepped back, so the node that slid into slot i is checked too: with children A, B,
            // C and B gone, i visits 0 (A), 1 (B removed), then 1 again (C).
            for (int i = 0; i < deviceNode.Nodes.Count; i++)
            {
                TreeNode devNode = deviceNode.Nodes[i];
                nthDevice = getDevice(devNode.Name);
                if (nthDevice == null)
                {
                    deviceNode.Nodes.Remove(devNode);
                    i--;
                    continue;
                }
            }

            // The iterator has already advanced devIndex, so the insert index is held to the
            // node count. So with an empty tree and devices A, B, C, the nodes go in at 0, 1 and 2.
            int devIndex = 0;
            while ((nthDevice = iterate(deviceName, ref devIndex)) != null)
            {
                // Devices with an empty name get no node, and ContainsKey keeps an existing node
                // in place, so repeating the call adds no duplicates.
                if (!String.IsNullOrEmpty(nthDevice.Name))
                {
                    var nodeName = nthDevice.Name;
                    if (!deviceNode.Nodes.ContainsKey(nodeName))
                    {
                        deviceNode.Nodes.Insert(Math.Min(devIndex, deviceNode.Nodes.Count), nodeName, nthDevice.Name);
                    }
                }
            }
            paintTree = true;
        }

        /// <summary>
        /// Each wrapper below pairs one table's iterate and lookup methods with its branch key;
        /// this one feeds the "device4212" branch from DeviceList4212Iterate and
        /// Get4212InterfaceDevice.
        /// </summary>
        public void UpdateTreeList4212InterfaceDevice()
        {
            UpdateTreeListInterfaceDevice(new DeviceListIterate(DeviceList4212Iterate), new GetInterfaceDevice(Get4212InterfaceDevice), "device4212");
        }

        public void UpdateTreeListEmberPlusInterfaceDevice()
        {
            // Feeds the "deviceEmberPlus" branch; the other wrappers differ only in their
            // delegates and branch key.
            UpdateTreeListInterfaceDevice(new DeviceListIterate(DeviceListEmberPlusIterate), new GetInterfaceDevice(GetEmberPlusInterfaceDevice), "deviceEmberPlus");
        }

        public void UpdateTreeListGrassValleyLDKInterfaceDevice()
        {
            UpdateTreeListInterfaceDevice(new DeviceListIterate(DeviceListGrassValleyLDKIterate), new GetInterfaceDevice(GetGrassValleyLDKInterfaceDevice), "deviceLDK");
        }

        public void UpdateTreeListModbusRtuInterfaceDevice()
        {
            UpdateTreeListInterfaceDevice(new DeviceListIterate(DeviceListModbusRtuIterate), new GetInterfaceDevice(GetModbusInterfaceRtuDevice), "deviceModbusRtu");
        }

        public void UpdateTreeListModbusAsciiInterfaceDevice()
        {
            UpdateTreeListInterfaceDevice(new DeviceListIterate(DeviceListModbusAsciiIterate), new GetInterfaceDevice(GetModbusInterfaceAsciiDevice), "deviceModbusAscii");
        }
        public void UpdateTreeListSmpte2110InterfaceDevice()
        {
            UpdateTreeListInterfaceDevice(new DeviceListIterate(DeviceListSmpte2110Iterate), new GetInterfaceDevice(GetSmpte2110InterfaceDevice), "device2110");
        }
        public void UpdateTreeListFutureInterfaceDevice()
        {
            UpdateTreeListInterfaceDevice(new DeviceListIterate(DeviceListFutureIterate), new GetInterfaceDevice(GetFutureInterfaceDevice), "deviceFuture");
        }

        /// <summary>
        /// Same two passes as UpdateTreeListInterfaceDevice, written out for the RCP list. Unlike
        /// the generic path, added nodes are keyed by NodeName.Generate("ParallelInputs",
        /// "RCPDevice", name) with the plain name as text, and the removal pass hands that key to
        /// Tables.GetRCPInterfaceDevice.
        /// </summary>
        public void UpdateTreeListRCPInterfaceDevice()
        {
            if (!ParallelDeviceGridView.UpdateTree)
            {
                return;
            }

            if (mainFormControl.InvokeRequired)
            {
                // MethodInvoker is enough here because the method takes no arguments.
                BeginInvoke(new MethodInvoker(UpdateTreeListRCPInterfaceDevice));
                return;
            }

            paintTree = false;
            ParallelInterfaceDevice nthDevice;
            TreeNode deviceNode = ParallelDeviceGridView.ParentTreeListNode.Nodes["deviceRCP"];
            if (deviceNode == null) return;
            for (int i = 0; i < deviceNode.Nodes.Count; i++)
            {
                TreeNode devNode = deviceNode.Nodes[i];
                nthDevice = Tables.GetRCPInterfaceDevice(devNode.Name);
                if (nthDevice == null)
                {
                    deviceNode.Nodes.Remove(devNode);
                    i--;
                    continue;
                }
            }
            // The insert pass uses the device's list index i directly, so a tree built from empty
            // follows table order; a device that already has a node keeps it where it is.
            for (int i = 0; i < Tables.interfaceDeviceRCPList.Count; i++)
            {
                nthDevice = Tables.interfaceDeviceRCPList[i];
                if (!String.IsNullOrEmpty(nthDevice.Name))
                {
                    var nodeName = NodeName.Generate("ParallelInputs", "RCPDevice", Tables.interfaceDeviceRCPList[i].Name);
                    if (!deviceNode.Nodes.ContainsKey(nodeName))
                    {
                        deviceNode.Nodes.Insert(i, nodeName, nthDevice.Name);
                    }
                }
            }
            paintTree = true;
        }

        /// <summary>
        /// Syncs the "deviceLCP" branch with Tables.LCPDeviceList, using the same
        /// remove-then-insert passes and keys built with the "LCPDevice" title.
        /// </summary>
        public void UpdateTreeListLCPInterfaceDevice()
        {
            if (!ParallelDeviceGridView.UpdateTree)
            {
                return;
            }

            if (mainFormControl.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateTreeListLCPInterfaceDevice));
                return;
            }
            paintTree = false;
            LCPDevice nthDevice;
            TreeNode deviceNode = ParallelDeviceGridView.ParentTreeListNode.Nodes["deviceLCP"];
            if (deviceNode == null) return;
            for (int i = 0; i < deviceNode.Nodes.Count; i++)
            {
                TreeNode devNode = deviceNode.Nodes[i];
                // The removal pass looks each node key up through GetLCPInterfaceDevice, while the
                // insert pass reads LCPDeviceList directly.
                nthDevice = Tables.GetLCPInterfaceDevice(devNode.Name);
                if (nthDevice == null)
                {
                    deviceNode.Nodes.Remove(devNode);
                    i--;
                    continue;
                }
            }
            for (int i = 0; i < Tables.LCPDeviceList.Count; i++)
            {
                nthDevice = Tables.LCPDeviceList[i];
                if (!String.IsNullOrEmpty(nthDevice.Name))
                {
                    var nodeName = NodeName.Generate("ParallelInputs", "LCPDevice", Tables.LCPDeviceList[i].Name);
                    if (!deviceNode.Nodes.ContainsKey(nodeName))
                    {
                        deviceNode.Nodes.Insert(i, nodeName, nthDevice.Name);
                    }
                }
            }
            paintTree = true;
        }


        /// <summary>
        /// Syncs the profile branch of lcpProfileSetupGridView with Tables.LCPProfileList; its gate
        /// is ParallelDeviceGridView.UpdateTree, not a flag of its own grid view.
        /// </summary>
        public void UpdateTreeListLCPProfileSetups()
        {
            if (!ParallelDeviceGridView.UpdateTree)
            {
                return;
            }

            if (mainFormControl.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateTreeListLCPProfileSetups));
                return;
            }
            paintTree = false;
            LCPProfile nthDevice;
            TreeNode deviceNode = lcpProfileSetupGridView.ParentTreeListNode;
            if (deviceNode == null) return;
            for (int i = 0; i < deviceNode.Nodes.Count; i++)
            {
                TreeNode devNode = deviceNode.Nodes[i];
                nthDevice = Tables.GetLCPProfile(devNode.Name);
                if (nthDevice == null)
                {
                    deviceNode.Nodes.Remove(devNode);
                    i--;
                    continue;
                }
            }
            for (int i = 0; i < Tables.LCPProfileList.Count; i++)
            {
                nthDevice = Tables.LCPProfileList[i];
                if (!String.IsNullOrEmpty(nthDevice.Name))
                {
                    // Keys use the "Layout" and "LcpProfilesNode" pair, the same pair
                    // UpdateTreeListLCPProfileLayout uses for the layout tree.
                    var nodeName = NodeName.Generate("Layout", "LcpProfilesNode", Tables.LCPProfileList[i].Name);
                    if (!deviceNode.Nodes.ContainsKey(nodeName))
                    {
                        deviceNode.Nodes.Insert(i, nodeName, nthDevice.Name);
                    }
                }
            }
            paintTree = true;
        }


        /// <summary>
        /// Syncs the layoutTree "LcpPanelsNode" branch with Tables.LCPDeviceList and also prunes
        /// Tables.LCPPanelLayoutList, so a call changes table data as well as the tree.
        /// </summary>
        public void UpdateTreeListLCPPanelLayout()
        {
            if (!ParallelDeviceGridView.UpdateTree)
            {
                return;
            }

            if (mainFormControl.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateTreeListLCPPanelLayout));
                return;
            }
            paintTree = false;
            LCPDevice nthDevice;
            TreeNode lcpLayoutDeviceNode = layoutTree.Nodes["LcpPanelsNode"];
            if (lcpLayoutDeviceNode == null) return;
            //Remove layout entries that no longer exist
            for (int i = 0; i < lcpLayoutDeviceNode.Nodes.Count; i++)
            {
                TreeNode devNode = lcpLayoutDeviceNode.Nodes[i];
                // A node whose key no longer finds an LCP device is removed, and i is stepped back
                // as in the other removal passes.
                nthDevice = Tables.GetLCPDevice(devNode.Name);
                if (nthDevice == null)
                {
                    lcpLayoutDeviceNode.Nodes.Remove(devNode);
                    i--;
                    continue;
                }
            }
            // Drops each panel layout whose name no longer finds an LCP interface device. With
            // layouts P and Q and only P's device left, i visits 0 (P kept), 1 (Q removed, i back
            // to 0), then the loop ends at count 1.
            for (int i = 0; i < Tables.LCPPanelLayoutList.Count; i++)
            {
                if (Tables.GetLCPInterfaceDevice(Tables.LCPPanelLayoutList[i].Name) == null)
                {
                    Tables.LCPPanelLayoutList.Remove(Tables.LCPPanelLayoutList[i]);
                    i--;
                }
            }
            // Panel nodes come from the device list, not from LCPPanelLayoutList, so each named
            // LCP device gets a node here whether or not a panel layout entry exists for it.
            for (int i = 0; i < Tables.LCPDeviceList.Count; i++)
            {
                nthDevice = Tables.LCPDeviceList[i];
                if (!String.IsNullOrEmpty(nthDevice.Name))
                {
                    var nodeName = NodeName.Generate("Layout", "LcpPanelsNode", Tables.LCPDeviceList[i].Name);
                    if (!lcpLayoutDeviceNode.Nodes.ContainsKey(nodeName))
                    {
                        lcpLayoutDeviceNode.Nodes.Insert(i, nodeName, nthDevice.Name);
                    }
                }
            }
            paintTree = true;
        }

        /// <summary>
        /// Syncs the layoutTree "LcpProfilesNode" branch with Tables.LCPProfileLayoutList. It
        /// returns when mainFormControl is null, before InvokeRequired is read.
        /// </summary>
        public void UpdateTreeListLCPProfileLayout()
        {
            if (mainFormControl == null)
                return;
            LCPLayout nthDevice = null;
            if (!ParallelDeviceGridView.UpdateTree)
            {
                return;
            }

            if (mainFormControl.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateTreeListLCPProfileLayout));
                return;
            }
            paintTree = false;
            TreeNode LCPLayoutNode = layoutTree.Nodes["LcpProfilesNode"];
            if (LCPLayoutNode == null) return;
            //Remove layout entries that no longer exist
            for (int i = 0; i < LCPLayoutNode.Nodes.Count; i++)
            {
                TreeNode devNode = LCPLayoutNode.Nodes[i];
                // Node keys are passed unchanged to GetLCPProfileLayout; a null result removes the
                // node.
                nthDevice = Tables.GetLCPProfileLayout(devNode.Name);
                if (nthDevice == null)
                {
                    LCPLayoutNode.Nodes.Remove(devNode);
                    i--;
                    continue;
                }
            }
            for (int i = 0; i < Tables.LCPProfileLayoutList.Count; i++)
            {
                nthDevice = Tables.LCPProfileLayoutList[i];
                if (!String.IsNullOrEmpty(nthDevice.Name))
                {
                    var nodeName = NodeName.Generate("Layout", "LcpProfilesNode", Tables.LCPProfileLayoutList[i].Name);
                    if (!LCPLayoutNode.Nodes.ContainsKey(nodeName))
                    {
                        LCPLayoutNode.Nodes.Insert(i, nodeName, nthDevice.Name);
                    }
                }
            }
            paintTree = true;
        }

        /// <summary>
        /// Syncs the "deviceVGPI" branch with Tables.interfaceDeviceVGPIList, keying nodes with the
        /// "VirtualGPIDevice" title and the plain name as text.
        /// </summary>
        public void UpdateTreeListVGPIInterfaceDevice()
        {
            if (!ParallelDeviceGridView.UpdateTree)
            {
                return;
            }

            if (mainFormControl.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateTreeListVGPIInterfaceDevice));
                return;
            }

            paintTree = false;
            ParallelInterfaceDevice nthDevice;
            TreeNode deviceNode = ParallelDeviceGridView.ParentTreeListNode.Nodes["deviceVGPI"];
            if (deviceNode == null) return;
            for (int i = 0; i < deviceNode.Nodes.Count; i++)
            {
                TreeNode devNode = deviceNode.Nodes[i];
                nthDevice = Tables.GetVGPIInterfaceDevice(devNode.Name);
                if (nthDevice == null)
                {
                    deviceNode.Nodes.Remove(devNode);
                    i--;
                    continue;
                }
            }
            for (int i = 0; i < Tables.interfaceDeviceVGPIList.Count; i++)
            {
                nthDevice = Tables.interfaceDeviceVGPIList[i];
                if (!String.IsNullOrEmpty(nthDevice.Name))
                {
                    var nodeName = NodeName.Generate("ParallelInputs", "VirtualGPIDevice", nthDevice.Name);
                    if (!deviceNode.Nodes.ContainsKey(nodeName))
                    {
                        deviceNode.Nodes.Insert(i, nodeName, nthDevice.Name);
                    }
                }
            }
            paintTree = true;
        }

        #endregion

        #region Port (SWR, RTR, UMD, GPI and LCP)
        #region Ports
        /// <summary>
        /// Refreshes the port branches for the SWR, RTR, GPI, UMD and LCP lists in that order; each
        /// call does its own thread check, so from a worker thread this posts five separate UI
        /// updates.
        /// </summary>
        public void UpdateTreeListAllPortNames()
        {
            foreach (BindingList<PortDevice> list in new BindingList<PortDevice>[] { PortDeviceList.swrPortDeviceList, PortDeviceList.rtrPortDeviceList, PortDeviceList.gpiPortDeviceList, PortDeviceList.umdPortDeviceList, PortDeviceList.lcpPortDeviceList })
                UpdateTreeListPortNames(list);
        }

        /// <summary>
        /// Syncs one port branch under hardwareTree "PortsNode" with the given list. The list is
        /// matched by reference against the five PortDeviceList lists to choose the branch and the
        /// key title; any other list leaves the tree as it was.
        /// </summary>
        public void UpdateTreeListPortNames(BindingList<PortDevice> pd)
        {
            if (!portDeviceGridView.UpdateTree || mainFormControl == null)
                return;

            if (mainFormControl.InvokeRequired)
            {
                // Re-posts through mainFormControl with the same list object, so the reference
                // checks below still match when it runs on the UI thread.
                mainFormControl.BeginInvoke(new UpdatePortNameDelegate(UpdateTreeListPortNames), pd);
                return;
            }

            paintTree = false;
            TreeNode port_node;
            string nodeTitle;
            if (pd == PortDeviceList.swrPortDeviceList)
            {
                port_node = hardwareTree.Nodes["PortsNode"].Nodes["swrPorts"];
                nodeTitle = "PortsSWR";
            }
            else if (pd == PortDeviceList.rtrPortDeviceList)
            {
                port_node = hardwareTree.Nodes["PortsNode"].Nodes["rtrPorts"];
                nodeTitle = "PortsRTR";
            }
            else if (pd == PortDeviceList.umdPortDeviceList)
            {
                port_node = hardwareTree.Nodes["PortsNode"].Nodes["umdPorts"];
                nodeTitle = "PortsUMD";
            }
            else if (pd == PortDeviceList.lcpPortDeviceList)
            {
                port_node = hardwareTree.Nodes["PortsNode"].Nodes["lcpPorts"];
                nodeTitle = "PortsLCP";
            }
            else if (pd == PortDeviceList.gpiPortDeviceList)
            {
                port_node = hardwareTree.Nodes["PortsNode"].Nodes["gpiPorts"];
                nodeTitle = "PortsGPI";
            }
            else
            {
                // paintTree is restored before leaving, so an unrecognised list does not leave
                // painting off.
                paintTree = true;
                return;
            }
            // For Mono: a node removed under a collapsed node (a renamed port's) has the shown rows after
            // it numbered from a hidden node's stale row, so they were drawn over the rows above and the
            // rows below were left blank until the tab was changed. EndUpdate numbers them from the top.
            hardwareTree.BeginUpdate();
            // Removal compares node text with each port's Name rather than using the node key, so
            // a renamed port's old node is dropped here and a node with the new name is added
            // below.
            for (int i = 0; i < port_node.Nodes.Count; i++)
            {
                Boolean found = false;
                foreach (PortDevice port in pd)
                {
                    if (port_node.Nodes[i].Text == port.Name)
                    {
                        found = true;
                        break;
                    }
                }
                // Stepping i back after RemoveAt keeps the node that moved into slot i from being
                // skipped.
                if (found == false)
                {
                    port_node.Nodes.RemoveAt(i);
                    i--;
                }
            }
            // The insert pass keys nodes by NodeName.Generate("Hardware", nodeTitle, name) and
            // places each new node near its list position. With ports X, Y, Z and only Y missing
            // from the tree, Y goes in at index Min(1, 2) = 1, between X and Z.
            for (int i = 0; i < pd.Count; i++)
            {
                if (!String.IsNullOrEmpty(pd[i].Name))
                {
                    var nodeName = NodeName.Generate("Hardware", nodeTitle, pd[i].Name);
                    if (!port_node.Nodes.ContainsKey(nodeName))
                    {
                        // For Mono: Insert refuses an index past the last node, as a row of a repeated name
                        // above leaves it (it has no node of its own); .NET puts the node last, as here.
                        port_node.Nodes.Insert(Math.Min(i, port_node.Nodes.Count), nodeName, pd[i].Name);
                    }
                }
            }
            hardwareTree.EndUpdate();
            paintTree = true;
        }
        #endregion
        #endregion

        #region Sources and Destinations
        /// <summary>
        /// Rebuilds the router and switcher entries that sit after "DestinationsNode" at the top
        /// level of sourceSignalTree. Unlike the other methods it uses Invoke, so a worker-thread
        /// caller blocks until the UI thread has run the update.
        /// </summary>
        public void UpdateResourceInOutTree()
        {
            if (!resIOGridView.UpdateTree || mainFormControl == null)
                return;

            if (mainFormControl.InvokeRequired)
            {
                Invoke(new MethodInvoker(UpdateResourceInOutTree));
                return;
            }
            // destIndex starts one past DestinationsNode; each call to AddResourceInputOutputNode
            // below receives the current value, and destIndex then moves on by two.
            int destIndex = sourceSignalTree.Nodes["DestinationsNode"].Index;
            destIndex++;
            // The removal pass walks the top-level nodes backward, from the last down to the one
            // just past DestinationsNode, so removing a node never shifts one still to be visited;
            // the lower bound is read again on every pass.
            paintTree = false;

            // remove any router entries that no longer exist or
            // level entries no longer exist in routers/switchers
            for (int i = sourceSignalTree.Nodes.Count -1; i > sourceSignalTree.Nodes["DestinationsNode"].Index; i--)
            {
                // check if exists in router dictionary
                TreeNode devNode = sourceSignalTree.Nodes[i];
                // Each node key is decoded, and its destNodeName is split into device, level and
                // instance; nodes that carry an instance are left alone by this pass.
                NodeName.NodeNameStruct nns = NodeName.Read(devNode.Name);
                string baseObject = "";
                string baseLevel = "";
                string instance = "";
                Utils.ReadSwitcherRouterName(nns.destNodeName, ref baseObject, ref baseLevel, ref instance);
                
                // Is the devNode associated with a router/switcher and remove it if the router/switcher is gone
                if (String.IsNullOrEmpty(instance))
                {
                    // Don't display DA device resources if not supposed to.
                    TopologyObject nthDevice = null;
                    // With Config.FilterDADevice set, the device named Session.DADeviceName counts
                    // as absent, so its nodes are removed.
                    if (Config.FilterDADevice && baseObject == Session.DADeviceName)
                        nthDevice = null;
                    else
                        nthDevice = Tables.GetSwitcherRouterEntry(baseObject);
                    if (nthDevice != null)
                    {
                        // A router node survives only while the router still has that level; a
                        // switcher node survives as long as the switcher exists, matching the
                        // single level-less node the add pass gives each switcher.
                        if (nthDevice.GetDeviceType() == PortDeviceType.ROUTER)
                        {
                            if (nthDevice.Levels.HasLevel(baseLevel))
                            {
                                // Node exists, nothing to remove - go to next node
                                continue;
                            }
                        }
                        else if (nthDevice.GetDeviceType() == PortDeviceType.SWITCHER)
                        {
                            // Node exists, nothing to remove - go to next node
                            continue;
                        }
                    }

                    // Node does not exist in the table - remove node from TreeView
                    // This is executed if nthDevice == null or nthDevice.GetDeviceType() != PortDeviceType.SWITCHER and != PortDeviceType.ROUTER
                    // OR router/switcher level doesn't exist
                    for (int j = 0; j < devNode.Nodes.Count; j--, j++)
                    {
                        // The loop's "j--, j++" leaves j at 0, so each pass removes the current
                        // first child, dropping its header registration first if it has one, until
                        // the device node has no children left.
                        TreeNode nthNamedNode = devNode.Nodes[j];
                        if (sourceSignalTree.IsHeaderNode(nthNamedNode))
                            sourceSignalTree.RemoveHeaderNode(nthNamedNode);

                        devNode.Nodes[j].Remove();
                    }

                    // The device node's own header registration is removed before the node leaves
                    // the tree.
                    sourceSignalTree.RemoveHeaderNode(devNode);
                    sourceSignalTree.Nodes.Remove(devNode);
                }
            }

            //Create a Dictionary with the names and indexes of the routers
            Dictionary<string, int> routerDevices = new Dictionary<string, int>();
            // Maps each router name to its list index; the names must be distinct, because
            // Dictionary.Add throws on a repeated key.
            for (int i = 0; i < Tables.switcherRouterDeviceList.Count; i++)
            {
                routerDevices.Add(Tables.switcherRouterDeviceList[i].Name, i);
            }

            //Each iteration of the loop retrieves the next router in alphabetical order
            foreach (KeyValuePair<string, int> pair in routerDevices.OrderBy(pair => pair.Key))
            {
                // Devices are visited in name order while i keeps the list index. With router B at
                // index 0 and router A at index 1, each adding one node, A is added at the first
                // destIndex and B two places later.
                TopologyObject nthDevice = Tables.switcherRouterDeviceList[pair.Value];
                int i = pair.Value;

                // Devices with an empty name get no node.
                if (Tables.switcherRouterDeviceList[i].Name != "")
                {
                    if (Tables.switcherRouterDeviceList[i].GetDeviceType() == PortDeviceType.ROUTER)
                    {
                        // Don't display DA device resources if not supposed to.
                        if (Config.FilterDADevice == false || (Config.FilterDADevice == true && Tables.switcherRouterDeviceList[i].Name != Session.DADeviceName))
                        {
                            // Add one node for each Level
                            if (Tables.switcherRouterDeviceList[i].Levels.Count > 0)
                            {
                                // Adds one node per level in sorted level order; a router with
                                // levels L2 and L1 adds L1 at destIndex d and L2 at d + 2.
                                List<string> sortedRouterList = new List<string>(Tables.switcherRouterDeviceList[i].Levels.GetLevels());
                                sortedRouterList.Sort();
                                foreach (string levelName in sortedRouterList)
                                {
                                    AddResourceInputOutputNode(Tables.switcherRouterDeviceList[i], levelName, destIndex);
                                    destIndex++;
                                    destIndex++;
                                }
                            }
                            // Check if the Device has Try Operational Resources enabled
                            else if (Tables.switcherRouterDeviceList[i].GetResourceDeviceInfo() != null && Tables.switcherRouterDeviceList[i].GetResourceDeviceInfo().OptionalLevel == true)
                            {
                                // Add one Node for the whole router. Null as levelName is intended here
                                AddResourceInputOutputNode(Tables.switcherRouterDeviceList[pair.Value], null, destIndex);
                                destIndex++;
                                destIndex++;
                            }
                        }
                    }
                    else
                    {
                        // Add one Node for the whole switcher. Null as levelName is intended here
                        AddResourceInputOutputNode(Tables.switcherRouterDeviceList[i], null, destIndex);
                        destIndex++;
                        destIndex++;
                    }
                }
            }

            paintTree = true;
        }

        /// <summary>
        /// Refreshes the views that depend on the DA device in order: the availability list, the
        /// dynamic switcher and router columns of the SIGNALS and SOURCE grids, then the source and
        /// destination tree, which reads Config.FilterDADevice when rebuilt.
        /// </summary>
        private void UpdateResourcesForDADevice()
        {
            UpdateAvailabilityResourceDeviceList();
            UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
            UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
            UpdateResourceInOutTree();
        }

        #endregion

        #region UMD Displays
        /// <summary>
        /// A cell value change starts RunUMDDisplayThread instead of updating the tree directly.
        /// </summary>
        public void UpdateTreeListUMDNamesOnCellValueChange()
        {
            RunUMDDisplayThread();
        }
        public void UpdateTreeListUMDNames()
        {
            UpdateTreeListUMDNamesExecute();
        }
        /// <summary>
        /// Syncs UMDGridView.ParentTreeListNode with Tables.umdDeviceList, keying nodes by each
        /// unit's UniqueID so that a node's text can follow name changes.
        /// </summary>
        public void UpdateTreeListUMDNamesExecute()
        {
            if (!UMDGridView.UpdateTree)
                return;

            if (mainFormControl.InvokeRequired)
            {
                // Re-posts through UpdateTreeListUMDNames, which calls back into this method on
                // the UI thread.
                mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListUMDNames));
                return;
            }
            paintTree = false;
            UMDDevice nthDevice;
            for (int i = 0; i < UMDGridView.ParentTreeListNode.Nodes.Count; i++)
            {
                TreeNode devNode = UMDGridView.ParentTreeListNode.Nodes[i];

                // The node key is decoded to recover the UniqueID it was built from; a unit no
                // longer found by that ID loses its node.
                nthDevice = Tables.GetUMDDeviceByUniqueID(NodeName.Read(devNode.Name).destNodeName);
                if (nthDevice == null)
                {
                    UMDGridView.ParentTreeListNode.Nodes.Remove(devNode);
                    i--;
                    continue;
                }
            }

            for (int i = 0; i < Tables.umdDeviceList.Count; i++)
            {
                nthDevice = Tables.umdDeviceList[i];
                if (!String.IsNullOrEmpty(nthDevice.Name))
                {
                    var nodeName = NodeName.Generate("Hardware", "UMD", Tables.umdDeviceList[i].UniqueID);
                    if (!UMDGridView.ParentTreeListNode.Nodes.ContainsKey(nodeName))
                    {
                        // For Mono: Insert refuses an index past the last node, as a unit of a repeated port/serial #/
                        // section or with no name above leaves it (it has no node of its own); .NET puts the node last.
                        UMDGridView.ParentTreeListNode.Nodes.Insert(Math.Min(i, UMDGridView.ParentTreeListNode.Nodes.Count), nodeName, nthDevice.Name);
                    }
                    else
                    {
                        // An existing node keeps its place, and only its text is rewritten when
                        // the unit's Name has changed: a node labelled A becomes B after the unit
                        // is renamed to B.
                        if (UMDGridView.ParentTreeListNode.Nodes[nodeName].Text != nthDevice.Name)
                        {
                            UMDGridView.ParentTreeListNode.Nodes[nodeName].Text = nthDevice.Name;
                        }
                    }
                }
            }
            paintTree = true;
        }
        #endregion

        #region Monitor Walls
        /// <summary>
        /// Syncs layoutTree "MonitorWallNode" with Tables.monitorWallList, keying nodes by the
        /// plain wall name.
        /// </summary>
        public void UpdateTreeListMonitorWalls()
        {
            // Don't run if we are suppose to stop updating the tree.
            if (!monitorWallGridView.UpdateTree)
                return;

            if (mainFormControl.InvokeRequired)
            {
                mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListMonitorWalls));
                return;
            }
            paintTree = false;
            MonitorWall nthDevice;
            TreeNode monitorDeviceNode = layoutTree.Nodes["MonitorWallNode"];
            for (int i = 0; i < monitorDeviceNode.Nodes.Count; i++)
            {
                TreeNode devNode = monitorDeviceNode.Nodes[i];
                nthDevice = Tables.GetMonitorWall(devNode.Name);
                if (nthDevice == null)
                {
                    // The node's header registration is removed along with the node.
                    layoutTree.RemoveHeaderNode(devNode);
                    monitorDeviceNode.Nodes.Remove(devNode);
                    i--;
                    continue;
                }
            }
            for (int i = 0; i < Tables.monitorWallList.Count; i++)
            {
                nthDevice = Tables.monitorWallList[i];
                if (!String.IsNullOrEmpty(nthDevice.Name))
                {
                    var nodeName = nthDevice.Name;
                    if (!monitorDeviceNode.Nodes.ContainsKey(nodeName))
                    {
                        // New walls are inserted at their list index.
                        monitorDeviceNode.Nodes.Insert(i, nodeName, nthDevice.Name);
                    }
                }
            }
            paintTree = true;
        }

        #endregion

        #region Layout
        /// <summary>
        /// Syncs layoutTree "RCPNode" with Tables.RCPLayoutList; its gate is
        /// monitorWallGridView.UpdateTree, so turning that flag off stops this tree as well.
        /// </summary>
        public void UpdateTreeListRCPLayouts()
        {
            // Don't run if we are suppose to stop updating the tree.
            if (!monitorWallGridView.UpdateTree)
                return;

            if (mainFormControl.InvokeRequired)
            {
                mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListRCPLayouts));
                return;
            }
            paintTree = false;
            RCPLayout nthDevice;
            TreeNode monitorDeviceNode = layoutTree.Nodes["RCPNode"];
            // Remove nodes from tree that are no longer in table.
            for (int i = 0; i < monitorDeviceNode.Nodes.Count; i++)
            {
                TreeNode devNode = monitorDeviceNode.Nodes[i];
                // Node keys are decoded back to the layout name for the lookup.
                nthDevice = Tables.GetRCPLayout(NodeName.Read(devNode.Name).destNodeName);
                if (nthDevice == null)
                {
                    layoutTree.RemoveHeaderNode(devNode);
                    monitorDeviceNode.Nodes.Remove(devNode);
                    i--;
                    continue;
                }
            }
            // Add nodes that are in the table but not in the tree.
            for (int i = 0; i < Tables.RCPLayoutList.Count; i++)
            {
                nthDevice = Tables.RCPLayoutList[i];
                if (!String.IsNullOrEmpty(nthDevice.Name))
                {
                    var nodeName = NodeName.Generate("Layout", "Layout", nthDevice.Name);
                    if (!monitorDeviceNode.Nodes.ContainsKey(nodeName))
                    {
                        // The key is built from the name alone while the text gets " - Layout"
                        // appended, so a layout named Cam1 shows as "Cam1 - Layout" but is found
                        // under the key for Cam1.
                        monitorDeviceNode.Nodes.Insert(i, nodeName, nthDevice.Name + " - Layout");
                    }
                }
            }
            paintTree = true;
        }

        /// <summary>
        /// Syncs two parallel branches, "tallyMapsNode" and "tallyMapsInputNode", with
        /// Tables.tallyMapList. Both branches are read and changed at the same index, so they must
        /// hold the same tally maps in the same order.
        /// </summary>
        public void UpdateTreeListTallyMaps()
        {
            // Don't run if we are suppose to stop updating the tree.
            if (!monitorWallGridView.UpdateTree)
                return;

            if (mainFormControl.InvokeRequired)
            {
                mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListTallyMaps));
                return;
            }
            paintTree = false;
            TallyMap nthDevice;
            TreeNode monitorDeviceNode = layoutTree.Nodes["tallyMapsNode"];
            TreeNode monitorInputDeviceNode = layoutTree.Nodes["tallyMapsInputNode"];
            // Remove nodes from tree that are no longer in table.
            for (int i = 0; i < monitorDeviceNode.Nodes.Count; i++)
            {
                TreeNode devNode = monitorDeviceNode.Nodes[i];
                // The input node at the same position is taken as devNode's partner and is removed
                // with it.
                TreeNode devInputNode = monitorInputDeviceNode.Nodes[i];
                nthDevice = Tables.GetTallyMap(NodeName.Read(devNode.Name).destNodeName);
                if (nthDevice == null)
                {
                    layoutTree.RemoveHeaderNode(devNode);
                    monitorDeviceNode.Nodes.Remove(devNode);
                    monitorInputDeviceNode.Nodes.Remove(devInputNode);
                    i--;
                    continue;
                }
            }
            // Add nodes that are in the table but not in the tree.
            for (int i = 0; i < Tables.tallyMapList.Count; i++)
            {
                nthDevice = Tables.tallyMapList[i];
                if (!String.IsNullOrEmpty(nthDevice.Name))
                {
                    // Both keys come from the map name with different titles; the "TallyMapInputs"
                    // key is what UpdateTreeListTallyMapInputs decodes to find a map's input
                    // branch.
                    var nodeName = NodeName.Generate("Layout", "Layout", nthDevice.Name);
                    var nodeInputName = NodeName.Generate("Layout", "TallyMapInputs", nthDevice.Name);
                    if (!monitorDeviceNode.Nodes.ContainsKey(nodeName))
                    {
                        monitorDeviceNode.Nodes.Insert(i, nodeName, nthDevice.Name);
                        // The new input node is registered as a header node; only the main
                        // branch's ContainsKey decides whether both nodes are added.
                        TreeNode nNode = monitorInputDeviceNode.Nodes.Insert(i, nodeInputName, nthDevice.Name);
                        layoutTree.AddHeaderNode(nNode);

                    }
                }
            }
            paintTree = true;
        }

        /// <summary>
        /// Syncs the input children of one tally map's node under "tallyMapsInputNode" with that
        /// map's inputs. A null map does nothing, and a call from another thread re-posts itself
        /// with the same map.
        /// </summary>
        public void UpdateTreeListTallyMapInputs(TallyMap mainTallyMap)
        {
            TallyMapInput nthDevice = null;
            TreeNode monitorDeviceNode = null;
            if (!mainFormControl.InvokeRequired)
            {
                if (mainTallyMap != null)
                {
                    paintTree = false;
                    // Finds the map's input node by decoding each child key and comparing its
                    // destNodeName with the map name; if none matches, nothing is changed.
                    foreach (TreeNode nthSourceNode in layoutTree.Nodes["tallyMapsInputNode"].Nodes)
                    {
                        if (NodeName.Read(nthSourceNode.Name).destNodeName == mainTallyMap.Name)
                        {
                            monitorDeviceNode = nthSourceNode;
                            break;
                        }
                    }
                    if (monitorDeviceNode != null)
                    {
                        for (int i = 0; i < monitorDeviceNode.Nodes.Count; i++)
                        {
                            TreeNode devNode = monitorDeviceNode.Nodes[i];
                            NodeName.NodeNameStruct nns = NodeName.Read(devNode.Name);
                            // Child keys decode to an input's UniqueID, which is looked up in
                            // pkTallyMapHash; a null result removes the node, and i is stepped
                            // back.
                            nthDevice = (TallyMapInput)mainTallyMap.pkTallyMapHash[nns.destNodeName];
                            if (nthDevice == null)
                            {
                                monitorDeviceNode.Nodes.Remove(devNode);
                                i--;
                                continue;
                            }
                        }
                        // Inputs with an empty UniqueID get no node; the others go in at their
                        // list index with the input's Name as text.
                        for (int i = 0; i < mainTallyMap.GetTallyMapInputs().Count; i++)
                        {
                            nthDevice = mainTallyMap.GetTallyMapInputs()[i];
                            if (!String.IsNullOrEmpty(nthDevice.UniqueID))
                            {
                                var nodeName = NodeName.Generate("Layout", "TallyMapInputs", nthDevice.UniqueID);
                                if (!monitorDeviceNode.Nodes.ContainsKey(nodeName))
                                {
                                    monitorDeviceNode.Nodes.Insert(i, nodeName, nthDevice.Name);
                                }
                            }
                        }
                    }
                    // paintTree is set back only on the path that cleared it, so a null map leaves
                    // the flag untouched.
                    paintTree = true;
                }
            }
            else
            {
                mainFormControl.BeginInvoke(new UpdateTreeListTallyMapInputsDelegate(UpdateTreeListTallyMapInputs), mainTallyMap);
            }
        }
        #endregion
    }
}

/*
 * Keeps the form's navigation trees in step with the device, port, profile, layout and UMD tables
 * held in Tables and PortDeviceList. Most update methods follow one shape. Nothing happens unless
 * a grid view's UpdateTree flag is set. A call from another thread re-posts itself to the form's
 * thread. On the form's thread, the method clears paintTree, removes child nodes whose entry no
 * longer resolves, inserts nodes for entries whose key is missing, and sets paintTree back. The
 * iterate and get methods supply ref-index cursors and name lookups, so the generic
 * UpdateTreeListInterfaceDevice and UpdateTreeListLCP<T> can run that shape for several device
 * kinds. UpdateResourceInOutTree rebuilds the switcher and router section of sourceSignalTree that
 * follows DestinationsNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Syncs the "device4211" child of ParallelDeviceGridView's parent node with
        /// Tables.interfaceDevice4211List, using each device's plain Name as both node key and node
        /// text.
        /// </summary>
        public void UpdateTreeList4211InterfaceDevice()
        {
            // When UpdateTree is false the call does nothing at all, not even a re-post to the
            // form's thread.
            if (ParallelDeviceGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    // paintTree stays false while nodes are removed and inserted and is set back
                    // below, even when the device4211 node is missing.
                    paintTree = false;

                    ParallelInterfaceDevice pd;

                    TreeNode tn;
                    // The key indexer returns null when no child has that key, so the whole sync
                    // is skipped in that case.
                    tn = ParallelDeviceGridView.ParentTreeListNode.Nodes["device4211"];
                    if (tn != null)
                    {
                        for (int n = 0; n < tn.Nodes.Count; n++)
                        {
                            TreeNode childTn = tn.Nodes[n];
                            // A node survives only while its Name still resolves through
                            // Get4211InterfaceDevice; a null result marks a device that is gone
                            // from the table.
                            pd = Tables.Get4211InterfaceDevice(childTn.Name);
                            if (pd == null)
                            {
                                tn.Nodes.Remove(childTn);
                                // Removing a node shifts the later nodes down by one, so n is
                                // stepped back to revisit the same slot. With nodes A, B, C and B
                                // removed at n=1, n drops to 0, the loop raises it to 1, and C is
                                // checked next.
                                n--;
                            }
                        }


                        // The insertion pass runs after pruning, so ContainsKey below only sees
                        // nodes that still match a device.
                        for (int n = 0; n < Tables.interfaceDevice4211List.Count; n++)
                        {
                            pd = Tables.interfaceDevice4211List[n];
                            if (!string.IsNullOrEmpty(pd.Name))
                            {
                                string tns = pd.Name;
                                // The key check keeps repeated calls from adding duplicates; nodes
                                // that already exist keep their position and are not reordered.
                                if (!tn.Nodes.ContainsKey(tns))
                                {
                                    // Inserting at the list position n makes a freshly built tree
                                    // follow the order of interfaceDevice4211List.
                                    tn.Nodes.Insert(n, tns, pd.Name);
                                }
                            }
                        }
                    }
                    paintTree = true;
                }
                else
                {
                    // From a worker thread, the method queues itself with BeginInvoke and returns
                    // at once; the queued call runs on the form's thread, where InvokeRequired is
                    // false.
                    this.BeginInvoke(new MethodInvoker(UpdateTreeList4211InterfaceDevice));
                }
            }
        }


        /// <summary>
        /// Cursor over Tables.interfaceDevice4212List. It returns the entry at index and moves
        /// index on by one, or returns null once index reaches Count; name is not used. Its shape
        /// is the DeviceListIterate cursor that UpdateTreeListInterfaceDevice drives.
        /// </summary>
        public ParallelInterfaceDevice DeviceList4212Iterate(string name, ref int index)
        {
            if (index < Tables.interfaceDevice4212List.Count)
            {
                return Tables.interfaceDevice4212List[index++];
            }
            return null;
        }



        /// <summary>
        /// Bool-returning cursor over Tables.LCPProfileList: on true, device holds the entry that
        /// was at index and index has moved on by one; on false, device keeps whatever it held
        /// before.
        /// </summary>
        public static Boolean LCPProfileListIterate(string name, ref int index, ref LCPProfile device)
        {
            if (index < Tables.LCPProfileList.Count)
            {
                device = Tables.LCPProfileList[index++];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same cursor pattern over Tables.LCPProfileLayoutList, writing the entry into lobj and
        /// returning false once index reaches Count.
        /// </summary>
        public static Boolean LCPProfileLayoutListIterate(string name, ref int index, ref LCPLayout lobj)
        {
            if (index < Tables.LCPProfileLayoutList.Count)
            {
                lobj = Tables.LCPProfileLayoutList[index++];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same cursor pattern over Tables.LCPPanelLayoutList; the name argument is ignored here
        /// too.
        /// </summary>
        public static Boolean LCPPanelLayoutListIterate(string name, ref int index, ref LCPLayout lobj)
        {
            if (index < Tables.LCPPanelLayoutList.Count)
            {
                lobj = Tables.LCPPanelLayoutList[index++];
                return true;
            }
            return false;
        }

        void UpdateTreeListLCPPanelLayout(string name)
        {

        }
        void UpdateTreeListLCPProfileLayout(string name)
        {
        }

        void UpdateTreeListLCPPanel(string name)
        {
            // A fresh LCPDevice exists only to provide its IterateList, GetObject and GetName as
            // delegates; name selects which child of ParallelDeviceGridView's parent node is
            // synced.
            LCPDevice jobj = new LCPDevice();
            UpdateTreeListLCP<LCPDevice>(jobj.IterateList, jobj.GetObject, jobj.GetName, name, ParallelDeviceGridView);
        }

        void UpdateTreeListLCPProfile(string name)
        {
            // Same wiring for LCPProfile against lcpProfileSetupGridView, so the generic sync
            // works on that grid's parent node instead.
            LCPProfile jobj = new LCPProfile();
            UpdateTreeListLCP<LCPProfile>(jobj.IterateList, jobj.GetObject, jobj.GetName, name, lcpProfileSetupGridView);
        }


        /// <summary>
        /// Generic sync in which the caller supplies how to walk a list, how to look an object up
        /// by node name, and how to name an object. deviceName is both the key of the parent node
        /// under tgv.ParentTreeListNode and the first argument handed to iterate. The gate reads
        /// ParallelDeviceGridView.UpdateTree whatever tgv is.
        /// </summary>
        public void UpdateTreeListLCP<T>(LCPListIterate<T> iterate, LCPGetObject<T> getObject, LCPGetObjectName<T> getObjectName, String deviceName, DynamicTableGridView tgv)
        {
            // One variable is shared by the lookup and the iteration through ref, so each call
            // overwrites what the previous one left there.
            T device = default(T);
            if (ParallelDeviceGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;
                    TreeNode tn;
                    tn = (TreeNode)tgv.ParentTreeListNode.Nodes[deviceName];
                    if (tn != null)
                    {
                        for (int n = 0; n < tn.Nodes.Count; n++)
                        {
                            TreeNode childTn = tn.Nodes[n];
                            // A node is removed only when getObject reports success and leaves
                            // device null; a false return keeps the node whatever device holds.
                            if (getObject(childTn.Name, ref device) && device == null)
                            {
                                tn.Nodes.Remove(childTn);
                                // Stepping n back after a removal keeps the next node, now shifted
                                // into this slot, from being skipped.
                                n--;
                            }
                        }

                        // The cursor starts at 0 on every call and is advanced only inside
                        // iterate.
                        int index = 0;


                        // Each true return has already written the next object into device and
                        // moved index past it; the loop ends on the first false.
                        while (iterate(deviceName, ref index, ref device))
                        {
                            // getObjectName is called up to three times per object, so it must
                            // give the same string each time for the key test and the inserted key
                            // to agree.
                            if (!string.IsNullOrEmpty(getObjectName(device)))
                            {
                                string tns = getObjectName(device);
                                if (!tn.Nodes.ContainsKey(tns))
                                {
                                    // Because iterate raises index before the body runs, the
                                    // insert position is one past the object's list position; the
                                    // object at list position 0 is inserted at 1.
                                    tn.Nodes.Insert(index, tns, getObjectName(device));
                                }
                            }
                        }
                        paintTree = true;
                    }
                }
                else
                {
                    // The lambda captures all five arguments, so the re-posted call repeats the
                    // same sync on the form's thread.
                    this.BeginInvoke(new MethodInvoker(() => UpdateTreeListLCP(iterate, getObject, getObjectName, deviceName, tgv)));
                }
            }
        }

        /// <summary>
        /// The lookup by name runs first and its result is dropped; stepping the cursor does not
        /// depend on it. The cursor returns the next EmberPlus device or null once index reaches
        /// Count.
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
        /// Same cursor as DeviceListEmberPlusIterate over the GrassValley LDK list; the lookup
        /// result is discarded explicitly.
        /// </summary>
        public ParallelInterfaceDevice DeviceListGrassValleyLDKIterate(string name, ref int index)
        {
            _ = Tables.GetGrassValleyLDKInterfaceDevice(name);
            if (index < Tables.interfaceDeviceGrassValleyLDKList.Count)
            {
                return Tables.interfaceDeviceGrassValleyLDKList[index++];
            }
            return null;
        }


        /// <summary>
        /// Same cursor over the Modbus RTU list, returning null to end the caller's loop once index
        /// reaches Count.
        /// </summary>
        public ParallelInterfaceDevice DeviceListModbusRtuIterate(string name, ref int index)
        {
            _ = Tables.GetModbusInterfaceRtuDevice(name);

            if (index < Tables.interfaceDeviceModbusRtuList.Count)
            {
                return Tables.interfaceDeviceModbusRtuList[index++];
            }
            return null;
        }

        /// <summary>
        /// Same cursor over the Modbus ASCII list.
        /// </summary>
        public ParallelInterfaceDevice DeviceListModbusAsciiIterate(string name, ref int index)
        {
            _ = Tables.GetModbusInterfaceAsciiDevice(name);
            if (index < Tables.interfaceDeviceModbusAsciiList.Count)
            {
                return Tables.interfaceDeviceModbusAsciiList[index++];
            }
            return null;
        }

        /// <summary>
        /// Same cursor over the SMPTE 2110 list.
        /// </summary>
        public ParallelInterfaceDevice DeviceListSmpte2110Iterate(string name, ref int index)
        {
            _ = Tables.GetSmpte2110InterfaceDevice(name);
            if (index < Tables.interfaceDeviceSmpte2110List.Count)
            {
                return Tables.interfaceDeviceSmpte2110List[index++];
            }
            return null;
        }

        /// <summary>
        /// Same cursor over interfaceDeviceFutureList.
        /// </summary>
        public ParallelInterfaceDevice DeviceListFutureIterate(string name, ref int index)
        {
            _ = Tables.GetFutureInterfaceDevice(name);
            if (index < Tables.interfaceDeviceFutureList.Count)
            {
                return Tables.interfaceDeviceFutureList[index++];
            }
            return null;
        }


        /// <summary>
        /// Pass-through lookups whose shape lets them be handed to UpdateTreeListInterfaceDevice as
        /// its GetInterfaceDevice argument; a null result is what makes that method drop a node.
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
        /// Each of these wrappers binds one cursor, one lookup and the key of one child under
        /// ParallelDeviceGridView's parent node. Here the key is "device4212".
        /// </summary>
        public void UpdateTreeList4212InterfaceDevice()
        {
            UpdateTreeListInterfaceDevice(DeviceList4212Iterate, Get4212InterfaceDevice, "device4212");
        }

        public void UpdateTreeListEmberPlusInterfaceDevice()
        {
            // Same binding for EmberPlus devices under the "deviceEmberPlus" node.
            UpdateTreeListInterfaceDevice(DeviceListEmberPlusIterate, GetEmberPlusInterfaceDevice, "deviceEmberPlus");
        }

        public void UpdateTreeListGrassValleyLDKInterfaceDevice()
        {
            // Here the node key is "deviceLDK", which differs from the list's naming, so the key
            // string has to match how the tree was built.
            UpdateTreeListInterfaceDevice(DeviceListGrassValleyLDKIterate, GetGrassValleyLDKInterfaceDevice, "deviceLDK");
        }
        public void UpdateTreeListModbusRtuInterfaceDevice()
        {
            UpdateTreeListInterfaceDevice(DeviceListModbusRtuIterate, GetModbusInterfaceRtuDevice, "deviceModbusRtu");
        }
        public void UpdateTreeListModbusAsciiInterfaceDevice()
        {
            UpdateTreeListInterfaceDevice(DeviceListModbusAsciiIterate, GetModbusInterfaceAsciiDevice, "deviceModbusAscii");
        }

        public void UpdateTreeListSmpte2110InterfaceDevice()
        {
            UpdateTreeListInterfaceDevice(DeviceListSmpte2110Iterate, GetSmpte2110InterfaceDevice, "device2110");
        }

        public void UpdateTreeListFutureInterfaceDevice()
        {
            UpdateTreeListInterfaceDevice(DeviceListFutureIterate, GetFutureInterfaceDevice, "deviceFuture");
        }

        /// <summary>
        /// Shared sync for the interface device kinds wired above. The lookup prunes nodes whose
        /// Name no longer resolves, and the cursor adds missing nodes, keyed and labelled by the
        /// device Name.
        /// </summary>
        public void UpdateTreeListInterfaceDevice(DeviceListIterate iterate, GetInterfaceDevice getDevice, String deviceName)
        {
            if (ParallelDeviceGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;
                    ParallelInterfaceDevice pd;
                    TreeNode tn;
                    tn = (TreeNode)ParallelDeviceGridView.ParentTreeListNode.Nodes[deviceName];
                    if (tn != null)
                    {
                        for (int n = 0; n < tn.Nodes.Count; n++)
                        {
                            TreeNode childTn = tn.Nodes[n];
                            // A null from the supplied lookup is the only reason a node is removed
                            // here.
                            pd = getDevice(childTn.Name);
                            if (pd == null)
                            {
                                tn.Nodes.Remove(childTn);
                                n--;
                            }
                        }

                        // The cursor state lives in this local, so each call walks the list from
                        // the start.
                        int index = 0;


                        // The loop stops when the cursor returns null. That happens once index
                        // reaches the list's Count, and also at the first null entry in a list.
                        while ((pd = iterate(deviceName, ref index)) != null)
                        {
                            if (!string.IsNullOrEmpty(pd.Name))
                            {
                                string tns = pd.Name;
                                if (!tn.Nodes.ContainsKey(tns))
                                {
                                    // index has already been moved past the device, so the target
                                    // is its list position plus one, clamped to the current child
                                    // count. For an empty parent, the first device goes to
                                    // Min(1,0)=0 and the second to Min(2,1)=1.
                                    tn.Nodes.Insert(Math.Min(index, tn.Nodes.Count), tns, pd.Name);
                                }
                            }
                        }
                        paintTree = true;
                    }
                }
                else
                {
                    // The method takes parameters, so it is re-posted through
                    // UpdateTreeListInterfaceDeviceDelegate with an argument array instead of
                    // MethodInvoker.
                    this.BeginInvoke(new UpdateTreeListInterfaceDeviceDelegate(UpdateTreeListInterfaceDevice), new object[] { iterate, getDevice, deviceName });
                }
            }
        }

        /// <summary>
        /// RCP variant written out by hand. Node keys come from NodeName.Generate("ParallelInputs",
        /// "RCPDevice", name), node text is the plain name, and pruning looks up each node's Name
        /// with GetRCPInterfaceDevice.
        /// </summary>
        public void UpdateTreeListRCPInterfaceDevice()
        {
            if (ParallelDeviceGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;
                    ParallelInterfaceDevice pd;
                    TreeNode tn;
                    tn = (TreeNode)ParallelDeviceGridView.ParentTreeListNode.Nodes["deviceRCP"];
                    if (tn != null)
                    {
                        for (int n = 0; n < tn.Nodes.Count; n++)
                        {
                            TreeNode childTn = tn.Nodes[n];
                            pd = Tables.GetRCPInterfaceDevice(childTn.Name);
                            if (pd == null)
                            {
                                tn.Nodes.Remove(childTn);
                                n--;
                            }
                        }


                        for (int n = 0; n < Tables.interfaceDeviceRCPList.Count; n++)
                        {
                            pd = Tables.interfaceDeviceRCPList[n];
                            if (!string.IsNullOrEmpty(pd.Name))
                            {
                                // The key is generated from the list entry, so the ContainsKey
                                // test below compares generated keys, not display names.
                                string tns = NodeName.Generate("ParallelInputs", "RCPDevice", Tables.interfaceDeviceRCPList[n].Name);
                                if (!tn.Nodes.ContainsKey(tns))
                                {
                                    // The insert uses the list position n, like the 4211 sync.
                                    tn.Nodes.Insert(n, tns, pd.Name);
                                }
                            }
                        }
                        paintTree = true;
                    }
                }
                else
                {
                    this.BeginInvoke(new MethodInvoker(UpdateTreeListRCPInterfaceDevice));
                }
            }
        }



        /// <summary>
        /// LCP device variant: it prunes through Tables.GetLCPInterfaceDevice, walks
        /// Tables.LCPDeviceList and builds keys with the "LCPDevice" part under the "deviceLCP"
        /// node.
        /// </summary>
        public void UpdateTreeListLCPInterfaceDevice()
        {
            if (ParallelDeviceGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;

                    LCPDevice pd;

                    TreeNode tn;
                    tn = (TreeNode)ParallelDeviceGridView.ParentTreeListNode.Nodes["deviceLCP"];
                    if (tn != null)
                    {
                        for (int n = 0; n < tn.Nodes.Count; n++)
                        {
                            TreeNode childTn = tn.Nodes[n];
                            pd = Tables.GetLCPInterfaceDevice(childTn.Name);
                            if (pd == null)
                            {
                                tn.Nodes.Remove(childTn);
                                n--;
                            }
                        }


                        for (int n = 0; n < Tables.LCPDeviceList.Count; n++)
                        {
                            pd = Tables.LCPDeviceList[n];
                            if (!string.IsNullOrEmpty(pd.Name))
                            {
                                string tns = NodeName.Generate("ParallelInputs", "LCPDevice", Tables.LCPDeviceList[n].Name);
                                if (!tn.Nodes.ContainsKey(tns))
                                {
                                    tn.Nodes.Insert(n, tns, pd.Name);
                                }
                            }
                        }
                        paintTree = true;
                    }
                }
                else
                {
                    this.BeginInvoke(new MethodInvoker(UpdateTreeListLCPInterfaceDevice));
                }
            }
        }


        /// <summary>
        /// Syncs LCP profiles directly under lcpProfileSetupGridView's parent node rather than
        /// under a keyed child. The gate still reads ParallelDeviceGridView.UpdateTree, and keys
        /// come from NodeName.Generate("Layout", "LcpProfilesNode", name).
        /// </summary>
        public void UpdateTreeListLCPProfileSetups()
        {
            if (ParallelDeviceGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;

                    LCPProfile pd;

                    TreeNode tn;
                    tn = lcpProfileSetupGridView.ParentTreeListNode;
                    if (tn != null)
                    {
                        for (int n = 0; n < tn.Nodes.Count; n++)
                        {
                            TreeNode childTn = tn.Nodes[n];
                            // Tables.GetLCPProfile returning null for a node's Name is what
                            // removes that node.
                            pd = Tables.GetLCPProfile(childTn.Name);
                            if (pd == null)
                            {
                                tn.Nodes.Remove(childTn);
                                n--;
                            }
                        }


                        for (int n = 0; n < Tables.LCPProfileList.Count; n++)
                        {
                            pd = Tables.LCPProfileList[n];
                            if (!string.IsNullOrEmpty(pd.Name))
                            {
                                string tns = NodeName.Generate("Layout", "LcpProfilesNode", Tables.LCPProfileList[n].Name);
                                if (!tn.Nodes.ContainsKey(tns))
                                {
                                    tn.Nodes.Insert(n, tns, pd.Name);
                                }
                            }
                        }
                        paintTree = true;
                    }
                }
                else
                {
                    this.BeginInvoke(new MethodInvoker(UpdateTreeListLCPProfileSetups));
                }
            }
        }
        /// <summary>
        /// Runs three passes over layoutTree's "LcpPanelsNode": prune nodes, prune the panel layout
        /// table, then add nodes for LCP devices.
        /// </summary>
        public void UpdateTreeListLCPPanelLayout()
        {
            if (ParallelDeviceGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;

                    TreeNode tn = this.layoutTree.Nodes["LcpPanelsNode"];
                    if (tn != null)
                    {
                        for (int n = 0; n < tn.Nodes.Count; n++)
                        {
                            TreeNode childTn = tn.Nodes[n];
                            // A panel node stays only while its Name still resolves through
                            // Tables.GetLCPDevice.
                            if (Tables.GetLCPDevice(childTn.Name) == null)
                            {
                                tn.Nodes.Remove(childTn);
                                n--;
                            }
                        }

                        for (int n = 0; n < Tables.LCPPanelLayoutList.Count; n++)
                        {
                            // Unlike the other syncs, this pass changes data: layouts in
                            // Tables.LCPPanelLayoutList whose Name has no LCP interface device are
                            // removed from the table itself, and n is stepped back so the shifted
                            // entry is still checked.
                            if (Tables.GetLCPInterfaceDevice(Tables.LCPPanelLayoutList[n].Name) == null)
                            {
                                Tables.LCPPanelLayoutList.Remove(Tables.LCPPanelLayoutList[n]);
                                n--;
                            }

                        }

                        // Panel nodes come from Tables.LCPDeviceList, not from the panel layout
                        // list pruned just above.
                        for (int n = 0; n < Tables.LCPDeviceList.Count; n++)
                        {
                            LCPDevice pd = Tables.LCPDeviceList[n];
                            if (!string.IsNullOrEmpty(pd.Name))
                            {
                                string tns = NodeName.Generate("Layout", "LcpPanelsNode", Tables.LCPDeviceList[n].Name);
                                if (!tn.Nodes.ContainsKey(tns))
                                {
                                    tn.Nodes.Insert(n, tns, pd.Name);
                                }
                            }
                        }

                    }
                    // paintTree is set back outside the null check, so it is restored even when
                    // LcpPanelsNode is absent.
                    paintTree = true;

                }
                else
                {
                    this.BeginInvoke(new MethodInvoker(UpdateTreeListLCPPanelLayout));
                }
            }
        }

        /// <summary>
        /// Syncs layoutTree's "LcpProfilesNode" with Tables.LCPProfileLayoutList, using generated
        /// keys and plain names as text.
        /// </summary>
        public void UpdateTreeListLCPProfileLayout()
        {
            // Returns before InvokeRequired is read, because reading it through a null
            // mainFormControl would throw.
            if (mainFormControl == null)
                return;

            LCPLayout device = null;
            if (ParallelDeviceGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                        paintTree = false;

                        TreeNode tn = this.layoutTree.Nodes["LcpProfilesNode"];
                        if (tn != null)
                        {
                            for (int n = 0; n < tn.Nodes.Count; n++)
                            {
                                TreeNode childTn = tn.Nodes[n];
                                // device is reused for both passes; a null from
                                // GetLCPProfileLayout marks a node for removal.
                                device = Tables.GetLCPProfileLayout(childTn.Name);
                                if (device == null)
                                {
                                    tn.Nodes.Remove(childTn);
                                    n--;
                                }
                            }

                            for (int n = 0; n < Tables.LCPProfileLayoutList.Count; n++)
                            {
                                device = Tables.LCPProfileLayoutList[n];
                                if (!string.IsNullOrEmpty(device.Name))
                                {
                                    // Keys use the same "Layout"/"LcpProfilesNode" parts as the
                                    // profile setup sync, but in a different tree.
                                    string tns = NodeName.Generate("Layout", "LcpProfilesNode", Tables.LCPProfileLayoutList[n].Name);
                                    if (!tn.Nodes.ContainsKey(tns))
                                    {
                                        tn.Nodes.Insert(n, tns, device.Name);
                                    }
                                }
                            }

                            paintTree = true;
                        }
                }
                else
                {
                    this.BeginInvoke(new MethodInvoker(UpdateTreeListLCPProfileLayout));
                }
            }
        }

        /// <summary>
        /// Virtual GPI variant under the "deviceVGPI" node, with keys built by
        /// NodeName.Generate("ParallelInputs", "VirtualGPIDevice", name).
        /// </summary>
        public void UpdateTreeListVGPIInterfaceDevice()
        {
            if (ParallelDeviceGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;

                    ParallelInterfaceDevice pd;
                    TreeNode tn;
                    tn = (TreeNode)ParallelDeviceGridView.ParentTreeListNode.Nodes["deviceVGPI"];
                    if (tn != null)
                    {
                        for (int n = 0; n < tn.Nodes.Count; n++)
                        {
                            TreeNode childTn = tn.Nodes[n];
                            pd = Tables.GetVGPIInterfaceDevice(childTn.Name);
                            if (pd == null)
                            {
                                tn.Nodes.Remove(childTn);
                                n--;
                            }
                        }


                        for (int n = 0; n < Tables.interfaceDeviceVGPIList.Count; n++)
                        {
                            pd = Tables.interfaceDeviceVGPIList[n];
                            if (!string.IsNullOrEmpty(pd.Name))
                            {
                                // The key is built from pd.Name, the same value used as the node
                                // text.
                                string tns = NodeName.Generate("ParallelInputs", "VirtualGPIDevice", pd.Name);
                                if (!tn.Nodes.ContainsKey(tns))
                                {
                                    tn.Nodes.Insert(n, tns, pd.Name);
                                }
                            }
                        }
                        paintTree = true;
                    }
                }
                else
                {
                    this.BeginInvoke(new MethodInvoker(UpdateTreeListVGPIInterfaceDevice));
                }
            }
        }

        public void UpdateTreeListAllPortNames()
        {
            // The five port lists are synced in a fixed order: SWR, RTR, GPI, UMD, LCP.
            BindingList<PortDevice>[] lists = new BindingList<PortDevice>[] { PortDeviceList.swrPortDeviceList, PortDeviceList.rtrPortDeviceList, PortDeviceList.gpiPortDeviceList, PortDeviceList.umdPortDeviceList, PortDeviceList.lcpPortDeviceList };

            foreach (BindingList<PortDevice> list in lists)
            {
                // Each call does its own re-post, so from a worker thread this queues five
                // separate updates.
                UpdateTreeListPortNames(list);
            }
        }


        /// <summary>
        /// Syncs one port list with its child of hardwareTree's "PortsNode". It is gated by
        /// portDeviceGridView.UpdateTree and also needs mainFormControl to be set.
        /// </summary>
        public void UpdateTreeListPortNames(BindingList<PortDevice> pd)
        {
            if (portDeviceGridView.UpdateTree && mainFormControl != null)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;

                    TreeNode tn;

                    string treeType;
                    // The branch is chosen by reference equality with the PortDeviceList fields,
                    // not by contents. It yields the tree node and treeType, which becomes the
                    // middle part of each generated key.
                    if (pd == PortDeviceList.swrPortDeviceList)
                    {
                        tn = hardwareTree.Nodes["PortsNode"].Nodes["swrPorts"];
                        treeType = "PortsSWR";
                    }
                    else if (pd == PortDeviceList.rtrPortDeviceList)
                    {
                        tn = hardwareTree.Nodes["PortsNode"].Nodes["rtrPorts"];
                        treeType = "PortsRTR";
                    }
                    else if (pd == PortDeviceList.umdPortDeviceList)
                    {
                        tn = hardwareTree.Nodes["PortsNode"].Nodes["umdPorts"];
                        treeType = "PortsUMD";
                    }
                    else if (pd == PortDeviceList.lcpPortDeviceList)
                    {
                        tn = hardwareTree.Nodes["PortsNode"].Nodes["lcpPorts"];
                        treeType = "PortsLCP";
                    }
                    else if (pd == PortDeviceList.gpiPortDeviceList)
                    {
                        tn = hardwareTree.Nodes["PortsNode"].Nodes["gpiPorts"];
                        treeType = "PortsGPI";
                    }

                    else
                    {
                        // A list that matches none of the five leaves the tree untouched, but
                        // paintTree still has to be set back before returning.
                        paintTree = true;
                        return;
                    }
                    // Pruning compares node Text, not the key, against every port Name. A node is
                    // kept if any port still has that name, so each node costs a full scan of the
                    // list.
                    for (int n = 0; n < tn.Nodes.Count; n++)
                    {
                        bool found = false;
                        foreach (PortDevice port in pd)
                        {
                            if (tn.Nodes[n].Text == port.Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            // RemoveAt followed by n-- revisits the slot the next node moved into.
                            tn.Nodes.RemoveAt(n);
                            n--;
                        }
                    }

                    for (int n = 0; n < pd.Count; n++)
                    {
                        if (!string.IsNullOrEmpty(pd[n].Name))
                        {
                            // Keys come from "Hardware", treeType and the port name, while the
                            // node text is the plain name that the pruning pass compares.
                            string pns = NodeName.Generate("Hardware", treeType, pd[n].Name);
                            if (!tn.Nodes.ContainsKey(pns))
                            {
                                // Inserting at n keeps new port nodes in list order.
                                tn.Nodes.Insert(n, pns, pd[n].Name);
                            }
                        }
                    }
                    paintTree = true;
                }
                else
                {
                    // The list is passed as the argument so the re-posted call takes the same
                    // branch; the post goes through mainFormControl using UpdatePortNameDelegate.
                    mainFormControl.BeginInvoke(new UpdatePortNameDelegate(UpdateTreeListPortNames), new object[] { pd });
                }
            }
        }

        /// <summary>
        /// Rebuilds the switcher and router entries in sourceSignalTree below "DestinationsNode".
        /// Nodes whose switcher or level no longer qualifies are removed first, and then every
        /// qualifying device is added back in name order.
        /// </summary>
        public void UpdateResourceInOutTree()
        {
            if (resIOGridView.UpdateTree && mainFormControl != null)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    // newIndex is the first slot after DestinationsNode; the removals only touch
                    // later nodes, so this slot stays valid.
                    int newIndex = sourceSignalTree.Nodes["DestinationsNode"].Index + 1;
                    paintTree = false;

                    // remove resource inputs and outputs from tree
                    for (int i = sourceSignalTree.Nodes.Count - 1; i > sourceSignalTree.Nodes["DestinationsNode"].Index; i--)
                    {
                        // Walking backward from the last node means a removal never shifts a node
                        // that is still to be visited.
                        TreeNode resSwitcherNode = sourceSignalTree.Nodes[i];
                        // The node key is decoded, and its destNodeName carries the switcher,
                        // level and device names together.
                        NodeName.NodeNameStruct nns = NodeName.Read(resSwitcherNode.Name);

                        string switcherName = "";
                        string levelName = "";
                        string deviceName = "";
                        // The three ref strings receive the parts of destNodeName; they start
                        // empty so a missing part reads as "".
                        Utils.ReadSwitcherRouterName(nns.destNodeName, ref switcherName, ref levelName, ref deviceName);

                        // Only nodes with an empty device part are checked; all other nodes after
                        // DestinationsNode are left in place.
                        if (string.IsNullOrEmpty(deviceName))
                        {
                            TopologyObject fd;

                            // With FilterDADevice on, the switcher named Session.DADeviceName is
                            // treated as missing, so its node is removed.
                            if (Config.FilterDADevice && String.Equals(switcherName, Session.DADeviceName))
                            {
                                fd = null;
                            }
                            else
                            {
                                fd = Tables.GetSwitcherRouterEntry(switcherName);
                            }

                            // Removal happens in three cases: no table entry, a router that lacks
                            // the node's level, or a type that is neither router nor switcher. A
                            // router with levels A and B would lose a node for level C.
                            if ((fd == null) || ((fd.GetDeviceType() == PortDeviceType.ROUTER) && !fd.Levels.HasLevel(levelName)) || ((fd.GetDeviceType() != PortDeviceType.ROUTER) && (fd.GetDeviceType() != PortDeviceType.SWITCHER)))
                            {
                                for (int j = 0; j < resSwitcherNode.Nodes.Count; j--, j++) // In for-loop decrement/increment to show intended resetting of index to start at 0 (it's adjusted by decrement/increment when removing child nodes) 
                                {
                                    // Child 0 is taken on every pass; its header registration is
                                    // dropped before the node itself is removed, so the tree keeps
                                    // no header entry for a deleted node.
                                    TreeNode resNode = resSwitcherNode.Nodes[j];
                                    if (sourceSignalTree.IsHeaderNode(resNode))
                                    {
                                        sourceSignalTree.RemoveHeaderNode(resNode);
                                    }
                                    resSwitcherNode.Nodes[j].Remove();
                                }
                                // Once the children are gone, the switcher node's own header is
                                // dropped, then the node itself.
                                sourceSignalTree.RemoveHeaderNode(resSwitcherNode);
                                sourceSignalTree.Nodes.Remove(resSwitcherNode);
                            }
                        }
                    }

                    // re-add switchers and levels to source/destination tree
                    Dictionary<string, int> nameLookupDict = new Dictionary<string, int>();
                    // The dictionary maps device name to list position; Dictionary.Add throws
                    // ArgumentException if two devices share a name, including two empty names.
                    for (int i = 0; i < Tables.switcherRouterDeviceList.Count; i++)
                    {
                        nameLookupDict.Add(Tables.switcherRouterDeviceList[i].Name, i);
                    }
                    // OrderBy sorts by name with the default string comparer, so switchers appear
                    // alphabetically whatever their list order; pair.Value leads back to the list
                    // entry.
                    foreach (var pair in nameLookupDict.OrderBy(pair => pair.Key))
                    {
                        SwitcherRouterDevice srDevice = Tables.switcherRouterDeviceList[pair.Value];
                        int i = pair.Value;
                        if (Tables.switcherRouterDeviceList[i].Name != "")
                        {
                            if (Tables.switcherRouterDeviceList[i].GetDeviceType() == PortDeviceType.ROUTER)
                            {
                                // This condition is true when filtering is off, or when the router
                                // is not the DA device.
                                if (!Config.FilterDADevice || (Config.FilterDADevice && Tables.switcherRouterDeviceList[i].Name != Session.DADeviceName))
                                {
                                    {
                                        if (Tables.switcherRouterDeviceList[i].Levels.Count > 0)
                                        {
                                            // Levels are sorted so each router's level entries
                                            // appear alphabetically, one
                                            // AddResourceInputOutputNode call per level.
                                            List<string> levelsList = Tables.switcherRouterDeviceList[i].Levels.GetLevels();
                                            levelsList.Sort();
                                            foreach (string levelName in levelsList)
                                            {
                                                AddResourceInputOutputNode(Tables.switcherRouterDeviceList[i], levelName, newIndex);
                                                // newIndex moves by two per added entry: with
                                                // DestinationsNode at 3, entries start at 4, 6, 8.
                                                newIndex = newIndex + 2;
                                            }
                                        }
                                        else if (Tables.switcherRouterDeviceList[i].GetResourceDeviceInfo() != null && Tables.switcherRouterDeviceList[i].GetResourceDeviceInfo().OptionalLevel == true)
                                        {
                                            // A router without levels is added once with a null
                                            // level, but only when its resource device info exists
                                            // and marks the level as optional.
                                            AddResourceInputOutputNode(Tables.switcherRouterDeviceList[pair.Value], null, newIndex);
                                            newIndex = newIndex + 2;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Non-router devices are added once with a null level; the DA
                                // filter is not applied on this branch.
                                AddResourceInputOutputNode(Tables.switcherRouterDeviceList[i], null, newIndex);
                                newIndex = newIndex + 2;
                            }
                        }
                    }
                    paintTree = true;
                }
                else
                {
                    // Unlike the other syncs, this uses Invoke, so a caller on another thread
                    // waits until the rebuild finishes on the form's thread.
                    this.Invoke(new MethodInvoker(UpdateResourceInOutTree));
                }
            }
        }

        /// <summary>
        /// Refreshes the availability list, then the dynamic switcher and router columns of the
        /// SIGNALS and SOURCE grids, and rebuilds the resource tree last.
        /// </summary>
        private void UpdateResourcesForDADevice()
        {
            UpdateAvailabilityResourceDeviceList();
            UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
            UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
            UpdateResourceInOutTree();
        }


        public void UpdateTreeListUMDNamesOnCellValueChange()
        {
            // A cell edit runs RunUMDDisplayThread rather than calling the tree sync directly.
            RunUMDDisplayThread();
        }

        public void UpdateTreeListUMDNames()
        {
            // Runs the sync on the calling thread; UpdateTreeListUMDNamesExecute does any re-post
            // itself.
            UpdateTreeListUMDNamesExecute();
        }

        /// <summary>
        /// Syncs UMDGridView's parent node with Tables.umdDeviceList. Nodes are keyed by UniqueID
        /// and labelled with Name, so a renamed device keeps its node and only its text changes.
        /// </summary>
        public void UpdateTreeListUMDNamesExecute()
        {
            if (UMDGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;

                    UMDDevice pd;

                    for (int n = 0; n < UMDGridView.ParentTreeListNode.Nodes.Count; n++)
                    {
                        System.Windows.Forms.TreeNode tn = UMDGridView.ParentTreeListNode.Nodes[n];
                        // The unique ID is recovered from the node key's destNodeName; a node is
                        // removed when no UMD device has that ID.
                        pd = Tables.GetUMDDeviceByUniqueID(NodeName.Read(tn.Name).destNodeName);
                        if (pd == null)
                        {
                            UMDGridView.ParentTreeListNode.Nodes.Remove(tn);
                            n--;
                        }
                    }

                    for (int n = 0; n < Tables.umdDeviceList.Count; n++)
                    {
                        pd = Tables.umdDeviceList[n];
                        if (!string.IsNullOrEmpty(pd.Name))
                        {
                            // The key is built from UniqueID, not Name, and matches what the
                            // pruning pass decodes.
                            string tns = NodeName.Generate("Hardware", "UMD", Tables.umdDeviceList[n].UniqueID);

                            if (!UMDGridView.ParentTreeListNode.Nodes.ContainsKey(tns))
                            {
                                UMDGridView.ParentTreeListNode.Nodes.Insert(n, tns, pd.Name);
                            }
                            else
                            {
                                // An existing node's text is rewritten only when it differs from
                                // the device's current Name.
                                if (UMDGridView.ParentTreeListNode.Nodes[tns].Text != pd.Name)
                                {
                                    UMDGridView.ParentTreeListNode.Nodes[tns].Text = pd.Name;
                                }
                            }
                        }
                    }


                    paintTree = true;
                }
                else
                {

                    // The post goes to UpdateTreeListUMDNames, which calls this method again on
                    // the form's thread.
                    mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListUMDNames));
                }
            }
        }



        /// <summary>
        /// Syncs layoutTree's "MonitorWallNode" with Tables.monitorWallList, using each wall's
        /// plain Name as both key and text.
        /// </summary>
        public void UpdateTreeListMonitorWalls()
        {
            if (monitorWallGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;

                    Tally.PortDevices.MonitorWall pd;

                    TreeNode tn = layoutTree.Nodes["MonitorWallNode"];
                    for (int n = 0; n < tn.Nodes.Count; n++)
                    {
                        TreeNode childTn = tn.Nodes[n];
                        // A null from GetMonitorWall for the node's Name marks the wall as
                        // deleted.
                        pd = Tables.GetMonitorWall(childTn.Name);
                        if (pd == null)
                        {
                            // The header registration is dropped before the node is removed from
                            // its parent.
                            this.layoutTree.RemoveHeaderNode(childTn);
                            tn.Nodes.Remove(childTn);
                            n--;
                        }
                    }

                    for (int n = 0; n < Tables.monitorWallList.Count; n++)
                    {
                        pd = Tables.monitorWallList[n];
                        if (!string.IsNullOrEmpty(pd.Name))
                        {
                            string tns = pd.Name;
                            if (!tn.Nodes.ContainsKey(tns))
                            {
                                tn.Nodes.Insert(n, tns, pd.Name);
                            }
                        }
                    }

                    paintTree = true;
                }
                else
                {
                    mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListMonitorWalls));
                }
            }
        }
        /// <summary>
        /// Syncs layoutTree's "RCPNode" with Tables.RCPLayoutList; the gate reads
        /// monitorWallGridView.UpdateTree, the same flag as the monitor wall sync.
        /// </summary>
        public void UpdateTreeListRCPLayouts()
        {
            if (monitorWallGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;

                    RCPLayout pd;

                    TreeNode tn = layoutTree.Nodes["RCPNode"];
                    for (int n = 0; n < tn.Nodes.Count; n++)
                    {
                        TreeNode childTn = tn.Nodes[n];
                        // The layout name is decoded from the node key's destNodeName, mirroring
                        // the key built in the insertion pass.
                        pd = Tables.GetRCPLayout(NodeName.Read(childTn.Name).destNodeName);
                        if (pd == null)
                        {
                            this.layoutTree.RemoveHeaderNode(childTn);
                            tn.Nodes.Remove(childTn);
                            n--;
                        }
                    }

                    for (int n = 0; n < Tables.RCPLayoutList.Count; n++)
                    {
                        pd = Tables.RCPLayoutList[n];
                        if (!string.IsNullOrEmpty(pd.Name))
                        {
                            // The key is built from the "Layout" and "Layout" parts and the layout
                            // name.
                            string tns = NodeName.Generate("Layout" , "Layout", pd.Name);
                            if (!tn.Nodes.ContainsKey(tns))
                            {
                                // The node text appends " - Layout" to the name, so the text never
                                // equals the key or the bare name.
                                tn.Nodes.Insert(n, tns, pd.Name + " - Layout");
                            }
                        }
                    }

                    paintTree = true;
                }
                else
                {
                    mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListRCPLayouts));
                }
            }
        }
    }
}

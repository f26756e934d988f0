/*
 * Keeps the form's tree views in step with the shared Tables lists: signals, sources,
 * destinations, device and output control expressions, GPI input and output units, and RCP macros.
 * Each Update method first drops child nodes whose entry is gone, then inserts nodes for entries
 * not yet shown, keyed by NodeName.Generate. Every method that edits a tree does so on the thread
 * that owns mainFormControl; a call from any other thread queues the same method through
 * BeginInvoke and returns at once. paintTree is cleared while nodes change and set again
 * afterwards. RunSourceDisplayThread and RunUMDDisplayThread each allow one background worker at a
 * time, guarded by a lock and a running flag, and those workers drive the tree refreshes.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Net.Sockets;
using Renci.SshNet;
using Newtonsoft.Json.Linq;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : System.Windows.Forms.Form
	{
		#region Methods

		#region Tree Thread Methods

		/// <summary>
		/// Thread to: (1) remove names from the tree that are no longer in the table and 
		/// (2) to add and update items to the Signal aliases in the Parallel side tree edit control.
		/// </summary>
		public void UpdateTreeListSignalNames()
		{
			// Nothing happens when the grid's UpdateTree flag is off or no main form control is
			// set, and in that case the call is not queued either.
			if ((signalGridView.UpdateTree) && (mainFormControl != null))
			{
				// On the UI thread the work runs here and returns. From any other thread the code
				// below queues this same method, and that queued call, now on the UI thread, takes
				// this branch.
				if (!mainFormControl.InvokeRequired)
				{
					// Held false while the node collection is changed, and set back to true just
					// before returning.
					paintTree = false;

					// Pass 1 removes child nodes whose text no longer names a signal entry.
					for (int i = 0; i < this.signalGridView.ParentTreeListNode.Nodes.Count; i++)
					{
						TreeNode treeNode = this.signalGridView.ParentTreeListNode.Nodes[i];

						if (Tables.GetSignalEntry(treeNode.Text) == null)
						{
							this.signalGridView.ParentTreeListNode.Nodes.Remove(treeNode);
							// Removing shifts the next node into index i, so the index steps back
							// to test it. With nodes [A, B, C] and A stale, A is removed at i = 0,
							// B moves to 0, i becomes -1, and the loop increment brings it back to
							// 0 for B.
							i--;
						}
					}

					// Pass 2 walks the interconnect list in order and compares each entry with the
					// child at the same position. Entries with an empty name are skipped and get
					// no node.
					for (int i = 0; i < Tables.interconnectList.Count; i++)
					{
						if (!String.IsNullOrEmpty(Tables.interconnectList[i].Name))
						{
							String nodeKeyTmp = NodeName.Generate("Signals&Sources", "Signal", Tables.interconnectList[i].Name);

							// For example, with list [X, Y, Z] and tree [X, Z]: at i = 1 the key
							// of node Z differs from Y's key, so Y is inserted at 1, giving [X, Y,
							// Z]. At i = 2, Z already matches.
							if (i < this.signalGridView.ParentTreeListNode.Nodes.Count)
							{
								if (this.signalGridView.ParentTreeListNode.Nodes[i].Name != nodeKeyTmp)
								{
									this.signalGridView.ParentTreeListNode.Nodes.Insert(i, nodeKeyTmp, Tables.interconnectList[i].Name);
								}
							}
							else
							{
								// Entries beyond the current child count are appended at the end.
								this.signalGridView.ParentTreeListNode.Nodes.Add(nodeKeyTmp, Tables.interconnectList[i].Name);
							}
						}
					}
					paintTree = true;
					return;
				}
				// BeginInvoke returns without waiting, so the tree has not changed yet when the
				// caller gets control back.
				mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListSignalNames));
			}
		}


		/// <summary>
		/// Thread to: (1) remove names from the tree that are no longer in the table and 
		/// (2) to add and update items to the sources in the Parallel side tree edit control.
		/// </summary>
		public void UpdateTreeListSourceNames()
		{
			// Same guard as the signal tree: without UpdateTree and a main form control, nothing
			// runs and nothing is queued.
			if ((sourceGridView.UpdateTree) && (mainFormControl != null))
			{
				if (!mainFormControl.InvokeRequired)
				{
					paintTree = false;

					for (int i = 0; i < sourceGridView.ParentTreeListNode.Nodes.Count; i++)
					{
						TreeNode sourceTreeNode = sourceGridView.ParentTreeListNode.Nodes[i];

						// Stale nodes are found by their displayed text, looked up in the source
						// table.
						if (Tables.GetSourceEntry(sourceTreeNode.Text) == null)
						{
							sourceGridView.ParentTreeListNode.Nodes.Remove(sourceTreeNode);
							i--;
						}
					}

					for (int i = 0; i < Tables.sourceList.Count; i++)
					{
						Source s = Tables.sourceList[i];

						if (!String.IsNullOrEmpty(s.Name))
						{
							String nodeKeyTmp = NodeName.Generate("Signals&Sources", "Source", s.Name);
							String nodeName = s.Name;

							// When overrides are shown, the long name wins over the short one.
							// Name "CAM1" with LongName "Camera One" gives "CAM1 - Camera One". An
							// empty LongName with ShortName "C1" gives "CAM1 - C1". If both are
							// empty, the text stays "CAM1".
							if (Config.SourceTreeShowNameOverrides)
							{
								if (!String.IsNullOrEmpty(s.LongName))
								{
									nodeName = s.Name + " - " + s.LongName;
								}
								else if (!String.IsNullOrEmpty(s.ShortName))
								{
									nodeName = s.Name + " - " + s.ShortName;
								}
							}

							// Unlike the signal and destination trees, the node is found by key
							// rather than by position. An existing node keeps its place and only
							// its text is refreshed, for example after a long name changes.
							TreeNode node = sourceGridView.ParentTreeListNode.Nodes[nodeKeyTmp];

							if (node == null)
							{
								// A missing node goes in at the entry's index in the source list.
								sourceGridView.ParentTreeListNode.Nodes.Insert(i, nodeKeyTmp, nodeName);
							}
							else if (node.Text != nodeName)
							{
								node.Text = nodeName;
							}
						}
					}
					paintTree = true;
					return;
				}
				mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListSourceNames));
			}
		}

		/// <summary>
		/// This thread updates the tree lists that display the names of configured sources, 
		/// destinations and signals, and the resource tree.
		/// </summary>
		private void SourceDisplayThread()
		{
			// Add delay for assignments within userconfig to complete
			Thread.Sleep(500);

			// The lock object is created lazily here as well as in RunSourceDisplayThread, so
			// whichever runs first supplies it.
			if (this.sourceDisplayThreadLock == null)
			{
				this.sourceDisplayThreadLock = new Object();
			}

			// For Mono: a node removed under a collapsed node (a renamed source's) has the shown rows after it
			// numbered from a hidden node's stale row, so they were drawn over the rows above until the tab was
			// changed. The updates run on the form's thread in turn, within BeginUpdate and EndUpdate, which
			// numbers them from the top.
			// Each call only queues its work on the UI thread when this runs off it. Clearing the
			// running flag below therefore does not mean the trees have already been updated.
			mainFormControl.BeginInvoke(new MethodInvoker(sourceSignalTree.BeginUpdate));
			// The source, destination and signal calls return without queuing anything when their
			// grid's UpdateTree flag is off, so only the enabled trees are refreshed in this
			// batch.
			this.UpdateTreeListSourceNames();
			this.UpdateTreeListDestinationNames();
			this.UpdateTreeListSignalNames();
			this.UpdateResourceInOutTree();
			mainFormControl.BeginInvoke(new MethodInvoker(sourceSignalTree.EndUpdate));

			// The flag is cleared under the same lock that RunSourceDisplayThread uses for its
			// test, so the next call can start a new worker. A call that arrives before this point
			// is dropped, not deferred.
			lock (sourceDisplayThreadLock)
			{
				sourceDisplayThreadRunning = false;
			}
		}

		/// <summary>
		/// This method asynchronously updates the source, destination and signal trees, unless 
		/// an update is already running.
		/// </summary>
		public void RunSourceDisplayThread()
		{
			// Becomes true only for the caller that finds no worker running.
			bool shouldRun = false;

			if (this.sourceDisplayThreadLock == null)
			{
				this.sourceDisplayThreadLock = new Object();
			}

			// Test and set happen together under the lock. If two callers arrive at once, only the
			// first sees false and sets it; the second leaves with shouldRun false and starts no
			// thread.
			lock (this.sourceDisplayThreadLock)
			{
				if (this.sourceDisplayThreadRunning == false)
				{
					this.sourceDisplayThreadRunning = true;
					shouldRun = true;
				}
			}

			// The thread is started outside the lock, so the lock is held only for the flag test.
			if (shouldRun)
			{
				Thread umdDisplayThread = new Thread(delegate() { this.SourceDisplayThread(); });
				// A background thread does not keep the process alive once the form's foreground
				// threads end.
				umdDisplayThread.IsBackground = true;
				umdDisplayThread.Start();
			}
		}

		private void UMDDisplayThread()
		{
			// Add delay for assignments within userconfig to complete
			Thread.Sleep(500);

			// Created lazily here too, in case this worker runs before RunUMDDisplayThread has
			// made it.
			if (umdDisplayThreadLock == null)
			{
				umdDisplayThreadLock = new Object();
			}

			// Runs directly on this worker thread, with no BeginUpdate and EndUpdate bracket. The
			// flag below is cleared only after it returns.
			UpdateTreeListUMDNamesExecute();

			// Reset under the lock so RunUMDDisplayThread can start the next worker.
			lock (umdDisplayThreadLock)
			{
				umdDisplayThreadRunning = false;
			}
		}

		/// <summary>
		/// This method asynchronously updates the umd tree, unless an update is already running.
		/// </summary>
		public void RunUMDDisplayThread()
		{
			bool shouldRun = false;

			if (this.umdDisplayThreadLock == null)
			{
				this.umdDisplayThreadLock = new Object();
			}

			// This lock and flag are separate from the source display worker's. A UMD update and a
			// source update can therefore run at the same time, but two UMD workers cannot.
			lock (this.umdDisplayThreadLock)
			{
				if (this.umdDisplayThreadRunning == false)
				{
					this.umdDisplayThreadRunning = true;
					shouldRun = true;
				}
			}

			if (shouldRun)
			{
				Thread signalAliasDisplayThread = new Thread(delegate() { this.UMDDisplayThread(); });
				signalAliasDisplayThread.IsBackground = true;
				signalAliasDisplayThread.Start();
			}
		}

		/// <summary>
		/// Thread to: (1) remove names from the tree that are no longer in the table and 
		/// (2) to add and update items to the destinations in the Parallel side tree edit control.
		/// </summary>
		public void UpdateTreeListDestinationNames()
		{
			// Same guard as the signal and source trees.
			if ((destGridView.UpdateTree) && (mainFormControl != null))
			{
				if (!mainFormControl.InvokeRequired)
				{
					paintTree = false;

					for (int i = 0; i < destGridView.ParentTreeListNode.Nodes.Count; i++)
					{
						TreeNode destinationTreeNode = destGridView.ParentTreeListNode.Nodes[i];

						// Stale nodes are found by their displayed text in the destination table,
						// as for signals.
						if (Tables.GetDestinationEntry(destinationTreeNode.Text) == null)
						{
							destGridView.ParentTreeListNode.Nodes.Remove(destinationTreeNode);
							i--;
						}
					}

					// Unlike the signal pass, there is no empty-name check here, so every
					// destination gets a node.
					for (int i = 0; i < Tables.destList.Count; i++)
					{
						String nodeKeyTmp = NodeName.Generate("Signals&Sources", "Destination", Tables.destList[i].Name);

						// Positional matching as for signals: an entry whose key differs from the
						// node at its index is inserted there, pushing the remaining nodes down
						// one place.
						if (i < destGridView.ParentTreeListNode.Nodes.Count)
						{
							if (destGridView.ParentTreeListNode.Nodes[i].Name != nodeKeyTmp)
							{
								destGridView.ParentTreeListNode.Nodes.Insert(i, nodeKeyTmp, Tables.destList[i].Name);
							}
						}
						else
						{
							destGridView.ParentTreeListNode.Nodes.Add(nodeKeyTmp, Tables.destList[i].Name);
						}
					}
					paintTree = true;
					return;
				}
				mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListDestinationNames));
			}
		}

		/// <summary>
		/// This command updates all the Device GUI status information for the device.
		/// </summary>
		private void UpdateTreeListStatusDeviceExpressions()
		{
			// When called off the UI thread, each of the three queues itself separately. The
			// queued calls run in the order posted: UMD, then GPI, then LED expressions. All three
			// depend on the device expression grid's UpdateTree flag.
			this.UpdateTreeListUMDExpressions();
			this.UpdateTreeListGPIExpressions();
			this.UpdateTreeListLEDExpressions();
		}

		/// <summary>
		/// This thread removes and adds Device expression items.
		/// </summary>
		public void UpdateTreeListUMDExpressions()
		{
			// Only the device expression grid's UpdateTree flag gates this; the GPI and LED
			// expression methods share the same flag.
			if (deviceExpGridView.UpdateTree)
			{
				if (!mainFormControl.InvokeRequired)
				{
					paintTree = false;

					// The filter is applied before both passes, so the removal lookup and the list
					// walk below see the same filtered contents.
					Tables.umdControlExpList.ApplyFilter();

					// The UMD branch is found by its key among the expression tree's top-level
					// nodes.
					TreeNode umdGUIExpressionNode = expressionTree.Nodes["umdControlNode"];
					for (int i = 0; i < umdGUIExpressionNode.Nodes.Count; i++)
					{
						TreeNode expTreeNode = umdGUIExpressionNode.Nodes[i];

						// The expression name comes from the node key via NodeName.Read, not from
						// the node text, and is looked up in the filtered table. Nodes for
						// expressions that are filtered out are removed as well.
						if (Tables.GetUMDControlExpressionFromFilteredTable(NodeName.Read(expTreeNode.Name).destNodeName) == null)
						{
							umdGUIExpressionNode.Nodes.Remove(expTreeNode);
							i--;
						}
					}

					// Nodes are added only when their key is missing, and existing nodes are never
					// moved. List order therefore decides the position only of newly inserted
					// entries.
					for (int i = 0; i < Tables.umdControlExpList.Count; i++)
					{
						if (!String.IsNullOrEmpty(Tables.umdControlExpList[i].Name))
						{
							String nodeKeyTmp = NodeName.Generate("Expressions", "UMDExpression", Tables.umdControlExpList[i].Name);

							if (!umdGUIExpressionNode.Nodes.ContainsKey(nodeKeyTmp))
							{
								// A missing expression is inserted at its index in the list.
								umdGUIExpressionNode.Nodes.Insert(i, nodeKeyTmp, Tables.umdControlExpList[i].Name);
							}
						}
					}
					paintTree = true;
					return;
				}
				mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListUMDExpressions));
			}
		}

		/// <summary>
		/// This thread removes and adds GPI expression items.
		/// </summary>
		public void UpdateTreeListGPIExpressions()
		{
			if (deviceExpGridView.UpdateTree)
			{
				if (!mainFormControl.InvokeRequired)
				{
					paintTree = false;

					// Same two passes as the UMD expressions, run against the GPI list after its
					// filter is applied.
					Tables.gpiControlExpList.ApplyFilter();

					TreeNode gpiGUIExpressionNode = expressionTree.Nodes["gpiControlNode"];
					for (int i = 0; i < gpiGUIExpressionNode.Nodes.Count; i++)
					{
						TreeNode expTreeNode = gpiGUIExpressionNode.Nodes[i];

						// The name is read from the node key and looked up in the filtered GPI
						// table.
						if (Tables.GetGPIControlExpressionFromFilteredTable(NodeName.Read(expTreeNode.Name).destNodeName) == null)
						{
							gpiGUIExpressionNode.Nodes.Remove(expTreeNode);
							i--;								
						}
					}

					for (int i = 0; i < Tables.gpiControlExpList.Count; i++)
					{
						if (!String.IsNullOrEmpty(Tables.gpiControlExpList[i].Name))
						{
							String nodeKeyTmp = NodeName.Generate("Expressions", "GPIExpression", Tables.gpiControlExpList[i].Name);

							// Only missing keys are inserted; existing GPI nodes keep their place.
							if (!gpiGUIExpressionNode.Nodes.ContainsKey(nodeKeyTmp))
							{
								gpiGUIExpressionNode.Nodes.Insert(i, nodeKeyTmp, Tables.gpiControlExpList[i].Name);
							}
						}
					}
					paintTree = true;
					return;
				}
				mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListGPIExpressions));
			}
		}

		/// <summary>
		/// This thread removes and adds LED expression items.
		/// </summary>
		public void UpdateTreeListLEDExpressions()
		{
			if (deviceExpGridView.UpdateTree)
			{
				if (!mainFormControl.InvokeRequired)
				{
					paintTree = false;

					// Same two passes as the UMD expressions, run against the LED list and the
					// LEDControlNode branch.
					Tables.LEDControlExpList.ApplyFilter();

					TreeNode ledGUIExpressionNode = expressionTree.Nodes["LEDControlNode"];
					for (int i = 0; i < ledGUIExpressionNode.Nodes.Count; i++)
					{
						TreeNode expTreeNode = ledGUIExpressionNode.Nodes[i];

						// The name is read from the node key and looked up in the filtered LED
						// table.
						if (Tables.GetLEDControlExpressionFromFilteredTable(NodeName.Read(expTreeNode.Name).destNodeName) == null)
						{
							ledGUIExpressionNode.Nodes.Remove(expTreeNode);
							i--;
						}
					}

					for (int i = 0; i < Tables.LEDControlExpList.Count; i++)
					{
						if (!String.IsNullOrEmpty(Tables.LEDControlExpList[i].Name))
						{
							String nodeKeyTmp = NodeName.Generate("Expressions", "RCPLEDExpression", Tables.LEDControlExpList[i].Name);

							if (!ledGUIExpressionNode.Nodes.ContainsKey(nodeKeyTmp.ToString()))
							{
								ledGUIExpressionNode.Nodes.Insert(i, nodeKeyTmp, Tables.LEDControlExpList[i].Name);
							}
						}
					}
					paintTree = true;
					return;
				}
				mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListLEDExpressions));
			}
		}

		/// <summary>
		/// This thread removes and adds Output Control expression items.
		/// </summary>
		public void UpdateTreeListOutputControlExpressions()
		{
			// This is gated on the output control grid, not the device expression grid, so it is
			// not part of UpdateTreeListStatusDeviceExpressions.
			if (outCtrlGridView.UpdateTree)
			{
				if (!mainFormControl.InvokeRequired)
				{
					paintTree = false;

					// The filter is applied first so both passes see the same filtered output
					// control list.
					Tables.outputControlExpList.ApplyFilter();

					TreeNode outputGUIExpressionNode = expressionTree.Nodes["outputControlNode"];
					for (int i = 0; i < outputGUIExpressionNode.Nodes.Count; i++)
					{
						TreeNode expTreeNode = outputGUIExpressionNode.Nodes[i];

						if (Tables.GetOutputControlExpressionFromFilteredTable(NodeName.Read(expTreeNode.Name).destNodeName) == null)
						{
							outputGUIExpressionNode.Nodes.Remove(expTreeNode);
							i--;
						}
					}

					for (int i = 0; i < Tables.outputControlExpList.Count; i++)
					{
						if (!String.IsNullOrEmpty(Tables.outputControlExpList[i].Name))
						{
							String nodeKeyTmp = NodeName.Generate("Expressions", "OutputControlExpression", Tables.outputControlExpList[i].Name);

							// Only missing keys are inserted; existing nodes keep their position.
							if (!outputGUIExpressionNode.Nodes.ContainsKey(nodeKeyTmp.ToString()))
							{
								outputGUIExpressionNode.Nodes.Insert(i, nodeKeyTmp, Tables.outputControlExpList[i].Name);
							}
						}
					}
					paintTree = true;
					return;
				}
				mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListOutputControlExpressions));
			}
		}

		/// <summary>
		/// Thread to: (1) remove GPI input units from the tree that are no longer in the tables and 
		/// (2) to add and update the GPI input units in the Parallel side tree edit control.
		/// </summary>
		public void UpdateTreeListGPIInputUnits()
		{
			// No grid UpdateTree flag gates this; it is skipped only when no main form control is
			// set.
			if (mainFormControl != null)
			{
				if (!mainFormControl.InvokeRequired)
				{
					paintTree = false;
					// GPIInNode is looked up among the top-level nodes of GPIInputTree.
					TreeNode gpiInTreeNode = GPIInputTree.Nodes["GPIInNode"];
					for (int i = 0; i < gpiInTreeNode.Nodes.Count; i++)
					{
						// The node's Tag holds the device it was built for. A null Tag gives null
						// here and is caught by the last clause of the test below.
						ParallelInterfaceDevice interfaceDeviceTmp = (ParallelInterfaceDevice)gpiInTreeNode.Nodes[i].Tag;

						// && binds tighter than ||, so each line pairs one device type with its
						// own table in uniqueIDPKTables, keyed by the node text. The node is
						// dropped when that table no longer holds the name. A virtual GPI device
						// is dropped only when no port device exists for its name as either TCP/IP
						// or serial.
						if ((interfaceDeviceTmp is Parallel4211Device) && (!this.uniqueIDPKTables.interfaceDevice4211.ContainsKey(gpiInTreeNode.Nodes[i].Text))
							|| (interfaceDeviceTmp is Parallel4212Device) && (!this.uniqueIDPKTables.interfaceDevice4212.ContainsKey(gpiInTreeNode.Nodes[i].Text))
							|| (interfaceDeviceTmp is RCPDevice) && (!this.uniqueIDPKTables.interfaceDeviceRCP.ContainsKey(gpiInTreeNode.Nodes[i].Text))
							|| (interfaceDeviceTmp is ParallelEmberPlusDevice) && (!this.uniqueIDPKTables.interfaceDeviceEmberPlus.ContainsKey(gpiInTreeNode.Nodes[i].Text))
							|| (interfaceDeviceTmp is ParallelGrassValleyLDKDevice) && (!this.uniqueIDPKTables.interfaceDeviceGrassValleyLDK.ContainsKey(gpiInTreeNode.Nodes[i].Text))
							|| (interfaceDeviceTmp is ParallelModbusRtuDevice) && (!this.uniqueIDPKTables.interfaceDeviceModbusRtu.ContainsKey(gpiInTreeNode.Nodes[i].Text))
							|| (interfaceDeviceTmp is ParallelModbusAsciiDevice) && (!this.uniqueIDPKTables.interfaceDeviceModbusAscii.ContainsKey(gpiInTreeNode.Nodes[i].Text))
							|| (interfaceDeviceTmp is ParallelSmpte2110Device) && (!this.uniqueIDPKTables.interfaceDeviceSmpte2110.ContainsKey(gpiInTreeNode.Nodes[i].Text))
							|| (interfaceDeviceTmp is ParallelFutureDevice) && (!this.uniqueIDPKTables.interfaceDeviceFuture.ContainsKey(gpiInTreeNode.Nodes[i].Text))
							|| (interfaceDeviceTmp is VirtualGPIDevice) && ((PortDeviceList.GetVgpiPortDevice(interfaceDeviceTmp.Name, PortDeviceType.VIRTUAL_GPI_TCPIP) == null)
							&& (PortDeviceList.GetVgpiPortDevice(interfaceDeviceTmp.Name, PortDeviceType.VIRTUAL_GPI_SERIAL) == null)
							) || (interfaceDeviceTmp == null))
						{
							// The header entry is removed before the node itself, matching the
							// AddHeaderNode call made when the node was inserted.
							GPIInputTree.RemoveHeaderNode(gpiInTreeNode.Nodes[i]);
							gpiInTreeNode.Nodes.RemoveAt(i);
							// Steps back so the node that shifted into index i is tested next.
							i--;
						}
					}

					TreeNode treeNodeTmp;
					String nodeKeyTmp;

					// Nodes are added in device-type groups. In the first groups, each new node
					// goes to its index within its group plus the sizes of the groups before it.
					for (int i = 0; i < Tables.interfaceDevice4211List.Count; i++)
					{
						nodeKeyTmp = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDevice4211List[i].Name);

						if (!gpiInTreeNode.Nodes.ContainsKey(nodeKeyTmp))
						{
							treeNodeTmp = gpiInTreeNode.Nodes.Insert(i, nodeKeyTmp, Tables.interfaceDevice4211List[i].Name);
							// The device is stored as the Tag, and the removal test above reads it
							// on later passes.
							treeNodeTmp.Tag = Tables.interfaceDevice4211List[i];
							GPIInputTree.AddHeaderNode(treeNodeTmp);
						}
						else treeNodeTmp = (gpiInTreeNode.Nodes.Find(nodeKeyTmp, false)[0]);
						// Input values are refreshed for every device on each call, whether its
						// node is new or already existed.
						UpdateTreeListGPIInputValues(treeNodeTmp);
					}
					for (int i = 0; i < Tables.interfaceDevice4212List.Count; i++)
					{
						nodeKeyTmp = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDevice4212List[i].Name);

						if (!gpiInTreeNode.Nodes.ContainsKey(nodeKeyTmp))
						{
							// For example, with two 4211 devices, the first 4212 device goes to
							// index 0 + 2 = 2.
							treeNodeTmp = gpiInTreeNode.Nodes.Insert(i + Tables.interfaceDevice4211List.Count, nodeKeyTmp, Tables.interfaceDevice4212List[i].Name);
							treeNodeTmp.Tag = Tables.interfaceDevice4212List[i];
							GPIInputTree.AddHeaderNode(treeNodeTmp);
						}
						else treeNodeTmp = (gpiInTreeNode.Nodes.Find(nodeKeyTmp, false)[0]);
						UpdateTreeListGPIInputValues(treeNodeTmp);
					}

					for (int i = 0; i < Tables.interfaceDeviceRCPList.Count; i++)
					{
						nodeKeyTmp = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceRCPList[i].Name);

						if (!gpiInTreeNode.Nodes.ContainsKey(nodeKeyTmp))
						{
							// With two 4211 devices and one 4212 device, the first RCP device goes
							// to index 3.
							treeNodeTmp = gpiInTreeNode.Nodes.Insert(i + Tables.interfaceDevice4211List.Count + Tables.interfaceDevice4212List.Count, nodeKeyTmp, Tables.interfaceDeviceRCPList[i].Name);
							treeNodeTmp.Tag = Tables.interfaceDeviceRCPList[i];
							GPIInputTree.AddHeaderNode(treeNodeTmp);
						}
						else treeNodeTmp = (gpiInTreeNode.Nodes.Find(nodeKeyTmp, false)[0]);
						UpdateTreeListGPIInputValues(treeNodeTmp);
					}

					// j counts only the virtual GPI nodes actually inserted, not every device
					// visited. With three earlier nodes, if the first device is already shown and
					// the second is new, the second goes to index 0 + 3 = 3.
					int j = 0;

					foreach (VirtualGPIDevice vgpiDevice in Tables.interfaceDeviceVGPIList)
					{
						// Virtual GPI devices use their own node type in the key, so their keys
						// differ from those of other device types with the same name.
						nodeKeyTmp = NodeName.Generate("ParallelInputs", "VirtualGPIDevice", vgpiDevice.Name);
						
						if (!gpiInTreeNode.Nodes.ContainsKey(nodeKeyTmp))
						{
							treeNodeTmp = gpiInTreeNode.Nodes.Insert(j + Tables.interfaceDevice4211List.Count + Tables.interfaceDevice4212List.Count + Tables.interfaceDeviceRCPList.Count, nodeKeyTmp, vgpiDevice.Name);
							treeNodeTmp.Tag = vgpiDevice;
							j++;
							GPIInputTree.AddHeaderNode(treeNodeTmp);
						}
						else treeNodeTmp = (gpiInTreeNode.Nodes.Find(nodeKeyTmp, false)[0]);
						UpdateTreeListGPIInputValues(treeNodeTmp);
					}

					for (int i = 0; i < Tables.interfaceDeviceEmberPlusList.Count; i++)
					{
						nodeKeyTmp = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceEmberPlusList[i].Name);

						if (!gpiInTreeNode.Nodes.ContainsKey(nodeKeyTmp))
						{
							// From here on, each new node goes in at the current child count,
							// after every node already present.
							treeNodeTmp = gpiInTreeNode.Nodes.Insert(gpiInTreeNode.Nodes.Count, nodeKeyTmp, Tables.interfaceDeviceEmberPlusList[i].Name);
							treeNodeTmp.Tag = Tables.interfaceDeviceEmberPlusList[i];
							GPIInputTree.AddHeaderNode(treeNodeTmp);
						}
						else treeNodeTmp = (gpiInTreeNode.Nodes.Find(nodeKeyTmp, false)[0]);
						UpdateTreeListGPIInputValues(treeNodeTmp);
					}
					// The remaining device groups follow the same append-at-end rule as Ember+.
					for (int i = 0; i < Tables.interfaceDeviceGrassValleyLDKList.Count; i++)
					{
						nodeKeyTmp = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceGrassValleyLDKList[i].Name);

						if (!gpiInTreeNode.Nodes.ContainsKey(nodeKeyTmp))
						{
							treeNodeTmp = gpiInTreeNode.Nodes.Insert(gpiInTreeNode.Nodes.Count, nodeKeyTmp, Tables.interfaceDeviceGrassValleyLDKList[i].Name);
							treeNodeTmp.Tag = Tables.interfaceDeviceGrassValleyLDKList[i];
							GPIInputTree.AddHeaderNode(treeNodeTmp);
						}
						else treeNodeTmp = (gpiInTreeNode.Nodes.Find(nodeKeyTmp, false)[0]);
						UpdateTreeListGPIInputValues(treeNodeTmp);
					}
					for (int i = 0; i < Tables.interfaceDeviceModbusRtuList.Count; i++)
					{
						nodeKeyTmp = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceModbusRtuList[i].Name);

						if (!gpiInTreeNode.Nodes.ContainsKey(nodeKeyTmp))
						{
							treeNodeTmp = gpiInTreeNode.Nodes.Insert(gpiInTreeNode.Nodes.Count, nodeKeyTmp, Tables.interfaceDeviceModbusRtuList[i].Name);
							treeNodeTmp.Tag = Tables.interfaceDeviceModbusRtuList[i];
							GPIInputTree.AddHeaderNode(treeNodeTmp);
						}
						else treeNodeTmp = (gpiInTreeNode.Nodes.Find(nodeKeyTmp, false)[0]);
						UpdateTreeListGPIInputValues(treeNodeTmp);
					}
					for (int i = 0; i < Tables.interfaceDeviceModbusAsciiList.Count; i++)
					{
						nodeKeyTmp = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceModbusAsciiList[i].Name);

						if (!gpiInTreeNode.Nodes.ContainsKey(nodeKeyTmp))
						{
							treeNodeTmp = gpiInTreeNode.Nodes.Insert(gpiInTreeNode.Nodes.Count, nodeKeyTmp, Tables.interfaceDeviceModbusAsciiList[i].Name);
							treeNodeTmp.Tag = Tables.interfaceDeviceModbusAsciiList[i];
							GPIInputTree.AddHeaderNode(treeNodeTmp);
						}
						else treeNodeTmp = (gpiInTreeNode.Nodes.Find(nodeKeyTmp, false)[0]);
						UpdateTreeListGPIInputValues(treeNodeTmp);
					}
					for (int i = 0; i < Tables.interfaceDeviceSmpte2110List.Count; i++)
					{
						nodeKeyTmp = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceSmpte2110List[i].Name);

						if (!gpiInTreeNode.Nodes.ContainsKey(nodeKeyTmp))
						{
							treeNodeTmp = gpiInTreeNode.Nodes.Insert(gpiInTreeNode.Nodes.Count, nodeKeyTmp, Tables.interfaceDeviceSmpte2110List[i].Name);
							treeNodeTmp.Tag = Tables.interfaceDeviceSmpte2110List[i];
							GPIInputTree.AddHeaderNode(treeNodeTmp);
						}
						else treeNodeTmp = (gpiInTreeNode.Nodes.Find(nodeKeyTmp, false)[0]);
						UpdateTreeListGPIInputValues(treeNodeTmp);
					}
					for (int i = 0; i < Tables.interfaceDeviceFutureList.Count; i++)
					{
						nodeKeyTmp = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceFutureList[i].Name);

						if (!gpiInTreeNode.Nodes.ContainsKey(nodeKeyTmp))
						{
							treeNodeTmp = gpiInTreeNode.Nodes.Insert(gpiInTreeNode.Nodes.Count, nodeKeyTmp, Tables.interfaceDeviceFutureList[i].Name);
							treeNodeTmp.Tag = Tables.interfaceDeviceFutureList[i];
							GPIInputTree.AddHeaderNode(treeNodeTmp);
						}
						else treeNodeTmp = (gpiInTreeNode.Nodes.Find(nodeKeyTmp, false)[0]);
						UpdateTreeListGPIInputValues(treeNodeTmp);
					}

					paintTree = true;
					return;
				}
				mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListGPIInputUnits));
			}
		}


		/// <summary>
		/// Thread to: (1) remove GPI output units from the tables and the tree that no longer have an interface unit and 
		/// (2) to add GPI output units and control panels to the tables and the Parallel side tree edit control.
		/// </summary>
		public void UpdateTreeListGPIOutputUnits()
		{
			// No grid UpdateTree flag gates this. It changes gpiOutList and controlPanelList as
			// well as the tree.
			if (!mainFormControl.InvokeRequired)
			{
				paintTree = false;
				// The output tree's root is the grid's parent tree node, not a named node looked
				// up in a tree.
				TreeNode GPIOutTreeNode = GPIOutGridView.ParentTreeListNode;

				// remove anything in the gpiOutList if its corresponding interface unit is not in the
				// relevant table in the PrimaryKeyTables class
				for (int i = 0; i < Tables.gpiOutList.Count; i++)
				{
					// Entries with an empty name are never removed by this pass.
					if (!String.IsNullOrEmpty(Tables.gpiOutList[i].Name))
					{
						ParallelInterfaceDevice interfaceDeviceTmp = Tables.gpiOutList[i].InterfaceUnit;

						// Each unit is dropped when its device is gone from its type's table.
						if ((interfaceDeviceTmp is Parallel4211Device) && (!this.uniqueIDPKTables.interfaceDevice4211.ContainsKey(Tables.gpiOutList[i].Name))
						|| (interfaceDeviceTmp is Parallel4212Device) && (!this.uniqueIDPKTables.interfaceDevice4212.ContainsKey(Tables.gpiOutList[i].Name))
						|| (interfaceDeviceTmp is ParallelEmberPlusDevice) && (!this.uniqueIDPKTables.interfaceDeviceEmberPlus.ContainsKey(Tables.gpiOutList[i].Name))
						|| (interfaceDeviceTmp is ParallelGrassValleyLDKDevice) && (!this.uniqueIDPKTables.interfaceDeviceGrassValleyLDK.ContainsKey(Tables.gpiOutList[i].Name))
						|| (interfaceDeviceTmp is ParallelModbusRtuDevice) && (!this.uniqueIDPKTables.interfaceDeviceModbusRtu.ContainsKey(Tables.gpiOutList[i].Name))
						|| (interfaceDeviceTmp is ParallelModbusAsciiDevice) && (!this.uniqueIDPKTables.interfaceDeviceModbusAscii.ContainsKey(Tables.gpiOutList[i].Name))
						|| (interfaceDeviceTmp is ParallelSmpte2110Device) && (!this.uniqueIDPKTables.interfaceDeviceSmpte2110.ContainsKey(Tables.gpiOutList[i].Name))
						|| (interfaceDeviceTmp is ParallelFutureDevice) && (!this.uniqueIDPKTables.interfaceDeviceFuture.ContainsKey(Tables.gpiOutList[i].Name))
						|| (interfaceDeviceTmp is VirtualGPIDevice) && (!this.uniqueIDPKTables.interfaceDeviceVGPI.ContainsKey(Tables.gpiOutList[i].Name)))
						{
							// Tables.RemoveAt removes the entry, and the index steps back so the
							// entry that shifted into i is checked.
							Tables.RemoveAt(Tables.gpiOutList, i);
							i--;
						}
					}
				}

				// remove anything in the controlPanelList if its corresponding interface unit is not in the
				// relevant table in the PrimaryKeyTables class
				for (int i = 0; i < Tables.controlPanelList.Count; i++)
				{
					if (!String.IsNullOrEmpty(Tables.controlPanelList[i].Name))
					{
						ParallelInterfaceDevice interfaceDeviceTmp = Tables.controlPanelList[i].ControlPanel;

						// RCP panels are checked against their table. Virtual GPI panels are
						// checked against the TCP/IP and serial port devices and are dropped only
						// when both are missing.
						if ((interfaceDeviceTmp is RCPDevice) && (!this.uniqueIDPKTables.interfaceDeviceRCP.ContainsKey(Tables.controlPanelList[i].Name))
							|| (interfaceDeviceTmp is VirtualGPIDevice) && ((PortDeviceList.GetVgpiPortDevice(interfaceDeviceTmp.Name, PortDeviceType.VIRTUAL_GPI_TCPIP) == null)
							&& (PortDeviceList.GetVgpiPortDevice(interfaceDeviceTmp.Name, PortDeviceType.VIRTUAL_GPI_SERIAL) == null))
						   )
						{
							Tables.RemoveAt(Tables.controlPanelList, i);
							i--;
						}
					}
				}

				// go through all interface devices in their relevant interfaceDevice list and add any that 
				// are not already in gpiOutList
				for (int i = 0; i < Tables.interfaceDevice4211List.Count; i++)
				{
					// Units are added in the same grouping as the input tree: 4211 units first,
					// then 4212 units offset by the 4211 count, then virtual GPI units offset by
					// both counts.
					GPIOutputUnit dest = Tables.GetGPIOutputUnit(Tables.interfaceDevice4211List[i].Name);

					if (dest == null)
					{
						dest = new GPIOutputUnit(Tables.interfaceDevice4211List[i]);

						if (!String.IsNullOrEmpty(dest.Name))
						{
							// When the list is shorter than the target index, the unit is appended
							// instead.
							if (i < Tables.gpiOutList.Count)
							{
								Tables.Insert(i, Tables.gpiOutList, dest);
							}
							else
							{
								Tables.Add(Tables.gpiOutList, dest);
							}
						}
					}
				}

				for (int i = 0; i < Tables.interfaceDevice4212List.Count; i++)
				{
					GPIOutputUnit dest = Tables.GetGPIOutputUnit(Tables.interfaceDevice4212List[i].Name);

					if (dest == null)
					{
						dest = new GPIOutputUnit(Tables.interfaceDevice4212List[i]);

						if (!String.IsNullOrEmpty(dest.Name))
						{
							// For example, with three 4211 devices and six units in gpiOutList,
							// the first new 4212 unit is inserted at 3. With only two units in the
							// list, it is appended.
							if ((i + Tables.interfaceDevice4211List.Count) < Tables.gpiOutList.Count)
							{
								Tables.Insert((i + Tables.interfaceDevice4211List.Count), Tables.gpiOutList, dest);
							}
							else
							{
								Tables.Add(Tables.gpiOutList, dest);
							}
						}
					}
				}

				for (int i = 0; i < Tables.interfaceDeviceVGPIList.Count; i++)
				{
					GPIOutputUnit dest = Tables.GetGPIOutputUnit(Tables.interfaceDeviceVGPIList[i].Name);

					if (dest == null)
					{
						dest = new GPIOutputUnit(Tables.interfaceDeviceVGPIList[i]);

						if (!String.IsNullOrEmpty(dest.Name))
						{
							// The offset here is the 4211 and 4212 counts combined.
							if ((i + Tables.interfaceDevice4212List.Count + Tables.interfaceDevice4211List.Count) < Tables.gpiOutList.Count)
							{
								Tables.Insert((i + Tables.interfaceDevice4212List.Count + Tables.interfaceDevice4211List.Count), Tables.gpiOutList, dest);
							}
							else
							{
								Tables.Add(Tables.gpiOutList, dest);
							}
						}
					}
				}

				for (int i = 0; i < Tables.interfaceDeviceRCPList.Count; i++)
				{
					// RCP devices become control panels in a separate list, positioned by their
					// index in the RCP device list.
					CPanel dest = Tables.GetControlPanel(Tables.interfaceDeviceRCPList[i].Name);
					if (dest == null)
					{
						dest = new CPanel(Tables.interfaceDeviceRCPList[i]);

						if (!String.IsNullOrEmpty(dest.Name))
						{
							if (i < Tables.controlPanelList.Count)
							{
								Tables.Insert(i, Tables.controlPanelList, dest);
							}
							else
							{
								Tables.Add(Tables.controlPanelList, dest);
							}
						}
					}
				}

				// remove any tree nodes that don't have a corresponding GPIOutputUnit or CPanel
				for (int i = 0; i < GPIOutTreeNode.Nodes.Count; i++)
				{
					// A node is kept when its text names either a GPI output unit or a control
					// panel.
					if ((Tables.GetGPIOutputUnit(GPIOutTreeNode.Nodes[i].Text) == null) && (Tables.GetControlPanel(GPIOutTreeNode.Nodes[i].Text) == null))
					{
						GPIInputTree.RemoveHeaderNode(GPIOutTreeNode.Nodes[i]);
						GPIOutTreeNode.Nodes.RemoveAt(i);
						i--;
					}
				}

				TreeNode treeNodeTmp;
				String nodeKeyTmp;

				// insert nodes if they don't already exist
				for (int i = 0; i < Tables.gpiOutList.Count; i++)
				{
					// Reset on each pass so that Tag and header are set only for a node inserted
					// in this iteration.
					treeNodeTmp = null;
					nodeKeyTmp = NodeName.Generate("Hardware", "GPIOUT", Tables.gpiOutList[i].Name);

					if (!GPIOutTreeNode.Nodes.ContainsKey(nodeKeyTmp))
					{
						treeNodeTmp = GPIOutTreeNode.Nodes.Insert(i, nodeKeyTmp, Tables.gpiOutList[i].Name);
					}
					if (treeNodeTmp != null)
					{
						// The Tag holds the unit's interface device, in the same way input nodes
						// hold their device.
						treeNodeTmp.Tag = Tables.gpiOutList[i].InterfaceUnit;
						GPIInputTree.AddHeaderNode(treeNodeTmp);
					}
				}

				for (int i = 0; i < Tables.controlPanelList.Count; i++)
				{
					nodeKeyTmp = NodeName.Generate("Hardware", "GPIOUT", Tables.controlPanelList[i].Name);

					if (!GPIOutTreeNode.Nodes.ContainsKey(nodeKeyTmp))
					{
						// Control panel nodes come after all GPI output unit positions, so the
						// first panel targets index gpiOutList.Count.
						treeNodeTmp = GPIOutTreeNode.Nodes.Insert(i + Tables.gpiOutList.Count, nodeKeyTmp, Tables.controlPanelList[i].Name);
						treeNodeTmp.Tag = Tables.controlPanelList[i].ControlPanel;
						GPIInputTree.AddHeaderNode(treeNodeTmp);
					}
				}

				// Runs only after both lists and the node set have been updated in this call.
				this.UpdateTreeListGPIOutputNames();

				paintTree = true;
				// Requests a repaint of the tree now that paintTree is set again.
				GPIInputTree.Invalidate();
				return;
			}
			mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListGPIOutputUnits));
		}

		/// <summary>
		/// Thread to: (1) remove names from the tree that are no longer in the table and 
		/// (2) to add and update items to the RCP macro names in the Parallel side tree edit control.
		/// </summary>
		/// <param name="group">The RCP button group whose macros are 
		/// to be displayed.</param>
		public void UpdateTreeListRCPMacroDefinitionNames(RCPButtonGroup group)
		{
			// Only the macro editor grid's UpdateTree flag gates this.
			if (macroEditorGridView.UpdateTree)
			{
				if (!mainFormControl.InvokeRequired)
				{
					paintTree = false;
					TreeNode parentNode = macroEditorGridView.ParentTreeListNode;
					// The group's node is found by a key built from the group name, searching only
					// the direct children of the grid's parent node.
					String groupKey = NodeName.Generate("Layout", "RCPButtonGroupProperties", group.Name);
					TreeNode[] groupNodeArray = parentNode.Nodes.Find(groupKey, false);
					TreeNode childNode = null;
					// When no node exists for the group, neither pass runs, but paintTree is still
					// cleared and then set.
					if (groupNodeArray.Length > 0)
					{
						for (int i = 0; i < groupNodeArray[0].Nodes.Count; i++)
						{
							childNode = groupNodeArray[0].Nodes[i];
							NodeName.NodeNameStruct nn = NodeName.Read(childNode.Name);
							// A child stays only while GetRCPMacro finds a macro for this group
							// under the name read back from the node key.
							if (Tables.GetRCPMacro(group.Name, nn.destNodeName) == null)
							{
								groupNodeArray[0].Nodes.Remove(childNode);
								i--;
							}
						}

						for (int i = 0; i < group.GetAssignedMacroList().Count; i++)
						{
							RCPMacroDefinition macro = group.GetAssignedMacroList()[i];
							// The key joins the group and macro names with "::", so macros with
							// the same name in different groups get distinct keys.
							String nodeKeyTmp = NodeName.Generate("Layout", "RCPMacro", group.Name + "::" + macro.Name);

							// Positional matching as in the signal tree: a mismatch at index i
							// inserts the macro there, and an entry past the end is appended.
							if (i < groupNodeArray[0].Nodes.Count)
							{
								if (groupNodeArray[0].Nodes[i].Name != nodeKeyTmp)
								{
									groupNodeArray[0].Nodes.Insert(i, nodeKeyTmp, macro.Name);
								}
							}
							else
							{
								groupNodeArray[0].Nodes.Add(nodeKeyTmp, macro.Name);
							}
						}
					}
					paintTree = true;
					return;
				}
				// MethodInvoker takes no arguments, so the group is passed through the object
				// array. The queued call reruns this overload with the same group.
				mainFormControl.BeginInvoke(new UpdateTreeListRCPMacroDefinitionNamesDelegate(UpdateTreeListRCPMacroDefinitionNames), new Object[] { group });
			}
		}

		/// <summary>
		/// Thread to: (1) remove names from the tree that are no longer in the table and 
		/// (2) to add and update items to the RCP macro names in the Parallel side tree edit control.
		/// </summary>
		public void UpdateTreeListRCPMacroDefinitionNames()
		{
			// Each group is handled by its own call. From a worker thread, the groups are
			// enumerated here and each one is queued separately onto the UI thread.
			foreach (RCPButtonGroup group in Tables.RCPButtonGroupList)
			{
				UpdateTreeListRCPMacroDefinitionNames(group);
			}
		}

		#endregion

		#endregion

	}
}

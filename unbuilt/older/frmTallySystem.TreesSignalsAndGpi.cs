/*
 * Keeps the form's tree views in step with the shared tables. Those trees list tally maps and
 * their inputs, signals, sources, destinations, expressions, GPI input and output units and RCP
 * macros. Each Update method follows the same pattern. When called off the UI thread it re-posts
 * itself with BeginInvoke. On the UI thread it clears paintTree, prunes child nodes whose entry is
 * gone, inserts nodes for new entries at positions that follow table order, then sets paintTree
 * again. The Run methods start at most one delayed background worker per kind, and that worker
 * calls the update methods in sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
public partial class frmTallySystem : Form
{
    /// <summary>
    /// Rebuilds the children of two parallel nodes: one child per named tally map under
    /// "tallyMapsNode", and a matching child under "tallyMapsInputNode". The two child lists are
    /// kept index-aligned, so a map's input node sits at the same position as its map node.
    /// </summary>
    public void UpdateTreeListTallyMaps()
    {
	    // The UpdateTree flag is tested before the thread check, so it is tested once on the
	    // calling thread and again when the re-posted call runs on the UI thread.
	    if (monitorWallGridView.UpdateTree)
        {
	        if (!mainFormControl.InvokeRequired)
	        {
	            paintTree = false;
	            var treeNode = layoutTree.Nodes["tallyMapsNode"];
	            var treeNodeInput = layoutTree.Nodes["tallyMapsInputNode"];
	            TallyMap tallyMap;

	            //first remove tally maps and associated inputs
	            for (int i = 0; i < treeNode.Nodes.Count; ++i)
	            {
	                // The input child is taken by the same index as the map child, which relies on
	                // both child collections holding the same count in the same order.
	                var child = treeNode.Nodes[i];
	                var childInput = treeNodeInput.Nodes[i];
	                // The map name is recovered from the node's generated key through
	                // NodeName.Read rather than from the node text; a null result means the map no
	                // longer exists in Tables.
	                tallyMap = Tables.GetTallyMap(NodeName.Read(child.Name).destNodeName);
	
	                if (tallyMap == null)
	                {
	                    layoutTree.RemoveHeaderNode(child);
	                    treeNode.Nodes.Remove(child);
	                    treeNodeInput.Nodes.Remove(childInput);
	                    // Removing shifts the later children down by one, so the index is stepped
	                    // back to look at the child that moved into slot i; without this every
	                    // node after a removed one would be skipped.
	                    i--;
	                }
	            }
	
	            //next add new tally maps and associated inputs
	            for (int i = 0; i < Tables.tallyMapList.Count; ++i)
	            {
	                // Maps with an empty or null name are skipped, so they never get a node and
	                // never shift the insert positions of later maps.
	                tallyMap = Tables.tallyMapList[i];
	                if (!string.IsNullOrEmpty(tallyMap.Name))
	                {
	                    // Both keys are generated from the same map name with different middle
	                    // parts, so each map yields one key for the layout node and a distinct key
	                    // for its input node.
	                    var tallyMapNodeName = NodeName.Generate("Layout", "Layout", tallyMap.Name);
	                    var tallyMapInputNodeName = NodeName.Generate("Layout", "TallyMapInputs", tallyMap.Name);
	
	                    if (!treeNode.Nodes.ContainsKey(tallyMapNodeName))
	                    {
	                        // Inserting at i places the new node at the map's list position. For
	                        // example, with maps [A, B, C] and only A and C present, B is inserted
	                        // at 1, giving A, B, C.
	                        treeNode.Nodes.Insert(i, tallyMapNodeName, tallyMap.Name);
	
	                        // Only the input-side node is registered with AddHeaderNode here,
	                        // while the removal path above calls RemoveHeaderNode on the map-side
	                        // child.
	                        var tallyMapNode = treeNodeInput.Nodes.Insert(i, tallyMapInputNodeName, tallyMap.Name);
	                        layoutTree.AddHeaderNode(tallyMapNode);
	                    }
	                }
	            }
	
	            paintTree = true;
            }
	        else
	        {
	            // BeginInvoke queues the same method on the UI thread and returns at once, so the
	            // caller does not wait for the tree to change.
	            mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListTallyMaps));
            }
		}
    }
    /// <summary>
    /// Brings the input children of one tally map's node in line with that map's assigned inputs.
    /// It first finds the map's node under "tallyMapsInputNode" by name, then prunes and inserts.
    /// Nothing is changed when no node matches the map name or when mainTallyMap is null.
    /// </summary>
    public void UpdateTreeListTallyMapInputs(TallyMap mainTallyMap)
    {
        TallyMapInput tallyMapInput = null;
        TreeNode tallyMapInputsNode = null;
	
        if (!mainFormControl.InvokeRequired)
        {
        // The null check runs only on the UI thread; a null argument is still re-posted by the
        // BeginInvoke branch and is then ignored there.
        if (mainTallyMap != null)
	    {
	        paintTree = false;
	
	        //first find the correct tally map node to add mapinput
	        foreach (TreeNode node in layoutTree.Nodes["tallyMapsInputNode"].Nodes)
	        {
	            // The match is by the name NodeName.Read extracts from the node key, compared with
	            // the map's Name; the first match wins.
	            if (NodeName.Read(node.Name).destNodeName == mainTallyMap.Name)
	            {
	                tallyMapInputsNode = node;
	                break;
	            }
	        }
	        
            //remove mapinputs from layout that are not in the main map table
            if (tallyMapInputsNode != null)
            {
                for (var i = 0; i < tallyMapInputsNode.Nodes.Count; ++i)
                {
	
	                // The loop walks children by index because it removes items as it goes; the
	                // i-- below re-examines the slot a removal refilled.
	                var child = tallyMapInputsNode.Nodes[i];
	                var nn = NodeName.Read(child.Name);
	                // Looks the input up in the map's pkTallyMapHash by the decoded node name. A
	                // missing key yields null through the cast, which marks the child for removal.
	                tallyMapInput = (TallyMapInput) mainTallyMap.pkTallyMapHash[nn.destNodeName];
	
	                if (tallyMapInput == null)
                    {
                        tallyMapInputsNode.Nodes.Remove(child);
                        i--;
                    }
                }
	
                //If mapInput doesn't existin the layout, but assigned to tally map, add to Tree
                var inputs = mainTallyMap.GetTallyMapInputs();
                for (var i = 0; i < inputs.Count; ++i)
                {
                    // Inputs are visited in the order GetTallyMapInputs returns them, and that
                    // order decides the insert position i of each new node.
                    tallyMapInput = inputs[i];
                    if (!string.IsNullOrEmpty(tallyMapInput.UniqueID))
                    {
                        // The key is built from UniqueID while the displayed text is the input's
                        // Name, so two inputs sharing a name still get separate nodes. Inputs with
                        // an empty UniqueID are skipped.
                        var key = NodeName.Generate("Layout", "TallyMapInputs", tallyMapInput.UniqueID);
                        if (!tallyMapInputsNode.Nodes.ContainsKey(key))
                        {
                            // Only missing keys are inserted; an existing node keeps its position
                            // even if the input list order has changed.
                            tallyMapInputsNode.Nodes.Insert(i, key, tallyMapInput.Name);
                        }
                    }
                }
            }
	
	        paintTree = true;
	    }
        }
        else
        {
            // The argument is boxed into an object array so the typed delegate can carry it across
            // to the UI thread.
            mainFormControl.BeginInvoke(new UpdateTreeListTallyMapInputsDelegate(UpdateTreeListTallyMapInputs),new object[] {mainTallyMap});
        }
    }

    /// <summary>
    /// Syncs the signal children under signalGridView.ParentTreeListNode with
    /// Tables.interconnectList. Nothing happens when the grid's UpdateTree flag is off or
    /// mainFormControl is null.
    /// </summary>
    public void UpdateTreeListSignalNames()
    {
	    if (signalGridView.UpdateTree && mainFormControl!=null)
        {
	        if (!mainFormControl.InvokeRequired)
	        {
	            paintTree = false;
	
	            //first remove signal name
	            for (int i = 0; i < signalGridView.ParentTreeListNode.Nodes.Count; ++i)
	            {
	                // Stale signals are detected by looking up the node's display text, not its
	                // generated key, through Tables.GetSignalEntry.
	                var child = signalGridView.ParentTreeListNode.Nodes[i];
	                // A null entry means the signal name is gone, so its node is dropped and the
	                // index is stepped back below.
	                if (Tables.GetSignalEntry(child.Text) == null)
	                {
	                    signalGridView.ParentTreeListNode.Nodes.Remove(child);
	                    i--;
	                }
	            }
	
	            //next add new signals
	            for (int i = 0; i < Tables.interconnectList.Count; ++i)
	            {
	                // Unnamed interconnect entries are skipped, but i still advances, so later
	                // signals are compared against the node at their own list index.
	                if (!String.IsNullOrEmpty(Tables.interconnectList[i].Name))
	                {
	                    var nodeName = NodeName.Generate("Signals&Sources", "Signal", Tables.interconnectList[i].Name);
	                    // Unlike the source update, this pass works by position. When a node
	                    // exists at index i it is compared with the wanted key, and otherwise the
	                    // new node is appended.
	                    if (i < signalGridView.ParentTreeListNode.Nodes.Count)
	                    {
	                        // A differing key at position i causes an insert in front of it. For
	                        // list [X, Y] and nodes [Y], i = 0 finds Y where X belongs, so X is
	                        // inserted, giving [X, Y]; at i = 1 the keys match.
	                        if (signalGridView.ParentTreeListNode.Nodes[i].Name!=nodeName)
	                        {
	                            signalGridView.ParentTreeListNode.Nodes.Insert(i, nodeName, Tables.interconnectList[i].Name);
	                        }
	                    }
	                    else
	                    {
	                        // Reached once the list runs past the current node count, so remaining
	                        // signals are appended in list order.
	                        signalGridView.ParentTreeListNode.Nodes.Add(nodeName, Tables.interconnectList[i].Name);
	                    }
	                }
	            }
	            paintTree = true;
            }
	        else
	        {
	            // Re-posted with no arguments, so the UI-thread call re-reads the shared tables
	            // rather than any snapshot.
	            mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListSignalNames));
            }
		}
    }

    /// <summary>
    /// Syncs the source children under sourceGridView.ParentTreeListNode with Tables.sourceList.
    /// The guards are the same as for signals: the UpdateTree flag must be set and mainFormControl
    /// must be present.
    /// </summary>
    public void UpdateTreeListSourceNames()
    {
	    if (sourceGridView.UpdateTree && mainFormControl!=null)
        {
	        if (!mainFormControl.InvokeRequired)
	        {
                paintTree = false;

                //first remove source name
                for (int i = 0; i < this.sourceGridView.ParentTreeListNode.Nodes.Count; ++i)
                {
                    TreeNode child = sourceGridView.ParentTreeListNode.Nodes[i];
                    // Stale sources are found by display text through Tables.GetSourceEntry;
                    // removal is followed by i-- to keep the scan aligned.
                    if (Tables.GetSourceEntry(child.Text) == null)
                    {
                        this.sourceGridView.ParentTreeListNode.Nodes.Remove(child);
                        i--;
                    }
                }

                //next add new sources
                for (int i = 0; i < Tables.sourceList.Count; ++i)
                {
                    if (!String.IsNullOrEmpty(Tables.sourceList[i].Name))
                    {
                        string nodeName = NodeName.Generate("Signals&Sources", "Source", Tables.sourceList[i].Name);
                        // Membership is tested with ContainsKey on the generated key, so an
                        // existing node is never moved even when the list order differs from the
                        // tree.
                        if (!this.sourceGridView.ParentTreeListNode.Nodes.ContainsKey(nodeName))
                        {
                            // A new source is inserted at its list index i. The index counts
                            // skipped unnamed entries too, so it can land after nodes that precede
                            // it only in the tree.
                            this.sourceGridView.ParentTreeListNode.Nodes.Insert(i, nodeName, Tables.sourceList[i].Name);
                        }
                    }
                }
                paintTree = true;
            }
	        else
	        {
	            mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListSourceNames));
            }
		}
    }

    /// <summary>
    /// Background body started by RunSourceDisplayThread. It waits, runs the four refreshes, then
    /// clears the running flag under the lock.
    /// </summary>
    private void SourceDisplayThread()
    {
        // The half-second wait delays the refresh. Calls to RunSourceDisplayThread during the wait
        // see the flag set and start nothing, yet their table changes are still read by the
        // refreshes below.
        Thread.Sleep(500);
        // The lock object is created on first use if the starter has not already made it.
        if (this.sourceDisplayThreadLock == null)
        {
            this.sourceDisplayThreadLock = new object();
        }
        // These four refreshes run on the worker thread; each hands its tree edits to the UI
        // thread through BeginInvoke and returns, so the worker does not wait for the edits to
        // finish.
        UpdateTreeListSourceNames();
        this.UpdateTreeListDestinationNames();
        UpdateTreeListSignalNames();
        this.UpdateResourceInOutTree();

        // The flag is cleared only after all four refreshes have been queued. A request arriving
        // between those calls and this point finds the flag still set and is dropped.
        lock (this.sourceDisplayThreadLock)
        {
            this.sourceDisplayThreadRunning = false;
        }
    }

    /// <summary>
    /// Starts the source/destination/signal/resource refresh worker unless one is already running.
    /// Repeated calls within a burst therefore collapse into one delayed refresh.
    /// </summary>
    public void RunSourceDisplayThread()
    {
        bool startThread = false;
        if (this.sourceDisplayThreadLock == null)
        {
            this.sourceDisplayThreadLock = new object();
        }
        // Testing and setting the flag inside one lock means that of two callers racing here, only
        // the first sets startThread.
        lock (this.sourceDisplayThreadLock)
        {
            if (!this.sourceDisplayThreadRunning)
            {
                this.sourceDisplayThreadRunning = true;
                startThread = true;
            }
        }
        // The thread is created outside the lock so the lock is held only for the flag check.
        if (startThread)
        {
            // IsBackground lets the process exit without waiting for a worker that is still
            // sleeping or refreshing.
            Thread thread = new Thread(() => this.SourceDisplayThread()) { IsBackground = true };
            thread.Start();
        }
    }

    /// <summary>
    /// Background body for the UMD refresh. It sleeps half a second, runs
    /// UpdateTreeListUMDNamesExecute, then clears umdDisplayThreadRunning under its own lock.
    /// </summary>
    private void UMDDisplayThread()
    {
        Thread.Sleep(500);
        if (this.umdDisplayThreadLock == null)
        {
            this.umdDisplayThreadLock = new object();
        }
        // This runs on the worker thread; any need to reach the UI thread is left to the called
        // method.
        UpdateTreeListUMDNamesExecute();

        lock (this.umdDisplayThreadLock)
        {
            this.umdDisplayThreadRunning = false;
        }
    }

    /// <summary>
    /// Same single-worker guard as RunSourceDisplayThread, using a separate lock and flag so UMD
    /// and source refreshes can run at the same time.
    /// </summary>
    public void RunUMDDisplayThread()
    {
        bool startThread = false;
        if (this.umdDisplayThreadLock == null)
        {
            this.umdDisplayThreadLock = new object();
        }
        lock (this.umdDisplayThreadLock)
        {
            if (!this.umdDisplayThreadRunning)
            {
                this.umdDisplayThreadRunning = true;
                startThread = true;
            }
        }
        if (startThread)
        {
            Thread thread = new Thread(() => this.UMDDisplayThread()) { IsBackground = true };
            thread.Start();
        }
    }
    
    /// <summary>
    /// Syncs the destination children under destGridView.ParentTreeListNode with Tables.destList.
    /// It uses the same positional compare-then-insert method as the signal update.
    /// </summary>
    public void UpdateTreeListDestinationNames()
    {
	    if (destGridView.UpdateTree && mainFormControl!=null)
	    {
	        if (!mainFormControl.InvokeRequired)
	        {
	            paintTree = false;
	
	            //first remove destination name
	            for (int i = 0; i < this.destGridView.ParentTreeListNode.Nodes.Count; ++i)
	            {
	                var child = destGridView.ParentTreeListNode.Nodes[i];
	                // Stale destinations are found by display text through
	                // Tables.GetDestinationEntry; a null result removes the node, and i--
	                // re-checks the shifted slot.
	                if (Tables.GetDestinationEntry(child.Text) == null)
	                {
	                    this.destGridView.ParentTreeListNode.Nodes.Remove(child);
	                    i--;
	                }
	            }
	
	            //next add any new destinations
	            for (int i = 0; i < Tables.destList.Count; ++i)
	            {
	                // This loop has no empty-name test, so every destList entry, named or not,
	                // produces a key and takes part in the positional comparison.
	                var nodeName = NodeName.Generate("Signals&Sources", "Destination", Tables.destList[i].Name);
	
	                // If a node already sits at index i with a different key, the new node goes in
	                // front of it; past the end of the node list, nodes are appended.
	                if (i < this.destGridView.ParentTreeListNode.Nodes.Count)
	                {
	                    if (this.destGridView.ParentTreeListNode.Nodes[i].Name!=nodeName)
	                    {
	                        this.destGridView.ParentTreeListNode.Nodes.Insert(i, nodeName, Tables.destList[i].Name);
	                    }
	                }
	                else
	                {
	                    this.destGridView.ParentTreeListNode.Nodes.Add(nodeName, Tables.destList[i].Name);
	                }
	            }
	            paintTree = true;
	        }
	        else
	        {
	            mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListDestinationNames));
	        }
		}
    }

    /// <summary>
    /// Runs the UMD, GPI and LED expression refreshes in that order. Each decides on its own
    /// whether to re-post to the UI thread.
    /// </summary>
    private void UpdateTreeListStatusDeviceExpressions()
    {
        UpdateTreeListUMDExpressions();
        UpdateTreeListGPIExpressions();
        UpdateTreeListLEDExpressions();
    }

    /// <summary>
    /// Syncs the children of expressionTree's "umdControlNode" with Tables.umdControlExpList. It
    /// runs only while deviceExpGridView.UpdateTree is set.
    /// </summary>
    public void UpdateTreeListUMDExpressions()
    {
	    if (deviceExpGridView.UpdateTree)
	    {
	        if (!mainFormControl.InvokeRequired)
	        {
	            paintTree = false;
	
	            //remove out of date UMDExps
	            Tables.umdControlExpList.ApplyFilter();
	            // ApplyFilter is called on the list before the removal lookups, because the stale
	            // check below reads from the filtered table.
	            var parentNode = expressionTree.Nodes["umdControlNode"];
	            for (int i = 0; i < parentNode.Nodes.Count; ++i)
	            {
	                var child = parentNode.Nodes[i];
	                // A node survives only if the name decoded from its key is found in the
	                // filtered table, so entries hidden by the filter also lose their nodes.
	                if (Tables.GetUMDControlExpressionFromFilteredTable(NodeName.Read(child.Name).destNodeName) == null)
	                {
	                    parentNode.Nodes.Remove(child);
	                    i--;
	                }
	            }
	
	            //next add new statusControlExps
	            for (int i = 0; i < Tables.umdControlExpList.Count; ++i)
	            {
	                if (!String.IsNullOrEmpty(Tables.umdControlExpList[i].Name))
	                {
	                    // The UMD, GPI, LED and output expression updates differ in the middle key
	                    // part ("UMDExpression" here), which keeps keys distinct across the four
	                    // parent nodes.
	                    var key = NodeName.Generate("Expressions", "UMDExpression", Tables.umdControlExpList[i].Name);
	                    if (!parentNode.Nodes.ContainsKey(key))
	                    {
	                        // The insert index is the position in umdControlExpList, which is the
	                        // list ApplyFilter was just called on.
	                        parentNode.Nodes.Insert(i, key, Tables.umdControlExpList[i].Name);
	                    }
	                }
	            }
	
	            paintTree = true;
            }
	        else
	        {
	            mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListUMDExpressions));
            }
		}
    }

    /// <summary>
    /// Same prune-then-insert sync as the UMD expressions, applied to "gpiControlNode" and
    /// Tables.gpiControlExpList with the "GPIExpression" key part.
    /// </summary>
    public void UpdateTreeListGPIExpressions()
    {
	    if (deviceExpGridView.UpdateTree)
        {
	        if (!mainFormControl.InvokeRequired)
	        {
	            paintTree = false;
	
	            //remove out of date GPIExps
	            Tables.gpiControlExpList.ApplyFilter();
	            // The parent is looked up by name each call. The GPI, UMD and LED updates share
	            // deviceExpGridView's UpdateTree flag.
	            var parentNode = expressionTree.Nodes["gpiControlNode"];
	            for (int i = 0; i < parentNode.Nodes.Count; ++i)
	            {
	                var child = parentNode.Nodes[i];
	                if (Tables.GetGPIControlExpressionFromFilteredTable(NodeName.Read(child.Name).destNodeName) == null)
	                {
	                    parentNode.Nodes.Remove(child);
	                    i--;
	                }
	            }
	
	            //next add new statusControlExps
	            for (int i = 0; i < Tables.gpiControlExpList.Count; ++i)
	            {
	                if (!String.IsNullOrEmpty(Tables.gpiControlExpList[i].Name))
	                {
	                    // Existing keys are left where they are; only names that are new and not
	                    // empty are inserted at their list index.
	                    var key = NodeName.Generate("Expressions", "GPIExpression", Tables.gpiControlExpList[i].Name);
	                    if (!parentNode.Nodes.ContainsKey(key))
	                    {
	                        parentNode.Nodes.Insert(i, key, Tables.gpiControlExpList[i].Name);
	                    }
	                }
	            }
	
	            paintTree = true;
	        }
	        else
	        {
	            mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListGPIExpressions));
	        }
		}
    }

    /// <summary>
    /// Syncs "LEDControlNode" with Tables.LEDControlExpList in the same way, filtering first and
    /// then pruning and inserting.
    /// </summary>
    public void UpdateTreeListLEDExpressions()
    {
	    if (deviceExpGridView.UpdateTree)
	    {
	        if (!mainFormControl.InvokeRequired)
	        {
	            paintTree = false;
	
	            //remove out of date LEDExps
	            Tables.LEDControlExpList.ApplyFilter();
	            // The removal test uses GetLEDControlExpressionFromFilteredTable, so the filter
	            // applied just above decides which nodes stay.
	            var parentNode = expressionTree.Nodes["LEDControlNode"];
	            for (int i = 0; i < parentNode.Nodes.Count; ++i)
	            {
	                var child = parentNode.Nodes[i];
	                if (Tables.GetLEDControlExpressionFromFilteredTable(NodeName.Read(child.Name).destNodeName) == null)
	                {
	                    parentNode.Nodes.Remove(child);
	                    i--;
	                }
	            }
	
	            //next add new statusControlExps
	            for (int i = 0; i < Tables.LEDControlExpList.Count; ++i)
	            {
	                if (!String.IsNullOrEmpty(Tables.LEDControlExpList[i].Name))
	                {
	                    // The key's middle part is "RCPLEDExpression", which differs from the LED
	                    // wording of the list and the parent node.
	                    var key = NodeName.Generate("Expressions", "RCPLEDExpression", Tables.LEDControlExpList[i].Name);
	                    if (!parentNode.Nodes.ContainsKey(key))
	                    {
	                        parentNode.Nodes.Insert(i, key, Tables.LEDControlExpList[i].Name);
	                    }
	                }
	            }
	
	            paintTree = true;
	        }
	        else
	        {
	            mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListLEDExpressions));
	        }
		}
    }

    /// <summary>
    /// Syncs "outputControlNode" with Tables.outputControlExpList. It runs only while
    /// outCtrlGridView.UpdateTree is set and follows the expression pattern above.
    /// </summary>
    public void UpdateTreeListOutputControlExpressions()
    {
	    if (outCtrlGridView.UpdateTree)
	    {
	        if (!mainFormControl.InvokeRequired)
	        {
	            paintTree = false;
	
	            //first remove outout control Exps
	            Tables.outputControlExpList.ApplyFilter();
	            // ApplyFilter comes first so that GetOutputControlExpressionFromFilteredTable sees
	            // the current filter when stale nodes are checked.
	            var parentNode = expressionTree.Nodes["outputControlNode"];
	            for (int i = 0; i < parentNode.Nodes.Count; ++i)
	            {
	                var child = parentNode.Nodes[i];
	                if (Tables.GetOutputControlExpressionFromFilteredTable(NodeName.Read(child.Name).destNodeName) == null)
	                {
	                    parentNode.Nodes.Remove(child);
	                    i--;
	                }
	            }
	
	            //next add new outout control Exps
	            for (int i = 0; i < Tables.outputControlExpList.Count; ++i)
	            {
	                if (!String.IsNullOrEmpty(Tables.outputControlExpList[i].Name))
	                {
	                    // New names get keys under "OutputControlExpression" and are inserted at
	                    // their filtered-list index.
	                    var key = NodeName.Generate("Expressions", "OutputControlExpression", Tables.outputControlExpList[i].Name);
	                    if (!parentNode.Nodes.ContainsKey(key))
	                    {
	                        parentNode.Nodes.Insert(i, key, Tables.outputControlExpList[i].Name);
	                    }
	                }
	            }
	
	            paintTree = true;
	        }
	        else
	        {
	            mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListOutputControlExpressions));
	        }
		}
    }

    /// <summary>
    /// Syncs the "GPIInNode" children of GPIInputTree with every known input device: the 4211,
    /// 4212, RCP, EmberPlus, GrassValleyLDK, ModbusRtu, ModbusAscii, Smpte2110 and Future device
    /// lists, plus virtual GPI ports. Each node's Tag holds its device. After each node is found or
    /// created, UpdateTreeListGPIInputValues refreshes its values.
    /// </summary>
    public void UpdateTreeListGPIInputUnits()
    {
	    if (mainFormControl != null)
	    {
	        if (!mainFormControl.InvokeRequired)
	        {
	            paintTree = false;
	
	            //first remove gpi's
	            var parentNode = GPIInputTree.Nodes["GPIInNode"];
	            for (int i = 0; i < parentNode.Nodes.Count; ++i)
	            {
	                // The device is read back from the node's Tag. The checks below pick the
	                // unique-id table that matches its runtime type and look the node text up
	                // there.
	                var childInterfaceUnit = (ParallelInterfaceDevice)parentNode.Nodes[i].Tag;
	                if ((childInterfaceUnit is Parallel4211Device && !uniqueIDPKTables.interfaceDevice4211.ContainsKey(parentNode.Nodes[i].Text)) ||
	                    (childInterfaceUnit is Parallel4212Device && !uniqueIDPKTables.interfaceDevice4212.ContainsKey(parentNode.Nodes[i].Text)) ||
	                    (childInterfaceUnit is RCPDevice && !uniqueIDPKTables.interfaceDeviceRCP.ContainsKey(parentNode.Nodes[i].Text)) ||
	                    (childInterfaceUnit is ParallelEmberPlusDevice && !uniqueIDPKTables.interfaceDeviceEmberPlus.ContainsKey(parentNode.Nodes[i].Text)) ||
	                    (childInterfaceUnit is ParallelGrassValleyLDKDevice && !uniqueIDPKTables.interfaceDeviceGrassValleyLDK.ContainsKey(parentNode.Nodes[i].Text)) ||
	                    (childInterfaceUnit is ParallelModbusRtuDevice && !uniqueIDPKTables.interfaceDeviceModbusRtu.ContainsKey(parentNode.Nodes[i].Text)) ||
	                    (childInterfaceUnit is ParallelModbusAsciiDevice && !uniqueIDPKTables.interfaceDeviceModbusAscii.ContainsKey(parentNode.Nodes[i].Text)) ||
	                    (childInterfaceUnit is ParallelSmpte2110Device && !uniqueIDPKTables.interfaceDeviceSmpte2110.ContainsKey(parentNode.Nodes[i].Text)) ||
	                    (childInterfaceUnit is ParallelFutureDevice && !uniqueIDPKTables.interfaceDeviceFuture.ContainsKey(parentNode.Nodes[i].Text)) ||
	                    (childInterfaceUnit is VirtualGPIDevice && PortDeviceList.GetVgpiPortDevice(childInterfaceUnit.Name, PortDeviceType.VIRTUAL_GPI_TCPIP) == null && PortDeviceList.GetVgpiPortDevice(childInterfaceUnit.Name, PortDeviceType.VIRTUAL_GPI_SERIAL) == null) ||
	                    childInterfaceUnit == null)
	                {
	                    // The header registration is removed before the node itself, while the
	                    // node can still be reached by index.
	                    GPIInputTree.RemoveHeaderNode(parentNode.Nodes[i]);
	                    parentNode.Nodes.RemoveAt(i);
	                    i--;
	                }
	            }
	
	            //next add new gpi
	            TreeNode tmpTreeNode;
	            string nodeName;

	            // 4211 devices take positions 0..n-1. The 4212, RCP and virtual groups below
	            // offset their inserts by the counts of the groups before them, so the groups stay
	            // in that order.
	            for (int i = 0; i < Tables.interfaceDevice4211List.Count; ++i)
	            {
	                nodeName = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDevice4211List[i].Name);
	                if (!parentNode.Nodes.ContainsKey(nodeName))
	                {
	                    // The new node's Tag is set at once because the removal pass reads the
	                    // device type from Tag on the next call.
	                    tmpTreeNode = parentNode.Nodes.Insert(i, nodeName, Tables.interfaceDevice4211List[i].Name);
	                    tmpTreeNode.Tag = Tables.interfaceDevice4211List[i];
	                    GPIInputTree.AddHeaderNode(tmpTreeNode);
	                }
	                else
	                {
	                    // ContainsKey just succeeded, so Find with searchAllChildren false returns
	                    // at least one node and [0] is the existing node.
	                    tmpTreeNode = parentNode.Nodes.Find(nodeName, false)[0];
	                }
	                // Values are refreshed for every device on each pass, whether its node was
	                // just made or already present.
	                UpdateTreeListGPIInputValues(tmpTreeNode);
	            }
	            for (int i = 0; i < Tables.interfaceDevice4212List.Count; ++i)
	            {
	                nodeName = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDevice4212List[i].Name);
	                if (!parentNode.Nodes.ContainsKey(nodeName))
	                {
	                    // The offset places 4212 devices after the 4211 group. With three 4211
	                    // devices, the first 4212 device goes in at index 3.
	                    tmpTreeNode = parentNode.Nodes.Insert(i + Tables.interfaceDevice4211List.Count, nodeName, Tables.interfaceDevice4212List[i].Name);
	                    tmpTreeNode.Tag = Tables.interfaceDevice4212List[i];
	                    GPIInputTree.AddHeaderNode(tmpTreeNode);
	                }
	                else
	                {
	                    tmpTreeNode = parentNode.Nodes.Find(nodeName, false)[0];
	                }
	                UpdateTreeListGPIInputValues(tmpTreeNode);
	            }
	            for (int i = 0; i < Tables.interfaceDeviceRCPList.Count; ++i)   //add RCP entries
	            {
	                nodeName = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceRCPList[i].Name);
	                if (!parentNode.Nodes.ContainsKey(nodeName))
	                {
	                    // RCP nodes start after both parallel groups, at i + count4211 +
	                    // count4212.
	                    tmpTreeNode = parentNode.Nodes.Insert(i + Tables.interfaceDevice4211List.Count + Tables.interfaceDevice4212List.Count, nodeName, Tables.interfaceDeviceRCPList[i].Name);
	                    tmpTreeNode.Tag = Tables.interfaceDeviceRCPList[i];
	                    GPIInputTree.AddHeaderNode(tmpTreeNode);
	                }
	                else
	                {
	                    tmpTreeNode = parentNode.Nodes.Find(nodeName, false)[0];
	                }
	                UpdateTreeListGPIInputValues(tmpTreeNode);
	            }
	            // Only ports of type VIRTUAL_GPI_TCPIP or VIRTUAL_GPI_SERIAL get nodes here; other
	            // port types in gpiPortDeviceList are ignored.
	            foreach (var port in PortDeviceList.gpiPortDeviceList)  //add virtual GPI entries
	            {
	                if (port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP || port.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
	                {
	                    nodeName = NodeName.Generate("ParallelInputs", "GPI", port.Name);
	                    if (!parentNode.Nodes.ContainsKey(nodeName))
	                    {
	                        // Every new virtual node uses the same index, the sum of the three
	                        // earlier group counts. With 2 + 1 + 0 devices, each new virtual port
	                        // is inserted at 3, ahead of any virtual port inserted before it in
	                        // this pass.
	                        tmpTreeNode = parentNode.Nodes.Insert(Tables.interfaceDevice4211List.Count + Tables.interfaceDevice4212List.Count + Tables.interfaceDeviceRCPList.Count, nodeName, port.Name);
	                        // The Tag comes from the GPI output unit of the same name. When none
	                        // exists the Tag stays null.
	                        var gpiOutputUnit = Tables.GetGPIOutputUnit(port.Name);
	                        if (gpiOutputUnit != null)
	                        {
	                            tmpTreeNode.Tag = gpiOutputUnit.InterfaceUnit;
	                        }
	                        GPIInputTree.AddHeaderNode(tmpTreeNode);
	                    }
	                    else
	                    {
	                        tmpTreeNode = parentNode.Nodes.Find(nodeName, false)[0];
	                    }
	                    UpdateTreeListGPIInputValues(tmpTreeNode);
	                }
	            }
                for (int i = 0; i < Tables.interfaceDeviceEmberPlusList.Count; ++i)
                {
                    // The five remaining device groups, starting with EmberPlus, are appended
                    // after the existing nodes instead of being placed at computed offsets.
                    nodeName = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceEmberPlusList[i].Name);
                    if (!parentNode.Nodes.ContainsKey(nodeName))
                    {
                        // The index is the current node count, so these devices are
                        // placed after every node already present.
                        tmpTreeNode = parentNode.Nodes.Insert(parentNode.Nodes.Count, nodeName, Tables.interfaceDeviceEmberPlusList[i].Name);
                        tmpTreeNode.Tag = Tables.interfaceDeviceEmberPlusList[i];
                        GPIInputTree.AddHeaderNode(tmpTreeNode);
                    }
                    else
                    {
                        tmpTreeNode = parentNode.Nodes.Find(nodeName, false)[0];
                    }
                    UpdateTreeListGPIInputValues(tmpTreeNode);
                }
                for (int i = 0; i < Tables.interfaceDeviceGrassValleyLDKList.Count; ++i)
                {
                    nodeName = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceGrassValleyLDKList[i].Name);
                    if (!parentNode.Nodes.ContainsKey(nodeName))
                    {
                        // GrassValleyLDK devices, and the Modbus RTU, Modbus ASCII, Smpte2110 and
                        // Future groups that follow, use the same append-then-refresh steps as
                        // EmberPlus.
                        tmpTreeNode = parentNode.Nodes.Insert(parentNode.Nodes.Count, nodeName, Tables.interfaceDeviceGrassValleyLDKList[i].Name);
                        tmpTreeNode.Tag = Tables.interfaceDeviceGrassValleyLDKList[i];
                        GPIInputTree.AddHeaderNode(tmpTreeNode);
                    }
                    else
                    {
                        tmpTreeNode = parentNode.Nodes.Find(nodeName, false)[0];
                    }
                    UpdateTreeListGPIInputValues(tmpTreeNode);
                }
                for (int i = 0; i < Tables.interfaceDeviceModbusRtuList.Count; ++i)
                {
                    nodeName = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceModbusRtuList[i].Name);
                    if (!parentNode.Nodes.ContainsKey(nodeName))
                    {
                        tmpTreeNode = parentNode.Nodes.Insert(parentNode.Nodes.Count, nodeName, Tables.interfaceDeviceModbusRtuList[i].Name);
                        tmpTreeNode.Tag = Tables.interfaceDeviceModbusRtuList[i];
                        GPIInputTree.AddHeaderNode(tmpTreeNode);
                    }
                    else
                    {
                        tmpTreeNode = parentNode.Nodes.Find(nodeName, false)[0];
                    }
                    UpdateTreeListGPIInputValues(tmpTreeNode);
                }
                for (int i = 0; i < Tables.interfaceDeviceModbusAsciiList.Count; ++i)
                {
                    nodeName = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceModbusAsciiList[i].Name);
                    if (!parentNode.Nodes.ContainsKey(nodeName))
                    {
                        tmpTreeNode = parentNode.Nodes.Insert(parentNode.Nodes.Count, nodeName, Tables.interfaceDeviceModbusAsciiList[i].Name);
                        tmpTreeNode.Tag = Tables.interfaceDeviceModbusAsciiList[i];
                        GPIInputTree.AddHeaderNode(tmpTreeNode);
                    }
                    else
                    {
                        tmpTreeNode = parentNode.Nodes.Find(nodeName, false)[0];
                    }
                    UpdateTreeListGPIInputValues(tmpTreeNode);
                }
                for (int i = 0; i < Tables.interfaceDeviceSmpte2110List.Count; ++i)
                {
                    nodeName = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceSmpte2110List[i].Name);
                    if (!parentNode.Nodes.ContainsKey(nodeName))
                    {
                        tmpTreeNode = parentNode.Nodes.Insert(parentNode.Nodes.Count, nodeName, Tables.interfaceDeviceSmpte2110List[i].Name);
                        tmpTreeNode.Tag = Tables.interfaceDeviceSmpte2110List[i];
                        GPIInputTree.AddHeaderNode(tmpTreeNode);
                    }
                    else
                    {
                        tmpTreeNode = parentNode.Nodes.Find(nodeName, false)[0];
                    }
                    UpdateTreeListGPIInputValues(tmpTreeNode);
                }
                for (int i = 0; i < Tables.interfaceDeviceFutureList.Count; ++i)
                {
                    nodeName = NodeName.Generate("ParallelInputs", "GPI", Tables.interfaceDeviceFutureList[i].Name);
                    if (!parentNode.Nodes.ContainsKey(nodeName))
                    {
                        tmpTreeNode = parentNode.Nodes.Insert(parentNode.Nodes.Count, nodeName, Tables.interfaceDeviceFutureList[i].Name);
                        tmpTreeNode.Tag = Tables.interfaceDeviceFutureList[i];
                        GPIInputTree.AddHeaderNode(tmpTreeNode);
                    }
                    else
                    {
                        tmpTreeNode = parentNode.Nodes.Find(nodeName, false)[0];
                    }
                    UpdateTreeListGPIInputValues(tmpTreeNode);
                }
	            paintTree = true;
	        }
	        else
	        {
	            mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListGPIInputUnits));
	        }
		}
    }

    /// <summary>
    /// Rebuilds data as well as the tree. It prunes Tables.gpiOutList and controlPanelList of units
    /// whose device is gone, and adds units for new 4211, 4212 and virtual-port devices and new RCP
    /// panels. It then syncs GPIOutGridView's parent node with both tables and refreshes output
    /// names. Unlike the other updates it has no UpdateTree or null guard.
    /// </summary>
    public void UpdateTreeListGPIOutputUnits()
    {
        if (!mainFormControl.InvokeRequired)
        {
            paintTree = false;
            // The tree node being synced belongs to GPIOutGridView, but header nodes are added and
            // removed through GPIInputTree below.
            var parentNode = GPIOutGridView.ParentTreeListNode;
            TreeNode tmpTreeNode;
            string nodeName;

            //first remove gpiOut list
            for (int i = 0; i < Tables.gpiOutList.Count; ++i)
            {
                if (!String.IsNullOrEmpty(Tables.gpiOutList[i].Name))
                {
                    var childInterfaceUnit = Tables.gpiOutList[i].InterfaceUnit;
                    // Output units whose device is gone from its unique-id table are dropped, and
                    // so are virtual units for which neither port type is found.
                    if ((childInterfaceUnit is Parallel4211Device && !uniqueIDPKTables.interfaceDevice4211.ContainsKey(Tables.gpiOutList[i].Name)) ||
                        (childInterfaceUnit is Parallel4212Device && !uniqueIDPKTables.interfaceDevice4212.ContainsKey(Tables.gpiOutList[i].Name)) ||
                        (childInterfaceUnit is ParallelEmberPlusDevice && !uniqueIDPKTables.interfaceDeviceEmberPlus.ContainsKey(Tables.gpiOutList[i].Name)) ||
                        (childInterfaceUnit is ParallelGrassValleyLDKDevice && !uniqueIDPKTables.interfaceDeviceGrassValleyLDK.ContainsKey(Tables.gpiOutList[i].Name)) ||
                        (childInterfaceUnit is ParallelModbusRtuDevice && !uniqueIDPKTables.interfaceDeviceModbusRtu.ContainsKey(Tables.gpiOutList[i].Name)) ||
                        (childInterfaceUnit is ParallelModbusAsciiDevice && !uniqueIDPKTables.interfaceDeviceModbusAscii.ContainsKey(Tables.gpiOutList[i].Name)) ||
                        (childInterfaceUnit is ParallelSmpte2110Device && !uniqueIDPKTables.interfaceDeviceSmpte2110.ContainsKey(Tables.gpiOutList[i].Name)) ||
                        (childInterfaceUnit is ParallelFutureDevice && !uniqueIDPKTables.interfaceDeviceFuture.ContainsKey(Tables.gpiOutList[i].Name)) ||
                        (childInterfaceUnit is VirtualGPIDevice && PortDeviceList.GetVgpiPortDevice(childInterfaceUnit.Name, PortDeviceType.VIRTUAL_GPI_TCPIP) == null && PortDeviceList.GetVgpiPortDevice(childInterfaceUnit.Name, PortDeviceType.VIRTUAL_GPI_SERIAL) == null) )
                    {
                        // Tables.RemoveAt changes the shared list, so i is stepped back to check
                        // the unit that moved into this slot.
                        Tables.RemoveAt(Tables.gpiOutList, i);
                        i--;
                    }
                }
            }
            //remove controlPanelList
            for (int i = 0; i < Tables.controlPanelList.Count; ++i)
            {
                if (!String.IsNullOrEmpty(Tables.controlPanelList[i].Name))
                {
                    // Control panels hold their device in ControlPanel; only RCP and virtual
                    // devices are tested, so panels of any other type are kept.
                    var childInterfaceUnit = Tables.controlPanelList[i].ControlPanel;
                    if ((childInterfaceUnit is RCPDevice && !uniqueIDPKTables.interfaceDeviceRCP.ContainsKey(Tables.controlPanelList[i].Name)) ||
                        (childInterfaceUnit is VirtualGPIDevice && PortDeviceList.GetVgpiPortDevice(childInterfaceUnit.Name, PortDeviceType.VIRTUAL_GPI_TCPIP) == null && PortDeviceList.GetVgpiPortDevice(childInterfaceUnit.Name, PortDeviceType.VIRTUAL_GPI_SERIAL) == null))
                    {
                        Tables.RemoveAt(Tables.controlPanelList, i);
                        i--;
                    }
                }
            }
            
            //add Device.unique id tables entires to output unit table
            for (int i = 0; i < Tables.interfaceDevice4211List.Count; ++i)
            {
                // A unit is created only when no unit with this device name exists, so repeated
                // calls do not create duplicates.
                GPIOutputUnit gpiOutputUnit = Tables.GetGPIOutputUnit(Tables.interfaceDevice4211List[i].Name);
                if (gpiOutputUnit == null)
                {
                    gpiOutputUnit = new GPIOutputUnit(Tables.interfaceDevice4211List[i]);
                    if (!String.IsNullOrEmpty(gpiOutputUnit.Name))
                    {
                        // The new unit goes at the device's list index while that index is within
                        // gpiOutList, and is appended otherwise.
                        if (i < Tables.gpiOutList.Count)
                        {
                            Tables.Insert(i, Tables.gpiOutList, gpiOutputUnit);
                        }
                        else
                        {
                            Tables.Add(Tables.gpiOutList, gpiOutputUnit);
                        }
                    }
                }
            }
            for (int i = 0; i < Tables.interfaceDevice4212List.Count; ++i)
            {
                GPIOutputUnit gpiOutputUnit = Tables.GetGPIOutputUnit(Tables.interfaceDevice4212List[i].Name);
                if (gpiOutputUnit == null)
                {
                    gpiOutputUnit = new GPIOutputUnit(Tables.interfaceDevice4212List[i]);
                    if (!String.IsNullOrEmpty(gpiOutputUnit.Name))
                    {
                        // 4212 units are offset by the 4211 count to keep that group after the
                        // 4211 group. With two 4211 devices, 4212 device 0 goes to index 2 if the
                        // list is long enough.
                        if (i + Tables.interfaceDevice4211List.Count < Tables.gpiOutList.Count)
                        {
                            Tables.Insert(i + Tables.interfaceDevice4211List.Count, Tables.gpiOutList, gpiOutputUnit);
                        }
                        else
                        {
                            Tables.Add(Tables.gpiOutList,gpiOutputUnit);
                        }
                    }
                }
            }
            //add PortDevice.unique id tables entires to virtual gpios output unit table
            for (int i = 0; i < PortDeviceList.gpiPortDeviceList.Count; ++i)
            {
                if (PortDeviceList.gpiPortDeviceList[i].Type == PortDeviceType.VIRTUAL_GPI_TCPIP || PortDeviceList.gpiPortDeviceList[i].Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
                {
                    GPIOutputUnit gpiOutputUnit = Tables.GetGPIOutputUnit(PortDeviceList.gpiPortDeviceList[i].Name);
                    if (gpiOutputUnit == null)
                    {
                        // A virtual unit wraps a new VirtualGPIDevice that takes its Name from the
                        // port and holds the port itself.
                        gpiOutputUnit = new GPIOutputUnit(new VirtualGPIDevice() {Name = PortDeviceList.gpiPortDeviceList[i].Name, Port = PortDeviceList.gpiPortDeviceList[i]});
                        if (!String.IsNullOrEmpty(gpiOutputUnit.Name))
                        {
                            // The offset i counts every port in gpiPortDeviceList, including ports
                            // that are not virtual, so the target index can run past the list and
                            // fall through to Add.
                            if (i + Tables.interfaceDevice4211List.Count + Tables.interfaceDevice4212List.Count < Tables.gpiOutList.Count)
                            {
                                Tables.Insert(i + Tables.interfaceDevice4211List.Count + Tables.interfaceDevice4212List.Count, Tables.gpiOutList, gpiOutputUnit);
                            }
                            else
                            {
                                Tables.Add(Tables.gpiOutList, gpiOutputUnit);
                            }
                        }
                    }
                }
            }
            //add Device.unique id tables entires to control panel table
            for (int i = 0; i < Tables.interfaceDeviceRCPList.Count; ++i)
            {
                // RCP devices become CPanel entries in controlPanelList rather than output units,
                // created only when GetControlPanel finds no panel of that name.
                CPanel controlPanel = Tables.GetControlPanel(Tables.interfaceDeviceRCPList[i].Name);
                if (controlPanel == null)
                {
                    controlPanel = new CPanel(Tables.interfaceDeviceRCPList[i]);
                    if (!String.IsNullOrEmpty(controlPanel.Name))
                    {
                        if (i < Tables.controlPanelList.Count)
                        {
                            Tables.Insert(i, Tables.controlPanelList, controlPanel);
                        }
                        else
                        {
                            Tables.Add(Tables.controlPanelList,controlPanel);
                        }
                    }
                }
            }

            //remove tree entries not in gpiOUTList or controlPanelList
            for (int i = 0; i < parentNode.Nodes.Count; ++i)
            {
                // The tree is pruned only after both tables are settled, so it is compared with
                // the tables as they now stand.
                var child = parentNode.Nodes[i];
                // A node stays if its text names either an output unit or a control panel.
                if (Tables.GetGPIOutputUnit(parentNode.Nodes[i].Text) == null && Tables.GetControlPanel(parentNode.Nodes[i].Text)==null)
                {
                    GPIInputTree.RemoveHeaderNode(child);
                    parentNode.Nodes.RemoveAt(i);
                    i--;
                }
            }
            //add entry to gpioutput tree node
            for (int i = 0; i < Tables.gpiOutList.Count; ++i)
            {
                tmpTreeNode = null;
                nodeName = NodeName.Generate("Hardware", "GPIOUT", Tables.gpiOutList[i].Name);
                // tmpTreeNode is reset each pass so that the Tag and header steps below apply only
                // to nodes created in this iteration.
                if (!parentNode.Nodes.ContainsKey(nodeName))
                {
                    tmpTreeNode = parentNode.Nodes.Insert(i, nodeName, Tables.gpiOutList[i].Name);
                }
                if (tmpTreeNode != null)
                {
                    // The Tag is set from the unit's InterfaceUnit, the same device object the
                    // removal checks above test by type.
                    tmpTreeNode.Tag = Tables.gpiOutList[i].InterfaceUnit;
                    GPIInputTree.AddHeaderNode(tmpTreeNode);
                }
            }
            for (int i = 0; i < Tables.controlPanelList.Count; ++i)
            {
                nodeName = NodeName.Generate("Hardware", "GPIOUT", Tables.controlPanelList[i].Name);
                if (!parentNode.Nodes.ContainsKey(nodeName))
                {
                    // Control-panel nodes are offset by the gpiOutList count so they follow all
                    // output-unit nodes.
                    tmpTreeNode = parentNode.Nodes.Insert(i + Tables.gpiOutList.Count, nodeName, Tables.controlPanelList[i].Name);
                    tmpTreeNode.Tag = Tables.controlPanelList[i].ControlPanel;
                    GPIInputTree.AddHeaderNode(tmpTreeNode);
                }
            }

            // Output names are refreshed while paintTree is still false, once both node groups
            // exist.
            UpdateTreeListGPIOutputNames();
            paintTree = true;
            // Invalidate asks GPIInputTree to repaint after the edits.
            this.GPIInputTree.Invalidate();
        }
        else
        {
            mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListGPIOutputUnits));
        }
    }

    /// <summary>
    /// Syncs the macro children of one RCP button group's node with the group's assigned macros.
    /// The group node is found under macroEditorGridView.ParentTreeListNode by its generated key.
    /// Nothing is changed when no such node exists.
    /// </summary>
    public void UpdateTreeListRCPMacroDefinitionNames(RCPButtonGroup group)
    {
	    if (macroEditorGridView.UpdateTree)
	    {
	        if (!mainFormControl.InvokeRequired)
	        {
	            paintTree = false;
	
	            TreeNode treeNode = this.macroEditorGridView.ParentTreeListNode;
	
	            // The group node is looked up by key among direct children only, because Find is
	            // called with searchAllChildren false.
	            string nodeName = NodeName.Generate("Layout", "RCPButtonGroupProperties", group.Name);
	            TreeNode[] nodes = treeNode.Nodes.Find(nodeName, false);
	
	            TreeNode child = null;
	            if (nodes.Length > 0)
	            {
	                // A macro node is removed when the name decoded from its key no longer
	                // resolves for this group through Tables.GetRCPMacro.
	                for (int i = 0; i < nodes[0].Nodes.Count; ++i)
	                {
	                    child = nodes[0].Nodes[i];
	                    var nn = NodeName.Read(child.Name);
	                    if (Tables.GetRCPMacro(group.Name, nn.destNodeName) == null)
	                    {
	                        nodes[0].Nodes.Remove(child);
	                        i--;
	                    }
	                }
	
	                // GetAssignedMacroList is called again on each pass and for each macro; the
	                // loop uses whatever it returns at that moment.
	                for (int i = 0; i < group.GetAssignedMacroList().Count; ++i)
	                {
	                    var macro = group.GetAssignedMacroList()[i];
	                    // The macro key joins group and macro names with "::". For group "G" and
	                    // macro "M" it is generated from "G::M", so macros with the same name in
	                    // different groups get different keys.
	                    var key = NodeName.Generate("Layout", "RCPMacro", group.Name + "::" + macro.Name);
	                    if (i < nodes[0].Nodes.Count)
	                    {
	                        // This is the same positional alignment as for signals: the macro is
	                        // inserted in front of a node at its index that has a different key,
	                        // and appended past the end.
	                        if (nodes[0].Nodes[i].Name!=key)
	                        {
	                            nodes[0].Nodes.Insert(i, key, macro.Name);
	                        }
	                    }
	                    else
	                    {
	                        nodes[0].Nodes.Add(key, macro.Name);
	                    }
	                }
	            }
	
	            paintTree = true;
	        }
	        else
	        {
	            // The group travels in an object array so the typed delegate can re-run this
	            // method on the UI thread with the same group.
	            mainFormControl.BeginInvoke(new UpdateTreeListRCPMacroDefinitionNamesDelegate(UpdateTreeListRCPMacroDefinitionNames), new object[] {group});
	        }
		}
    }
}
}

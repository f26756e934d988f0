/*
 * Opens sessions and shapes the main form. SetupSession decides how a startup name is loaded: as a
 * local file, as a TSI by name, as a TSI by IPv4 address, or as a named file on a TSI. It then
 * hands the result to InitializeSessionLoad, and the three LoadRemote helpers fill the static
 * remote fields on Session first. LoadCustomInterfaceFile reads an INI file that removes menu
 * items and tabs, hides grid columns and tree nodes, and sets showMRUItems, which
 * RefreshMRUItemsInMenu reads when it rebuilds the numbered MRU entries. MRUItem_Click parses that
 * number back out of the clicked text to index Config.MRUList, so both must agree on the "&N "
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Drawing.Text;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml.Linq;
using System.Xml.XPath;
using StackExchange.Redis;

using Timer = System.Timers.Timer;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
            /// <summary>
            /// Returns true when a load was started, or when offline local mode is assumed. Returns
            /// false when nothing was loaded, so the caller can fall back to a new unsaved session.
            /// The branches are tested in order and the first match wins. For example, with a
            /// startup TSI name set, an existing local file with a folder is still loaded locally
            /// and the remote info is cleared.
            /// </summary>
            private bool SetupSession(String SessionFile)
            {
                bool Success = false;

                // Null or empty input returns here, before any mode check, so none of the later
                // branches ever receive an empty name.
                if (String.IsNullOrEmpty(SessionFile))
                {
                    return false;
                }

                // With Redis sending turned off, every non-empty name is handed to
                // InitializeSessionLoad as a local file. True is returned without checking that
                // the file exists or whether the name looks remote.
                if (!Config._SendCFGToRedis) // redis unavailable or redis operations disabled
                {
                    Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                    InitializeSessionLoad(SessionFile);
                    return true;// assume local file offline mode
                }

                // The placeholder name starts an empty session but reports false, so callers can
                // tell that no real file or TSI session was loaded.
                if (SessionFile == "<New Unsaved Session>")
                {
                    InitializeSessionLoad(SessionFile);
                    return false;
                }

                // Path.GetDirectoryName returns an empty string for a bare name such as "Studio1".
                // haveLocalPath therefore separates names that carry a folder from bare names,
                // which may be TSI names.
                bool haveLocalPath = System.IO.Path.GetDirectoryName(SessionFile).Length > 0;
                // Both flags are computed once before branching. localFileExists needs the name to
                // pass the local-name check and also to exist on disk; a remote-style name never
                // counts as an existing local file.
                bool localFileExists = PhysicalSessionFile.ValidLocalFileName(SessionFile) && File.Exists(SessionFile);
                bool startupTSIOnline = TsiAssumedOnline(Config.StartupSessionTsiName);

                // Files inside the remote temp folder are refused with a message. The method then
                // returns false, because Success is never set on this branch.
                if (haveLocalPath && Config.FilePathIsRemoteTempFolder(SessionFile))
                {
                    Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                    System.Windows.Forms.MessageBox.Show("Remote temp File " + SessionFile + " may not be edited ", "Remote temp file edit not allowed",
                                                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                }


                else if (Utils.StringIsPopulated(Config.StartupSessionTsiName))
                {
                    if (haveLocalPath && localFileExists) // fall back to local mode
                    {
                        // An existing local file named with a folder takes precedence over the
                        // startup TSI. The remote identity is cleared so the session is treated as
                        // local.
                        Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                        Session.ClearRemoteSessionInfo(this);
                        InitializeSessionLoad(SessionFile);
                        return true;
                    }
                    else
                    {
                        if (!startupTSIOnline)
                        {
                           // When the startup TSI is not assumed online, TsiOnlineCheck makes the
                           // final decision, and the given text is passed to it. A false result
                           // stops here without loading anything.
                           if (!TsiOnlineCheck(Config.StartupSessionTsiName, "Attempting to connect to offline TSI"))
                           {
                                Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                                return false;
                           }
                        }
                        if (Utils.StringIsPopulated(SessionFile))
                        {
                            Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                            // Only the file-name part is requested from the TSI. For example,
                            // "D:\x\show.cfg" is asked for as "show.cfg".
                            Success = LoadRemoteTSISessionFile(Config.StartupSessionTsiName, System.IO.Path.GetFileName(SessionFile));
                        }
                        else
                        {
                            Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                            Success = LoadRemoteTSICurrentSessionFile(Config.StartupSessionTsiName);
                        }
                    }
                }

                else if (String.IsNullOrEmpty(SessionFile))  // force interactive new file dialog
                {
                    Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                    System.Windows.Forms.MessageBox.Show("No TSI name or session file name given ",
                                                        "Session not found",
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Stop);
                    return false;
                }
                else
                {
                    // A remote-style name is split into a TSI name and a remote file name. The TSI
                    // must be known locally through GetTsiByName; otherwise only a message is
                    // shown and false is returned.
                    if (PhysicalSessionFile.ValidRemoteFileName(SessionFile))
                    {
                        String remoteTsiName;
                        PhysicalSessionFile.GetRemoteFileInfo(SessionFile, out remoteTsiName, out string remoteFileName);
                        if (GetTsiByName(remoteTsiName) != null)
                        {
                            Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                            // Records the TSI and file name, with empty IP and fourth fields,
                            // before the load. The load itself goes through
                            // LoadRemoteTSICurrentSessionFile, which fetches the session path the
                            // TSI currently reports.
                            Session.SetRemoteSessionInfo(this, remoteTsiName, remoteFileName, "", "");
                            Success = LoadRemoteTSICurrentSessionFile(remoteTsiName);
                            UpdateFileMenuItemState(false);// used because not used by 'new session' dialog to disable save and save as in connected-remote mode
                        }
                        else   // display new file dialog w correct info  
                        {
                            Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                            System.Windows.Forms.MessageBox.Show("TSI Name " + remoteTsiName + " not found ", "TSI Name not found",
                                                              System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                        }
                    }
                    else if (PhysicalSessionFile.ValidIPv4String(SessionFile))
                    {
                        // A bare IPv4 string as the session name loads whatever session the unit
                        // at that address currently has.
                        Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                        Success = LoadRemoteTSICurrentSessionFileByIP(SessionFile);
                    }
                    else if (PhysicalSessionFile.ValidIPv4String(Config.StartupSessionTsiName))
                    {
                        // Reached only when the session name is neither remote-style nor an
                        // address, and the startup TSI name is written as an IPv4 address.
                        Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                        Success = LoadRemoteTSICurrentSessionFileByIP(Config.StartupSessionTsiName);
                    }
                    else if (System.IO.Path.GetDirectoryName(SessionFile).Length == 0)
                    {
                        // A name with no folder that matched none of the forms above is taken as a
                        // TSI name. If no TSI has that name, a message is shown and false is
                        // returned.
                        if (GetTsiByName(SessionFile) != null)
                        {
                            Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                            Success = LoadRemoteTSICurrentSessionFile(SessionFile);
                        }
                        else
                        {
                            Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                            System.Windows.Forms.MessageBox.Show("TSI Name " + SessionFile + " not found ", "TSI Name not found",
                                                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                        }
                    }
                    else if (PhysicalSessionFile.ValidLocalFileName(SessionFile))
                    {
                        // A local name with a folder loads only if it exists. A missing file shows
                        // a message and returns false, which leaves the caller to start a new
                        // unsaved session.
                        if (localFileExists)
                        {
                            Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                            InitializeSessionLoad(SessionFile);
                            Success = true;
                        }
                        else // fall back to new unsaved file dialog
                        {
                            Utils.WriteDebugOutput08(Utils.__FUNCTION__() + " " + Utils.__LINE__(), true);
                            System.Windows.Forms.MessageBox.Show(SessionFile + " not found locally ", "Local Session File Not Found", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                        }
                    }
                }

                // Success becomes true only on the load paths above. Every branch that only shows
                // a message leaves it false.
                return Success;
            }

            /// <summary>
            /// Sets the static RemoteSessionTSIName before validation, so ValidateRemoteSession
            /// runs against the target TSI. If LoadRemoteSessionPath fails, that name stays set and
            /// the method returns false without loading.
            /// </summary>
            private bool LoadRemoteTSISessionFile(String TsiName, String SessionFile)
            {
                String tempPath = "";
                bool Success = false;

                Session.RemoteSessionTSIName = TsiName;
                Session.ValidateRemoteSession(Utils.__FUNCTION__(), Utils.__LINE__());
                // LoadRemoteSessionPath fills Session's path, file and IP fields by reference, and
                // also tempPath. Its bool result alone decides whether the session info is
                // recorded and a load starts.
                if (TSIRemoteSession.LoadRemoteSessionPath(TsiName, System.IO.Path.GetFileName(SessionFile), ref Session.RemoteSessionPath, ref Session.RemoteSessionFile, ref Session.RemoteSessionIP, ref tempPath, this))
                {
                    Session.SetRemoteSessionInfo(this, TsiName, Session.RemoteSessionFile, Session.RemoteSessionIP, "");
                    Session.ValidateRemoteSession(Utils.__FUNCTION__(), Utils.__LINE__());
                    // The file at tempPath is what gets loaded. The bare file name and TSI name go
                    // along as the names the session is known by, and the trailing true is the
                    // same in all three remote loaders.
                    InitializeSessionLoad(tempPath, System.IO.Path.GetFileName(SessionFile), TsiName, true);
                    Success = true;
                }

                return Success;
            }

            /// <summary>
            /// Loads the current session of the unit at IPAddress. The address string is stored as
            /// RemoteSessionTSIName and reused as the TSI and name arguments below, because no
            /// separate TSI name is known here.
            /// </summary>
            private bool LoadRemoteTSICurrentSessionFileByIP(String IPAddress)
            {
                bool Success = false;
                String tempPath = "";
                // Filename stays empty, so UpdateRemotePathByIP is not asked for a particular
                // file.
                String Filename = "";


                Session.RemoteSessionTSIName = IPAddress;

                // On success UpdateRemotePathByIP has written the path and file fields of Session
                // and tempPath by reference; on failure nothing is recorded or loaded.
                if (TSIRemoteSession.UpdateRemotePathByIP(IPAddress, Filename, ref Session.RemoteSessionPath, ref Session.RemoteSessionFile,ref tempPath, true, this))
                {
                    Session.SetRemoteSessionInfo(this, Session.RemoteSessionTSIName, Session.RemoteSessionFile, IPAddress, "");
                    // The IP string appears twice: once as the name the load is shown under and
                    // once as the TSI name.
                    InitializeSessionLoad(tempPath, Session.RemoteSessionTSIName, Session.RemoteSessionTSIName, true);
                    Success = true;
                }

                return Success;
            }


            /// <summary>
            /// Same flow as LoadRemoteTSISessionFile, but without a file name, so the overload of
            /// LoadRemoteSessionPath used here supplies the file. The file name shown afterwards is
            /// taken from Session.RemoteSessionFile as that call left it.
            /// </summary>
            private bool LoadRemoteTSICurrentSessionFile(String TsiName)
            {
                bool Success = false;
                String tempPath = "";

                Session.RemoteSessionTSIName = TsiName;
                Session.ValidateRemoteSession(Utils.__FUNCTION__(), Utils.__LINE__());
                if (TSIRemoteSession.LoadRemoteSessionPath(TsiName, ref Session.RemoteSessionPath, ref Session.RemoteSessionFile, ref Session.RemoteSessionIP, ref tempPath, this))
                {
                    // SetRemoteSessionInfo receives the values LoadRemoteSessionPath has just
                    // written, together with the TSI name set above.
                    Session.SetRemoteSessionInfo(this, Session.RemoteSessionTSIName, Session.RemoteSessionFile, Session.RemoteSessionIP, "");
                    InitializeSessionLoad(tempPath, System.IO.Path.GetFileName(Session.RemoteSessionFile), TsiName, true);
                    Success = true;
                }

                return Success;
            }

            /// <summary>
            /// Can be called from any thread. Off the UI thread it queues itself with BeginInvoke
            /// and returns at once, without waiting, so Close only runs on the thread that owns the
            /// form.
            /// </summary>
            public void ShutdownApplication()
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(ShutdownApplication));
                    return;
                }
                Close();
            }

            /// <summary>
            /// Only stores the task; nothing in this file reads or awaits cfgFormUDPShutdownTask.
            /// </summary>
            public void SetCfgFormUDPShutdownTask(Task t)
            {
                cfgFormUDPShutdownTask = t;
            }

            /// <summary>
            /// Read-only access to resIOSelectedInput; nothing in this file assigns it.
            /// </summary>
            public bool ResourceInputTableSelected
            {
                get { return resIOSelectedInput; }
            }

            public StatusDeviceTemplate GetStatusDeviceLibrary()
            {
                return sd;
            }

            public ResourceDeviceTemplate GetResourceDeviceLibrary()
            {
                return rd;
            }

        /// <summary>
        /// Collects each active library that exists under Config.LibraryFolder and merges them all
        /// in one MergeMultipleSessionsCmdLine call with MergeType.OVERWRITE. The folder and the
        /// name are joined by plain concatenation, so LibraryFolder has to end with a path
        /// separator.
        /// </summary>
        private void LoadLibraries()
        {
            List<MergeSessionInfo> mergeList = new List<MergeSessionInfo>();

            foreach (String s in Config.GetActiveLibraries())
            {
                FileInfo fileInfo = new FileInfo(Config.LibraryFolder + s);
                Utils.ValidateFile(fileInfo, "", Utils.__FUNCTION__(), Utils.__LINE__());
                // Names that do not exist are left out of the merge list, with no message raised
                // here.
                if (fileInfo.Exists)
                {
                    Trace.TraceEvent("Discovered library: " + fileInfo.FullName);
                    mergeList.Add(new MergeSessionInfo(fileInfo.FullName, false, MergeType.OVERWRITE));
                }
            }

            // When no library is found nothing is merged, but the metadata and option lists below
            // are still cleared.
            if (mergeList.Count > 0)
            {
                mainFormControl.sessionLoadForm = null;
                MergeMultipleSessionsCmdLine(mergeList);
            }

            //clear the metadata and option lists
            Session.metadataEntries.Clear();
            // The clearing runs after the merge, so metadata and option entries brought in by the
            // libraries are dropped too.
            Session.optionEntries.Clear();
        }

        /// <summary>
        /// Applies an INI file line by line to the UI that is already built. Returns false if the
        /// file is missing, or if a key or another section appears before the "[Tally Console
        /// Custom Interface]" header. Because every change waits for that header, a false result
        /// means nothing was applied. A bad boolean or column number throws out of the method after
        /// earlier lines have taken effect.
        /// </summary>
        private bool LoadCustomInterfaceFile(string interfaceFile)
            {
                String line;
                string sectionName = null;
                string[] keyValue;
                string treeNodeStrippedName;
                bool foundKey = false;
                bool firstColumnHideFound = false;
                bool isInterfaceFile = false;
                DynamicTableGridView gridView = null;
                TreeNode node = null;

                Trace.TraceEvent("Attempting to read INI interface file: " + interfaceFile);

                FileInfo cfgFileInfo = new FileInfo(interfaceFile);
                Utils.ValidateFile(cfgFileInfo, "", Utils.__FUNCTION__(), Utils.__LINE__());
                if (!cfgFileInfo.Exists)
                {
                    Trace.TraceEvent("Custom interface file could not be loaded.  File does not exist.");
                    return false;
                }


                using (StreamReader sr = new StreamReader(interfaceFile))
                {
                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        // Whole lines are trimmed so indented headers and keys still match. The
                        // key and value parts are not trimmed, so "access_page = false" yields the
                        // key "access_page ", which matches nothing.
                        line = line.Trim();
                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            // "[menu]" gives "menu". Section names are compared case-sensitively
                            // against the lower-case literals below, so "[Menu]" falls to the
                            // default case.
                            sectionName = line.Substring(1, line.Length - 2);
                            if (sectionName == "Tally Console Custom Interface")
                            {
                                isInterfaceFile = true;
                            }
                            else
                            {
                                // Any other section before the marker section rejects the file.
                                // Once the marker has been seen, every later section name is
                                // accepted.
                                if (isInterfaceFile == false)
                                {
                                    return false;
                                }
                            }
                            // Reset for each section, so the first hide_columns line in every
                            // section starts from a clean set of hidden pages.
                            firstColumnHideFound = false;
                        }
                        else
                        {
                            // Blank lines and lines starting with ';' are comments and are
                            // skipped.
                            if (line.Length > 0 && line[0] != ';')
                            {
                                if (isInterfaceFile == false)
                                {
                                    return false;
                                }

                                keyValue = line.Split('=');
                                // Lines with no '=' or with more than one '=' are ignored, so
                                // values cannot contain '='.
                                if (keyValue.Length == 2)
                                {
                                    foundKey = false;
                                    if (sectionName == "menu")
                                    {
                                        if (keyValue[0] == "--MRUMenuItem--")
                                        {
                                            // Boolean.Parse accepts "true" or "false" in any case,
                                            // with surrounding spaces, and throws FormatException
                                            // for anything else; nothing here catches it.
                                            showMRUItems = Boolean.Parse(keyValue[1]);
                                        }
                                        else
                                        {
                                            // Searches only the first level of drop-down items
                                            // under each top-level menu, matching by control Name,
                                            // and acts on the first match only. A value of true
                                            // keeps the item and just ends the search.
                                            foreach (ToolStripMenuItem primaryMenuItem in mainMenu.Items)
                                            {
                                                for (Int32 idx = 0; idx < primaryMenuItem.DropDownItems.Count; ++idx)
                                                {
                                                    if (primaryMenuItem.DropDownItems[idx].Name == keyValue[0])
                                                    {
                                                        if (!Boolean.Parse(keyValue[1]))
                                                        {
                                                            // Removing by index and then breaking at once stops
                                                            // the index loop from going on over the shifted
                                                            // collection.
                                                            primaryMenuItem.DropDownItems.RemoveAt(idx);
                                                        }
                                                        foundKey = true;
                                                        break;
                                                    }
                                                }
                                                if (foundKey)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else if (sectionName == "tabs")
                                    {
                                        // Matches tab pages by control Name; only the first page
                                        // with that name is looked at.
                                        foreach (TabPage tabPage in areaSelectionTab.TabPages)
                                        {
                                            if (tabPage.Name == keyValue[0])
                                            {
                                                if (!Boolean.Parse(keyValue[1])) areaSelectionTab.TabPages.Remove(tabPage);
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The switch runs again for every key line and maps the
                                        // section to the grid and the tree node its keys act on.
                                        // Sections that only have a node leave gridView null and
                                        // are handled by the last else branch.
                                        gridView = null;
                                        switch (sectionName)
                                        {
                                            // Both section names point at the same grid and node,
                                            // so either heading can be used in the file.
                                            case "tsi1000 systems":
                                            case "tally system interface units":
                                                gridView = TSIGridView;
                                                node = hardwareTree.Nodes["TSISystemsNode"];
                                                break;
                                            case "comm port setup":
                                                gridView = portDeviceGridView;
                                                node = hardwareTree.Nodes["PortsNode"];
                                                break;
                                            // Resource items have a grid but no tree node, so
                                            // access_page and hide_in_tree only change table
                                            // access here.
                                            case "resource items":
                                                gridView = resIOGridView;
                                                node = null;
                                                break;
                                            case "display devices":
                                                gridView = UMDGridView;
                                                node = displaysTree.Nodes["UMDNode"];
                                                break;
                                            case "parallel devices":
                                                gridView = ParallelDeviceGridView;
                                                node = GPIInputTree.Nodes["parallelDevices"];
                                                break;
                                            case "gpi/rcp inputs":
                                                // GPI/RCP inputs have only a tree node. Their
                                                // access_page and hide_in_tree keys are handled by
                                                // the node-only branch at the end.
                                                gridView = null;
                                                node = GPIInputTree.Nodes["GPIInNode"];
                                                break;
                                            case "gpi/rcp outputs":
                                                gridView = GPIOutGridView;
                                                node = GPIInputTree.Nodes["GPIOutNode"];
                                                break;
                                            case "interconnects":
                                                gridView = signalGridView;
                                                node = sourceSignalTree.Nodes["SignalNode"];
                                                break;
                                            case "sources":
                                                gridView = sourceGridView;
                                                node = sourceSignalTree.Nodes["SourcesNode"];
                                                break;
                                            case "input definitions":
                                                gridView = inputDefnGridView;
                                                node = sourceSignalTree.Nodes["InputDefsNode"];
                                                break;
                                            case "destinations":
                                                gridView = destGridView;
                                                node = sourceSignalTree.Nodes["DestinationsNode"];
                                                break;
                                            case "tally areas":
                                                gridView = tallyAreasListGridView;
                                                node = layoutTree.Nodes["TallyNode"];
                                                break;
                                            case "single/multi cr tally area":
                                                gridView = tallyAreaGridView;
                                                node = null;
                                                break;
                                            // Several layout sections share monitorWallGridView
                                            // and differ only in the tree node. Column and access
                                            // settings in any one of them therefore change the
                                            // same grid for all of them.
                                            case "monitor walls":
                                            case "layout information":
                                                gridView = monitorWallGridView;
                                                node = null;
                                                break;
                                            case "monitor wall layouts":
                                                gridView = monitorWallGridView;
                                                node = layoutTree.Nodes["MonitorWallNode"];
                                                break;
                                            case "rcp layouts":
                                                gridView = monitorWallGridView;
                                                node = layoutTree.Nodes["RCPNode"];
                                                break;
                                            case "rcp button groups":
                                                gridView = RCPButtonGroupsGridView;
                                                node = layoutTree.Nodes["RCPGroupsNode"];
                                                break;
                                            case "rcp macro definitions":
                                                gridView = macroEditorGridView;
                                                node = layoutTree.Nodes["RCPGroupPropNode"];
                                                break;
                                            case "tally map layouts":
                                                gridView = monitorWallGridView;
                                                node = layoutTree.Nodes["tallyMapsNode"];
                                                break;
                                            case "tally map inputs":
                                                gridView = tallyMapInputsGridView;
                                                node = layoutTree.Nodes["tallyMapsInputNode"];
                                                break;
                                            case "umd control expressions":
                                                gridView = deviceExpGridView;
                                                node = expressionTree.Nodes["umdControlNode"];
                                                break;
                                            case "gpi control expressions":
                                                gridView = deviceExpGridView;
                                                node = expressionTree.Nodes["gpiControlNode"];
                                                break;
                                            case "rcp control expressions":
                                                gridView = deviceExpGridView;
                                                node = expressionTree.Nodes["LEDControlNode"];
                                                break;
                                            case "crosspoint control expressions":
                                                gridView = outCtrlGridView;
                                                node = expressionTree.Nodes["outputControlNode"];
                                                break;
                                            case "subroutines":
                                                gridView = globExpGridView;
                                                node = expressionTree.Nodes["globalControlNode"];
                                                break;
                                            case "switcher/router devices":
                                                break;
                                            default:
                                                // Example: "resource input items - device Router1"
                                                // skips the prefix plus one separator character and
                                                // looks for the node "Router1 - Input Names". If no
                                                // such node is found, node stays null and the
                                                // section changes nothing.
                                                if (sectionName.StartsWith("resource input items - device"))
                                                {
                                                    treeNodeStrippedName = sectionName.Substring("resource input items - device".Length + 1) + " - Input Names";
                                                    node = null;
                                                    gridView = null;
                                                    // Input name nodes are searched at
                                                    // DestinationsNode's index +1, +3, +5 and so on, and
                                                    // output nodes at +2, +4 and so on. The tree must
                                                    // therefore hold one input node and one output node
                                                    // per device, in that alternating order, after
                                                    // DestinationsNode.
                                                    for (Int32 nodeIdx = sourceSignalTree.Nodes["DestinationsNode"].Index + 1; nodeIdx < sourceSignalTree.Nodes.Count; nodeIdx += 2)
                                                    {
                                                        if (sourceSignalTree.Nodes[nodeIdx].Text == treeNodeStrippedName)
                                                        {
                                                            node = sourceSignalTree.Nodes[nodeIdx];
                                                            break;
                                                        }
                                                    }
                                                }
                                                else if (sectionName.StartsWith("resource output items - device"))
                                                {
                                                    treeNodeStrippedName = sectionName.Substring("resource output items - device".Length + 1) + " - Output Names";
                                                    node = null;
                                                    gridView = null;
                                                    for (Int32 nodeIdx = sourceSignalTree.Nodes["DestinationsNode"].Index + 2; nodeIdx < sourceSignalTree.Nodes.Count; nodeIdx += 2)
                                                    {
                                                        if (sourceSignalTree.Nodes[nodeIdx].Text == treeNodeStrippedName)
                                                        {
                                                            node = sourceSignalTree.Nodes[nodeIdx];
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Unknown section names clear both targets, so their
                                                    // keys hide nothing.
                                                    gridView = null;
                                                    node = null;
                                                }
                                                break;
                                        }

                                        if (gridView != null)
                                        {
                                            // A value like "3, 5, 7" becomes one int array, with
                                            // each entry trimmed. A non-numeric entry makes
                                            // Convert.ToInt32 throw.
                                            if (keyValue[0] == "hide_columns" && keyValue[1].Length > 0) // only hides one range
                                            {
                                                String[] columnArray = keyValue[1].Split(',');
                                                if (columnArray.Length > 0)
                                                {
                                                    int[] intColumnArray = new int[columnArray.Length];

                                                    for (int idx = 0; idx < columnArray.Length; ++idx)
                                                    {
                                                        intColumnArray[idx] = Convert.ToInt32(columnArray[idx].Trim());
                                                    }

                                                    // Only the first hide_columns line in a section
                                                    // clears the existing pages and unhides the fixed
                                                    // columns. Each later line adds another page, so two
                                                    // lines give pages 0 and 1, and page 0 is selected
                                                    // only once.
                                                    if (!firstColumnHideFound)
                                                    {
                                                        gridView.ClearHiddenPages();
                                                        gridView.UnhideNonDynamicColumns();
                                                    }

                                                    gridView.AddHiddenColumnPage(intColumnArray);
                                                    // Set on every hide_columns line; nothing in this
                                                    // method clears the override again.
                                                    gridView.ColumnVisibilityOverride = true;

                                                    if (!firstColumnHideFound)
                                                    {
                                                        gridView.SelectPage(0);
                                                    }

                                                    firstColumnHideFound = true;
                                                }
                                            }

                                            else if (keyValue[0]=="hide_dynamic_columns")
                                            {
                                                if (keyValue[1].Length > 0)
                                                {
                                                    // The value is inverted: hide_dynamic_columns=true
                                                    // makes AllDynamicColumnsVisible false, and an empty
                                                    // value leaves it unchanged.
                                                    gridView.AllDynamicColumnsVisible = !Boolean.Parse(keyValue[1]);
                                                }
                                            }

                                            else if (keyValue[0] == "hide_port_config_panel")
                                            {
                                                if (gridView == portDeviceGridView && keyValue[1].Length > 0)  // only currently supported for this grid
                                                {
                                                    if (Boolean.Parse(keyValue[1]))
                                                    {
                                                        // The override flag is stored alongside the panel's
                                                        // visibility, so both always agree after this key.
                                                        overrideShowPortConfigurationPanel = true;
                                                        portConfigurationPanel.Visible = false;
                                                    }
                                                    else
                                                    {
                                                        overrideShowPortConfigurationPanel = false;
                                                        portConfigurationPanel.Visible = true;
                                                    }
                                                }
                                            }
                                            else if (keyValue[0] == "access_page")
                                            {
                                                // access_page sets table access on the grid. When
                                                // the value is false it also hides the node in its
                                                // tree. A true value never shows a node again that
                                                // was hidden earlier.
                                                if (keyValue[1].Length > 0)
                                                {
                                                    bool accessParam = Boolean.Parse(keyValue[1]);
                                                    if (gridView != null)
                                                    {
                                                        gridView.AccessToTable = accessParam;
                                                    }
                                                    if (node != null && ! accessParam)
                                                    {
                                                        // The cast needs every tree used above to be a
                                                        // MultiselectTreeView; any other tree type would
                                                        // throw InvalidCastException.
                                                        MultiselectTreeView tree = (MultiselectTreeView)(node.TreeView);
                                                        tree.HideNode(node);
                                                        tree.Invalidate();  // hack to force stale tree portion to erase
                                                    }
                                                }
                                            }
                                            else if (keyValue[0] == "access_table")
                                            {
                                                // access_table only changes grid access and leaves
                                                // the tree node alone.
                                                if (keyValue[1].Length > 0)
                                                {
                                                    bool accessParam = Boolean.Parse(keyValue[1]);
                                                    if (gridView != null)
                                                    {
                                                        gridView.AccessToTable = accessParam;
                                                    }
                                                }
                                            }
                                            else if (keyValue[0] == "hide_in_tree")
                                            {
                                                // hide_in_tree only ever hides a node; a value of
                                                // false does nothing.
                                                if (keyValue[1].Length > 0)
                                                {
                                                    bool hideParam = Boolean.Parse(keyValue[1]);
                                                    if (node != null && hideParam)
                                                    {
                                                        MultiselectTreeView tree = (MultiselectTreeView)(node.TreeView);
                                                        tree.HideNode(node);
                                                        tree.Invalidate();  // hack to force stale tree portion to erase
                                                    }
                                                }
                                            }
                                        }   // if grid
                                        else
                                            // node-type-table .. hide if hide this page or hide in tree
                                            if ((keyValue[0] == "access_page" && !(Boolean.Parse(keyValue[1]))||
                                             (keyValue[0] == "hide_in_tree" && (Boolean.Parse(keyValue[1])))))
                                        {
                                            // In node-only sections, only access_page=false or
                                            // hide_in_tree=true have an effect, and any other key
                                            // is ignored. A section whose node was not found skips
                                            // the hide.
                                            if (node != null)
                                            {
                                                MultiselectTreeView tree = (MultiselectTreeView)(node.TreeView);
                                                tree.HideNode(node);
                                                tree.Invalidate();  // hack to force stale tree portion to erase
                                            }

                                        }

                                    } // end node table-specific case
                                }   // end key value case
                            }
                        }
                    }
                // Logged inside the using block after the last line, so it only appears when the
                // whole file was read without an early return or an exception.
                Trace.TraceEvent("Using INI interface file: " + interfaceFile);
                }   // end of file
                // True is also returned for a file that has the marker section but no settings.
                return true;
            }

            /// <summary>
            /// Reloads directory, config and app settings, then pushes them through every list,
            /// grid and tree that depends on them. Filter flags are set on the lists first. Grids
            /// are refreshed and tree names and dynamic columns rebuilt next, and only then are the
            /// rows validated again.
            /// </summary>
            private void LoadRegistrySettings()
            {
                // The wait cursor covers the reload and validation and is reset before the
                // name-column and Redis steps.
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

                Config.LoadDefaultDirectorySettings();
                Config.LoadConfigRegistrySettings();
                Config.LoadAppRegistrySettings();

                UpdateTreeListGPIInputUnits();

                // Every filtered list receives the same Config.FilterDADevice flag, so device
                // filtering is either on or off for all of them together.
                Tables.switcherRouterDeviceList.SetFilterEnable(Config.FilterDADevice);
                UpdateAvailabilityResourceDeviceList();

                Tables.destList.SetFilterEnable(Config.FilterDADevice);
                Tables.interconnectList.SetFilterEnable(Config.FilterDADevice);

                PortDeviceList.allPortDeviceList.SetFilterEnable(Config.FilterDADevice);
                PortDeviceList.rtrPortDeviceList.SetFilterEnable(Config.FilterDADevice);
                PortDeviceList.swrPortDeviceList.SetFilterEnable(Config.FilterDADevice);
                PortDeviceList.umdPortDeviceList.SetFilterEnable(Config.FilterDADevice);
                PortDeviceList.gpiPortDeviceList.SetFilterEnable(Config.FilterDADevice);
                PortDeviceList.lcpPortDeviceList.SetFilterEnable(Config.FilterDADevice);

                destGridView.Refresh();
                signalGridView.Refresh();
                portDeviceGridView.Refresh();

                // Tree port names are rebuilt for each port list after its filter has been set
                // above.
                UpdateTreeListPortNames(PortDeviceList.allPortDeviceList);
                UpdateTreeListPortNames(PortDeviceList.rtrPortDeviceList);
                UpdateTreeListPortNames(PortDeviceList.swrPortDeviceList);
                UpdateTreeListPortNames(PortDeviceList.gpiPortDeviceList);
                UpdateTreeListPortNames(PortDeviceList.umdPortDeviceList);
                UpdateTreeListPortNames(PortDeviceList.lcpPortDeviceList);

                UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
                UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
                UpdateResourceInOutTree();
                UpdateAllResourceItemNames();
                UpdateTreeListSourceNames();
                UpdateTreeListSignalNames();
                UpdateTreeListDestinationNames();

                // The dynamic values are marked as pending before the grid is asked to update
                // them.
                signalGridView.SetPendingDynamicColumnValueUpdate(true);
                signalGridView.UpdateCellValuesForDynamicColumns();

                // Passive validation runs once for each row index of the source, interconnect and
                // destination tables, so its cost grows with the table sizes.
                for (int idx = 0; idx < Tables.sourceList.Count; ++idx)
                {
                    sourceGridView_PassiveValidation(sourceGridView, idx);
                }

                for (int idx = 0; idx < Tables.interconnectList.Count; ++idx)
                {
                    signalGridView_PassiveValidation(signalGridView, idx);
                }

                for (int idx = 0; idx < Tables.destList.Count; ++idx)
                {
                    destGridView_PassiveValidation(destGridView, idx);
                }


                // Passes the current Modified value back, so reloading settings does not by itself
                // mark the session as changed.
                SetModifiedSession(Session.Modified, false);
                System.Windows.Forms.Cursor.Current = Cursors.Default;

                // Name columns follow Config.NameColumnReadOnly after every reload, so turning the
                // setting off makes them editable again.
                if (Config.NameColumnReadOnly)
                {
                    MakeNameColumnsReadOnly();
                }
                else
                {
                    MakeNameColumnsNormal();
                }

                ControlRedisFeatures();
                SetTallyConsoleIcon(this);
            }

            /// <summary>
            /// Rebuilds the MRU block in the File menu: a separator at MRUMenuIndex, then one
            /// "&amp;N text" entry for each Config.MRUList item, with N starting at 1. When
            /// showMRUItems is false or the list is empty, nothing changes, so an older block stays
            /// in place.
            /// </summary>
            public void RefreshMRUItemsInMenu()
            {
                if (showMRUItems && Config.MRUList.Count > 0)
                {
                    String item;
                    String text;
                    Int32 secondSlashPos;
                    Int32 lastSlashPos;

                    ToolStripItemCollection menuItems = fileToolStripMenuItem.DropDownItems;
                    // On the first build MRUMenuIndex is set two slots above the end of the File
                    // menu, so the last two items stay below the MRU block. With 8 items, for
                    // example, the separator goes at index 6.
                    if (MRUMenuIndex < 0)
                    {
                        MRUMenuIndex = menuItems.Count - 2;
                    }
                    else
                    {
                        // On later builds everything from MRUMenuIndex onward is removed except
                        // the last two items. This takes out the previous separator and entries.
                        while (menuItems.Count - MRUMenuIndex > 2)
                        {
                            menuItems.RemoveAt(MRUMenuIndex);
                        }
                    }

                    menuItems.Insert(MRUMenuIndex, new ToolStripSeparator());

                    for (int idx = 0; idx < Config.MRUList.Count; ++idx)
                    {
                        item = Config.MRUList[idx];
                        // Remote-only names get both positions set to 0, so lastSlashPos fails the
                        // > 0 test and the full name is shown.
                        if (!PhysicalSessionFile.ValidLocalFileName(item) && PhysicalSessionFile.ValidRemoteFileName(item))
                        {
                            lastSlashPos = secondSlashPos = 0;
                        }
                        else
                        if (item.StartsWith("\\\\"))
                        {
                            // For UNC paths the server part counts as the prefix. In
                            // "\\srv\share\f.cfg", secondSlashPos is 5, so firstPart is "\\srv\".
                            secondSlashPos = item.IndexOf('\\', 2);
                            lastSlashPos = item.LastIndexOf('\\');
                        }
                        else
                        {
                            // For "C:\a\b\c.cfg", secondSlashPos is 2 and lastSlashPos is 6, so
                            // firstPart is "C:\" and filename is "c.cfg".
                            secondSlashPos = item.IndexOf('\\');
                            lastSlashPos = item.LastIndexOf('\\');
                        }

                        if (lastSlashPos > 0)
                        {
                            // A single backslash leaves nothing between the prefix and the file
                            // name to shorten, so the full path is shown.
                            if (secondSlashPos == lastSlashPos)
                            {
                                text = String.Format("&{0} {1}", idx + 1, item);
                            }
                            else
                            {
                                String firstPart = item.Substring(0, secondSlashPos + 1);
                                String filename = item.Substring(lastSlashPos + 1);

                                // A file name that is already too long keeps only the prefix and
                                // the name, as in "&1 C:\...\name".
                                if (filename.Length > Constants.MRU_DISPLAY_LENGTH)
                                {
                                    text = String.Format("&{0} {1}...\\{2}", idx + 1, firstPart, filename);
                                }
                                else if (item.Length > Constants.MRU_DISPLAY_LENGTH)
                                {
                                    // Walks forward from backslash to backslash after the prefix
                                    // and stops at the first one whose remaining tail is shorter
                                    // than MRU_DISPLAY_LENGTH. The shown tail then keeps as many
                                    // trailing folders as fit.
                                    int startIndex = secondSlashPos + 1;
                                    for (; startIndex < item.Length; ++startIndex)
                                    {
                                        startIndex = item.IndexOf('\\', startIndex);
                                        if (startIndex == -1 || startIndex == lastSlashPos || item.Substring(startIndex).Length < Constants.MRU_DISPLAY_LENGTH)
                                        {
                                            break;
                                        }
                                    }

                                    // If the walk ran out of backslashes or reached the last one,
                                    // only the file name is kept after the ellipsis.
                                    if (startIndex != -1 && startIndex != lastSlashPos)
                                    {
                                        text = String.Format("&{0} {1}...{2}", idx + 1, firstPart, item.Substring(startIndex));
                                    }
                                    else
                                    {
                                        text = String.Format("&{0} {1}...\\{2}", idx + 1, firstPart, filename);
                                    }
                                }
                                else
                                {
                                    text = String.Format("&{0} {1}", idx + 1, item);
                                }
                            }
                        }
                        else
                        {
                            text = String.Format("&{0} {1}", idx + 1, item);
                            // An empty MRU entry still gets a menu item, after an information box
                            // has been shown.
                            if (item.Length == 0)
                            {
                                System.Windows.Forms.MessageBox.Show("zero-length filename assigned to MRU list", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            }
                        }

                        Utils.WriteDebugOutput02(String.Format("MRU refresh {0} {1} {2} ", text, Utils.__FUNCTION__(), Utils.__LINE__()));
                        // Entries are inserted straight after the separator in list order, so
                        // MRUList[0] sits at MRUMenuIndex + 1.
                        menuItems.Insert(MRUMenuIndex + idx + 1, new ToolStripMenuItem(text, null, this.MRUItem_Click));
                    }
                }
            }


            /// <summary>
            /// Reads the number between the leading '&amp;' and the first space. For "&amp;3
            /// C:\...\show.cfg" this gives 3 and Config.MRUList[2]. It depends on the text format
            /// written by RefreshMRUItemsInMenu and on the list not having changed since.
            /// </summary>
            private void MRUItem_Click(Object sender, EventArgs e)
            {
                ToolStripDropDownItem menu = (ToolStripDropDownItem)sender;
                int spacePos = menu.Text.IndexOf(' ');
                int index = Convert.ToInt32(menu.Text.Substring(1, spacePos - 1));
                String filename = Config.MRUList[index - 1];

                // Cancel stops the open. Yes saves first, using Save As when Save is disabled in
                // the menu. No goes on, and the unsaved changes are discarded when the session
                // data is cleared below.
                if (Session.Modified)
                {
                    DialogResult option = System.Windows.Forms.MessageBox.Show("Save changes to current session before opening configuration file?", "Save Session (" + Utils.GetFileName(Session.Filename) + ")", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                    if (option == DialogResult.Cancel)
                    {
                        return;
                    }
                    else if (option == DialogResult.Yes)
                    {
                        if (Config.DisableSaveInMenu) { saveAsToolStripMenuItem_Click(sender, e); }
                        else { saveToolStripMenuItem_Click(sender, e); }
                    }
                }
                        // redis is false
                if (!Config._SendCFGToRedis && PhysicalSessionFile.ValidRemoteFileName(filename) && !PhysicalSessionFile.ValidLocalFile(filename))
                {
                    // In local mode a remote-only entry resets to a new unsaved session, shows a
                    // message and returns without starting a load.
                    DisconnectSession(Utils.__FUNCTION__(), Utils.__LINE__());

                    ClearSessionData();
                    System.Windows.Forms.MessageBox.Show("A remote file has been selected in local file mode", "Remote file selected", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                    SetActiveSession("<New Unsaved Session>", "");
                    return;
                }
                else if (Config._SendCFGToRedis && PhysicalSessionFile.ValidRemoteFileName(filename) && !PhysicalSessionFile.ValidLocalFile(filename))  // redis is true and not a local file
                {
                    // Only text that contains a colon is split into a TSI entity and a file name.
                    // The online check runs before the current session is disconnected, so a
                    // refusal leaves that session untouched.
                    if (menu.Text.IndexOf(':') >= 0)
                    {
                        String TSIEntityID = "";
                        String Ip = "";
                        PhysicalSessionFile.GetRemoteFileInfo(filename, out TSIEntityID, out filename);
                        if (!TsiAssumedOnline(TSIEntityID))
                        {
                            if (!TsiOnlineCheck(TSIEntityID, "Attempt to connect to offline TSI"))
                            {
                                return;
                            }
                        }
                        DisconnectSession(Utils.__FUNCTION__(), Utils.__LINE__());
                        ClearSessionData();

                        Session.RemoteSessionTSIName = TSIEntityID;
                        Session tempSession = new Session(mainFormControl);
                        // LoadRemoteSessionPath fills a fresh Session object and the IP by
                        // reference; its result is not checked before SetActiveSession records the
                        // file name and the TSI.
                        TSIRemoteSession.LoadRemoteSessionPath(Session.RemoteSessionTSIName, filename, ref tempSession, ref Ip, this);
                        SetActiveSession(filename, Session.RemoteSessionTSIName);   // set mru session name and tsi entity

                        filename = Ip + filename;   // display ip address in window title
                    }
                    else
                    {
                        // Remote entries without a colon are handled like the final fallback: the
                        // session is reset to a new unsaved one and the remote info is cleared,
                        // but the load below still runs with the entry's name.
                        DisconnectSession(Utils.__FUNCTION__(), Utils.__LINE__());
                        ClearSessionData();
                        SetActiveSession("<New Unsaved Session>", "");
                        TSIRemoteSession.ClearRemoteSession(this);
                    }
                }
                else
                {
                    // Local files, and any name that failed the remote checks, reset to a new
                    // unsaved session before the common load steps.
                    DisconnectSession(Utils.__FUNCTION__(), Utils.__LINE__());
                    ClearSessionData();
                    SetActiveSession("<New Unsaved Session>", "");
                    TSIRemoteSession.ClearRemoteSession(this);
                }

                // Common tail for every branch that did not return: validation is switched off,
                // the entry moves to the top of the MRU list and the menu is rebuilt, data sources
                // are detached and navigation is cleared, and then the threaded load starts.
                SetCellContentValidation(false);
                // After the colon branch, filename holds the IP followed by the file name, and
                // that combined string is what gets moved to the top and loaded.
                Config.MoveMRUItemToTop(filename);
                RefreshMRUItemsInMenu();
                RemoveDataSources();
                NavigateToTable(TableType.NONE);
                ThreadedLoadSession(filename);
            }


            /// <summary>
            /// Unlike MakeNameColumnsNormal, this loop does not skip UMDGridView. If that grid is
            /// in gridViewList, its primary column is made read-only as well as
            /// UMDDeviceNameColumn.
            /// </summary>
            private void MakeNameColumnsReadOnly()
            {
                foreach (DynamicTableGridView gridView in gridViewList)
                {
                    gridView.MakeColumnReadOnly(gridView.PrimaryColumnIndex);  // set read-only BEFORE calling OpenCfg to generate default names
                }
                UMDGridView.MakeColumnReadOnly(UMDDeviceNameColumn.Index);  // set read-only BEFORE calling OpenCfg to generate default names
            }


            /// <summary>
            /// The UMD grid is skipped in the loop, and its name column is reset through
            /// UMDDeviceNameColumn instead of its primary column index.
            /// </summary>
            private void MakeNameColumnsNormal()
            {
                foreach (DynamicTableGridView gridView in gridViewList)
                {
                    if (gridView != UMDGridView)
                    {
                        gridView.MakeColumnNormal(gridView.PrimaryColumnIndex);  // set read-write AFTER reading .cfg
                    }
                }
                UMDGridView.MakeColumnNormal(UMDDeviceNameColumn.Index);
            }

            /// <summary>
            /// Same pattern as ShutdownApplication: calls from other threads are queued to the UI
            /// thread with BeginInvoke, and the method returns before the repaint happens.
            /// </summary>
            public void MonitorWallLayoutGridInvalidate()
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(MonitorWallLayoutGridInvalidate));
                    return;
                }
                monitorWallControl.Invalidate();
            }


            /// <summary>
            /// Runs on every timer tick and works out the Edit and View menu state again; the event
            /// arguments are not used.
            /// </summary>
            private void tmr_CheckMenuColumns_Elapsed(object sender, ElapsedEventArgs e)
            {
                UpdateEditMenu();
                UpdateViewMenu();
            }


            private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
            {
                // For Mono: disposed once closed; left to the finalizer, the form throws there and ends the program.
                using (frmAbout myform = new frmAbout())
                {
                    myform.ShowDialog();
                }
            }
    }
}

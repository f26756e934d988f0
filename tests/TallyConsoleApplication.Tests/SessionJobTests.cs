using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace TallyConsoleApplication.Tests
{
    /// <summary>
    /// Session file jobs through the File menu of the
    /// shown main window, and the rules and error paths they rest on.
    /// </summary>
    public class SessionJobTests
    {
        // File > New
        [Fact]
        public void NewSession_ClearsTheTablesAndTheSessionName()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                app.Build(() =>
                {
                    SessionJobApp.AddTsi("TSI-A", "1", "127.0.0.1");
                    app.AddSource("CAM1");
                });
                app.Form.SetActiveSession(app.PathOf("show.tc2"));

                app.Click("newToolStripMenuItem");

                Assert.Empty(TSISystemList.tsiSystemList);
                Assert.Empty(Tables.sourceList);
                Assert.Equal(SessionJobApp.Unsaved, Session.Filename);
                Assert.Empty(app.Dialogs.Shown);
            }
        }

        // File > New with unsaved changes: Cancel keeps the session, No discards it.
        [Theory]
        [InlineData(DialogResult.Cancel, true)]
        [InlineData(DialogResult.No, false)]
        public void NewSession_WithUnsavedChanges_AsksFirst(DialogResult answer, bool sessionKept)
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                app.Build(() => SessionJobApp.AddTsi("TSI-A", "1", "127.0.0.1"));
                frmTallySystem.SetModifiedSession(true);
                app.Dialogs.MessageBoxAnswer = answer;

                app.Click("newToolStripMenuItem");

                Assert.Contains(app.Dialogs.Shown, s => s.Contains("Save changes to current session"));
                Assert.Equal(sessionKept, SessionJobApp.Tsi("TSI-A") != null);
            }
        }

        // File > Open brings back what was saved.
        [Fact]
        public void OpenSession_FromFileMenu_RestoresTheSavedTables()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                app.Build(() =>
                {
                    SessionJobApp.AddTsi("TSI-A", "7", "127.0.0.1");
                    app.AddSource("CAM1");
                    SessionJobApp.AddDestination("MON1", "ROUTER::OUT1");
                });
                string file = app.PathOf("show.tc2");
                app.SaveTo(file);
                app.Click("newToolStripMenuItem");

                app.ClickAndPick("openToolStripMenuItem", file);

                // The program joins the folder and the file with '\\' (mapped by MONO_IOMAP on Linux).
                Assert.True(Path.GetFullPath(Session.Filename.Replace('\\', '/')) == Path.GetFullPath(file), "session is '" + Session.Filename + "'; dialogs: " + app.Dialogs.ShownText);
                TSISystem tsi = SessionJobApp.Tsi("TSI-A");
                Assert.Equal("127.0.0.1", tsi.IPAddress);
                Assert.Equal("7", tsi.InterfaceNumber);
                Assert.Contains(Tables.sourceList, s => s.Name == "CAM1");
                Assert.Contains(Tables.destList.GetUnfilteredList(), d => d.Name == "MON1");
                Assert.False(Session.Modified);
            }
        }

        // File > Open with a switcher port: it comes back with its device and protocol, and
        // with the comm defaults of its template, set when its Protocol is picked in the grid.
        [Fact]
        public void OpenSession_SwitcherPortKeepsItsDeviceAndProtocol()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                PortDevice sw = new PortDevice { Name = "SW1", Type = PortDeviceType.SWITCHER };
                app.Build(() => Tables.Add(PortDeviceList.swrPortDeviceList, sw));
                app.Form.NavigateToTable(TableType.SWR_PORTS);
                DynamicTableGridView grid = app.Field<DynamicTableGridView>("portDeviceGridView");
                grid.CurrentCell = grid[app.Field<DataGridViewColumn>("PortProtocolColumn").Index, 0];
                grid.BeginEdit(true);
                ((ComboBox)grid.EditingControl).SelectedIndex = 0;
                // Esc, as a picked Protocol needs under Mono (README, Known gaps).
                grid.CancelEdit();
                sw.OverrideCommSettings = true;
                sw.BaudRate = "19200";
                string file = app.PathOf("sw.tc2");
                app.SaveTo(file);
                app.Click("newToolStripMenuItem");

                app.ClickAndPick("openToolStripMenuItem", file);

                PortDevice port = PortDeviceList.swrPortDeviceList.Single();
                Assert.Equal(new object[] { "SW1", "Generic Switcher (Serial)", "19200", "8", "1", "none" }, new object[] { port.Name, port.Protocol, port.BaudRate, port.DataBits, port.StopBits, port.Parity });
            }
        }

        // File > Open of a session whose subroutines sit in a titled table: the untitled table
        // has no node of its own, and the titled ones get theirs after "Subroutines", in order.
        [Fact]
        public void OpenSession_TitledSubroutineTablesGetTheirTreeNodes()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string file = app.PathOf("titled.tc2");
                File.WriteAllText(file, "<TallyConsoleApplication><version>1.0000</version><session><global_expression>" +
                    "<global_expression_entry title=\"T1\"><style_name>G1</style_name><control_expression><![CDATA[1]]></control_expression></global_expression_entry>" +
                    "<global_expression_entry title=\"T2\"><style_name>G2</style_name><control_expression><![CDATA[0]]></control_expression></global_expression_entry>" +
                    "</global_expression></session></TallyConsoleApplication>");

                app.ClickAndPick("openToolStripMenuItem", file);

                Assert.True(Tables.GetExtendedGlobalTable("T1") != null, "not loaded; dialogs: " + app.Dialogs.ShownText);
                Assert.Empty(app.Dialogs.Unhandled);
                TreeView tree = app.Field<TreeView>("expressionTree");
                int subroutines = tree.Nodes["globalControlNode"].Index;
                Assert.Equal(new[] { subroutines + 1, subroutines + 2 }, new[] { tree.Nodes["globalControlNode:T1"].Index, tree.Nodes["globalControlNode:T2"].Index });
            }
        }

        // File > most recently used entry opens that file.
        [Fact]
        public void OpenRecentFile_LoadsTheFileOfTheMenuEntry()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string file = app.WriteSessionFile("recent.tc2", "TSI-R", "127.0.0.1");
                AddToRecentFiles(app, file);

                ClickRecentFile(app, 1);

                Assert.True(SessionJobApp.Tsi("TSI-R") != null, "not loaded; dialogs: " + app.Dialogs.ShownText);
                Assert.Equal(file, Session.Filename);
            }
        }

        // File > Open Backup opens the copy Session.BackupSession makes before a save.
        [Fact]
        public void OpenBackup_LoadsTheCopyTakenBeforeTheLastSave()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string file = app.WriteSessionFile("show.tc2", "TSI-OLD", "127.0.0.1");
                app.Form.SetActiveSession(file);
                app.Build(() => SessionJobApp.AddTsi("TSI-NEW", "2", "127.0.0.2"));
                app.Click("saveToolStripMenuItem");
                string[] backups = Directory.Exists(SessionJobConfig.BackupFilesFolder) ? Directory.GetFiles(SessionJobConfig.BackupFilesFolder, "show-*.tc2") : new string[0];
                Assert.True(backups.Length == 1, "no backup copy in " + SessionJobConfig.BackupFilesFolder + "; files: " + string.Join(", ", Directory.GetFileSystemEntries(app.Dir)));
                app.Click("newToolStripMenuItem");

                app.ClickAndPick("openBackupToolStripMenu", backups[0]);

                Assert.True(SessionJobApp.TsiNames().SequenceEqual(new[] { "TSI-OLD" }), "TSIs: " + string.Join(",", SessionJobApp.TsiNames()) + "; dialogs: " + app.Dialogs.ShownText);
            }
        }

        // File > Save writes the tables to the session's file.
        [Fact]
        public void Save_WritesTheTablesToTheSessionFile()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string file = app.PathOf("show.tc2");
                app.Form.SetActiveSession(file);
                app.Build(() =>
                {
                    SessionJobApp.AddTsi("TSI-A", "7", "127.0.0.1");
                    app.AddSource("CAM1");
                });
                frmTallySystem.SetModifiedSession(true);

                app.Click("saveToolStripMenuItem");

                Assert.False(Session.Modified);
                XElement root = XDocument.Load(file).Root;
                Assert.Equal("TallyConsoleApplication", root.Name.LocalName);
                XElement tsi = root.Element("session").Element("tsi_systems").Element("system");
                Assert.Equal("TSI-A", (string)tsi.Element("name"));
                Assert.Equal("127.0.0.1", (string)tsi.Element("ip_address"));
                Assert.Equal("7", (string)tsi.Element("interface_id"));
                Assert.Contains(root.Descendants("source_entry"), e => (string)e.Element("name") == "CAM1");
            }
        }

        // File > Save As writes the chosen file, names the session after it and lists it first in the MRU.
        [Fact]
        public void SaveAs_WritesTheChosenFileAndMakesItTheSession()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                app.Build(() => SessionJobApp.AddTsi("TSI-A", "1", "127.0.0.1"));
                string file = app.PathOf("saved-as.tc2");

                app.ClickAndPick("saveAsToolStripMenuItem", file);

                Assert.True(File.Exists(file), "not written; files: " + string.Join(", ", Directory.GetFileSystemEntries(app.Dir)) + "; session '" + Session.Filename + "'");
                Assert.Contains("TSI-A", File.ReadAllText(file));
                // The program joins the folder and the file with '\\' (mapped by MONO_IOMAP on Linux).
                Assert.Equal(Path.GetFullPath(file), Path.GetFullPath(Session.Filename.Replace('\\', '/')));
                Assert.Equal(Path.GetFullPath(file), Path.GetFullPath(SessionJobConfig.MRUList.First().Replace('\\', '/')));
            }
        }

        // File > Merge asks about an entry whose name already exists and follows the answer;
        // Cancel stops the merge.
        [Theory]
        [InlineData("replaceButton", "127.0.0.2", true)]
        [InlineData("cancelButton", "127.0.0.1", false)]
        public void Merge_DuplicateNameAsksAndFollowsTheAnswer(string button, string ipOfTsiA, bool tsiBMerged)
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string other = app.WriteSessionFile("other.tc2", "TSI-A", "127.0.0.2", "TSI-B", "127.0.0.3");
                app.Build(() => SessionJobApp.AddTsi("TSI-A", "1", "127.0.0.1"));
                app.Form.SetActiveSession(app.PathOf("own.tc2"));
                app.Dialogs.Answer = f => f is frmDuplicateDialog && ClickButton(f, button);

                app.ClickAndPick("mergeToolStripMenuItem", other);

                Assert.True(app.Dialogs.Shown.Any(s => s.StartsWith("frmDuplicateDialog")), "no duplicate dialog; dialogs: " + app.Dialogs.ShownText);
                Assert.Equal(ipOfTsiA, SessionJobApp.Tsi("TSI-A").IPAddress);
                Assert.True(tsiBMerged == (SessionJobApp.Tsi("TSI-B") != null), "TSIs: " + string.Join(",", SessionJobApp.TsiNames()) + "; dialogs: " + app.Dialogs.ShownText);
            }
        }

        // File > Merge replacing a comment row (">>", hidden by its table's filter) that stands
        // in another titled table: the hidden row takes the merged expression.
        [Fact]
        public void Merge_ReplacesAHiddenCommentRowOfAnotherTitledTable()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string own = app.PathOf("own.tc2"), other = app.PathOf("other.tc2");
                foreach (string[] f in new[] { new[] { own, "T1", "old" }, new[] { other, "T2", "new" } })
                    File.WriteAllText(f[0], "<TallyConsoleApplication><version>1.0000</version><session><global_expression><global_expression_entry title=\"" + f[1] +
                        "\"><style_name>&gt;&gt;N</style_name><control_expression><![CDATA[" + f[2] + "]]></control_expression></global_expression_entry></global_expression></session></TallyConsoleApplication>");
                app.ClickAndPick("openToolStripMenuItem", own);
                app.Dialogs.Answer = f => f is frmDuplicateDialog && ClickButton(f, "replaceButton");

                app.ClickAndPick("mergeToolStripMenuItem", other);

                Assert.True("new" == Tables.GetExtendedGlobalTable("T1").globalExpressionTableEntries.GetUnfilteredList().Single().Expression, "dialogs: " + app.Dialogs.ShownText);
            }
        }

        // File > Merge replacing a source: the lookups by key and by name find the signal, copy
        // destination and DA input rows the source keeps, not the merged file's copies.
        [Fact]
        public void Merge_ReplacedSourceRowsAreTheOnesTheLookupsFind()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                app.Build(() => app.AddSource("CAM1"));
                string other = app.PathOf("other.tc2");
                app.SaveTo(other);
                app.Click("newToolStripMenuItem");
                app.Build(() => app.AddSource("CAM1"));
                app.Dialogs.Answer = f => f is frmDuplicateDialog && ClickButton(f, "replaceButton");

                app.ClickAndPick("mergeToolStripMenuItem", other);

                Source src = Tables.sourceList.Single();
                ResourceDevice da = Tables.GetSwitcherRouterEntry(Session.DADeviceName)[null];
                foreach (object[] row in new[] { new object[] { src.referencedInterconnect, app.Form.uniqueIDPKTables.interconnects, app.Form.namePKTables.interconnects },
                    new object[] { src.referencedDestination, app.Form.uniqueIDPKTables.destinations, app.Form.namePKTables.destinations }, new object[] { src.referencedResourceItem, da.pkInputs, da.nameInputsHash } })
                {
                    ITableEntry entry = (ITableEntry)row[0];
                    Assert.Same(entry, ((System.Collections.Hashtable)row[1])[entry.PrimaryKey]);
                    Assert.Same(entry, ((Tables.NameKey)((System.Collections.Hashtable)row[2])[entry.PrimaryName]).Entry);
                }
            }
        }

        // Merge As Read-Only flags the merged rows, saves only a reference to the file
        // (not its rows), and the reference merges the file again when the session is reopened.
        [Fact]
        public void MergeAsReadOnly_KeepsTheMergedFileAsAReference()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string shared = app.WriteSessionFile("shared.tc2", "TSI-SHARED", "127.0.0.2");
                string own = app.PathOf("own.tc2");
                app.Build(() => SessionJobApp.AddTsi("TSI-OWN", "1", "127.0.0.1"));
                app.Form.SetActiveSession(own);

                app.ClickAndPick("mergeAsReadOnlyToolStripMenuItem", shared);

                Assert.True(SessionJobApp.Tsi("TSI-SHARED") != null && SessionJobApp.Tsi("TSI-SHARED").ReadOnly, "TSIs: " + string.Join(",", SessionJobApp.TsiNames()) + "; dialogs: " + app.Dialogs.ShownText);
                Assert.False(SessionJobApp.Tsi("TSI-OWN").ReadOnly);
                Assert.True(Session.Modified);

                app.Click("saveToolStripMenuItem");
                XElement saved = XDocument.Load(own).Root.Element("session");
                Assert.Equal(new[] { "TSI-OWN" }, saved.Element("tsi_systems").Elements("system").Select(e => (string)e.Element("name")));
                Assert.Contains(saved.Element("session_metadata").Elements("merge_file"), e => e.Value == "ro;ma;shared.tc2");

                app.Click("newToolStripMenuItem");
                app.ClickAndPick("openToolStripMenuItem", own);
                Assert.True(SessionJobApp.Tsi("TSI-SHARED") != null && SessionJobApp.Tsi("TSI-SHARED").ReadOnly, "after reopen TSIs: " + string.Join(",", SessionJobApp.TsiNames()));
            }
        }

        // Merge Libraries adds the library's rows without taking over its library name.
        [Fact]
        public void MergeLibraries_AddsTheLibraryRowsButNotItsName()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                app.Build(() => SessionJobApp.AddTsi("TSI-LIB", "5", "127.0.0.5"));
                Session.AddReplaceSessionMetadata(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_NAME), "Studio kit"));
                string library = Path.Combine(SessionJobConfig.LibraryFolder, "studio.lib");
                app.SaveTo(library);
                app.Click("newToolStripMenuItem");
                app.Build(() => SessionJobApp.AddTsi("TSI-OWN", "1", "127.0.0.1"));
                app.Form.SetActiveSession(app.PathOf("own.tc2"));

                app.ClickAndPick("mergeLibrariesToolStripMenuItem", library);

                Assert.True(SessionJobApp.Tsi("TSI-LIB") != null, "TSIs: " + string.Join(",", SessionJobApp.TsiNames()) + "; dialogs: " + app.Dialogs.ShownText);
                Assert.NotNull(SessionJobApp.Tsi("TSI-OWN"));
                Assert.DoesNotContain(Session.metadataEntries, e => e.Value == "Studio kit");
            }
        }

        // Files named on the command line are merged with the /mo or /ml switch deciding
        // which of two same-named entries wins; the first file names the session.
        [Theory]
        [InlineData(MergeType.OVERWRITE, "127.0.0.2")]
        [InlineData(MergeType.LEAVE, "127.0.0.1")]
        public void CommandLine_MergeSwitchDecidesWhichDuplicateWins(MergeType mode, string ipOfTsiA)
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string first = app.WriteSessionFile("first.tc2", "TSI-A", "127.0.0.1");
                string second = app.WriteSessionFile("second.tc2", "TSI-A", "127.0.0.2", "TSI-B", "127.0.0.3");
                // The list Form1_Load builds for "/mo first.tc2 second.tc2" (or /ml).
                List<MergeSessionInfo> files = new List<MergeSessionInfo> { new MergeSessionInfo(first, false, mode), new MergeSessionInfo(second, false, mode) };

                app.Form.MergeMultipleSessionsCmdLine(files);

                Assert.True(SessionJobApp.Tsi("TSI-B") != null, "TSIs: " + string.Join(",", SessionJobApp.TsiNames()) + "; dialogs: " + app.Dialogs.ShownText);
                Assert.Equal(ipOfTsiA, SessionJobApp.Tsi("TSI-A").IPAddress);
                Assert.Equal(first, Session.Filename);
                Assert.DoesNotContain(app.Dialogs.Shown, s => s.StartsWith("frmDuplicateDialog"));
            }
        }

        // File > Import asks for the DA device name, reads the legacy TSC file on a worker
        // thread behind the progress dialog and maps it into a new unsaved session.
        [Fact]
        public void ImportTsc_MapsTheFileIntoANewUnsavedSession()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string file = app.PathOf("site.tsc");
                File.WriteAllLines(file, new[] { "[Total]", "TVar=1", "NVar1=CamLive", "VVar1=1", "[Layout1]", "Name=Studio Wall", "[Layout2]", "Name=Gallery Wall" });
                app.Dialogs.Answer = f => f is frmTSCProgress || (f is frmDADevicName && ClickButton(f, "OKButton"));

                app.ClickAndPick("importToolStripMenuItem", file);

                Assert.True(Tables.monitorWallList.Select(w => w.Name).SequenceEqual(new[] { "Studio Wall", "Gallery Wall" }), "walls: " + string.Join(",", Tables.monitorWallList.Select(w => w.Name)) + "; dialogs: " + app.Dialogs.ShownText);
                Assert.Equal("1", Tables.GetGlobalExpressionFromFilteredTable("CamLive").Expression);
                Assert.True(Session.Modified);
                Assert.Equal(SessionJobApp.Unsaved, Session.Filename);
                // The main window takes input again once the progress dialog has gone (mono's own window state).
                Assert.True((bool)typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("IsEnabled", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke(null, new object[] { app.Form.Handle }));
            }
        }

        // Closing the window with unsaved changes asks to save, then whether to load the
        // session at the next start; answered Yes, the file is written and the registry names it.
        [Fact]
        public void Exit_SavesAndStoresTheSessionForTheNextStart()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string file = app.PathOf("show.tc2");
                app.Form.SetActiveSession(file);
                app.Build(() => SessionJobApp.AddTsi("TSI-A", "1", "127.0.0.1"));
                frmTallySystem.SetModifiedSession(true);
                SessionJobConfig.Set("ShowSaveConfigOnExitPrompt", true);
                SessionJobConfig.Set("ShowSetDefaultConfigOnExitPrompt", true);
                app.Dialogs.MessageBoxAnswer = DialogResult.Yes;
                SessionJobConfig.Set("EnableRegistryWrites", true);
                try
                {
                    app.Form.Close();

                    Assert.Contains(app.Dialogs.Shown, s => s.Contains("Save changes to current session before exiting"));
                    Assert.Contains(app.Dialogs.Shown, s => s.Contains("Load this session on startup"));
                    Assert.Contains("TSI-A", File.ReadAllText(file));
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Gardadex Video\Tally System Console 3.8"))
                        Assert.Equal(file, key.GetValue("StartupSessionFilename"));
                }
                finally
                {
                    SessionJobConfig.Set("StartupSessionFile", "");
                    SessionJobConfig.Call("SaveAppRegistrySettings");
                    SessionJobConfig.Set("EnableRegistryWrites", false);
                }
            }
        }

        // "/ro shared.tc2 -set_tsi_ip:TSI-A,127.0.0.1" merges the file read-only (it does
        // not name the session) and then gives the named TSI the address from the switch.
        [Fact]
        public void CommandLine_ReadOnlyFileAndTsiAddressSwitch()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string shared = app.WriteSessionFile("shared.tc2", "TSI-A", "");
                // What Form1_Load stores for the switch and builds for the file.
                typeof(frmTallySystem).GetField("cmdLineReplaceTSIName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(app.Form, "TSI-A");
                typeof(frmTallySystem).GetField("cmdLineReplaceTSIIP", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(app.Form, "127.0.0.1");
                SessionJobConfig.Set("ReplaceTSIIP", true);
                try
                {
                    app.Form.MergeMultipleSessionsCmdLine(new List<MergeSessionInfo> { new MergeSessionInfo(shared, true, MergeType.ASK_USER) });

                    TSISystem tsi = SessionJobApp.Tsi("TSI-A");
                    Assert.True(tsi != null && tsi.ReadOnly, "TSIs: " + string.Join(",", SessionJobApp.TsiNames()) + "; dialogs: " + app.Dialogs.ShownText);
                    Assert.Equal("127.0.0.1", tsi.IPAddress);
                    Assert.Equal(SessionJobApp.Unsaved, Session.Filename);
                }
                finally
                {
                    SessionJobConfig.Set("ReplaceTSIIP", false);
                }
            }
        }

        // File > Properties edits the session metadata; it is saved and read back.
        [Fact]
        public void SessionProperties_EditedInTheDialog_AreSavedAndReadBack()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string file = app.PathOf("props.tc2");
                app.Form.SetActiveSession(file);
                app.Dialogs.Answer = f =>
                {
                    if (!(f is frmSessionProperties))
                        return false;
                    DataGridView grid = SessionJobDialogs.All(f).OfType<DataGridView>().Single();
                    grid.Rows.Add("lib_name", "Studio A");
                    grid.Rows.Add("lib_notes", "night shift");
                    return ClickButton(f, "OKButton");
                };

                app.Click("propertiesToolStripMenuItem");
                Assert.True(Session.Modified, "dialogs: " + app.Dialogs.ShownText);
                app.Click("saveToolStripMenuItem");

                SessionProperties peeked = new SessionProperties();
                Assert.True(Session.PeekSessionMetadata(file, ref peeked));
                Assert.Equal("Studio A", peeked.name);
                Assert.Equal("night shift", peeked.notes);
                app.Click("newToolStripMenuItem");
                app.ClickAndPick("openToolStripMenuItem", file);
                Assert.True(Session.metadataEntries.Any(e => e.FieldName == "lib_name" && e.Value == "Studio A"), "after reopen; dialogs: " + app.Dialogs.ShownText);
            }
        }

        // Open and merge first peek at the metadata; only a <TallyConsoleApplication> root is a session.
        [Theory]
        [InlineData("TallyConsoleApplication", true)]
        [InlineData("SomeOtherApplication", false)]
        public void PeekSessionMetadata_AcceptsOnlyTheTallyConsoleApplicationRoot(string rootName, bool accepted)
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                Session.AddReplaceSessionMetadata(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_NAME), "Kit"));
                string file = app.PathOf("peek.tc2");
                app.SaveTo(file);
                XDocument doc = XDocument.Load(file);
                doc.Root.Name = rootName;
                doc.Save(file);

                SessionProperties props = new SessionProperties();
                Assert.Equal(accepted, Session.PeekSessionMetadata(file, ref props));
                Assert.Equal(accepted ? "Kit" : null, props.name);
            }
        }

        // Session.BackupSession copies the old file to <name>-yyyyMMdd_hhmmss.tc2 without overwrite,
        // and runs before SaveSession's try block: a backup name already taken (a save in the same
        // second, or 12 hours earlier on the 12-hour clock) must not stop the save.
        [Fact]
        public void Save_WhenTheBackupNameIsAlreadyTaken_StillWritesTheSession()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string file = app.WriteSessionFile("show.tc2", "TSI-OLD", "127.0.0.1");
                app.Form.SetActiveSession(file);
                app.Build(() => SessionJobApp.AddTsi("TSI-NEW", "2", "127.0.0.2"));
                Directory.CreateDirectory(SessionJobConfig.BackupFilesFolder);
                DateTime now = DateTime.Now;
                for (int second = 0; second < 5; second++)
                    File.WriteAllText(Path.Combine(SessionJobConfig.BackupFilesFolder, "show-" + now.AddSeconds(second).ToString("yyyyMMdd_hhmmss") + ".tc2"), "earlier backup");

                Exception thrown = Record.Exception(() => app.Click("saveToolStripMenuItem"));

                Assert.Null(thrown);
                Assert.Contains("TSI-NEW", File.ReadAllText(file));
            }
        }

        // A save that cannot write the file reports it and leaves the session marked modified.
        [Fact]
        public void Save_ToAFolderThatIsGone_ReportsAnIOErrorAndStaysModified()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                app.Form.SetActiveSession(Path.Combine(app.Dir, "gone", "show.tc2"));
                app.Build(() => SessionJobApp.AddTsi("TSI-A", "1", "127.0.0.1"));
                frmTallySystem.SetModifiedSession(true);

                app.Click("saveToolStripMenuItem");

                Assert.Contains(app.Dialogs.Shown, s => s.Contains("IO exception occurred while saving file"));
                Assert.True(Session.Modified);
            }
        }

        // An extension element read without naming it keeps its text under its own name.
        [Fact]
        public void ExtensionElementReadByItsOwnName_KeepsItsText()
        {
            foreach (string reader in new[] { "XMLExtensionHeader", "XMLSourceExtension", "XmlUmdExtension" })
            {
                Type type = typeof(Session).GetNestedType(reader, System.Reflection.BindingFlags.NonPublic);
                object element = Activator.CreateInstance(type, new System.Xml.XmlTextReader(new StringReader("<name>CAM 1</name>")));

                type.GetMethod("readElement", Type.EmptyTypes).Invoke(element, null);

                Assert.Equal("CAM 1", type.GetField("name", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(element));
            }
        }

        // What Open/Save As do after a successful load or save: list the file first and rebuild the menu.
        static void AddToRecentFiles(SessionJobApp app, string file)
        {
            SessionJobConfig.Call("MoveMRUItemToTop", file);
            SessionJobConfig.Call("AddMRUItem", file);
            app.Form.RefreshMRUItemsInMenu();
        }

        static void ClickRecentFile(SessionJobApp app, int number)
        {
            ToolStripMenuItem fileMenu = app.Field<ToolStripMenuItem>("fileToolStripMenuItem");
            ToolStripItem entry = fileMenu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text.StartsWith("&" + number + " "));
            entry.PerformClick();
            Application.DoEvents();
        }

        static bool ClickButton(Form form, string buttonField)
        {
            Button button = (Button)form.GetType().GetField(buttonField, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
            button.PerformClick();
            return true;
        }
    }
}

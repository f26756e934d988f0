using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem
    {
        /// <summary>
        /// Designer part for the menus: the main menu bar with its drop-downs, the context menus,
        /// the non-visual components (file dialogs, print preview, tool tip, image list) and the
        /// event subscriptions of all of these. The main menu is not added to the form here; the
        /// layout part places it. Every item gets its field name as Name, because a custom
        /// interface file hides menu items by that name (LoadCustomInterfaceFile).
        /// </summary>
        private void InitializeMenus()
        {
            this.mainMenu = new System.Windows.Forms.MenuStrip();

            // File
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFromTsiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openCurrentRemoteConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openBackupToolStripMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.openFromFTPBackupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openLocalBackupFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mergeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mergeAsReadOnlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mergeLibrariesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importRouterConfigurationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripReomoteSession_Separator = new System.Windows.Forms.ToolStripSeparator();
            this.saveAsRemoteSessiontoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SaveAndRebootToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.connectTSIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendTSIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectiveSendTSIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.validateConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            // Edit
            this.editStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.currentCellToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            // Insert
            this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.columnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.replicatedRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nReplicatedRowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.usingCommandWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            // View
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.navigateToLeftControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.navigateToRightControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.navigateToUpperControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.navigateToLowerControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            // Tools
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.directSendToUMDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearTSIBackupDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.backupSessionToTSIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editTSIListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.getTSIPasswordsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectConfigDirectOnTSITSMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.backUpFromTSI4000ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreToTSI4000ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tallyProcessorControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRestart = new System.Windows.Forms.ToolStripMenuItem();
            this.clusterActiveTSIsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unClusterActiveTSIsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UpdateTsiRedisMode_MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.installTSICertificatesForDashBoardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateTSICertificatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            // Management
            this.managementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.customizeInterfaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            // Help
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.wizardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.licenseActivationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licensesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            // Context menus
            this.inOutContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.RenameInOutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dropTargetMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.assignAsParametersToThisRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.assignAsSingleParameterToEveryRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.layoutContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uMDToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.NoDisplayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DisplaySingle4x3MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DisplayDual4x3MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DisplayTriple4x3MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.Display16x9MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DisplayQuad16x9MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.displayUnitContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.displayNameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.displayTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noneDisplayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.singleDisplayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dualDisplayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tripleDisplayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.single16x9DisplayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quad16x9DisplayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tallyPositionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboveDisplayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.belowDisplayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tallySizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.normalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.largerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.largestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.customToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.setCustomFontSizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.unassignUMDMonitorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteUMDMonitorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RCPButtonContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.assignRCPControlRoomButton = new System.Windows.Forms.ToolStripMenuItem();
            this.assignRCPCameraButton = new System.Windows.Forms.ToolStripMenuItem();
            this.contMenuFuncKeys = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContMenuItemAssignKey = new System.Windows.Forms.ToolStripMenuItem();
            this.ContMenuItemUnassignKey = new System.Windows.Forms.ToolStripMenuItem();

            // Non-visual components
            this.importDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveDialog = new System.Windows.Forms.SaveFileDialog();
            this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();
            this.buttonToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.IOImageList = new System.Windows.Forms.ImageList(this.components);

            this.mainMenu.SuspendLayout();
            this.inOutContextMenu.SuspendLayout();
            this.dropTargetMenu.SuspendLayout();
            this.layoutContextMenu.SuspendLayout();
            this.displayUnitContextMenu.SuspendLayout();
            this.RCPButtonContextMenu.SuspendLayout();
            this.contMenuFuncKeys.SuspendLayout();

            //
            // mainMenu
            //
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editStripMenuItem,
            this.insertToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.managementToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(1280, 24);
            this.mainMenu.TabIndex = 0;
            this.mainMenu.Text = "mainMenu";

            InitializeFileMenu();
            InitializeEditInsertViewMenus();
            InitializeToolsManagementHelpMenus();
            InitializeContextMenus();
            InitializeMenuComponents();
            InitializeMenuEvents();

            this.MainMenuStrip = this.mainMenu;

            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.inOutContextMenu.ResumeLayout(false);
            this.dropTargetMenu.ResumeLayout(false);
            this.layoutContextMenu.ResumeLayout(false);
            this.displayUnitContextMenu.ResumeLayout(false);
            this.RCPButtonContextMenu.ResumeLayout(false);
            this.contMenuFuncKeys.ResumeLayout(false);
        }

        /// <summary>
        /// File menu. The separator toolStripMenuItem2 and Exit must stay the last two items:
        /// RefreshMRUItemsInMenu inserts the recently used files just above them.
        /// </summary>
        private void InitializeFileMenu()
        {
            //
            // fileToolStripMenuItem
            //
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.toolStripSeparator1,
            this.openToolStripMenuItem,
            this.openFromTsiToolStripMenuItem,
            this.openCurrentRemoteConfigurationToolStripMenuItem,
            this.openBackupToolStripMenu,
            this.openFromFTPBackupToolStripMenuItem,
            this.openLocalBackupFileToolStripMenuItem,
            this.toolStripSeparator3,
            this.mergeToolStripMenuItem,
            this.mergeAsReadOnlyToolStripMenuItem,
            this.mergeLibrariesToolStripMenuItem,
            this.importToolStripMenuItem,
            this.importRouterConfigurationsToolStripMenuItem,
            this.toolStripSeparator2,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.toolStripReomoteSession_Separator,
            this.saveAsRemoteSessiontoolStripMenuItem,
            this.SaveAndRebootToolStripMenuItem,
            this.toolStripSeparator4,
            this.connectTSIMenuItem,
            this.sendTSIMenuItem,
            this.selectiveSendTSIMenuItem,
            this.toolStripMenuItem10,
            this.validateConfigurationToolStripMenuItem,
            this.propertiesToolStripMenuItem,
            this.toolStripMenuItem2,
            this.exitToolStripMenuItem});
            // The drop-down gets the dark background in InitValues, so its items are drawn white.
            this.fileToolStripMenuItem.DropDown.ForeColor = System.Drawing.Color.White;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            //
            // newToolStripMenuItem
            //
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Text = "&New";
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            //
            // openToolStripMenuItem
            //
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Text = "&Open...";
            //
            // openFromTsiToolStripMenuItem
            // Shown only in TSI database (Redis) mode, see ControlRedisFeatures.
            //
            this.openFromTsiToolStripMenuItem.Name = "openFromTsiToolStripMenuItem";
            this.openFromTsiToolStripMenuItem.Text = "Open From &TSI...";
            this.openFromTsiToolStripMenuItem.Visible = false;
            //
            // openCurrentRemoteConfigurationToolStripMenuItem
            //
            this.openCurrentRemoteConfigurationToolStripMenuItem.Name = "openCurrentRemoteConfigurationToolStripMenuItem";
            this.openCurrentRemoteConfigurationToolStripMenuItem.Text = "Open &Current Remote Configuration";
            this.openCurrentRemoteConfigurationToolStripMenuItem.Visible = false;
            //
            // openBackupToolStripMenu
            //
            this.openBackupToolStripMenu.Name = "openBackupToolStripMenu";
            this.openBackupToolStripMenu.Text = "Open &Backup...";
            //
            // openFromFTPBackupToolStripMenuItem
            //
            this.openFromFTPBackupToolStripMenuItem.Name = "openFromFTPBackupToolStripMenuItem";
            this.openFromFTPBackupToolStripMenuItem.Text = "Open Backup On TSI...";
            //
            // openLocalBackupFileToolStripMenuItem
            //
            this.openLocalBackupFileToolStripMenuItem.Name = "openLocalBackupFileToolStripMenuItem";
            this.openLocalBackupFileToolStripMenuItem.Text = "Open &Downloaded Backup File...";
            //
            // toolStripSeparator3
            //
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            //
            // mergeToolStripMenuItem
            //
            this.mergeToolStripMenuItem.Name = "mergeToolStripMenuItem";
            this.mergeToolStripMenuItem.Text = "&Merge...";
            //
            // mergeAsReadOnlyToolStripMenuItem
            //
            this.mergeAsReadOnlyToolStripMenuItem.Name = "mergeAsReadOnlyToolStripMenuItem";
            this.mergeAsReadOnlyToolStripMenuItem.Text = "Merge As &Read-Only...";
            //
            // mergeLibrariesToolStripMenuItem
            //
            this.mergeLibrariesToolStripMenuItem.Name = "mergeLibrariesToolStripMenuItem";
            this.mergeLibrariesToolStripMenuItem.Text = "Merge &Libraries...";
            //
            // importToolStripMenuItem
            //
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.Text = "&Import...";
            //
            // importRouterConfigurationsToolStripMenuItem
            //
            this.importRouterConfigurationsToolStripMenuItem.Name = "importRouterConfigurationsToolStripMenuItem";
            this.importRouterConfigurationsToolStripMenuItem.Text = "Import Router Configurations";
            //
            // toolStripSeparator2
            //
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            //
            // saveToolStripMenuItem
            //
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Text = "&Save";
            //
            // saveAsToolStripMenuItem
            //
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Text = "Save &As...";
            //
            // toolStripReomoteSession_Separator
            // This separator and the two remote-session items are shown by
            // UpdateFileMenuItemState only in TSI database (Redis) mode.
            //
            this.toolStripReomoteSession_Separator.Name = "toolStripReomoteSession_Separator";
            this.toolStripReomoteSession_Separator.Visible = false;
            //
            // saveAsRemoteSessiontoolStripMenuItem
            //
            this.saveAsRemoteSessiontoolStripMenuItem.Name = "saveAsRemoteSessiontoolStripMenuItem";
            this.saveAsRemoteSessiontoolStripMenuItem.Text = "Save As &Remote Session...";
            this.saveAsRemoteSessiontoolStripMenuItem.Visible = false;
            //
            // SaveAndRebootToolStripMenuItem
            //
            this.SaveAndRebootToolStripMenuItem.Name = "SaveAndRebootToolStripMenuItem";
            this.SaveAndRebootToolStripMenuItem.Text = "Save and &Restart System";
            this.SaveAndRebootToolStripMenuItem.Visible = false;
            //
            // toolStripSeparator4
            //
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            //
            // connectTSIMenuItem
            // UpdateConnectionMenu switches the text and the shortcut between Connect (Ctrl+K)
            // and Disconnect (Ctrl+D).
            //
            this.connectTSIMenuItem.Name = "connectTSIMenuItem";
            this.connectTSIMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.K)));
            this.connectTSIMenuItem.Text = "&Connect to TSI System(s)";
            //
            // sendTSIMenuItem
            //
            this.sendTSIMenuItem.Name = "sendTSIMenuItem";
            this.sendTSIMenuItem.Text = "&Update TSI Configuration";
            //
            // selectiveSendTSIMenuItem
            //
            this.selectiveSendTSIMenuItem.Name = "selectiveSendTSIMenuItem";
            this.selectiveSendTSIMenuItem.Text = "Update Se&lected TSI Configuration...";
            //
            // toolStripMenuItem10
            //
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            //
            // validateConfigurationToolStripMenuItem
            //
            this.validateConfigurationToolStripMenuItem.Name = "validateConfigurationToolStripMenuItem";
            this.validateConfigurationToolStripMenuItem.Text = "&Validate Configuration";
            //
            // propertiesToolStripMenuItem
            //
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Text = "&Properties...";
            //
            // toolStripMenuItem2
            //
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            //
            // exitToolStripMenuItem
            //
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
        }

        /// <summary>
        /// Edit, Insert and View menus. The grid keys shown next to the Edit and Insert items are
        /// handled by DynamicTableGridView.ProcessCmdKey while a grid has the focus, so they are
        /// display strings only; as real shortcuts they would also fire from text boxes.
        /// UpdateEditMenu and UpdateViewMenu set the Enabled state of these items.
        /// </summary>
        private void InitializeEditInsertViewMenus()
        {
            //
            // editStripMenuItem
            //
            this.editStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.currentCellToolStripMenuItem,
            this.toolStripMenuItem8,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.removeRowToolStripMenuItem,
            this.removeColumnToolStripMenuItem,
            this.toolStripMenuItem6,
            this.selectAllToolStripMenuItem});
            this.editStripMenuItem.DropDown.ForeColor = System.Drawing.Color.White;
            this.editStripMenuItem.Name = "editStripMenuItem";
            this.editStripMenuItem.Text = "&Edit";
            //
            // currentCellToolStripMenuItem
            //
            this.currentCellToolStripMenuItem.Name = "currentCellToolStripMenuItem";
            this.currentCellToolStripMenuItem.ShortcutKeyDisplayString = "F2";
            this.currentCellToolStripMenuItem.Text = "C&ell";
            //
            // toolStripMenuItem8
            //
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            //
            // copyToolStripMenuItem
            //
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+C";
            this.copyToolStripMenuItem.Text = "&Copy";
            //
            // pasteToolStripMenuItem
            //
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+V";
            this.pasteToolStripMenuItem.Text = "&Paste";
            //
            // removeRowToolStripMenuItem
            //
            this.removeRowToolStripMenuItem.Name = "removeRowToolStripMenuItem";
            this.removeRowToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Del";
            this.removeRowToolStripMenuItem.Text = "Remove &Row";
            //
            // removeColumnToolStripMenuItem
            //
            this.removeColumnToolStripMenuItem.Name = "removeColumnToolStripMenuItem";
            this.removeColumnToolStripMenuItem.Text = "Remove C&olumn";
            //
            // toolStripMenuItem6
            //
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            //
            // selectAllToolStripMenuItem
            //
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.Text = "Select &All";
            //
            // insertToolStripMenuItem
            //
            this.insertToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rowsToolStripMenuItem,
            this.columnsToolStripMenuItem,
            this.toolStripMenuItem7,
            this.replicatedRowToolStripMenuItem,
            this.nReplicatedRowsToolStripMenuItem,
            this.usingCommandWindowToolStripMenuItem});
            this.insertToolStripMenuItem.DropDown.ForeColor = System.Drawing.Color.White;
            this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
            this.insertToolStripMenuItem.Text = "&Insert";
            //
            // rowsToolStripMenuItem
            //
            this.rowsToolStripMenuItem.Name = "rowsToolStripMenuItem";
            this.rowsToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Ins";
            this.rowsToolStripMenuItem.Text = "&Row";
            //
            // columnsToolStripMenuItem
            //
            this.columnsToolStripMenuItem.Name = "columnsToolStripMenuItem";
            this.columnsToolStripMenuItem.Text = "&Column...";
            //
            // toolStripMenuItem7
            //
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            //
            // replicatedRowToolStripMenuItem
            //
            this.replicatedRowToolStripMenuItem.Name = "replicatedRowToolStripMenuItem";
            this.replicatedRowToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Enter";
            this.replicatedRowToolStripMenuItem.Text = "R&eplicated Row";
            //
            // nReplicatedRowsToolStripMenuItem
            //
            this.nReplicatedRowsToolStripMenuItem.Name = "nReplicatedRowsToolStripMenuItem";
            this.nReplicatedRowsToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Shift+Enter";
            this.nReplicatedRowsToolStripMenuItem.Text = "Replicated Rows (&n) Times...";
            //
            // usingCommandWindowToolStripMenuItem
            //
            this.usingCommandWindowToolStripMenuItem.Name = "usingCommandWindowToolStripMenuItem";
            this.usingCommandWindowToolStripMenuItem.ShortcutKeyDisplayString = "F1";
            this.usingCommandWindowToolStripMenuItem.Text = "Use Command &Window...";
            //
            // viewToolStripMenuItem
            //
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.navigateToLeftControlToolStripMenuItem,
            this.navigateToRightControlToolStripMenuItem,
            this.navigateToUpperControlToolStripMenuItem,
            this.navigateToLowerControlToolStripMenuItem});
            this.viewToolStripMenuItem.DropDown.ForeColor = System.Drawing.Color.White;
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Text = "&View";
            //
            // navigateToLeftControlToolStripMenuItem
            // Alt+arrow keys move the focus between the tree tabs, the trees and the grid (see
            // areaSelectionTab_KeyDown). UpdateViewMenu enables only the moves that apply to the
            // focused control, so a disabled item leaves the key to that control.
            //
            this.navigateToLeftControlToolStripMenuItem.Name = "navigateToLeftControlToolStripMenuItem";
            this.navigateToLeftControlToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Left)));
            this.navigateToLeftControlToolStripMenuItem.Text = "Navigate to &Left Control";
            //
            // navigateToRightControlToolStripMenuItem
            //
            this.navigateToRightControlToolStripMenuItem.Name = "navigateToRightControlToolStripMenuItem";
            this.navigateToRightControlToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Right)));
            this.navigateToRightControlToolStripMenuItem.Text = "Navigate to &Right Control";
            //
            // navigateToUpperControlToolStripMenuItem
            //
            this.navigateToUpperControlToolStripMenuItem.Name = "navigateToUpperControlToolStripMenuItem";
            this.navigateToUpperControlToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Up)));
            this.navigateToUpperControlToolStripMenuItem.Text = "Navigate to &Upper Control";
            //
            // navigateToLowerControlToolStripMenuItem
            //
            this.navigateToLowerControlToolStripMenuItem.Name = "navigateToLowerControlToolStripMenuItem";
            this.navigateToLowerControlToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Down)));
            this.navigateToLowerControlToolStripMenuItem.Text = "Navigate to L&ower Control";
        }

        /// <summary>
        /// Tools, Management and Help menus. Form1_Load shows Test, Set Up TSI Passwords and
        /// Install TSI Certificates according to the configuration; hardwareTree_MouseClick shows
        /// the cluster and Redis-mode items while the TSI systems node is selected; the Wizards
        /// sub-menu is filled in Form1_Load from the wizard files.
        /// </summary>
        private void InitializeToolsManagementHelpMenus()
        {
            System.Windows.Forms.ToolStripSeparator toolsTsiSeparator = new System.Windows.Forms.ToolStripSeparator();
            System.Windows.Forms.ToolStripSeparator toolsControlSeparator = new System.Windows.Forms.ToolStripSeparator();
            //
            // toolsToolStripMenuItem
            //
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.directSendToUMDToolStripMenuItem,
            this.clearTSIBackupDirectoryToolStripMenuItem,
            this.backupSessionToTSIToolStripMenuItem,
            toolsTsiSeparator,
            this.editTSIListToolStripMenuItem,
            this.getTSIPasswordsToolStripMenuItem,
            this.selectConfigDirectOnTSITSMenuItem,
            this.backUpFromTSI4000ToolStripMenuItem,
            this.restoreToTSI4000ToolStripMenuItem,
            this.installTSICertificatesForDashBoardToolStripMenuItem,
            this.updateTSICertificatesToolStripMenuItem,
            toolsControlSeparator,
            this.tallyProcessorControlToolStripMenuItem,
            this.clusterActiveTSIsToolStripMenuItem,
            this.unClusterActiveTSIsToolStripMenuItem,
            this.UpdateTsiRedisMode_MenuItem,
            this.testToolStripMenuItem});
            this.toolsToolStripMenuItem.DropDown.ForeColor = System.Drawing.Color.White;
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Text = "&Tools";
            //
            // directSendToUMDToolStripMenuItem
            //
            this.directSendToUMDToolStripMenuItem.Name = "directSendToUMDToolStripMenuItem";
            this.directSendToUMDToolStripMenuItem.Text = "&UMD Direct Entry...";
            //
            // clearTSIBackupDirectoryToolStripMenuItem
            //
            this.clearTSIBackupDirectoryToolStripMenuItem.Name = "clearTSIBackupDirectoryToolStripMenuItem";
            this.clearTSIBackupDirectoryToolStripMenuItem.Text = "&Clear TSI Backup Directory";
            //
            // backupSessionToTSIToolStripMenuItem
            // Visible only with the developer backup switch (ShowBackupSessionToTSIToolStripMenuItem).
            //
            this.backupSessionToTSIToolStripMenuItem.Name = "backupSessionToTSIToolStripMenuItem";
            this.backupSessionToTSIToolStripMenuItem.Text = "&Backup Session to TSI";
            this.backupSessionToTSIToolStripMenuItem.Visible = false;
            //
            // toolsTsiSeparator
            //
            toolsTsiSeparator.Name = "toolsTsiSeparator";
            //
            // editTSIListToolStripMenuItem
            //
            this.editTSIListToolStripMenuItem.Name = "editTSIListToolStripMenuItem";
            this.editTSIListToolStripMenuItem.Text = "&Edit TSI List...";
            //
            // getTSIPasswordsToolStripMenuItem
            //
            this.getTSIPasswordsToolStripMenuItem.Name = "getTSIPasswordsToolStripMenuItem";
            this.getTSIPasswordsToolStripMenuItem.Text = "Set Up TSI &Passwords...";
            this.getTSIPasswordsToolStripMenuItem.Visible = false;
            //
            // selectConfigDirectOnTSITSMenuItem
            //
            this.selectConfigDirectOnTSITSMenuItem.Name = "selectConfigDirectOnTSITSMenuItem";
            this.selectConfigDirectOnTSITSMenuItem.Text = "Select Config &Directory On TSI...";
            //
            // backUpFromTSI4000ToolStripMenuItem
            //
            this.backUpFromTSI4000ToolStripMenuItem.Name = "backUpFromTSI4000ToolStripMenuItem";
            this.backUpFromTSI4000ToolStripMenuItem.Text = "Back Up From TSI-4000s";
            //
            // restoreToTSI4000ToolStripMenuItem
            //
            this.restoreToTSI4000ToolStripMenuItem.Name = "restoreToTSI4000ToolStripMenuItem";
            this.restoreToTSI4000ToolStripMenuItem.Text = "Restore To TSI-4000s";
            //
            // installTSICertificatesForDashBoardToolStripMenuItem
            //
            this.installTSICertificatesForDashBoardToolStripMenuItem.Name = "installTSICertificatesForDashBoardToolStripMenuItem";
            this.installTSICertificatesForDashBoardToolStripMenuItem.Text = "Install TSI Certificates for Dashboard";
            this.installTSICertificatesForDashBoardToolStripMenuItem.Visible = false;
            //
            // updateTSICertificatesToolStripMenuItem
            // No handler exists for this item in the project, so it stays disabled.
            //
            this.updateTSICertificatesToolStripMenuItem.Enabled = false;
            this.updateTSICertificatesToolStripMenuItem.Name = "updateTSICertificatesToolStripMenuItem";
            this.updateTSICertificatesToolStripMenuItem.Text = "Update TSI Certificates";
            //
            // toolsControlSeparator
            //
            toolsControlSeparator.Name = "toolsControlSeparator";
            //
            // tallyProcessorControlToolStripMenuItem
            // No handler exists for this item or its Restart entry in the project, so both stay
            // disabled.
            //
            this.tallyProcessorControlToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemRestart});
            this.tallyProcessorControlToolStripMenuItem.Enabled = false;
            this.tallyProcessorControlToolStripMenuItem.Name = "tallyProcessorControlToolStripMenuItem";
            this.tallyProcessorControlToolStripMenuItem.Text = "Tally Processor Control";
            //
            // toolStripMenuItemRestart
            //
            this.toolStripMenuItemRestart.Enabled = false;
            this.toolStripMenuItemRestart.Name = "toolStripMenuItemRestart";
            this.toolStripMenuItemRestart.Text = "Restart";
            //
            // clusterActiveTSIsToolStripMenuItem
            //
            this.clusterActiveTSIsToolStripMenuItem.Enabled = false;
            this.clusterActiveTSIsToolStripMenuItem.Name = "clusterActiveTSIsToolStripMenuItem";
            this.clusterActiveTSIsToolStripMenuItem.Text = "Cluster Active TSI-4000s...";
            this.clusterActiveTSIsToolStripMenuItem.Visible = false;
            //
            // unClusterActiveTSIsToolStripMenuItem
            //
            this.unClusterActiveTSIsToolStripMenuItem.Enabled = false;
            this.unClusterActiveTSIsToolStripMenuItem.Name = "unClusterActiveTSIsToolStripMenuItem";
            this.unClusterActiveTSIsToolStripMenuItem.Text = "Uncluster Active TSI-4000s...";
            this.unClusterActiveTSIsToolStripMenuItem.Visible = false;
            //
            // UpdateTsiRedisMode_MenuItem
            //
            this.UpdateTsiRedisMode_MenuItem.Enabled = false;
            this.UpdateTsiRedisMode_MenuItem.Name = "UpdateTsiRedisMode_MenuItem";
            this.UpdateTsiRedisMode_MenuItem.Text = "Update TSI Redis Mode...";
            this.UpdateTsiRedisMode_MenuItem.Visible = false;
            //
            // testToolStripMenuItem
            //
            this.testToolStripMenuItem.Name = "testToolStripMenuItem";
            this.testToolStripMenuItem.Text = "Test";
            this.testToolStripMenuItem.Visible = false;
            //
            // managementToolStripMenuItem
            //
            this.managementToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.customizeInterfaceToolStripMenuItem,
            this.configurationToolStripMenuItem});
            this.managementToolStripMenuItem.DropDown.ForeColor = System.Drawing.Color.White;
            this.managementToolStripMenuItem.Name = "managementToolStripMenuItem";
            this.managementToolStripMenuItem.Text = "&Management";
            //
            // customizeInterfaceToolStripMenuItem
            //
            this.customizeInterfaceToolStripMenuItem.Name = "customizeInterfaceToolStripMenuItem";
            this.customizeInterfaceToolStripMenuItem.Text = "Customize &Interface...";
            //
            // configurationToolStripMenuItem
            //
            this.configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
            this.configurationToolStripMenuItem.Text = "&Configuration...";
            //
            // helpToolStripMenuItem
            //
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpMenuItem,
            this.wizardToolStripMenuItem,
            this.toolStripMenuItem4,
            this.licenseActivationMenuItem,
            this.licensesToolStripMenuItem,
            this.toolStripMenuItem5,
            this.aboutMenuItem});
            this.helpToolStripMenuItem.DropDown.ForeColor = System.Drawing.Color.White;
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "&Help";
            //
            // helpMenuItem
            //
            this.helpMenuItem.Name = "helpMenuItem";
            this.helpMenuItem.Text = "Tally System Console 3.8 &Help";
            //
            // wizardToolStripMenuItem
            //
            this.wizardToolStripMenuItem.Name = "wizardToolStripMenuItem";
            this.wizardToolStripMenuItem.Text = "&Wizards";
            //
            // toolStripMenuItem4
            //
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            //
            // licenseActivationMenuItem
            //
            this.licenseActivationMenuItem.Name = "licenseActivationMenuItem";
            this.licenseActivationMenuItem.Text = "TSI License &Activation...";
            //
            // licensesToolStripMenuItem
            //
            this.licensesToolStripMenuItem.Name = "licensesToolStripMenuItem";
            this.licensesToolStripMenuItem.Text = "&Licenses...";
            //
            // toolStripMenuItem5
            //
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            //
            // aboutMenuItem
            //
            this.aboutMenuItem.Name = "aboutMenuItem";
            this.aboutMenuItem.Text = "A&bout...";
        }

        /// <summary>
        /// Context menus. dropTargetMenu is shown by the grid drag-drop code, layoutContextMenu and
        /// displayUnitContextMenu by monitorWallControl_MouseClick, contMenuFuncKeys on the F5 to
        /// F10 buttons. The SolleNex-16 entries have handlers but no fields, so they are local
        /// items and are wired here.
        /// </summary>
        private void InitializeContextMenus()
        {
            System.Windows.Forms.ToolStripMenuItem DisplaySingleSolleNex16MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.ToolStripMenuItem singleSolleNex16DisplayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            //
            // inOutContextMenu
            //
            this.inOutContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.RenameInOutMenuItem});
            this.inOutContextMenu.Name = "inOutContextMenu";
            //
            // RenameInOutMenuItem
            //
            this.RenameInOutMenuItem.Name = "RenameInOutMenuItem";
            this.RenameInOutMenuItem.Text = "&Rename";
            //
            // dropTargetMenu
            //
            this.dropTargetMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.assignAsParametersToThisRowToolStripMenuItem,
            this.assignAsSingleParameterToEveryRowToolStripMenuItem});
            this.dropTargetMenu.Name = "dropTargetMenu";
            //
            // assignAsParametersToThisRowToolStripMenuItem
            //
            this.assignAsParametersToThisRowToolStripMenuItem.Name = "assignAsParametersToThisRowToolStripMenuItem";
            this.assignAsParametersToThisRowToolStripMenuItem.Text = "Assign as &parameters to this row";
            //
            // assignAsSingleParameterToEveryRowToolStripMenuItem
            //
            this.assignAsSingleParameterToEveryRowToolStripMenuItem.Name = "assignAsSingleParameterToEveryRowToolStripMenuItem";
            this.assignAsSingleParameterToEveryRowToolStripMenuItem.Text = "Assign as &single parameter to every row";
            //
            // layoutContextMenu
            //
            this.layoutContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem});
            this.layoutContextMenu.Name = "layoutContextMenu";
            //
            // addToolStripMenuItem
            //
            this.addToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uMDToolStripMenuItem1});
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Text = "&Add";
            //
            // uMDToolStripMenuItem1
            //
            this.uMDToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NoDisplayMenuItem,
            this.DisplaySingle4x3MenuItem,
            this.DisplayDual4x3MenuItem,
            this.DisplayTriple4x3MenuItem,
            this.Display16x9MenuItem,
            this.DisplayQuad16x9MenuItem,
            DisplaySingleSolleNex16MenuItem});
            this.uMDToolStripMenuItem1.Name = "uMDToolStripMenuItem1";
            this.uMDToolStripMenuItem1.Text = "&UMD";
            //
            // NoDisplayMenuItem
            //
            this.NoDisplayMenuItem.Name = "NoDisplayMenuItem";
            this.NoDisplayMenuItem.Text = "&No Display";
            //
            // DisplaySingle4x3MenuItem
            //
            this.DisplaySingle4x3MenuItem.Name = "DisplaySingle4x3MenuItem";
            this.DisplaySingle4x3MenuItem.Text = "&Single 4x3";
            //
            // DisplayDual4x3MenuItem
            //
            this.DisplayDual4x3MenuItem.Name = "DisplayDual4x3MenuItem";
            this.DisplayDual4x3MenuItem.Text = "&Dual 4x3";
            //
            // DisplayTriple4x3MenuItem
            //
            this.DisplayTriple4x3MenuItem.Name = "DisplayTriple4x3MenuItem";
            this.DisplayTriple4x3MenuItem.Text = "&Triple 4x3";
            //
            // Display16x9MenuItem
            //
            this.Display16x9MenuItem.Name = "Display16x9MenuItem";
            this.Display16x9MenuItem.Text = "Single &16x9";
            //
            // DisplayQuad16x9MenuItem
            //
            this.DisplayQuad16x9MenuItem.Name = "DisplayQuad16x9MenuItem";
            this.DisplayQuad16x9MenuItem.Text = "&Quad 16x9";
            //
            // DisplaySingleSolleNex16MenuItem
            //
            DisplaySingleSolleNex16MenuItem.Name = "DisplaySingleSolleNex16MenuItem";
            DisplaySingleSolleNex16MenuItem.Text = "SolleNex-16 4x3";
            DisplaySingleSolleNex16MenuItem.Click += new System.EventHandler(this.DisplaySingleSolleNex16MenuItem_Click);
            //
            // displayUnitContextMenu
            //
            this.displayUnitContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.displayNameMenuItem,
            this.toolStripMenuItem1,
            this.displayTypeToolStripMenuItem,
            this.tallyPositionToolStripMenuItem,
            this.tallySizeToolStripMenuItem,
            this.toolStripMenuItem3,
            this.unassignUMDMonitorMenuItem,
            this.deleteUMDMonitorMenuItem});
            this.displayUnitContextMenu.Name = "displayUnitContextMenu";
            //
            // displayNameMenuItem
            // Caption only: monitorWallControl_MouseClick writes the assigned UMD name here.
            //
            this.displayNameMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.displayNameMenuItem.Name = "displayNameMenuItem";
            this.displayNameMenuItem.Text = "< Not assigned >";
            //
            // toolStripMenuItem1
            //
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            //
            // displayTypeToolStripMenuItem
            //
            this.displayTypeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.noneDisplayMenuItem,
            this.singleDisplayMenuItem,
            this.dualDisplayMenuItem,
            this.tripleDisplayMenuItem,
            this.single16x9DisplayMenuItem,
            this.quad16x9DisplayMenuItem,
            singleSolleNex16DisplayMenuItem});
            this.displayTypeToolStripMenuItem.Name = "displayTypeToolStripMenuItem";
            this.displayTypeToolStripMenuItem.Text = "Display &Type";
            //
            // noneDisplayMenuItem
            //
            this.noneDisplayMenuItem.Name = "noneDisplayMenuItem";
            this.noneDisplayMenuItem.Text = "&No Display";
            //
            // singleDisplayMenuItem
            //
            this.singleDisplayMenuItem.Name = "singleDisplayMenuItem";
            this.singleDisplayMenuItem.Text = "&Single 4x3";
            //
            // dualDisplayMenuItem
            //
            this.dualDisplayMenuItem.Name = "dualDisplayMenuItem";
            this.dualDisplayMenuItem.Text = "&Dual 4x3";
            //
            // tripleDisplayMenuItem
            //
            this.tripleDisplayMenuItem.Name = "tripleDisplayMenuItem";
            this.tripleDisplayMenuItem.Text = "&Triple 4x3";
            //
            // single16x9DisplayMenuItem
            //
            this.single16x9DisplayMenuItem.Name = "single16x9DisplayMenuItem";
            this.single16x9DisplayMenuItem.Text = "Single &16x9";
            //
            // quad16x9DisplayMenuItem
            //
            this.quad16x9DisplayMenuItem.Name = "quad16x9DisplayMenuItem";
            this.quad16x9DisplayMenuItem.Text = "&Quad 16x9";
            //
            // singleSolleNex16DisplayMenuItem
            //
            singleSolleNex16DisplayMenuItem.Name = "singleSolleNex16DisplayMenuItem";
            singleSolleNex16DisplayMenuItem.Text = "SolleNex-16 4x3";
            singleSolleNex16DisplayMenuItem.Click += new System.EventHandler(this.singleSolleNex16DisplayMenuItem_Click);
            //
            // tallyPositionToolStripMenuItem
            //
            this.tallyPositionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboveDisplayMenuItem,
            this.belowDisplayMenuItem});
            this.tallyPositionToolStripMenuItem.Name = "tallyPositionToolStripMenuItem";
            this.tallyPositionToolStripMenuItem.Text = "Tally &Position";
            //
            // aboveDisplayMenuItem
            //
            this.aboveDisplayMenuItem.Name = "aboveDisplayMenuItem";
            this.aboveDisplayMenuItem.Text = "&Above Display";
            //
            // belowDisplayMenuItem
            //
            this.belowDisplayMenuItem.Name = "belowDisplayMenuItem";
            this.belowDisplayMenuItem.Text = "&Below Display";
            //
            // tallySizeToolStripMenuItem
            //
            this.tallySizeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.normalToolStripMenuItem,
            this.largerToolStripMenuItem,
            this.largestToolStripMenuItem,
            this.customToolStripMenuItem,
            this.toolStripMenuItem9,
            this.setCustomFontSizeToolStripMenuItem});
            this.tallySizeToolStripMenuItem.Name = "tallySizeToolStripMenuItem";
            this.tallySizeToolStripMenuItem.Text = "Tally &Size";
            //
            // normalToolStripMenuItem
            //
            this.normalToolStripMenuItem.Name = "normalToolStripMenuItem";
            this.normalToolStripMenuItem.Text = "&Normal";
            //
            // largerToolStripMenuItem
            //
            this.largerToolStripMenuItem.Name = "largerToolStripMenuItem";
            this.largerToolStripMenuItem.Text = "&Larger";
            //
            // largestToolStripMenuItem
            //
            this.largestToolStripMenuItem.Name = "largestToolStripMenuItem";
            this.largestToolStripMenuItem.Text = "Lar&gest";
            //
            // customToolStripMenuItem
            // Stands for TallySize.ENTIRE_DISPLAY; the font size itself is set with the item below.
            //
            this.customToolStripMenuItem.Name = "customToolStripMenuItem";
            this.customToolStripMenuItem.Text = "&Custom";
            //
            // toolStripMenuItem9
            //
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            //
            // setCustomFontSizeToolStripMenuItem
            //
            this.setCustomFontSizeToolStripMenuItem.Name = "setCustomFontSizeToolStripMenuItem";
            this.setCustomFontSizeToolStripMenuItem.Text = "Set Custom &Font Size...";
            //
            // toolStripMenuItem3
            //
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            //
            // unassignUMDMonitorMenuItem
            //
            this.unassignUMDMonitorMenuItem.Name = "unassignUMDMonitorMenuItem";
            this.unassignUMDMonitorMenuItem.Text = "&Unassign UMD";
            //
            // deleteUMDMonitorMenuItem
            //
            this.deleteUMDMonitorMenuItem.Name = "deleteUMDMonitorMenuItem";
            this.deleteUMDMonitorMenuItem.Text = "&Delete Display";
            //
            // RCPButtonContextMenu
            //
            this.RCPButtonContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.assignRCPControlRoomButton,
            this.assignRCPCameraButton});
            this.RCPButtonContextMenu.Name = "RCPButtonContextMenu";
            //
            // assignRCPControlRoomButton
            //
            this.assignRCPControlRoomButton.Name = "assignRCPControlRoomButton";
            this.assignRCPControlRoomButton.Text = "Assign &Control Room Button";
            //
            // assignRCPCameraButton
            //
            this.assignRCPCameraButton.Name = "assignRCPCameraButton";
            this.assignRCPCameraButton.Text = "Assign C&amera Button";
            //
            // contMenuFuncKeys
            // The handlers read SourceControl, so this menu belongs on the F5 to F10 buttons
            // (their ContextMenuStrip).
            //
            this.contMenuFuncKeys.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContMenuItemAssignKey,
            this.ContMenuItemUnassignKey});
            this.contMenuFuncKeys.Name = "contMenuFuncKeys";
            //
            // ContMenuItemAssignKey
            //
            this.ContMenuItemAssignKey.Name = "ContMenuItemAssignKey";
            this.ContMenuItemAssignKey.Text = "&Assign Current Table";
            //
            // ContMenuItemUnassignKey
            //
            this.ContMenuItemUnassignKey.Name = "ContMenuItemUnassignKey";
            this.ContMenuItemUnassignKey.Text = "&Unassign";
        }

        /// <summary>
        /// Non-visual components. importDialog picks the older console configuration that
        /// importToolStripMenuItem_Click reads with the TSC reader; saveDialog is the session
        /// Save As dialog (ShowSaveSessionDialog). IOImageList has no images: there is no
        /// resource file for this form, and TreeNode.ImageIndex reads as -1 for an empty list.
        /// </summary>
        private void InitializeMenuComponents()
        {
            //
            // importDialog
            //
            this.importDialog.Filter = "Tally System Console Configuration (*.tsc)|*.tsc|All files (*.*)|*.*";
            this.importDialog.Title = "Import Configuration";
            //
            // saveDialog
            //
            this.saveDialog.DefaultExt = "tc2";
            this.saveDialog.Filter = "Tally Console 3.8 Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";
            this.saveDialog.OverwritePrompt = true;
            this.saveDialog.Title = "Save Session As";
            //
            // printPreviewDialog1
            //
            this.printPreviewDialog1.Name = "printPreviewDialog1";
            this.printPreviewDialog1.Visible = false;
            //
            // IOImageList
            //
            this.IOImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.IOImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.IOImageList.TransparentColor = System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// Event subscriptions for the menu items and context menus. Handlers whose names differ
        /// from their item: aboutToolStripMenuItem_Click (aboutMenuItem),
        /// saveAndRebootToolStripMenuItem_Click (SaveAndRebootToolStripMenuItem),
        /// backUpFromTSI4000_Click / restoreToTSI4000_Click, ClusterActiveTSIs_MentuItem_Clicked /
        /// unClusterActiveTSIs_MentuItem_Clicked and SoftwareTest_Click (testToolStripMenuItem).
        /// insertColumnToolStripMenuItem_Click is not wired: it does the same as
        /// columnsToolStripMenuItem_Click, which already serves Insert > Column.
        /// </summary>
        private void InitializeMenuEvents()
        {
            // Main menu: File
            this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            this.openFromTsiToolStripMenuItem.Click += new System.EventHandler(this.openFromTsiToolStripMenuItem_Click);
            this.openCurrentRemoteConfigurationToolStripMenuItem.Click += new System.EventHandler(this.openCurrentRemoteConfigurationToolStripMenuItem_Click);
            this.openBackupToolStripMenu.Click += new System.EventHandler(this.openBackupToolStripMenu_Click);
            this.openFromFTPBackupToolStripMenuItem.Click += new System.EventHandler(this.openFromFTPBackupToolStripMenuItem_Click);
            this.openLocalBackupFileToolStripMenuItem.Click += new System.EventHandler(this.openLocalBackupFileToolStripMenuItem_Click);
            this.mergeToolStripMenuItem.Click += new System.EventHandler(this.mergeToolStripMenuItem_Click);
            this.mergeAsReadOnlyToolStripMenuItem.Click += new System.EventHandler(this.mergeAsReadOnlyToolStripMenuItem_Click);
            this.mergeLibrariesToolStripMenuItem.Click += new System.EventHandler(this.mergeLibrariesToolStripMenuItem_Click);
            this.importToolStripMenuItem.Click += new System.EventHandler(this.importToolStripMenuItem_Click);
            this.importRouterConfigurationsToolStripMenuItem.Click += new System.EventHandler(this.importRouterConfigurationsToolStripMenuItem_Click);
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            this.saveAsRemoteSessiontoolStripMenuItem.Click += new System.EventHandler(this.saveAsRemoteSessiontoolStripMenuItem_Click);
            this.SaveAndRebootToolStripMenuItem.Click += new System.EventHandler(this.saveAndRebootToolStripMenuItem_Click);
            this.connectTSIMenuItem.Click += new System.EventHandler(this.connectTSIMenuItem_Click);
            this.sendTSIMenuItem.Click += new System.EventHandler(this.sendTSIMenuItem_Click);
            this.selectiveSendTSIMenuItem.Click += new System.EventHandler(this.selectiveSendTSIMenuItem_Click);
            this.validateConfigurationToolStripMenuItem.Click += new System.EventHandler(this.validateConfigurationToolStripMenuItem_Click);
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // Main menu: Edit, Insert, View
            this.currentCellToolStripMenuItem.Click += new System.EventHandler(this.currentCellToolStripMenuItem_Click);
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            this.removeRowToolStripMenuItem.Click += new System.EventHandler(this.removeRowToolStripMenuItem_Click);
            this.removeColumnToolStripMenuItem.Click += new System.EventHandler(this.removeColumnToolStripMenuItem_Click);
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            this.rowsToolStripMenuItem.Click += new System.EventHandler(this.rowsToolStripMenuItem_Click);
            this.columnsToolStripMenuItem.Click += new System.EventHandler(this.columnsToolStripMenuItem_Click);
            this.replicatedRowToolStripMenuItem.Click += new System.EventHandler(this.replicatedRowToolStripMenuItem_Click);
            this.nReplicatedRowsToolStripMenuItem.Click += new System.EventHandler(this.nReplicatedRowsToolStripMenuItem_Click);
            this.usingCommandWindowToolStripMenuItem.Click += new System.EventHandler(this.usingCommandWindowToolStripMenuItem_Click);
            this.navigateToLeftControlToolStripMenuItem.Click += new System.EventHandler(this.navigateToLeftControlToolStripMenuItem_Click);
            this.navigateToRightControlToolStripMenuItem.Click += new System.EventHandler(this.navigateToRightControlToolStripMenuItem_Click);
            this.navigateToUpperControlToolStripMenuItem.Click += new System.EventHandler(this.navigateToUpperControlToolStripMenuItem_Click);
            this.navigateToLowerControlToolStripMenuItem.Click += new System.EventHandler(this.navigateToLowerControlToolStripMenuItem_Click);
            // Main menu: Tools, Management, Help
            this.directSendToUMDToolStripMenuItem.Click += new System.EventHandler(this.directSendToUMDToolStripMenuItem_Click);
            this.clearTSIBackupDirectoryToolStripMenuItem.Click += new System.EventHandler(this.clearTSIBackupDirectoryToolStripMenuItem_Click);
            this.backupSessionToTSIToolStripMenuItem.Click += new System.EventHandler(this.backupSessionToTSIToolStripMenuItem_Click);
            this.editTSIListToolStripMenuItem.Click += new System.EventHandler(this.editTSIListToolStripMenuItem_Click);
            this.getTSIPasswordsToolStripMenuItem.Click += new System.EventHandler(this.getTSIPasswordsToolStripMenuItem_Click);
            this.selectConfigDirectOnTSITSMenuItem.Click += new System.EventHandler(this.selectConfigDirectOnTSITSMenuItem_Click);
            this.backUpFromTSI4000ToolStripMenuItem.Click += new System.EventHandler(this.backUpFromTSI4000_Click);
            this.restoreToTSI4000ToolStripMenuItem.Click += new System.EventHandler(this.restoreToTSI4000_Click);
            this.installTSICertificatesForDashBoardToolStripMenuItem.Click += new System.EventHandler(this.installTSICertificatesForDashBoardToolStripMenuItem_Click);
            this.clusterActiveTSIsToolStripMenuItem.Click += new System.EventHandler(this.ClusterActiveTSIs_MentuItem_Clicked);
            this.unClusterActiveTSIsToolStripMenuItem.Click += new System.EventHandler(this.unClusterActiveTSIs_MentuItem_Clicked);
            this.UpdateTsiRedisMode_MenuItem.Click += new System.EventHandler(this.UpdateTsiRedisMode_MenuItem_Clicked);
            this.testToolStripMenuItem.Click += new System.EventHandler(this.SoftwareTest_Click);
            this.customizeInterfaceToolStripMenuItem.Click += new System.EventHandler(this.customizeInterfaceToolStripMenuItem_Click);
            this.configurationToolStripMenuItem.Click += new System.EventHandler(this.configurationToolStripMenuItem_Click);
            this.helpMenuItem.Click += new System.EventHandler(this.helpMenuItem_Click);
            this.licenseActivationMenuItem.Click += new System.EventHandler(this.licenseActivationMenuItem_Click);
            this.licensesToolStripMenuItem.Click += new System.EventHandler(this.licensesToolStripMenuItem_Click);
            this.aboutMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // Context menus
            this.assignAsParametersToThisRowToolStripMenuItem.Click += new System.EventHandler(this.assignAsParametersToThisRowToolStripMenuItem_Click);
            this.assignAsSingleParameterToEveryRowToolStripMenuItem.Click += new System.EventHandler(this.assignAsSingleParameterToEveryRowToolStripMenuItem_Click);
            this.NoDisplayMenuItem.Click += new System.EventHandler(this.NoDisplayMenuItem_Click);
            this.DisplaySingle4x3MenuItem.Click += new System.EventHandler(this.DisplaySingle4x3MenuItem_Click);
            this.DisplayDual4x3MenuItem.Click += new System.EventHandler(this.DisplayDual4x3MenuItem_Click);
            this.DisplayTriple4x3MenuItem.Click += new System.EventHandler(this.DisplayTriple4x3MenuItem_Click);
            this.Display16x9MenuItem.Click += new System.EventHandler(this.Display16x9MenuItem_Click);
            this.DisplayQuad16x9MenuItem.Click += new System.EventHandler(this.DisplayQuad16x9MenuItem_Click);
            this.noneDisplayMenuItem.Click += new System.EventHandler(this.noneDisplayMenuItem_Click);
            this.singleDisplayMenuItem.Click += new System.EventHandler(this.singleDisplayMenuItem_Click);
            this.dualDisplayMenuItem.Click += new System.EventHandler(this.dualDisplayMenuItem_Click);
            this.tripleDisplayMenuItem.Click += new System.EventHandler(this.tripleDisplayMenuItem_Click);
            this.single16x9DisplayMenuItem.Click += new System.EventHandler(this.single16x9DisplayMenuItem_Click);
            this.quad16x9DisplayMenuItem.Click += new System.EventHandler(this.quad16x9DisplayMenuItem_Click);
            this.aboveDisplayMenuItem.Click += new System.EventHandler(this.aboveDisplayMenuItem_Click);
            this.belowDisplayMenuItem.Click += new System.EventHandler(this.belowDisplayMenuItem_Click);
            this.normalToolStripMenuItem.Click += new System.EventHandler(this.normalToolStripMenuItem_Click);
            this.largerToolStripMenuItem.Click += new System.EventHandler(this.largerToolStripMenuItem_Click);
            this.largestToolStripMenuItem.Click += new System.EventHandler(this.largestToolStripMenuItem_Click);
            this.customToolStripMenuItem.Click += new System.EventHandler(this.customToolStripMenuItem_Click);
            this.setCustomFontSizeToolStripMenuItem.Click += new System.EventHandler(this.setCustomFontSizeToolStripMenuItem_Click);
            this.unassignUMDMonitorMenuItem.Click += new System.EventHandler(this.unassignUMDMonitorMenuItem_Click);
            this.deleteUMDMonitorMenuItem.Click += new System.EventHandler(this.deleteUMDMonitorMenuItem_Click);
            this.assignRCPControlRoomButton.Click += new System.EventHandler(this.assignRCPControlRoomButton_Click);
            this.assignRCPCameraButton.Click += new System.EventHandler(this.assignRCPCameraButton_Click);
            this.contMenuFuncKeys.Opening += new System.ComponentModel.CancelEventHandler(this.contMenuFuncKeys_Opening);
            this.contMenuFuncKeys.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contMenuFuncKeys_ItemClicked);
        }
    }
}

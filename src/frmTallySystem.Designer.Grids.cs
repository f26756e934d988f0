using System;
using System.ComponentModel;
using System.Windows.Forms;
using DataGridViewRichTextBox;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem
    {
        /// <summary>
        /// Creates the table grids of the main form and their columns, and wires the grid event
        /// handlers. Called first by InitializeComponent, which places the grids in their tab pages.
        /// The column order of each grid is the order InitializeVariables binds by index
        /// (Columns[n].DataPropertyName), and each column is named after its field, because
        /// DynamicGridViewColumnNames looks the columns up by name.
        /// </summary>
        private void InitializeGrids()
        {
            // Values offered by the drop-down columns that the code does not fill itself. The
            // style and type lists are the ones ControlExpression, ResourceItem and the validation
            // code compare against.
            object[] expressionStyleTypes = new object[] { "", "Tally Map Output" };
            object[] expressionDefaultTypes = new object[] { "None", "Resource Input", "Resource Output", "GPI Input", "Tally Area", "Tally Map Output", "LCP Profile" };
            // COM1-COM12 plus the fixed ports the port validation checks for.
            object[] parallelPorts = new object[] { "COM1", "COM2", "COM3", "COM4", "COM5", "COM6", "COM7", "COM8", "COM9", "COM10", "COM11", "COM12", "TXI-Series", "Virtual GPI", "Network" };

            this.signalGridView = new DynamicTableGridView();
            this.sourceGridView = new DynamicTableGridView();
            this.destGridView = new DynamicTableGridView();
            this.tallyAreaGridView = new DynamicTableGridView();
            this.tallyAreasListGridView = new DynamicTableGridView();
            this.portDeviceGridView = new DynamicTableGridView();
            this.UMDGridView = new DynamicTableGridView();
            this.GPIOutGridView = new DynamicTableGridView();
            this.ParallelDeviceGridView = new DynamicTableGridView();
            this.deviceExpGridView = new DynamicTableGridView();
            this.globExpGridView = new DynamicTableGridView();
            this.TSIGridView = new DynamicTableGridView();
            this.outCtrlGridView = new DynamicTableGridView();
            this.monitorWallGridView = new DynamicTableGridView();
            this.macroEditorGridView = new DynamicTableGridView();
            this.resIOGridView = new DynamicTableGridView();
            this.inputDefnGridView = new DynamicTableGridView();
            this.GPIInputDefinitionGridView = new DynamicTableGridView();
            this.RCPButtonGroupsGridView = new DynamicTableGridView();
            this.tallyMapInputsGridView = new DynamicTableGridView();
            this.lcpProfileSetupGridView = new DynamicTableGridView();
            this.SignalUniqueIDColumn = new DataGridViewTextBoxColumn();
            this.SignalNameColumn = new DataGridViewTextBoxColumn();
            this.SignalOriginDeviceColumn = new DataGridViewComboBoxColumn();
            this.SignalOriginIOColumn = new DataGridViewTextBoxColumn();
            this.SignalSortIndexColumn = new DataGridViewTextBoxColumn();
            this.SignalFillerColumn = new DataGridViewTextBoxColumn();
            this.SourceUniqueIDColumn = new DataGridViewTextBoxColumn();
            this.SourceNameColumn = new DataGridViewTextBoxColumn();
            this.SourceShortNameColumn = new DataGridViewTextBoxColumn();
            this.SourceLongNameColumn = new DataGridViewTextBoxColumn();
            this.SourceAliasColumn = new DataGridViewTextBoxColumn();
            this.SourceStyleAColumn = new DataGridViewComboBoxColumn();
            this.SourceStyleBColumn = new DataGridViewComboBoxColumn();
            this.SourceRedirectColumn = new DataGridViewComboBoxColumn();
            this.SourcePriorityColumn = new DataGridViewTextBoxColumn();
            this.SourceSortIndexColumn = new DataGridViewTextBoxColumn();
            this.SourceFillerColumn = new DataGridViewTextBoxColumn();
            this.DestinationUniqueIDColumn = new DataGridViewTextBoxColumn();
            this.DestinationNameColumn = new DataGridViewTextBoxColumn();
            this.DestDeviceOutputColumn = new DataGridViewComboBoxColumn();
            this.DestDeviceOutputIOColumn = new DataGridViewTextBoxColumn();
            this.DestControlStyleColumn = new DataGridViewComboBoxColumn();
            this.DestStyleDescColumn = new DataGridViewTextBoxColumn();
            this.DestRawControlColumn = new DataGridViewRichTextBoxColumn();
            this.DestRawExpressionColumn = new DataGridViewTextBoxColumn();
            this.DestFillerColumn = new DataGridViewTextBoxColumn();
            this.TallyTypeColumn = new DataGridViewTextBoxColumn();
            this.taNameColumn = new DataGridViewTextBoxColumn();
            this.taAliasColumn = new DataGridViewTextBoxColumn();
            this.taFillerColumn = new DataGridViewTextBoxColumn();
            this.PortUniqueIDColumn = new DataGridViewTextBoxColumn();
            this.PortNameColumn = new DataGridViewTextBoxColumn();
            this.PortAliasColumn = new DataGridViewTextBoxColumn();
            this.PortTSIColumn = new DataGridViewComboBoxColumn();
            this.PortTypeColumn = new DataGridViewComboBoxColumn();
            this.RouterLevelColumn = new DataGridViewTextBoxColumn();
            this.PortProtocolColumn = new DataGridViewComboBoxColumn();
            this.ParallelPortColumn = new DataGridViewComboBoxColumn();
            this.UMDGroupNameColumn = new DataGridViewTextBoxColumn();
            this.ParallelAddressColumn = new DataGridViewTextBoxColumn();
            this.UMDPrimaryIPColumn = new DataGridViewTextBoxColumn();
            this.PortFillerColumn = new DataGridViewTextBoxColumn();
            this.UMDUniqueID = new DataGridViewTextBoxColumn();
            this.UMDDeviceNameColumn = new DataGridViewTextBoxColumn();
            this.UMDDevicePortColumn = new DataGridViewComboBoxColumn();
            this.UMDSerialIDColumn = new DataGridViewTextBoxColumn();
            this.UMDSectionColumn = new DataGridViewComboBoxColumn();
            this.UMDControlStyleColumn = new DataGridViewComboBoxColumn();
            this.UMDStyleDescColumn = new DataGridViewTextBoxColumn();
            this.UMDStyleOverrideColumn = new DataGridViewTextBoxColumn();
            this.UMDTallyAreaColumn = new DataGridViewComboBoxColumn();
            this.UMDSRDisplayColumn = new DataGridViewSRDrawColumn();
            this.UMDRawControlColumn = new DataGridViewRichTextBoxColumn();
            this.UMDRawExpressionColumn = new DataGridViewTextBoxColumn();
            this.UMDFillerColumn = new DataGridViewTextBoxColumn();
            this.GPIOutSendVirtualColumn = new DataGridViewCheckBoxColumn();
            this.GPIOutNameColumn = new DataGridViewTextBoxColumn();
            this.GPIOutAddressColumn = new DataGridViewTextBoxColumn();
            this.GPIOutSizeColumn = new DataGridViewTextBoxColumn();
            this.GPIOutStyleColumn = new DataGridViewComboBoxColumn();
            this.GPIOutStyleDescColumn = new DataGridViewTextBoxColumn();
            this.GPIOutTallyAreaColumn = new DataGridViewComboBoxColumn();
            this.GPIOutLiveDispColumn = new DataGridViewStatusCircleColumn();
            this.GPIOutColorColumn = new DataGridViewComboBoxColumn();
            this.GPIOutRawControlColumn = new DataGridViewRichTextBoxColumn();
            this.GPIOutRawExpressionColumn = new DataGridViewTextBoxColumn();
            this.GPIOutFillerColumn = new DataGridViewTextBoxColumn();
            this.ParallelDeviceActiveColumn = new DataGridViewCheckBoxColumn();
            this.ParallelDeviceNameColumn = new DataGridViewTextBoxColumn();
            this.ParallelDevicePortColumn = new DataGridViewComboBoxColumn();
            this.ParallelDeviceDeviceAddressColumn = new DataGridViewTextBoxColumn();
            this.ParallelDeviceGroupNameColumn = new DataGridViewTextBoxColumn();
            this.ParallelDeviceTXITypeColumn = new DataGridViewComboBoxColumn();
            this.ParallelDeviceTCPColumn = new DataGridViewCheckBoxColumn();
            this.ParallelDeviceIPAddressColumn = new DataGridViewTextBoxColumn();
            this.ParallelDeviceIPPortColumn = new DataGridViewTextBoxColumn();
            this.ParallelDeviceRCPSerialColumn = new DataGridViewTextBoxColumn();
            this.ParallelDeviceSizeColumn = new DataGridViewComboBoxColumn();
            this.ParallelDeviceAddressColumn = new DataGridViewTextBoxColumn();
            this.ParallelDeviceFillerColumn = new DataGridViewTextBoxColumn();
            this.deviceExpNameColumn = new DataGridViewTextBoxColumn();
            this.deviceExpStyleTypeColumn = new DataGridViewComboBoxColumn();
            this.deviceExpDefaultColumn = new DataGridViewComboBoxColumn();
            this.deviceExpControlColumn = new DataGridViewRichTextBoxColumn();
            this.deviceExpTallyMapCtrlColumn = new DataGridViewRichTextBoxColumn();
            this.deviceExpDescColumn = new DataGridViewTextBoxColumn();
            this.deviceExpTallyMapInputLabelColumn = new DataGridViewTextBoxColumn();
            this.deviceExpRCPButtonNameColumn = new DataGridViewTextBoxColumn();
            this.deviceExpCommentColumn = new DataGridViewTextBoxColumn();
            this.deviceExpFillerColumn = new DataGridViewTextBoxColumn();
            this.SubroutineNameColumn = new DataGridViewTextBoxColumn();
            this.SubroutineExpressionColumn = new DataGridViewRichTextBoxColumn();
            this.SubroutineCommentColumn = new DataGridViewTextBoxColumn();
            this.globExpFillerColumn = new DataGridViewTextBoxColumn();
            this.ActiveTSIColumn = new DataGridViewCheckBoxColumn();
            this.BackupTSIColumn = new DataGridViewCheckBoxColumn();
            this.TSINameColumn = new DataGridViewTextBoxColumn();
            this.TSIPlatformColumn = new DataGridViewComboBoxColumn();
            this.TSIInterfaceColumn = new DataGridViewTextBoxColumn();
            this.TSIAddressColumn = new DataGridViewTextBoxColumn();
            this.TSISerialNumberColumn = new DataGridViewTextBoxColumn();
            this.TSINetworksColumn = new DataGridViewComboBoxColumn();
            this.TsiStatusRunningColumn = new DataGridViewStatusCircleColumn();
            this.TsiStatusAcoStateColumn = new DataGridViewStatusCircleColumn();
            this.TsiControlRestartColumn = new DataGridViewButtonColumn();
            this.TsiControlClearRestartColumn = new DataGridViewButtonColumn();
            this.TsiControlRebootColumn = new DataGridViewButtonColumn();
            this.TsiControlToggleACOColumn = new DataGridViewButtonColumn();
            this.TsiControlGangedColumn = new DataGridViewCheckBoxColumn();
            this.TSIFillerColumn = new DataGridViewTextBoxColumn();
            this.outCtrlStyleColumn = new DataGridViewTextBoxColumn();
            this.outCtrlStyleTypeColumn = new DataGridViewComboBoxColumn();
            this.outCtrlDefaultColumn = new DataGridViewComboBoxColumn();
            this.outCtrlControlColumn = new DataGridViewRichTextBoxColumn();
            this.outCtrlTallyMapCtrlColumn = new DataGridViewRichTextBoxColumn();
            this.outCtrlDescColumn = new DataGridViewTextBoxColumn();
            this.outCtrlTallyMapInputLabelColumn = new DataGridViewTextBoxColumn();
            this.outCtrlCommentColumn = new DataGridViewTextBoxColumn();
            this.outCtrlFillerColumn = new DataGridViewTextBoxColumn();
            this.MonitorWallNameColumn = new DataGridViewTextBoxColumn();
            this.MonitorWallViewButtonColumn = new DataGridViewButtonColumn();
            this.MonitorWallFilterColumn = new DataGridViewTextBoxColumn();
            this.RCPMacroNameColumn = new DataGridViewTextBoxColumn();
            this.RCPMacroValueColumn = new DataGridViewTextBoxColumn();
            this.RCPMacroCommentColumn = new DataGridViewTextBoxColumn();
            this.RCPMacroFillerColumn = new DataGridViewTextBoxColumn();
            this.ResourceIOUniqueIDColumn = new DataGridViewTextBoxColumn();
            this.ResourceIONameColumn = new DataGridViewTextBoxColumn();
            this.ResourceIOShortNameColumn = new DataGridViewTextBoxColumn();
            this.ResourceIOLongNameColumn = new DataGridViewTextBoxColumn();
            this.ResourceIOStyleAColumn = new DataGridViewComboBoxColumn();
            this.ResourceIOStyleBColumn = new DataGridViewComboBoxColumn();
            this.ResourceIOReentryColumn = new DataGridViewComboBoxColumn();
            this.ResourceIORedirectColumn = new DataGridViewComboBoxColumn();
            this.ResourceIOPriorityColumn = new DataGridViewTextBoxColumn();
            this.ResourceIOFillerColumn = new DataGridViewTextBoxColumn();
            this.inputDefnAliasColumn = new DataGridViewTextBoxColumn();
            this.inputDefnDeviceColumn = new DataGridViewComboBoxColumn();
            this.inputDefnDeviceIOColumn = new DataGridViewTextBoxColumn();
            this.inputDefnFillerColumn = new DataGridViewTextBoxColumn();
            this.gpiInputAliasColumn = new DataGridViewTextBoxColumn();
            this.gpiInputNumberColumn = new DataGridViewTextBoxColumn();
            this.gpiInputAddressColumn = new DataGridViewTextBoxColumn();
            this.gpiInputLiveDispColumn = new DataGridViewStatusCircleColumn();
            this.gpiInputColorSelectColumn = new DataGridViewComboBoxColumn();
            this.gpiInputDefFillerColumn = new DataGridViewTextBoxColumn();
            this.RCPBtnGroupsNameColumn = new DataGridViewTextBoxColumn();
            this.RCPBtnGroupsControlStyleColumn = new DataGridViewComboBoxColumn();
            this.RCPBtnGroupsMacrosColumn = new DataGridViewTextBoxColumn();
            this.RCPBtnGroupsCommentColumn = new DataGridViewTextBoxColumn();
            this.RCPBtnGroupsFillerColumn = new DataGridViewTextBoxColumn();
            this.tallyMapNameColumn = new DataGridViewTextBoxColumn();
            this.tallyMapControlStyleColumn = new DataGridViewComboBoxColumn();
            this.tallyMapInputObjectsColumn = new DataGridViewTextBoxColumn();
            this.tallyMapOutputTypeColumn = new DataGridViewComboBoxColumn();
            this.tallyMapRawControlColumn = new DataGridViewRichTextBoxColumn();
            this.tallyMapRawExpressionColumn = new DataGridViewTextBoxColumn();
            this.tallyMapFillerColumn = new DataGridViewTextBoxColumn();
            this.lcpProfileSetupUniqueIDColumn = new DataGridViewTextBoxColumn();
            this.lcpProfileSetupNameColumn = new DataGridViewTextBoxColumn();
            this.lcpProfileSetupTypeColumn = new DataGridViewComboBoxColumn();
            this.lcpProfileSetupGroupNameColumn = new DataGridViewTextBoxColumn();
            this.lcpProfileSetupDefaultTallyAreaColumn = new DataGridViewComboBoxColumn();
            this.lcpProfileSetupFillerColumn = new DataGridViewTextBoxColumn();

            ((ISupportInitialize)(this.signalGridView)).BeginInit();
            ((ISupportInitialize)(this.sourceGridView)).BeginInit();
            ((ISupportInitialize)(this.destGridView)).BeginInit();
            ((ISupportInitialize)(this.tallyAreaGridView)).BeginInit();
            ((ISupportInitialize)(this.tallyAreasListGridView)).BeginInit();
            ((ISupportInitialize)(this.portDeviceGridView)).BeginInit();
            ((ISupportInitialize)(this.UMDGridView)).BeginInit();
            ((ISupportInitialize)(this.GPIOutGridView)).BeginInit();
            ((ISupportInitialize)(this.ParallelDeviceGridView)).BeginInit();
            ((ISupportInitialize)(this.deviceExpGridView)).BeginInit();
            ((ISupportInitialize)(this.globExpGridView)).BeginInit();
            ((ISupportInitialize)(this.TSIGridView)).BeginInit();
            ((ISupportInitialize)(this.outCtrlGridView)).BeginInit();
            ((ISupportInitialize)(this.monitorWallGridView)).BeginInit();
            ((ISupportInitialize)(this.macroEditorGridView)).BeginInit();
            ((ISupportInitialize)(this.resIOGridView)).BeginInit();
            ((ISupportInitialize)(this.inputDefnGridView)).BeginInit();
            ((ISupportInitialize)(this.GPIInputDefinitionGridView)).BeginInit();
            ((ISupportInitialize)(this.RCPButtonGroupsGridView)).BeginInit();
            ((ISupportInitialize)(this.tallyMapInputsGridView)).BeginInit();
            ((ISupportInitialize)(this.lcpProfileSetupGridView)).BeginInit();

            //
            // signalGridView
            //
            InitGridColumn(this.SignalUniqueIDColumn, "SignalUniqueIDColumn", "Unique ID");
            InitGridColumn(this.SignalNameColumn, "SignalNameColumn", "Name");
            InitGridColumn(this.SignalOriginDeviceColumn, "SignalOriginDeviceColumn", "Origin Device");
            InitGridColumn(this.SignalOriginIOColumn, "SignalOriginIOColumn", "Origin IO");
            InitGridColumn(this.SignalSortIndexColumn, "SignalSortIndexColumn", "Sort Index");
            InitGridColumn(this.SignalFillerColumn, "SignalFillerColumn", "");
            this.SignalUniqueIDColumn.ReadOnly = true;
            this.SignalUniqueIDColumn.Visible = false;
            this.SignalSortIndexColumn.ReadOnly = true;
            this.SignalSortIndexColumn.Visible = false;
            this.SignalFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.SignalFillerColumn.ReadOnly = true;
            this.signalGridView.Name = "signalGridView";
            this.signalGridView.AllowDrop = true;
            this.signalGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.signalGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.signalGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.signalGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.signalGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.SignalUniqueIDColumn,
                this.SignalNameColumn,
                this.SignalOriginDeviceColumn,
                this.SignalOriginIOColumn,
                this.SignalSortIndexColumn,
                this.SignalFillerColumn});
            this.signalGridView.CellClick += new DataGridViewCellEventHandler(this.signalGridView_CellClick);
            this.signalGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.signalGridView_CellValidating);
            this.signalGridView.CellValueChanged += new DataGridViewCellEventHandler(this.signalGridView_CellValueChanged);
            this.signalGridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.signalGridView_ColumnHeaderMouseClick);
            this.signalGridView.ColumnRemoved += new DataGridViewColumnEventHandler(this.signalGridView_ColumnRemoved);
            this.signalGridView.DragDrop += new DragEventHandler(this.signalGridView_DragDrop);
            this.signalGridView.DragOver += new DragEventHandler(this.signalGridView_DragOver);
            this.signalGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.signalGridView_RowsRemoved);

            //
            // sourceGridView
            //
            InitGridColumn(this.SourceUniqueIDColumn, "SourceUniqueIDColumn", "Unique ID");
            InitGridColumn(this.SourceNameColumn, "SourceNameColumn", "Name");
            InitGridColumn(this.SourceShortNameColumn, "SourceShortNameColumn", "Short Name");
            InitGridColumn(this.SourceLongNameColumn, "SourceLongNameColumn", "Long Name");
            InitGridColumn(this.SourceAliasColumn, "SourceAliasColumn", "Alias");
            InitGridColumn(this.SourceStyleAColumn, "SourceStyleAColumn", "Style A");
            InitGridColumn(this.SourceStyleBColumn, "SourceStyleBColumn", "Style B");
            InitGridColumn(this.SourceRedirectColumn, "SourceRedirectColumn", "Redirect");
            InitGridColumn(this.SourcePriorityColumn, "SourcePriorityColumn", "Priority");
            InitGridColumn(this.SourceSortIndexColumn, "SourceSortIndexColumn", "Sort Index");
            InitGridColumn(this.SourceFillerColumn, "SourceFillerColumn", "");
            this.SourceUniqueIDColumn.ReadOnly = true;
            this.SourceUniqueIDColumn.Visible = false;
            this.SourceStyleAColumn.Items.AddRange(Constants.STYLEA_TYPES);
            this.SourceStyleBColumn.Items.AddRange(Constants.STYLEB_TYPES);
            this.SourceRedirectColumn.Items.AddRange(Constants.REDIRECT_TYPES);
            this.SourceSortIndexColumn.ReadOnly = true;
            this.SourceSortIndexColumn.Visible = false;
            this.SourceFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.SourceFillerColumn.ReadOnly = true;
            this.sourceGridView.Name = "sourceGridView";
            this.sourceGridView.AllowDrop = true;
            this.sourceGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.sourceGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.sourceGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.sourceGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.sourceGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.SourceUniqueIDColumn,
                this.SourceNameColumn,
                this.SourceShortNameColumn,
                this.SourceLongNameColumn,
                this.SourceAliasColumn,
                this.SourceStyleAColumn,
                this.SourceStyleBColumn,
                this.SourceRedirectColumn,
                this.SourcePriorityColumn,
                this.SourceSortIndexColumn,
                this.SourceFillerColumn});
            this.sourceGridView.CellClick += new DataGridViewCellEventHandler(this.sourceGridView_CellClick);
            this.sourceGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.sourceGridView_CellValidating);
            this.sourceGridView.CellValueChanged += new DataGridViewCellEventHandler(this.sourceGridView_CellValueChanged);
            this.sourceGridView.ColumnAdded += new DataGridViewColumnEventHandler(this.sourceGridView_ColumnAdded);
            this.sourceGridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.sourceGridView_ColumnHeaderMouseClick);
            this.sourceGridView.ColumnRemoved += new DataGridViewColumnEventHandler(this.sourceGridView_ColumnRemoved);
            this.sourceGridView.DragDrop += new DragEventHandler(this.sourceGridView_DragDrop);
            this.sourceGridView.DragOver += new DragEventHandler(this.sourceGridView_DragOver);
            this.sourceGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.sourceGridView_RowsAdded);
            this.sourceGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.sourceGridView_RowsRemoved);

            //
            // destGridView
            //
            InitGridColumn(this.DestinationUniqueIDColumn, "DestinationUniqueIDColumn", "Unique ID");
            InitGridColumn(this.DestinationNameColumn, "DestinationNameColumn", "Name");
            InitGridColumn(this.DestDeviceOutputColumn, "DestDeviceOutputColumn", "Output Device");
            InitGridColumn(this.DestDeviceOutputIOColumn, "DestDeviceOutputIOColumn", "Output Device IO");
            InitGridColumn(this.DestControlStyleColumn, "DestControlStyleColumn", "Control Style");
            InitGridColumn(this.DestStyleDescColumn, "DestStyleDescColumn", "Control Style Description");
            InitGridColumn(this.DestRawControlColumn, "DestRawControlColumn", "Raw Control");
            InitGridColumn(this.DestRawExpressionColumn, "DestRawExpressionColumn", "Raw Expression");
            InitGridColumn(this.DestFillerColumn, "DestFillerColumn", "");
            this.DestinationUniqueIDColumn.ReadOnly = true;
            this.DestinationUniqueIDColumn.Visible = false;
            this.DestFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.DestFillerColumn.ReadOnly = true;
            this.destGridView.Name = "destGridView";
            this.destGridView.AllowDrop = true;
            this.destGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.destGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.destGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.destGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.destGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.DestinationUniqueIDColumn,
                this.DestinationNameColumn,
                this.DestDeviceOutputColumn,
                this.DestDeviceOutputIOColumn,
                this.DestControlStyleColumn,
                this.DestStyleDescColumn,
                this.DestRawControlColumn,
                this.DestRawExpressionColumn,
                this.DestFillerColumn});
            this.destGridView.CellClick += new DataGridViewCellEventHandler(this.destGridView_CellClick);
            this.destGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.destGridView_CellValidating);
            this.destGridView.CellValueChanged += new DataGridViewCellEventHandler(this.destGridView_CellValueChanged);
            this.destGridView.CurrentCellDirtyStateChanged += new EventHandler(this.destGridView_CurrentCellDirtyStateChanged);
            this.destGridView.DragDrop += new DragEventHandler(this.destGridView_DragDrop);
            this.destGridView.DragOver += new DragEventHandler(this.destGridView_DragOver);
            this.destGridView.MouseDoubleClick += new MouseEventHandler(this.destGridView_MouseDoubleClick);
            this.destGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.destGridView_RowsAdded);
            this.destGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.destGridView_RowsRemoved);

            //
            // tallyAreaGridView
            //
            InitGridColumn(this.TallyTypeColumn, "TallyTypeColumn", "Tally Type");
            this.tallyAreaGridView.Name = "tallyAreaGridView";
            this.tallyAreaGridView.AllowDrop = true;
            this.tallyAreaGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.tallyAreaGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.tallyAreaGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.tallyAreaGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.tallyAreaGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.TallyTypeColumn});
            this.tallyAreaGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.tallyAreaGridView_CellValidating);
            this.tallyAreaGridView.CellValueChanged += new DataGridViewCellEventHandler(this.tallyAreaGridView_CellValueChanged);
            this.tallyAreaGridView.ColumnAdded += new DataGridViewColumnEventHandler(this.tallyAreaGridView_ColumnAdded);
            this.tallyAreaGridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.tallyAreaGridView_ColumnHeaderMouseClick);
            this.tallyAreaGridView.ColumnRemoved += new DataGridViewColumnEventHandler(this.tallyAreaGridView_ColumnRemoved);
            this.tallyAreaGridView.DragDrop += new DragEventHandler(this.tallyAreaGridView_DragDrop);
            this.tallyAreaGridView.DragOver += new DragEventHandler(this.tallyAreaGridView_DragOver);
            this.tallyAreaGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.tallyAreaGridView_RowsAdded);
            this.tallyAreaGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.tallyAreaGridView_RowsRemoved);

            //
            // tallyAreasListGridView
            //
            InitGridColumn(this.taNameColumn, "taNameColumn", "Name");
            InitGridColumn(this.taAliasColumn, "taAliasColumn", "Alias");
            InitGridColumn(this.taFillerColumn, "taFillerColumn", "");
            this.taFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.taFillerColumn.ReadOnly = true;
            this.tallyAreasListGridView.Name = "tallyAreasListGridView";
            this.tallyAreasListGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.tallyAreasListGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.tallyAreasListGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.tallyAreasListGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.tallyAreasListGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.taNameColumn,
                this.taAliasColumn,
                this.taFillerColumn});
            this.tallyAreasListGridView.CellValueChanged += new DataGridViewCellEventHandler(this.tallyAreasListGridView_CellValueChanged);
            this.tallyAreasListGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.tallyAreasListGridView_RowsRemoved);

            //
            // portDeviceGridView
            //
            InitGridColumn(this.PortUniqueIDColumn, "PortUniqueIDColumn", "Unique ID");
            InitGridColumn(this.PortNameColumn, "PortNameColumn", "Device Name");
            InitGridColumn(this.PortAliasColumn, "PortAliasColumn", "Alias");
            InitGridColumn(this.PortTSIColumn, "PortTSIColumn", "TSI Tally Controller Unit");
            InitGridColumn(this.PortTypeColumn, "PortTypeColumn", "Type");
            InitGridColumn(this.RouterLevelColumn, "RouterLevelColumn", "Level");
            InitGridColumn(this.PortProtocolColumn, "PortProtocolColumn", "Protocol");
            InitGridColumn(this.ParallelPortColumn, "ParallelPortColumn", "Port Name");
            InitGridColumn(this.UMDGroupNameColumn, "UMDGroupNameColumn", "UMD Group Name (VIP)");
            InitGridColumn(this.ParallelAddressColumn, "ParallelAddressColumn", "Address Block");
            InitGridColumn(this.UMDPrimaryIPColumn, "UMDPrimaryIPColumn", "IP Address");
            InitGridColumn(this.PortFillerColumn, "PortFillerColumn", "");
            this.PortUniqueIDColumn.ReadOnly = true;
            this.PortUniqueIDColumn.Visible = false;
            this.ParallelPortColumn.Items.AddRange(parallelPorts);
            this.PortFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.PortFillerColumn.ReadOnly = true;
            this.portDeviceGridView.Name = "portDeviceGridView";
            this.portDeviceGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.portDeviceGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.portDeviceGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.portDeviceGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.portDeviceGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.PortUniqueIDColumn,
                this.PortNameColumn,
                this.PortAliasColumn,
                this.PortTSIColumn,
                this.PortTypeColumn,
                this.RouterLevelColumn,
                this.PortProtocolColumn,
                this.ParallelPortColumn,
                this.UMDGroupNameColumn,
                this.ParallelAddressColumn,
                this.UMDPrimaryIPColumn,
                this.PortFillerColumn});
            this.portDeviceGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.portDeviceGridView_CellBeginEdit);
            this.portDeviceGridView.CellEndEdit += new DataGridViewCellEventHandler(this.portDeviceGridView_CellEndEdit);
            this.portDeviceGridView.CellEnter += new DataGridViewCellEventHandler(this.portDeviceGridView_CellEnter);
            this.portDeviceGridView.CellValidated += new DataGridViewCellEventHandler(this.portDeviceGridView_CellValidated);
            this.portDeviceGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.portDeviceGridView_CellValidating);
            this.portDeviceGridView.CellValueChanged += new DataGridViewCellEventHandler(this.portDeviceGridView_CellValueChanged);
            this.portDeviceGridView.CellValuePushed += new DataGridViewCellValueEventHandler(this.portDeviceGridView_CellValuePushed);
            this.portDeviceGridView.CurrentCellChanged += new EventHandler(this.portDeviceGridView_CurrentCellChanged);
            this.portDeviceGridView.CurrentCellDirtyStateChanged += new EventHandler(this.portDeviceGridView_CurrentCellDirtyStateChanged);
            this.portDeviceGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.portDeviceGridView_DataBindingComplete);
            this.portDeviceGridView.DataSourceChanged += new EventHandler(this.portDeviceGridView_DataSourceChanged);
            this.portDeviceGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.portDeviceGridView_EditingControlShowing);
            this.portDeviceGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.portDeviceGridView_RowsRemoved);
            this.portDeviceGridView.SelectionChanged += new EventHandler(this.portDeviceGridView_SelectionChanged);

            //
            // UMDGridView
            //
            InitGridColumn(this.UMDUniqueID, "UMDUniqueID", "Unique ID");
            InitGridColumn(this.UMDDeviceNameColumn, "UMDDeviceNameColumn", "Display Name");
            InitGridColumn(this.UMDDevicePortColumn, "UMDDevicePortColumn", "Device Port");
            InitGridColumn(this.UMDSerialIDColumn, "UMDSerialIDColumn", "ID/Serial #");
            InitGridColumn(this.UMDSectionColumn, "UMDSectionColumn", "Section #");
            InitGridColumn(this.UMDControlStyleColumn, "UMDControlStyleColumn", "Monitoring Style");
            InitGridColumn(this.UMDStyleDescColumn, "UMDStyleDescColumn", "Monitoring Description");
            InitGridColumn(this.UMDStyleOverrideColumn, "UMDStyleOverrideColumn", "Text Override");
            InitGridColumn(this.UMDTallyAreaColumn, "UMDTallyAreaColumn", "Tally Area");
            InitGridColumn(this.UMDSRDisplayColumn, "UMDSRDisplayColumn", "Live Display");
            InitGridColumn(this.UMDRawControlColumn, "UMDRawControlColumn", "Raw Control");
            InitGridColumn(this.UMDRawExpressionColumn, "UMDRawExpressionColumn", "Raw Expression");
            InitGridColumn(this.UMDFillerColumn, "UMDFillerColumn", "");
            this.UMDUniqueID.ReadOnly = true;
            this.UMDUniqueID.Visible = false;
            this.UMDSectionColumn.Items.AddRange(new object[] { "1", "2", "3" });
            this.UMDFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.UMDFillerColumn.ReadOnly = true;
            this.UMDGridView.Name = "UMDGridView";
            this.UMDGridView.AllowDrop = true;
            this.UMDGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.UMDGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.UMDGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.UMDGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.UMDGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.UMDUniqueID,
                this.UMDDeviceNameColumn,
                this.UMDDevicePortColumn,
                this.UMDSerialIDColumn,
                this.UMDSectionColumn,
                this.UMDControlStyleColumn,
                this.UMDStyleDescColumn,
                this.UMDStyleOverrideColumn,
                this.UMDTallyAreaColumn,
                this.UMDSRDisplayColumn,
                this.UMDRawControlColumn,
                this.UMDRawExpressionColumn,
                this.UMDFillerColumn});
            this.UMDGridView.CellEndEdit += new DataGridViewCellEventHandler(this.UMDGridView_CellEndEdit);
            this.UMDGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.UMDGridView_CellValidating);
            this.UMDGridView.CellValueChanged += new DataGridViewCellEventHandler(this.UMDGridView_CellValueChanged);
            this.UMDGridView.CurrentCellDirtyStateChanged += new EventHandler(this.UMDGridView_CurrentCellDirtyStateChanged);
            this.UMDGridView.DragDrop += new DragEventHandler(this.UMDGridView_DragDrop);
            this.UMDGridView.DragOver += new DragEventHandler(this.UMDGridView_DragOver);
            this.UMDGridView.MouseDoubleClick += new MouseEventHandler(this.UMDGridView_MouseDoubleClick);
            this.UMDGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.UMDGridView_RowsRemoved);

            //
            // GPIOutGridView
            //
            InitGridColumn(this.GPIOutSendVirtualColumn, "GPIOutSendVirtualColumn", "Send Virtual GPI Output");
            InitGridColumn(this.GPIOutNameColumn, "GPIOutNameColumn", "Name");
            InitGridColumn(this.GPIOutAddressColumn, "GPIOutAddressColumn", "Address");
            InitGridColumn(this.GPIOutSizeColumn, "GPIOutSizeColumn", "Size");
            InitGridColumn(this.GPIOutStyleColumn, "GPIOutStyleColumn", "Monitoring Style");
            InitGridColumn(this.GPIOutStyleDescColumn, "GPIOutStyleDescColumn", "Monitoring Description");
            InitGridColumn(this.GPIOutTallyAreaColumn, "GPIOutTallyAreaColumn", "Tally Area");
            InitGridColumn(this.GPIOutLiveDispColumn, "GPIOutLiveDispColumn", "Live Display");
            InitGridColumn(this.GPIOutColorColumn, "GPIOutColorColumn", "Color");
            InitGridColumn(this.GPIOutRawControlColumn, "GPIOutRawControlColumn", "Raw Control");
            InitGridColumn(this.GPIOutRawExpressionColumn, "GPIOutRawExpressionColumn", "Raw Expression");
            InitGridColumn(this.GPIOutFillerColumn, "GPIOutFillerColumn", "");
            this.GPIOutColorColumn.Items.AddRange(new object[] { "Red", "Green", "Amber", "Yellow" });
            this.GPIOutFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.GPIOutFillerColumn.ReadOnly = true;
            this.GPIOutGridView.Name = "GPIOutGridView";
            this.GPIOutGridView.AllowDrop = true;
            this.GPIOutGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.GPIOutGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.GPIOutGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.GPIOutGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GPIOutGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.GPIOutSendVirtualColumn,
                this.GPIOutNameColumn,
                this.GPIOutAddressColumn,
                this.GPIOutSizeColumn,
                this.GPIOutStyleColumn,
                this.GPIOutStyleDescColumn,
                this.GPIOutTallyAreaColumn,
                this.GPIOutLiveDispColumn,
                this.GPIOutColorColumn,
                this.GPIOutRawControlColumn,
                this.GPIOutRawExpressionColumn,
                this.GPIOutFillerColumn});
            this.GPIOutGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.GPIOutGridView_CellValidating);
            this.GPIOutGridView.CellValueChanged += new DataGridViewCellEventHandler(this.GPIOutGridView_CellValueChanged);
            this.GPIOutGridView.CurrentCellDirtyStateChanged += new EventHandler(this.GPIOutGridView_CurrentCellDirtyStateChanged);
            this.GPIOutGridView.DragDrop += new DragEventHandler(this.GPIOutGridView_DragDrop);
            this.GPIOutGridView.DragOver += new DragEventHandler(this.GPIOutGridView_DragOver);
            this.GPIOutGridView.MouseDoubleClick += new MouseEventHandler(this.GPIOutGridView_MouseDoubleClick);
            this.GPIOutGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.GPIOutGridView_RowsRemoved);

            //
            // ParallelDeviceGridView
            //
            InitGridColumn(this.ParallelDeviceActiveColumn, "ParallelDeviceActiveColumn", "Active");
            InitGridColumn(this.ParallelDeviceNameColumn, "ParallelDeviceNameColumn", "Device Name");
            InitGridColumn(this.ParallelDevicePortColumn, "ParallelDevicePortColumn", "Device Port");
            InitGridColumn(this.ParallelDeviceDeviceAddressColumn, "ParallelDeviceDeviceAddressColumn", "Device Address");
            InitGridColumn(this.ParallelDeviceGroupNameColumn, "ParallelDeviceGroupNameColumn", "Group Name");
            InitGridColumn(this.ParallelDeviceTXITypeColumn, "ParallelDeviceTXITypeColumn", "Type");
            InitGridColumn(this.ParallelDeviceTCPColumn, "ParallelDeviceTCPColumn", "TCP/IP");
            InitGridColumn(this.ParallelDeviceIPAddressColumn, "ParallelDeviceIPAddressColumn", "IP Address");
            InitGridColumn(this.ParallelDeviceIPPortColumn, "ParallelDeviceIPPortColumn", "IP Port");
            InitGridColumn(this.ParallelDeviceRCPSerialColumn, "ParallelDeviceRCPSerialColumn", "Serial #");
            InitGridColumn(this.ParallelDeviceSizeColumn, "ParallelDeviceSizeColumn", "Size");
            InitGridColumn(this.ParallelDeviceAddressColumn, "ParallelDeviceAddressColumn", "Address");
            InitGridColumn(this.ParallelDeviceFillerColumn, "ParallelDeviceFillerColumn", "");
            this.ParallelDeviceTXITypeColumn.Items.AddRange(new object[] { "TXI-16", "TXI-48", "TXI-80" });
            this.ParallelDeviceFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.ParallelDeviceFillerColumn.ReadOnly = true;
            this.ParallelDeviceGridView.Name = "ParallelDeviceGridView";
            this.ParallelDeviceGridView.AllowDrop = true;
            this.ParallelDeviceGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.ParallelDeviceGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.ParallelDeviceGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.ParallelDeviceGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ParallelDeviceGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.ParallelDeviceActiveColumn,
                this.ParallelDeviceNameColumn,
                this.ParallelDevicePortColumn,
                this.ParallelDeviceDeviceAddressColumn,
                this.ParallelDeviceGroupNameColumn,
                this.ParallelDeviceTXITypeColumn,
                this.ParallelDeviceTCPColumn,
                this.ParallelDeviceIPAddressColumn,
                this.ParallelDeviceIPPortColumn,
                this.ParallelDeviceRCPSerialColumn,
                this.ParallelDeviceSizeColumn,
                this.ParallelDeviceAddressColumn,
                this.ParallelDeviceFillerColumn});
            this.ParallelDeviceGridView.CellEndEdit += new DataGridViewCellEventHandler(this.ParallelDeviceGridView_CellEndEdit);
            this.ParallelDeviceGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.ParallelDeviceGridView_CellValidating);
            this.ParallelDeviceGridView.CellValueChanged += new DataGridViewCellEventHandler(this.ParallelDeviceGridView_CellValueChanged);
            this.ParallelDeviceGridView.CurrentCellDirtyStateChanged += new EventHandler(this.ParallelDeviceGridView_CurrentCellDirtyStateChanged);
            this.ParallelDeviceGridView.DragOver += new DragEventHandler(this.ParallelDeviceGridView_DragOver);
            this.ParallelDeviceGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.ParallelDeviceGridView_RowsRemoved);

            //
            // deviceExpGridView
            //
            InitGridColumn(this.deviceExpNameColumn, "deviceExpNameColumn", "Style Name");
            InitGridColumn(this.deviceExpStyleTypeColumn, "deviceExpStyleTypeColumn", "Style Type");
            InitGridColumn(this.deviceExpDefaultColumn, "deviceExpDefaultColumn", "Default For");
            InitGridColumn(this.deviceExpControlColumn, "deviceExpControlColumn", "Control Expression");
            InitGridColumn(this.deviceExpTallyMapCtrlColumn, "deviceExpTallyMapCtrlColumn", "Tally Mapper Control Expression");
            InitGridColumn(this.deviceExpDescColumn, "deviceExpDescColumn", "Description");
            InitGridColumn(this.deviceExpTallyMapInputLabelColumn, "deviceExpTallyMapInputLabelColumn", "Tally Mapper Input Label");
            InitGridColumn(this.deviceExpRCPButtonNameColumn, "deviceExpRCPButtonNameColumn", "RCP Button Label");
            InitGridColumn(this.deviceExpCommentColumn, "deviceExpCommentColumn", "Comment");
            InitGridColumn(this.deviceExpFillerColumn, "deviceExpFillerColumn", "");
            this.deviceExpStyleTypeColumn.Items.AddRange(expressionStyleTypes);
            this.deviceExpDefaultColumn.Items.AddRange(expressionDefaultTypes);
            this.deviceExpFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.deviceExpFillerColumn.ReadOnly = true;
            this.deviceExpGridView.Name = "deviceExpGridView";
            this.deviceExpGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.deviceExpGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.deviceExpGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.deviceExpGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.deviceExpGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.deviceExpNameColumn,
                this.deviceExpStyleTypeColumn,
                this.deviceExpDefaultColumn,
                this.deviceExpControlColumn,
                this.deviceExpTallyMapCtrlColumn,
                this.deviceExpDescColumn,
                this.deviceExpTallyMapInputLabelColumn,
                this.deviceExpRCPButtonNameColumn,
                this.deviceExpCommentColumn,
                this.deviceExpFillerColumn});
            this.deviceExpGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.deviceExpGridView_CellBeginEdit);
            this.deviceExpGridView.CellEndEdit += new DataGridViewCellEventHandler(this.deviceExpGridView_CellEndEdit);
            this.deviceExpGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.deviceExpGridView_CellValidating);
            this.deviceExpGridView.CellValueChanged += new DataGridViewCellEventHandler(this.deviceExpGridView_CellValueChanged);
            this.deviceExpGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.deviceExpGridView_RowsRemoved);

            //
            // globExpGridView
            //
            InitGridColumn(this.SubroutineNameColumn, "SubroutineNameColumn", "Name");
            InitGridColumn(this.SubroutineExpressionColumn, "SubroutineExpressionColumn", "Control Expression");
            InitGridColumn(this.SubroutineCommentColumn, "SubroutineCommentColumn", "Comment");
            InitGridColumn(this.globExpFillerColumn, "globExpFillerColumn", "");
            this.globExpFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.globExpFillerColumn.ReadOnly = true;
            this.globExpGridView.Name = "globExpGridView";
            this.globExpGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.globExpGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.globExpGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.globExpGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.globExpGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.SubroutineNameColumn,
                this.SubroutineExpressionColumn,
                this.SubroutineCommentColumn,
                this.globExpFillerColumn});
            this.globExpGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.globExpGridView_CellValidating);
            this.globExpGridView.CellValueChanged += new DataGridViewCellEventHandler(this.globExpGridView_CellValueChanged);
            this.globExpGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.globExpGridView_RowsRemoved);

            //
            // TSIGridView
            //
            InitGridColumn(this.ActiveTSIColumn, "ActiveTSIColumn", "Active");
            InitGridColumn(this.BackupTSIColumn, "BackupTSIColumn", "Backup Config");
            InitGridColumn(this.TSINameColumn, "TSINameColumn", "Name");
            InitGridColumn(this.TSIPlatformColumn, "TSIPlatformColumn", "Platform");
            InitGridColumn(this.TSIInterfaceColumn, "TSIInterfaceColumn", "Interface #");
            InitGridColumn(this.TSIAddressColumn, "TSIAddressColumn", "IP Address");
            InitGridColumn(this.TSISerialNumberColumn, "TSISerialNumberColumn", "Serial #");
            InitGridColumn(this.TSINetworksColumn, "TSINetworksColumn", "Network Name");
            InitGridColumn(this.TsiStatusRunningColumn, "TSIStatusRunningColumn", "Running");
            InitGridColumn(this.TsiStatusAcoStateColumn, "TSIStatusAcoStateColumn", "ACO State");
            InitGridColumn(this.TsiControlRestartColumn, "TSIControlRestartColumn", "Restart");
            InitGridColumn(this.TsiControlClearRestartColumn, "TSIControlClearRestartColumn", "Clear Restart");
            InitGridColumn(this.TsiControlRebootColumn, "TSIControlRebootColumn", "Reboot");
            InitGridColumn(this.TsiControlToggleACOColumn, "TSIControlToggleACOColumn", "Toggle ACO");
            InitGridColumn(this.TsiControlGangedColumn, "TSIControlGangedColumn", "Ganged");
            InitGridColumn(this.TSIFillerColumn, "TSIFillerColumn", "");
            this.BackupTSIColumn.Visible = false;
            this.TSIPlatformColumn.Visible = false;
            this.TsiControlGangedColumn.Visible = false;
            this.TSIFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.TSIFillerColumn.ReadOnly = true;
            this.TSIGridView.Name = "TSIGridView";
            this.TSIGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.TSIGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.TSIGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.TSIGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.TSIGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.ActiveTSIColumn,
                this.BackupTSIColumn,
                this.TSINameColumn,
                this.TSIPlatformColumn,
                this.TSIInterfaceColumn,
                this.TSIAddressColumn,
                this.TSISerialNumberColumn,
                this.TSINetworksColumn,
                this.TsiStatusRunningColumn,
                this.TsiStatusAcoStateColumn,
                this.TsiControlRestartColumn,
                this.TsiControlClearRestartColumn,
                this.TsiControlRebootColumn,
                this.TsiControlToggleACOColumn,
                this.TsiControlGangedColumn,
                this.TSIFillerColumn});
            this.TSIGridView.CellClick += new DataGridViewCellEventHandler(this.TSIGridView_CellClick);
            this.TSIGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.TSIGridView_CellValidating);
            this.TSIGridView.CellValueChanged += new DataGridViewCellEventHandler(this.TSIGridView_CellValueChanged);
            this.TSIGridView.CurrentCellDirtyStateChanged += new EventHandler(this.TSIGridView_CurrentCellDirtyStateChanged);
            this.TSIGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.TSIGridView_RowsRemoved);

            //
            // outCtrlGridView
            //
            InitGridColumn(this.outCtrlStyleColumn, "outCtrlStyleColumn", "Style Name");
            InitGridColumn(this.outCtrlStyleTypeColumn, "outCtrlStyleTypeColumn", "Style Type");
            InitGridColumn(this.outCtrlDefaultColumn, "outCtrlDefaultColumn", "Default For");
            InitGridColumn(this.outCtrlControlColumn, "outCtrlControlColumn", "Control Expression");
            InitGridColumn(this.outCtrlTallyMapCtrlColumn, "outCtrlTallyMapCtrlColumn", "Tally Mapper Control Expression");
            InitGridColumn(this.outCtrlDescColumn, "outCtrlDescColumn", "Description");
            InitGridColumn(this.outCtrlTallyMapInputLabelColumn, "outCtrlTallyMapInputLabelColumn", "Tally Mapper Input Label");
            InitGridColumn(this.outCtrlCommentColumn, "outCtrlCommentColumn", "Comment");
            InitGridColumn(this.outCtrlFillerColumn, "outCtrlFillerColumn", "");
            this.outCtrlStyleTypeColumn.Items.AddRange(expressionStyleTypes);
            this.outCtrlDefaultColumn.Items.AddRange(expressionDefaultTypes);
            this.outCtrlFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.outCtrlFillerColumn.ReadOnly = true;
            this.outCtrlGridView.Name = "outCtrlGridView";
            this.outCtrlGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.outCtrlGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.outCtrlGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.outCtrlGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.outCtrlGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.outCtrlStyleColumn,
                this.outCtrlStyleTypeColumn,
                this.outCtrlDefaultColumn,
                this.outCtrlControlColumn,
                this.outCtrlTallyMapCtrlColumn,
                this.outCtrlDescColumn,
                this.outCtrlTallyMapInputLabelColumn,
                this.outCtrlCommentColumn,
                this.outCtrlFillerColumn});
            this.outCtrlGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.outCtrlGridView_CellValidating);
            this.outCtrlGridView.CellValueChanged += new DataGridViewCellEventHandler(this.outCtrlGridView_CellValueChanged);
            this.outCtrlGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.outCtrlGridView_RowsRemoved);

            //
            // monitorWallGridView
            //
            InitGridColumn(this.MonitorWallNameColumn, "MonitorWallNameColumn", "Name");
            InitGridColumn(this.MonitorWallViewButtonColumn, "MonitorWallViewButtonColumn", "Status");
            InitGridColumn(this.MonitorWallFilterColumn, "MonitorWallFilterColumn", "");
            this.MonitorWallFilterColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.MonitorWallFilterColumn.ReadOnly = true;
            this.monitorWallGridView.Name = "monitorWallGridView";
            this.monitorWallGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.monitorWallGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.monitorWallGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.monitorWallGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.monitorWallGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.MonitorWallNameColumn,
                this.MonitorWallViewButtonColumn,
                this.MonitorWallFilterColumn});
            this.monitorWallGridView.CellContentClick += new DataGridViewCellEventHandler(this.monitorWallGridView_CellContentClick);
            this.monitorWallGridView.CellValueChanged += new DataGridViewCellEventHandler(this.monitorWallGridView_CellValueChanged);
            this.monitorWallGridView.CurrentCellDirtyStateChanged += new EventHandler(this.monitorWallGridView_CurrentCellDirtyStateChanged);
            this.monitorWallGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.monitorWallGridView_RowsRemoved);

            //
            // macroEditorGridView
            //
            InitGridColumn(this.RCPMacroNameColumn, "RCPMacroNameColumn", "Name");
            InitGridColumn(this.RCPMacroValueColumn, "RCPMacroValueColumn", "Value");
            InitGridColumn(this.RCPMacroCommentColumn, "RCPMacroCommentColumn", "Comment");
            InitGridColumn(this.RCPMacroFillerColumn, "RCPMacroFillerColumn", "");
            this.RCPMacroFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.RCPMacroFillerColumn.ReadOnly = true;
            this.macroEditorGridView.Name = "macroEditorGridView";
            this.macroEditorGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.macroEditorGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.macroEditorGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.macroEditorGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.macroEditorGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.RCPMacroNameColumn,
                this.RCPMacroValueColumn,
                this.RCPMacroCommentColumn,
                this.RCPMacroFillerColumn});
            this.macroEditorGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.macroEditorGridView_CellValidating);
            this.macroEditorGridView.CellValueChanged += new DataGridViewCellEventHandler(this.macroEditorGridView_CellValueChanged);
            this.macroEditorGridView.CurrentCellDirtyStateChanged += new EventHandler(this.macroEditorGridView_CurrentCellDirtyStateChanged);
            this.macroEditorGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.macroEditorGridView_RowsRemoved);

            //
            // resIOGridView
            //
            InitGridColumn(this.ResourceIOUniqueIDColumn, "ResourceIOUniqueIDColumn", "Unique ID");
            InitGridColumn(this.ResourceIONameColumn, "ResourceIONameColumn", "I/O Name");
            InitGridColumn(this.ResourceIOShortNameColumn, "ResourceIOShortNameColumn", "Short Name");
            InitGridColumn(this.ResourceIOLongNameColumn, "ResourceIOLongNameColumn", "Long Name");
            InitGridColumn(this.ResourceIOStyleAColumn, "ResourceIOStyleAColumn", "Style A");
            InitGridColumn(this.ResourceIOStyleBColumn, "ResourceIOStyleBColumn", "Style B");
            InitGridColumn(this.ResourceIOReentryColumn, "ResourceIOReentryColumn", "Input Type");
            InitGridColumn(this.ResourceIORedirectColumn, "ResourceIORedirectColumn", "Redirect");
            InitGridColumn(this.ResourceIOPriorityColumn, "ResourceIOPriorityColumn", "Priority");
            InitGridColumn(this.ResourceIOFillerColumn, "ResourceIOFillerColumn", "");
            this.ResourceIOUniqueIDColumn.ReadOnly = true;
            this.ResourceIOUniqueIDColumn.Visible = false;
            this.ResourceIOStyleAColumn.Items.AddRange(Constants.STYLEA_TYPES);
            this.ResourceIOStyleBColumn.Items.AddRange(Constants.STYLEB_TYPES);
            this.ResourceIOReentryColumn.Items.AddRange(Constants.INPUT_TYPES);
            this.ResourceIORedirectColumn.Items.AddRange(Constants.REDIRECT_TYPES);
            this.ResourceIOFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.ResourceIOFillerColumn.ReadOnly = true;
            this.resIOGridView.Name = "resIOGridView";
            this.resIOGridView.AllowDrop = true;
            this.resIOGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.resIOGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.resIOGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.resIOGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.resIOGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.ResourceIOUniqueIDColumn,
                this.ResourceIONameColumn,
                this.ResourceIOShortNameColumn,
                this.ResourceIOLongNameColumn,
                this.ResourceIOStyleAColumn,
                this.ResourceIOStyleBColumn,
                this.ResourceIOReentryColumn,
                this.ResourceIORedirectColumn,
                this.ResourceIOPriorityColumn,
                this.ResourceIOFillerColumn});
            this.resIOGridView.CellClick += new DataGridViewCellEventHandler(this.resIOGridView_CellClick);
            this.resIOGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.resIOGridView_CellValidating);
            this.resIOGridView.CellValueChanged += new DataGridViewCellEventHandler(this.resIOGridView_CellValueChanged);
            this.resIOGridView.CurrentCellDirtyStateChanged += new EventHandler(this.resIOGridView_CurrentCellDirtyStateChanged);
            this.resIOGridView.DragDrop += new DragEventHandler(this.resIOGridView_DragDrop);
            this.resIOGridView.DragOver += new DragEventHandler(this.resIOGridView_DragOver);
            this.resIOGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.resIOGridView_RowsRemoved);

            //
            // inputDefnGridView
            //
            InitGridColumn(this.inputDefnAliasColumn, "inputDefnAliasColumn", "Alias");
            InitGridColumn(this.inputDefnDeviceColumn, "inputDefnDeviceColumn", "Input Device");
            InitGridColumn(this.inputDefnDeviceIOColumn, "inputDefnDeviceIOColumn", "Input Device IO");
            InitGridColumn(this.inputDefnFillerColumn, "inputDefnFillerColumn", "");
            this.inputDefnFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.inputDefnFillerColumn.ReadOnly = true;
            this.inputDefnGridView.Name = "inputDefnGridView";
            this.inputDefnGridView.AllowDrop = true;
            this.inputDefnGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.inputDefnGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.inputDefnGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.inputDefnGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.inputDefnGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.inputDefnAliasColumn,
                this.inputDefnDeviceColumn,
                this.inputDefnDeviceIOColumn,
                this.inputDefnFillerColumn});
            this.inputDefnGridView.CellClick += new DataGridViewCellEventHandler(this.inputDefnGridView_CellClick);
            this.inputDefnGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.inputDefnGridView_CellValidating);
            this.inputDefnGridView.CellValueChanged += new DataGridViewCellEventHandler(this.inputDefnGridView_CellValueChanged);
            this.inputDefnGridView.CurrentCellDirtyStateChanged += new EventHandler(this.inputDefnGridView_CurrentCellDirtyStateChanged);
            this.inputDefnGridView.DragDrop += new DragEventHandler(this.inputDefnGridView_DragDrop);
            this.inputDefnGridView.DragOver += new DragEventHandler(this.inputDefnGridView_DragOver);

            //
            // GPIInputDefinitionGridView
            //
            InitGridColumn(this.gpiInputAliasColumn, "gpiInputAliasColumn", "Alias");
            InitGridColumn(this.gpiInputNumberColumn, "gpiInputNumberColumn", "Input #");
            InitGridColumn(this.gpiInputAddressColumn, "gpiInputAddressColumn", "Address");
            InitGridColumn(this.gpiInputLiveDispColumn, "gpiInputLiveDispColumn", "Live Display");
            InitGridColumn(this.gpiInputColorSelectColumn, "gpiInputColorSelectColumn", "Color");
            InitGridColumn(this.gpiInputDefFillerColumn, "gpiInputDefFillerColumn", "");
            this.gpiInputColorSelectColumn.Items.AddRange(new object[] { "Red", "Green", "Amber" });
            this.gpiInputDefFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.gpiInputDefFillerColumn.ReadOnly = true;
            this.GPIInputDefinitionGridView.Name = "GPIInputDefinitionGridView";
            this.GPIInputDefinitionGridView.AllowDrop = true;
            this.GPIInputDefinitionGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.GPIInputDefinitionGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.GPIInputDefinitionGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.GPIInputDefinitionGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GPIInputDefinitionGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.gpiInputAliasColumn,
                this.gpiInputNumberColumn,
                this.gpiInputAddressColumn,
                this.gpiInputLiveDispColumn,
                this.gpiInputColorSelectColumn,
                this.gpiInputDefFillerColumn});
            this.GPIInputDefinitionGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.GPIInputDefinitionGridView_CellValidating);
            this.GPIInputDefinitionGridView.CellValueChanged += new DataGridViewCellEventHandler(this.GPIInputDefinitionGridView_CellValueChanged);
            this.GPIInputDefinitionGridView.DragDrop += new DragEventHandler(this.GPIInputDefinitionGridView_DragDrop);
            this.GPIInputDefinitionGridView.DragOver += new DragEventHandler(this.GPIInputDefinitionGridView_DragOver);
            this.GPIInputDefinitionGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.GPIInputDefinitionGridView_RowsRemoved);

            //
            // RCPButtonGroupsGridView
            //
            InitGridColumn(this.RCPBtnGroupsNameColumn, "RCPBtnGroupsNameColumn", "Name");
            InitGridColumn(this.RCPBtnGroupsControlStyleColumn, "RCPBtnGroupsControlStyleColumn", "Monitoring Style");
            InitGridColumn(this.RCPBtnGroupsMacrosColumn, "RCPBtnGroupsMacrosColumn", "Assigned Macros");
            InitGridColumn(this.RCPBtnGroupsCommentColumn, "RCPBtnGroupsCommentColumn", "Comments");
            InitGridColumn(this.RCPBtnGroupsFillerColumn, "RCPBtnGroupsFillerColumn", "");
            this.RCPBtnGroupsFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.RCPBtnGroupsFillerColumn.ReadOnly = true;
            this.RCPButtonGroupsGridView.Name = "RCPButtonGroupsGridView";
            this.RCPButtonGroupsGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.RCPButtonGroupsGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.RCPButtonGroupsGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.RCPButtonGroupsGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.RCPButtonGroupsGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.RCPBtnGroupsNameColumn,
                this.RCPBtnGroupsControlStyleColumn,
                this.RCPBtnGroupsMacrosColumn,
                this.RCPBtnGroupsCommentColumn,
                this.RCPBtnGroupsFillerColumn});
            this.RCPButtonGroupsGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.RCPButtonGroupsGridView_CellValidating);
            this.RCPButtonGroupsGridView.CellValueChanged += new DataGridViewCellEventHandler(this.RCPButtonGroupsGridView_CellValueChanged);
            this.RCPButtonGroupsGridView.CurrentCellDirtyStateChanged += new EventHandler(this.RCPButtonGroupsGridView_CurrentCellDirtyStateChanged);

            //
            // tallyMapInputsGridView
            //
            InitGridColumn(this.tallyMapNameColumn, "tallyMapNameColumn", "Input Name");
            InitGridColumn(this.tallyMapControlStyleColumn, "tallyMapControlStyleColumn", "Control Style");
            InitGridColumn(this.tallyMapInputObjectsColumn, "tallyMapInputObjectsColumn", "Description");
            InitGridColumn(this.tallyMapOutputTypeColumn, "tallyMapOutputTypeColumn", "Assigned Output Device Type");
            InitGridColumn(this.tallyMapRawControlColumn, "tallyMapRawControlColumn", "Raw Control");
            InitGridColumn(this.tallyMapRawExpressionColumn, "tallyMapRawExpressionColumn", "Raw Expression");
            InitGridColumn(this.tallyMapFillerColumn, "tallyMapFillerColumn", "");
            this.tallyMapOutputTypeColumn.Items.AddRange(new object[] { "UMD Device", "GPI Output", "RCP LED Output", "Output Control", "n/a" });
            this.tallyMapFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.tallyMapFillerColumn.ReadOnly = true;
            this.tallyMapInputsGridView.Name = "tallyMapInputsGridView";
            this.tallyMapInputsGridView.AllowDrop = true;
            this.tallyMapInputsGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.tallyMapInputsGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.tallyMapInputsGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.tallyMapInputsGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.tallyMapInputsGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.tallyMapNameColumn,
                this.tallyMapControlStyleColumn,
                this.tallyMapInputObjectsColumn,
                this.tallyMapOutputTypeColumn,
                this.tallyMapRawControlColumn,
                this.tallyMapRawExpressionColumn,
                this.tallyMapFillerColumn});
            this.tallyMapInputsGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.tallyMapInputsGridView_CellValidating);
            this.tallyMapInputsGridView.CellValueChanged += new DataGridViewCellEventHandler(this.tallyMapInputsGridView_CellValueChanged);
            this.tallyMapInputsGridView.DragDrop += new DragEventHandler(this.tallyMapInputsGridView_DragDrop);
            this.tallyMapInputsGridView.DragOver += new DragEventHandler(this.tallyMapInputsGridView_DragOver);
            this.tallyMapInputsGridView.MouseDoubleClick += new MouseEventHandler(this.tallyMapInputsGridView_MouseDoubleClick);
            this.tallyMapInputsGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.tallyMapInputsGridView_RowsRemoved);

            //
            // lcpProfileSetupGridView
            //
            InitGridColumn(this.lcpProfileSetupUniqueIDColumn, "lcpProfileSetupUniqueIDColumn", "Unique ID");
            InitGridColumn(this.lcpProfileSetupNameColumn, "lcpProfileSetupNameColumn", "Name");
            InitGridColumn(this.lcpProfileSetupTypeColumn, "lcpProfileSetupTypeColumn", "Type");
            InitGridColumn(this.lcpProfileSetupGroupNameColumn, "lcpProfileSetupGroupNameColumn", "Group Name");
            InitGridColumn(this.lcpProfileSetupDefaultTallyAreaColumn, "lcpProfileSetupDefaultTallyAreaColumn", "Default Tally Area");
            InitGridColumn(this.lcpProfileSetupFillerColumn, "lcpProfileSetupFillerColumn", "");
            this.lcpProfileSetupUniqueIDColumn.ReadOnly = true;
            this.lcpProfileSetupUniqueIDColumn.Visible = false;
            this.lcpProfileSetupFillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.lcpProfileSetupFillerColumn.ReadOnly = true;
            this.lcpProfileSetupGridView.Name = "lcpProfileSetupGridView";
            this.lcpProfileSetupGridView.BackgroundColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.lcpProfileSetupGridView.RowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(57, 63, 72);
            this.lcpProfileSetupGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(50, 55, 61);
            this.lcpProfileSetupGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.lcpProfileSetupGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.lcpProfileSetupUniqueIDColumn,
                this.lcpProfileSetupNameColumn,
                this.lcpProfileSetupTypeColumn,
                this.lcpProfileSetupGroupNameColumn,
                this.lcpProfileSetupDefaultTallyAreaColumn,
                this.lcpProfileSetupFillerColumn});
            this.lcpProfileSetupGridView.Validating += new CancelEventHandler(this.LcpProfileSetupGridview_Validating);
            this.lcpProfileSetupGridView.VisibleChanged += new EventHandler(this.LcpProfileSetupGridview_VisibilityChanged);
            this.lcpProfileSetupGridView.CellValueChanged += new DataGridViewCellEventHandler(this.lcpProfileSetupGridViewCellValueChanged);
            this.lcpProfileSetupGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.lcpProfileSetupGridView_RowsRemoved);

            ((ISupportInitialize)(this.signalGridView)).EndInit();
            ((ISupportInitialize)(this.sourceGridView)).EndInit();
            ((ISupportInitialize)(this.destGridView)).EndInit();
            ((ISupportInitialize)(this.tallyAreaGridView)).EndInit();
            ((ISupportInitialize)(this.tallyAreasListGridView)).EndInit();
            ((ISupportInitialize)(this.portDeviceGridView)).EndInit();
            ((ISupportInitialize)(this.UMDGridView)).EndInit();
            ((ISupportInitialize)(this.GPIOutGridView)).EndInit();
            ((ISupportInitialize)(this.ParallelDeviceGridView)).EndInit();
            ((ISupportInitialize)(this.deviceExpGridView)).EndInit();
            ((ISupportInitialize)(this.globExpGridView)).EndInit();
            ((ISupportInitialize)(this.TSIGridView)).EndInit();
            ((ISupportInitialize)(this.outCtrlGridView)).EndInit();
            ((ISupportInitialize)(this.monitorWallGridView)).EndInit();
            ((ISupportInitialize)(this.macroEditorGridView)).EndInit();
            ((ISupportInitialize)(this.resIOGridView)).EndInit();
            ((ISupportInitialize)(this.inputDefnGridView)).EndInit();
            ((ISupportInitialize)(this.GPIInputDefinitionGridView)).EndInit();
            ((ISupportInitialize)(this.RCPButtonGroupsGridView)).EndInit();
            ((ISupportInitialize)(this.tallyMapInputsGridView)).EndInit();
            ((ISupportInitialize)(this.lcpProfileSetupGridView)).EndInit();
        }

        /// <summary>
        /// Sets the designer properties shared by every grid column: the name the column lookups
        /// use and the header caption.
        /// </summary>
        private static void InitGridColumn(DataGridViewColumn column, string name, string headerText)
        {
            column.Name = name;
            column.HeaderText = headerText;
        }
    }
}

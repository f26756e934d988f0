/*
 * Sets up the main form's working state before it is used: it creates the settings and firmware
 * lookups, gathers the device configuration controls, grid views and tree views into arrays, and
 * creates the shared binding lists held in Tables, PortDeviceList and TSISystemList. It then
 * configures each DynamicTableGridView: it maps columns to properties by position, sets primary
 * and delete columns, filler columns and parent tree nodes, and wires dropdown columns, expression
 * columns and drag-drop columns to those lists. Several lists are filtered with predicates so that
 * commented-out expressions and "*_DA" entries stay hidden from the grids and dropdowns that bind
 * to them. Order matters throughout, because a dropdown or grid keeps the list object its field
 * held when DataSource was assigned. The method finishes by assigning row key prefixes, switching
 * the trees to owner drawing, setting up function keys and resetting the TSI update and status
 * display state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Ports;
using System.ComponentModel;
using System.Net;
using Tsi.Tsutil;
using System.Net.Sockets;
using System.Linq;
using Renci.SshNet;
using TSI_Serialization;
using StackExchange.Redis; 
using TSI_Model.TSI_Model;
using GridView;
using TsiGlobal;
using TSI_ApplicationLogs;
using LEDControlPanel;
using Parallel4211;
using Parallel4212;
using TallyFileProcessing;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Runs as one fixed sequence and returns nothing; all of its results are stored in fields
        /// of the form, in the static lists or in the controls themselves, so any later step that
        /// reads those fields depends on this having run first.
        /// </summary>
        private void InitializeVariables()
        {
            // Fresh settings list and firmware property lookup objects; any previous instances
            // held in these fields are replaced.
            TsiSettingsList = new TSIOpenSettingsList();
            TsiFirmware = new Tsi4000FirmwarePropertiesLookup();

            // The close flag starts cleared so that code checking it treats the form as open.
            FormCloseInProgress = false;

            // Groups 24 login, address, port, serial line and router import controls so that they
            // can be handled as one set through this array.
            deviceConfigurationPanelControls = new Control[]
            {
                UserName_textBox,
                Password_textBox,
                DeviceUrl_textbox,
                portDeviceAddress,
                portIP1,
                portIP2,
                overridePort1Box,
                overridePort2Box,
                portPortNum1,
                portPortNum2,
                portPrimaryCOM,
                portSecondaryCOM,
                portBaud,
                portDataBits,
                portStopBits,
                portParity,
                overrideCommBox,
                shortNameSourceCheckBox,
                longNameSourceCheckBox,
                routerCfgImportCheckbox,
                reentryCheckBox,
                routerCreateAllInputsCheckBox,
                routerCreateAllOutputsCheckBox,
                routerNonVolatileXptCheckBox
            };

			// Holds references to 21 grids, and every grid in the form is configured below, so
			// settings applied later in the method are visible through this array because it
			// shares the same control objects.
			gridViewList = new DynamicTableGridView[]
            {
                signalGridView,
                sourceGridView,
                destGridView,
                tallyAreaGridView,
                tallyAreasListGridView,
                portDeviceGridView,
                UMDGridView,
                GPIOutGridView,
                ParallelDeviceGridView,
                deviceExpGridView,
                globExpGridView,
                TSIGridView,
                outCtrlGridView,
                monitorWallGridView,
                macroEditorGridView,
                resIOGridView,
                inputDefnGridView,
                GPIInputDefinitionGridView,
                RCPButtonGroupsGridView,
                tallyMapInputsGridView,
                lcpProfileSetupGridView
            };

			// The 6 trees listed here are the ones switched to owner drawing near the end of the
			// method; a tree left out of this array keeps its default drawing.
			treeViewList = new MultiselectTreeView[]
            {
                hardwareTree,
                displaysTree,
                GPIInputTree,
                sourceSignalTree,
                layoutTree,
                expressionTree
            };

            // Starting flags: the next TSI update is marked as full, and neither the GPI input
            // tree nor the tally type I/O spec is marked as waiting for a refresh.
            isFullTSIUpldate = true;
            GPIInputTreePendingUpdate = false;
            tallyTypeIOSpecPendingUpdate = false;

            // Since these binding lists have no appropriate places to be instantiated, they are done here
            // Note: Instantiating a BindingList object does not attach it to a Datagridview...
            Tables.controlPanelList = new BindingList<CPanel>();
            // A new BindingSource held in the bs field; it is not attached to any grid in this
            // method.
            bs = new BindingSource();

            // These Control Expression Types use a FilteredBindingList to REMOVE their Commented out valued
            InitializeFilterBindingList(ref Tables.umdControlExpList);
            // Each list is passed by ref so the helper can assign the field itself; the comment
            // filters for these three lists are applied further down, once their predicates exist.
            InitializeFilterBindingList(ref Tables.gpiControlExpList);
            InitializeFilterBindingList(ref Tables.LEDControlExpList);

            /*
             *                              Device Expression Setup
             * ************************************************************************************************
            */
            deviceExpGridView.AutoGenerateColumns = false;
            // The delete column is set to the primary column, so both key on the Name column at
            // index 0; most grids below follow the same pattern.
            deviceExpGridView.PrimaryColumnIndex = 0;
            deviceExpGridView.DeleteColumnIndex = deviceExpGridView.PrimaryColumnIndex;
            // Columns are addressed by position, so moving a designer column changes which
            // property it shows; with AutoGenerateColumns off, no extra columns are added for
            // unmapped properties.
            deviceExpGridView.Columns[0].DataPropertyName = "Name";
            deviceExpGridView.Columns[1].DataPropertyName = "StyleType";
            deviceExpGridView.Columns[2].DataPropertyName = "DefaultType";
            deviceExpGridView.Columns[3].DataPropertyName = "RTFPrimaryExpression";
            deviceExpGridView.Columns[4].DataPropertyName = "RTFSecondaryExpression";
            deviceExpGridView.Columns[5].DataPropertyName = "Description";
            deviceExpGridView.Columns[6].DataPropertyName = "TallyMapperInputLabel";
            deviceExpGridView.Columns[7].DataPropertyName = "SecondaryDescription";
            deviceExpGridView.Columns[8].DataPropertyName = "Comment";
            // The filler column is handed to the grid separately from the bound columns and gets
            // no DataPropertyName.
            deviceExpGridView.FillerColumn = deviceExpFillerColumn;

            // These are columns in which the user sees embedded Device Control Expressions as RawExpressions
            deviceExpGridView.ExpressionColumns.Add(deviceExpControlColumn);
            // Two expression columns are registered, the control column and the tally-map control
            // column; the other columns are not treated as expression columns.
            deviceExpGridView.ExpressionColumns.Add(deviceExpTallyMapCtrlColumn);


            // Keeps an entry only when the entry and its Name are both non-null and the Name does
            // not start with Constants.COMMENT_SYMBOL; a null entry or a null Name returns false
            // and is hidden as well.
            Predicate<UMDControlExpression> TestUMDExpValueISNOTComment = (ce) =>
            {
                if (ce != null && (ce.Name != null) && !ce.Name.StartsWith(Constants.COMMENT_SYMBOL))
                    return true;
                return false;
            };

            // The same rule for LED control expressions; a separate lambda is needed because
            // Predicate<T> is typed per element class.
            Predicate<LEDControlExpression> TestLEDExpValueISNOTComment = (ce) =>
            {
                if (ce != null && (ce.Name != null) && !ce.Name.StartsWith(Constants.COMMENT_SYMBOL))
                    return true;
                return false;
            };

            // The same rule again, typed for GPI output control expressions.
            Predicate<GPIOutputControlExpression> TestGPIExpValueISNOTComment = (ce) =>
            {
                if (ce != null && (ce.Name != null) && !ce.Name.StartsWith(Constants.COMMENT_SYMBOL))
                    return true;
                return false;
            };

            // Applies the three predicates to their lists; the UMD style dropdown and the RCP
            // group style dropdown later bind to two of these filtered lists, so commented-out
            // styles are not offered there.
            Tables.umdControlExpList.Filter(TestUMDExpValueISNOTComment);
            Tables.gpiControlExpList.Filter(TestGPIExpValueISNOTComment);
            Tables.LEDControlExpList.Filter(TestLEDExpValueISNOTComment);


            /*
             *                                Global Table Setup (Global Expressions Tab)
             * ************************************************************************************************
            */
            InitializeBindingList(ref Tables.extendedGlobalExpList);
            // The LCP configuration variables list is created alongside the global expression
            // list, but no grid is bound to either of them in this method.
            InitializeBindingList(ref Tables.lcpConfigurationVariablesList);
            globExpGridView.AutoGenerateColumns = false;
            // Only three columns are mapped here: Name, the primary expression and Comment.
            globExpGridView.PrimaryColumnIndex = 0;
            globExpGridView.DeleteColumnIndex = globExpGridView.PrimaryColumnIndex;
            globExpGridView.Columns[0].DataPropertyName = "Name";
            globExpGridView.Columns[1].DataPropertyName = "RTFPrimaryExpression";
            globExpGridView.Columns[2].DataPropertyName = "Comment";
            // TreeNodeCollection's string indexer returns null when no node has that key, so a
            // renamed node in expressionTree leaves the grid with a null parent node instead of
            // raising an error here.
            globExpGridView.ParentTreeListNode = expressionTree.Nodes["globalControlNode"];
            globExpGridView.FillerColumn = globExpFillerColumn;
            // Only the subroutine column is registered as an expression column for global
            // expressions.
            globExpGridView.ExpressionColumns.Add(SubroutineExpressionColumn);


            /*
             *                               Output/Input Control Expressions Setup
             * ************************************************************************************************
            */
            InitializeFilterBindingList(ref Tables.outputControlExpList);

            // Same layout as the device expression grid except that SecondaryDescription is
            // absent, so Comment moves to index 7.
            outCtrlGridView.AutoGenerateColumns = false;
            outCtrlGridView.PrimaryColumnIndex = 0;
            outCtrlGridView.DeleteColumnIndex = outCtrlGridView.PrimaryColumnIndex;
            outCtrlGridView.Columns[0].DataPropertyName = "Name";
            outCtrlGridView.Columns[1].DataPropertyName = "StyleType";
            outCtrlGridView.Columns[2].DataPropertyName = "DefaultType";
            outCtrlGridView.Columns[3].DataPropertyName = "RTFPrimaryExpression";
            outCtrlGridView.Columns[4].DataPropertyName = "RTFSecondaryExpression";
            outCtrlGridView.Columns[5].DataPropertyName = "Description";
            outCtrlGridView.Columns[6].DataPropertyName = "TallyMapperInputLabel";
            outCtrlGridView.Columns[7].DataPropertyName = "Comment";
            outCtrlGridView.FillerColumn = outCtrlFillerColumn;

            // These are columns in which the user sees embedded Device Control Expressions as RawExpressions
            outCtrlGridView.ExpressionColumns.Add(outCtrlControlColumn);
            outCtrlGridView.ExpressionColumns.Add(outCtrlTallyMapCtrlColumn);

            // Looked up by key; the node must be named "outputControlNode" in expressionTree or
            // the parent node is null.
            outCtrlGridView.ParentTreeListNode = expressionTree.Nodes["outputControlNode"];

            // The whole && chain is the condition of the ?: operator, so an entry is hidden only
            // when it is non-null, has a Name and that Name starts with the comment symbol; unlike
            // the three predicates above, a null entry or a null Name yields true and stays
            // visible.
            Tables.outputControlExpList.Filter((ce) => ce != null && ce.Name != null && ce.Name.StartsWith(Constants.COMMENT_SYMBOL) ? false : true);


            /*
             *                                    Tally Map Setup 
             * ************************************************************************************************
            */
            InitializeBindingList(ref Tables.tallyTypeList);
            // The multi-CR tally area list is created before the LCP profile, UMD and GPIO out
            // tally area dropdowns are bound to it further down; binding first would capture the
            // field's earlier value.
            InitializeBindingList(ref Tables.multiCRTallyAreaList);
            InitializeBindingList(ref Tables.legacyTallyAreaList);
            tallyAreaGridView.AutoGenerateColumns = false;
            tallyAreaGridView.PrimaryColumnIndex = 0;
            tallyAreaGridView.DeleteColumnIndex = tallyAreaGridView.PrimaryColumnIndex;
            // Only column 0 is mapped; the remaining columns are generated dynamically as dropdown
            // columns prefixed "Destination", with header text supplied by the
            // DynamicColumnHeaderTextTallyArea callback.
            tallyAreaGridView.Columns[0].DataPropertyName = "TallyTypeName";
            // Chained lookup: if layoutTree has no "TallyNode", the second indexer runs on null
            // and throws NullReferenceException; a missing "singleCRNode" only yields a null
            // parent.
            tallyAreaGridView.ParentTreeListNode = layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"];
            tallyAreaGridView.DynamicColumnPrefix = "Destination";
            tallyAreaGridView.DynamicColumnType = DynamicColumnType.DROPDOWN;
            tallyAreaGridView.SetDynamicColumnHeaderTextCallback(this.DynamicColumnHeaderTextTallyArea);


            // Table Initialization for Multi CR Tally Map
            tallyAreasListGridView.AutoGenerateColumns = false;
            tallyAreasListGridView.PrimaryColumnIndex = 0;
            tallyAreasListGridView.DeleteColumnIndex = tallyAreasListGridView.PrimaryColumnIndex;
            tallyAreasListGridView.Columns[0].DataPropertyName = "Name";
            tallyAreasListGridView.Columns[1].DataPropertyName = "AliasName";
            tallyAreasListGridView.FillerColumn = taFillerColumn;


            /*
             *                          MonitorWall "Layout" Tables Setup 
             * ************************************************************************************************
            */
            InitializeBindingList(ref Tables.RCPLayoutList);
            InitializeBindingList(ref Tables.monitorWallList);
            monitorWallGridView.AutoGenerateColumns = false;
            monitorWallGridView.PrimaryColumnIndex = 0;
            monitorWallGridView.DeleteColumnIndex = monitorWallGridView.PrimaryColumnIndex;
            monitorWallGridView.Columns[0].DataPropertyName = "Name";
            monitorWallGridView.Columns[1].DataPropertyName = "Cell";
            // MonitorWallFilterColumn is used as this grid's filler column, the same role the
            // other grids give their *FillerColumn fields.
            monitorWallGridView.FillerColumn = MonitorWallFilterColumn;


            /*
             *                                 Tally Path Setup (aka Multi-CR Layout)
             * ************************************************************************************************
            */
            InitializeFilterBindingList(ref Tables.interconnectList); // this is a fitered list because the user can remove *_DA::* items manually...
            signalGridView.AutoGenerateColumns = false;
            // Index 0 holds UniqueID, so the primary and delete column is Name at index 1.
            signalGridView.PrimaryColumnIndex = 1;
            signalGridView.DeleteColumnIndex = signalGridView.PrimaryColumnIndex;
            signalGridView.Columns[0].DataPropertyName = "UniqueID";
            signalGridView.Columns[1].DataPropertyName = "Name";
            // Index 4 holds the sort index; the origin device and origin I/O columns are mapped
            // through their field references rather than by index.
            signalGridView.Columns[4].DataPropertyName = "TempSortIndex";
            SignalOriginDeviceColumn.DataPropertyName = "AvailableDeviceName";
            SignalOriginIOColumn.DataPropertyName = "AvailableDeviceIO";
            signalGridView.ParentTreeListNode = sourceSignalTree.Nodes["SignalNode"];
            // Dynamic columns on this grid are prefixed "Destination" and get their headers from
            // DynamicColumnHeaderTextIOSpec, the same callback the source grid uses.
            signalGridView.DynamicColumnPrefix = "Destination";
            signalGridView.SortIndexColumn = SignalSortIndexColumn;
            signalGridView.FillerColumn = SignalFillerColumn;
            signalGridView.SetDynamicColumnHeaderTextCallback(this.DynamicColumnHeaderTextIOSpec);
            // Pasted cells are validated with the INPUT rule, which the source grid also uses.
            signalGridView.PasteCellValidationType = DynamicColumnCellValidationType.INPUT;
            signalGridView.DataSource = Tables.interconnectList;
            // Display and value member are both AvailableDeviceName, so the cell stores the device
            // name string itself, and the row's AvailableDeviceName must match an entry in the
            // availability list to be selected.
            SignalOriginDeviceColumn.DisplayMember = "AvailableDeviceName";
            SignalOriginDeviceColumn.ValueMember = "AvailableDeviceName";
            SignalOriginDeviceColumn.DataSource = availableResourceDevices.AvailabilityList;
            // Hides a path when OriginName is non-empty and begins with "*_DA::"; for example
            // "*_DA::3" is hidden, while a null or empty OriginName makes the condition false and
            // the path stays listed.
            Tables.interconnectList.Filter((path) => !string.IsNullOrEmpty(path.OriginName) && path.OriginName.StartsWith("*_DA::") ? false : true);

            // All six port device lists are created first, because each is filtered by the same
            // predicate below.
            InitializeFilterBindingList(ref PortDeviceList.allPortDeviceList);
            InitializeFilterBindingList(ref PortDeviceList.swrPortDeviceList);
            InitializeFilterBindingList(ref PortDeviceList.rtrPortDeviceList);
            InitializeFilterBindingList(ref PortDeviceList.umdPortDeviceList);
            InitializeFilterBindingList(ref PortDeviceList.gpiPortDeviceList);
            InitializeFilterBindingList(ref PortDeviceList.lcpPortDeviceList);
            portDeviceGridView.AutoGenerateColumns = false;
            // Index 0 holds UniqueID, so Name at index 1 is the primary and delete column; eleven
            // columns are mapped, through PrimaryIPOctets at index 10.
            portDeviceGridView.PrimaryColumnIndex = 1;
            portDeviceGridView.DeleteColumnIndex = portDeviceGridView.PrimaryColumnIndex;
            portDeviceGridView.Columns[0].DataPropertyName = "UniqueID";
            portDeviceGridView.Columns[1].DataPropertyName = "Name";
            portDeviceGridView.Columns[2].DataPropertyName = "AliasName";
            portDeviceGridView.Columns[3].DataPropertyName = "TSIName";
            portDeviceGridView.Columns[4].DataPropertyName = "TypeName";
            portDeviceGridView.Columns[5].DataPropertyName = "RouterLevel";
            portDeviceGridView.Columns[6].DataPropertyName = "Device";
            portDeviceGridView.Columns[7].DataPropertyName = "ParallelPort";
            portDeviceGridView.Columns[8].DataPropertyName = "VIPGroupName";
            portDeviceGridView.Columns[9].DataPropertyName = "ParallelAddressBlock";
            portDeviceGridView.Columns[10].DataPropertyName = "PrimaryIPOctets";
            portDeviceGridView.FillerColumn = PortFillerColumn;
            // The TSI column binds to TSISystemList.tsiSystemList here, before that field is
            // passed to InitializeBindingList further down; the column keeps whatever object the
            // field held at this point.
            PortTSIColumn.DisplayMember = "Name";
            PortTSIColumn.DataSource = TSISystemList.tsiSystemList;
            // Only the display and value members are set for the protocol column; its data source
            // is not assigned in this method.
            PortProtocolColumn.DisplayMember = "ProtocolName";
            PortProtocolColumn.ValueMember = "Device";

            // This is a filtered binding list to remove the *_DA device from available list
            Predicate<PortDevice> TestDeviceIsNot_DA = (portDevice) =>
            {
                if (portDevice.Name == "*_DA")
                    return false;
                return true;
            };

            // The predicate is applied to every port device list, so the UMD port dropdown and the
            // parallel address map built from the GPI list never see the "*_DA" device.
            PortDeviceList.allPortDeviceList.Filter(TestDeviceIsNot_DA);
            PortDeviceList.rtrPortDeviceList.Filter(TestDeviceIsNot_DA);
            PortDeviceList.swrPortDeviceList.Filter(TestDeviceIsNot_DA);
            PortDeviceList.umdPortDeviceList.Filter(TestDeviceIsNot_DA);
            PortDeviceList.gpiPortDeviceList.Filter(TestDeviceIsNot_DA);
            PortDeviceList.lcpPortDeviceList.Filter(TestDeviceIsNot_DA);
            

            // This is a filtered binding list to remove the *_DA device from available list
            InitializeFilterBindingList(ref Tables.switcherRouterDeviceList);
            // Same exact-name rule as the port device lists: only a device named exactly "*_DA" is
            // removed.
            Tables.switcherRouterDeviceList.Filter((swr_rtr) => swr_rtr.Name == "*_DA" ? false : true);

            /*
             *                               LCP Profile Setup
             * ************************************************************************************************
            */
            lcpProfileSetupGridView.AutoGenerateColumns = false;
            // The grid is made visible explicitly as part of its setup.
            lcpProfileSetupGridView.Visible = true;
            lcpProfileSetupGridView.PrimaryColumnIndex = 1;
            // Assigned before Tables.LCPProfileList is passed to InitializeBindingList further
            // down, where the grid is bound again.
            lcpProfileSetupGridView.DataSource = Tables.LCPProfileList;
            lcpProfileSetupGridView.DeleteColumnIndex = lcpProfileSetupGridView.PrimaryColumnIndex;
            lcpProfileSetupGridView.Columns[0].DataPropertyName = "UniqueID";
            lcpProfileSetupGridView.Columns[1].DataPropertyName = "Name";
            lcpProfileSetupGridView.Columns[2].DataPropertyName = "TypeName";
            lcpProfileSetupGridView.Columns[3].DataPropertyName = "GroupName";
            lcpProfileSetupGridView.Columns[4].DataPropertyName = "DefaultTallyArea";
            lcpProfileSetupGridView.FillerColumn = lcpProfileSetupFillerColumn;
            // The type column offers only these two fixed strings.
            lcpProfileSetupTypeColumn.DataSource = new string[] { "Camera Delegation", "Router Control" };
            lcpProfileSetupDefaultTallyAreaColumn.DisplayMember = "Name";
            // The default tally area dropdown shows each area's Name; the multi-CR list has
            // already been created, so the dropdown holds the same object that the UMD and GPIO
            // out tally area columns use.
            lcpProfileSetupDefaultTallyAreaColumn.DataSource = Tables.multiCRTallyAreaList;

            // Looked up by key in layoutTree; a missing "LcpProfilesNode" leaves the parent node
            // null.
            lcpProfileSetupGridView.ParentTreeListNode = layoutTree.Nodes["LcpProfilesNode"];

            /*
             *                                          Displays: UMD Setup 
             * ************************************************************************************************
            */
            InitializeBindingList(ref Tables.umdDeviceList);

            UMDGridView.AutoGenerateColumns = false;
            UMDGridView.PrimaryColumnIndex = 0;
            // Unlike most grids, the delete column is not the primary column: primary is index 0
            // (UniqueID), while delete uses the device name column's own index.
            UMDGridView.DeleteColumnIndex = UMDDeviceNameColumn.Index;
            UMDGridView.Columns[0].DataPropertyName = "UniqueID";
            UMDGridView.Columns[1].DataPropertyName = "Name";
            UMDGridView.Columns[2].DataPropertyName = "PortName";
            UMDGridView.Columns[3].DataPropertyName = "SerialID";
            // Columns 4 to 11 carry section, style, override, tally area, live content and the two
            // expression texts, in this order.
            UMDGridView.Columns[4].DataPropertyName = "SectionString";
            UMDGridView.Columns[5].DataPropertyName = "ControlStyleName";
            UMDGridView.Columns[6].DataPropertyName = "ControlDescription";
            UMDGridView.Columns[7].DataPropertyName = "ControlOverride";
            UMDGridView.Columns[8].DataPropertyName = "TallyArea";
            UMDGridView.Columns[9].DataPropertyName = "LiveDisplayContent";
            UMDGridView.Columns[10].DataPropertyName = "RTFUserDefinedRawControl";
            UMDGridView.Columns[11].DataPropertyName = "RawExpression";
            UMDGridView.FillerColumn = UMDFillerColumn;
            // The parent is the first node of displaysTree by position, so adding a node before it
            // changes which node this grid attaches to.
            UMDGridView.ParentTreeListNode = displaysTree.Nodes[0];
            // The style description column is named as the description column, is also the
            // drag-drop target, and is bound to ControlDescription.
            UMDGridView.DescriptionColumnIndex = UMDStyleDescColumn.Index;

            // Initialize the data sources for the controls that will be in the cells on the table
            UMDDevicePortColumn.DisplayMember = "Name";
            // Port choices come from the filtered UMD port list, so "*_DA" is not offered.
            UMDDevicePortColumn.DataSource = PortDeviceList.umdPortDeviceList;
            UMDControlStyleColumn.DisplayMember = "Name";
            // Style choices come from the filtered UMD control expression list, so names starting
            // with the comment symbol are not offered.
            UMDControlStyleColumn.DataSource = Tables.umdControlExpList;
            UMDTallyAreaColumn.DisplayMember = "Name";
            UMDTallyAreaColumn.DataSource = Tables.multiCRTallyAreaList;
            // The grid's own data source is set after its dropdown columns have their sources.
            UMDGridView.DataSource = Tables.umdDeviceList;

            {
                // Drag-drop is enabled only on the style description column for UMD rows.
                UMDGridView.DragDropColumnIndexList.Add(UMDStyleDescColumn.Index);

                // These are columns in which the user sees embedded Device Control Expressions as RawExpressions
                UMDGridView.ExpressionColumns.Add(UMDRawControlColumn);
                // The raw control and raw expression columns are the ones that show embedded
                // expressions.
                UMDGridView.ExpressionColumns.Add(UMDRawExpressionColumn);
            }
            /*
             *                                         Displays: GPIO Out Setup 
             * ************************************************************************************************
            */
            InitializeBindingList(ref Tables.gpiOutList);
            GPIOutGridView.AutoGenerateColumns = false;
            // Column 0 is the SendVirtualOutput flag, so Name at index 1 is the primary and delete
            // column.
            GPIOutGridView.PrimaryColumnIndex = 1;
            GPIOutGridView.DeleteColumnIndex = GPIOutGridView.PrimaryColumnIndex;
            GPIOutGridView.Columns[0].DataPropertyName = "SendVirtualOutput";
            GPIOutGridView.Columns[1].DataPropertyName = "Name";
            GPIOutGridView.Columns[2].DataPropertyName = "Address";
            GPIOutGridView.Columns[3].DataPropertyName = "Size";
            GPIOutGridView.Columns[4].DataPropertyName = "ControlStyleName";
            GPIOutGridView.Columns[5].DataPropertyName = "ControlDescription";
            GPIOutGridView.Columns[6].DataPropertyName = "TallyArea";
            GPIOutGridView.Columns[7].DataPropertyName = "LiveDisplay";
            GPIOutGridView.Columns[8].DataPropertyName = "DisplayColor";
            GPIOutGridView.Columns[9].DataPropertyName = "RTFUserDefinedRawControl";
            GPIOutGridView.Columns[10].DataPropertyName = "RawExpression";
            GPIOutGridView.FillerColumn = GPIOutFillerColumn;
            // Looked up by key; a GPIInputTree without "GPIOutNode" gives this grid a null parent.
            GPIOutGridView.ParentTreeListNode = GPIInputTree.Nodes["GPIOutNode"];
            GPIOutGridView.DescriptionColumnIndex = GPIOutStyleDescColumn.Index;

            // Initialize the data sources for the controls that will be in the cells on the table
            GPIOutTallyAreaColumn.DisplayMember = "Name";
            // GPIO out rows draw their tally areas from the same multi-CR list as UMD rows.
            GPIOutTallyAreaColumn.DataSource = Tables.multiCRTallyAreaList;
            GPIOutStyleColumn.DisplayMember = "Name";

            {
                // As with UMD, only the style description column accepts drag-drop.
                GPIOutGridView.DragDropColumnIndexList.Add(GPIOutStyleDescColumn.Index);

                // These are columns in which the user sees embedded Device Control Expressions as RawExpressions
                GPIOutGridView.ExpressionColumns.Add(GPIOutRawControlColumn);
                // The raw control and raw expression columns are the expression columns for GPIO
                // out rows.
                GPIOutGridView.ExpressionColumns.Add(GPIOutRawExpressionColumn);
            }
            /*
             *                                     Sources: Source Table Setup 
             * ************************************************************************************************
            */
            InitializeBindingList(ref Tables.sourceList);
            sourceGridView.AutoGenerateColumns = false;
            // UniqueID occupies index 0, so Name at index 1 is the primary and delete column.
            sourceGridView.PrimaryColumnIndex = 1;
            sourceGridView.DeleteColumnIndex = sourceGridView.PrimaryColumnIndex;
            sourceGridView.Columns[0].DataPropertyName = "UniqueID";
            sourceGridView.Columns[1].DataPropertyName = "Name";
            sourceGridView.Columns[2].DataPropertyName = "ShortName";
            sourceGridView.Columns[3].DataPropertyName = "LongName";
            sourceGridView.Columns[4].DataPropertyName = "SourceAlias";
            sourceGridView.Columns[5].DataPropertyName = "StyleA";
            sourceGridView.Columns[6].DataPropertyName = "StyleB";
            sourceGridView.Columns[7].DataPropertyName = "RedirectStyle";
            sourceGridView.Columns[8].DataPropertyName = "Priority";
            // TempSortIndex at index 9 is the column handed to the grid as its sort index column.
            sourceGridView.Columns[9].DataPropertyName = "TempSortIndex";
            sourceGridView.FillerColumn = SourceFillerColumn;
            sourceGridView.SortIndexColumn = SourceSortIndexColumn;
            // The parent is the second node of sourceSignalTree by position, while the other grids
            // on this tree look their nodes up by key.
            sourceGridView.ParentTreeListNode = sourceSignalTree.Nodes[1];
            // Dynamic columns here are prefixed "Device" rather than "Destination", yet share the
            // IO spec header callback with the signal grid.
            sourceGridView.DynamicColumnPrefix = "Device";
            sourceGridView.PasteCellValidationType = DynamicColumnCellValidationType.INPUT;
            sourceGridView.SetDynamicColumnHeaderTextCallback(this.DynamicColumnHeaderTextIOSpec);
            sourceGridView.DataSource = Tables.sourceList;

            {
                // The short and long name columns accept drag-drop.
                sourceGridView.DragDropColumnIndexList.Add(SourceShortNameColumn.Index);
                sourceGridView.DragDropColumnIndexList.Add(SourceLongNameColumn.Index);
            }

            /*
             *                              Sources: Input Definitions Table Setup 
             * ************************************************************************************************
            */
            InitializeBindingList(ref Tables.inputDefinitionList);
            // Only Name is mapped by index; the device and device I/O columns are mapped by field
            // reference.
            inputDefnGridView.AutoGenerateColumns = false;
            inputDefnGridView.PrimaryColumnIndex = 0;
            inputDefnGridView.DeleteColumnIndex = inputDefnGridView.PrimaryColumnIndex;
            inputDefnGridView.Columns[0].DataPropertyName = "Name";
            inputDefnDeviceColumn.DataPropertyName = "AvailableDeviceName";
            inputDefnDeviceIOColumn.DataPropertyName = "AvailableDeviceIO";
            inputDefnGridView.FillerColumn = inputDefnFillerColumn;
            // Looked up by key; a missing "InputDefsNode" leaves the parent null.
            inputDefnGridView.ParentTreeListNode = sourceSignalTree.Nodes["InputDefsNode"];
            inputDefnGridView.DataSource = Tables.inputDefinitionList;

            // Initialize the data sources for the controls that will be in the cells on the table
            inputDefnDeviceColumn.DisplayMember = "AvailableDeviceName";
            inputDefnDeviceColumn.ValueMember = "AvailableDeviceName"; // use the same key for both selected item value and compare value
            // Shares the availability list with the signal origin and destination output columns.
            inputDefnDeviceColumn.DataSource = availableResourceDevices.AvailabilityList;


            /*
             *                              Sources: Destination Table Setup 
             * ************************************************************************************************
            */
            InitializeFilterBindingList(ref Tables.destList);
            // UniqueID occupies index 0, so Name at index 1 is the primary and delete column.
            destGridView.AutoGenerateColumns = false;
            destGridView.PrimaryColumnIndex = 1;
            destGridView.DeleteColumnIndex = destGridView.PrimaryColumnIndex;
            destGridView.Columns[0].DataPropertyName = "UniqueID";
            destGridView.Columns[1].DataPropertyName = "Name";
            // The output device and I/O columns are mapped by field reference; indices 4 to 7
            // carry style, description and the two expression texts.
            DestDeviceOutputColumn.DataPropertyName = "AvailableDeviceName";
            DestDeviceOutputIOColumn.DataPropertyName = "AvailableDeviceIO";
            destGridView.Columns[4].DataPropertyName = "ControlStyleName";
            destGridView.Columns[5].DataPropertyName = "ControlDescription";
            destGridView.Columns[6].DataPropertyName = "RTFUserDefinedRawControl";
            destGridView.Columns[7].DataPropertyName = "RawExpression";
            destGridView.FillerColumn = DestFillerColumn;
            destGridView.ParentTreeListNode = sourceSignalTree.Nodes["DestinationsNode"];
            destGridView.DescriptionColumnIndex = DestStyleDescColumn.Index;


            // This is a filtered binding list to remove the *_DA::* devices from available list
            Tables.destList.Filter((dest) => dest.DeviceOutput == null ? true : dest.DeviceOutput.StartsWith("*_DA::") ? false : true);
            // The data source is set after the filter has been applied.
            destGridView.DataSource = Tables.destList;

            // Initialize the data sources for the controls that will be in the cells on the table
            DestControlStyleColumn.DisplayMember = "Name";
            DestControlStyleColumn.ValueMember = "Name";
            // Style choices come from the output control expression list, whose filter hides names
            // that start with the comment symbol.
            DestControlStyleColumn.DataSource = Tables.outputControlExpList;
            DestDeviceOutputColumn.DisplayMember = "AvailableDeviceName";
            DestDeviceOutputColumn.ValueMember = "AvailableDeviceName"; // could be set to Absolute Index for table that isn't updating...
            DestDeviceOutputColumn.DataSource = availableResourceDevices.AvailabilityList;

            {
                // Drag-drop targets the style description column; the raw control and raw
                // expression columns are registered as expression columns.
                destGridView.DragDropColumnIndexList.Add(DestStyleDescColumn.Index);
                destGridView.ExpressionColumns.Add(DestRawControlColumn);
                destGridView.ExpressionColumns.Add(DestRawExpressionColumn);
            }


            /*
             *                              Hardware: Interface Device Table Setups (4211, 4212, RCP, VirtualGPI, etc...)
             * ************************************************************************************************
            */
            InitializeBindingList(ref Tables.interfaceDevice4211List);
            InitializeBindingList(ref Tables.interfaceDevice4212List);
            InitializeBindingList(ref Tables.interfaceDeviceRCPList);
            InitializeBindingList(ref Tables.LCPDeviceList);
            InitializeBindingList(ref Tables.LCPProfileLayoutList);
            InitializeBindingList(ref Tables.LCPPanelLayoutList);
            InitializeBindingList(ref Tables.LCPProfileList);
            // The profile grid is bound again after the list is initialized, so it refers to the
            // object the field holds after that call; the earlier assignment used the field's
            // previous value.
            lcpProfileSetupGridView.DataSource = Tables.LCPProfileList;
            InitializeBindingList(ref Tables.interfaceDeviceVGPIList);
            InitializeBindingList(ref Tables.interfaceDeviceEmberPlusList);
            InitializeBindingList(ref Tables.interfaceDeviceGrassValleyLDKList);
            InitializeBindingList(ref Tables.interfaceDeviceModbusRtuList);
            InitializeBindingList(ref Tables.interfaceDeviceModbusAsciiList);
            InitializeBindingList(ref Tables.interfaceDeviceSmpte2110List);
            InitializeBindingList(ref Tables.interfaceDeviceFutureList);

            ParallelDeviceGridView.AutoGenerateColumns = false;
            // Eleven columns are mapped, from Name through Address; no data source is assigned to
            // this grid in this method.
            ParallelDeviceGridView.PrimaryColumnIndex = 0;
            ParallelDeviceGridView.DeleteColumnIndex = ParallelDeviceGridView.PrimaryColumnIndex;
            ParallelDeviceGridView.Columns[0].DataPropertyName = "Name";
            ParallelDeviceGridView.Columns[1].DataPropertyName = "PortName";
            ParallelDeviceGridView.Columns[2].DataPropertyName = "DeviceAddress";
            ParallelDeviceGridView.Columns[3].DataPropertyName = "GroupName";
            ParallelDeviceGridView.Columns[4].DataPropertyName = "ParallelSubType";
            ParallelDeviceGridView.Columns[5].DataPropertyName = "IsTCP";
            ParallelDeviceGridView.Columns[6].DataPropertyName = "ParallelIPAddress";
            ParallelDeviceGridView.Columns[7].DataPropertyName = "ParallelIPPort";
            ParallelDeviceGridView.Columns[8].DataPropertyName = "Serial";
            ParallelDeviceGridView.Columns[9].DataPropertyName = "Size";
            ParallelDeviceGridView.Columns[10].DataPropertyName = "Address";
            // Looked up by key; a missing "parallelDevices" node leaves the parent null.
            ParallelDeviceGridView.ParentTreeListNode = GPIInputTree.Nodes["parallelDevices"];
            ParallelDeviceGridView.FillerColumn = ParallelDeviceFillerColumn;

            /*
             *                           Hardware: TSI 4000 Devices Setup (Bottom Left) 
             * ************************************************************************************************
            */
            InitializeBindingList(ref TSISystemList.tsiSystemList);
            TSIGridView.AutoGenerateColumns = false;
            // Active and Backup occupy indices 0 and 1, so Name at index 2 is the primary and
            // delete column.
            TSIGridView.PrimaryColumnIndex = 2;
            TSIGridView.DeleteColumnIndex = TSIGridView.PrimaryColumnIndex;
            TSIGridView.Columns[0].DataPropertyName = "Active";
            TSIGridView.Columns[1].DataPropertyName = "Backup";
            TSIGridView.Columns[2].DataPropertyName = "Name";
            TSIGridView.Columns[3].DataPropertyName = "InterfaceNumber";
            TSIGridView.Columns[4].DataPropertyName = "IPAddress";
            TSIGridView.Columns[5].DataPropertyName = "NetworkName";
            TSIGridView.FillerColumn = TSIFillerColumn;
            // The parent is the first node of hardwareTree by position.
            TSIGridView.ParentTreeListNode = hardwareTree.Nodes[0];
            // The grid binds to the field's value after initialization.
            TSIGridView.DataSource = TSISystemList.tsiSystemList;

            /*
             *                              Hardware: Resource I/O Table Setup (Bottom Right) 
             * ************************************************************************************************
            */
            resIOGridView.AutoGenerateColumns = false;
            // UniqueID occupies index 0, so Name at index 1 is the primary and delete column; no
            // data source or parent node is set here.
            resIOGridView.PrimaryColumnIndex = 1;
            resIOGridView.DeleteColumnIndex = resIOGridView.PrimaryColumnIndex;
            resIOGridView.Columns[0].DataPropertyName = "UniqueID";
            resIOGridView.Columns[1].DataPropertyName = "Name";
            resIOGridView.Columns[2].DataPropertyName = "ShortName";
            resIOGridView.Columns[3].DataPropertyName = "LongName";
            resIOGridView.Columns[4].DataPropertyName = "StyleA";
            resIOGridView.Columns[5].DataPropertyName = "StyleB";
            resIOGridView.Columns[6].DataPropertyName = "InputType";
            resIOGridView.Columns[7].DataPropertyName = "RedirectStyle";
            resIOGridView.Columns[8].DataPropertyName = "Priority";
            resIOGridView.FillerColumn = ResourceIOFillerColumn;

            {
                // As on the source grid, the short and long name columns accept drag-drop.
                resIOGridView.DragDropColumnIndexList.Add(ResourceIOShortNameColumn.Index);
                resIOGridView.DragDropColumnIndexList.Add(ResourceIOLongNameColumn.Index);
            }

            /*
             *                           Displays: GPI Input Definitions Table Setup (GPI Input Definitions) 
             * ************************************************************************************************
            */
            GPIInputDefinitionGridView.AutoGenerateColumns = false;
            // Name at index 0 is the primary and delete column; Value, Address, TriggerLiveUpdate
            // and SelectedColor follow it.
            GPIInputDefinitionGridView.PrimaryColumnIndex = 0;
            GPIInputDefinitionGridView.DeleteColumnIndex = GPIInputDefinitionGridView.PrimaryColumnIndex;
            GPIInputDefinitionGridView.Columns[0].DataPropertyName = "Name";
            GPIInputDefinitionGridView.Columns[1].DataPropertyName = "Value";
            GPIInputDefinitionGridView.Columns[2].DataPropertyName = "Address";
            GPIInputDefinitionGridView.Columns[3].DataPropertyName = "TriggerLiveUpdate";
            GPIInputDefinitionGridView.Columns[4].DataPropertyName = "SelectedColor";
            GPIInputDefinitionGridView.FillerColumn = gpiInputDefFillerColumn;
            // Looked up by key; a missing "GPIInNode" node leaves the parent null.
            GPIInputDefinitionGridView.ParentTreeListNode = GPIInputTree.Nodes["GPIInNode"];

            /*
             *                           Layouts: RCP Macros Setup (Bottom Left, RCP Macros Below the RCP Buttons) 
             * ************************************************************************************************
            */
            macroEditorGridView.AutoGenerateColumns = false;
            // Name at index 0 is the primary and delete column; Value and Comment follow.
            macroEditorGridView.PrimaryColumnIndex = 0;
            macroEditorGridView.DeleteColumnIndex = macroEditorGridView.PrimaryColumnIndex;
            macroEditorGridView.Columns[0].DataPropertyName = "Name";
            macroEditorGridView.Columns[1].DataPropertyName = "Value";
            macroEditorGridView.Columns[2].DataPropertyName = "Comment";
            macroEditorGridView.FillerColumn = RCPMacroFillerColumn;
            // The macro editor hangs under the "RCPGroupPropNode" node, which differs from the
            // "RCPGroupsNode" node used by the button groups grid.
            macroEditorGridView.ParentTreeListNode = layoutTree.Nodes["RCPGroupPropNode"];

            /*
             *                        Layouts: RCP Groups Table Setup (Right, RCP Buttons and Macro Assignment) 
             * ************************************************************************************************
            */
            InitializeBindingList(ref Tables.RCPButtonGroupList);
            // Name at index 0 is the primary and delete column; note the last property is
            // "Comments", plural.
            RCPButtonGroupsGridView.AutoGenerateColumns = false;
            RCPButtonGroupsGridView.PrimaryColumnIndex = 0;
            RCPButtonGroupsGridView.DeleteColumnIndex = RCPButtonGroupsGridView.PrimaryColumnIndex;
            RCPButtonGroupsGridView.Columns[0].DataPropertyName = "Name";
            RCPButtonGroupsGridView.Columns[1].DataPropertyName = "StyleName";
            RCPButtonGroupsGridView.Columns[2].DataPropertyName = "AssignedMacros";
            RCPButtonGroupsGridView.Columns[3].DataPropertyName = "Comments";
            RCPButtonGroupsGridView.FillerColumn = RCPBtnGroupsFillerColumn;
            RCPButtonGroupsGridView.ParentTreeListNode = layoutTree.Nodes["RCPGroupsNode"];
            RCPBtnGroupsControlStyleColumn.DisplayMember = "Name";
            // Style choices come from the filtered LED control expression list, so commented-out
            // LED styles are not offered.
            RCPBtnGroupsControlStyleColumn.DataSource = Tables.LEDControlExpList;

            // Set the BindingList of RCPButtonGroup as the GridView's Datasource
            RCPButtonGroupsGridView.DataSource = Tables.RCPButtonGroupList;


            /*
             *                                   Sources: Input Tally Maps Table Setup
             * ************************************************************************************************
            */
            InitializeBindingList(ref Tables.tallyMapList);
            tallyMapInputsGridView.AutoGenerateColumns = false;
            // Name at index 0 is the primary and delete column.
            tallyMapInputsGridView.PrimaryColumnIndex = 0;
            tallyMapInputsGridView.DeleteColumnIndex = tallyMapInputsGridView.PrimaryColumnIndex;
            tallyMapInputsGridView.Columns[0].DataPropertyName = "Name";
            tallyMapInputsGridView.Columns[1].DataPropertyName = "ControlStyleName";
            tallyMapInputsGridView.Columns[2].DataPropertyName = "ControlDescription";
            tallyMapInputsGridView.Columns[3].DataPropertyName = "OutputDeviceType";
            tallyMapInputsGridView.Columns[4].DataPropertyName = "RTFUserDefinedRawControl";
            tallyMapInputsGridView.Columns[5].DataPropertyName = "RawExpression";
            tallyMapInputsGridView.FillerColumn = tallyMapFillerColumn;
            tallyMapInputsGridView.ParentTreeListNode = layoutTree.Nodes["tallyMapsNode"];
            // The input objects column acts as the description column and also receives drag-drop.
            tallyMapInputsGridView.DescriptionColumnIndex = tallyMapInputObjectsColumn.Index;

            // Display and value members differ: the dropdown shows TallyInputStyleName but stores
            // the item's Name, so the row's ControlStyleName must hold that Name value to be
            // matched.
            tallyMapControlStyleColumn.DisplayMember = "TallyInputStyleName";
            tallyMapControlStyleColumn.ValueMember = "Name";
            tallyMapControlStyleColumn.DataSource = availableTallyMapInputStyles.AvailabilityList;

            {
                tallyMapInputsGridView.DragDropColumnIndexList.Add(tallyMapInputObjectsColumn.Index);
                tallyMapInputsGridView.ExpressionColumns.Add(tallyMapRawControlColumn);
                tallyMapInputsGridView.ExpressionColumns.Add(tallyMapRawExpressionColumn);
            }


            /*
             *                                   Other Initializations
             * ************************************************************************************************
            */
            parallelAddressMap = new ParallelInterfaceAddressMap(PortDeviceList.gpiPortDeviceList);
            expressionDefinition = new FunctionDefinition();

            // Runs after all grids are configured, so it sees their final column setup.
            ResetDefaultColumnPagesForGridViews(); // normal order

            // Key prefixes per grid; the input definition and tally map grids both use "INPUT_",
            // and the expression, TSI, port device, resource I/O, macro, RCP group and monitor
            // wall grids get none here.
            sourceGridView.PrefixKey = "SOURCE_";
            inputDefnGridView.PrefixKey = "INPUT_";
            destGridView.PrefixKey = "DEST_";
            signalGridView.PrefixKey = "PATH_";
            tallyAreaGridView.PrefixKey = "TALLY_";
            UMDGridView.PrefixKey = "UMD_";
            GPIOutGridView.PrefixKey = "GPIOUT_";
            ParallelDeviceGridView.PrefixKey = "GPI_";
            GPIInputDefinitionGridView.PrefixKey = "GPI_INPUT_";
            tallyMapInputsGridView.PrefixKey = "INPUT_";
            lcpProfileSetupGridView.PrefixKey = "LCP_";

            // With OwnerDrawAll, each node of these trees is painted through the DrawNode event
            // instead of by the system.
            foreach (MultiselectTreeView treeView in treeViewList)
            {
                treeView.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            }

            // Set up after all grids and trees are configured.
            InitFuncKeyAssignment();

            // Selective TSI update state is reset last, after the flags near the top have been
            // set.
            ResetSelectiveTSIUpdateVars();
            ShowBackupSessionToTSIToolStripMenuItem(); // Backup Feature is hidden by default
            // The data communications status display starts hidden.
            DataComsStatusVisible(false);
        }
    }
}

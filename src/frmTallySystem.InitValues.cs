/*
 * Builds the main form's starting state in one pass. It creates or resets the shared lists held in
 * Tables, PortDeviceList and TSISystemList. It then configures each designer-made grid view:
 * column-to-property bindings, primary and delete columns, parent tree nodes, combo sources and
 * row filters. A typical grid section resets its list through a by-ref helper, binds columns by
 * index, adds helper columns, and assigns DataSource last, so the grid gets the list instance the
 * field holds after the reset. The method relies on the designer's controls already existing, and
 * it finishes with tree drawing, menu styling, function keys and TSI update state.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Class that defines the main form of the Tally software 
    /// </summary>

    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Initializes variables for the form
        /// </summary>
        private void InitializeVariables()
        {
            // Fresh settings list and firmware lookup objects; each run of this method replaces
            // whatever instances these fields held before.
            TsiSettingsList = new TSIOpenSettingsList();
            TsiFirmware = new Tsi4000FirmwarePropertiesLookup();

            // Reset so the form starts outside any close sequence.
            FormCloseInProgress = false;

            // Groups the device configuration panel inputs into one array. The array stores
            // whatever the fields hold at this moment, so the designer must already have created
            // these controls; a null field would simply become a null element.
            deviceConfigurationPanelControls = new Control[]
            {

                UserName_textBox, Password_textBox, DeviceUrl_textbox,
                portDeviceAddress, portIP1, portIP2,
                overridePort1Box, overridePort2Box,
                portPortNum1, portPortNum2,
                portPrimaryCOM, portSecondaryCOM,
                portBaud, portDataBits, portStopBits, portParity,
                overrideCommBox,
                shortNameSourceCheckBox, longNameSourceCheckBox,
                routerCfgImportCheckbox, reentryCheckBox,
                routerCreateAllInputsCheckBox, routerCreateAllOutputsCheckBox, routerNonVolatileXptCheckBox, RouterInputSize_UpDownNumeric
            };

            // Same snapshot rule as above: these are references to the designer grids taken now,
            // so a grid left out of this array is not reached by anything that walks it.
            gridViewList = new DynamicTableGridView[] { signalGridView, sourceGridView, destGridView, tallyAreaGridView, tallyAreasListGridView, portDeviceGridView, UMDGridView,
                GPIOutGridView, ParallelDeviceGridView, deviceExpGridView, globExpGridView, TSIGridView,
                outCtrlGridView, monitorWallGridView, macroEditorGridView, resIOGridView, inputDefnGridView,
                GPIInputDefinitionGridView, RCPButtonGroupsGridView, tallyMapInputsGridView, lcpProfileSetupGridView };

            // The loop near the end of this method switches every tree in this array to owner
            // drawing, so adding a tree here also changes how it is painted.
            treeViewList = new MultiselectTreeView[] { hardwareTree, displaysTree, GPIInputTree, sourceSignalTree, layoutTree, expressionTree };

            // Start-up flags: a full TSI update is the initial mode, and neither the GPI input
            // tree nor the tally-type IO spec is marked as waiting for a refresh.
            isFullTSIUpldate = true;
            GPIInputTreePendingUpdate = false;
            tallyTypeIOSpecPendingUpdate = false;

            // Replaced directly with an empty list rather than through InitializeBindingList, so
            // anything still bound to the previous instance keeps pointing at the old list.
            Tables.controlPanelList = new BindingList<CPanel>();

            //General File and grid views initialization
            bs = new BindingSource();

            #region Control field and Grid Views Initialization

            //Device control expression initialization
            InitializeFilterBindingList(ref Tables.umdControlExpList);
            // The device control expression lists are passed by ref, so
            // InitializeFilterBindingList can swap in a new instance. The filters and combo
            // columns below are attached only after these calls; attaching them earlier could
            // leave them holding the old object.
            InitializeFilterBindingList(ref Tables.gpiControlExpList);
            InitializeFilterBindingList(ref Tables.LEDControlExpList);

            // With auto-generation off, only the designer's columns appear; otherwise assigning a
            // DataSource would add a column for every public property of the row type.
            deviceExpGridView.AutoGenerateColumns = false;
            deviceExpGridView.PrimaryColumnIndex = 0;
            // Reads PrimaryColumnIndex, so it must follow the line above; swapping the two lines
            // would copy the old value. Here both end up as 0, the Name column.
            deviceExpGridView.DeleteColumnIndex = deviceExpGridView.PrimaryColumnIndex;

            // Columns are bound by position: Columns[n] must be the nth designer column. Inserting
            // or reordering a designer column shifts every later binding onto the wrong property.
            deviceExpGridView.Columns[0].DataPropertyName = "Name";
            deviceExpGridView.Columns[1].DataPropertyName = "StyleType";
            deviceExpGridView.Columns[2].DataPropertyName = "DefaultType";
            deviceExpGridView.Columns[3].DataPropertyName = "RTFPrimaryExpression";
            deviceExpGridView.Columns[4].DataPropertyName = "RTFSecondaryExpression";
            deviceExpGridView.Columns[5].DataPropertyName = "Description";
            deviceExpGridView.Columns[6].DataPropertyName = "TallyMapperInputLabel";
            deviceExpGridView.Columns[7].DataPropertyName = "SecondaryDescription";
            deviceExpGridView.Columns[8].DataPropertyName = "Comment";

            deviceExpGridView.FillerColumn = deviceExpFillerColumn;
            // Two designer columns are registered as expression columns. The output control, UMD,
            // GPI out, destination and tally map grids each register a pair in the same way.
            deviceExpGridView.ExpressionColumns.Add(deviceExpControlColumn);
            deviceExpGridView.ExpressionColumns.Add(deviceExpTallyMapCtrlColumn);

            // Each predicate returns true only for a non-null item whose Name is set and does not
            // start with Constants.COMMENT_SYMBOL. Example: a null item, a null Name or a Name
            // beginning with the comment symbol gives false; any other name gives true.
            Predicate<UMDControlExpression> umdExpFilter = delegate (UMDControlExpression ce) { return ce != null && ce.Name != null && !ce.Name.StartsWith(Constants.COMMENT_SYMBOL) ? true : false; };
            Predicate<LEDControlExpression> ledExpFilter = delegate (LEDControlExpression ce) { return ce != null && ce.Name != null && !ce.Name.StartsWith(Constants.COMMENT_SYMBOL) ? true : false; };
            Predicate<GPIOutputControlExpression> gpiOutExpFilter = delegate (GPIOutputControlExpression ce) { return ce != null && ce.Name != null && !ce.Name.StartsWith(Constants.COMMENT_SYMBOL) ? true : false; };

            // Each filter attaches to the list instance created just above, so it applies to the
            // current object.
            Tables.umdControlExpList.Filter(umdExpFilter);
            Tables.gpiControlExpList.Filter(gpiOutExpFilter);
            Tables.LEDControlExpList.Filter(ledExpFilter);

            //Global control expression initialization
            InitializeBindingList(ref Tables.extendedGlobalExpList);
            InitializeBindingList(ref Tables.lcpConfigurationVariablesList);

            globExpGridView.AutoGenerateColumns = false;
            globExpGridView.PrimaryColumnIndex = 0;
            globExpGridView.DeleteColumnIndex = globExpGridView.PrimaryColumnIndex;

            globExpGridView.Columns[0].DataPropertyName = "Name";
            globExpGridView.Columns[1].DataPropertyName = "RTFPrimaryExpression";
            globExpGridView.Columns[2].DataPropertyName = "Comment";

            // TreeNodeCollection's string indexer matches a node's Name key and returns null when
            // none matches, so renaming the designer node leaves ParentTreeListNode null without
            // an error.
            globExpGridView.ParentTreeListNode = expressionTree.Nodes["globalControlNode"];
            globExpGridView.FillerColumn = globExpFillerColumn;
            // Only one expression column, the subroutine column, unlike the pairs used by the
            // device and output control grids.
            globExpGridView.ExpressionColumns.Add(SubroutineExpressionColumn);

            //Output control field initialization
            InitializeFilterBindingList(ref Tables.outputControlExpList);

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
            outCtrlGridView.ExpressionColumns.Add(outCtrlControlColumn);
            outCtrlGridView.ExpressionColumns.Add(outCtrlTallyMapCtrlColumn);
            outCtrlGridView.ParentTreeListNode = expressionTree.Nodes["outputControlNode"];

            // Unlike the three predicates above, this lambda returns true for a null item or a
            // null Name. It returns false only when Name is set and starts with the comment
            // symbol. Example: a null Name gives true here but false in umdExpFilter.
            Tables.outputControlExpList.Filter(x => x != null && x.Name != null && x.Name.StartsWith(Constants.COMMENT_SYMBOL) ? false : true);

            //Tally Area and Tally type initialization
            InitializeBindingList(ref Tables.tallyTypeList);
            // multiCRTallyAreaList is reset before the LCP profile, UMD and GPI out tally-area
            // columns below take it as their DataSource.
            InitializeBindingList(ref Tables.multiCRTallyAreaList);
            InitializeBindingList(ref Tables.legacyTallyAreaList);

            tallyAreaGridView.AutoGenerateColumns = false;
            tallyAreaGridView.PrimaryColumnIndex = 0;
            tallyAreaGridView.DeleteColumnIndex = tallyAreaGridView.PrimaryColumnIndex;
            // Only the first column is bound by index here. The remaining settings for this grid
            // are the dynamic column prefix, type and header callback that follow.
            tallyAreaGridView.Columns[0].DataPropertyName = "TallyTypeName";
            // Chained lookup: if the TallyNode key is missing, the outer indexer returns null and
            // the inner .Nodes access throws NullReferenceException rather than yielding null.
            tallyAreaGridView.ParentTreeListNode = layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"];
            tallyAreaGridView.DynamicColumnPrefix = "Destination";
            // Of the grids set up in this method, only the tally area grid sets DROPDOWN as its
            // dynamic column type.
            tallyAreaGridView.DynamicColumnType = DynamicColumnType.DROPDOWN;
            // The tally area grid uses its own header text callback, while the signal and source
            // grids share DynamicColumnHeaderTextIOSpec.
            tallyAreaGridView.SetDynamicColumnHeaderTextCallback(DynamicColumnHeaderTextTallyArea);

            tallyAreasListGridView.AutoGenerateColumns = false;
            tallyAreasListGridView.PrimaryColumnIndex = 0;
            tallyAreasListGridView.DeleteColumnIndex = tallyAreasListGridView.PrimaryColumnIndex;
            tallyAreasListGridView.Columns[0].DataPropertyName = "Name";
            tallyAreasListGridView.Columns[1].DataPropertyName = "AliasName";
            tallyAreasListGridView.FillerColumn = taFillerColumn;

            InitializeBindingList(ref Tables.RCPLayoutList);

            //Monitor Wall initializations
            InitializeBindingList(ref Tables.monitorWallList);

            monitorWallGridView.AutoGenerateColumns = false;
            monitorWallGridView.PrimaryColumnIndex = 0;
            monitorWallGridView.DeleteColumnIndex = monitorWallGridView.PrimaryColumnIndex;
            monitorWallGridView.Columns[0].DataPropertyName = "Name";
            monitorWallGridView.Columns[1].DataPropertyName = "Cell";
            monitorWallGridView.FillerColumn = MonitorWallFilterColumn;

            //Interconnects initializations
            InitializeFilterBindingList(ref Tables.interconnectList);

            // Returns false only when OriginName is non-empty and starts with "*_DA::"; null or
            // empty origin names pass. Example: "*_DA::12" gives false, "RouterA::12" gives true.
            Predicate<Interconnect> interconnect_filter = delegate (Interconnect path)
            {
                if (!string.IsNullOrEmpty(path.OriginName) && path.OriginName.StartsWith("*_DA::"))
                    return false;
                return true;
            };

            //Source Signal grid view initializations
            signalGridView.AutoGenerateColumns = false;
            // Column 0 holds UniqueID, so the primary and delete column is index 1, the Name
            // column.
            signalGridView.PrimaryColumnIndex = 1;
            signalGridView.DeleteColumnIndex = signalGridView.PrimaryColumnIndex;

            signalGridView.Columns[0].DataPropertyName = "UniqueID";
            signalGridView.Columns[1].DataPropertyName = "Name";
            // Index 4 is bound to TempSortIndex. The origin device and IO columns are bound
            // through their field references, which stays correct even if those columns move.
            signalGridView.Columns[4].DataPropertyName = "TempSortIndex";

            SignalOriginDeviceColumn.DataPropertyName = "AvailableDeviceName";
            SignalOriginIOColumn.DataPropertyName = "AvailableDeviceIO";

            signalGridView.ParentTreeListNode = sourceSignalTree.Nodes["SignalNode"];
            signalGridView.DynamicColumnPrefix = "Destination";
            signalGridView.SortIndexColumn = SignalSortIndexColumn;
            signalGridView.FillerColumn = SignalFillerColumn;
            signalGridView.SetDynamicColumnHeaderTextCallback(DynamicColumnHeaderTextIOSpec);
            signalGridView.PasteCellValidationType = DynamicColumnCellValidationType.INPUT;
            // DataSource is assigned before the interconnect filter is attached further down; the
            // origin device combo gets its list in between.
            signalGridView.DataSource = Tables.interconnectList;

            // DisplayMember and ValueMember are both AvailableDeviceName, so the cell shows and
            // stores the same device name string, bound to the row's AvailableDeviceName property.
            SignalOriginDeviceColumn.DisplayMember = "AvailableDeviceName";
            SignalOriginDeviceColumn.ValueMember = "AvailableDeviceName";
            SignalOriginDeviceColumn.DataSource = availableResourceDevices.AvailabilityList;
            // The filter attaches to the instance created by InitializeFilterBindingList above,
            // which is the same instance now bound to the signal grid.
            Tables.interconnectList.Filter(interconnect_filter);

            //Port Device list
            InitializeFilterBindingList(ref PortDeviceList.allPortDeviceList);
            // All six port device lists are re-created by ref before portDevFilter, the UMD port
            // column and the parallel address map use them.
            InitializeFilterBindingList(ref PortDeviceList.swrPortDeviceList);
            InitializeFilterBindingList(ref PortDeviceList.rtrPortDeviceList);
            InitializeFilterBindingList(ref PortDeviceList.umdPortDeviceList);
            InitializeFilterBindingList(ref PortDeviceList.gpiPortDeviceList);
            InitializeFilterBindingList(ref PortDeviceList.lcpPortDeviceList);

            //Port Device grid view initialization
            portDeviceGridView.AutoGenerateColumns = false;
            // UniqueID is column 0, so Name at index 1 is the primary and delete column. Eleven
            // columns, 0 through 10, are bound by index.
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

            // Only a DisplayMember is set, so the column's value is the TSI object itself.
            // TSISystemList.tsiSystemList is passed by ref to InitializeBindingList only later in
            // this method, so this column holds the instance the field referred to at this point.
            PortTSIColumn.DisplayMember = "Name";
            PortTSIColumn.DataSource = TSISystemList.tsiSystemList;
            PortProtocolColumn.DisplayMember = "ProtocolName";
            // Display and value members are set here, but this method gives the protocol column no
            // DataSource.
            PortProtocolColumn.ValueMember = "Device";

            //filter _DA out
            Predicate<PortDevice> portDevFilter = delegate (PortDevice portDevice)
            {
                // Exact comparison, not StartsWith: only a name equal to "*_DA" gives false.
                // Example: "*_DA" gives false, and "*_DA2" gives true.
                if (portDevice.Name == "*_DA")
                    return false;
                return true;
            };

            // One predicate instance is shared by all six lists, so changing its rule changes
            // every port device view at once.
            PortDeviceList.allPortDeviceList.Filter(portDevFilter);
            PortDeviceList.rtrPortDeviceList.Filter(portDevFilter);
            PortDeviceList.swrPortDeviceList.Filter(portDevFilter);
            PortDeviceList.umdPortDeviceList.Filter(portDevFilter);
            PortDeviceList.gpiPortDeviceList.Filter(portDevFilter);
            PortDeviceList.lcpPortDeviceList.Filter(portDevFilter);

            //Switcher Router List
            InitializeFilterBindingList(ref Tables.switcherRouterDeviceList);
            //filter _DA out
            Predicate<TopologyObject> sRFilter = delegate (TopologyObject swr_rtr)
            {
                // Same exact-match rule as the port device filter, applied to switcher and router
                // topology objects.
                if (swr_rtr.Name == "*_DA")
                    return false;
                return true;
            };
            Tables.switcherRouterDeviceList.Filter(sRFilter);

            //LCP Profile Setup initializations
            lcpProfileSetupGridView.AutoGenerateColumns = false;
            lcpProfileSetupGridView.Visible = true;
            // Column 0 is UniqueID, so the primary column is Name at index 1.
            lcpProfileSetupGridView.PrimaryColumnIndex = 1;
            // The grid is bound here, and bound again after InitializeBindingList for LCPProfileList
            // runs further down.
            lcpProfileSetupGridView.DataSource = Tables.LCPProfileList;
            lcpProfileSetupGridView.DeleteColumnIndex = lcpProfileSetupGridView.PrimaryColumnIndex;
            lcpProfileSetupGridView.Columns[0].DataPropertyName = "UniqueID";
            lcpProfileSetupGridView.Columns[1].DataPropertyName = "Name";
            lcpProfileSetupGridView.Columns[2].DataPropertyName = "TypeName";
            lcpProfileSetupGridView.Columns[3].DataPropertyName = "GroupName";
            lcpProfileSetupGridView.Columns[4].DataPropertyName = "DefaultTallyArea";
            lcpProfileSetupGridView.FillerColumn = lcpProfileSetupFillerColumn;
            // The type column offers only these two fixed strings; a stored TypeName that matches
            // neither has no entry in the list.
            lcpProfileSetupTypeColumn.DataSource = new string[]
            {
                "Camera Delegation",
                "Router Control"
            };
            lcpProfileSetupDefaultTallyAreaColumn.DisplayMember = "Name";
            // Default tally area choices come from multiCRTallyAreaList, which was reset earlier
            // in this method, and show each area's Name.
            lcpProfileSetupDefaultTallyAreaColumn.DataSource = Tables.multiCRTallyAreaList;
            lcpProfileSetupGridView.ParentTreeListNode = layoutTree.Nodes["LcpProfilesNode"];

            //UMD Devices Configuration Initialization
            InitializeBindingList(ref Tables.umdDeviceList);

            UMDGridView.AutoGenerateColumns = false;
            UMDGridView.PrimaryColumnIndex = 0;
            // Here the primary column is 0 (UniqueID), and the delete column is taken from
            // UMDDeviceNameColumn.Index instead of copying the primary index as the other grids
            // do.
            UMDGridView.DeleteColumnIndex = UMDDeviceNameColumn.Index;

            UMDGridView.Columns[0].DataPropertyName = "UniqueID";
            UMDGridView.Columns[1].DataPropertyName = "Name";
            UMDGridView.Columns[2].DataPropertyName = "PortName";
            UMDGridView.Columns[3].DataPropertyName = "SerialID";
            UMDGridView.Columns[4].DataPropertyName = "SectionString";
            UMDGridView.Columns[5].DataPropertyName = "ControlStyleName";
            UMDGridView.Columns[6].DataPropertyName = "ControlDescription";
            UMDGridView.Columns[7].DataPropertyName = "ControlOverride";
            UMDGridView.Columns[8].DataPropertyName = "TallyArea";
            UMDGridView.Columns[9].DataPropertyName = "LiveDisplayContent";
            UMDGridView.Columns[10].DataPropertyName = "RTFUserDefinedRawControl";
            UMDGridView.Columns[11].DataPropertyName = "RawExpression";

            UMDGridView.FillerColumn = UMDFillerColumn;
            // The parent node is chosen by position, as the first root node of displaysTree, so
            // reordering that tree's roots changes the parent.
            UMDGridView.ParentTreeListNode = displaysTree.Nodes[0];
            // The style description column serves both as the description column and as the only
            // drag-and-drop column. The GPI out, destination and tally map grids repeat this
            // pairing.
            UMDGridView.DescriptionColumnIndex = UMDStyleDescColumn.Index;

            UMDDevicePortColumn.DisplayMember = "Name";
            // Port choices come from umdPortDeviceList, which portDevFilter was attached to above.
            UMDDevicePortColumn.DataSource = PortDeviceList.umdPortDeviceList;
            UMDControlStyleColumn.DisplayMember = "Name";
            UMDControlStyleColumn.DataSource = Tables.umdControlExpList;
            UMDTallyAreaColumn.DisplayMember = "Name";
            UMDTallyAreaColumn.DataSource = Tables.multiCRTallyAreaList;
            // Bound after umdDeviceList is re-created at the top of this block, so the grid sees
            // the current instance.
            UMDGridView.DataSource = Tables.umdDeviceList;
            UMDGridView.DragDropColumnIndexList.AddRange(new int[] { UMDStyleDescColumn.Index });
            UMDGridView.ExpressionColumns.Add(UMDRawControlColumn);
            UMDGridView.ExpressionColumns.Add(UMDRawExpressionColumn);

            //GPIOutput Configuration initializations
            InitializeBindingList(ref Tables.gpiOutList);

            GPIOutGridView.AutoGenerateColumns = false;
            // Column 0 is SendVirtualOutput, so Name at index 1 is the primary and delete column.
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
            GPIOutGridView.ParentTreeListNode = GPIInputTree.Nodes["GPIOutNode"];
            GPIOutGridView.DescriptionColumnIndex = GPIOutStyleDescColumn.Index;
            GPIOutTallyAreaColumn.DisplayMember = "Name";
            GPIOutTallyAreaColumn.DataSource = Tables.multiCRTallyAreaList;
            // Only the display member is set on the style column; this method gives it no
            // DataSource.
            GPIOutStyleColumn.DisplayMember = "Name";
            GPIOutGridView.DragDropColumnIndexList.AddRange(new int[] { GPIOutStyleDescColumn.Index });
            GPIOutGridView.ExpressionColumns.Add(GPIOutRawControlColumn);
            GPIOutGridView.ExpressionColumns.Add(GPIOutRawExpressionColumn);

            //Source list and grid view initializations
            InitializeBindingList(ref Tables.sourceList);

            sourceGridView.AutoGenerateColumns = false;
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
            sourceGridView.Columns[9].DataPropertyName = "TempSortIndex"; //We're using this to capture the first of mulitple rows contents to enable subsequent, consecutive row pastes

            sourceGridView.FillerColumn = SourceFillerColumn;
            sourceGridView.SortIndexColumn = SourceSortIndexColumn;
            // The parent is taken by index 1, while the sibling grids look up sourceSignalTree
            // nodes by key, so this grid depends on the tree's node order.
            sourceGridView.ParentTreeListNode = sourceSignalTree.Nodes[1];
            // Source dynamic columns use the Device prefix, whereas the signal and tally area
            // grids use Destination.
            sourceGridView.DynamicColumnPrefix = "Device";
            // Drag-and-drop columns are given by their designer Index, so they follow a column if
            // it moves, unlike the literal Columns[n] bindings above.
            sourceGridView.DragDropColumnIndexList.AddRange(new int[] { SourceShortNameColumn.Index, SourceLongNameColumn.Index });
            sourceGridView.PasteCellValidationType = DynamicColumnCellValidationType.INPUT;
            sourceGridView.SetDynamicColumnHeaderTextCallback(DynamicColumnHeaderTextIOSpec);
            sourceGridView.DataSource = Tables.sourceList;

            //Input Definition list and grid initializations
            InitializeBindingList(ref Tables.inputDefinitionList);

            inputDefnGridView.AutoGenerateColumns = false;
            inputDefnGridView.PrimaryColumnIndex = 0;
            inputDefnGridView.DeleteColumnIndex = inputDefnGridView.PrimaryColumnIndex;
            inputDefnGridView.Columns[0].DataPropertyName = "Name";
            // Name is the only column bound by index here; the device and IO columns are bound
            // through their fields.
            inputDefnDeviceColumn.DataPropertyName = "AvailableDeviceName";
            inputDefnDeviceIOColumn.DataPropertyName = "AvailableDeviceIO";

            inputDefnGridView.FillerColumn = inputDefnFillerColumn;
            inputDefnGridView.ParentTreeListNode = sourceSignalTree.Nodes["InputDefsNode"];
            inputDefnGridView.DataSource = Tables.inputDefinitionList;

            inputDefnDeviceColumn.DisplayMember = "AvailableDeviceName";
            inputDefnDeviceColumn.ValueMember = "AvailableDeviceName";
            // Uses the same availability list and the same AvailableDeviceName display/value pair
            // as the signal grid's origin device column.
            inputDefnDeviceColumn.DataSource = availableResourceDevices.AvailabilityList;

            //Destination list, grid view, and filter initializations
            InitializeFilterBindingList(ref Tables.destList);

            destGridView.AutoGenerateColumns = false;
            destGridView.PrimaryColumnIndex = 1;
            destGridView.DeleteColumnIndex = destGridView.PrimaryColumnIndex;

            destGridView.Columns[0].DataPropertyName = "UniqueID";
            destGridView.Columns[1].DataPropertyName = "Name";
            DestDeviceOutputColumn.DataPropertyName = "AvailableDeviceName";
            DestDeviceOutputIOColumn.DataPropertyName = "AvailableDeviceIO";
            // Indices jump from 1 to 4 because the device output columns are bound through their
            // fields; indices 4 to 7 must match the designer's column order.
            destGridView.Columns[4].DataPropertyName = "ControlStyleName";
            destGridView.Columns[5].DataPropertyName = "ControlDescription";
            destGridView.Columns[6].DataPropertyName = "RTFUserDefinedRawControl";
            destGridView.Columns[7].DataPropertyName = "RawExpression";

            destGridView.FillerColumn = DestFillerColumn;
            destGridView.ParentTreeListNode = sourceSignalTree.Nodes["DestinationsNode"];
            destGridView.DescriptionColumnIndex = DestStyleDescColumn.Index;

            // Returns false only for a DeviceOutput that is non-empty and starts with "*_DA::";
            // destinations with a null or empty output pass.
            Predicate<Destination> destFilter = delegate (Destination dest) { return !string.IsNullOrEmpty(dest.DeviceOutput) && dest.DeviceOutput.StartsWith("*_DA::") ? false : true; };
            Tables.destList.Filter(destFilter);

            // Here the filter is attached before DataSource, the reverse of the signal grid's
            // order.
            destGridView.DataSource = Tables.destList;
            DestControlStyleColumn.DisplayMember = "Name";
            // Both members are Name, so ControlStyleName stores the expression's Name text.
            // Choices come from outputControlExpList, which was created earlier in this method.
            DestControlStyleColumn.ValueMember = "Name";
            DestControlStyleColumn.DataSource = Tables.outputControlExpList;
            DestDeviceOutputColumn.DisplayMember = "AvailableDeviceName";
            DestDeviceOutputColumn.ValueMember = "AvailableDeviceName";
            DestDeviceOutputColumn.DataSource = availableResourceDevices.AvailabilityList;
            destGridView.DragDropColumnIndexList.AddRange(new int[] { DestStyleDescColumn.Index });
            destGridView.ExpressionColumns.Add(DestRawControlColumn);
            destGridView.ExpressionColumns.Add(DestRawExpressionColumn);

            //Parallel Device lists
            InitializeBindingList(ref Tables.interfaceDevice4211List);
            InitializeBindingList(ref Tables.interfaceDevice4212List);
            InitializeBindingList(ref Tables.interfaceDeviceRCPList);
            InitializeBindingList(ref Tables.LCPDeviceList);
            InitializeBindingList(ref Tables.LCPProfileLayoutList);
            InitializeBindingList(ref Tables.LCPPanelLayoutList);
            InitializeBindingList(ref Tables.LCPProfileList);
            // Rebinding right after the by-ref call gives the grid the instance that
            // Tables.LCPProfileList holds now.
            lcpProfileSetupGridView.DataSource = Tables.LCPProfileList;
            InitializeBindingList(ref Tables.interfaceDeviceVGPIList);
            InitializeBindingList(ref Tables.interfaceDeviceEmberPlusList);
            InitializeBindingList(ref Tables.interfaceDeviceGrassValleyLDKList);
            InitializeBindingList(ref Tables.interfaceDeviceModbusRtuList);
            InitializeBindingList(ref Tables.interfaceDeviceModbusAsciiList);
            InitializeBindingList(ref Tables.interfaceDeviceSmpte2110List);
            InitializeBindingList(ref Tables.interfaceDeviceFutureList);

            //Parallel Device gridview initializations
            ParallelDeviceGridView.AutoGenerateColumns = false;
            // Column 0 is the IsActive flag, so Name at index 1 is the primary column. This method
            // configures the grid without assigning a DataSource.
            ParallelDeviceGridView.PrimaryColumnIndex = 1;
            ParallelDeviceGridView.DeleteColumnIndex = ParallelDeviceGridView.PrimaryColumnIndex;

            ParallelDeviceGridView.Columns[0].DataPropertyName = "IsActive";
            ParallelDeviceGridView.Columns[1].DataPropertyName = "Name";
            ParallelDeviceGridView.Columns[2].DataPropertyName = "PortName";
            ParallelDeviceGridView.Columns[3].DataPropertyName = "DeviceAddress";
            ParallelDeviceGridView.Columns[4].DataPropertyName = "GroupName";
            ParallelDeviceGridView.Columns[5].DataPropertyName = "ParallelSubType";
            ParallelDeviceGridView.Columns[6].DataPropertyName = "IsTCP";
            ParallelDeviceGridView.Columns[7].DataPropertyName = "ParallelIPAddress";
            ParallelDeviceGridView.Columns[8].DataPropertyName = "ParallelIPPort";
            ParallelDeviceGridView.Columns[9].DataPropertyName = "Serial";
            ParallelDeviceGridView.Columns[10].DataPropertyName = "Size";
            ParallelDeviceGridView.Columns[11].DataPropertyName = "Address";

            ParallelDeviceGridView.ParentTreeListNode = GPIInputTree.Nodes["parallelDevices"];
            ParallelDeviceGridView.FillerColumn = ParallelDeviceFillerColumn;

            //TSI list and grid view initializations
            InitializeBindingList(ref TSISystemList.tsiSystemList);

            TSIGridView.AutoGenerateColumns = false;
            // Active and Backup occupy columns 0 and 1, so Name at index 2 is the primary and
            // delete column.
            TSIGridView.PrimaryColumnIndex = 2;
            TSIGridView.DeleteColumnIndex = TSIGridView.PrimaryColumnIndex;

            TSIGridView.Columns[0].DataPropertyName = "Active";
            TSIGridView.Columns[1].DataPropertyName = "Backup";
            TSIGridView.Columns[2].DataPropertyName = "Name";
            TSIGridView.Columns[3].DataPropertyName = "Platform";
            TSIGridView.Columns[4].DataPropertyName = "InterfaceNumber";
            TSIGridView.Columns[5].DataPropertyName = "IPAddress";
            TSIGridView.Columns[6].DataPropertyName = "SerialNumber";
            TSIGridView.Columns[7].DataPropertyName = "NetworkName";
            TSIGridView.Columns[8].DataPropertyName = "StatusRunning";
            TSIGridView.Columns[9].DataPropertyName = "StatusAcoState";
            TSIGridView.Columns[10].DataPropertyName = "ControlRestart";
            TSIGridView.Columns[11].DataPropertyName = "ControlClearRestart";
            TSIGridView.Columns[12].DataPropertyName = "ControlReboot";
            TSIGridView.Columns[13].DataPropertyName = "ControlToggleACO";
            TSIGridView.Columns[14].DataPropertyName = "ControlGanged";

            TSIGridView.FillerColumn = TSIFillerColumn;
            // The parent is the first root node of hardwareTree, chosen by position.
            TSIGridView.ParentTreeListNode = hardwareTree.Nodes[0];

            TSIGridView.DataSource = TSISystemList.tsiSystemList;

            //Resource IO gridview initializations
            resIOGridView.AutoGenerateColumns = false;
            // UniqueID comes first, so the primary and delete column is Name at index 1.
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
            // Short and long name columns are drag-and-drop targets, the same pair as the source
            // grid.
            resIOGridView.DragDropColumnIndexList.AddRange(new int[] { ResourceIOShortNameColumn.Index, ResourceIOLongNameColumn.Index });

            //GPIInput definition initializations
            GPIInputDefinitionGridView.AutoGenerateColumns = false;
            GPIInputDefinitionGridView.PrimaryColumnIndex = 0;
            GPIInputDefinitionGridView.DeleteColumnIndex = GPIInputDefinitionGridView.PrimaryColumnIndex;

            GPIInputDefinitionGridView.Columns[0].DataPropertyName = "Name";
            GPIInputDefinitionGridView.Columns[1].DataPropertyName = "Value";
            GPIInputDefinitionGridView.Columns[2].DataPropertyName = "Address";
            GPIInputDefinitionGridView.Columns[3].DataPropertyName = "TriggerLiveUpdate";
            GPIInputDefinitionGridView.Columns[4].DataPropertyName = "SelectedColor";

            GPIInputDefinitionGridView.FillerColumn = gpiInputDefFillerColumn;
            GPIInputDefinitionGridView.ParentTreeListNode = GPIInputTree.Nodes["GPIInNode"];

            //RCP Panel and button group initializations
            macroEditorGridView.AutoGenerateColumns = false;
            macroEditorGridView.PrimaryColumnIndex = 0;
            macroEditorGridView.DeleteColumnIndex = macroEditorGridView.PrimaryColumnIndex;

            macroEditorGridView.Columns[0].DataPropertyName = "Name";
            macroEditorGridView.Columns[1].DataPropertyName = "Value";
            macroEditorGridView.Columns[2].DataPropertyName = "Comment";

            macroEditorGridView.FillerColumn = RCPMacroFillerColumn;
            macroEditorGridView.ParentTreeListNode = layoutTree.Nodes["RCPGroupPropNode"];

            // Created after the macro editor setup and before RCPButtonGroupsGridView binds it.
            // The style column draws its choices from the LED control expression list reset at the
            // start of this method.
            InitializeBindingList(ref Tables.RCPButtonGroupList);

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
            RCPBtnGroupsControlStyleColumn.DataSource = Tables.LEDControlExpList;
            RCPButtonGroupsGridView.DataSource = Tables.RCPButtonGroupList;

            //tally map initialization
            InitializeBindingList(ref Tables.tallyMapList);

            tallyMapInputsGridView.AutoGenerateColumns = false;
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
            tallyMapInputsGridView.DescriptionColumnIndex = tallyMapInputObjectsColumn.Index;

            // The cell shows TallyInputStyleName but stores Name. Example: an item with
            // TallyInputStyleName "Red Tally" and Name "RED" displays Red Tally and writes RED to
            // ControlStyleName.
            tallyMapControlStyleColumn.DisplayMember = "TallyInputStyleName";
            tallyMapControlStyleColumn.ValueMember = "Name";
            tallyMapControlStyleColumn.DataSource = availableTallyMapInputStyles.AvailabilityList;
            tallyMapInputsGridView.DragDropColumnIndexList.AddRange(new int[] { tallyMapInputObjectsColumn.Index });
            tallyMapInputsGridView.ExpressionColumns.Add(tallyMapRawControlColumn);
            tallyMapInputsGridView.ExpressionColumns.Add(tallyMapRawExpressionColumn);

            // Built from gpiPortDeviceList after that list was re-created by ref, so the map
            // receives the current instance.
            parallelAddressMap = new ParallelInterfaceAddressMap(PortDeviceList.gpiPortDeviceList);
            expressionDefinition = new FunctionDefinition();
            
            // Runs only after every grid above has its columns, filler column and parent node set.
            ResetDefaultColumnPagesForGridViews();

            // Prefix keys are assigned per grid; the input definition and tally map input grids
            // both use INPUT_.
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

            #endregion
            #region Form Initialization
            // With OwnerDrawAll the tree raises DrawNode for every node, and the handler paints
            // the whole node, text included.
            foreach (MultiselectTreeView w in treeViewList)
            {
                w.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            }

            mainMenu.Renderer = new Components.GardadexStyleToolStripRenderer(new Components.GardadexStyleColorTable());

            ToolStripMenuItem[] menuStrip = new ToolStripMenuItem[]
            {
                fileToolStripMenuItem,editStripMenuItem, insertToolStripMenuItem,viewToolStripMenuItem,
                toolsToolStripMenuItem,managementToolStripMenuItem, helpToolStripMenuItem
            };

            // Every top-level menu dropdown gets the same background colour, RGB 50, 55, 61, to go
            // with the custom renderer set above.
            foreach (ToolStripMenuItem t in menuStrip )
            {
                t.DropDown.BackColor = Color.FromArgb(50, 55, 61);
            }

            // Starts with no menu dropdown marked as open.
            isMenuDropDownOpen = false;

            // initialize Function Key Assignments
            // default functions
            InitFuncKeyAssignment();

            // Selective TSI update state is reset after the full-update flag was set true at the
            // start of this method.
            ResetSelectiveTSIUpdateVars();

            // These steps run last, once all grids and menus exist. The backup-session menu item
            // is refreshed and the data comms status display starts hidden.
            ShowBackupSessionToTSIToolStripMenuItem();
            DataComsStatusVisible(false);

            #endregion
        }
    }
}

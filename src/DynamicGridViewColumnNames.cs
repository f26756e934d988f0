/*
 * Builds a table that ties string keys to specific columns in the application's table grid views,
 * then answers queries against that table. The constructor asks frmTallySystem for each grid view
 * by GridType and finds each column by its Name. It stores one GridViewColumnStruct per key, with
 * a flag marking whether the column counts as visible. The lookup methods scan that array in
 * declaration order: by key, to return one row, its column or that column's index; or by grid
 * view, to return that grid's distinct columns, optionally filtered on the flag. The table is
 * filled only in the constructor and never rebuilt, so every answer uses the column objects
 * captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace TallyConsoleApplication
{
	/// <summary>
	/// Each instance builds and owns its own gridViewColumnTable, so every new instance looks up
	/// every grid view and column again.
	/// </summary>
	public class DynamicGridViewColumnNames
	{
	   /// <summary>
	   /// The grid views must already hold their named columns when this runs, because each column
	   /// object is captured here once. A column added to a grid afterwards is missing from the
	   /// table, and one removed later stays in it. Every grid view is dereferenced through Columns
	   /// while the array is built, so a null grid view from GetGridView makes construction throw a
	   /// NullReferenceException.
	   /// </summary>
	   public DynamicGridViewColumnNames() {

        // Each local holds one grid view so that the entries below can name both the grid and its
        // column; all 21 grid views are fetched before any entry is created.
        DynamicTableGridView tsiSystemsGridView = frmTallySystem.GetGridView(GridType.TSI_SYSTEMS);
        DynamicTableGridView portDeviceGridView = frmTallySystem.GetGridView(GridType.PORT_DEVICE);
        DynamicTableGridView resourceIOGridView = frmTallySystem.GetGridView(GridType.RESOURCE_IO_ITEMS);
        DynamicTableGridView umdDeviceGridView = frmTallySystem.GetGridView(GridType.UMD_DEVICE);
        DynamicTableGridView parallelDevicePortGridView = frmTallySystem.GetGridView(GridType.PARALLEL_DEVICE_INTERFACE);
        DynamicTableGridView gpiInputDefnGridView = frmTallySystem.GetGridView(GridType.GPI_INPUT_DEFINITIONS);
        DynamicTableGridView gpiOutputGridView = frmTallySystem.GetGridView(GridType.GPI_OUTPUT);
        DynamicTableGridView sourceGridView = frmTallySystem.GetGridView(GridType.SOURCE);
        DynamicTableGridView inputDefnGridView = frmTallySystem.GetGridView(GridType.INPUT_DEFINITIONS);
        DynamicTableGridView signalGridView = frmTallySystem.GetGridView(GridType.SIGNALS);
        DynamicTableGridView destinationGridView = frmTallySystem.GetGridView(GridType.DESTINATION);
        DynamicTableGridView tallyAreasListGridView = frmTallySystem.GetGridView(GridType.TALLY_AREAS_LIST);
        DynamicTableGridView tallyAreaGridView = frmTallySystem.GetGridView(GridType.TALLY_AREA);
        DynamicTableGridView monitorWallGridView = frmTallySystem.GetGridView(GridType.MONITOR_WALL);
        DynamicTableGridView deviceExpGridView = frmTallySystem.GetGridView(GridType.STATUS_DEVICE_EXPRESSION);
        DynamicTableGridView crosspointGridView = frmTallySystem.GetGridView(GridType.OUTPUT_CONTROL);
        DynamicTableGridView subroutineGridView = frmTallySystem.GetGridView(GridType.GLOBAL_EXPRESSION);
        DynamicTableGridView rcpMacroDefGridView = frmTallySystem.GetGridView(GridType.RCP_MACRO_DEFINITIONS);
        DynamicTableGridView rcpBtnGroupsGridView = frmTallySystem.GetGridView(GridType.RCP_BUTTON_GROUPS);
        DynamicTableGridView tallyMapInputsGridView = frmTallySystem.GetGridView(GridType.TALLY_MAP_INPUTS);
        DynamicTableGridView lcpProfileSetupGridView = frmTallySystem.GetGridView(GridType.LCP_PROFILE_SETUP);

        // Entries are grouped by grid view, and their order matters. GetColumnProperty returns the
        // first row whose key matches, and the per-grid list methods return columns in the order
        // their first row appears here. Rows built with the three-argument constructor are
        // visible; the ten rows passing false (the TSI backup, platform and ganged columns, plus
        // several unique ID and sort index columns) land in GetInvisibleColumns instead of
        // GetVisibleColumns. The UMD, GPI and RCP status expression keys all point at the same
        // deviceExpGridView columns.
        gridViewColumnTable = new GridViewColumnStruct[] {
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColActive", tsiSystemsGridView.Columns["ActiveTSIColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColBackup", tsiSystemsGridView.Columns["BackupTSIColumn"], false ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColName", tsiSystemsGridView.Columns["TSINameColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColInterfaceNum", tsiSystemsGridView.Columns["TSIInterfaceColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColIPAddress", tsiSystemsGridView.Columns["TSIAddressColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColPlatform", tsiSystemsGridView.Columns["TSIPlatformColumn"], false ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColSerialNumber", tsiSystemsGridView.Columns["TSISerialNumberColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColNetworkName", tsiSystemsGridView.Columns["TSINetworksColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColStatusRunning", tsiSystemsGridView.Columns["TSIStatusRunningColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColAcoState", tsiSystemsGridView.Columns["TSIStatusAcoStateColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColControlRestart", tsiSystemsGridView.Columns["TSIControlRestartColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColControlClearRestart", tsiSystemsGridView.Columns["TSIControlClearRestartColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColControlReboot", tsiSystemsGridView.Columns["TSIControlRebootColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColControlToggleACO", tsiSystemsGridView.Columns["TSIControlToggleACOColumn"] ),
          new GridViewColumnStruct( tsiSystemsGridView, "TSISystemColControlGanged", tsiSystemsGridView.Columns["TSIControlGangedColumn"], false ),

          new GridViewColumnStruct( portDeviceGridView, "CommPortColID",  portDeviceGridView.Columns["PortUniqueIDColumn"], false),
          new GridViewColumnStruct( portDeviceGridView, "CommPortColName",  portDeviceGridView.Columns["PortNameColumn"]),
          new GridViewColumnStruct( portDeviceGridView, "CommPortAliasName",  portDeviceGridView.Columns["PortAliasColumn"]),
          new GridViewColumnStruct( portDeviceGridView, "CommPortColTSI", portDeviceGridView.Columns["PortTSIColumn"]),
          new GridViewColumnStruct( portDeviceGridView, "CommPortColType", portDeviceGridView.Columns["PortTypeColumn"]),
          new GridViewColumnStruct( portDeviceGridView, "CommPortColLevel",  portDeviceGridView.Columns["RouterLevelColumn"]),
          new GridViewColumnStruct( portDeviceGridView, "CommPortColProtocol", portDeviceGridView.Columns["PortProtocolColumn"]),
          new GridViewColumnStruct( portDeviceGridView, "CommPortColPortName", portDeviceGridView.Columns["ParallelPortColumn"]),
          new GridViewColumnStruct( portDeviceGridView, "CommPortColUMDGroupName", portDeviceGridView.Columns["UMDGroupNameColumn"]),
          new GridViewColumnStruct( portDeviceGridView, "CommPortColAddress", portDeviceGridView.Columns["ParallelAddressColumn"]),
          new GridViewColumnStruct( portDeviceGridView, "CommPortColPrimaryIP", portDeviceGridView.Columns["UMDPrimaryIPColumn"]),

          new GridViewColumnStruct( umdDeviceGridView, "DisplayColID",  umdDeviceGridView.Columns["UMDUniqueID"], false),
          new GridViewColumnStruct( umdDeviceGridView, "DisplayColName",  umdDeviceGridView.Columns["UMDDeviceNameColumn"]),
          new GridViewColumnStruct( umdDeviceGridView, "DisplayColPort",  umdDeviceGridView.Columns["UMDDevicePortColumn"]),
          new GridViewColumnStruct( umdDeviceGridView, "DisplayColSerial",  umdDeviceGridView.Columns["UMDSerialIDColumn"]),
          new GridViewColumnStruct( umdDeviceGridView, "DisplayColSection",  umdDeviceGridView.Columns["UMDSectionColumn"]),
          new GridViewColumnStruct( umdDeviceGridView, "DisplayColTallyArea",  umdDeviceGridView.Columns["UMDTallyAreaColumn"]),
          new GridViewColumnStruct( umdDeviceGridView, "DisplayColMonitoringStyle", umdDeviceGridView.Columns["UMDControlStyleColumn"]),  
          new GridViewColumnStruct( umdDeviceGridView, "DisplayColMonitoringDesc", umdDeviceGridView.Columns["UMDStyleDescColumn"]),  
          new GridViewColumnStruct( umdDeviceGridView, "DisplayColTextOverride", umdDeviceGridView.Columns["UMDStyleOverrideColumn"]),
          new GridViewColumnStruct( umdDeviceGridView, "DisplayColLiveView", umdDeviceGridView.Columns["UMDSRDisplayColumn"]),
          new GridViewColumnStruct( umdDeviceGridView, "DisplayColRawControl", umdDeviceGridView.Columns["UMDRawControlColumn"]),
          new GridViewColumnStruct( umdDeviceGridView, "DisplayColRawExpression", umdDeviceGridView.Columns["UMDRawExpressionColumn"]),

          new GridViewColumnStruct( parallelDevicePortGridView, "ParallelColActive", parallelDevicePortGridView.Columns["ParallelDeviceActiveColumn"] ),
          new GridViewColumnStruct( parallelDevicePortGridView, "ParallelColName", parallelDevicePortGridView.Columns["ParallelDeviceNameColumn"]),
          new GridViewColumnStruct( parallelDevicePortGridView, "ParallelColPort", parallelDevicePortGridView.Columns["ParallelDevicePortColumn"]),
          new GridViewColumnStruct( parallelDevicePortGridView, "ParallelColDeviceAddress", parallelDevicePortGridView.Columns["ParallelDeviceDeviceAddressColumn"]),
          new GridViewColumnStruct( parallelDevicePortGridView, "ParallelColGroupName", parallelDevicePortGridView.Columns["ParallelDeviceGroupNameColumn"]),
          new GridViewColumnStruct( parallelDevicePortGridView, "ParallelColType", parallelDevicePortGridView.Columns["ParallelDeviceTXITypeColumn"]),
          new GridViewColumnStruct( parallelDevicePortGridView, "ParallelColIPAddress", parallelDevicePortGridView.Columns["ParallelDeviceIPAddressColumn"]),
          new GridViewColumnStruct( parallelDevicePortGridView, "ParallelColIPPort", parallelDevicePortGridView.Columns["ParallelDeviceIPPortColumn"]),
          new GridViewColumnStruct( parallelDevicePortGridView, "ParallelColSerial", parallelDevicePortGridView.Columns["ParallelDeviceRCPSerialColumn"]),
          new GridViewColumnStruct( parallelDevicePortGridView, "ParallelColSize", parallelDevicePortGridView.Columns["ParallelDeviceSizeColumn"] ),
          new GridViewColumnStruct( parallelDevicePortGridView, "ParallelColAddress", parallelDevicePortGridView.Columns["ParallelDeviceAddressColumn"]),

          new GridViewColumnStruct( gpiInputDefnGridView, "GPIInputColAlias", gpiInputDefnGridView.Columns["gpiInputAliasColumn"] ),
          new GridViewColumnStruct( gpiInputDefnGridView, "GPIInputColNumber", gpiInputDefnGridView.Columns["gpiInputNumberColumn"] ),
          new GridViewColumnStruct( gpiInputDefnGridView, "GPIInputColAddress", gpiInputDefnGridView.Columns["gpiInputAddressColumn"] ),
          new GridViewColumnStruct( gpiInputDefnGridView, "GPIInputColLiveDisp", gpiInputDefnGridView.Columns["gpiInputLiveDispColumn"] ),
          new GridViewColumnStruct( gpiInputDefnGridView, "GPIInputColColor",   gpiInputDefnGridView.Columns["gpiInputColorSelectColumn"] ),

          new GridViewColumnStruct( gpiOutputGridView, "GPIOutputColSendVirtual",   gpiOutputGridView.Columns["GPIOutSendVirtualColumn"] ),
          new GridViewColumnStruct( gpiOutputGridView, "GPIOutputColName",   gpiOutputGridView.Columns["GPIOutNameColumn"] ),
          new GridViewColumnStruct( gpiOutputGridView, "GPIOutputColAddress",   gpiOutputGridView.Columns["GPIOutAddressColumn"] ),
          new GridViewColumnStruct( gpiOutputGridView, "GPIOutputColSize",   gpiOutputGridView.Columns["GPIOutSizeColumn"] ),
          new GridViewColumnStruct( gpiOutputGridView, "GPIOutputColMonitoringStyle",   gpiOutputGridView.Columns["GPIOutStyleColumn"] ),
          new GridViewColumnStruct( gpiOutputGridView, "GPIOutputColMonitoringDesc",   gpiOutputGridView.Columns["GPIOutStyleDescColumn"] ),
          new GridViewColumnStruct( gpiOutputGridView, "GPIOutputColTallyArea",   gpiOutputGridView.Columns["GPIOutTallyAreaColumn"] ),
          new GridViewColumnStruct( gpiOutputGridView, "GPIOutputColLiveDisp",   gpiOutputGridView.Columns["GPIOutLiveDispColumn"] ),
          new GridViewColumnStruct( gpiOutputGridView, "GPIOutputColColor",   gpiOutputGridView.Columns["GPIOutColorColumn"] ),
          new GridViewColumnStruct( gpiOutputGridView, "GPIOutputColRawControl",   gpiOutputGridView.Columns["GPIOutRawControlColumn"] ),
          new GridViewColumnStruct( gpiOutputGridView, "GPIOutputColRawExpression",   gpiOutputGridView.Columns["GPIOutRawExpressionColumn"] ),

          new GridViewColumnStruct( signalGridView, "SignalColID",   signalGridView.Columns["SignalUniqueIDColumn"], false ),
          new GridViewColumnStruct( signalGridView, "SignalColName",   signalGridView.Columns["SignalNameColumn"] ),
          new GridViewColumnStruct( signalGridView, "SignalColOriginDevice",   signalGridView.Columns["SignalOriginDeviceColumn"] ),
          new GridViewColumnStruct( signalGridView, "SignalColOriginIO",   signalGridView.Columns["SignalOriginIOColumn"] ),
          new GridViewColumnStruct( signalGridView, "SignalColSortIdx",   signalGridView.Columns["SignalSortIndexColumn"], false ),
  
          new GridViewColumnStruct( sourceGridView, "SourceColID",   sourceGridView.Columns["SourceUniqueIDColumn"], true ),
          new GridViewColumnStruct( sourceGridView, "SourceColName",   sourceGridView.Columns["SourceNameColumn"] ),
          new GridViewColumnStruct( sourceGridView, "SourceColShort",   sourceGridView.Columns["SourceShortNameColumn"] ),
          new GridViewColumnStruct( sourceGridView, "SourceColLong",   sourceGridView.Columns["SourceLongNameColumn"] ),
          new GridViewColumnStruct( sourceGridView, "SourceColAlias",   sourceGridView.Columns["SourceAliasColumn"] ),
          new GridViewColumnStruct( sourceGridView, "SourceColStyleA",   sourceGridView.Columns["SourceStyleAColumn"] ),
          new GridViewColumnStruct( sourceGridView, "SourceColStyleB",   sourceGridView.Columns["SourceStyleBColumn"] ),
          new GridViewColumnStruct( sourceGridView, "SourceColRedirect",   sourceGridView.Columns["SourceRedirectColumn"] ),
          new GridViewColumnStruct( sourceGridView, "SourceColPriority",   sourceGridView.Columns["SourcePriorityColumn"] ),
          new GridViewColumnStruct( sourceGridView, "SourceColSortIdx",   sourceGridView.Columns["SourceSortIndexColumn"], false ),

          new GridViewColumnStruct( inputDefnGridView, "InputDefColAlias",   inputDefnGridView.Columns["inputDefnAliasColumn"] ),
          new GridViewColumnStruct( inputDefnGridView, "InputDefColDevice",   inputDefnGridView.Columns["inputDefnDeviceColumn"] ),
          new GridViewColumnStruct( inputDefnGridView, "InputDefColDeviceIO",   inputDefnGridView.Columns["inputDefnDeviceIOColumn"] ),

         
		  new GridViewColumnStruct( destinationGridView, "DestColID",   destinationGridView.Columns["DestinationUniqueIDColumn"], false ),
          new GridViewColumnStruct( destinationGridView, "DestColName",   destinationGridView.Columns["DestinationNameColumn"] ),
          new GridViewColumnStruct( destinationGridView, "DestColOutputDevice",   destinationGridView.Columns["DestDeviceOutputColumn"] ),
          new GridViewColumnStruct( destinationGridView, "DestColOutputIO",   destinationGridView.Columns["DestDeviceOutputIOColumn"] ),
          new GridViewColumnStruct( destinationGridView, "DestColStyle",   destinationGridView.Columns["DestControlStyleColumn"] ),
          new GridViewColumnStruct( destinationGridView, "DestColStyleDesc",   destinationGridView.Columns["DestStyleDescColumn"] ),
          new GridViewColumnStruct( destinationGridView, "DestColRawControl",   destinationGridView.Columns["DestRawControlColumn"] ),
          new GridViewColumnStruct( destinationGridView, "DestColRawExpression",   destinationGridView.Columns["DestRawExpressionColumn"] ),

         
		  new GridViewColumnStruct( resourceIOGridView, "ResIOColID",   resourceIOGridView.Columns["ResourceIOUniqueIDColumn"], false ),
          new GridViewColumnStruct( resourceIOGridView, "ResIOColName",   resourceIOGridView.Columns["ResourceIONameColumn"] ),
          new GridViewColumnStruct( resourceIOGridView, "ResIOColShort",   resourceIOGridView.Columns["ResourceIOShortNameColumn"] ),
          new GridViewColumnStruct( resourceIOGridView, "ResIOColLong",   resourceIOGridView.Columns["ResourceIOLongNameColumn"] ),
          new GridViewColumnStruct( resourceIOGridView, "ResIOColStyleA",   resourceIOGridView.Columns["ResourceIOStyleAColumn"] ),
          new GridViewColumnStruct( resourceIOGridView, "ResIOColStyleB",   resourceIOGridView.Columns["ResourceIOStyleBColumn"] ),
          new GridViewColumnStruct( resourceIOGridView, "ResIOColInputType",   resourceIOGridView.Columns["ResourceIOReentryColumn"] ),
          new GridViewColumnStruct( resourceIOGridView, "ResIOColRedirect",   resourceIOGridView.Columns["ResourceIORedirectColumn"] ),
          new GridViewColumnStruct( resourceIOGridView, "ResIOColPriority",   resourceIOGridView.Columns["ResourceIOPriorityColumn"] ),

		  new GridViewColumnStruct( tallyAreasListGridView, "TallyAreasListColName",   tallyAreasListGridView.Columns["taNameColumn"] ),
		  new GridViewColumnStruct( tallyAreasListGridView, "TallyAreasListColAlias",   tallyAreasListGridView.Columns["taAliasColumn"] ),

          new GridViewColumnStruct( tallyAreaGridView, "TallyAreaColTypeName",   tallyAreaGridView.Columns["TallyTypeColumn"] ),

		  new GridViewColumnStruct( lcpProfileSetupGridView, "lcpProfileSetupUniqueID",   lcpProfileSetupGridView.Columns["lcpProfileSetupUniqueIDColumn"] ),
		  new GridViewColumnStruct( lcpProfileSetupGridView, "lcpProfileSetupName",   lcpProfileSetupGridView.Columns["lcpProfileSetupNameColumn"] ),
          new GridViewColumnStruct( lcpProfileSetupGridView, "lcpProfileSetupType", lcpProfileSetupGridView.Columns["lcpProfileSetupTypeColumn"] ),
          new GridViewColumnStruct( lcpProfileSetupGridView, "lcpProfileSetupGroupName", lcpProfileSetupGridView.Columns["lcpProfileSetupGroupNameColumn"] ),
          new GridViewColumnStruct( lcpProfileSetupGridView, "lcpProfileSetupDefaultTallyArea", lcpProfileSetupGridView.Columns["lcpProfileSetupDefaultTallyAreaColumn"] ),
          new GridViewColumnStruct( lcpProfileSetupGridView, "lcpProfileSetupFiller", lcpProfileSetupGridView.Columns["lcpProfileSetupFillerColumn"] ),

		  new GridViewColumnStruct( monitorWallGridView, "MonitorWallColName",   monitorWallGridView.Columns["MonitorWallNameColumn"] ),
		  new GridViewColumnStruct( monitorWallGridView, "MonitorWallColStatus",   monitorWallGridView.Columns["MonitorWallViewButtonColumn"] ),

         
	      new GridViewColumnStruct( rcpBtnGroupsGridView, "RCPGroupColName",   rcpBtnGroupsGridView.Columns["RCPBtnGroupsNameColumn"] ),
          new GridViewColumnStruct( rcpBtnGroupsGridView, "RCPGroupColStyle",   rcpBtnGroupsGridView.Columns["RCPBtnGroupsControlStyleColumn"] ),
          new GridViewColumnStruct( rcpBtnGroupsGridView, "RCPGroupColAssigned",   rcpBtnGroupsGridView.Columns["RCPBtnGroupsMacrosColumn"] ),
          new GridViewColumnStruct( rcpBtnGroupsGridView, "RCPGroupColComments", rcpBtnGroupsGridView.Columns["RCPBtnGroupsCommentColumn"] ),
          new GridViewColumnStruct( rcpMacroDefGridView, "MacroDefColName", rcpMacroDefGridView.Columns["RCPMacroNameColumn"] ),
		  new GridViewColumnStruct( rcpMacroDefGridView, "MacroDefColValue", rcpMacroDefGridView.Columns["RCPMacroValueColumn"] ),
		  new GridViewColumnStruct( rcpMacroDefGridView, "MacroDefColComment", rcpMacroDefGridView.Columns["RCPMacroCommentColumn"] ),

         
	      new GridViewColumnStruct( tallyMapInputsGridView, "TallyMapInputsColName",   tallyMapInputsGridView.Columns["tallyMapNameColumn"] ),
		  new GridViewColumnStruct( tallyMapInputsGridView, "TallyMapInputsColStyle",   tallyMapInputsGridView.Columns["tallyMapControlStyleColumn"] ),
		  new GridViewColumnStruct( tallyMapInputsGridView, "TallyMapInputsColDesc",   tallyMapInputsGridView.Columns["tallyMapInputObjectsColumn"] ),
		  new GridViewColumnStruct( tallyMapInputsGridView, "TallyMapInputsColOutDevType",   tallyMapInputsGridView.Columns["tallyMapOutputTypeColumn"] ),
		  new GridViewColumnStruct( tallyMapInputsGridView, "TallyMapInputsColRawControl",   tallyMapInputsGridView.Columns["tallyMapRawControlColumn"] ),
		  new GridViewColumnStruct( tallyMapInputsGridView, "TallyMapInputsColRawExpression",   tallyMapInputsGridView.Columns["tallyMapRawExpressionColumn"] ),

         
		  new GridViewColumnStruct( deviceExpGridView, "UMDStatusExpName", deviceExpGridView.Columns["deviceExpNameColumn"] ),
		  new GridViewColumnStruct( deviceExpGridView, "UMDStatusExpStyleType",   deviceExpGridView.Columns["deviceExpStyleTypeColumn"] ),
		  new GridViewColumnStruct( deviceExpGridView, "UMDStatusExpDefault",   deviceExpGridView.Columns["deviceExpDefaultColumn"] ),
		  new GridViewColumnStruct( deviceExpGridView, "UMDStatusExpControlExp",   deviceExpGridView.Columns["deviceExpControlColumn"] ),
		  new GridViewColumnStruct( deviceExpGridView, "UMDStatusExpTallyMapExp",   deviceExpGridView.Columns["deviceExpTallyMapCtrlColumn"] ),
		  new GridViewColumnStruct( deviceExpGridView, "UMDStatusExpDesc",   deviceExpGridView.Columns["deviceExpDescColumn"] ),
		  new GridViewColumnStruct( deviceExpGridView, "UMDStatusExpComment",   deviceExpGridView.Columns["deviceExpCommentColumn"] ),
          new GridViewColumnStruct( deviceExpGridView, "GPIStatusExpName", deviceExpGridView.Columns["deviceExpNameColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "GPIStatusExpStyleType", deviceExpGridView.Columns["deviceExpStyleTypeColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "GPIStatusExpDefault", deviceExpGridView.Columns["deviceExpDefaultColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "GPIStatusExpControlExp", deviceExpGridView.Columns["deviceExpControlColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "GPIStatusExpTallyMapExp", deviceExpGridView.Columns["deviceExpTallyMapCtrlColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "GPIStatusExpDesc", deviceExpGridView.Columns["deviceExpDescColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "GPIStatusExpTallyMapInputLbl", deviceExpGridView.Columns["deviceExpTallyMapInputLabelColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "GPIStatusExpComment", deviceExpGridView.Columns["deviceExpCommentColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "RCPStatusExpName", deviceExpGridView.Columns["deviceExpNameColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "RCPStatusExpStyleType", deviceExpGridView.Columns["deviceExpStyleTypeColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "RCPStatusExpDefault", deviceExpGridView.Columns["deviceExpDefaultColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "RCPStatusExpControlExp", deviceExpGridView.Columns["deviceExpControlColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "RCPStatusExpTallyMapExp", deviceExpGridView.Columns["deviceExpTallyMapCtrlColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "RCPStatusExpDesc", deviceExpGridView.Columns["deviceExpDescColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "RCPStatusExpTallyMapInputLbl", deviceExpGridView.Columns["deviceExpTallyMapInputLabelColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "RCPStatusExpBtnLbl", deviceExpGridView.Columns["deviceExpRCPButtonNameColumn"]),
          new GridViewColumnStruct( deviceExpGridView, "RCPStatusExpComment", deviceExpGridView.Columns["deviceExpCommentColumn"]),
		 
          new GridViewColumnStruct( crosspointGridView, "CrosspointColName", crosspointGridView.Columns["outCtrlStyleColumn"]),
          new GridViewColumnStruct( crosspointGridView, "CrosspointColDefault", crosspointGridView.Columns["outCtrlDefaultColumn"]),
          new GridViewColumnStruct( crosspointGridView, "CrosspointColExpression", crosspointGridView.Columns["outCtrlControlColumn"]),
          new GridViewColumnStruct( crosspointGridView, "CrosspointColTallyMapExp", crosspointGridView.Columns["outCtrlTallyMapCtrlColumn"]),
          new GridViewColumnStruct( crosspointGridView, "CrosspointColDesc", crosspointGridView.Columns["outCtrlDescColumn"]),
          new GridViewColumnStruct( crosspointGridView, "CrosspointColComment", crosspointGridView.Columns["outCtrlCommentColumn"]),

          new GridViewColumnStruct( subroutineGridView, "SubroutineColName", subroutineGridView.Columns["SubroutineNameColumn"]),
          new GridViewColumnStruct( subroutineGridView, "SubroutineColExpression", subroutineGridView.Columns["SubroutineExpressionColumn"]),
          new GridViewColumnStruct( subroutineGridView, "SubroutineColComment", subroutineGridView.Columns["SubroutineCommentColumn"])
          
        };
		
	   }

    /// <summary>
    /// One row of the table: a grid view, the key that callers look up, the column taken from that
    /// grid, and a visibility flag. The flag is only recorded; nothing in this class sets the
    /// column's own Visible property.
    /// </summary>
    public class GridViewColumnStruct
    {
      /// <summary>
      /// The grid view the column belongs to; GetColumns, GetVisibleColumns and GetInvisibleColumns
      /// select rows by comparing this field with the grid view passed in, using ==.
      /// </summary>
      public DynamicTableGridView _gridView;
      /// <summary>
      /// The lookup key, matched by exact, case-sensitive string equality, so "lcpProfileSetupName"
      /// and "LcpProfileSetupName" would be different keys.
      /// </summary>
      public string _customInterfaceNodeName;
      /// <summary>
      /// Column object taken from the grid's Columns collection by Name at construction; several
      /// rows can hold the same column object, as the status expression rows do.
      /// </summary>
      public DataGridViewColumn _column;
      /// <summary>
      /// True unless the four-argument constructor was given false; decides whether
      /// GetVisibleColumns or GetInvisibleColumns reports this row's column.
      /// </summary>
      public bool _visible;

      /// <summary>
      /// Short form of the four-argument constructor with visible set to true; most rows in the
      /// table use it.
      /// </summary>
      public GridViewColumnStruct(DynamicTableGridView gridview, string interfaceNodeName, DataGridViewColumn col) {
         _gridView = gridview;
         _customInterfaceNodeName = interfaceNodeName;
         _column = col;
         _visible = true;
      }

      /// <summary>
      /// Stores the arguments as given, with no checks for null or duplicates; visible decides
      /// which filtered column list the row appears in.
      /// </summary>
      public GridViewColumnStruct(DynamicTableGridView gridview, string interfaceNodeName, DataGridViewColumn col, bool visible)
      {
         _gridView = gridview;
         _customInterfaceNodeName = interfaceNodeName;
         _column = col;
         _visible = visible;
      }
    }

      /// <summary>
      /// Assigned only in the constructor; every lookup below reads it, and ColumnNameList exposes
      /// it as is.
      /// </summary>
      private GridViewColumnStruct[] gridViewColumnTable;

      /// <summary>
      /// Looks up the key through GetColumnProperty and returns the row's column, so an unknown key
      /// gives null rather than an exception; callers must check for null.
      /// </summary>
      public DataGridViewColumn GetColumn(string customInterfaceNodeName)
      {
         // Reusing GetColumnProperty keeps the first-match rule in one place for every key lookup.
         GridViewColumnStruct colProp = GetColumnProperty(customInterfaceNodeName);
         // Guards against the null returned for an unmatched key before _column is read.
         if(colProp != null)
         return colProp._column;

         // Null here means only that the key was not found.
         return null;
      }

      /// <summary>
      /// Scans the 157 rows in declaration order and returns the first whose key equals
      /// customInterfaceNodeName, so each call costs up to 157 string comparisons. For example,
      /// "SourceColID" is found after the TSI, port, UMD, parallel, GPI and signal rows have been
      /// passed.
      /// </summary>
      public GridViewColumnStruct GetColumnProperty(string customInterfaceNodeName)
      {
         // No index or dictionary is built, so the cost grows with the table and is paid on every
         // call.
         for (int i = 0; i < gridViewColumnTable.Length; i++)
         {
            GridViewColumnStruct col = gridViewColumnTable[i];
            // String == compares ordinally and treats two nulls as equal, so a null key would
            // match only a row whose key is null; no row built here has one.
            if (col._customInterfaceNodeName == customInterfaceNodeName)
            {
               // Returning at the first match means that if a key appeared twice, the earlier row
               // would always win and the later one could not be reached by key.
               return col;
            }
         }
         // Null tells GetColumn and outside callers that the key is unknown.
         return null;
      }
      
      /// <summary>
      /// Returns the column's position in its grid's Columns collection, read at call time rather
      /// than at construction, or -1 when the key is unknown or maps to no column. A
      /// DataGridViewColumn that belongs to no grid also reports Index -1, so callers can treat
      /// both cases the same way.
      /// </summary>
      public int GetColumnIndex(string customInterfaceNodeName)
      {
         // GetColumn already turns an unknown key into null, so one null check covers both a
         // missing key and a missing column.
         DataGridViewColumn col = GetColumn(customInterfaceNodeName);
         if (col != null)
            return col.Index;
         else
            return -1;
      }

      /// <summary>
      /// Collects every column of dgv named in the table, whatever its visibility flag, in order of
      /// first appearance and without repeats. For example, deviceExpGridView has 24 rows but only
      /// 9 distinct columns, so the list holds name, style type, default, control, tally map
      /// control, description, comment, tally map input label and RCP button name, in that order. A
      /// grid view with no rows in the table gives an empty list.
      /// </summary>
      public List<DataGridViewColumn> GetColumns( DynamicTableGridView dgv )
      {
         // A new list is made on each call, so callers can change it without affecting the table
         // or later results.
         List<DataGridViewColumn> colList = new List<DataGridViewColumn>();

         // Each call walks all 157 rows, plus one Contains pass over the list built so far for
         // each matching row.
         for (int i = 0; i < gridViewColumnTable.Length; i++)
         {
            GridViewColumnStruct col = gridViewColumnTable[i];
            // Rows of other grids are skipped; only the grid view reference is compared, not the
            // column.
            if (col._gridView == dgv)
            {
               // The column is read back from the grid at the stored column's current Index
               // instead of using _column directly. Contains uses default equality, which drops
               // the repeats that occur when several keys share one column object.
               if (!colList.Contains(col._gridView.Columns[col._column.Index]))
                  colList.Add(col._gridView.Columns[col._column.Index]);
            }
         }
         // The list order follows the table order, not the columns' display order in the grid.
         return colList;
      }


      /// <summary>
      /// Walks the table the same way as GetColumns but keeps only rows whose flag is true. For
      /// example, tsiSystemsGridView has 15 rows, and three are flagged false (backup, platform,
      /// ganged), so this returns 12 columns.
      /// </summary>
      public List<DataGridViewColumn> GetVisibleColumns(DynamicTableGridView dgv)
      {
         // A fresh list per call, as in GetColumns.
         List<DataGridViewColumn> colList = new List<DataGridViewColumn>();

         for (int i = 0; i < gridViewColumnTable.Length; i++)
         {
            GridViewColumnStruct col = gridViewColumnTable[i];
            // Both conditions must hold; a row of another grid is skipped whatever its flag, and a
            // hidden row of this grid is skipped too.
            if ((col._gridView == dgv) && (col._visible))
            {
               // Removes repeats in the same way as GetColumns, so a column shared by several
               // visible keys is listed once.
               if (!colList.Contains(col._gridView.Columns[col._column.Index]))
                  colList.Add(col._gridView.Columns[col._column.Index]);
            }
         }
         // Empty when dgv has no rows in the table or none of its rows is flagged visible.
         return colList;
      }

      /// <summary>
      /// Counterpart of GetVisibleColumns for the same grid: only rows whose flag is false. For
      /// example, signalGridView gives its unique ID and sort index columns, in that order, while a
      /// grid with no false rows, such as gpiOutputGridView, gives an empty list.
      /// </summary>
      public List<DataGridViewColumn> GetInvisibleColumns(DynamicTableGridView dgv)
      {
         List<DataGridViewColumn> colList = new List<DataGridViewColumn>();

         for (int i = 0; i < gridViewColumnTable.Length; i++)
         {
            GridViewColumnStruct col = gridViewColumnTable[i];
            // The flag is read from the row, not from the column, so a column shown on screen can
            // still appear here if its row was built with false.
            if( (col._gridView == dgv) && ( !col._visible ) )
            {
               // Removes repeats in the same way as the other list methods.
               if( !colList.Contains( col._gridView.Columns[col._column.Index] ) )
                  colList.Add( col._gridView.Columns[col._column.Index] );
            }
         }
         // A new list each call; an empty list rather than null when nothing matches.
         return colList;
      }

      /// <summary>
      /// Returns the table array itself, not a copy, so a caller who replaces an element changes
      /// what every later lookup on this instance returns.
      /// </summary>
      public GridViewColumnStruct[] ColumnNameList
      {
         // Array order is the declaration order that all the scans above depend on.
         get { return gridViewColumnTable; }
      }	
    }  
}

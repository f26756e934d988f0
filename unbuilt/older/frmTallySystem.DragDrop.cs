using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Principal;
using System.Runtime.CompilerServices;

namespace TallyConsoleApplication {
	public partial class frmTallySystem : System.Windows.Forms.Form {

		private struct UpdateStatusOutputControlWrapper
		{
			public UpdateStatusOutputControlWrapper(InterfaceUnit device,
				StatusIndicatorOutputs statusOutput)
			{
				this.device = device;
				this.statusOutput = statusOutput;
			}
			public InterfaceUnit device;
			public StatusIndicatorOutputs statusOutput;
		}

		// General form the Destination table with device output DragDrop
		private void DragDrop_IOSpecToSignalOrigin(int rowIndex, System.Windows.Forms.DragEventArgs e)
		{
			string[] formats = e.Data.GetFormats();

			if (e.Data.GetDataPresent(formats[0], false))
			{
				// If this node is a Destination and it is allowed in the column, then do it
				// if not, keep going.
				System.Collections.Generic.List<System.Windows.Forms.TreeNode> draggedNodes =
					(System.Collections.Generic.List<System.Windows.Forms.TreeNode>)e.Data.GetData(formats[0]);
				int nextRow = rowIndex;

				for (int index = 0; index < draggedNodes.Count; index++) 
				{
                    NodeName.NodeNameStruct nodeInformation = NodeName.Read(draggedNodes[index].Name);

					if (nodeInformation.source == "ResourceItemOut" || nodeInformation.source == "Destination")
					{
                        // Dropping onto the grid's new-row placeholder needs a real bound item
                        // first; AddNew on the binding list creates it so Tables.interconnectList
                        // has an entry at nextRow.
                        if (signalGridView.Rows[nextRow].IsNewRow)
                        {
                            if (nextRow > 0)
                            {
                                // The current cell is moved off the placeholder before AddNew and
                                // then set to the row after the new one, so the grid keeps a
                                // placeholder below the added item.
                                signalGridView.CurrentCell = signalGridView[0, nextRow - 1];
                                ((System.ComponentModel.IBindingList)signalGridView.DataSource).AddNew();
                                signalGridView.CurrentCell = signalGridView[0, nextRow + 1];
                            }
                            else
                            {
                                // With no row above to move to, the current cell is cleared so the
                                // grid is not editing the placeholder while the item is added.
                                signalGridView.CurrentCell = null;
                                ((System.ComponentModel.IBindingList)signalGridView.DataSource).AddNew();
                            }
                        }

                        Interconnect interconnect = Tables.interconnectList[nextRow];
						if (nodeInformation.source == "ResourceItemOut")
						{
							interconnect.OriginName = nodeInformation.destNodeName;
						}
						else
						{
							Destination dest;
							dest = Tables.GetDestinationEntry(nodeInformation.destNodeName);
							if (dest != null)
								interconnect.OriginName = dest.DeviceOutput; 
						}
					}

					// The row index advances for every dragged node, even ones skipped as the
					// wrong source, so each node maps to the row matching its position in the drag
					// list.
					nextRow++;
				}
			}
		}

		// General form the Input Device Definition table with resource item input DragDrop
		// source will always be the resource item destination entry when dropped into
		// the Input Device Definition Table.
		private void DragDrop_IOSpecToInputDefn(int rowIndex, System.Windows.Forms.DragEventArgs e)
		{
			string[] formats = e.Data.GetFormats();

			if (e.Data.GetDataPresent(formats[0], false))
			{
				// If this node is a Destination and it is allowed in the column, then do it
				// if not, keep going.
				System.Collections.Generic.List<System.Windows.Forms.TreeNode> draggedNodes =
					(System.Collections.Generic.List<System.Windows.Forms.TreeNode>)e.Data.GetData(formats[0]);
				int nextRow = rowIndex;

				for (int index = 0; index < draggedNodes.Count; index++) 
				{
                    NodeName.NodeNameStruct nodeInformation = NodeName.Read(draggedNodes[index].Name);

					if (nodeInformation.source == "ResourceItemIn")  
					{
                        // Same new-row handling as the signal table: a bound item must exist at
                        // nextRow before Tables.inputDefinitionList is indexed.
                        if (inputDefnGridView.Rows[nextRow].IsNewRow)
                        {
                            if (nextRow > 0)
                            {
                                inputDefnGridView.CurrentCell = inputDefnGridView[0, nextRow - 1];
                                ((System.ComponentModel.IBindingList)inputDefnGridView.DataSource).AddNew();
                                inputDefnGridView.CurrentCell = inputDefnGridView[0, nextRow + 1];
                            }
                            else
                            {
                                inputDefnGridView.CurrentCell = null;
                                ((System.ComponentModel.IBindingList)inputDefnGridView.DataSource).AddNew();
                            }
                        }

                        Tables.inputDefinitionList[nextRow].DeviceInput = nodeInformation.destNodeName;
					}
					// Skipped nodes still consume a row, keeping row and node positions aligned.
					nextRow++;
				}
			}
		}

		// General form the Destination table with device output DragDrop
		// source will always be the resource item destination entry when dropped into
		// the Destination Table.
		private void DragDrop_IOSpecToDestinationOutput(int rowIndex, System.Windows.Forms.DragEventArgs e)
		{
			string[] formats = e.Data.GetFormats();

			if (e.Data.GetDataPresent(formats[0], false))
			{
				// If this node is a Destination and it is allowed in the column, then do it
				// if not, keep going.
				System.Collections.Generic.List<System.Windows.Forms.TreeNode> draggedNodes =
					(System.Collections.Generic.List<System.Windows.Forms.TreeNode>)e.Data.GetData(formats[0]);
				int nextRow = rowIndex;

				for (int index = 0; index < draggedNodes.Count; index++) 
				{
                    NodeName.NodeNameStruct nodeInformation = NodeName.Read(draggedNodes[index].Name);

					if (nodeInformation.source == "ResourceItemOut")  
					{
                        // A bound item is created for the placeholder row so Tables.destList has
                        // an entry at nextRow.
                        if (destGridView.Rows[nextRow].IsNewRow)
                        {
                            if (nextRow > 0)
                            {
                                destGridView.CurrentCell = destGridView[0, nextRow - 1];
                                ((System.ComponentModel.IBindingList)destGridView.DataSource).AddNew();
                                destGridView.CurrentCell = destGridView[0, nextRow + 1];
                            }
                            else
                            {
                                destGridView.CurrentCell = null;
                                ((System.ComponentModel.IBindingList)destGridView.DataSource).AddNew();
                            }
                        }
                        Tables.destList[nextRow].DeviceOutput = nodeInformation.destNodeName;
					}
					// Non-matching nodes still advance the row, so rows stay aligned with node
					// positions.
					nextRow++;
				}
			}
		}
		  
		// General from for Single Taget, (source IO spec, device) to Dynamic column
		// with Match Target and No Match Target variations.
		private void DragDrop_ObjectToDynamicColumn(DynamicTableGridView tgv, 
			int rowIndex, int columnIndex, DragDropObject ddObject, bool matchTargetDevice) 
		{
			// if match device but name is no match then do not try and add
			// List must all be selected on the same device. 
			string deviceType = "";
			string deviceName = "";
			string portStr = "";

			int nextRow = rowIndex;

			for (int i = 0; i < ddObject.ObjectCount; i++) 
			{
				// Nodes are only applied when the drop column is dynamic; otherwise the row index
				// still advances and nothing is written.
				if (tgv.HasDynamicColumns() && columnIndex >= tgv.DynamicColumnIndex) 
				{
					tgv.CurrentCell = tgv[columnIndex, nextRow];

	                // Adding through IBindingList rather than the grid avoids a scroll while the
	                // placeholder row becomes a real item.
	                if (tgv.Rows[nextRow].IsNewRow)
		            {
						// Don't want a possible scroll so must use IBindingList
			            if (nextRow > 0)
				        {
					        tgv.CurrentCell = tgv[tgv.CurrentCell.ColumnIndex, tgv.CurrentCell.RowIndex - 1];
						    ((System.ComponentModel.IBindingList)tgv.DataSource).AddNew();
							tgv.CurrentCell = tgv[tgv.CurrentCell.ColumnIndex, tgv.CurrentCell.RowIndex + 1];
	                    }
		                else
			            {
				            tgv.CurrentCell = null;
							((System.ComponentModel.IBindingList)tgv.DataSource).AddNew();
					    }
                    }

					// MDC bind
					DynamicColumnInfo ci = tgv.FindDynamicColumnName(tgv.Columns[columnIndex].Name);

					// SHIFT menu option
					if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift) 
					{
						if (matchTargetDevice) 
						{
							Utils.ReadSwitcherRouterName(ci.Target, ref deviceType, ref deviceName, ref portStr);
							if (ddObject.Reference[i].reference.GetType() == typeof(IOSpec))
							{
								IOSpec iospec = (IOSpec)ddObject.Reference[i].reference;
								// When matching the target device, the IOSpec is written only if
								// its resource device equals the device type read from the column
								// target; other devices are silently skipped.
								if (deviceType == iospec.ResourceDevice) 
								{
									tgv[	(tgv.CurrentCell.ColumnIndex), nextRow].Value = iospec.IO;
								}
							}
						}
						else 
						{
							tgv[columnIndex, nextRow].Value = ddObject.Reference[i].reference;
						}
					}
					else 
					{
                        if (matchTargetDevice)
                        {
                            if (ddObject.Reference[i].type == DragDropObjectType.RESOURCE_IN_IOSPEC ||
                                ddObject.Reference[i].type == DragDropObjectType.RESOURCE_OUT_IOSPEC)
                            {
                                AddIOSpecToDynamicTable(tgv, nextRow, (IOSpec)ddObject.Reference[i].reference);
                            }
                            else if (ddObject.Reference[i].type == DragDropObjectType.INPUT_DEVICE_DEFINITION)
                            { 
                                // Convert input device to IOSpec equivalent then refer to above
                                InputDefinition inputDefObj = (InputDefinition)ddObject.Reference[i].reference;
                                // An input definition is turned into an IOSpec from its device
                                // input so it follows the same column-matching path as a resource
                                // IO.
                                IOSpec convert = new IOSpec(inputDefObj.DeviceInput);
                                AddIOSpecToDynamicTable(tgv, nextRow, convert);
                            }
                        }
						else 
						{
							AddDragDropObjectToDynamicTable(tgv, ci.Target, nextRow,
								ddObject.Reference[i].reference);
						}
					}
				}
				nextRow++;
			}
		}

		public string AddDynamicColumnToTable(GridType g, string columnName)
		{
			DynamicTableGridView tgv = GetGridView(g);
			return tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, columnName);
		}

/// <summary>
/// Version to provide the Base column index for the mdc subgrouping.
/// </summary>
		public string AddDynamicColumnToTable(GridType g, string columnName, int baseIndex)
		{
			DynamicTableGridView tgv = GetGridView(g);
			return tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, columnName, baseIndex);
		}

		public bool AddDestinationToDynamicColumn(GridType g, int rowIndex, 
			Destination dest, string targetColumnID)
		{
			DynamicTableGridView tgv = GetGridView(g);

			string key;
			DataGridViewColumn column;
			// A target already shown in a column makes the new column join that column's base
			// group; otherwise a new base is started.
			DynamicColumnInfo info = tgv.FindDynamicColumnTarget(targetColumnID);
			// Special requirement to merge into same MDC columns possibly
			if (info == null) 
			{
				// New Base
				key = AddDynamicColumnToTable(g, targetColumnID);
			}
			else
			{
				// Pull base from previous found match
				key = AddDynamicColumnToTable(g, targetColumnID, info.BaseIndex);
			}

			column = tgv.Columns[key];
			// A fresh column is always added, so each call places the destination in its own new
			// column.
			tgv[column.Index, rowIndex].Value = dest;

			return true;
		}

		public bool AddSingleIOSpecToDynamicColumn(GridType g, string rowKey, string iospec)
		{
			DynamicTableGridView tgv = GetGridView(g);

			NodeName.NodeNameStruct obj = new NodeName.NodeNameStruct();
			obj.destNodeName = iospec;

			string deviceType = ""; 
			string deviceName = "";
			string port = "";

			if (Utils.ReadSwitcherRouterName(iospec, ref deviceType, ref deviceName, ref port) == true)
			{
				// device name becomes root.  root always have a [*] as the associated
				// qualifier.  
				if (deviceName != "")
				{
					// A device name, when present, is appended in brackets so columns for the same
					// device type on different named devices stay distinct, e.g. type "X" and name
					// "A" give "X[A]".
					deviceType += "[" + deviceName + "]";
				}

				string key = tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, deviceType);
				DynamicColumnInfo info = tgv.FindDynamicColumnName(key);

				// Take an existing and use this.
				DynamicColumnInfo smallestBase = tgv.FindLargestChildIndexCol(info.BaseIndex);

				bool noNewBase = false;
				// Every column from the base up to the largest child is tried, and the port goes
				// into the first empty cell of this row in that group.
				for (int routerChildIndex = info.ColumnIndex;
					routerChildIndex <= smallestBase.ColumnIndex; routerChildIndex++) 
				{
					key = tgv.Columns[routerChildIndex].Name;
	
					if ((string.IsNullOrEmpty(
						tgv.multiKeyTable.GetRowColValue(rowKey, key).ToString())))
					{
						tgv.AddKeyValue(rowKey, key, port);
						noNewBase = true;
						break;
					}
				}

				// When every column in the group already holds a value for this row, a further
				// child column is added under the same base and the port goes there.
				if (noNewBase == false) 
				{			
					// There is a set path of adding the DataGridView.ColumnCollection.Add() 
					// afterwards do an insertion into the SortedDictionary add doing a virtual insert.
					// set the display column, the table column, find the column info (retrieve key only)
					key = tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, deviceType, 
						smallestBase.BaseIndex);

					tgv.AddKeyValue(rowKey, key, port);
				}

				return true;
			}

			return false;
		}

		// Merge routine for posting to source table
		public bool AddSingleIOSpecToDynamicColumn(GridType g, 
			int rowIndex, string iospec, string targetColumnID)
		{
			DynamicTableGridView tgv = GetGridView(g);

			NodeName.NodeNameStruct obj = new NodeName.NodeNameStruct();
			
			obj.destNodeName = iospec;

            if (targetColumnID == null)
            {
				string deviceType = ""; 
				string deviceName = "";
				string port = "";

				if (Utils.ReadSwitcherRouterName(iospec, ref deviceType, ref deviceName, ref port) == true)
				{
					// device name becomes root.  root always have a [*] as the associated
					// qualifier.  
					if (deviceName != "")
					{
						deviceType += "[" + deviceName + "]";
					}

					string key = tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, deviceType);
					DynamicColumnInfo info = tgv.FindDynamicColumnName(key);

					// Take an existing and use this.
					DynamicColumnInfo smallestBase = tgv.FindLargestChildIndexCol(info.BaseIndex);
	
					bool noNewBase = false;
					// Same group search as the key-table version, but it reads and writes grid
					// cells by row index; a null or empty cell counts as free.
					for (int routerChildIndex = info.ColumnIndex;
						routerChildIndex <= smallestBase.ColumnIndex; routerChildIndex++) 
					{
						key = tgv.Columns[routerChildIndex].Name;
	
						if ((tgv[routerChildIndex, rowIndex].Value == null || 
							(string.IsNullOrEmpty(tgv[routerChildIndex, rowIndex].Value.ToString()))))
						{
							tgv[routerChildIndex, rowIndex].Value = port;
							noNewBase = true;
							break;
						}
					}

					if (noNewBase == false) 
					{			
						// There is a set path of adding the DataGridView.ColumnCollection.Add() 
						// afterwards do an insertion into the SortedDictionary add doing a virtual insert.
						// set the display column, the table column, find the column info (retrieve key only)
						key = tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, deviceType, 
							smallestBase.BaseIndex);
					
						// This is going on the expecation the previous statement shows "Added" in the
						// collection.
						info = tgv.FindDynamicColumnName(key);
						tgv[info.ColumnIndex, rowIndex].Value = port;
					}

					return true;
				}
				return false;
            }
			// With a target column given, the device-derived column search is skipped and
			// placement is left to the no-match helper.
			return AddIOSpecToDynamicTableNoMatch(tgv, targetColumnID, rowIndex, obj);
		}

		public static object GenerateTargetObject(string targetString, 
            DragDropObjectType ddObjectType)
		{
			object target = null;

			// Resource Schematic IO.
			// Tree Location: /hierarchy/devices/<device name>/resource items/resource item[<resource level>]
			// Node Source:	  ResourceItemIn or ResourceItemOut
			// Node Name:	  <resource item>[<resource level>]
			// Node Type:	  IOSpec
			// Dragged Drop Target Object Type:  IOSpec

			if (ddObjectType == DragDropObjectType.RESOURCE_IN_IOSPEC || 
                ddObjectType == DragDropObjectType.RESOURCE_OUT_IOSPEC)
			{
				target = new IOSpec(targetString);
			}
			// Source Lists
			// Tree Location: /hierarchy/sources/<source type>/<source name>
			// Node Source:	  Source
			// Node Name:	  <source name>
			// Node Type:	  <source type>
			// Dragged Drop Target Object Type:  <source class>
			else if (ddObjectType == DragDropObjectType.SOURCE)
			{
				target = Tables.GetSourceEntry(targetString);
			}
			// Input Definition
			// Tree Location: /hierarchy/input device definitions/<Input Device Definition Bindings>
			// Node Source:	  IOSpec			
			// Node Name:	  <Input Device Definition Bindings>
			// Node Type:	  InputDefinition
			// Dragged Drop Target Object Type:  InputDefinition
			else if (ddObjectType == DragDropObjectType.INPUT_DEVICE_DEFINITION)
			{
				target = Tables.GetInputDefinitionEntry(targetString);
			}
			// Destinations Lists
			// Tree Location: /hierarchy/destinations/<device name>/<detination name>
			// Node Source:	  Destination
			// Node Name:	  <Destination name>
			// Node Type:	  Destination
			// Dragged Drop Target Object Type:  <Destination class>
			else if (ddObjectType == DragDropObjectType.DESTINATION)
			{
				target = Tables.GetDestinationEntry(targetString); 
			}
			// Signal/Area Lists
			// Tree Location: /hierarchy/signals/<signal name>
			// Tree Location: /hierarchy/areas/<area name>
			// Node Source:	  Signal, LegacyTallyArea and MultiCRTallyArea
			// Node Name:	  <signal name>, <legacy tally area name> and <multi tally area name>
			// Node Type:	  Interconnect, TallyArea
			// Dragged Drop Target Object Type:  IOSpec, LegacyTallyArea and MultiCRTallyArea and TallyArea
			else if (ddObjectType == DragDropObjectType.SIGNAL)
			{
				// Tricky little dance here to get Signals.  This use "IOSpec", but also utilizes
				// Signals from the lists
				
				Interconnect interconnect = Tables.GetSignalEntry(targetString);
				// A known signal resolves to its origin IOSpec; an unknown name is parsed as an
				// IOSpec itself, so this branch never yields null.
				if (interconnect != null)
					target = interconnect.OriginIOSpec; 
				else
				{
					target = new IOSpec(targetString);
				}
			}
			else if (ddObjectType == DragDropObjectType.TALLY_AREA)
			{
				target = Tables.GetLegacyTallyArea(targetString);
				// Legacy tally areas are searched first, and multi-CR areas only when no legacy
				// area has the name.
				if (target == null)
				{
					target = Tables.GetMultiCRTallyArea(targetString);
				}
			}
			else if (ddObjectType == DragDropObjectType.TALLY_TYPE)
			{
				target = new TallyTypeSpec(targetString);
			}
			// RCP device
			// Tree Location: /general/devices/<port type>/<port name>
			// Node Source:	  RCP
			// Node Name:	  <port name>
			// Node Type:	  <port type>
			// Dragged Drop Target Object Type:  <port class>
			else if (ddObjectType == DragDropObjectType.CPANEL_DEVICE_PORT)
			{
				target = PortDeviceList.GetPortDevice(targetString, PortDeviceType.RCP); 
			}
			// GPI device
			// Tree Location: /general/devices/<port type>/<port name>
			// Node Source:	  4211 or 4212
			// Node Name:	  <port name>
			// Node Type:	  <port type>
			// Dragged Drop Target Object Type:  <port class>
			else if (ddObjectType == DragDropObjectType.GPI_DEVICE_PORT)
			{
				// Since naming schema is per port, then must check for exist in both
				target = PortDeviceList.GetPortDevice(targetString, PortDeviceType.PARALLEL_4211);
				// GPI port names are looked up as 4211 first and then as 4212, since a name may
				// belong to either.
				if (target == null) 
				{
					target = PortDeviceList.GetPortDevice(targetString, PortDeviceType.PARALLEL_4212); 
				}
			}
			// Router device
			// Tree Location: /general/devices/RouterSerial/<port name>
			// Node Source:	  Router
			// Node Name:	  <port name>
			// Node Type:	  RouterSerial
			// Dragged Drop Target Object Type:  RouterSerial
			else if (ddObjectType == DragDropObjectType.ROUTER_DEVICE_PORT)
			{
				target = PortDeviceList.GetPortDevice(targetString, PortDeviceType.ROUTER); 
			}
			// Switcher device
			// Tree Location: /general/devices/SwitcherSerial/<port name>
			// Node Source:	  Switcher
			// Node Name:	  <port name>
			// Node Type:	  SwitcherSerial
			// Dragged Drop Target Object Type:  SwitcherSerial
			else if (ddObjectType == DragDropObjectType.SWITCHER_DEVICE_PORT)
			{
				target = PortDeviceList.GetPortDevice(targetString, PortDeviceType.SWITCHER); 
			}
			// UMD device
			// Tree Location: /general/devices/UMDSerial/<port name>
			// Node Source:	  UMD
			// Node Name:	  <port name>
			// Node Type:	  UMDSerial
			// Dragged Drop Target Object Type:  UMDSerial
			else if (ddObjectType == DragDropObjectType.UMD_DEVICE_PORT)
			{
				target = PortDeviceList.GetPortDevice(targetString, PortDeviceType.UMD); 
			}
			// GPI Inputs
			// Tree Location: /general/devices/GPI Serial Group/GPI Input
			// Node Source:	  Input
			// Node Name:	  <GPI port>,<group>,<index>	<GPI port> = 3211 or 4212, <group> = 0-7 (for 3211) or 0-1 (for 4212), <index> = 0-15
			// Node Type:	  GPI Input
			// Dragged Drop Target Object Type:  GPIGroupSpec
			else if (ddObjectType == DragDropObjectType.GPI_INPUTS)
			{
				target = new GPIGroupSpec(targetString);
			}
			// Normally the GPI Output reference is accessible from the Destination, but
			// it is defined in the nodes for access here also.
			// GPI Outputs
			// Tree Location: /general/devices/GPI Serial Group/GPI Output
			// Node Source:	  Output
			// Node Name:	  <GPI port>,<group>,<index>	<GPI port> = 3211 or 4212, <group> = 0-7 (for 3211) or 0-1 (for 4212), <index> = 0-15
			// Node Type:	  GPI Output
			// Dragged Drop Target Object Type:  GPIOutput
			else if (ddObjectType == DragDropObjectType.GPI_OUTPUTS)
			{
				target = Tables.GetGPIOutput(targetString); 
			}
			// Normally the CPanel Output reference is accessible from the Destination
			// It is defined in the nodes for access here also.
			// LED Outputs
			// Tree Location: /general/devices/CPanel Serial/LED Output
			// Node Source:	  Output
			// Node Name:	  <Button index>,<Button LED color>
			// Node Type:	  CPanel Output
			// Dragged Drop Target Object Type:  CPanelLED
			else if (ddObjectType == DragDropObjectType.LED_OUTPUTS)
			{
				target = Tables.GetLEDOutput(targetString); 
			}
			// Subroutine TallyTypes
			// Tree Location: /expression filtering/global/<Subroutine Name>
			// Node Source:	  Global
			// Node Name:	  <Subroutine Name>
			// Node Type:	  Global
			// Dragged Drop Target Object Type:  TallyType
			else if (ddObjectType == DragDropObjectType.SUBROUTINE) 
			{
				target = Tables.GetGlobalExpressionFromFilteredTable(targetString); 
			}
			// Destination TallyTypes
			// Tree Location: /expression filtering/destination/<Destination Name>
			// Node Source:	  Destination
			// Node Name:	  <Destination Name>
			// Node Type:	  Destination
			// Dragged Drop Target Object Type:  TallyType
			else if (ddObjectType == DragDropObjectType.OUTPUT_CTL_EXPRESSION) 
			{
				target = Tables.GetOutputControlExpressionFromFilteredTable(targetString); 
			}
			// GPI TallyTypes
			// Tree Location: /expression filtering/destination/<GPI Output Name>
			// Node Source:	  GPIOutput
			// Node Name:	  <GPI Output Name>
			// Node Type:	  GPIOutput
			// Dragged Drop Target Object Type:  TallyType
			else if (ddObjectType == DragDropObjectType.GPI_EXPRESSION) 
			{
				target = Tables.GetGPIControlExpressionFromFilteredTable(targetString); 
			}
			// UMD TallyTypes
			// Tree Location: /expression filtering/destination/<UMD Response Style Name>
			// Node Source:	  ResponseOutput
			// Node Name:	  <UMD Response Style Name>
			// Node Type:	  ResponseOutput
			// Dragged Drop Target Object Type:  TallyType
			else if (ddObjectType == DragDropObjectType.UMD_EXPRESSION) 
			{
				target = Tables.GetUMDControlExpressionFromFilteredTable(targetString); 
			}
			// LED TallyTypes
			// Tree Location: /expression filtering/destination/<LED Output Name>
			// Node Source:	  CPanelResponseOutput
			// Node Name:	  <LED Output Name>
			// Node Type:	  CPanelResponseOutput
			// Dragged Drop Target Object Type:  TallyType
			else if (ddObjectType == DragDropObjectType.LED_EXPRESSION) 
			{
				target = Tables.GetLEDControlExpressionFromFilteredTable(targetString); 
			}

			// Display Unit
			// Tree Location: /displays/<port>/<device serial number>/Section
			// Node Source:	  Display
			// Node Name:	  <port>,<device serial number>,<segment>
			// Node Type:	  Display
			// Dragged Drop Target Object Type:  UMDDevice
			else if (ddObjectType == DragDropObjectType.DISPLAY_UNIT)
			{
				target = Tables.GetUMDDeviceByUnformattedSerial(UMDDevice.GetPortFromUniqueID(targetString),
					UMDDevice.GetSerialFromUniqueID(targetString),
                    UMDDevice.GetSectionFromUniqueID(targetString));
			}

			// RCP Device
			// Tree Location: /cpanels/<port>/<unique serial number>/
			// Node Source:	  RCP Device
			// Node Name:	  <port>,<unique serial number>
			// Node Type:	  RCP Device
			// Dragged Drop Target Object Type:  RCP
			else if (ddObjectType == DragDropObjectType.RCP_DEVICE)
			{
				target = Tables.GetRCPInterfaceDevice(targetString);
			}

			// 4211 Device
			else if (ddObjectType == DragDropObjectType.PARALLEL_4211_DEVICE)
			{
				target = Tables.Get4211InterfaceDevice(targetString);
			}

			// 4212 Device
			else if (ddObjectType == DragDropObjectType.PARALLEL_4212_DEVICE)
			{
				target = Tables.Get4212InterfaceDevice(targetString);
			}

			// RCP Macro
			else if (ddObjectType == DragDropObjectType.RCP_MACRO)
			{
				target = Tables.GetRCPMacro(targetString);
			}

			// RCP Button Group
			else if (ddObjectType == DragDropObjectType.RCP_BUTTON_GROUP)
			{
				target = Tables.GetRCPButtonGroup(targetString);
			}

			// LCP Profile
			else if (ddObjectType == DragDropObjectType.LCP_PROFILE)
			{
				target = Tables.GetLCPProfile(targetString);
			}

			// Null is returned for an unrecognised type or a failed lookup, and callers use that
			// to drop the node.
			return target;
		}

		/// <summary>
		/// Returns null only for a null list; nodes whose target cannot be resolved are left out,
		/// so ObjectCount can be smaller than the node count.
		/// </summary>
		public DragDropObject BuildDragDropRequest(System.Collections.Generic.List<System.Windows.Forms.TreeNode> nodeList)
		{
			// Used as the node flipped type indicator
			object target = null;
			DragDropObject ddObject = null;

            if (nodeList != null)
			{
				ddObject = new DragDropObject();
				foreach (TreeNode node in nodeList) 
				{
					// One of the issues with resolving the name with dragging and dropping
					// is that we have a direct connection to the tree, but dragging from
					// any grid view has to resolve to the destTable:NodeText which requires
					// that we walk backwards to let the exercise work.
					NodeName.NodeNameStruct nodeInformation = NodeName.Read(node.Name);
                    DragDropObjectType ddObjectType =
                        NodeName.ConvertToDragDropType(nodeInformation.source);

					target = GenerateTargetObject(nodeInformation.destNodeName, ddObjectType);

					if (target != null) 
					{
						ddObject.AddObjectReference(target, nodeInformation.destNodeName, ddObjectType);
						// The target is reset for each node so a null from the next lookup is not
						// confused with the last result.
						target = null;
					}
				}
			}
			return ddObject;
		}

		#region Grid View Drag Drop
		// General form for the Destination table with signal origin DragDrop
		private void signalGridView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			System.Drawing.Point point = ((DataGridView)sender).PointToClient(Control.MousePosition);
			DataGridView.HitTestInfo info = ((DataGridView)sender).HitTest(point.X, point.Y);

			string[] formats = e.Data.GetFormats();

			if (info.Type == DataGridViewHitTestType.Cell)
			{
				// There are two types of nodes we accept.  For the Destination column, we only accept
				// ports, so our loop is still valid.  For the general case column, we iterate to find
				// the first item we are allowed to drop in, then we drop and exit
				if (e.Data.GetDataPresent(formats[0], false))
				{
					System.Collections.Generic.List<System.Windows.Forms.TreeNode> draggedNodes =
						(System.Collections.Generic.List<System.Windows.Forms.TreeNode>)e.Data.GetData(formats[0]);

					DragDropObject ddObject = BuildDragDropRequest(draggedNodes);
					if (ddObject != null)
					{
                        // A read-only cell blocks the whole drop, and the user is told.
                        if (signalGridView[info.ColumnIndex, info.RowIndex].ReadOnly ==
                            false)
                        {
                            // The origin columns accept only resource outputs or destinations,
                            // checked on the first node only.
                            if (info.ColumnIndex == SignalOriginDeviceColumn.Index ||
                                info.ColumnIndex == SignalOriginIOColumn.Index)
                            {
                                // So if drag drop is on the port it is dead.
                                if (ValidateDraggedNodeSource(draggedNodes,
                                    "ResourceItemOut", "Destination"))
                                {
                                    DragDrop_IOSpecToSignalOrigin(info.RowIndex, e);
                                }
                                else
                                {
                                    MessageBox.Show("Unable to perform drag and drop operation.  Node(s) are not compatible with the column type", "Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                            }
                            // CTL Key control commands MDC code.  once called, can't execute function call internally
                            else if (signalGridView.HasDynamicColumns() &&
                                info.ColumnIndex >= signalGridView.DynamicColumnIndex)
                            {
								if (ValidateDraggedNodeSource(draggedNodes, "ResourceItemIn"))
								{
									DragDrop_ObjectToDynamicColumn(signalGridView, 
										info.RowIndex, info.ColumnIndex, ddObject, true);
								}
								else 
								{
									MessageBox.Show("Unable to perform drag and drop operation.  " + 
										"Node(s) are not compatible with the column type.", "Drag Drop Operation Error",
										MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								}
                            }
							// The row is revalidated after any drop into an editable cell,
							// whatever column was hit.
							signalGridView_PassiveValidation(sender, info.RowIndex); 
                        }
						else 
						{
							MessageBox.Show("Cannot assign/drop object(s) into a row that is read-only",
								"Cannot Assign/Drop Object(s)", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}

					}
				}
			}
		}

		private bool ValidateDraggedNodeSource(System.Collections.Generic.List<System.Windows.Forms.TreeNode> draggedNodes, params string[] conditions)
		{
			bool valid;
			foreach (TreeNode node in draggedNodes)
			{
                NodeName.NodeNameStruct nodeInformation = NodeName.Read(node.Name);
				// Only the first node is checked
				valid = false;
				for (int index = 0; index < conditions.Length && valid == false; index++)
				{
					if (nodeInformation.source == conditions[index])
					{
						valid = true;
					} 
				}

				// set to break out of loop after first
				return valid;
			}

			return false;
		}

		// General form the GPI table with source DragDrop
		private void GPIOutGridView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			System.Drawing.Point point = GPIOutGridView.PointToClient(Control.MousePosition);
			DataGridView.HitTestInfo info = GPIOutGridView.HitTest(point.X, point.Y);

			string[] formats = e.Data.GetFormats();
			
			StatusIndicatorOutputs statusOutput = null;

			if (info.Type == DataGridViewHitTestType.Cell)
			{	
				// There are two types of nodes we accept.  For the Destination column, we only accept
				// ports, so our loop is still valid.  For the general case column, we iterate to find
				// the first item we are allowed to drop in, then we drop and exit
				if (e.Data.GetDataPresent(formats[0], false))
				{
					// so we are limited to one item at a time 
					// need first item
					// need source
					System.Collections.Generic.List<System.Windows.Forms.TreeNode> draggedNodes =
						(System.Collections.Generic.List<System.Windows.Forms.TreeNode>)e.Data.GetData(formats[0]);

					DragDropObject ddObject = BuildDragDropRequest(draggedNodes);
					if (ddObject != null)
					{
						// Read-only is taken from the bound row entry, not the cell, so the whole
						// row is protected.
						if (((ITableEntry)((System.Collections.IList)((DataGridView)sender).DataSource)[info.RowIndex]).ReadOnly ==
							false)
						{
							if (info.ColumnIndex == GPIOutStyleDescColumn.Index) 
							{
								UpdateStatusOutputControlWrapper wrapper = new UpdateStatusOutputControlWrapper();
								// The grid may be bound to GPI outputs or panel LEDs; the owning
								// unit is found by searching for the list that holds this row's
								// output.
								if (GPIOutGridView.DataSource is BindingList<GPIOutput>)
                                {
                                    statusOutput = ((System.ComponentModel.BindingList<GPIOutput>)GPIOutGridView.DataSource)[info.RowIndex];
									foreach(GPIOutputUnit gpiOutputUnit in Tables.gpiOutList)
									{
										if (gpiOutputUnit.GPIOutput.Contains((GPIOutput)statusOutput))
										{
											wrapper.device = gpiOutputUnit.InterfaceUnit;
											wrapper.statusOutput = statusOutput;
											break;
										}
									}
								}
								else if (GPIOutGridView.DataSource is BindingList<CPanelLED>)
								{
									statusOutput = ((System.ComponentModel.BindingList<CPanelLED>)GPIOutGridView.DataSource)[info.RowIndex];
									foreach(CPanel cPanel in Tables.controlPanelList)
									{
										if (cPanel.PanelLEDs.Contains((CPanelLED)statusOutput))
										{
											wrapper.device = cPanel.ControlPanel;
											wrapper.statusOutput = statusOutput;
											break;
										}
									}
								}

								// A single object is applied directly; several objects open the
								// drop-target menu so the user picks how they apply.
								if (ddObject.ObjectCount == 1)
								{
									NodeName.NodeNameStruct nodeInformation = NodeName.Read(draggedNodes[0].Name);
                                    StatusDeviceControlExpression defaultStyle =
                                        Tables.GetDefaultGPIExpression(ddObject.Reference[0].type);
									// The drop proceeds only if a default expression exists for
									// the dragged type or the output already has a style name;
									// otherwise the user is told and nothing changes.
									if (defaultStyle == null && String.IsNullOrEmpty(statusOutput.GetMonitorControl().ControlStyleName))
									{
										MessageBox.Show("Unable to associate output with dragged object because no control expression was selected or no control expression with Default field set was found", 
											"Set Output Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
										return;
									}

									string currentStyle = statusOutput.GetMonitorControl().ControlStyleName;										
									// An empty style or one naming a "Tally Map" is replaced by
									// the default; other existing styles are kept and only receive
									// the dropped parameter.
									if (defaultStyle != null && (((String.IsNullOrEmpty(currentStyle) && 
										  currentStyle != defaultStyle.Name)) || 
										  currentStyle != null && currentStyle.Contains("Tally Map")))
									{
										statusOutput.GetMonitorControl().ControlStyleName = defaultStyle.Name;
									}

									//add parameter independent of table name
									statusOutput.GetMonitorControl().AddParameter(ddObject.Reference[0], nodeInformation.source);

									statusOutput.UpdateRawExpression();
									GPIOutGridView.Refresh();

									// based on the symbol picked to tie the parameter to the compound
									// statement.
									// not base on the source of the column the statement resided in.
									UpdateTSIConfiguration(wrapper);

									// Mark as modified the state
									SetModifiedSession(true, false);
								}
								else
								{
									if (GPIOutGridView.DataSource is BindingList<GPIOutput>)
									{
										dragDropNodes = new DragDropNodes((BindingList<GPIOutput>)GPIOutGridView.DataSource, draggedNodes, info.RowIndex);
										dropTargetMenu.Show(e.X, e.Y);
									}
									else if (GPIOutGridView.DataSource is BindingList<CPanelLED>)
									{
										dragDropNodes = new DragDropNodes((BindingList<CPanelLED>)GPIOutGridView.DataSource, draggedNodes, info.RowIndex);
										dropTargetMenu.Show(e.X, e.Y);
									}
								}

							}
							GPIOutGridView_PassiveValidation(sender, info.RowIndex); 
						}
						else 
						{
							MessageBox.Show("Cannot assign/drop object(s) into a row that is read-only",
								"Cannot Assign/Drop Object(s)", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
					}
				}
			}
		}

		// Finds the tally map input with the given name
		private TallyMapInput FindMatchingTallyMapInput(string inputName)
		{
			// A new empty input is returned when no name matches; with duplicates the last match
			// across all maps is kept.
			TallyMapInput tallyMapInput = new TallyMapInput();
			foreach(object tallyMapObject in Tables.tallyMapList.GetUnsortedList())
			{
				foreach (TallyMapInput ti in ((TallyMap)tallyMapObject).GetTallyMapInputs())
				{
					if (ti.Name == inputName)
					{
						tallyMapInput = ti;
					}
				}	
			}
			return tallyMapInput;
		}

		// General form the Destination table with source DragDrop
		private void destGridView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			System.Drawing.Point point = destGridView.PointToClient(Control.MousePosition);
			DataGridView.HitTestInfo info = destGridView.HitTest(point.X, point.Y);

			string[] formats = e.Data.GetFormats();
			
			ValidationResult validationResult = null;

			if (info.Type == DataGridViewHitTestType.Cell)
			{	
				// There are two types of nodes we accept.  For the Destination column, we only accept
				// ports, so our loop is still valid.  For the general case column, we iterate to find
				// the first item we are allowed to drop in, then we drop and exit
				if (e.Data.GetDataPresent(formats[0], false))
				{
					// so we are limited to one item at a time 
					// need first item
					// need source
					System.Collections.Generic.List<System.Windows.Forms.TreeNode> draggedNodes =
						(System.Collections.Generic.List<System.Windows.Forms.TreeNode>)e.Data.GetData(formats[0]);

					DragDropObject ddObject = BuildDragDropRequest(draggedNodes);
					if (ddObject != null)
					{
						if (((ITableEntry)((System.Collections.IList)((DataGridView)sender).DataSource)[info.RowIndex]).ReadOnly ==
							false)
						{
							if (info.ColumnIndex == DestDeviceOutputColumn.Index ||
								info.ColumnIndex == DestDeviceOutputIOColumn.Index)
							{
								if (ValidateDraggedNodeSource(draggedNodes, "ResourceItemOut"))
								{
									DragDrop_IOSpecToDestinationOutput(info.RowIndex, e);
								}
								else
								{
									// So if drag drop is on the port it is dead.
									MessageBox.Show("Unable to perform drag and drop operation.  Node(s) are not compatible with the column type.", "Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								}
							}
							else if (info.ColumnIndex == DestStyleDescColumn.Index)
							{
								if (ddObject.ObjectCount == 1)
								{
									NodeName.NodeNameStruct nodeInformation = NodeName.Read(draggedNodes[0].Name);
									ControlExpression defaultStyle = 
										Tables.GetDefaultOutputControlExpression(ddObject.Reference[0].type);
									// Only the default expression may be null when the row already
									// has a style name, so a null default with an empty current
									// style returns before any change is made.
									if (defaultStyle == null && String.IsNullOrEmpty(Tables.destList[info.RowIndex].GetMonitorControl().ControlStyleName))
									{
										MessageBox.Show("Unable to associate Destination with dragged object because no control expression was selected or no control expression with Default field set was found", 
											"Set Destination Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
										return;
									}

									string currentStyle = Tables.destList[info.RowIndex].GetMonitorControl().ControlStyleName;										
									// The style is replaced by the default only when the current
									// one is empty or names a "Tally Map" expression; any other
									// style chosen by the user is kept and only gets the new
									// parameter.
									if (defaultStyle != null && (((string.IsNullOrEmpty(currentStyle) && currentStyle != defaultStyle.Name)) 
										|| currentStyle != null && currentStyle.Contains("Tally Map")))
									{
										Tables.destList[info.RowIndex].GetMonitorControl().ControlStyleName = defaultStyle.Name;
									}

									//add parameter independent of table name
									Tables.destList[info.RowIndex].GetMonitorControl().AddParameter(ddObject.Reference[0], nodeInformation.source);

									Tables.destList[info.RowIndex].UpdateRawExpression();
									// UpdateRawExpression is called twice in a row here.
									Tables.destList[info.RowIndex].UpdateRawExpression();
									destGridView.Refresh();

									// The validation result is kept so the row is not validated a
									// second time below, and configuration is pushed only for a
									// valid row.
									validationResult = destGridView_PassiveValidation(sender, info.RowIndex);
									// based on the symbol picked to tie the parameter to the compound
									// statement.
									// not base on the source of the column the statement resided in.
									if (validationResult.IsValid)
									{
										UpdateTSIConfiguration(Tables.destList[info.RowIndex]);
									}

									// Mark as modified the state
									SetModifiedSession(true, false);
								}
								else
								{
									dragDropNodes = new DragDropNodes(Tables.destList, draggedNodes, info.RowIndex);
									dropTargetMenu.Show(e.X, e.Y);					
						
								}
							}
							// Only paths that did not validate above, such as output column drops
							// or multi-object menus, are validated here.
							if (validationResult == null)
							{
								destGridView_PassiveValidation(sender, info.RowIndex); 
							}
						}
						else 
						{
							MessageBox.Show("Cannot assign/drop object(s) into a row that is read-only",
								"Cannot Assign/Drop Object(s)", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
					}


				}
			}
		}

		private void tallyAreaGridView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			System.Drawing.Point point = tallyAreaGridView.PointToClient(Control.MousePosition);
			DataGridView.HitTestInfo info = tallyAreaGridView.HitTest(point.X, point.Y);

			string[] formats = e.Data.GetFormats();
			
			if (info.Type == DataGridViewHitTestType.Cell)
			{	
				// There are two types of nodes we accept.  For the Destination column, we only accept
				// ports, so our loop is still valid.  For the general case column, we iterate to find
				// the first item we are allowed to drop in, then we drop and exit
				if (e.Data.GetDataPresent(formats[0], false))
				{
					// so we are limited to one item at a time 
					// need first item
					// need source
					System.Collections.Generic.List<System.Windows.Forms.TreeNode> draggedNodes =
						(System.Collections.Generic.List<System.Windows.Forms.TreeNode>)e.Data.GetData(formats[0]);

					DragDropObject ddObject = BuildDragDropRequest(draggedNodes);
					if (ddObject != null)
					{
						if (tallyAreaGridView[info.ColumnIndex, info.RowIndex].ReadOnly ==
							false)
						{
							// Only dynamic columns take drops in the tally area table, and only
							// destination nodes, placed by column target rather than device match.
							if (info.ColumnIndex >= tallyAreaGridView.DynamicColumnIndex)
							{
								TallyType tt = Tables.GetTallyType(tallyAreaGridView.FindDynamicColumnName(
									tallyAreaGridView.Columns[info.ColumnIndex].Name).Target); 
								if (ValidateDraggedNodeSource(draggedNodes, "Destination"))
								{
									DragDrop_ObjectToDynamicColumn(tallyAreaGridView, 
										info.RowIndex, info.ColumnIndex, ddObject, false);
								}
								else 
								{
									MessageBox.Show("Unable to perform drag and drop operation.  " +
										"Node(s) are not compatible with the column type.", "Drag Drop Operation Error",
										MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								}
							}
						}
						else 
						{
							MessageBox.Show("Cannot assign/drop object(s) into a row that is read-only",
								"Cannot Assign/Drop Object(s)", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
					}
				}
			}
		}

		#endregion

		#region Private Post Load of Grid
		private bool AddIOSpecToDynamicTable(DynamicTableGridView tgv, int rowIndex, IOSpec iospecObject)
		{
			string iospec = iospecObject.ResourceDevice;
			// The level is added in brackets to match column targets, e.g. device "R" with level
			// "V" looks for target "R[V]".
			if (String.IsNullOrEmpty(iospecObject.Level) != true)
			{
				iospec = iospec + "[" + iospecObject.Level + "]";
			}
			DynamicColumnInfo info = null;
			DynamicColumnInfo columnInfo = tgv.FindDynamicColumnTarget(iospec);
			if (columnInfo != null) 
			{
				info = columnInfo;
				if (tgv[columnInfo.ColumnIndex, rowIndex].Value == null || 
					tgv[columnInfo.ColumnIndex, rowIndex].Value.ToString() == "")
				{
					tgv[columnInfo.ColumnIndex, rowIndex].Value = iospecObject.IO;
					return true;
				}
			}

			// When no column has this target, nothing is written and true is still returned; a new
			// column is added only beside an existing one that is full.
			if (info != null)
			{
				string infoKey = tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, iospec, info.BaseIndex);
				DynamicColumnInfo newInfo = tgv.FindDynamicColumnName(infoKey);
				tgv[newInfo.ColumnIndex, rowIndex].Value = iospecObject.IO;
			}
			return true;
		}

		private bool AddDragDropObjectToDynamicTable(DynamicTableGridView tgv, string columnTarget, 
			int rowIndex, object dragDropObject)
		{
			DynamicColumnInfo info = null;
			DynamicColumnInfo columnInfo = tgv.FindDynamicColumnTarget(columnTarget);
			
			if (columnInfo != null) 
			{
				info = columnInfo;
				if (tgv[columnInfo.ColumnIndex, rowIndex].Value == null || 
					tgv[columnInfo.ColumnIndex, rowIndex].Value.ToString() == "")
				{
					tgv[columnInfo.ColumnIndex, rowIndex].Value = dragDropObject;
					return true;
				}
			}

			// A full matching column gets a sibling under the same base; with no matching column a
			// new base column is created.
			if (info != null)
			{
				string infoKey = tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, columnTarget, info.BaseIndex);
				DynamicColumnInfo newInfo = tgv.FindDynamicColumnName(infoKey);
				tgv[newInfo.ColumnIndex, rowIndex].Value = dragDropObject;
			}
			else 
			{
				DynamicColumnInfo ci = tgv.FindDynamicColumnName(
					tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, columnTarget));
				tgv[ci.ColumnIndex, rowIndex].Value = dragDropObject;
			}

			return true;
		}
		#endregion
	}
}

/*
 * Reads and writes the tally map, tally map layout and RCP button group sections of a session XML
 * file, and adds static helpers for peeking at session metadata, looking up option entries and
 * reading sort attributes. Each loader expects the reader on its section's start tag and walks the
 * nodes in a loop. It builds an object from child elements, inserts it into a Tables list when the
 * entry's end tag arrives, and returns true after consuming the section's end tag. Exceptions are
 * logged, handed back through the ref ex parameter and turned into a false result. The save
 * methods emit elements in the order the loaders depend on, for example name before the other
 * fields and style_type before style_name. Layouts look up maps by name, so the tally map section
 * has to be loaded before the layout section.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Text;
using System.IO;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using SshNet = Renci.SshNet;

namespace TallyConsoleApplication
{
	public partial class Session
	{
		/// <summary>
		/// Parses &lt;rcp_button_groups&gt;. Each &lt;group_entry&gt; starts a new RCPButtonGroup
		/// carrying the loadFileAsReadOnly flag. The name, control_style and comments elements fill
		/// it, a &lt;macro_definitions&gt; block goes to ReadMacroDefinitionEntries, and
		/// &lt;/group_entry&gt; passes the group to InsertTableMethod under s. Returns true on the
		/// section end tag or at EOF, and false with ex set if anything throws.
		/// </summary>
		private bool LoadSessionRCPButtonGroups(XmlTextReader reader,
			string s, bool loadFileAsReadOnly, ref Exception ex)
		{
			// The group currently being built. It is null between entries, so child elements that
			// arrive outside a group_entry are skipped.
			RCPButtonGroup group = null;
			SortableBindingList<RCPMacroDefinition> macroDefinitionList = null;
			string rootName = "rcp_button_groups";
			// Grid whose sort state the section's sort attributes are read against.
			DynamicTableGridView dgv = frmTallySystem.GetGridView(
				GridType.RCP_BUTTON_GROUPS);

			try
			{
				// The caller must leave the reader on the section start tag. Any other node aborts
				// the load through the catch below.
				if (reader.Name != rootName)
					throw new Exception(
						"Missing <" + rootName + "> tag in XML file");

				if (!reader.IsEmptyElement)
				{
					// When ReadSectionSortAttributes returns false the start tag is still unread,
					// so it is consumed here and the loop begins on the first child.
					if (!ReadSectionSortAttributes(reader, dgv,
						Tables.RCPButtonGroupList))
						reader.ReadStartElement(rootName);

					while (!reader.EOF)
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							string currentName = reader.Name;
							// Captured before ReadStartElement, because that call moves the reader
							// off the element.
							bool isEmptyElement = reader.IsEmptyElement;

							// Macro definitions are read by their own method, which advances the
							// reader past the block, so the loop continues without reading a start
							// tag here.
							if (reader.Name == "macro_definitions")
							{
								macroDefinitionList = ReadMacroDefinitionEntries(
									reader, loadFileAsReadOnly, ref ex);

								// Macros are attached only when they appear inside a group entry
								// after the group exists. A list read with no current group is
								// dropped.
								if (group != null && 
									macroDefinitionList != null)
								{
									group.GetAssignedMacroHash();
									group.AssignedMacrosList =
										macroDefinitionList;
								}
								continue;
							}

							// Consumes the start tag of a group_entry, a field element or an
							// unknown element. The field cases below then read its text and end
							// tag.
							reader.ReadStartElement(currentName);

							// an empty RCP group is uninteresting
							if (isEmptyElement)
								continue;
							
							if (currentName == "group_entry")
							{
								// Replaces any earlier reference; the earlier group was already
								// handled at its </group_entry>.
								group = new RCPButtonGroup();
								group.ReadOnly = loadFileAsReadOnly;
								continue;
							}
							if (group == null)
							{
								// Children seen before any group_entry has opened are discarded
								// whole.
								reader.Skip();
								continue;
							}

							switch (currentName)
							{
								case "name":
									group.Name = reader.ReadString();
									reader.ReadEndElement();
									break;
								case "control_style":
									group.StyleName = reader.ReadString();
									reader.ReadEndElement();
									break;
								case "comments":
									group.Comments = reader.ReadString();
									reader.ReadEndElement();
									break;
								default:
									// Unknown elements are logged with this method's name and
									// skipped, so loading carries on.
									Trace.LogError(new StackFrame(0, true).GetMethod().Name
										+ ": Unrecognized element <" + currentName
										+ ">.  Skipping...");
									reader.Skip();
									break;
							}
						}   // if (reader.NodeType == XmlNodeType.Element)

						else if (reader.NodeType == XmlNodeType.EndElement)
						{
							if (reader.Name == "group_entry")
							{
								// A group is inserted only on its end tag, so a group_entry that
								// never closes is not added.
								if (group != null)
									InsertTableMethod(s,
										Tables.RCPButtonGroupList,
										group, false);

								group = null;
							}
							else if (reader.Name == rootName)
							{
								// Consumes </rcp_button_groups> so the caller's reader stands on
								// the next section.
								reader.ReadEndElement();
								// done reading - return
								return true;
							}
							// Consumes </group_entry> and any other end tag that the field cases
							// left for the loop.
							reader.ReadEndElement();
						}   // else if (reader.NodeType == XmlNodeType.EndElement)
						else
							reader.Skip();
					}   // while (!reader.EOF)
				}   // if (!reader.IsEmptyElement)
				else reader.Read();

				// done reading - return
				return true;
			}
			catch (Exception x)
			{
				// The failure is logged and returned through ex; the caller decides whether to
				// abort the session load.
				Trace.WriteException(x);
				ex = x;
			}
			return false;
		}

		/// <summary>
		/// Writes &lt;tally_maps&gt; with one tally_map_entry per map that is not read-only and has
		/// a name. Each entry holds the default styles, profile flag, axis fonts and an
		/// &lt;inputs&gt; block. LoadSessionTallyMaps creates the map when it reads &lt;name&gt;,
		/// and ReadTallyMapInputEntry needs style_type before style_name, so the element order here
		/// must be kept.
		/// </summary>
		private void SaveSessionTallyMaps(XmlTextWriter writer)
		{
			DynamicTableGridView dgvMonitorWall = frmTallySystem.GetGridView(GridType.MONITOR_WALL);
			DynamicTableGridView dgvTallyMapInputsConfig = frmTallySystem.GetGridView(GridType.TALLY_MAP_INPUTS);

			writer.WriteStartElement("tally_maps");

			// write the sort order stuff, if any
			WriteSectionSortAttributes(writer, dgvMonitorWall, Tables.tallyMapList);

			// The unsorted list is written so the stored order does not follow the current grid
			// sort; the sort state goes into the section attributes instead.
			foreach (TallyMap tallyMap in Tables.tallyMapList.GetUnsortedList())
			{
				// Maps flagged read-only, as the loaders mark those from a read-only file, and
				// maps with no name are not saved.
				if (!tallyMap.ReadOnly && !string.IsNullOrEmpty(tallyMap.Name))
				{
					// Save Tally Map Name
					writer.WriteStartElement("tally_map_entry");
					// Name comes first because the loader creates the TallyMap object on <name>.
					// Fields placed before it would be ignored.
					WriteXMLElementSet(writer, "name", tallyMap.Name);

					// Save Tally Map Default Style, if any
					if (tallyMap.DefaultUMDTallyMapStyle != null)
						WriteXMLElementSet(writer,
							"default_umd_output_style",
							tallyMap.DefaultUMDTallyMapStyle.Name);

					// Save Tally Map Default Style, if any
					if (tallyMap.DefaultGPITallyMapStyle != null)
						WriteXMLElementSet(writer,
							"default_gpi_output_style",
							tallyMap.DefaultGPITallyMapStyle.Name);

					// Save Tally Map Default Style, if any
					if (tallyMap.DefaultLEDTallyMapStyle != null)
						WriteXMLElementSet(writer,
							"default_led_output_style",
							tallyMap.DefaultLEDTallyMapStyle.Name);

					// Save Tally Map Default Style, if any
					if (tallyMap.DefaultOpCtlTallyMapStyle != null)
						WriteXMLElementSet(writer,
							"default_outputCtl_output_style",
							tallyMap.DefaultOpCtlTallyMapStyle.Name);

					// profile panel collapsed flag
					writer.WriteStartElement(
						"tally_map_profile_collapsed");
					// WriteValue on a bool emits lowercase true or false, which the loader's
					// ReadContentAsBoolean accepts.
					writer.WriteValue(tallyMap.ProfilePanelCollapsed);
					writer.WriteEndElement();

					// input axis font name
					WriteXMLElementSet(writer,
						"input_axis_font_name",
						tallyMap.InputAxisFontName);

					// output axis font name
					WriteXMLElementSet(writer,
						"output_axis_font_name",
						tallyMap.OutputAxisFontName);
					// input axis font size
					WriteXMLElementSet(writer,
						"input_axis_font_size",
						tallyMap.InputAxisFontSize.ToString());

					// output axis font size
					WriteXMLElementSet(writer,
						"output_axis_font_size",
						tallyMap.OutputAxisFontSize.ToString());

					// On load, this element's sort attributes are read against the tally map
					// inputs grid and applied to the current map's input list.
					writer.WriteStartElement("inputs");

					// write the sort order stuff, if any
					WriteSectionSortAttributes(writer, dgvTallyMapInputsConfig,
						tallyMap.GetTallyMapInputs());

					// Save Tally Map Inputs
					foreach (TallyMapInput tallyMapInput in
						tallyMap.GetTallyMapInputs().GetUnsortedList())
					{
						// Same rule as for maps: read-only or unnamed inputs are left out.
						if (!tallyMapInput.ReadOnly
							&& !string.IsNullOrEmpty(tallyMapInput.Name))
						{
							writer.WriteStartElement(
								"input_entry");
							WriteXMLElementSet(writer, "unique_key",
								tallyMapInput.UniqueID);
							WriteXMLElementSet(writer, "name",
								tallyMapInput.Name);

							
							// Save Control Expression Type
							writer.WriteStartElement(
								"style_type");
							// The type precedes style_name because the loader needs it to choose
							// which style table to search. With no control expression the element
							// stays empty, and the loader then ignores the style name.
							ControlExpression ce = tallyMapInput.GetMonitorControl().GetControlExpressionObject();
							if (ce != null)
							{
								ControlExpression.ControlExpressionType cet =
									ce.GetControlExpressionType();
								// Written as the enum member name so that Enum.Parse can restore
								// it on load.
								writer.WriteString(cet.ToString());
							}
							writer.WriteEndElement();

							// Save Control Expression Name
							WriteXMLElementSet(writer,
								"style_name",
								tallyMapInput.ControlStyleName);

							writer.WriteStartElement(
								"assigned_objects");
							// On load, empty expression_params elements found within the input
							// entry are matched back to expression parameters by their ID.
							WriteParameterObjects(writer,
								tallyMapInput.GetMonitorControl().
									GetExpressionLevelParameters());
							writer.WriteEndElement();

							// Save Tally Map Input Output Device
							WriteXMLElementSet(writer,
								"assigned_output",
								tallyMapInput.OutputDeviceType);

							writer.WriteStartElement("raw_control");
							// CDATA keeps the raw control text unescaped; ReadString returns it as
							// plain text on load.
							writer.WriteCData(
								tallyMapInput.UserDefinedRawControl);
							writer.WriteEndElement();

							writer.WriteEndElement(); // input_entry
						}
					}
					writer.WriteEndElement(); // inputs
					writer.WriteEndElement(); // tally_map_entry
				}
			}
			writer.WriteEndElement(); // tally_maps
		}

		/// <summary>
		/// Reads one &lt;input_entry&gt; with the reader on its start tag and builds a
		/// TallyMapInput owned by tallyMap. Fields come from child elements, and empty
		/// expression_params elements reassign expression parameters. On &lt;/input_entry&gt; the
		/// parameters are propagated and the raw expression rebuilt before the input is returned.
		/// Returns null with ex set on an exception, and null without ex if EOF comes first.
		/// </summary>
		private TallyMapInput ReadTallyMapInputEntry(XmlTextReader reader,
			bool loadFileAsReadOnly, TallyMap tallyMap, ref Exception ex)
		{
			TallyMapInput tallyMapInput = new TallyMapInput(tallyMap);
			tallyMapInput.ReadOnly = loadFileAsReadOnly;

			// Style name and type arrive in separate elements, so both are held here until they
			// can be resolved together.
			string controlExpressionName = null;
			string controlExpressionType = null;
			// These hold the attributes of the expression_params element being processed.
			string parameterName = null;
			string parameterType = null;
			string targetType = null;

			try
			{
				reader.ReadStartElement("input_entry");

				while (!reader.EOF)
				{
					// Empty elements carry all their data in attributes and have no end tag, so
					// they are handled here and stepped over with a single Read.
					if (reader.IsEmptyElement)
					{
						if (reader.NodeType == XmlNodeType.Element &&
							reader.Name == "expression_params")
						{
							// MoveToAttribute followed by ReadAttributeValue positions on the
							// attribute text, so Value returns it.
							if (reader.MoveToAttribute(
								"parameter_name"))
							{
								reader.ReadAttributeValue();
								parameterName = reader.Value;
							}

							if (reader.MoveToAttribute(
								"target"))
							{
								reader.ReadAttributeValue();
								targetType = reader.Value;
							}
							if (reader.MoveToAttribute(
								"node_type"))
							{
								reader.ReadAttributeValue();
								parameterType = reader.Value;
							}

							// All three attributes must be present; otherwise no parameter is
							// changed.
							if (!string.IsNullOrEmpty(parameterName) &&
								!string.IsNullOrEmpty(parameterType) &&
								!string.IsNullOrEmpty(targetType))
							{
								// node_type gives the kind of object and target names it;
								// GenerateTargetObject resolves the pair into the object to
								// assign.
								DragDropObjectType ddType =
									NodeName.ConvertToDragDropType(
										parameterType);
								object targetObject = frmTallySystem.
									GenerateTargetObject(targetType, ddType);

								if (tallyMapInput != null)
								{
									DescriptiveExpression de =
										tallyMapInput.GetMonitorControl().
											GetExpressionLevelParameters();

									InputParameter inputParam =
										new InputParameter();
									inputParam.objectReference = targetObject;
									inputParam.objectType = parameterType;

									List<ParameterStructure> parameters =
										de.GetParameterList();
									// Every parameter whose GetParameterID matches parameter_name
									// is reassigned, so parameters sharing an ID all receive the
									// same object.
									foreach (ParameterStructure ps in parameters)
									{
										if (DescriptiveExpression.
												GetParameterID(
													ps.ParameterName) == parameterName)
											de.ReassignParameter(
												ps.ParameterName,
												inputParam, false);
									}
								}
							}
						}
						// Steps past the empty element. An empty field element such as <name/>
						// leaves its field unset.
						reader.Read();
						continue;
					}

					if (reader.NodeType == XmlNodeType.Element)
					{
						string currentName = reader.Name;

						switch (currentName)
						{
							case "unique_key":
								reader.ReadStartElement(reader.Name);
								tallyMapInput.UniqueID = reader.ReadString();
								reader.ReadEndElement();
								break;
							case "name":
								reader.ReadStartElement(reader.Name);
								tallyMapInput.Name = reader.ReadString();
								reader.ReadEndElement();
								break;
							// Read and discarded; the displayed label is not restored.
							case "displayed_label":
								reader.ReadStartElement(reader.Name);
								reader.ReadString();
								reader.ReadEndElement();
								break;
							case "style_name":
								reader.ReadStartElement(reader.Name);
								controlExpressionName = reader.ReadString();
								reader.ReadEndElement();

								// style_type must already have been read in this entry. If it is
								// missing or comes later, the style name is dropped. For example,
								// style_type UMD followed by style_name X looks X up in the UMD
								// table.
								if (string.IsNullOrEmpty(controlExpressionName)
									|| string.IsNullOrEmpty(
									controlExpressionType))
									continue;

								ControlExpression ce = null;

								// Enum.Parse throws on an unknown type name, and the catch below
								// then makes the whole entry fail.
								ControlExpression.ControlExpressionType
									type = (ControlExpression.
										ControlExpressionType)Enum.Parse(
											typeof(ControlExpression.
												ControlExpressionType),
										controlExpressionType);

								if (type ==
									ControlExpression.ControlExpressionType.UMD)
									ce = Tables.
										GetUMDControlExpressionFromFilteredTable
											(controlExpressionName);
								else if (type ==
									ControlExpression.ControlExpressionType.GPI)
									ce = Tables.
										GetGPIControlExpressionFromFilteredTable
											(controlExpressionName);
								else if (type ==
									ControlExpression.ControlExpressionType.LED)
									ce = Tables.
										GetLEDControlExpressionFromFilteredTable
											(controlExpressionName);
								else if (type ==
									ControlExpression.ControlExpressionType.
										OUTPUT_CONTROL)
									ce = Tables.
										GetOutputControlExpressionFromFilteredTable
											(controlExpressionName);
								// A name that is not found in the filtered table for its type
								// leaves ControlStyleName unset.
								if (ce == null)
									continue;

								tallyMapInput.ControlStyleName =
									controlExpressionName;
								break;
							case "style_type":
								reader.ReadStartElement(reader.Name);
								controlExpressionType = reader.ReadString();
								reader.ReadEndElement();
								break;
							case "assigned_output":
								reader.ReadStartElement(reader.Name);
								tallyMapInput.OutputDeviceType =
									reader.ReadString();
								reader.ReadEndElement();
								break;
							case "raw_control":
								reader.ReadStartElement(reader.Name);
								tallyMapInput.UserDefinedRawControl =
									reader.ReadString();
								reader.ReadEndElement();
								break;
							// Only the start tag is consumed here. The children are handled by the
							// loop, and the end tag by the EndElement branch below.
							case "assigned_objects":
								reader.ReadStartElement(reader.Name);
								break;
							default:
								Trace.LogError(new StackFrame(0, true).GetMethod().Name
									+ ": Unrecognized element <" + reader.Name
									+ ">.  Skipping...");
								reader.Skip();
								break;
						}
					}   // if (reader.NodeType == XmlNodeType.Element)

					else if (reader.NodeType == XmlNodeType.EndElement)
					{
						// object element complete
						if (reader.Name == "input_entry")
						{
							if (tallyMapInput != null)
							{
								// Parameters collected above are pushed into the control
								// expression, then the raw expression is regenerated to match
								// them.
								tallyMapInput.GetMonitorControl().
									PropagateExpressionParameters();
								tallyMapInput.UpdateRawExpression();
							}

							// Consumes </input_entry> so the caller resumes at the next sibling.
							reader.ReadEndElement();
							return tallyMapInput;
						}
						// assigned objects element complete
						else if (reader.Name == "assigned_objects")
						{
							reader.ReadEndElement();
						}
					}
					else
						reader.Skip();
				}   // while (!reader.EOF)
			}
			catch (Exception x)
			{
				Trace.WriteException(x);
				ex = x;
			}
			return null;
		}
		/// <summary>
		/// Parses &lt;tally_maps&gt;. A map is created when &lt;name&gt; is read, and its later
		/// fields fill it. Each input_entry is read by ReadTallyMapInputEntry and added to the
		/// map's input list through InsertTableMethodEx, using the map's key and name hashes. On
		/// &lt;/tally_map_entry&gt; the map goes into Tables.tallyMapList. A CANCELLED insert
		/// returns false, and a failed input read rethrows its exception into the catch.
		/// </summary>
		private bool LoadSessionTallyMaps(XmlTextReader reader,
			string s, bool loadFileAsReadOnly, ref Exception ex)
		{
			TallyMap tallyMapEntry = null;
			TallyMapInput tallyMapInput = null;
			string rootName = "tally_maps";
			DynamicTableGridView dgvMonitorWall = frmTallySystem.GetGridView(GridType.MONITOR_WALL);
			DynamicTableGridView dgvTallyMapInputsConfig = frmTallySystem.GetGridView(GridType.TALLY_MAP_INPUTS);

			try
			{
				if (reader.Name != rootName)
					throw new Exception(
						"Missing <" + rootName + "> tag in XML file");

				if (!reader.IsEmptyElement)
				{
					if (!ReadSectionSortAttributes(reader, dgvMonitorWall,
						Tables.tallyMapList))
						reader.ReadStartElement(rootName);

					while (!reader.EOF)
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							string currentName = reader.Name;
							bool isEmptyElement = reader.IsEmptyElement;

							// object within the current node, read inline
							if (reader.Name == "input_entry")
							{
								tallyMapInput = ReadTallyMapInputEntry(reader,
									loadFileAsReadOnly, tallyMapEntry, ref ex);
								if (tallyMapInput != null)
								{
									// Any result other than CANCELLED continues with the next
									// element. CANCELLED ends the load with false and leaves ex
									// unset.
									if (InsertTableMethodEx(s,
										tallyMapEntry.GetTallyMapInputs(),
										tallyMapEntry.pkTallyMapHash,
										tallyMapEntry.nameTallyMapHash,
											tallyMapInput, false) !=
										TableOperationResult.CANCELLED)
										continue;
									else
										return false;
								}
								else
									throw ex;
							}

							// The inputs sort attributes go to the current map's input list, so
							// <name> must already have created tallyMapEntry.
							if (currentName == "inputs")
							{
								if (!ReadSectionSortAttributes(reader,
									dgvTallyMapInputsConfig,
									tallyMapEntry.GetTallyMapInputs()))
									reader.ReadStartElement(currentName);
							}
							else
								reader.ReadStartElement(currentName);

							// an empty tally map is uninteresting
							if (isEmptyElement)
								continue;

							switch (currentName)
							{
								case "tally_map_entry":
									break;
								case "inputs":
									break;
								case "name":
									// The map object exists only from here on. The field cases
									// below check for null, so fields that appear before the name
									// are ignored.
									tallyMapEntry = new TallyMap();
									tallyMapEntry.Name = reader.ReadString();
									tallyMapEntry.ReadOnly = loadFileAsReadOnly;
									reader.ReadEndElement();
									break;
								case "default_umd_output_style":
									// Styles are stored by name and resolved against the filtered
									// style table of the matching type, so that table must already
									// hold them.
									if (tallyMapEntry != null)
										tallyMapEntry.DefaultUMDTallyMapStyle =
											Tables.
												GetUMDControlExpressionFromFilteredTable
												(reader.ReadString());
									reader.ReadEndElement();
									break;
								case "default_gpi_output_style":
									if (tallyMapEntry != null)
										tallyMapEntry.DefaultGPITallyMapStyle =
											Tables.
												GetGPIControlExpressionFromFilteredTable
												(reader.ReadString());
									reader.ReadEndElement();
									break;
								case "default_led_output_style":
									if (tallyMapEntry != null)
										tallyMapEntry.DefaultLEDTallyMapStyle =
											Tables.
												GetLEDControlExpressionFromFilteredTable
												(reader.ReadString());
									reader.ReadEndElement();
									break;
								case "default_outputCtl_output_style":
									if (tallyMapEntry != null)
										tallyMapEntry.
											DefaultOpCtlTallyMapStyle =
											Tables.
												GetOutputControlExpressionFromFilteredTable
												(reader.ReadString());
									reader.ReadEndElement();
									break;
								case "tally_map_profile_collapsed":
									if (tallyMapEntry != null)
										tallyMapEntry.ProfilePanelCollapsed =
											reader.ReadContentAsBoolean();
									reader.ReadEndElement();
									break;
								case "input_axis_font_name":
									if (tallyMapEntry != null)
										tallyMapEntry.InputAxisFontName =
											reader.ReadString();
									reader.ReadEndElement();
									break;
								case "output_axis_font_name":
									if (tallyMapEntry != null)
										tallyMapEntry.OutputAxisFontName =
											reader.ReadString();
									reader.ReadEndElement();
									break;
								case "input_axis_font_size":
									if (tallyMapEntry != null)
										tallyMapEntry.InputAxisFontSize =
											reader.ReadContentAsInt();
									reader.ReadEndElement();
									break;
								case "output_axis_font_size":
									if (tallyMapEntry != null)
										tallyMapEntry.OutputAxisFontSize =
											reader.ReadContentAsInt();
									reader.ReadEndElement();
									break;
								default:
									Trace.LogError(new StackFrame(0, true).GetMethod().Name
										+ ": Unrecognized element <" + currentName
										+ ">.  Skipping...");
									reader.Skip();
									break;
							}
						}   // if (reader.NodeType == XmlNodeType.Element)

						else if (reader.NodeType == XmlNodeType.EndElement)
						{
							if (reader.Name == "tally_map_entry")
							{
								if (tallyMapEntry != null)
								{
									// The map is inserted only after all its inputs, which were
									// added to its own input list along the way.
									if (InsertTableMethod(s,
										Tables.tallyMapList,
										tallyMapEntry, false) ==
										TableOperationResult.CANCELLED)
										return false;

									// Reset so that elements after this entry are not applied to a
									// map that is already inserted.
									tallyMapEntry = null;
									tallyMapInput = null;
								}
							}
							else if (reader.Name == rootName)
							{
								reader.ReadEndElement();
								// done reading - return
								return true;
							}
							reader.ReadEndElement();
						}   // else if (reader.NodeType == XmlNodeType.EndElement)
						else
							reader.Skip();
					}   // while (!reader.EOF)
				}   // if (!reader.IsEmptyElement)
				else
					reader.Read();

				// done reading - return
				return true;
			}
			catch (Exception x)
			{
				Trace.WriteException(x);
				ex = x;
			}
			return false;
		}

		/// <summary>
		/// Writes &lt;tally_map_layouts&gt;. Each savable map gets its name and, if it has a
		/// TallyMapControl, the axis orientation, freeze flag, input labeling modes, output axis
		/// devices and selected crosspoints. ReadTallyMapLayoutEntry reads this back and finds each
		/// map by name, so the maps themselves must be loaded first.
		/// </summary>
		private void SaveSessionTallyMapLayouts(XmlTextWriter writer)
		{
			writer.WriteStartElement("tally_map_layouts");

			// This walks the list itself rather than GetUnsortedList. Loading finds each map by
			// name, so the order of the entries does not matter to it.
			foreach (TallyMap tallyMapEntry in Tables.tallyMapList)
			{
				if (!tallyMapEntry.ReadOnly
					&& !string.IsNullOrEmpty(tallyMapEntry.Name))
				{
					// Save Tally Map Layout
					writer.WriteStartElement(
						"tally_map_entry");
					WriteXMLElementSet(writer,
						"name",
						tallyMapEntry.Name);

					if (tallyMapEntry.GetTallyMapControl() != null)
					{
						// Save Tally Map Control
						TallyMapControl tallyMapControl =
							tallyMapEntry.GetTallyMapControl();

						// populate some data members
						TallyMapAxisOverlay outputAxis = tallyMapControl.GetOutputAxisOverlay();
						TallyMapAxisOverlay inputAxis = tallyMapControl.GetInputAxisOverlay();
						TallyMapGridOverlay grid = tallyMapControl.GetGridOverlay();

						// save axis and grid flags first
						WriteXMLElementSet(writer,
							"input_axis_orientation",
							inputAxis.AxisOrientation.ToString());
						// Lowercased because bool.ToString gives "True", which the loader's
						// ReadContentAsBoolean rejects under XML boolean rules.
						WriteXMLElementSet(writer,
							"freeze_axis",
							tallyMapControl.FreezeAxisFlag.ToString().ToLower());

						// now write input axis labeling mode
						foreach (TallyMapControl.InputAxisLabeling ial
							in tallyMapControl.GetInputLabelingTable())
						{
							writer.WriteStartElement("input_axis_labeling");
							writer.WriteStartAttribute("input_name");
							writer.WriteString(ial.InputName);
							writer.WriteEndAttribute();
							writer.WriteStartAttribute("label_type_index");
							// The enum is stored as its integer value, and the loader casts it
							// back.
							writer.WriteValue((int)ial._labelType);
							writer.WriteEndAttribute();
							writer.WriteEndElement();
						}

						// Serialize the Output Axis Objects
						foreach (object item in outputAxis.GetItems())
						{
							writer.WriteStartElement(
								"output_device");
							// write out the output name
							writer.WriteStartAttribute("name");
							// write a concatenated name
							string naming = "";
							if (item is GPIOutput)
							{
								naming = ((GPIOutput)item).GPIOutputUnit.
									Name + "::";
							}
							else if (item is CPanelLED)
							{
								naming = ((CPanelLED)item).ControlPanel.Name + "::";
							}
							
							// handle this magically polymorphic device first
							if (item is UMDDevice)
								naming += ((UMDDevice)item).UniqueID;
							else
								naming += ((ITableEntry)item).DisplayedName;
							writer.WriteString(naming);
							writer.WriteEndAttribute();

							// write the type
							writer.WriteStartAttribute(
								"type");
							// The type string selects the lookup on load. "Generic" has no case
							// there, so such devices are not restored.
							if (item is UMDDevice)
								writer.WriteString("UMD");
							else if (item is GPIOutput)
								writer.WriteString(
									"GPIOUT");
							else if (item is CPanelLED)
								writer.WriteString(
									"CPanelLED");
							else if (item is Destination)
								writer.WriteString(
									"Destination");
							else
								writer.WriteString(
									"Generic");
							writer.WriteEndAttribute();

							// save locked flag
							writer.WriteStartAttribute(
								"locked");
							// bool.ToString gives "True" or "False"; the loader's Boolean.Parse
							// accepts either case.
							writer.WriteString(
								outputAxis.GetOutputItemProperty(item).IsLocked().ToString());
							writer.WriteEndAttribute();

							writer.WriteEndElement(); // output_device
						}   // foreach(object item in outputAxis.GetItems())

						// Save Selected Ports
						IList rows = grid.GetRowItems();

						// Writes one crosspoints element per grid row that has at least one
						// selection, with y holding the row index and x the comma-separated column
						// indices. For example, row 2 with columns 0 and 3 selected gives y="2"
						// x="0,3". Rows with no selection are not written.
						for (int r = 0; r < rows.Count; r++)
						{
							string outputs = "";
							IList cols = grid.GetColumnItems();

							for (int c = 0; c < cols.Count; c++)
							{
								if (grid.CrosspointSelected(r, c))
								{
									if (!String.IsNullOrEmpty(outputs))
										outputs += ",";
									outputs += c.ToString();
								}
							}

							if (outputs.Length > 0)
							{
								writer.WriteStartElement(
									"crosspoints");

								// write each selected port's row and
								// column indices
								writer.WriteStartAttribute(
									"y");
								writer.WriteString(r.ToString());
								writer.WriteEndAttribute();

								writer.WriteStartAttribute(
									"x");
								writer.WriteString(outputs);
								writer.WriteEndAttribute();
								writer.WriteEndElement(); // crosspoints
							}
						}
					}   // if (tallyMapEntry.GetTallyMapControl() != null)
					writer.WriteEndElement(); // tally_map_entry
				}   // if (!tallyMapEntry.ReadOnly && tallyMapEntry.Name != "")
			}   // foreach (TallyMap tallyMapEntry in
				// Tables.tallyMapList)
			writer.WriteEndElement(); // tally_map_layouts
		}

		/// <summary>
		/// Reads one &lt;tally_map_entry&gt; of the layouts section. It finds the loaded map by
		/// name and attaches a new TallyMapControl, then fills it from the children. output_device
		/// adds axis devices, crosspoints selects grid cells, input_axis_labeling sets label types,
		/// and orientation and freeze are held until the end. On &lt;/tally_map_entry&gt; it
		/// applies lock flags, lays out, flips and freezes the axis, and returns true; an exception
		/// or EOF returns false.
		/// </summary>
		private bool ReadTallyMapLayoutEntry(XmlTextReader reader,
			bool loadFileAsReadOnly, ref Exception ex)
		{
			TallyMap tallyMapEntry = null;
			TallyMapControl tallyMapControl = null;
			// Defaults to VERTICAL. The writer puts input_axis_orientation after name, so the
			// control is initialized with this default and turned later by FlipAxis.
			TallyMapAxisOverlay.Orientation orientation =
				TallyMapAxisOverlay.Orientation.VERTICAL;
			string outputName = null;
			string outputType = null;

			bool locked = false;
			// Freezing is on unless the entry says otherwise.
			bool freezeAxis = true;

			string row = "";
			string cols = "";

			// Lock flags keyed by device object, applied to the output axis item properties when
			// the entry ends.
			Hashtable lockedProps = new Hashtable();
			Object deviceEntry = null;

			try
			{
				while (!reader.EOF)
				{
					// Each non-empty element case advances the reader itself, so this branch loops
					// with continue. Empty, attribute-only elements fall to the shared Read at the
					// bottom of the loop.
					if (!reader.IsEmptyElement)
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							switch (reader.Name)
							{
								case "tally_map_entry":
									reader.ReadStartElement(reader.Name);
									break;
								case "name":
									reader.ReadStartElement(reader.Name);
									// The map must already be in Tables from the tally maps
									// section. An unknown name leaves tallyMapEntry null, and the
									// rest of the entry changes nothing.
									tallyMapEntry = Tables.GetTallyMap(
										reader.ReadString());
									if (tallyMapEntry != null)
									{
										tallyMapControl = new TallyMapControl();
										tallyMapControl.InitializeControl();
										tallyMapEntry.AssociateTallyMapControl(
											tallyMapControl);
										// Initialize receives the orientation known so far, which
										// is the VERTICAL default when name precedes
										// input_axis_orientation.
										tallyMapControl.Initialize(
											tallyMapEntry, orientation, 75,
											75, tallyMapControl.Width,
											tallyMapControl.Height);
									}
									reader.ReadEndElement();

									break;
								case "input_axis_orientation":
									reader.ReadStartElement(reader.Name);
									string orientationType =
										reader.ReadString();

									// An unrecognised orientation name keeps the previous value
									// instead of throwing.
									if (Enum.IsDefined(typeof (
												TallyMapAxisOverlay.
													Orientation),
											orientationType))
										orientation =
											(TallyMapAxisOverlay.Orientation)
												Enum.Parse(
													typeof (
														TallyMapAxisOverlay.
															Orientation),
													orientationType);

									reader.ReadEndElement();

									break;
								case "freeze_axis":
									reader.ReadStartElement(reader.Name);
									freezeAxis = reader.ReadContentAsBoolean();
									reader.ReadEndElement();

									break;
								default:
									// When no matching map was found, any unrecognised element is
									// skipped whole.
									if (tallyMapEntry == null)
										reader.Skip();
									break;
							}
							continue;
						}
						else if (reader.NodeType == XmlNodeType.EndElement &&
							reader.Name == "tally_map_entry")
						{
							reader.ReadEndElement();

							// populate the lock states now
							if (tallyMapControl != null)
							{
								// Lock flags gathered from output_device elements are applied once
								// the whole entry is read. A device with no item property on the
								// axis is passed over.
								IDictionaryEnumerator mapEnumerator =
									lockedProps.GetEnumerator();

								while (mapEnumerator.MoveNext())
								{
									TallyMapAxisOverlay.OutputItemProperties
										prop = tallyMapControl.GetOutputAxisOverlay().
											GetOutputItemProperty(
												mapEnumerator.Key);

									if (prop != null)
										prop.Locked =
											(bool) mapEnumerator.Value;

								}
							}

							if (tallyMapControl != null)
							{
								tallyMapControl.AddTallyControlsToLayout();

								// A horizontal layout is produced by flipping once here, after all
								// devices and crosspoints are in place.
								if (orientation ==
									TallyMapAxisOverlay.Orientation.HORIZONTAL)
									tallyMapControl.FlipAxis();

								tallyMapControl.FreezeAxis(freezeAxis);
								tallyMapControl.UpdateTotalControlSize();
							}

							// done reading - return
							return true;
						}
						continue;
					}   // if (!reader.IsEmptyElement)
					else
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							switch (reader.Name)
							{
								case "output_device":
									reader.MoveToAttribute("name");
									reader.ReadAttributeValue();
									outputName = reader.Value;
									reader.MoveToAttribute(
										"type");
									reader.ReadAttributeValue();
									outputType = reader.Value;
									deviceEntry = null;

									// A lookup needs a found map, a created control and both
									// attributes non-empty; otherwise deviceEntry stays null and
									// nothing is added.
									if (tallyMapEntry != null
										&& tallyMapControl != null
										&& !String.IsNullOrEmpty(outputName)
										&& !String.IsNullOrEmpty(outputType))
									{
										if (outputType ==
											"UMD")
										{
											// The name is the UniqueID the writer stores. A UMD
											// read without a port keeps an unnamed port, which a
											// lookup by port, serial and section does not match.
											deviceEntry = Tables.
												GetUMDDeviceByUniqueID(outputName);
										}
										else if (outputType ==
											"GPIOUT")
										{
											deviceEntry = Tables.
												GetGPIOutput(outputName);
										}
										else if (outputType ==
											"CPanelLED")
										{
											deviceEntry = Tables.
												GetLEDOutput(outputName);
										}
										else if (outputType ==
											"Destination")
										{
											deviceEntry = Tables.
												GetDestinationEntry(outputName);
										}
									}

									if (deviceEntry != null)
									{
										// Each added device widens the output axis, so the grid
										// dimensions and shape cache are refreshed at once, before
										// later crosspoints address it.
										tallyMapControl.GetOutputAxisOverlay().
											AddItem(deviceEntry);

										// adjust the grid accordingly
										tallyMapControl.GetGridOverlay().
											UpdateGridDimensions();
										tallyMapControl.
											GetOutputAxisOverlay().
											BuildShapeCache(true);
									}

									if (reader.MoveToAttribute(
										"locked"))
									{
										reader.ReadAttributeValue();
										// Boolean.Parse accepts True or False in any case. Any
										// other text throws and fails the entry.
										locked = Boolean.Parse(reader.Value);
									}
									else
										locked = false;

									if (deviceEntry != null)
										lockedProps[deviceEntry] = locked;

									break;
								case "crosspoints":
									if (tallyMapEntry != null
										&& tallyMapControl != null)
									{
										if (reader.MoveToAttribute(
											"y"))
										{
											reader.ReadAttributeValue();
											row = reader.Value;
										}

										if (reader.MoveToAttribute(
											"x"))
										{
											reader.ReadAttributeValue();
											cols = reader.Value;
										}

										// A non-numeric y skips the whole element, while
										// non-numeric items in x are skipped one by one.
										if (tallyMapEntry != null
											&& tallyMapControl != null
											&& Utils.IsNumeric(row))
										{
											// split columns apart
											string[] parsedcols = cols.Split(
												new[] {','});
											int rowIndex = Convert.ToInt32(row);

											foreach (string colIndex in parsedcols)
											{
												if (Utils.IsNumeric(colIndex))
												{
													int col =
														Convert.ToInt32(
															colIndex);
													// Saved indices are row then column. When the
													// control was initialized vertical, a horizontal
													// layout swaps them to column then row here, and the
													// flip at the end turns them back. For example,
													// y="1" x="4" selects (4, 1).
													if (orientation ==
														TallyMapAxisOverlay.
															Orientation.
															HORIZONTAL)
														tallyMapControl.GetGridOverlay
															().SelectCrossPoint(col,
																rowIndex);
													else
														tallyMapControl.GetGridOverlay
															().SelectCrossPoint(rowIndex,
																col);
												}
											}
										}
									}

									break;
								case "input_axis_labeling":
									reader.MoveToAttribute(
										"input_name");
									reader.ReadAttributeValue();
									string inputName = reader.Value;

									reader.MoveToAttribute(
										"label_type_index");
									reader.ReadAttributeValue();
									// The stored integer is cast straight to the enum; a value
									// with no matching member is kept as is, and non-numeric text
									// throws.
									TallyMapControl.InputLabelingType
										inputLabelingType =
											(TallyMapControl.InputLabelingType)
												Convert.ToInt32(
													reader.Value);

									if (tallyMapEntry != null
										&& tallyMapControl != null)
									{
										// find inputName in LabelingTable and
										// populate labelType
										bool found = false;
										// Updates the existing row for this input or appends a new
										// one, so a repeated input name overwrites its label type.
										for (int i = 0;
											i < tallyMapControl.
												GetInputLabelingTable().Count;
											i++)
										{
											if (tallyMapControl.
												GetInputLabelingTable()[i]._inputName
												== inputName)
											{
												tallyMapControl.
													GetInputLabelingTable()[i]._labelType
													= inputLabelingType;
												found = true;
												break;
											}
										}
										if (!found)
											tallyMapControl.
												GetInputLabelingTable().
												Add(new
													TallyMapControl.InputAxisLabeling
													(inputName,
														inputLabelingType));
									}
									break;
							}
						}   // if (reader.NodeType == XmlNodeType.Element)
					}
					// Steps past empty elements and any other node type.
					reader.Read();
				}   // while (!reader.EOF)
			}
			catch (Exception x)
			{
				Trace.WriteException(x);
				ex = x;
			}
			return false;
		}
		/// <summary>
		/// Walks &lt;tally_map_layouts&gt; and hands each tally_map_entry to
		/// ReadTallyMapLayoutEntry, which consumes it through its end tag. Returns true on the
		/// section end tag or at EOF. A failed entry's exception is rethrown here, logged and
		/// returned through ex.
		/// </summary>
		private bool LoadSessionTallyMapLayouts(XmlTextReader reader,
			bool loadFileAsReadOnly, ref Exception ex)
		{
			string rootName = "tally_map_layouts";

			try
			{
				if (reader.Name != rootName)
					throw new Exception(
						"Missing <" + rootName + "> tag in XML file");

				if (!reader.IsEmptyElement)
				{
					reader.ReadStartElement(rootName);

					while (!reader.EOF)
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							string currentName = reader.Name;
							bool isEmptyElement = reader.IsEmptyElement;

							if (currentName ==
								"tally_map_entry")
							{
								if (!ReadTallyMapLayoutEntry(reader,
									loadFileAsReadOnly, ref ex))
									throw ex;

								continue;
							}
						}   // if (reader.NodeType == XmlNodeType.Element)

						else if (reader.NodeType == XmlNodeType.EndElement)
						{
							// Nothing extra is needed; the shared ReadEndElement below consumes
							// the tag.
							if (reader.Name == "tally_map_entry")
							{
							}
							else if (reader.Name == rootName)
							{
								reader.ReadEndElement();
								// done reading - return
								return true;
							}
							reader.ReadEndElement();
						}   // else if (reader.NodeType == XmlNodeType.EndElement)
						else
							reader.Skip();
					}   // while (!reader.EOF)
				}   // if (!reader.IsEmptyElement)
				else reader.Read();

				// done reading - return
				return true;
			}
			catch (Exception x)
			{
				Trace.WriteException(x);
				ex = x;
			}
			return false;
		}

		/// <summary>
		/// Opens a session file only far enough to read its metadata. After validating the path, it
		/// reads into the TallyConsoleApplication root, moves to &lt;session&gt;, and lets
		/// PeekLibraryMetadata fill a fresh SessionProperties. sessionProperties is replaced only
		/// on success. A missing file returns true with it untouched, and any exception returns
		/// false.
		/// </summary>
		public static bool PeekSessionMetadata(string sessionFile,
			ref SessionProperties sessionProperties)
		{
			try
			{
				FileInfo fileInfo = new FileInfo(sessionFile);
				Utils.ValidateFile(fileInfo, TallyProVerifyFileCategory.Session,
					Utils.__FUNCTION__("PeekSessionMetadata"),
					Utils.__LINE__(14807));

				if (fileInfo.Exists == true)
				{
					using (XmlTextReader reader =
						new XmlTextReader(sessionFile))
					{
						// Whitespace nodes are suppressed so ReadStartElement lands directly on
						// elements.
						reader.WhitespaceHandling = WhitespaceHandling.None;
						reader.MoveToContent();
						reader.ReadStartElement("TallyConsoleApplication");
						// ReadToFollowing passes over any elements between the root and <session>.
						reader.ReadToFollowing("session");
						reader.ReadStartElement("session");

						Exception ex = null;
						SessionProperties props = new SessionProperties();

						// A failed peek rethrows its exception, which the catch turns into false.
						if (!PeekLibraryMetadata(reader, ref props, ref ex))
							throw ex;

						sessionProperties = props;
					}
				}
				return true;
			}
				// we don't need to handle this exception here
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Scans optionEntries in order and returns the value of the first entry whose key matches
		/// exactly, or null if none does. A null result can also mean the matching entry holds
		/// null, which ExistsOptionName can tell apart.
		/// </summary>
		public static string GetOptionValue(string key)
		{
			foreach (OptionParameterEntry entry in optionEntries)
			{
				if (entry._key == key)
					return entry._value;
			}
			return null;
		}

		/// <summary>
		/// Same scan, reporting only whether some entry has the key.
		/// </summary>
		public static bool ExistsOptionName(string key)
		{
			foreach (OptionParameterEntry entry in optionEntries)
			{
				if (entry._key == key)
					return true;
			}
			return false;
		}

		private static List<SortAttribute> SortAtributesList
		{
			get => _sortAtributesList;
			set => _sortAtributesList = value;
		}

		/// <summary>
		/// Reads sort attributes from the current section start tag. With no attributes it returns
		/// false without moving, so the caller reads the start tag itself. Otherwise it records a
		/// SortAttribute in the shared static list when column sorts are enabled, steps past the
		/// start tag, and returns true.
		/// </summary>
		private bool ReadSourceSortAttributes(XmlTextReader reader,
			DynamicTableGridView dgv, ISortableBindingList dataSource)
		{
			// check for new source sort attributes
			if (reader.HasAttributes)
			{
				// Values used for attributes absent from the tag: no sort order, empty column name
				// and column -1.
				SortOrder srcSortOrder = SortOrder.None;
				string srcSortColumnName = "";
				int srcSortColumn = -1;

				if (reader.MoveToAttribute("sortorder"))
				{
					reader.ReadAttributeValue();
					// Parsed outside the try, so an unknown sortorder value throws to the caller
					// instead of being logged here.
					srcSortOrder = ((SortOrder)Enum.Parse(typeof(SortOrder), reader.Value));
				}

				try
				{
					if (reader.MoveToAttribute("sortcolumn"))
					{
						reader.ReadAttributeValue();
						// A non-numeric sortcolumn keeps -1.
						if (Utils.IsNumeric(reader.Value))
							srcSortColumn = Convert.ToInt32(reader.Value);
					}

					if (reader.MoveToAttribute("sortcolumn_name"))
					{
						reader.ReadAttributeValue();
						// depricated
						srcSortColumnName = reader.Value;

						if (Utils.False())
						{
							// migration fix to new version
							foreach (DataGridViewColumn dc in dgv.Columns)
							{
								if (dc.Name == srcSortColumnName)
								{
									// overrule the column index
									srcSortColumn = dc.Index;
									break;
								}
							}
						}
					}

					if (Config.EnableColumnSorts)
					{
						// The static list is created on first use and grows by one entry for each
						// section that carries sort attributes, shared by all Session instances.
						SortAtributesList = SortAtributesList == null ?
							new List<SortAttribute>() : SortAtributesList;
						SortAtributesList.Add(new SortAttribute(srcSortOrder,
							srcSortColumnName, srcSortColumn));
					}								
				}
				catch (Exception ex)
				{
					// Errors here are only logged; the reader still steps past the start tag.
					Trace.WriteException(ex);
				}

				// From an attribute position, Read moves past the element's start tag to its first
				// child, which is where ReadStartElement would leave the reader.
				reader.Read();
				return true;
			}
			return false;
		}
	}
}

/*
 * Reads and writes several XML sections of a saved session: RCP layouts, UMD devices and their
 * descriptive-expression parameters, LCP profile setups, an interface section and port devices.
 * Each Load method expects the reader on its section's start tag and walks the child nodes in one
 * forward loop. The table loaders build one object per entry element and hand it to
 * InsertTableMethod when the entry's end tag arrives; a CANCELLED result ends the load with false.
 * Exceptions are traced, passed back through the ref parameter and reported as false. The table
 * save methods skip read-only objects, so objects loaded from a file marked read-only are not
 * written back. A set of public helpers also pushes single objects into the session tables through
 * InsertTableMethod.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net.Configuration;

using UMDDescriptionList = System.Collections.Generic.List<string>;

namespace TallyConsoleApplication
{
	public partial class Session
	{
		#region LOAD SESSION RCP Layouts
		/// <summary>
		/// Loads the rcp_layouts section into Tables.RCPLayoutList. Name is the only field read
		/// from each rcp_layout_entry, and every other child is skipped. Returns true when the
		/// section's end tag is consumed or the section is empty. Returns false when an insert is
		/// cancelled or an exception occurs.
		/// </summary>
		private bool LoadSessionRCPLayouts(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
		{
			// Holds the layout being built between an entry's start and end tags. While it is
			// null, child elements are skipped because they belong to no entry.
			RCPLayout pt = null;
			string section = "rcp_layouts";
			// This grid view is used only to apply the section's sort attributes.
			DynamicTableGridView dgView = frmTallySystem.GetGridView(GridType.MONITOR_WALL);
			try
			{
				if (reader.Name == section)
				{
					if (!reader.IsEmptyElement)
					{
						// When ReadSectionSortAttributes returns false, the section start tag is
						// consumed here instead.
						if (!ReadSectionSortAttributes(reader, dgView, Tables.RCPLayoutList))
							reader.ReadStartElement(section);
						while (!reader.EOF)
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string elementName = reader.Name;
								// IsEmptyElement has to be captured before ReadStartElement moves
								// the reader on. An empty element such as <name/> has no content
								// and no end tag, so it gets no content handling.
								bool isEmpty = reader.IsEmptyElement;
								reader.ReadStartElement(elementName);

								if (!isEmpty)
								{

									if (elementName == "rcp_layout_entry")
									{
										pt = new RCPLayout();
										// A layout loaded as read-only is skipped later by
										// SaveSessionRCPLayouts.
										pt.ReadOnly = loadFileAsReadOnly;
									}
									else if (pt != null)
									{

										{
											switch (elementName)
											{
												case "name":
													// ReadString returns the element's text and leaves
													// the reader on its end tag, which ReadEndElement
													// then consumes. The other field cases follow the
													// same pattern.
													pt.Name = reader.ReadString();
													reader.ReadEndElement();
													break;
												default:
													// Unknown children of an entry are passed over
													// without a trace message.
													reader.Skip();
													break;
											}
										}
									}
									else
										reader.Skip();
								}
							}
							else if (reader.NodeType == XmlNodeType.EndElement)
							{
								// The entry's end tag marks the layout as complete. The layout is
								// inserted, and pt is cleared so that elements after the entry are
								// not attached to it.
								if (reader.Name == "rcp_layout_entry")
								{
									if (pt != null)
									{
										// Inserts without forcing a merge. If the insert reports
										// CANCELLED, the rest of the section is abandoned and the
										// caller gets false.
										if (InsertTableMethod(s, Tables.RCPLayoutList, pt, false) == TableOperationResult.CANCELLED)
											return false;
										pt = null;
									}
								}
								else if (reader.Name == section)
								{
									// Consuming the section's own end tag leaves the reader just
									// past the section for the caller.
									reader.ReadEndElement();
									return true;
								}
								// Consumes every other end tag, including the entry's end tag once
								// it has been handled above.
								reader.ReadEndElement();
							}
							else
								reader.Skip();
						} // while
					}
					else
						reader.Read();
				}
				else
					throw (new Exception("Missing <" + section + "> tag in XML file"));
				// Reached for an empty <rcp_layouts/> section after Read steps past it, or when
				// the loop hits EOF before the section's end tag.
				return true;
			}
			catch (Exception e)
			{
				// Catches XML errors, the missing-section exception and errors thrown from inside
				// InsertTableMethod. The exception is returned through ex.
				Trace.WriteException(e);
				ex = e;
			}
			return false;
		}

		/// <summary>
		/// Writes the sort attributes, then one rcp_layout_entry holding only the name. Layouts are
		/// written in unsorted list order. Read-only layouts and layouts with a null or empty name
		/// are left out. For example, from three layouts where one is read-only and one has an
		/// empty name, a single entry is written.
		/// </summary>
		private void SaveSessionRCPLayouts(XmlTextWriter writer)
		{
			DynamicTableGridView dgView = frmTallySystem.GetGridView(GridType.MONITOR_WALL);
			writer.WriteStartElement("rcp_layouts");
			WriteSectionSortAttributes(writer, dgView, Tables.RCPLayoutList);
			foreach (RCPLayout resLogic in Tables.RCPLayoutList.GetUnsortedList())
			{
				if (resLogic.ReadOnly)
					continue;
				if (string.IsNullOrEmpty(resLogic.Name))
					continue;
				writer.WriteStartElement("rcp_layout_entry");
				WriteXMLElementSet(writer, "name", resLogic.Name);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		#endregion

		#region LOAD SESSION UMD DESCRIPTION

		/// <summary>
		/// Loads the umd_description section written by SaveSessionUMDParameterObjects. Each
		/// controls block holds a name element with a UMD device's UniqueID, followed by
		/// descriptive_expression_params entries. Each entry binds a parameter name to a target
		/// object in that device's descriptive expression. Parameters are applied only when the
		/// device lookup yields a non-null device.
		/// </summary>
		private bool LoadSessionUMDDescParams(XmlTextReader reader, ref Exception ex)
		{
			// Holds the device picked by the latest name element. Every following parameter entry
			// is applied to this device until the next name element appears.
			UMDDevice umd = null;
			string section = "umd_description";
			try
			{
				if (reader.Name == section)
				{
					if (!reader.IsEmptyElement)
					{
						reader.ReadStartElement(section);
						while (!reader.EOF)
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string elementName = reader.Name;
								bool isEmpty = reader.IsEmptyElement;
								reader.ReadStartElement(elementName);

								if (!isEmpty)
								{
									String target = "";
									String nodeType = "";
									String paramName = "";

									// The controls start tag has been consumed, so the loop
									// continues straight on to its name and parameter children.
									if (elementName == "controls")
										continue;
									else if (elementName == "name")
									{
										// The name text is taken as a UniqueID. Because of the
										// continue, the name's end tag is consumed by the
										// EndElement branch on the next pass.
										umd = Tables.GetUMDDeviceByUniqueID(reader.ReadString());
										continue;
									}

									else if (elementName == "descriptive_expression_params")
									{
										// The children of a parameter entry are read in a fixed
										// order: parameter_name, then target, then node_type. Each
										// child is read only if the reader is on it at that
										// moment. A missing or out-of-order child leaves its
										// variable empty.
										if (reader.Name == "parameter_name")
										{
											if (!reader.IsEmptyElement)
											{
												paramName = reader.ReadString();
												reader.ReadEndElement();
											}
											else
												reader.ReadStartElement(reader.Name);
										}
									}
									else
									{
										// The method name for the trace message comes from the
										// current stack frame. The unrecognized element is then
										// skipped whole.
										Trace.Write(new System.Diagnostics.StackFrame(0, true).GetMethod().Name + ": " + "Unrecognized element <" + elementName + ">.  Skipping...");
										reader.Skip();
										continue;
									}

									{
										// Only a descriptive_expression_params element reaches
										// this block. The target and node_type children are
										// checked in that order, right after parameter_name.
										if (reader.Name == "target")
										{
											if (!reader.IsEmptyElement)
											{
												target = reader.ReadString();
												reader.ReadEndElement();
											}
											else
												reader.ReadStartElement(reader.Name);
										}

										if (reader.Name == "node_type")
										{
											if (!reader.IsEmptyElement)
											{
												nodeType = reader.ReadString();
												reader.ReadEndElement();
											}
											else
												reader.ReadStartElement(reader.Name);
										}

										// A parameter is applied only when its name, node type and
										// target are all non-empty. Otherwise the entry is
										// ignored, and its end tag is consumed later by the
										// EndElement branch.
										if (!string.IsNullOrEmpty(paramName) && !string.IsNullOrEmpty(nodeType) && !string.IsNullOrEmpty(target))
										{
											// The converted type is used both to patch the target
											// string and to build the target object.
											DragDropObjectType nType = NodeName.ConvertToDragDropType(nodeType);

											// Sessions whose version is "1.0" have their target
											// string rewritten by SessionPatch before it is
											// resolved.
											if (Session.Version == "1.0")
												target = SessionPatch.Patch_1_0_GPIInputObject(target, nType);

											// Resolves the target string and type into the object
											// that the parameter will reference.
											object o = frmTallySystem.GenerateTargetObject(target, nType);

											if (umd != null)
											{
												DescriptiveExpression expr = umd.GetExpressionLevelParameters();
												InputParameter input = new InputParameter();
												input.objectReference = o;
												input.objectType = nodeType;
												// Any existing entry under this parameter name is
												// removed before reassignment. A later entry with
												// the same name therefore replaces an earlier one.
												if (expr.GetParameterHashTable().ContainsKey(paramName))
													expr.GetParameterHashTable().Remove(paramName);
												expr.ReassignParameter(paramName, input);
											}
										}
									}
								}
							}
							else if (reader.NodeType == XmlNodeType.EndElement)
							{
								// The section's end tag finishes the load with the reader
								// positioned after the section.
								if (reader.Name == section)
								{
									reader.ReadEndElement();
									return true;
								}
								else if (reader.Name == "controls")
								{
									if (umd != null)
									{
										String s = umd.GetExpressionLevelParameters().GetDescription();
									}
								}
								// Consumes the end tags of controls, parameter entries and the
								// name element.
								reader.ReadEndElement();
							}
							else
								reader.Skip();
						}
					} 
					else
						reader.Read();
				}
				else
					throw (new Exception("Missing <" + section + "> tag in XML file"));
				// Reached for an empty <umd_description/> section, or at EOF before the section's
				// end tag.
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
				ex = e;
			}
			return false;
		}

		#endregion

		#region LOAD SESSION UMD DEVICES

		/// <summary>
		/// Loads the umd_devices section into Tables.umdDeviceList. Each umd_device_entry becomes a
		/// UMDDevice marked with the read-only flag and WasReadFromFile. A live display object is
		/// attached to each device before it is inserted. The section, section_width and
		/// section_start values are read as integers.
		/// </summary>
		private bool LoadSessionUMDDevices(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
		{
			DynamicTableGridView dgView = frmTallySystem.GetGridView(GridType.UMD_DEVICE);
			UMDDevice umd = null;
			string section = "umd_devices";
			try
			{
				if (reader.Name == section)
				{
					if (!reader.IsEmptyElement)
					{
						if (!ReadSectionSortAttributes(reader, dgView, Tables.umdDeviceList))
							reader.ReadStartElement(section);
						while (!reader.EOF)
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string elementName = reader.Name;
								bool isEmpty = reader.IsEmptyElement;
								reader.ReadStartElement(elementName);

								// Empty elements are skipped entirely. An empty
								// <umd_device_entry/> creates no device, and an empty field
								// element leaves that property at its default.
								if (isEmpty)
									continue;

								if (elementName == "umd_device_entry")
								{
									umd = new UMDDevice();
									umd.ReadOnly = loadFileAsReadOnly;
									umd.WasReadFromFile = true;
									// The continue leaves the entry's children to the following
									// passes of the loop.
									continue;
								}

								// Elements that appear before any entry, or after an entry has
								// been inserted, have no device to fill and are skipped.
								if (umd == null)
								{
									reader.Skip();
									continue;
								}

								switch (elementName)
								{
									case "name":
										umd.Name = reader.ReadString();
										reader.ReadEndElement();
										break;
									case "port_name":
										umd.PortName = reader.ReadString();
										reader.ReadEndElement();
										break;
									case "alias_name":
										umd.AliasName = reader.ReadString();
										reader.ReadEndElement();
										break;
									case "serial_id":
										umd.SerialID = reader.ReadString();
										reader.ReadEndElement();
										break;
									case "tally_area":
										// A tally area name that is not a key in newTallyAreas is
										// dropped, and the device keeps its default tally area.
										String ta = reader.ReadString();
										// must check if tally area exists
										if (frmTallySystem.mainFormControl.uniqueIDPKTables.newTallyAreas.ContainsKey(ta))
											umd.TallyArea = ta;
										reader.ReadEndElement();
										break;
									case "location":
										// The location text is read and discarded, so it never
										// reaches the device.
										reader.ReadString();
										reader.ReadEndElement();
										break;
									case "section":
										// ReadContentAsInt parses the text as an integer. Text
										// such as "abc" throws an exception, which the catch turns
										// into a failed load.
										umd.Section = reader.ReadContentAsInt();
										reader.ReadEndElement();
										break;
									case "section_width":
										umd.SectionWidth = reader.ReadContentAsInt();
										reader.ReadEndElement();
										break;
									case "section_start":
										umd.SectionStart = reader.ReadContentAsInt();
										reader.ReadEndElement();
										break;
									case "group_name":
										// The group name is stored on the device's Port only when
										// a Port is already set. Otherwise the value is lost.
										string groupName = reader.ReadString();
										if (umd.Port != null)
											umd.Port.VIPGroupName = groupName;
										reader.ReadEndElement();
										break;
									case "control_style":
										string styleName = reader.ReadString();
										umd.ControlStyleName  = styleName;
										reader.ReadEndElement();
										break;
									case "override":
										// SaveSessionUMDDevices writes override and raw_control as
										// CDATA. ReadString returns that CDATA text as it stands.
										umd.ControlOverride = reader.ReadString();
										reader.ReadEndElement();
										break;
									case "raw_control":
										umd.UserDefinedRawControl = reader.ReadString();
										reader.ReadEndElement();
										break;
									default:
										Trace.Write(new System.Diagnostics.StackFrame(0, true).GetMethod().Name + ": " + "Unrecognized element <" + elementName + ">.  Skipping...");
										reader.Skip();
										break;
								}
							}
							else if (reader.NodeType == XmlNodeType.EndElement)
							{
								if (reader.Name == "umd_device_entry")
								{
									if (umd != null)
									{
										// The live display object is built with an empty string
										// before insertion, the same way
										// SessionTablesUmdDeviceListUpdate does it.
										umd.LiveDisplayContent = new UMDDevice.UMDDeviceLiveDisplayObject(umd, "");

										// A CANCELLED insert ends the load with false, and any
										// later entries in the section are not read.
										if (InsertTableMethod(s, Tables.umdDeviceList, umd, false) == TableOperationResult.CANCELLED)
											return false;
										umd = null;
									}
								}
								else if (reader.Name == section)
								{
									reader.ReadEndElement();
									return true;
								}
								// Consumes the entry's end tag and the end tags of field elements
								// left by continue.
								reader.ReadEndElement();
							}
							else
								reader.Skip();
						} // while
					}
					else
						reader.Read();
				}
				else
					throw (new Exception("Missing <" + section + "> tag in XML file"));
				// Reached for an empty <umd_devices/> section, or at EOF before the section's end
				// tag.
				return true;
			}
			catch (Exception e)
			{
				// Parse and format errors from field reads end up here, and the exception is
				// returned through ex.
				Trace.WriteException(e);
				ex = e;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the device's live display object, then inserts or merges it into umdDeviceList
		/// under the session's Filename. The insert result is ignored.
		/// </summary>
		public void SessionTablesUmdDeviceListUpdate(string s, UMDDevice u, bool forceMerge = false)
		{
			u.LiveDisplayContent = new UMDDevice.UMDDeviceLiveDisplayObject(u, "");
			InsertTableMethod(Filename, Tables.umdDeviceList, u, forceMerge);
		}

		/// <summary>
		/// Inserts into the list returned by GetUnfilteredList, not into the filtered view.
		/// </summary>
		public void SessionTablesInterconnectListUpdate(string s, Interconnect path, bool forceMerge = false)
		{
			InsertTableMethod(Filename, Tables.interconnectList.GetUnfilteredList(), path, forceMerge);
		}

		/// <summary>
		/// Like the interconnect helper, this inserts into the switcher/router device list's
		/// unfiltered list.
		/// </summary>
		public void SessionTablesSwitcherRouterDeviceListUpdate(string s, TopologyObject device, bool forceMerge = false)
		{
			InsertTableMethod(Filename, Tables.switcherRouterDeviceList.GetUnfilteredList(), device, forceMerge);
		}

		/// <summary>
		/// InsertTableMethodEx takes the input list reached through the item's ResourceDevice,
		/// together with the input primary-key and name hash tables of the device that was passed
		/// in.
		/// </summary>
		public void SessionTablesSwitcherResourceInputListUpdate(string s, ResourceDevice device, ResourceItemIO item, bool forceMerge = false)
		{
			InsertTableMethodEx(s, item.ResourceDevice._resourceItemInList, device.pkInputs, device.nameInputsHash, item, forceMerge);
		}

		/// <summary>
		/// This is the output-side counterpart of the input helper, using the output list, output
		/// primary keys and output name hash.
		/// </summary>
		public void SessionTablesSwitcherResourceOutputListUpdate(string s, ResourceDevice device, ResourceItemIO item, bool forceMerge = false)
		{
			InsertTableMethodEx(s, item.ResourceDevice._resourceItemOutList, device.pkOutputs, device.nameOutputsHash, item, forceMerge);
		}

		/// <summary>
		/// Inserts a panel layout into LCPPanelLayoutList under the session's Filename. Unlike the
		/// other helpers, this one takes no string argument.
		/// </summary>
		public void SessionTablesLCPPanelLayoutListUpdate(LCPPanelLayout device, bool forceMerge = false)
		{
			InsertTableMethod(Filename, Tables.LCPPanelLayoutList, device, forceMerge);
		}

		/// <summary>
		/// Returns the insert result and reports the list's count after the attempt, whatever that
		/// result is.
		/// </summary>
		public TableOperationResult SessionTablesSourceListUpdate(string s, Source src, out int newCount, bool forceMerge = false)
		{
			TableOperationResult ret = InsertTableMethod(Filename, Tables.sourceList, src, forceMerge);
			newCount = Tables.sourceList.Count;
			return ret;
		}

		/// <summary>
		/// Works like the source helper, but on Tables.destList.
		/// </summary>
		public TableOperationResult SessionTablesDestinationListUpdate(string s, Destination dst, out int newCount, bool forceMerge = false)
		{
			TableOperationResult ret = InsertTableMethod(Filename, Tables.destList, dst, forceMerge);
			newCount = Tables.destList.Count;
			return ret;
		}

		#endregion

		#region SAVE SESSIONS

		/// <summary>
		/// Writes one controls block for each non-null, writable UMD device. The block holds the
		/// device's UniqueID as name, followed by its expression parameters, which
		/// LoadSessionUMDDescParams uses to find the device again. Unlike the other saves, this one
		/// iterates umdDeviceList directly instead of calling GetUnsortedList.
		/// </summary>
		private void SaveSessionUMDParameterObjects(XmlTextWriter writer)
		{

			writer.WriteStartElement("umd_description");
			foreach (UMDDevice umd in Tables.umdDeviceList)
			{
				if (umd == null)
					continue;
				if (umd.ReadOnly)
					continue;
				writer.WriteStartElement("controls");
				WriteXMLElementSet(writer, "name", umd.UniqueID);
				WriteDescriptiveExpressionParams(writer, umd.GetExpressionLevelParameters());
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the umd_devices section in the element names that LoadSessionUMDDevices reads.
		/// Null and read-only devices are skipped. Integer fields are written with ToString so that
		/// ReadContentAsInt can parse them back.
		/// </summary>
		private void SaveSessionUMDDevices(XmlTextWriter writer)
		{
			DynamicTableGridView dgView = frmTallySystem.GetGridView(GridType.UMD_DEVICE);
			writer.WriteStartElement("umd_devices");
			WriteSectionSortAttributes(writer, dgView, Tables.umdDeviceList);
			foreach (UMDDevice umd in Tables.umdDeviceList.GetUnsortedList())
			{
				if (umd == null)
					continue;
				if (umd.ReadOnly)
					continue;
				writer.WriteStartElement("umd_device_entry");
				WriteXMLElementSet(writer, "name", umd.Name);
				WriteXMLElementSet(writer, "port_name", umd.PortName);
				WriteXMLElementSet(writer, "alias_name", umd.AliasName);
				WriteXMLElementSet(writer, "serial_id", umd.SerialID);
				WriteXMLElementSet(writer, "tally_area", umd.TallyArea);
				// The control style written is the name from GetOriginalStyleControl, not the
				// device's ControlStyleName property.
				WriteXMLElementSet(writer, "control_style", umd.GetOriginalStyleControl().ControlStyleName);
				WriteXMLElementSet(writer, "section", umd.Section.ToString());
				WriteXMLElementSet(writer, "section_width", umd.SectionWidth.ToString());
				WriteXMLElementSet(writer, "section_start", umd.SectionStart.ToString());
				writer.WriteStartElement("override");
				// CDATA keeps the override text as it stands, so markup characters in it need no
				// escaping.
				writer.WriteCData(umd.ControlOverride);
				writer.WriteEndElement();
				writer.WriteStartElement("raw_control");
				writer.WriteCData(umd.UserDefinedRawControl);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		#endregion

		/// <summary>
		/// The whole lcp_profile_setups section is left out when PortDeviceList.lcpPortDeviceList
		/// is empty. Otherwise each writable profile's name, type, group name and default tally
		/// area is written.
		/// </summary>
		private void SaveSessionLCPProfileSetups(XmlTextWriter writer)
		{
			if (PortDeviceList.lcpPortDeviceList.Count == 0)
				return;
			DynamicTableGridView dgView = frmTallySystem.GetGridView(GridType.LCP_PROFILE_SETUP);
			writer.WriteStartElement("lcp_profile_setups");
			WriteSectionSortAttributes(writer, dgView, Tables.LCPProfileList);
			foreach (LCPProfile lcpProfile in Tables.LCPProfileList.GetUnsortedList())
			{
				if (lcpProfile == null)
					continue;
				if (lcpProfile.ReadOnly)
					continue;
				writer.WriteStartElement("lcp_profile_setup_entry");
				WriteXMLElementSet(writer, "name", lcpProfile.Name);
				WriteXMLElementSet(writer, "type", lcpProfile.TypeName);
				WriteXMLElementSet(writer, "group_name", lcpProfile.GroupName);
				WriteXMLElementSet(writer, "default_tally_area", lcpProfile.DefaultTallyArea);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Loads lcp_profile_setups into LCPProfileList. Each entry also produces an
		/// LCPProfileLayout that gets the profile's name and is inserted into LCPProfileLayoutList.
		/// The layout list and both tree views are refreshed after every entry.
		/// </summary>
		private bool LoadSessionLCPProfileSetups(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
		{
			LCPProfile lcpProfile = null;
			LCPProfileLayout lcpProfileLayout = null;
			string section = "lcp_profile_setups";
			try
			{
				if (reader.Name == section)
				{
					if (!reader.IsEmptyElement)
					{
						reader.ReadStartElement(section);
						while (!reader.EOF)
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string elementName = reader.Name;
								bool isEmpty = reader.IsEmptyElement;
								reader.ReadStartElement(elementName);

								if (isEmpty)
									continue;
								if (elementName == "lcp_profile_setup_entry")
								{
									lcpProfile = new LCPProfile();
									// The layout is created alongside the profile. Only its Name
									// is set, taken from the profile when the entry ends.
									lcpProfileLayout = new LCPProfileLayout();
									// Only the profile gets the read-only flag; the paired layout
									// does not.
									lcpProfile.ReadOnly = loadFileAsReadOnly;
								}
								else
								{
									if (lcpProfile == null)
									{
										reader.Skip();
										continue;
									}
									switch (elementName)
									{
										case "name":
											lcpProfile.Name = reader.ReadString();
											reader.ReadEndElement();
											break;
										case "type":
											lcpProfile.TypeName = reader.ReadString();
											reader.ReadEndElement();
											break;
										case "group_name":
											lcpProfile.GroupName = reader.ReadString();
											reader.ReadEndElement();
											break;
										case "default_tally_area":
											lcpProfile.DefaultTallyArea = reader.ReadString();
											reader.ReadEndElement();
											break;
										default:
											Trace.Write(new System.Diagnostics.StackFrame(0, true).GetMethod().Name + ": " + "Unrecognized element <" + elementName + ">.  Skipping...");
											reader.Skip();
											break;
									}
								}
							}
							else if (reader.NodeType == XmlNodeType.EndElement)
							{
								if (reader.Name == "lcp_profile_setup_entry")
								{
									if (lcpProfile != null)
									{
										// The profile insert result is not checked. Only the
										// layout insert that follows can cancel the load.
										InsertTableMethod(s, Tables.LCPProfileList, lcpProfile, false);
										lcpProfileLayout.Name = lcpProfile.Name;
										TableOperationResult ret = InsertTableMethod(s, Tables.LCPProfileLayoutList, lcpProfileLayout, false);
										// The refreshes run for each entry, before the cancel
										// check, so they also happen for the entry whose insert
										// was cancelled.
										Tables.LCPProfileLayoutListUpdate();
										_mainForm.UpdateTreeListLCPProfileSetups();
										_mainForm.UpdateTreeListLCPProfileLayout();

										// A CANCELLED layout insert stops the load, and the
										// profile inserted just above stays in its list.
										if (ret == TableOperationResult.CANCELLED)
											return false;
										lcpProfile = null;
									}
								}
								else if (reader.Name == section)
								{
									reader.ReadEndElement();
									return true;
								}
								reader.ReadEndElement();
							}
							else
								reader.Skip();
						} // end while
					}
					else
						reader.Read();
				}
				else
					throw (new Exception("Missing <" + section + "> tag in XML file"));
				// Reached for an empty <lcp_profile_setups/> section, or at EOF before the
				// section's end tag.
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
				ex = e;
			}
			return false;

		}


		/// <summary>
		/// Walks through the interface section and keeps nothing from it. Start tags are consumed,
		/// other nodes are skipped, and the section's end tag ends the walk with true.
		/// </summary>
		private bool LoadSessionInterface(XmlTextReader reader, ref Exception ex)
		{
			string section = "interface";
			try
			{
				if (reader.Name == section)
				{
					if (!reader.IsEmptyElement)
					{
						reader.ReadStartElement(section);
						while (!reader.EOF)
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string elementName = reader.Name;
								bool isEmpty = reader.IsEmptyElement;
								reader.ReadStartElement(elementName);

								if (isEmpty)
									continue;

							}
							else if (reader.NodeType == XmlNodeType.EndElement)
							{
								if (reader.Name == section)
								{
									reader.ReadEndElement();
									return true;
								}
								reader.ReadEndElement();
							}
							else
								reader.Skip();
						}
					}
					else
						reader.Read();
				}
				else
					throw (new Exception("Missing <" + section + "> tag in XML file"));
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
				ex = e;
			}
			return false;

		}

		/// <summary>
		/// Writes an empty interface element. LoadSessionInterface accepts it through its
		/// IsEmptyElement branch.
		/// </summary>
		private void SaveSessionInterface(XmlTextWriter writer)
		{
			writer.WriteStartElement("interface");
			writer.WriteEndElement();
		}

		/// <summary>
		/// Loads port devices for a section whose name is passed in. Entries are elements named
		/// after the section plus "_entry". Each entry starts with type pdType, which a port_type
		/// element can override. The finished port is inserted into portdev. The type as it stands
		/// when device_id or protocol is read decides which device library is searched, so
		/// port_type must come before those elements to take effect.
		/// </summary>
		private bool LoadSessionPort(XmlTextReader reader, string s, bool loadFileAsReadOnly, SortableBindingList<PortDevice> portdev, string section, PortDeviceType pdType, ref Exception ex)
		{
			PortDevice gp = null;
			DynamicTableGridView dgView = frmTallySystem.GetGridView(GridType.PORT_DEVICE);
			try
			{
				if (reader.Name == section)
				{
					if (!reader.IsEmptyElement)
					{
						if (!ReadSectionSortAttributes(reader, dgView, portdev))
							reader.ReadStartElement(section);
						while (!reader.EOF)
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string elementName = reader.Name;
								bool isEmpty = reader.IsEmptyElement;
								reader.ReadStartElement(elementName);

								if (!isEmpty)
								{

									// For a section named X, each port entry is an element named
									// X_entry.
									if (elementName == section + "_entry")
									{
										gp = new PortDevice();
										gp.Type = pdType;
										gp.ReadOnly = loadFileAsReadOnly;
									}
									else if (gp != null)
									{

										switch (elementName)
										{
											case "name":
												gp.Name = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "alias_name":
												gp.AliasName = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "port_type":
												// The legacy value VIRTUAL_GPI maps to
												// VIRTUAL_GPI_TCPIP. Any other value must be a
												// PortDeviceType name, because Enum.Parse throws on
												// an unknown name and that fails the whole load.
												string type = reader.ReadString();
												// COMPATIBILIY CHECK FOR 1.0 >>> 1.3
												if (type == "VIRTUAL_GPI")
													gp.Type = PortDeviceType.VIRTUAL_GPI_TCPIP;
												else
													gp.Type = (PortDeviceType)Enum.Parse(typeof(PortDeviceType), type);
												reader.ReadEndElement();
												break;
											case "device_id":
												string devID = reader.ReadString();
												if (devID == "TXI_GPI_OUTPUT")
													Utils.Breakpoint();	
												// NONE ports get no device info. Router, switcher
												// and RCP ports look up devID in the resource device
												// library. LCP ports always use the fixed
												// IMAGE_VIDEO_LCP status entry, whatever devID is.
												// All other types look up devID in the status device
												// library.
												if (gp.Type != PortDeviceType.NONE)
												{
													if (gp.Type == PortDeviceType.ROUTER || gp.Type == PortDeviceType.SWITCHER || gp.Type == PortDeviceType.NONE || gp.Type == PortDeviceType.RCP)
													{
														gp.deviceInfo = (ResourceDeviceTemplate.ResourceDeviceInfo)frmTallySystem.mainFormControl.GetResourceDeviceLibrary().GetResourceDeviceTable()[devID];
														// When the lookup yields null, the miss is logged
														// and Protocol is left unchanged.
														if (gp.deviceInfo != null)
															gp.Protocol = ((ResourceDeviceTemplate.ResourceDeviceInfo)gp.deviceInfo).ProtocolName;
														else
															Trace.LogError("Cannot locate resource device ID: " + devID);
													}
													else if (gp.Type == PortDeviceType.LCP)
													{
														gp.deviceInfo = (StatusDeviceTemplate.StatusDeviceInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["IMAGE_VIDEO_LCP"];
														if (gp.deviceInfo != null)
															gp.Protocol = ((StatusDeviceTemplate.StatusDeviceInfo)gp.deviceInfo).ProtocolName;
														else
															Trace.LogError("Cannot locate resource device ID: " + devID);
													}
													else
													{
														gp.deviceInfo = (StatusDeviceTemplate.StatusDeviceInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[devID];
														if (gp.deviceInfo != null)
															gp.Protocol = ((StatusDeviceTemplate.StatusDeviceInfo)gp.deviceInfo).ProtocolName;
														else
															Trace.LogError("Cannot locate status device ID: " + devID);
													}
												}
												else 
													gp.deviceInfo = null;
												reader.ReadEndElement();
												break;
											// These three cases do not call ReadEndElement. Their
											// end tags are consumed later by the loop's EndElement
											// branch.
											case "UserName":
												gp.UserName = reader.ReadString();
												break;
											case "Password":
												gp.Password = reader.ReadString();
												break;
											case "DeviceUrl":
												gp.DeviceUrl = reader.ReadString();
												break;
											case "protocol":
												// A protocol element resolves device info by alias
												// and replaces whatever device_id set earlier.
												// Default communication parameters are then applied.
												// LCP ports try the resource library first and fall
												// back to the status library.
												gp.Protocol = reader.ReadString();
												if (gp.Type != PortDeviceType.NONE)
												{
													if (gp.Type == PortDeviceType.ROUTER || gp.Type == PortDeviceType.SWITCHER || gp.Type == PortDeviceType.NONE || gp.Type == PortDeviceType.RCP)
													{
														gp.deviceInfo = frmTallySystem.mainFormControl.GetResourceDeviceLibrary().GetResourceDeviceInfoByAlias(gp.Protocol);
														gp.SetDefaultCommParameters(gp);
													}
													else if (gp.Type == PortDeviceType.LCP)
													{
														gp.deviceInfo = frmTallySystem.mainFormControl.GetResourceDeviceLibrary().GetResourceDeviceInfoByAlias(gp.Protocol);
														if (gp.deviceInfo == null)
															gp.deviceInfo = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceInfoByAlias(gp.Protocol);
														if (gp.deviceInfo == null)
															Trace.LogError("Cannot locate status device protocol: " + gp.Protocol.ToString());
														gp.SetDefaultCommParameters(gp);
													}
													else
													{
														gp.deviceInfo = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceInfoByAlias(gp.Protocol);
														gp.SetDefaultCommParameters(gp);
													}
												}
												else
													gp.deviceInfo = null;
												reader.ReadEndElement();
												break;
											case "VIP_group_name":
												string offValue = reader.ReadString();
												// The VIP group name is kept only for UMD ports. For
												// any other type it is read and discarded.
												if (gp.Type == PortDeviceType.UMD)
													gp.VIPGroupName = offValue;
												reader.ReadEndElement();
												break;
											case "tsi":
												gp.TSIName = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "device_address":
												gp.DeviceAddress = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "ip_address1":
												gp.IPAddress1 = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "ip_address2":
												gp.IPAddress2 = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "override_default_primary_IP_port":
												// bool.Parse accepts "True" or "False" in any letter
												// case. Any other text throws, which fails the load.
												gp.OverridePrimaryIPPort = bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "override_default_secondary_IP_port":
												gp.OverrideSecondaryIPPort = bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "primary_IP_override_port":
												gp.PrimaryOverridePort = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "secondary_IP_override_port":
												gp.SecondaryOverridePort = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "primary_comport":
												gp.PrimaryCOMPort = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "secondary_comport":
												gp.SecondaryCOMPort = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "override_default_comm_settings":
												gp.OverrideCommSettings = bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "baud":
												gp.BaudRate = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "start_bits":
											// Both start_bits and data_bits are stored in
											// DataBits.
											case "data_bits":
												gp.DataBits = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "stop_bits":
												gp.StopBits = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "parity":
												gp.Parity = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "gpi_base_address":
												gp.GPIBaseAddress = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "unique_idx":
												gp.UniqueIndex = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "mvp_ip_address":
												// mvp_ip_address may appear more than once, and each
												// occurrence is added to MVPIPAddressList.
												gp.MVPIPAddressList.Add(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "ip_address1_port":
											case "ip_address2_port":
												// Per-address port elements are skipped whole and
												// never stored.
												reader.Skip();
												break;
											case "router_as_short_name_source":
												gp.UsedAsShortNameSource = bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "router_as_long_name_source":
												gp.UsedAsLongNameSource = bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "router_as_name_source":
												// COMPATIBILIY CHECK FOR 1.0 >>> 1.3
												gp.UsedAsShortNameSource = gp.UsedAsLongNameSource = bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "router_as_configuration_source":
												gp.UsedAsConfigurationSource = bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "router_creates_all_inputs":
												gp.CreatesAllInputs = bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "router_creates_all_outputs":
												gp.CreatesAllOutputs = bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "router_input_size":
												gp.RouterInputSize = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "router_output_size":
												gp.RouterOutputSize = reader.ReadString();
												reader.ReadEndElement();
												break;
											case "router_non_volatile":
												gp.NonVolatile= bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "use_default_re-entries_list":
												gp.UseDefaultReEntries = bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											case "modified_re-entries_list":
												gp.ModifiedDefaultReEntries = bool.Parse(reader.ReadString());
												reader.ReadEndElement();
												break;
											default:
												Trace.Write(new System.Diagnostics.StackFrame(0, true).GetMethod().Name + ": " + "Unrecognized element <" + elementName + ">.  Skipping...");
												reader.Skip();
												break;
										}
									}
									else
										reader.Skip();
								}
							}
							else if (reader.NodeType == XmlNodeType.EndElement)
							{
								if (reader.Name == section + "_entry")
								{
									if (gp != null)
									{
										// The port is inserted before the virtual GPI handling
										// below, but the cancel check only runs after that
										// handling.
										TableOperationResult ret = InsertTableMethod(s, portdev, gp, false);
										if (gp.Type == PortDeviceType.VIRTUAL_GPI_TCPIP || gp.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
										{
											// This branch runs only for virtual GPI ports that
											// have no GPI output unit under the port's name.
											if (Tables.GetGPIOutputUnit(gp.Name) == null)
											{
												VirtualGPIDevice device = new VirtualGPIDevice();
												device.Port = gp;
												device.Name = gp.Name;
												device.Address = gp.GPIBaseAddress;
											}
										}
										// A CANCELLED insert ends the load with false, and later
										// entries are not read.
										if (ret == TableOperationResult.CANCELLED)
											return false;
										gp = null;
									}
								}
								else if (reader.Name == section)
								{
									reader.ReadEndElement();
									return true;
								}
								reader.ReadEndElement();
							}
							else
								reader.Skip();
						} // while
					}
					else
						reader.Read();
				}
				else
					throw (new Exception("Missing <" + section + "> tag in XML file"));
				// Reached for an empty port section, or at EOF before the section's end tag.
				return true;
			}
			catch (Exception e)
			{
				// Errors from Enum.Parse, bool.Parse, failed casts of library lookups and XML
				// reads all end up here, and the exception is returned through ex.
				Trace.WriteException(e);
				ex = e;
			}
			return false;
		}
	}
}

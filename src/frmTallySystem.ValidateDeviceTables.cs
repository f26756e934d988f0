/*
 * Checks the rows of the form's setup grids (display units, parallel devices and control panels,
 * LCP profiles, resource inputs/outputs, tally areas and entries, control expressions) and records
 * problems as errors tied to grid cells. Per-row methods cast the item at table[row] and test
 * required fields, trailing spaces, length limits and address or reference formats. Unique-check
 * methods walk a list once, using a Hashtable from key to the first row holding it, and report
 * each clash on both rows. Each method returns a new ValidationResult and keeps no state, so call
 * order does not matter.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics.Eventing.Reader;
using System.Resources;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : System.Windows.Forms.Form
	{
		#region Sessions - Validation

		/// <summary>
		/// Validates one display-unit row; the item must be a UMDDevice or the cast throws. The
		/// three name tests form one else-if chain, so the status-device name length is checked
		/// only when the name is present and has no trailing space. The serial, IP, section, port,
		/// control-style and tally-area checks each run on their own, so one row can collect
		/// several errors.
		/// </summary>
		private ValidationResult SessionValidate_UMDDeviceTable ( System.Collections.IList table, int row )
		{
			ValidationResult vr = new ValidationResult();
			UMDDevice device = (UMDDevice) table [ row ];
			if( String.IsNullOrEmpty ( device.Name ) )
			{
				// Each error gives the grid page for the column, the column index, the row and the
				// column's displayed position, so the cell can be located even when columns are
				// reordered or split across pages.
				vr.AddError (
					UMDGridView.GetExclusionPageWithColumn ( UMDDeviceNameColumn.Index ),
					UMDDeviceNameColumn.Index,
					row,
					UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDDeviceNameColumn.Index ),
					"No name assigned to display unit"
				);
			}
			else if( device.Name.EndsWith ( " " ) )
			{
				vr.AddError (
					UMDGridView.GetExclusionPageWithColumn ( UMDDeviceNameColumn.Index ),
					UMDDeviceNameColumn.Index,
					row,
					UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDDeviceNameColumn.Index ),
					"Name cannot end with a space"
				);
			}
			else if( !String.IsNullOrEmpty ( device.StatusDeviceNameOnTSI ) && device.StatusDeviceNameOnTSI.Length > this.MaxStatusDeviceNameLength () )
			{
				// The prefix length decides which message is used: the room left for the port or
				// group part is the maximum minus the prefix. For example, with a maximum of 16
				// and a 20-character name, the overflow reported is 4; a prefix of 16 leaves 0, a
				// prefix of 10 leaves 6 and a prefix of 20 leaves -4.
				int preFixLength = device.InfoStatusDeviceNameOnTSI.preFixLength;
				int portNameMaxLength = ( MaxStatusDeviceNameLength () - preFixLength );
				// Zero room means the prefix alone fills the limit, so the general port/group
				// message is used.
				if( portNameMaxLength == 0 )
				{
					vr.AddError (
						UMDGridView.GetExclusionPageWithColumn ( UMDDeviceNameColumn.Index ),
						UMDDeviceNameColumn.Index,
						row,
						UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDDeviceNameColumn.Index ),
						"UMD Port/VIP Group Name exceeds length limit by " + ( device.StatusDeviceNameOnTSI.Length - MaxStatusDeviceNameLength () ).ToString () + " character(s)"
					);
				}
				else if( portNameMaxLength > 0 )
				{
					// Positive room means the components part could be shortened; the message
					// begins with the components' text, followed by the overflow count.
					vr.AddError (
						UMDGridView.GetExclusionPageWithColumn ( UMDDeviceNameColumn.Index ),
						UMDDeviceNameColumn.Index,
						row,
						UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDDeviceNameColumn.Index ),
						device.InfoStatusDeviceNameOnTSI.components.ToString () + "exceeds length limit by " + ( device.StatusDeviceNameOnTSI.Length - MaxStatusDeviceNameLength () ).ToString () + " character(s)"
					);
				}
				// This is a separate if, not part of the chain above. It runs when the room is
				// negative or the prefix length itself is negative, so with a positive room and a
				// negative prefix the row gets this error as well as the one above.
				if( portNameMaxLength < 0 || preFixLength < 0 )
				{
					vr.AddError (
						UMDGridView.GetExclusionPageWithColumn ( UMDDeviceNameColumn.Index ),
						UMDDeviceNameColumn.Index,
						row,
						UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDDeviceNameColumn.Index ),
						"DevicPortName/GroupName exceeds length limit by " + ( device.StatusDeviceNameOnTSI.Length - MaxStatusDeviceNameLength () ).ToString () + " character(s)"
					);
				}
			}
			// The missing-serial test is independent of the name chain, and the IP test below runs
			// whether or not the serial is empty.
			if( String.IsNullOrEmpty ( device.SerialID ) )
			{
				vr.AddError (
					UMDGridView.GetExclusionPageWithColumn ( UMDSerialIDColumn.Index ),
					UMDSerialIDColumn.Index,
					row,
					UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDSerialIDColumn.Index ),
					"ID/Serial# for display unit has not been assigned"
				);
			}
			if( device.IsSerialID_IPAdrs )
			{
				// For devices flagged as IP-addressed, the serial text itself is parsed as the
				// address and must pass IsValidAddress.
				IPAddress ip = new IPAddress ( device.SerialID );
				if( !ip.IsValidAddress () )
				{
					vr.AddError (
						UMDGridView.GetExclusionPageWithColumn ( UMDSerialIDColumn.Index ),
						UMDSerialIDColumn.Index,
						row,
						UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDSerialIDColumn.Index ),
						"ID/Serial# for display unit must be a valid IP address"
					);
				}
			}
			// The section limit applies only when a port object is bound and supplies device info;
			// with MaxSections 2, Section 3 is flagged and Section 2 passes.
			if( device.Port != null )
			{
				StatusDeviceTemplate.StatusDeviceInfo info = device.Port.GetStatusDeviceInfo ();
				if( info != null && device.Section > info.MaxSections )
				{
					vr.AddError (
						UMDGridView.GetExclusionPageWithColumn ( UMDSectionColumn.Index ),
						UMDSectionColumn.Index,
						row,
						UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDSectionColumn.Index ),
						"Display device cannot exceed " + info.MaxSections.ToString () + " section(s)"
					);
				}
			}
			// The port is checked by its name text, apart from the Port object above, so a row can
			// skip the section check and still fail here.
			if( String.IsNullOrEmpty ( device.PortName ) )
			{
				vr.AddError (
					UMDGridView.GetExclusionPageWithColumn ( UMDDevicePortColumn.Index ),
					UMDDevicePortColumn.Index,
					row,
					UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDDevicePortColumn.Index ),
					"No UMD port has been selected"
				);
			}
			// The completeness of the expression parameters matters only when a control style is
			// chosen; an empty style name skips this check.
			if( !String.IsNullOrEmpty ( device.ControlStyleName ) )
			{
				string desc = device.GetExpressionLevelParameters ().GetDescription ();
				bool flag = device.GetExpressionLevelParameters ().IsComplete ();
				if( !flag )
				{
					vr.AddError (
						UMDGridView.GetExclusionPageWithColumn ( UMDControlStyleColumn.Index ),
						UMDControlStyleColumn.Index,
						row,
						UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDControlStyleColumn.Index ),
						"Description parameters incomplete: referenced dragged-objects do not exist or tally area not selected"
					);
				}
			}
			// Unlike the block above, this test runs whatever the control style. Whenever the
			// expression parameters contain a tally-area command, that command must have its area
			// selected, and the error goes on the tally-area column.
			bool lev3 = device.GetExpressionLevelParameters ().HasTallyAreaCommand ();
			if( lev3 )
			{
				bool b = device.GetExpressionLevelParameters ().IsTallyAreaParameterComplete ();
				if( !b )
				{
					vr.AddError (
						UMDGridView.GetExclusionPageWithColumn ( UMDTallyAreaColumn.Index ),
						UMDTallyAreaColumn.Index,
						row,
						UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDTallyAreaColumn.Index ),
						"Tally area has not been selected"
					);
				}
			}
			// The result holds every error found for this row, or none.
			return vr;
		}

		/// <summary>
		/// Finds display units that share a UniqueID across the whole list; rows with a null or
		/// empty UniqueID are ignored. The Hashtable compares string keys with the default ordinal,
		/// case-sensitive equality.
		/// </summary>
		private ValidationResult SessionValidate_UMDDeviceTable_UniqueCheck ( System.Collections.IList table )
		{
			ValidationResult vr = new ValidationResult();
			Hashtable ht = new Hashtable();
			// One message text shared by all six errors raised for a clash.
			string ABBR = "Duplicate display unit with similar port/serial #/section was found";
			for( int i = 0; i < table.Count; i++ )
			{
				// Each element must be a UMDDevice or the cast throws.
				string key = ( (UMDDevice) table [ i ] ).UniqueID;
				if( !String.IsNullOrEmpty ( key ) )
				{
					if( ht.ContainsKey ( key ) )
					{
						// index is the first row that held this key, so each later repeat is
						// paired with that row, not with the previous repeat. For rows 0, 3 and 5
						// sharing a key, the pairs (3,0) and (5,0) are reported, so row 0 collects
						// two sets of errors.
						int index = (int) ht [ key ];

						// The clash is marked on the serial, section and port columns of the
						// current row, the fields the message names.
						vr.AddError (
							UMDGridView.GetExclusionPageWithColumn ( UMDSerialIDColumn.Index ),
							UMDSerialIDColumn.Index,
							i,
							UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDSerialIDColumn.Index ),
							ABBR + " for row index " + i.ToString () + " and " + index.ToString ()
						);

						vr.AddError (
							UMDGridView.GetExclusionPageWithColumn ( UMDSectionColumn.Index ),
							UMDSectionColumn.Index,
							i,
							UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDSectionColumn.Index ),
							ABBR + " for row index " + i.ToString () + " and " + index.ToString ()
						);

						vr.AddError (
							UMDGridView.GetExclusionPageWithColumn ( UMDDevicePortColumn.Index ),
							UMDDevicePortColumn.Index,
							i,
							UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDDevicePortColumn.Index ),
							ABBR + " for row index " + i.ToString () + " and " + index.ToString ()
						);

						// The same three columns are marked on the earlier row, so both ends of
						// the clash are highlighted.
						vr.AddError (
							UMDGridView.GetExclusionPageWithColumn ( UMDSerialIDColumn.Index ),
							UMDSerialIDColumn.Index,
							index,
							UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDSerialIDColumn.Index ),
							ABBR + " for row index " + i.ToString () + " and " + index.ToString ()
						);

						vr.AddError (
							UMDGridView.GetExclusionPageWithColumn ( UMDSectionColumn.Index ),
							UMDSectionColumn.Index,
							index,
							UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDSectionColumn.Index ),
							ABBR + " for row index " + i.ToString () + " and " + index.ToString ()
						);

						vr.AddError (
							UMDGridView.GetExclusionPageWithColumn ( UMDDevicePortColumn.Index ),
							UMDDevicePortColumn.Index,
							index,
							UMDGridView._mappedColumn.DisplayedColumnIndex ( UMDDevicePortColumn.Index ),
							ABBR + " for row index " + i.ToString () + " and " + index.ToString ()
						);
					}
					else
					{
						// Only the first occurrence is stored; duplicates never overwrite it,
						// which keeps every pairing anchored to the earliest row.
						ht [ key ] = i;
					}
				}
			}
			return vr;
		}

		/// <summary>
		/// Validates one parallel interface row; the item must be a ParallelInterfaceDevice. Which
		/// extra fields are required depends on DeviceType: a numeric size for the 4211 and RCP
		/// types, an IP address for the networked types, a device address as well for the Modbus
		/// types, and a sub-type for the 4212.
		/// </summary>
		private ValidationResult SessionValidate_ParallelInterfaceTable ( System.Collections.IList table, int row )
		{
			ValidationResult vr = new ValidationResult();
			ParallelInterfaceDevice device = (ParallelInterfaceDevice) table [ row ];
			// desc changes only the message wording: RCPDevice items are called control panels,
			// all others parallel interface devices.
			string desc = "";
			if( device is RCPDevice )
				desc = "control panel";
			else
				desc = "parallel interface device";

			// The name tests form an else-if chain, so the trailing-space error can only be raised
			// for a non-empty name.
			if( String.IsNullOrEmpty ( device.Name ) )
			{
				vr.AddError (
					ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDeviceNameColumn.Index ),
					ParallelDeviceNameColumn.Index,
					row,
					ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDeviceNameColumn.Index ),
					"No name assigned to " + desc
				);
			}
			else if( device.Name.EndsWith ( " " ) )
			{
				vr.AddError (
					ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDeviceNameColumn.Index ),
					ParallelDeviceNameColumn.Index,
					row,
					ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDeviceNameColumn.Index ),
					"Name cannot end with a space"
				);
			}
			// The port test runs whatever the result of the name tests.
			if( String.IsNullOrEmpty ( device.PortName ) )
			{
				vr.AddError (
					ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDevicePortColumn.Index ),
					ParallelDevicePortColumn.Index,
					row,
					ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDevicePortColumn.Index ),
					"No port assigned to " + desc
				);
			}
			// For these two types the size must be present and numeric. Because of the else-if, an
			// empty size yields only the missing-size message, not both.
			if( device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_4211 ||
				device.DeviceType == ParallelInterfaceDeviceType.RCP )
			{
				if( String.IsNullOrEmpty ( device.Size ) )
				{
					vr.AddError (
						ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDeviceSizeColumn.Index ),
						ParallelDeviceSizeColumn.Index,
						row,
						ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDeviceSizeColumn.Index ),
						"No size assigned to " + desc
					);
				}
				else if( !Utils.IsNumeric ( device.Size ) )
				{
					vr.AddError (
						ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDeviceSizeColumn.Index ),
						ParallelDeviceSizeColumn.Index,
						row,
						ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDeviceSizeColumn.Index ),
						"Numeric value expected"
					);
				}
			}
			else if( device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_4212 ||
					device.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI ||
					device.DeviceType == ParallelInterfaceDeviceType.LCP ||
					device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU ||
					device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII
					)
			{
				// A missing address and an invalid address are exclusive outcomes; the IPAddress
				// object is built only from a non-empty string.
				if( String.IsNullOrEmpty ( device.ParallelIPAddress ) )
				{
					vr.AddError (
							ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDeviceIPAddressColumn.Index ),
							ParallelDeviceIPAddressColumn.Index,
							row,
							ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDeviceIPAddressColumn.Index ),
							"No IP address has been specified"
					);
				}
				else
				{
					IPAddress ip = new IPAddress ( device.ParallelIPAddress );
					if( !ip.IsValidAddress () )
					{
						vr.AddError (
							ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDeviceIPAddressColumn.Index ),
							ParallelDeviceIPAddressColumn.Index,
							row,
							ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDeviceIPAddressColumn.Index ),
							"IP address is invalid"
					   );
					}
				}
				// Modbus devices, RTU or ASCII, also need a device address, which is checked here
				// only for presence, not format.
				if( device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU ||
				device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII
				)
				{
					if( String.IsNullOrEmpty ( device.DeviceAddress ) )
					{
						vr.AddError (
								ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDeviceDeviceAddressColumn.Index ),
								ParallelDeviceDeviceAddressColumn.Index,
								row,
								ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDeviceDeviceAddressColumn.Index ),
								"Device address not specified"
						);
					}
				}
				// 4212 devices also need their TXI-Series sub-type set.
				if( device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_4212 )
				{
					if( String.IsNullOrEmpty ( device.ParallelSubType ) )
					{
						vr.AddError (
							ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDeviceTXITypeColumn.Index ),
							ParallelDeviceTXITypeColumn.Index,
							row,
							ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDeviceTXITypeColumn.Index ),
							"Type of TXI-Series device not specified"
						);
					}
				}
			}
			else if( device.DeviceType == ParallelInterfaceDeviceType.RCP )
			{
				if( String.IsNullOrEmpty ( device.Serial ) )
				{
					vr.AddError (
						ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDeviceRCPSerialColumn.Index ),
						ParallelDeviceRCPSerialColumn.Index,
						row,
						ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDeviceRCPSerialColumn.Index ),
						"Serial # for control panel has not been specified"
					);
				}
			}
			return vr;
		}

		/// <summary>
		/// Reports parallel devices whose names repeat within the list, marking the name column on
		/// both rows of each clash. Only the message prefix depends on the list's runtime type: a
		/// BindingList&lt;RCPDevice&gt; is reported as control panels, anything else as parallel
		/// interface devices. Names are compared exactly, so names that differ in case or trailing
		/// spaces count as distinct.
		/// </summary>
		private ValidationResult SessionValidate_ParallelInterfaceTable_UniqueCheck ( System.Collections.IList table )
		{
			ValidationResult vr = new ValidationResult();
			Hashtable ht = new Hashtable();
			string desc = "";
			if( table is BindingList<RCPDevice> )
				desc = "Duplicate control panel name";
			else
				desc = "Duplicate parallel interface device name";
			for( int i = 0; i < table.Count; i++ )
			{
				// Every element must be a ParallelInterfaceDevice or the cast throws.
				ParallelInterfaceDevice tm = (ParallelInterfaceDevice) table [ i ];
				string key = tm.Name;
				if( !String.IsNullOrEmpty ( key ) )
				{
					if( ht.ContainsKey ( key ) )
					{
						// The first row index stored for the name; each later duplicate is paired
						// with it.
						int index = (int) ht [ key ];
						vr.AddError (
							ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDeviceNameColumn.Index ),
							ParallelDeviceNameColumn.Index,
							i,
							ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDeviceNameColumn.Index ),
							desc + " for row index " + i.ToString () + " and " + index.ToString ()
						);
						vr.AddError (
							ParallelDeviceGridView.GetExclusionPageWithColumn ( ParallelDeviceNameColumn.Index ),
							ParallelDeviceNameColumn.Index,
							index,
							ParallelDeviceGridView._mappedColumn.DisplayedColumnIndex ( ParallelDeviceNameColumn.Index ),
							desc + " for row index " + i.ToString () + " and " + index.ToString ()
						);
					}
					else
					{
						// Store the first row only, so three equal names produce two pairs, both
						// against the first row.
						ht [ key ] = i;
					}
				}
			}
			return vr;
		}

		/// <summary>
		/// Validates one LCP profile row; only the name is checked, first for presence and then for
		/// a trailing space.
		/// </summary>
		private ValidationResult SessionValidate_LcpProfileSetupTable ( System.Collections.IList table, int row )
		{
			ValidationResult vr = new ValidationResult();
			LCPProfile lp = (LCPProfile) table [ row ];
			string desc = "LCP Profile";
			if( String.IsNullOrEmpty ( lp.Name ) )
			{
				vr.AddError (
					lcpProfileSetupGridView.GetExclusionPageWithColumn ( this.lcpProfileSetupNameColumn.Index ),
					lcpProfileSetupNameColumn.Index,
					row,
					lcpProfileSetupGridView._mappedColumn.DisplayedColumnIndex ( lcpProfileSetupNameColumn.Index ),
					"No name assigned to " + desc
				);
			}
			else if( lp.Name.EndsWith ( " " ) )
			{
				vr.AddError (
					lcpProfileSetupGridView.GetExclusionPageWithColumn ( this.lcpProfileSetupNameColumn.Index ),
					lcpProfileSetupNameColumn.Index,
					row,
					lcpProfileSetupGridView._mappedColumn.DisplayedColumnIndex ( lcpProfileSetupNameColumn.Index ),
					"Name cannot end with a space"
				);
			}
			return vr;
		}

		/// <summary>
		/// Finds repeated LCP profile names, using the same first-row pairing as the other unique
		/// checks; the message prefix is fixed for this table.
		/// </summary>
		private ValidationResult SessionValidate_LcpProfileSetupTable_UniqueCheck ( System.Collections.IList table )
		{
			ValidationResult vr = new ValidationResult();
			Hashtable ht = new Hashtable();
			string desc = "";
			desc = "Duplicate control panel name";
			for( int i = 0; i < table.Count; i++ )
			{
				// Each element must be an LCPProfile or the cast throws.
				LCPProfile tm = (LCPProfile) table [ i ];
				string key = tm.Name;
				if( !String.IsNullOrEmpty ( key ) )
				{
					if( ht.ContainsKey ( key ) )
					{
						// Earlier row holding the same name; both rows get an error on the name
						// column.
						int index = (int) ht [ key ];
						vr.AddError (
							lcpProfileSetupGridView.GetExclusionPageWithColumn ( this.lcpProfileSetupNameColumn.Index ),
							lcpProfileSetupNameColumn.Index,
							i,
							lcpProfileSetupGridView._mappedColumn.DisplayedColumnIndex ( lcpProfileSetupNameColumn.Index ),
							desc + " for row index " + i.ToString () + " and " + index.ToString ()
						);
						vr.AddError (
							lcpProfileSetupGridView.GetExclusionPageWithColumn ( this.lcpProfileSetupNameColumn.Index ),
							lcpProfileSetupNameColumn.Index,
							index,
							lcpProfileSetupGridView._mappedColumn.DisplayedColumnIndex ( lcpProfileSetupNameColumn.Index ),
							desc + " for row index " + i.ToString () + " and " + index.ToString ()
						);
					}
					else
					{
						ht [ key ] = i;
					}
				}
			}
			return vr;
		}

		/// <summary>
		/// Validates one resource input/output row in three independent parts: the name, the short
		/// name and the long name. The redirect style decides whether each of the short and long
		/// names is read as a drag-and-dropped reference, which must be well formed and name a
		/// defined switcher or router, or as plain text that only has a length limit.
		/// </summary>
		private ValidationResult SessionValidate_ResourceIOTable ( System.Collections.IList table, int row )
		{
			ValidationResult vr = new ValidationResult();
			ResourceItemIO item = (ResourceItemIO) table [ row ];
			// Name chain: empty, then trailing space, then longer than MAX_IO_NAME_LENGTH; only
			// the first failing test is reported.
			if( String.IsNullOrEmpty ( item.Name ) )
			{
				vr.AddError (
					resIOGridView.GetExclusionPageWithColumn ( ResourceIONameColumn.Index ),
					ResourceIONameColumn.Index,
					row,
					resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIONameColumn.Index ),
					"No name has been associated with this input/output"
				);
			}
			else if( item.Name.EndsWith ( " " ) )
			{
				vr.AddError (
					resIOGridView.GetExclusionPageWithColumn ( ResourceIONameColumn.Index ),
					ResourceIONameColumn.Index,
					row,
					resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIONameColumn.Index ),
					"Name cannot end with a space"
				);
			}
			else if( item.Name.Length > Constants.MAX_IO_NAME_LENGTH )
			{
				vr.AddError (
					resIOGridView.GetExclusionPageWithColumn ( ResourceIONameColumn.Index ),
					ResourceIONameColumn.Index,
					row,
					resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIONameColumn.Index ),
					String.Format ( "Input name cannot exceed {0} characters", Constants.MAX_IO_NAME_LENGTH )
				);
			}

			// A null spec means that name is plain text; a built spec means it is a reference to
			// validate.
			IOSpec shortSpec = null;
			IOSpec longSpec = null;

			// Styles other than the three handled leave both specs null, so both names get only
			// the length check.
			RedirectItemStyle style = ResourceItem.GetRedirectStyle ( item.RedirectStyle );
			if( style == RedirectItemStyle.SHORT_NAME )
			{
				shortSpec = new IOSpec ( item.ShortName );
			}
			else if( style == RedirectItemStyle.LONG_NAME )
			{
				longSpec = new IOSpec ( item.LongName );
			}
			else if( style == RedirectItemStyle.BOTH )
			{
				shortSpec = new IOSpec ( item.ShortName );
				longSpec = new IOSpec ( item.LongName );
			}

			if( shortSpec != null )
			{
				// A badly formed reference stops here; the device lookup runs only on a
				// well-formed spec.
				if( !shortSpec.IsValidFormat () )
				{
					vr.AddError (
						resIOGridView.GetExclusionPageWithColumn ( ResourceIOShortNameColumn.Index ),
						ResourceIOShortNameColumn.Index,
						row,
						resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIOShortNameColumn.Index ),
						"Invalid drag-and-dropped input.  Required format: {Device Name}::{Input}"
					);
				}
				else
				{
					// The device part of the reference must resolve to a switcher/router entry; a
					// null result means it has not been defined.
					TopologyObject tr = Tables.GetSwitcherRouterEntry ( shortSpec.ResourceDevice );
					if( tr == null )
					{
						vr.AddError (
							resIOGridView.GetExclusionPageWithColumn ( this.ResourceIOShortNameColumn.Index ),
							ResourceIOShortNameColumn.Index,
							row,
							resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIOShortNameColumn.Index ),
							"Invalid drag-and-dropped input.  Resource device " + shortSpec.ResourceDevice + " has not been defined"
						);
					}
				}
			}
			else if( item.ShortName != null && item.ShortName.Length > Constants.MAX_LONG_SHORT_NAME_LENGTH )
			{
				// A plain short name faces only the length limit. A null short name passes, and a
				// name of exactly MAX_LONG_SHORT_NAME_LENGTH characters is still allowed.
				vr.AddError (
					resIOGridView.GetExclusionPageWithColumn ( ResourceIOShortNameColumn.Index ),
					ResourceIOShortNameColumn.Index,
					row,
					resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIOShortNameColumn.Index ),
					String.Format ( "Short name cannot exceed {0} characters", Constants.MAX_LONG_SHORT_NAME_LENGTH )
				);
			}

			// The same reference checks for the long name, reported on the long-name column.
			if( longSpec != null )
			{
				if( !longSpec.IsValidFormat () )
				{
					vr.AddError (
						resIOGridView.GetExclusionPageWithColumn ( ResourceIOLongNameColumn.Index ),
						ResourceIOLongNameColumn.Index,
						row,
						resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIOLongNameColumn.Index ),
						"Invalid drag-and-dropped input.  Required format: {Device Name}::{Input}"
					);
				}
				else
				{
					// The lookup mirrors the short-name case: a null result means the referenced
					// device is not defined.
					TopologyObject tr = Tables.GetSwitcherRouterEntry ( longSpec.ResourceDevice );
					if( tr == null )
					{
						vr.AddError (
							resIOGridView.GetExclusionPageWithColumn ( ResourceIOLongNameColumn.Index ),
							ResourceIOLongNameColumn.Index,
							row,
							resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIOLongNameColumn.Index ),
							"Invalid drag-and-dropped input.  Resource device " + longSpec.ResourceDevice + " has not been defined"
						);
					}
				}
			}
			else if( item.LongName != null && item.LongName.Length > Constants.MAX_LONG_SHORT_NAME_LENGTH )
			{
				// A plain long name has the same length limit as a plain short name.
				vr.AddError (
					resIOGridView.GetExclusionPageWithColumn ( this.ResourceIOLongNameColumn.Index ),
					ResourceIOLongNameColumn.Index,
					row,
					resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIOLongNameColumn.Index ),
					String.Format ( "Long name cannot exceed {0} characters", Constants.MAX_LONG_SHORT_NAME_LENGTH )
				);
			}
			return vr;
		}

		/// <summary>
		/// Finds repeated resource IO names, but only when the list maps to a switcher/router entry
		/// with device info; otherwise it returns an empty result without checking. The list must
		/// be a BindingList&lt;ResourceItemIO&gt;, because it is cast to one for the lookup. For
		/// numeric IO types, names that differ only in the part Utils.RemoveLeadingZeros strips are
		/// also treated as equal.
		/// </summary>
		private ValidationResult SessionValidate_ResourceIOTable_UniqueCheck ( System.Collections.IList table )
		{
			ValidationResult vr = new ValidationResult();
			Hashtable ht = new Hashtable();
			bool isNumeric = false;
			TopologyObject tr = Tables.GetSwitcherRouterEntry ( (BindingList<ResourceItemIO>) table );
			if( tr != null )
			{
				ResourceDeviceTemplate.ResourceDeviceInfo info = tr.GetResourceDeviceInfo ();
				// Without device info the IO type is unknown, so no duplicate check is made at
				// all.
				if( info == null )
					return vr;

				if( info.IOType == ResourceDeviceTemplate.IOFormatType.NUMERIC )
					isNumeric = true;

				for( int i = 0; i < table.Count; i++ )
				{
					string key = ( (ResourceItemIO) table [ i ] ).Name;
					if( !String.IsNullOrEmpty ( key ) )
					{
						// An exact match with any stored key is reported first. For numeric lists
						// the stored keys include trimmed forms, so a raw name equal to an earlier
						// row's trimmed form is caught here.
						if( ht.ContainsKey ( key ) )
						{
							int index = (int) ht [ key ];
							vr.AddError (
								resIOGridView.GetExclusionPageWithColumn ( this.ResourceIONameColumn.Index ),
								ResourceIONameColumn.Index,
								i,
								resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIONameColumn.Index ),
								"Duplicate resource IO name was found for row index " + i.ToString () + " and " + index.ToString ()
							);
							vr.AddError (
								resIOGridView.GetExclusionPageWithColumn ( this.ResourceIONameColumn.Index ),
								ResourceIONameColumn.Index,
								index,
								resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIONameColumn.Index ),
								"Duplicate resource IO name was found for row index " + i.ToString () + " and " + index.ToString ()
							);
						}
						else if( isNumeric )
						{
							// The trimmed form is looked up when the raw name had no match. If an
							// earlier row stored trimmed form T, then a later row whose trimmed
							// form is T is reported against that row.
							string trimKey = Utils.RemoveLeadingZeros ( key );
							if( ht.ContainsKey ( trimKey ) )
							{
								int index = (int) ht [ trimKey ];
								vr.AddError (
									resIOGridView.GetExclusionPageWithColumn ( this.ResourceIONameColumn.Index ),
									ResourceIONameColumn.Index,
									i,
									resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIONameColumn.Index ),
									"Duplicate resource IO name was found for row index " + i.ToString () + " and " + index.ToString ()
								);
								vr.AddError (
									resIOGridView.GetExclusionPageWithColumn ( this.ResourceIONameColumn.Index ),
									ResourceIONameColumn.Index,
									index,
									resIOGridView._mappedColumn.DisplayedColumnIndex ( ResourceIONameColumn.Index ),
									"Duplicate resource IO name was found for row index " + i.ToString () + " and " + index.ToString ()
								);
							}
							else
							{
								// Both the raw name and, when it is not empty, its trimmed form
								// map to this row. An empty trimmed form is never stored, so it
								// cannot cause a match.
								ht [ key ] = i;
								if( !String.IsNullOrEmpty ( trimKey ) )
									ht [ trimKey ] = i;
							}
						}
						else
						{
							// Non-numeric lists store only the raw name.
							ht [ key ] = i;
						}
					}
				}
			}
			return vr;
		}

		/// <summary>
		/// Reports repeated tally area names on the name column of both rows. Each repeat is paired
		/// with the first row holding the name, and empty names are skipped.
		/// </summary>
		private ValidationResult SessionValidate_TallyAreasListTable_UniqueCheck ( System.Collections.IList table )
		{
			ValidationResult vr = new ValidationResult();
			Hashtable ht = new Hashtable();
			for( int i = 0; i < table.Count; i++ )
			{
				// Each element must be a TallyArea or the cast throws.
				string key = ( (TallyArea) table [ i ] ).Name;
				if( !String.IsNullOrEmpty ( key ) )
				{
					if( ht.ContainsKey ( key ) )
					{
						int index = (int) ht [ key ];
						vr.AddError (
							tallyAreasListGridView.GetExclusionPageWithColumn ( this.taNameColumn.Index ),
							taNameColumn.Index,
							i,
							tallyAreasListGridView._mappedColumn.DisplayedColumnIndex ( taNameColumn.Index ),
							"Duplicate tally area name for row index " + i.ToString () + " and " + index.ToString ()
						);
						vr.AddError (
							tallyAreasListGridView.GetExclusionPageWithColumn ( this.taNameColumn.Index ),
							taNameColumn.Index,
							index,
							tallyAreasListGridView._mappedColumn.DisplayedColumnIndex ( taNameColumn.Index ),
							"Duplicate tally area name for row index " + i.ToString () + " and " + index.ToString ()
						);
					}
					else
					{
						ht [ key ] = i;
					}
				}
			}
			return vr;
		}

		/// <summary>
		/// Validates one tally-type row: the type name must be present and free of a trailing
		/// space, and the row's position must fall within the tally-type limit.
		/// </summary>
		private ValidationResult SessionValidate_TallyAreaEntryTable ( System.Collections.IList table, int row )
		{
			ValidationResult vr = new ValidationResult();
			TallyAreaEntry entry = (TallyAreaEntry) table [ row ];
			if( String.IsNullOrEmpty ( entry.TallyTypeName ) )
			{
				vr.AddError (
					tallyAreaGridView.GetExclusionPageWithColumn ( TallyTypeColumn.Index ),
					TallyTypeColumn.Index,
					row,
					tallyAreaGridView._mappedColumn.DisplayedColumnIndex ( TallyTypeColumn.Index ),
					"No tally type name was assigned"
				);
			}
			else if( entry.TallyTypeName.EndsWith ( " " ) )
			{
				vr.AddError (
					tallyAreaGridView.GetExclusionPageWithColumn ( TallyTypeColumn.Index ),
					TallyTypeColumn.Index,
					row,
					tallyAreaGridView._mappedColumn.DisplayedColumnIndex ( TallyTypeColumn.Index ),
					"Name cannot end with a space"
				);
			}
			// cannot support beyond 8 tally types currently (due to rear tally ports of DD models
			int MAX_TALLY_COUNT = 8;
			// Rows are flagged only at index 8 or above, and only when the list has more than 8
			// rows. With 10 rows, rows 8 and 9 get the error and rows 0 to 7 pass. Because the
			// test uses position, deleting an earlier row can clear the error on a later one.
			if( table.Count > MAX_TALLY_COUNT )
			{
				if( row >= MAX_TALLY_COUNT )
					vr.AddError (
						tallyAreaGridView.GetExclusionPageWithColumn ( TallyTypeColumn.Index ),
						TallyTypeColumn.Index,
						row,
						tallyAreaGridView._mappedColumn.DisplayedColumnIndex ( TallyTypeColumn.Index ),
						"Cannot exceed maximum " + MAX_TALLY_COUNT.ToString () + " tally types"
					);
			}
			return vr;
		}

		/// <summary>
		/// Finds duplicate tally type names within one list, pairing each repeat with the first row
		/// that held the name.
		/// </summary>
		private ValidationResult SessionValidate_TallyAreaEntryTable_UniqueCheck ( System.Collections.IList table )
		{
			ValidationResult vr = new ValidationResult();
			Hashtable ht = new Hashtable();
			for( int i = 0; i < table.Count; i++ )
			{
				string key = ( (TallyAreaEntry) table [ i ] ).TallyTypeName;
				if( !String.IsNullOrEmpty ( key ) )
				{
					if( ht.ContainsKey ( key ) )
					{
						int index = (int) ht [ key ];
						vr.AddError (
							tallyAreaGridView.GetExclusionPageWithColumn ( TallyTypeColumn.Index ),
							TallyTypeColumn.Index,
							i,
							tallyAreaGridView._mappedColumn.DisplayedColumnIndex ( TallyTypeColumn.Index ),
							"Duplicate tally type name was found for row index " + i.ToString () + " and " + index.ToString ()
						);
						vr.AddError (
							tallyAreaGridView.GetExclusionPageWithColumn ( TallyTypeColumn.Index ),
							TallyTypeColumn.Index,
							index,
							tallyAreaGridView._mappedColumn.DisplayedColumnIndex ( TallyTypeColumn.Index ),
							"Duplicate tally type name was found for row index " + i.ToString () + " and " + index.ToString ()
						);
					}
					else
					{
						ht [ key ] = i;
					}
				}
			}
			return vr;
		}

		/// <summary>
		/// Validates one status-device control expression: its name must be set and must not end in
		/// a space.
		/// </summary>
		private ValidationResult SessionValidate_StatusDeviceControlExpressionsTable ( System.Collections.IList table, int row )
		{
			ValidationResult vr = new ValidationResult();
			StatusDeviceControlExpression expr = (StatusDeviceControlExpression) table [ row ];
			if( String.IsNullOrEmpty ( expr.Name ) )
			{
				vr.AddError (
					deviceExpGridView.GetExclusionPageWithColumn ( deviceExpNameColumn.Index ),
					deviceExpNameColumn.Index,
					row,
					deviceExpGridView._mappedColumn.DisplayedColumnIndex ( deviceExpNameColumn.Index ),
					"No style name associated with the expression"
				);
			}
			else if( expr.Name.EndsWith ( " " ) )
			{
				vr.AddError (
					deviceExpGridView.GetExclusionPageWithColumn ( this.deviceExpNameColumn.Index ),
					deviceExpNameColumn.Index,
					row,
					deviceExpGridView._mappedColumn.DisplayedColumnIndex ( deviceExpNameColumn.Index ),
					"Name cannot end with a space"
				);
			}
			return vr;
		}

		/// <summary>
		/// Finds repeated status-device expression names, with errors on both rows' name column and
		/// empty names skipped.
		/// </summary>
		private ValidationResult SessionValidate_StatusDeviceControlExpressionsTable_UniqueCheck ( System.Collections.IList table )
		{
			ValidationResult vr = new ValidationResult();
			Hashtable ht = new Hashtable();
			for( int i = 0; i < table.Count; i++ )
			{
				string key = ( (StatusDeviceControlExpression) table [ i ] ).Name;
				if( !String.IsNullOrEmpty ( key ) )
				{
					if( ht.ContainsKey ( key ) )
					{
						int index = (int) ht [ key ];
						vr.AddError (
							deviceExpGridView.GetExclusionPageWithColumn ( this.deviceExpNameColumn.Index ),
							deviceExpNameColumn.Index,
							i,
							deviceExpGridView._mappedColumn.DisplayedColumnIndex ( deviceExpNameColumn.Index ),
							"Duplicate expression name was found for row index " + i.ToString () + " and " + index.ToString ()
						);
						vr.AddError (
							deviceExpGridView.GetExclusionPageWithColumn ( deviceExpNameColumn.Index ),
							deviceExpNameColumn.Index,
							index,
							deviceExpGridView._mappedColumn.DisplayedColumnIndex ( deviceExpNameColumn.Index ),
							"Duplicate expression name was found for row index " + i.ToString () + " and " + index.ToString ()
						);
					}
					else
					{
						ht [ key ] = i;
					}
				}
			}
			return vr;
		}

		/// <summary>
		/// Validates one output control expression; both name errors are placed on
		/// outCtrlStyleColumn.
		/// </summary>
		private ValidationResult SessionValidate_OutputControlExpressionsTable ( System.Collections.IList table, int row )
		{
			ValidationResult vr = new ValidationResult();
			ControlExpression expr = (ControlExpression) table [ row ];
			if( String.IsNullOrEmpty ( expr.Name ) )
			{
				vr.AddError (
					outCtrlGridView.GetExclusionPageWithColumn ( outCtrlStyleColumn.Index ),
					outCtrlStyleColumn.Index,
					row,
					outCtrlGridView._mappedColumn.DisplayedColumnIndex ( outCtrlStyleColumn.Index ),
					"No style name associated with the expression"
				);
			}
			else if( expr.Name.EndsWith ( " " ) )
			{
				vr.AddError (
					outCtrlGridView.GetExclusionPageWithColumn ( outCtrlStyleColumn.Index ),
					outCtrlStyleColumn.Index,
					row,
					outCtrlGridView._mappedColumn.DisplayedColumnIndex ( outCtrlStyleColumn.Index ),
					"Name cannot end with a space"
				);
			}
			return vr;
		}

		#endregion
	}
}

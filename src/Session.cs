/*
 * The Session class holds the program's session-wide state in static fields: file name, modified
 * and upload flags, remote-session details, the DA device name, the metadata and option entry
 * lists, and the hidden dynamic column lists. The instance side keeps the main form and an
 * InsertTableMethod delegate, which AddParallelDeviceEntry uses to put a device into its type's
 * table along with a companion GPI output or control panel row. SetRemoteSessionInfo and
 * ClearRemoteSessionInfo switch the remote fields as a group, and RemoteSessionIsTsiCurrentConfig
 * reads them back against the TSI settings list. Reset clears the per-session state. Metadata and
 * option entries are replaced by key or appended.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace TallyConsoleApplication
{
	public partial class Session
	{
		/// <summary>
		/// Section numbers run 1 to 28 in one sequence, so every section keeps a distinct number.
		/// </summary>
		private const int SECTION_METADATA = 1;
		private const int SECTION_OPTIONDATA = 2;
		private const int SECTION_TSI_SYSTEMS = 3;
		private const int SECTION_INTERFACE = 4;
		private const int SECTION_PORT = 5;
		private const int SECTION_STATUS_EXPRESSIONS = 6;
		private const int SECTION_GLOBAL_EXPRESSIONS = 7;
		private const int SECTION_OC_EXPRESSIONS = 8;
		private const int SECTION_RESOURCE_DEVICES = 9;
		private const int SECTION_SOURCES = 10;
		private const int SECTION_DESTINATION = 11;
		private const int SECTION_INTERCONNECTS = 12;
		private const int SECTION_MONITOR_WALL = 13;
		private const int SECTION_RCP_LAYOUTS = 14;
		private const int SECTION_TALLY_AREAS = 15;
		private const int SECTION_DISPLAY_UNITS = 16;
		private const int SECTION_MONITOR_WALL_LAYOUTS = 17;
		private const int SECTION_RCP_PANEL_LAYOUTS = 18;
		private const int SECTION_RCP_BUTTON_GROUPS = 19;
		private const int SECTION_INTERFACE_DEVICES = 20;
		private const int SECTION_CONTROL_PANELS = 21;
		private const int SECTION_GPI_OUTPUTS = 22;
		private const int SECTION_INPUT_DEFINITIONS = 23;
		private const int SECTION_DESCRIPTIONS = 24;
		private const int SECTION_LCP_PROFILE = 25;
		private const int SECTION_LCP_PANEL_LAYOUTS = 26;
		private const int SECTION_LCP_PROFILE_LAYOUTS = 27;
		private const int SECTION_POPULATING_TABLES = 28;     // from here onwards, we need to call from within the AddDelegate thread hence will not be caught as part of overall progress.
		/// <summary>
		/// The total is tied to the last constant (28), so it matches the section count only while
		/// SECTION_POPULATING_TABLES stays the highest number.
		/// </summary>
		private const int TOTAL_SECTION_COUNT = SECTION_POPULATING_TABLES;
		private frmTallySystem _mainForm;
		private Exception _exception = null; //don't care whats raising the exception, just need the current one that gets thrown back.

		/// <summary>
		/// Static, so every Session instance shares one table; it is null until ColumnsToResize is
		/// assigned.
		/// </summary>
		private static Hashtable _columnWidthTable = null;
		/// <summary>
		/// These lists start null, and Reset clears them only when they are non-null.
		/// </summary>
		private static List<string[]> _hiddenSrcDynamicCol = null;   // holds the (bus index, number of entries in dynamic column) of inactive src names in the bus columns
		private static List<string[]> _hiddenSigDynamicCol = null;  // holds the (bus index, number of entries in dynamic column) of inactive signal names in the bus columns

		public static string Filename = "";
		/// <summary>
		/// Backing field for Modified; setting it through the property also drives ModifiedToday.
		/// </summary>
		private static bool _modified = false;
		private static bool _RequiresTSIRestart = false;   //indicates if the tsi needs a full reboot, as opposed to a tsi config upload.   files   =>   full rebooot required
		private static bool _RemoteSessionDiffers = false; // indicates if there are active unsaved changes in the open remote session.  Used to display messages in the title bar.
		public static string Version = "1.0000";
		public static double VersionNumber = 0.0;
		public static bool ModifiedToday = false;
		public static bool UploadedToTSIToday = false;
		public static bool LastUploadSuccessful = false;
		public static bool RemoteSession = false;
		public static string RemoteSessionTSIName = "";
		public static string RemoteSessionIP = "";
		public static string RemoteSessionPath = "";
		public static string RemoteSessionFile = "";
		public static bool SessionFileHasRedisTSIs = false;    // remote/local session file has TSI that get validated/merged with Tally Redis instances (main or backup)
		public event SessionEndEventHandler FinishedLoad;

		/// <summary>
		/// AddParallelDeviceEntry calls this delegate directly, so it must be assigned before that
		/// method runs; CallInsertTableMethod is the checked path.
		/// </summary>
		private TableOperation InsertTableMethod = null;
		private TableOperationEx InsertTableMethodEx = null;
		private string LoadSessionProgress = "";
		private static List<SortAttribute> _sortAtributesList = null;
		
		/// <summary>
		/// Logs and returns FAILED when no insert delegate is set; otherwise it forwards to the
		/// delegate with false as the fourth argument, as AddParallelDeviceEntry does.
		/// </summary>
		public TableOperationResult CallInsertTableMethod(string s, Object table, Object entryToAdd)
		{
			if (InsertTableMethod == null)
			{
				Utils.WriteErrorLog4("Null table method", Utils.__FUNCTION__("CallInsertTableMethod"), Utils.__LINE__(135), Utils.ErrorLogMode.MESSAGE);
				return TableOperationResult.FAILED;
			}
			return InsertTableMethod(s, table, entryToAdd, false);
		}
		
		public Session(frmTallySystem mainForm)
		{
			this._mainForm = mainForm;
		}

		/// <summary>
		/// Setting true also sets ModifiedToday; setting false leaves ModifiedToday as it was, and
		/// Reset is where it is cleared.
		/// </summary>
		public static bool Modified
		{
			get
			{
				return Session._modified;
			}
			set
			{
				Session._modified = value;
				if (Session._modified == true) Session.ModifiedToday = true;
			}
		}
		public static bool RequiresTSIRestart
		{
			get
			{
				return _RequiresTSIRestart;
			}
			set
			{
				_RequiresTSIRestart = value;
			}
		}

		public static bool RemoteSessionDiffers
		{
			get
			{
				return _RemoteSessionDiffers;
			}
			set
			{
				_RemoteSessionDiffers = value;
			}
		}

		/// <summary>
		/// Fields go back to empty strings rather than null, so RemoteSessionIsTsiCurrentConfig
		/// returns false at its first check afterwards.
		/// </summary>
		public static void ClearRemoteSessionInfo(frmTallySystem ts)
		{
			RemoteSession = false;
			RemoteSessionIP = "";
			RemoteSessionTSIName = "";
			RemoteSessionPath = "";
			RemoteSessionFile = "";
			if (ts != null) ts.UpdateFileMenuItemState(false);  //update the menu state
		}
		/// <summary>
		/// The path falls back to the SSH default directory when null or empty, and File is cut to
		/// its name, so "C:\shows\a.tc2" stores "a.tc2". The fields are set before
		/// ValidateRemoteSession runs because it reads RemoteSessionTSIName.
		/// </summary>
		public static void SetRemoteSessionInfo(frmTallySystem ts, string TSIname, string File, string TsiIP = "", string remote_tc2_directory = "")
		{
			RemoteSession = true;   //set flag - we are using remote server for config
			RemoteSessionIP = TsiIP;
			RemoteSessionTSIName = TSIname;
			RemoteSessionPath = String.IsNullOrEmpty(remote_tc2_directory) ? SSH_handler.TsiSSH.default_tc2_directory : remote_tc2_directory;  // remote tc2 directory
			RemoteSessionFile = System.IO.Path.GetFileName(File);
			ValidateRemoteSession(Utils.__FUNCTION__("SetRemoteSessionInfo"), Utils.__LINE__(206));
			if (ts != null) ts.UpdateFileMenuItemState(false);  //update the menu state
			Config.OpenTempFolder(true);
		}
		/// <summary>
		/// Returns true only when the remote flag is set, the name, path and file are all
		/// non-empty, and the TSI name is in the settings list; the final answer comes from
		/// FileIsTsiCurrentConfig for the first settings entry with that name.
		/// </summary>
		public static bool RemoteSessionIsTsiCurrentConfig(frmTallySystem ts)
		{
			if (RemoteSession == false) return false;
			if (RemoteSessionTSIName == null || RemoteSessionTSIName.Length == 0) return false;
			if (RemoteSessionPath == null || RemoteSessionPath.Length == 0) return false;
			if (RemoteSessionFile == null || RemoteSessionFile.Length == 0) return false;
			TSIOpenSettings tsi = frmTallySystem.TsiSettingsList.List.Find((item) => { return item.TSIName == RemoteSessionTSIName; });
			if (tsi == null) return false;
			return frmTallySystem.FileIsTsiCurrentConfig(tsi, RemoteSessionFile);
		}

		/// <summary>
		/// The function and line arguments are the caller's location for the log; an unknown TSI
		/// name is only logged, and nothing is cleared or thrown.
		/// </summary>
		public static void ValidateRemoteSession(string function, string line)
		{
			if (RemoteSessionTSIName.Length == 0) return;
			if (frmTallySystem.GetTsiByName(RemoteSessionTSIName) == null)
			{
				Utils.WriteErrorLogMessage("Invalid RemoteSessionTSIName ", function, line);
			}
		}

		/// <summary>
		/// DADeviceName is assigned through its setter, which renames matching devices and writes a
		/// DA_NAME metadata entry; metadataEntries is cleared on the next lines, so that entry does
		/// not survive Reset. Modified, RemoteSession and RequiresTSIRestart are not touched here.
		/// </summary>
		public static void Reset()
		{
			ModifiedToday = false;
			UploadedToTSIToday = false;
			LastUploadSuccessful = false;
			Session.Filename = "";
			Session.DADeviceName = "*_DA";
			tsiActiveEntryAfterMerge.Clear();
			metadataEntries.Clear();
			optionEntries.Clear();
			if (_hiddenSrcDynamicCol != null)
				_hiddenSrcDynamicCol.Clear();
			if (_hiddenSigDynamicCol != null)
				_hiddenSigDynamicCol.Clear();
		}

		/// <summary>
		/// FinishedLoad is null when nothing has subscribed, hence the check before raising it.
		/// </summary>
		protected virtual void OnFinishedLoad(SessionEventArgs e)
		{
			if (FinishedLoad != null) FinishedLoad(this, e);
		}

		// handle the session metadata property name list.
		public static String[] GetSessionPropertyList() { return propertyNames; }

		/// <summary>
		/// propertyNames is indexed by the enum's integer value, so its order must match
		/// SessionPropertyType.
		/// </summary>
		public static string GetPropertyName(SessionPropertyType sessionProperty)
		{
			// An out-of-range value, including a negative cast, falls back to the name stored for
			// value 0 (LIB_VERSION).
			if ((int)sessionProperty >= 0 && (int)sessionProperty < propertyNames.Length)
				return propertyNames[(int)sessionProperty];
			else
				return propertyNames[(int)SessionPropertyType.LIB_VERSION];
		}

		public static string DADeviceName
		{
			get
			{
				// A null or empty backing value reads as the default "*_DA".
				if (string.IsNullOrEmpty(_DADeviceName))
					return "*_DA";
				else
					return _DADeviceName;
			}

			set
			{
				// update the old DA with the new DA in various cases.
				string oldDAName = DADeviceName;
				// oldDAName comes from the getter, so with no name set the default "*_DA" is what
				// gets matched and renamed.
				string newDAName = value;
				if (string.IsNullOrEmpty(value)) newDAName = "*_DA";
				
				foreach (TopologyObject t in Tables.switcherRouterDeviceList)
				{
					// Null entries are skipped; a matching device's port is renamed only when the
					// port carries the old name too.
					if (t != null && t.Name == oldDAName)
					{
						if (t.Port != null && t.Port.Name == oldDAName)
							t.Port.Name = newDAName;
						t.Name = newDAName;
					}
				}
				// The resource device list is refreshed after the renames so it shows the new DA
				// name.
				frmTallySystem.mainFormControl.UpdateAvailabilityResourceDeviceList();
				_DADeviceName = newDAName;

				// Change or add the Session file Metadata Entry only if there is a change.
				for (int i = 0; i < metadataEntries.Count; i++)
				{
					// The metadata stores the raw value, not newDAName, so setting "" renames
					// devices to "*_DA" while the DA_NAME entry holds "". The first matching entry
					// is updated and the method returns; otherwise a new entry is appended.
					if (metadataEntries[i].FieldName == GetPropertyName(SessionPropertyType.DA_NAME))
					{
						metadataEntries[i].Value = value;
						return;
					}
				}
				metadataEntries.Add(new SessionMetadataEntry(GetPropertyName(SessionPropertyType.DA_NAME), value));
			}
		}

		public static Hashtable ColumnsToResize
		{
			get
			{
				return _columnWidthTable;
			}
			set
			{
				_columnWidthTable = value;
			}
		}

		// Hidden dynamic column index & total number
		public static List<string[]> HiddenSourceDynamicColList
		{
			// Returns the shared list itself, not a copy, so changes by callers change session
			// state; it may be null.
			get
			{
				return _hiddenSrcDynamicCol;
			}
		}

		// Hidden dynamic column index & total number
		public static List<string[]> HiddenSignalsDynamicColList
		{
			get
			{
				return _hiddenSigDynamicCol;
			}
		}

		/// <summary>
		/// Each branch inserts the device into its type's list. Every branch except LCP also
		/// inserts a GPIOutputUnit into gpiOutList (for RCP, a CPanel into controlPanelList) with
		/// readOnlyFlag applied, then recomputes parallel addresses for that list in its current
		/// sort order. Results of the companion inserts are not returned.
		/// </summary>
		private TableOperationResult AddParallelDeviceEntry(string s, ParallelInterfaceDeviceType deviceType, ParallelInterfaceDevice t, bool readOnlyFlag)
		{
			TableOperationResult result = TableOperationResult.NONE;
			if (deviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI)
			{
				result = InsertTableMethod(s, Tables.interfaceDeviceVGPIList, t, false);
				GPIOutputUnit temp = new GPIOutputUnit(t);
				temp.ReadOnly = readOnlyFlag;
				InsertTableMethod(s, Tables.gpiOutList, temp, false);

				frmTallySystem.mainFormControl.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceVGPIList, Tables.interfaceDeviceVGPIList.CurrentSortOrder);
			}
			else if (deviceType == ParallelInterfaceDeviceType.PARALLEL_4212)
			{
				result = InsertTableMethod(s, Tables.interfaceDevice4212List, t, false);
				GPIOutputUnit temp = new GPIOutputUnit(t);
				temp.ReadOnly = readOnlyFlag;
				InsertTableMethod(s, Tables.gpiOutList, temp, false);

				frmTallySystem.mainFormControl.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4212List, Tables.interfaceDevice4212List.CurrentSortOrder);
			}
			else if (deviceType == ParallelInterfaceDeviceType.PARALLEL_4211)
			{
				result = InsertTableMethod(s, Tables.interfaceDevice4211List, t, false);
				GPIOutputUnit temp = new GPIOutputUnit(t);
				temp.ReadOnly = readOnlyFlag;
				InsertTableMethod(s, Tables.gpiOutList, temp, false);

				frmTallySystem.mainFormControl.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4211List, Tables.interfaceDevice4211List.CurrentSortOrder);
			}
			else if (deviceType == ParallelInterfaceDeviceType.RCP)
			{
				result = InsertTableMethod(s, Tables.interfaceDeviceRCPList, t, false);
				// t must be an RCPDevice; the cast runs after the device has already gone into
				// interfaceDeviceRCPList.
				CPanel temp = new CPanel((RCPDevice)t);
				temp.ReadOnly = readOnlyFlag;
				InsertTableMethod(s, Tables.controlPanelList, temp, false);

				frmTallySystem.mainFormControl.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceRCPList, Tables.interfaceDeviceRCPList.CurrentSortOrder);
			}
			else if (deviceType == ParallelInterfaceDeviceType.LCP)
			{
				// The LCP branch does not use readOnlyFlag and updates the LCP tree lists instead
				// of the parallel address map.
				result = InsertTableMethod(s, Tables.LCPDeviceList, t, false);
				// Adding LCP Layout
				LCPPanelLayout layout = new LCPPanelLayout();
				// The layout takes the device's name, which is what links the two.
				layout.Name = t.Name;
				// This reassignment means the LCP branch returns the layout insert's result rather
				// than the device insert's result.
				result = InsertTableMethod(s, Tables.LCPPanelLayoutList, layout, false);
				Tables.LCPPanelLayoutListUpdate();
				_mainForm.UpdateTreeListLCPInterfaceDevice();
				_mainForm.UpdateTreeListLCPPanelLayout();
			}
			else if (deviceType == ParallelInterfaceDeviceType.PARALLEL_EMBER_PLUS)
			{
				result = InsertTableMethod(s, Tables.interfaceDeviceEmberPlusList, t, false);
				GPIOutputUnit unit = new GPIOutputUnit(t);
				unit.ReadOnly = readOnlyFlag;
				InsertTableMethod(s, Tables.gpiOutList, unit, false);

				frmTallySystem.mainFormControl.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceEmberPlusList, Tables.interfaceDeviceEmberPlusList.CurrentSortOrder);
			}
			else if (deviceType == ParallelInterfaceDeviceType.PARALLEL_GRASS_VALLEY_LDK)
			{
				result = InsertTableMethod(s, Tables.interfaceDeviceGrassValleyLDKList, t, false);
				GPIOutputUnit temp = new GPIOutputUnit(t);
				temp.ReadOnly = readOnlyFlag;
				InsertTableMethod(s, Tables.gpiOutList, temp, false);

				frmTallySystem.mainFormControl.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceGrassValleyLDKList, Tables.interfaceDeviceGrassValleyLDKList.CurrentSortOrder);
			}
			else if (deviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU)
			{
				result = InsertTableMethod(s, Tables.interfaceDeviceModbusRtuList, t, false);
				GPIOutputUnit temp = new GPIOutputUnit(t);
				temp.ReadOnly = readOnlyFlag;
				InsertTableMethod(s, Tables.gpiOutList, temp, false);

				frmTallySystem.mainFormControl.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusRtuList, Tables.interfaceDeviceModbusRtuList.CurrentSortOrder);
			}
			else if (deviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII)
			{
				result = InsertTableMethod(s, Tables.interfaceDeviceModbusAsciiList, t, false);
				GPIOutputUnit temp = new GPIOutputUnit(t);
				temp.ReadOnly = readOnlyFlag;
				InsertTableMethod(s, Tables.gpiOutList, temp, false);

				frmTallySystem.mainFormControl.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusAsciiList, Tables.interfaceDeviceModbusAsciiList.CurrentSortOrder);
			}
			else if (deviceType == ParallelInterfaceDeviceType.PARALLEL_SMPTE_2110)
			{
				result = InsertTableMethod(s, Tables.interfaceDeviceSmpte2110List, t, false);
				GPIOutputUnit unit = new GPIOutputUnit(t);
				unit.ReadOnly = readOnlyFlag;
				InsertTableMethod(s, Tables.gpiOutList, unit, false);

				frmTallySystem.mainFormControl.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceSmpte2110List, Tables.interfaceDeviceSmpte2110List.CurrentSortOrder);
			}
			else if (deviceType == ParallelInterfaceDeviceType.PARALLEL_FUTURE)
			{
				result = InsertTableMethod(s, Tables.interfaceDeviceFutureList, t, false);
				GPIOutputUnit unit = new GPIOutputUnit(t);
				unit.ReadOnly = readOnlyFlag;
				InsertTableMethod(s, Tables.gpiOutList, unit, false);

				frmTallySystem.mainFormControl.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceFutureList, Tables.interfaceDeviceFutureList.CurrentSortOrder);
			}
			// NONE when deviceType matches none of the branches.
			return result;
		}

		/// <summary>
		/// Matches on FieldName: the first match only has its Value copied in and the passed entry
		/// object is discarded; with no match the entry itself is appended.
		/// </summary>
		public static void AddReplaceSessionMetadata(SessionMetadataEntry entry)
		{
			foreach (SessionMetadataEntry item in metadataEntries)
			{
				if (item.FieldName == entry.FieldName)
				{
					item.Value = entry.Value;
					return;
				}
			}

			metadataEntries.Add(entry);
		}
		/// <summary>
		/// Matches on Key: an existing entry has Value and Description copied in, otherwise the new
		/// entry is appended.
		/// </summary>
		public static void AddReplaceOptionData(OptionParameterEntry entry)
		{
			foreach (OptionParameterEntry item in optionEntries)
			{
				if (item.Key == entry.Key)
				{
					item.Value = entry.Value;
					item.Description = entry.Description;
					return;
				}
			}

			optionEntries.Add(entry);
		}
	}
}

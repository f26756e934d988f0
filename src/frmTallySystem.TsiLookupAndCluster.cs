/*
 * Provides the main form's TSI helpers: lookups, online checks, mode and cluster commands, window
 * settings and a few grid and button handlers. Two shared collections drive it. TsiSettingsList
 * holds the saved per-unit records: name, two addresses, AssumeOnline and the selected configs.
 * TSISystemList.tsiSystemList holds the live units with their sockets and schedulers. Lookups
 * search the saved records by name or address and decide whether a session file is a unit's
 * current config. The cluster, uncluster and mode handlers walk the live list and act only on
 * units that are Active and connected. Each command goes through that unit's scheduler or through
 * a one-shot TCP message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Timers;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using StackExchange.Redis;
using Glass; // GlassButton 

using TallyConsoleApplication.Communication;
using TallyConsoleApplication.SSH_handler;
using Debug = System.Diagnostics.Debug;
using Microsoft.Win32;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        /*****************************TabControl******************************************/
        #region TabControls

		public void UpdateSourceCellStyleA(DynamicTableGridView sourceGridView, int row, string value)
		{
			// No range check is made here, so the caller must pass a row index that exists in the
			// grid; column B below follows the same rule.
			sourceGridView[SourceStyleAColumn.Index, row].Value = value;
		}

		public void UpdateSourceCellStyleB(DynamicTableGridView sourceGridView, int row, string value)
		{
			sourceGridView[SourceStyleBColumn.Index, row].Value = value;
		}

        private void openBackupToolStripMenu_Click(object sender, EventArgs e)
        {
            // The dialog only picks a file; the chosen path is handled by openFileDialog.
            OpenFileDialog open_file_dialog = new OpenFileDialog();
            open_file_dialog.AutoUpgradeEnabled = true;
            open_file_dialog.Title = "Open Tally Configuration Backup File";
            open_file_dialog.AddExtension = true;
            open_file_dialog.Filter =
                "Tally Console 3.5 Session (*.tc2)|*.tc2" +
                "|IP Address|*.*" +
                "|All files (*.*)|*.*";
            open_file_dialog.DefaultExt = ".tc2";
            // Passes the configured dialog, the original sender and event args, and the backup
            // folder as the starting location.
            openFileDialog(sender, e, open_file_dialog, Config.BackupFilesFolder);
        }

		/// <summary>
		/// Does nothing unless the console is in Redis configuration mode, and refuses an unnamed
		/// session because the session name becomes the download file name. It then loads the saved
		/// TSI list and finds the first record assumed online whose primary address equals
		/// tsi.IPAddress. That unit's extension file is downloaded and loaded into a new Session.
		/// If LoadTSISettings fails or no record matches, it returns without a message. The
		/// secondary address is not compared here.
		/// </summary>
		public static void LoadExtension(frmTallySystem ts, TSISystem tsi)
		{
			if (!Config.SendCFGToRedis)
				return;
			if (Session.Filename == "<New Unsaved Session>")
			{
				Utils.WriteErrorLog5(Utils.__FUNCTION__("LoadExtension") +" failed: Session is currently unnamed " );
				return;
			}
			TSIOpenSettingsList TSIList = new TSIOpenSettingsList();
			// The same path is both the download target and the load source, so the two calls
			// below must keep using newPath.
			string newPath = Utils.ConcatenatePathAndFile(Config.LocalTempFolder, Session.Filename);

			if (TSIOpenSettings.LoadTSISettings(ref TSIList, ts))
			{
				foreach (TSIOpenSettings tsiOptn in TSIList.List)
				{
					if ((tsiOptn.AssumeOnline) && (tsiOptn.IPAddress1 == tsi.IPAddress))
					{
						frmTsiRemoteFiles.DownloadExtensionFile(tsiOptn, newPath, ts);
						// mainFormControl and tscTables are used inside a static method, so they
						// are static members shared by every frmTallySystem instance.
						Session.LoadExtension(ts, new Session(mainFormControl), newPath, tscTables);
						// Stops after the first match, so a second online record with the same
						// address is never downloaded.
						break;
					}
				}
			}
		}

		public static TSIOpenSettings GetTsiByName(string TSIName)
		{
			// Exact, case-sensitive match; with duplicate names the first record in list order
			// wins, and an unknown name gives null.
			return TsiSettingsList.List.Find(item => item.TSIName == TSIName);
		}
		public static TSIOpenSettings GetTsiByIP(string IPAddress)
		{
			TSIOpenSettings result = null;
			// The whole list is searched on IPAddress1 before any IPAddress2 is tried. So if
			// record A has the address as its secondary and a later record B has it as its
			// primary, B is returned.
			if ( (result = TsiSettingsList.List.Find(item => item.IPAddress1 == IPAddress)) != null)
				return result;
			if ( (result = TsiSettingsList.List.Find(item => item.IPAddress2 == IPAddress)) != null)
				return result;
			return null;
		}
		/// <summary>
		/// Returns true for an empty name, meaning the currently active unit. It returns false,
		/// after logging, for a name not in the saved list. A unit already assumed online passes
		/// without a prompt. Otherwise the user is asked: Yes marks the unit online and persists
		/// the list, No returns false.
		/// </summary>
		public static Boolean TsiOnlineCheck(string TSIName, string prompt)
		{
			if (string.IsNullOrEmpty(TSIName))
                return true;	// current active. semi-assumption: valid

			TSIOpenSettings openSettings = GetTsiByName(TSIName);
            if (openSettings == null)
			{
				Utils.WriteErrorLog("TSI does not exist ",Utils.__FUNCTION__("TsiOnlineCheck"),Utils.__LINE__(),Utils.ErrorLogMode.FILE,true);
				return false;
			}

			if (!TsiAssumedOnline(TSIName))
			{
				DialogResult result = System.Windows.Forms.MessageBox.Show("TSI  "+TSIName+":\n" + prompt + ": \nGo online ?\nClick Yes to assume online from now on \nClick no to cancel remote session  ", "Attempt to connect to offline TSI", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
				switch (result)
				{
					case DialogResult.Yes: 
						// The flag is saved with the whole list, so this question is not asked
						// again for this unit in later sessions.
						openSettings.AssumeOnline = true;
						TSIOpenSettings.StoreTSISettings(TsiSettingsList);
						return true;

					case DialogResult.No: return false;

					// Any dialog result other than Yes or No is logged and treated as online.
					default: 
						Utils.WriteErrorLog("Unexpected dialog return ",Utils.__FUNCTION__("TsiOnlineCheck"),Utils.__LINE__(),Utils.ErrorLogMode.FILE,true);
						return true;
				}
			}
			return true;	// NOT known to be offline = assumption: online
		}

		/// <summary>
		/// Unlike TsiOnlineCheck, an empty or unknown name counts as not online here.
		/// </summary>
		public static Boolean TsiAssumedOnline(string TSIName)
		{
			if (string.IsNullOrEmpty(TSIName))
				return false;

			TSIOpenSettings openSettings = GetTsiByName(TSIName);
			if (openSettings == null)
				return false;
			return openSettings.AssumeOnline;
		}
		/// <summary>
		/// Both searches always run, and a match on IPAddress1 takes precedence over one on
		/// IPAddress2. This gives the same result as GetTsiByIP, but over the list passed in.
		/// </summary>
		public static TSIOpenSettings FindTSI(TSIOpenSettingsList TSIList, string ipAddress)
		{
			TSIOpenSettings openSettingsPriA = TSIList.List.Find(item => item.IPAddress1 == ipAddress);
			TSIOpenSettings openSettingsPriB = TSIList.List.Find(item => item.IPAddress2 == ipAddress);
			if (openSettingsPriA == null)
			{
				if (openSettingsPriB == null)
					return null;
				return openSettingsPriB;
			}
			return openSettingsPriA;
		}

		void CheckAndEditTSIListFile()
		{
			// Runs only when the saved TSI list fails validation.
			if (!TSIOpenSettings.ValidateTSIListFile())
			{
				// The initial Yes is overwritten at once by the user's answer.
				DialogResult dr1 = DialogResult.Yes;
				dr1 = System.Windows.Forms.MessageBox.Show("TSI List missing: Do you wish to add TSI-4000s now?", "List of Tally System Interfaces", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
				// Yes opens the list editor modally, so the caller waits until the editor closes.
				if (dr1 == DialogResult.Yes)
				{
					frmTSIOpen tsiOpen = new frmTSIOpen(this, false,false);
					tsiOpen.ShowDialog();
				}
				else if (dr1 == DialogResult.No)
				{
					System.Windows.Forms.MessageBox.Show("Operating with Local Configuration Files Only", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
					Config.SendCFGToRedis = false;
					ControlRedisFeatures();
				}
			}
		}

		private void UpdateTsiRedisMode_MenuItem_Clicked(object sender, EventArgs e)
        {
			// Sends the console's current mode, so the connected units are set to match it.
			UpdateActiveTSIRedisMode(Config.SendCFGToRedis);
		}

		/// <summary>
		/// Asks for confirmation once, at the first unit that is Active, has an address and has a
		/// connected socket. Declining returns before anything is sent. After a Yes, every further
		/// eligible unit is sent the mode command without another prompt. If no unit qualifies, the
		/// loop ends with a count of zero and the closing message is shown.
		/// </summary>
		private void UpdateActiveTSIRedisMode(bool NewRedisModeActive)
		{
			bool awkState = false;
			int TsisReadyCnt = 0;
			foreach (TSISystem list_tsi in TSISystemList.tsiSystemList)
			{
				// Only send to connected TSIs that are considered Active
				if (list_tsi.Active && (list_tsi.IPAddress != null) && (list_tsi.TSISocket != null) && list_tsi.TSISocket.IsConnected())
				{
					if (!awkState)
					{
						DialogResult awkReply;
						if (NewRedisModeActive)
							awkReply = System.Windows.Forms.MessageBox.Show("\nSet active TSI-4000s to TC3 mode?", "Configuration Mode Change", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
						else
							awkReply = System.Windows.Forms.MessageBox.Show("\nSet active TSI-4000s to TC2 mode?", "Configuration Mode Change", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
						if (awkReply != DialogResult.Yes)
							return;
						awkState = true;
					}                        
					if (awkState)
                    {
						// True sends "tc2_read=on" and false sends "tc2_read=off", both under the
						// name "_SYSVAR_AUTOCFG_1".
						SendVcCommandMessageToTSI(list_tsi, "_SYSVAR_AUTOCFG_1", NewRedisModeActive?"tc2_read=on": "tc2_read=off");
						++TsisReadyCnt;
                    }
				}
			}
			// A unit is counted only if it is Active, has an IP address and is connected. This
			// message therefore also appears when units exist but none are connected.
			if (TsisReadyCnt == 0)
				System.Windows.Forms.MessageBox.Show("No TSIs online: Set one or more TSIs active \nand press Ctrl-K to connect", "Configuration Mode Change", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
		}


		public string GetUmdNamePrefix()
		{
			// Uses the form's own tsiProtocol instance, while SendVcCommandMessageToTSI creates a
			// fresh one.
			return tsiProtocol.GetUmdNamesPrefix();
		}
		/// <summary>
		/// Wraps the name and value in a GlobalExpression and encodes it with
		/// UpdateGlobalExpressions. It then opens a new TCP connection to the unit on port 10010,
		/// writes the bytes once and closes the connection. The TcpClient constructor connects
		/// synchronously and throws if the unit cannot be reached. Nothing catches that here or in
		/// UpdateActiveTSIRedisMode, so a failure stops the loop at that unit.
		/// </summary>
		private void SendVcCommandMessageToTSI(TSISystem tsi, string name, string value)
		{
			// Create the VC message
			var exp = new GlobalExpression();
			exp.Name = name;
			exp.Expression = value;
			var protocol = new TSIProtocol();

			var vcMessage = protocol.UpdateGlobalExpressions(exp);

			var tcpClient = new System.Net.Sockets.TcpClient(tsi.IPAddress, 10010);
			var stream = tcpClient.GetStream();
			stream.Write(vcMessage, 0, vcMessage.Length);
			stream.Close();
			tcpClient.Close();
		}

		public static string GetTsiCurrentConfigByIP(string IPAddress)
		{
			TSIOpenSettings TSI;
			// Uses FindTSI's rule: a match on the primary address takes precedence over one on the
			// secondary; an unknown address yields null.
			if ((TSI = FindTSI(TsiSettingsList, IPAddress)) != null)
				return GetTsiCurrentConfig(TSI);
			return null;
		}

		public static string GetTsiCurrentConfig(string TSIName)
		{
			// A null or unknown name returns null, while a known unit with no selected config
			// returns an empty string; callers comparing against a file name get false in both
			// cases.
			if (TSIName == null)
				return null;
			
			TSIOpenSettings TSI = GetTsiByName(TSIName);
			if (TSI != null)
				return GetTsiCurrentConfig(TSI);
			return null;
		}
		public static string GetTsiCurrentConfig(TSIOpenSettings TSI)
		{	// TSIOpenSettings record holds a string array. A fukl of 15 possible 'current configs' 
			// The minimum size is one. When it is the only entry, the collection index is a degenerate 
			// of the index, and could be more logically represented as the string (array) itself
			// This single char[] case is stored at SelectedConfig[0]
			// So to compile a list of known, currently selected configs, we inspect the otherwise redundant first array item [0], 
			// and return it if it contains definitive info, otherwise we get and return an empty string.
			if (TSI.SelectedConfig == null)
				return "";
			if (TSI.SelectedConfig.Length == 0)
				return "";
			// Only element 0 is used; for example {"show.tc2", "alt.tc2"} returns "show.tc2", and
			// any later entries are ignored.
			return TSI.SelectedConfig[0];
		}

		public static bool FileIsTsiCurrentConfigByIP(string IPAddress, string SessionFileName)
		{	// Given a TSI and a file name, does the current TSI refer to the given file at startup?
			// An unsaved session has no file name to match, so it never counts as a unit's current
			// config.
			if (SessionFileName == "<New Unsaved Session>")
				return false;

			if (IPAddress == null)
				return false;
			if (SessionFileName == null)
				return false;
			// Only the file-name part is compared, case-sensitively. For example, a session at
			// "D:\shows\show.tc2" matches a unit whose first selected config is "show.tc2".
			return GetTsiCurrentConfigByIP(IPAddress) == Path.GetFileName(SessionFileName);
		}
		public static bool FileIsTsiCurrentConfig(string TSIName,string SessionFileName)
		{	// Given a TSI and a file name, does the current TSI refer to the given file at startup?
			if (SessionFileName == "<New Unsaved Session>")
				return false;

			if (TSIName == null)
				return false;
			if (SessionFileName == null)
				return false;
			if (string.IsNullOrEmpty(TSIName))
				return false;
			// Same comparison as the address version, but the unit is looked up by name.
			return GetTsiCurrentConfig(TSIName) == Path.GetFileName(SessionFileName);
		}		
		public static bool FileIsTsiCurrentConfig(TSIOpenSettings TSI, string SessionFileName)
		{	// Given a TSI and a file name, does the current TSI refer to the given file at startup?
			if (SessionFileName == "<New Unsaved Session>")
				return false;

			if (TSI == null)
				return false;
			if (SessionFileName == null)
				return false;
			// Same comparison, for a record the caller already holds.
			return GetTsiCurrentConfig(TSI) == Path.GetFileName(SessionFileName);
		}	

		/// <summary>
		/// After confirmation, walks the live list for a connected, Active unit A. For every other
		/// connected Active unit B with a different address, a pair update is scheduled on A's
		/// scheduler. ClusterResults accumulates across the outer loop, so it equals 1 after the
		/// inner loop only when the first Active unit found has no partner. For two Active
		/// connected units A and B, the pairs (A,B) and then (B,A) are scheduled and the count ends
		/// at 4.
		/// </summary>
		private void ClusterActiveTSIs_MentuItem_Clicked(object sender, EventArgs e)
		{
			DialogResult result = MessageBox.Show("Cluster TSI-4000s checked as 'Active' and reboot?", "Cluster active TSI-4000s", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (result != DialogResult.Yes)
				return;

            int TsiCount = 0;
			int ClusterResults = 0;

			for (int idx = 0; idx < TSISystemList.tsiSystemList.Count; ++idx)
			{
				TSISystem tsi = TSISystemList.tsiSystemList[idx];
				if (tsi.TSISocket != null)
				if (tsi.TSISocket.IsConnected())
				{
					TsiCount++;
					if (tsi.Active)
					{
						++ClusterResults;
						// Cycle thru the list of all active TSIs for its cluster mode
						for (int subidx = 0; subidx < TSISystemList.tsiSystemList.Count; ++subidx)
						{
							TSISystem subtsi = TSISystemList.tsiSystemList[subidx];
							if (subtsi.TSISocket != null)
							if (subtsi.TSISocket.IsConnected())
							{
								// TsiCount also counts connected units in the inner loop, so it is
								// only meaningful in the zero test below, not as a unit count.
								TsiCount++;
								if (tsi.IPAddress != subtsi.IPAddress)
								{
									if (subtsi.Active)
									{
										++ClusterResults;
										AddToCluster(tsi, tsi.InterfaceNumber, tsi.IPAddress, subtsi.InterfaceNumber, subtsi.IPAddress);
									}
								}
							}
						}
						if (ClusterResults == 1)
						{
							// A lone Active unit gets the single-unit definition, and the method
							// returns without showing either message.
							AddToCluster(tsi, tsi.InterfaceNumber, tsi.IPAddress);
							return;
						}
					}
				}
			}
            // With no connected units both messages appear, because ClusterResults also stays 0.
            if (TsiCount == 0)
            {
				System.Windows.Forms.MessageBox.Show("No TSIs are Communicating with Tally Console (select 'Connect To TSI Systems - Ctrl-K ?)",
                    "TSI Clustering Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            if (ClusterResults == 0)
            {
				System.Windows.Forms.MessageBox.Show("No TSIs are checked as 'Active'",
                    "TSI Clustering Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

		/// <summary>
		/// Returns false for an empty list, and false at the first Active unit whose socket is
		/// missing or not connected, logging its address. Inactive units are ignored. A non-empty
		/// list with no Active units therefore returns true.
		/// </summary>
		bool AllTsisConnected()
		{
			if (TSISystemList.tsiSystemList.Count == 0)
				return false;
				for (int idx = 0; idx < TSISystemList.tsiSystemList.Count; ++idx)
			{
				TSISystem tsi = TSISystemList.tsiSystemList[idx];
				if (tsi.Active)
				{
					if (tsi.TSISocket == null)
					{
						Utils.WriteDebugOutput24(string.Format("{0} {1} nullsock {2} ", Utils.__FUNCTION__("AllTsisConnected"), Utils.__LINE__(), tsi.IPAddress.ToString()), true);
						return false;
					}
					if (!tsi.TSISocket.IsConnected())
					{
						Utils.WriteDebugOutput24(string.Format("{0} {1} !connected {2} ", Utils.__FUNCTION__("AllTsisConnected"), Utils.__LINE__(), tsi.IPAddress.ToString()), true);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Schedules two TCP/IP definition updates on tsi's scheduler. Interface ID1 gets
		/// (IPAddress1, the "0.0.0.0." address) and ID2 gets (IPAddress2, the same address). The
		/// IDs go through Convert.ToInt32, so a non-numeric InterfaceNumber throws FormatException.
		/// Each Thread.Sleep blocks the calling UI thread for 250 ms, so every pair costs about
		/// half a second.
		/// </summary>
		void AddToCluster(TSISystem tsi, string ID1, string IPAddress1, string ID2, string IPAddress2)
		{
			IPAddress IPAddressA = new IPAddress();
			IPAddress IPAddressB = new IPAddress();
            IPAddress _IPAddressB = new IPAddress();
			IPAddressA.SetAddress(IPAddress1);
			IPAddressB.SetAddress(IPAddress2);
			_IPAddressB.SetAddress("0.0.0.0.");

			// The unit's own address goes in the first slot and the "0.0.0.0." address in the
			// second, the reverse of RemoveFromCluster.
			tsi.scheduler.ScheduleUpdateTCPIPDefinition(Convert.ToInt32(ID1), IPAddressA, _IPAddressB);
			Thread.Sleep(250);

			tsi.scheduler.ScheduleUpdateTCPIPDefinition(Convert.ToInt32(ID2), IPAddressB, _IPAddressB);
			Thread.Sleep(250);
		}

		/// <summary>
		/// Used when an Active unit has no Active partner; it schedules two updates for the same
		/// interface, 250 ms apart.
		/// </summary>
		void AddToCluster(TSISystem tsi, string ID1, string IPAddress1)
		{
			IPAddress IPAddressA = new IPAddress();
			IPAddress IPAddressB = new IPAddress();
			IPAddressA.SetAddress(IPAddress1);
			IPAddressB.SetAddress("0.0.0.0.");

			// we first force the address to nowhere
			tsi.scheduler.ScheduleUpdateTCPIPDefinition(Convert.ToInt32(ID1), IPAddressB, IPAddressB);
			Thread.Sleep(250);

			// .. then we set its own address
			tsi.scheduler.ScheduleUpdateTCPIPDefinition(Convert.ToInt32(ID1), IPAddressA, IPAddressB);
			Thread.Sleep(250);
		}


		/// <summary>
		/// Mirrors the cluster handler, with the same ClusterResults-style accumulation and the
		/// same early return for the first Active unit without a partner. Here TsiCount is
		/// incremented in the inner loop only for units with a different address. Two Active
		/// connected units A and B produce the removals (A,B) and then (B,A).
		/// </summary>
		private void unClusterActiveTSIs_MentuItem_Clicked(object sender, EventArgs e)
		{
			DialogResult result = MessageBox.Show("Uncluster TSI-4000s checked as 'Active' and reboot?", "Uncluster active TSI-4000s", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (result != DialogResult.Yes)
				return;

			int TsiCount = 0;
			int UnClusterResults = 0;

			for (int idx = 0; idx < TSISystemList.tsiSystemList.Count; ++idx)
			{
				TSISystem tsiA = TSISystemList.tsiSystemList[idx];
				if (tsiA.TSISocket != null)
				if (tsiA.TSISocket.IsConnected())
				{
					TsiCount++;
					if (tsiA.Active)
					{
						++UnClusterResults;
						// Cycle thru the list of all active TSIs for its cluster mode
						for ( int subidx = 0; subidx < TSISystemList.tsiSystemList.Count; ++subidx)
						{
							TSISystem tsiB = TSISystemList.tsiSystemList[subidx];
							if (tsiB.TSISocket != null)
							if (tsiB.TSISocket.IsConnected())
							{
								if (tsiA.IPAddress != tsiB.IPAddress)
								{
									TsiCount++;
									if (tsiB.Active)
									{
										++UnClusterResults;
										RemoveFromCluster(tsiA, tsiA.InterfaceNumber, tsiA.IPAddress, tsiB.InterfaceNumber, tsiB.IPAddress);
									}
								}
							}
						}
						if (UnClusterResults == 1)
						{
							RemoveFromCluster(tsiA, tsiA.InterfaceNumber, tsiA.IPAddress);
							return;
						}
					}
				}
			}
			if (TsiCount == 0)
			{
				System.Windows.Forms.MessageBox.Show("No TSIs are Communicating with Tally Console (select 'Connect To TSI Systems - Ctrl-K ?)",
					"TSI Clustering Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			if (UnClusterResults == 0)
			{
				System.Windows.Forms.MessageBox.Show("No TSIs are checked as 'Active'",
					"TSI Clustering Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// The reverse slot order of AddToCluster: ID1 gets ("0.0.0.0.", IPAddress1) and ID2 gets
		/// ("0.0.0.0.", IPAddress2). Each update is followed by a 250 ms block on the calling
		/// thread.
		/// </summary>
		void RemoveFromCluster(TSISystem tsi, string ID1, string IPAddress1, string ID2, string IPAddress2)
		{
			IPAddress IPAddressA = new IPAddress();
			IPAddress IPAddressB = new IPAddress();
			IPAddress _IPAddressB = new IPAddress();
			IPAddressA.SetAddress(IPAddress1);
			IPAddressB.SetAddress(IPAddress2);
			_IPAddressB.SetAddress("0.0.0.0.");

			tsi.scheduler.ScheduleUpdateTCPIPDefinition(Convert.ToInt32(ID1), _IPAddressB, IPAddressA);
			Thread.Sleep(250);

			tsi.scheduler.ScheduleUpdateTCPIPDefinition(Convert.ToInt32(ID2), _IPAddressB, IPAddressB);
			Thread.Sleep(250);
		}

		// Set an individual TSI's cluster settings back to the original
		void RemoveFromCluster(TSISystem tsi, string ID1, string IPAddress1)
		{
			IPAddress IPAddressA = new IPAddress();
			IPAddress IPAddressB = new IPAddress();
			IPAddressA.SetAddress(IPAddress1);
			IPAddressB.SetAddress("0.0.0.0.");

			// One update only, with no blanking step, leaving ID1 as ("0.0.0.0.", own address).
			tsi.scheduler.ScheduleUpdateTCPIPDefinition(Convert.ToInt32(ID1), IPAddressB, IPAddressA);
			Thread.Sleep(250);
		}


		private void hardwareTree_AfterSelect(object sender, TreeViewEventArgs e)
		{

		}
		private void restoreToTSI4000_Click(object sender, EventArgs e)
		{
			// Restore and backup both work on the whole saved TSI list, with this form passed as
			// their owner.
			TSIOpenSettings.RestoreTSIs(TsiSettingsList, this);
		}
		private void backUpFromTSI4000_Click(object sender, EventArgs e)
		{
			TSIOpenSettings.BackupTSIs(TsiSettingsList, this);
		}
		#endregion

		/*****************************TSI Resource Management******************************************/
		#region TSI resource management

		void InitializeSettingsFile()
        {
            // An existing settings file is left untouched; a missing one is written once with the
            // current values.
            if (!File.Exists(Config.ProgramSettingsFilePath))
                Properties.Settings.Default.Save();
        }

        void RestoreWindowPosition()
        {
            // HasSetDefaults is set only by SaveWindowPosition, so on the first run the designer's
            // size and position are kept.
            if (Properties.Settings.Default.HasSetDefaults)
            {
				this.WindowState = Properties.Settings.Default.WindowState;
				this.Location = Properties.Settings.Default.Location;
				this.Size = Properties.Settings.Default.Size;
			}
		}

        void SaveWindowPosition()
        {
            // The state is saved as-is, but the bounds come from RestoreBounds when the form is
            // not Normal. For example, a window maximized from 800x600 at (100,100) saves
            // Maximized with those numbers, so un-maximizing after the next start returns to that
            // rectangle.
            Properties.Settings.Default.WindowState = this.WindowState;
            if(this.WindowState == FormWindowState.Normal)
            {
                Properties.Settings.Default.Location = this.Location;
                Properties.Settings.Default.Size = this.Size;
            }
            else
            {
                Properties.Settings.Default.Location = this.RestoreBounds.Location;
                Properties.Settings.Default.Size = this.RestoreBounds.Size;
            }

            // Marks the values as real so RestoreWindowPosition applies them next time.
            Properties.Settings.Default.HasSetDefaults = true;
            Properties.Settings.Default.Save();
        }
		#endregion

		/*****************************Resource Management******************************************/
		#region TopMost Corrections

		private void frmTallySystemForm_Shown_Event(object sender, EventArgs e)
		{
			// If KeepDialogBoxesOnTop is false, TopMost is kept as it is; if it is true, TopMost
			// is cleared. So this handler and the identical ones below can only clear TopMost,
			// never set it.
			TopMost = (Config.KeepDialogBoxesOnTop == false) ? TopMost : false;
		}
		private void frmTallySystem_SizeChanged_Event(object sender, EventArgs e)
		{
			TopMost = (Config.KeepDialogBoxesOnTop == false) ? TopMost : false;
		}
		private void MainFormLeave_Event(object sender, EventArgs e)
		{
			TopMost = (Config.KeepDialogBoxesOnTop == false) ? TopMost : false;
		}
		private void MainFormLocationChanged_Event(object sender, EventArgs e)
		{
			TopMost = (Config.KeepDialogBoxesOnTop == false) ? TopMost : false;
		}
		private void MainFormClicked_Event(object sender, EventArgs e)
		{
			TopMost = (Config.KeepDialogBoxesOnTop == false) ? TopMost : false;
		}
		private void MainFormMouseHover_Event(object sender, EventArgs e)
		{
			TopMost = (Config.KeepDialogBoxesOnTop == false) ? TopMost : false;
		}
		private void MainFormMouseClick_Event(object sender, MouseEventArgs e)
		{
			TopMost = (Config.KeepDialogBoxesOnTop == false) ? TopMost : false;
		}
		private void MainFormMouseDown_Event(object sender, MouseEventArgs e)
		{
			TopMost = (Config.KeepDialogBoxesOnTop == false) ? TopMost : false;
		}
		public void MainTopMost(bool mode)
		{
			// Uses the same rule as the event handlers, so the result depends only on
			// Config.KeepDialogBoxesOnTop.
			TopMost = (Config.KeepDialogBoxesOnTop == false) ? TopMost : false;
		}
		#endregion

		/*****************************TSI Resource Management******************************************/
		#region TSI resource management

		public void ShowUploadDoneStatusMessage(frmTallySystem ts, TsiSSH RemoteInterface, Constants.ErrorState errStatus = Constants.ErrorState.AllOk)
        {
            // Shows the result, waits five seconds and then clears the status with an empty
            // Neutral message. Only ErrorState.Error gives the error text; any other state,
            // Neutral included, shows the success text. A new Thread is a foreground thread by
            // default, so exiting the application within those five seconds waits for it.
            var UploadStatus = new Thread(
                () =>
                {
                    if (RemoteInterface == null)
                        RemoteInterface = new TsiSSH();
                    RemoteInterface.SshStatusUpdate(
                        ts, (errStatus == Constants.ErrorState.Error) ?
                        "TC2 file upload error" : "TC2 file upload successful", errStatus);
                    Thread.Sleep(5000);
                    RemoteInterface.SshStatusUpdate(ts, "", Constants.ErrorState.Neutral);
                }
            ); UploadStatus.Start(); // running thread ends itself five seconds later
        }
        /// <summary>
        /// True only when exactly one saved record is assumed online; for example, two online
        /// records give false, as does any state while Redis mode is off.
        /// </summary>
        private bool oneOnlineTsi()
        {
            int nTsisAssumedOnline = 0;
			// Reads the backing field _SendCFGToRedis, not the property.
			if (!Config._SendCFGToRedis) // can't use settings yet as as it is still loading up
                return false;
            foreach (TSIOpenSettings tsioptn in TsiSettingsList.List)
            {
                if (tsioptn.AssumeOnline)
                    ++nTsisAssumedOnline;
            }
            return (nTsisAssumedOnline == 1); 
        }

        private void openCurrentRemoteConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!Config.SendCFGToRedis)
                return;

            // The foreach below is the body of this if. Because oneOnlineTsi guarantees exactly
            // one online record, the download runs for exactly one unit.
            if (this.oneOnlineTsi())

                foreach (TSIOpenSettings tsioptn in TsiSettingsList.List)
                {
                    if (tsioptn.AssumeOnline)
                    {
                        frmTsiRemoteFiles tsiRemote =
                            new frmTsiRemoteFiles(this, this.InitializeSessionLoad); 
                        // Downloads that unit's current configuration.
                        tsiRemote.frmTSIDownloadGivenTsiCurrentConfig(tsioptn);
                    }
                }
        }

        #endregion
        /// <summary>
        /// These two accessors expose the form's private designer controls to other classes.
        /// </summary>
        public TabControl frmTallySystemAreaSelectionTab()
        { return this.areaSelectionTab; }

        public SplitContainer frmTallySystemAreaMainSplitContainer()
        { return this.mainSplitContainer; }

		private void portDeviceGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
        }

        private void lcpProfileSetupGridViewCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Runs on every cell edit in this order: validate the edited row, rebuild the LCP
            // profile layout list, refresh the tree from it, then mark the session as modified.
            SessionValidate_LcpProfileSetupEditorRow(sender, e.RowIndex);
            Tables.LCPProfileLayoutListUpdate();
            UpdateTreeListLCPProfileLayout();
            SetModifiedSession(true, false);
        }

        private void LcpProfileSetupGridview_VisibilityChanged(object sender, EventArgs e)
        {
        }

        private void LcpProfileSetupGridview_Validating(object sender, CancelEventArgs e)
        {
        }

        private void FunctionButton_Click(object sender, EventArgs e)
        {
            // Determine the button pressed
            Glass.GlassButton button = sender as Glass.GlassButton;
            // Events from anything other than a GlassButton are ignored.
            if (button == null)
                return;
            // Find the table that this button is linked to
            Keys functionButton = FindFuncKey(button.Name);
            // Go to the row
            DisplayEditorAssignToFuncKey(functionButton);
            
        }

        private void FunctionKeyButton_MouseEnter(object sender, EventArgs e)
        {
            // Determine the button pressed
            Glass.GlassButton button = sender as Glass.GlassButton;
            if (button == null)
                return;
            // Find the table that this button is linked to
            Keys functionButton = FindFuncKey(button.Name);
            // See if there is an table to map
            if (!FuncKeyLookup.ContainsKey(functionButton))
                return;
            FuncKeyLookupValue funcKeyLookupValue = FuncKeyLookup[functionButton];
            // Clears every tooltip on this ToolTip component first, so only the hovered button has
            // one at a time.
            buttonToolTip.RemoveAll();

            buttonToolTip.SetToolTip(button, funcKeyLookupValue.TableTitle);
        }




        
        /// <summary>
        /// For each current connection, scans the full unfiltered switcher and router device list.
        /// Rows with no Port are skipped. An import request is scheduled on that connection's
        /// scheduler for each port whose unit has the same InterfaceNumber string and is marked
        /// UsedAsConfigurationSource. A port matching two connections with equal interface numbers
        /// is requested on each of them.
        /// </summary>
        private void importRouterConfigurationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
			List<TSISystem> tsiSystems = currentTSIConnections.GetCurrentConnections();
			Utils.WriteDebugOutput33("RtrCfgImport clicked", Utils.__FUNCTION__("importRouterConfigurationsToolStripMenuItem_Click"), Utils.__LINE__(), true);
			foreach (TSISystem tsi in tsiSystems)
            {
				Utils.WriteDebugOutput33(tsi.Name, Utils.__FUNCTION__("importRouterConfigurationsToolStripMenuItem_Click"), Utils.__LINE__(), true);
                for (int index = 0; index < Tables.switcherRouterDeviceList.GetUnfilteredList().Count; ++index)
                {
                    PortDevice portDevice = Tables.switcherRouterDeviceList.GetUnfilteredList()[index].Port;
                    if (portDevice == null)
                        continue;
					Utils.WriteDebugOutput33(string.Format("UsedAsCfgSrc={0}", portDevice.UsedAsConfigurationSource), Utils.__FUNCTION__("importRouterConfigurationsToolStripMenuItem_Click"), Utils.__LINE__(), true);
					if ((portDevice.TSISystem.InterfaceNumber == tsi.InterfaceNumber) && portDevice.UsedAsConfigurationSource)
                    {
						Utils.WriteDebugOutput33("", Utils.__FUNCTION__("importRouterConfigurationsToolStripMenuItem_Click"), Utils.__LINE__(), true);
						// Both numeric arguments are passed as 0.
						tsi.scheduler.ScheduleRequestRouterConfigImport(portDevice, 0, 0);
                    }
                }
            }
        }
    }
}

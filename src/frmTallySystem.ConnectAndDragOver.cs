using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.Net.Sockets;
using StackExchange.Redis;
using Renci.SshNet;
using static TallyConsoleApplication.Communication.UDPProtocol;
using TallyConsoleApplication.Communication;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : Form
	{
        /// <summary>
        /// Ordering matters: the overall status is the highest value found across all TSIs, so
        /// COMS_ERROR outranks INVALID, which outranks VALID, which outranks NONE.
        /// </summary>

        /// <summary>
        /// Rebuilds the backup-status toolbar from every TSI in the list. It can be called from any
        /// thread because it re-invokes itself on the UI thread.
        /// </summary>
        public void UpdateConnectedTSIBackupStateToolbar()
        {
            bool connectedToTSIBackup = false;
            // Holds the largest per-TSI validation count seen. It only chooses singular or plural
            // wording, for example 1 gives "TSI backup file", 3 gives "All TSI backup files".
            int validServerOffset = 0;
            // Starts true and is ANDed across TSIs in list order. Once one TSI has a failing
            // server, every backup TSI checked after it is also marked INVALID.
            bool anyGlobalFailed = true;
            List<TSIBackupValidationStatus> status = new List<TSIBackupValidationStatus>();
            // If several backup TSIs report a protocol, the last one in the list wins.
            string comms = "";
            if (!InvokeRequired)
            {
                foreach (TSISystem tsi in TSISystemList.tsiSystemList)
                {
                    bool allServerActive = true;
                    int serverActive = 0;
                    // TSIs that are not in backup mode stay NONE, so they never raise the overall
                    // status.
                    TSIBackupValidationStatus tsiStatus = TSIBackupValidationStatus.NONE;
                    if (tsi.Backup)
                    {
                        connectedToTSIBackup = true;
                        if(tsi.BackupProtocolUsed != null)
						{
                            comms = tsi.BackupProtocolUsed;
						}
                        // A comms error only survives when there are no validated backup names.
                        // Otherwise the validation result below overwrites it.
                        if (tsi.CommError)
                        {
                            tsiStatus = TSIBackupValidationStatus.COMS_ERROR;
                        }
                        // BackupConfigStatus is indexed in step with BackupValidationStatus, so it
                        // must hold at least as many entries.
                        if ((tsi.ValidatedBackupName != null) && (tsi.ValidatedBackupName.Count > 0))
                        {
                            serverActive = tsi.BackupValidationStatus.Count;

                            for (int i = 0; i < tsi.BackupValidationStatus.Count; i++)
                            {
                                // A server counts as good only when its file is FILE_OK and its
                                // config is WRITTEN.
                                if (tsi.BackupValidationStatus.ElementAt(i) == FileControlActionValidateStatus.FILE_OK)
                                {
                                    if (tsi.BackupConfigStatus.ElementAt(i) == ConfigStatus.WRITTEN)
                                        allServerActive &= true;
                                    else
                                        allServerActive = false;
                                }
                                else
                                {
                                    allServerActive = false;
                                }
                            }
                            anyGlobalFailed &= allServerActive;
                            if (serverActive > validServerOffset)
                                validServerOffset = serverActive;

                            // VALID also needs at least one validation entry, so an empty status
                            // list gives INVALID.
                            if ((anyGlobalFailed == true) && (validServerOffset > 0))
                                tsiStatus = TSIBackupValidationStatus.VALID;
                            else
                                tsiStatus = TSIBackupValidationStatus.INVALID;
                        }
                    }
                    status.Add(tsiStatus);
                }

                // Takes the maximum by enum value. An empty list, or a list of only NONE, falls
                // through to the default branch.
                TSIBackupValidationStatus Overall = TSIBackupValidationStatus.NONE;
                foreach (TSIBackupValidationStatus test in status)
                {
                    if (Overall < test)
                        Overall = test;
                }
                switch (Overall)
                {
                    case TSIBackupValidationStatus.VALID:
                        if (validServerOffset > 1)
                            TSIBackupStatusLabel.Text = "All TSI backup files are valid\n";
                        else
                            TSIBackupStatusLabel.Text = "TSI backup file is valid\n";
                        TSIBackupStatusLabel.Image = TallyConsoleApplication.Properties.Resources.backup_icon_blue;
                        break;
                    case TSIBackupValidationStatus.INVALID:
                        if (validServerOffset == 1)
                            TSIBackupStatusLabel.Text = "TSI backup file is invalid\n";
                        else
                            TSIBackupStatusLabel.Text = "One or more TSI backup files are invalid\n";
                        TSIBackupStatusLabel.Image = TallyConsoleApplication.Properties.Resources.backup_icon_red;
                        break;
                    case TSIBackupValidationStatus.COMS_ERROR:
                        TSIBackupStatusLabel.Text = "TSI backup information missing. UDP communication error";
                        TSIBackupStatusLabel.Image = TallyConsoleApplication.Properties.Resources.backup_icon_red;
                        break;
                    default:
                        // Only the default branch clears statusLabel's border. The other cases
                        // leave it as it is.
                        statusLabel.BorderSides = ToolStripStatusLabelBorderSides.None;
                        TSIBackupStatusLabel.Text = "...";
                        TSIBackupStatusLabel.Image = TallyConsoleApplication.Properties.Resources.backup_icon_blue;
                        TSIBackupStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.None;
                        TSIBackupComsLabel.Text = "";
                        break;
                }
                if (connectedToTSIBackup == true)
                {
                    // Keeps an All/RaisedOuter border if one is already set. Otherwise it switches
                    // to the sunken left border used while connected.
                    if ((TSIBackupStatusLabel.BorderSides != ToolStripStatusLabelBorderSides.All)
                        && (TSIBackupStatusLabel.BorderStyle != Border3DStyle.RaisedOuter))
                    {
                        TSIBackupStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.Left;
                        TSIBackupStatusLabel.BorderStyle = Border3DStyle.SunkenOuter;
                    }
                    TSIBackupComsLabel.Text = comms;
                }
                else
                {
                    // With no backup TSI the label is blanked, whatever the switch above set.
                    TSIBackupStatusLabel.Text = "";
                    TSIBackupStatusLabel.Image = null;
                    TSIBackupStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.None;
                    TSIBackupComsLabel.Text = "";

                }
            }
            else
            {
                // Invoke is synchronous, so the caller waits until the UI thread has finished the
                // update.
                this.Invoke(new MethodInvoker(UpdateConnectedTSIBackupStateToolbar));
            }

        }

		//////////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Shared helper to handle connectTSIMenuItem click, so the call can be re-used from other events
		/// /// </summary>
		public void connectTSIMenuItem_Click(object sender, EventArgs e)
		{
			// Menu clicks always prompt when the configuration being edited is not the one running
			// on the TSIs.
			_connectTSIMenuItem_Click(sender, e, true);
		}
		public void _connectTSIMenuItem_Click(object sender, EventArgs e, bool prompt = false)
		{
			// Toggle connect/disconnect
			if (currentTSIConnections.GetCurrentConnections().Count == 0)
			{
				// Invoked to connect, prompt if config not yet sent
				// Catch failures and then tidy up the menu state
				Utils.WriteDebugOutput24(string.Format("{0} {1} calling connectTSIs()", Utils.__FUNCTION__("_connectTSIMenuItem_Click"), Utils.__LINE__()), true);

                // The toggle decides by the current connection count, so a partly connected set is
                // treated as connected and gets disconnected.
                connectTSIs(true, prompt);
			}
			else
			{
				// Invoked to disconnect, do it then go to disconnected state
				// No confirm required - assume the default state is to make a change

				DisconnectSession(Utils.__FUNCTION__("_connectTSIMenuItem_Click"), Utils.__LINE__());
			}
			// Update menu icon
			UpdateConnectionMenu();
			// Runs after both connect and disconnect so the backup indicator follows the new
			// state.
			UpdateConnectedTSIBackupStateToolbar();
		}

		public void connectTSIs()
		{
			// Wrapper to connect only if this is the current configuration
			connectTSIs(true, false, true);

            // Runs even when the connect returned early because this is not the current
            // configuration.
            UpdateFileMenuItemState(false);
		}

		// Prerequisites are that we are already configured and ready to connect
		// Do the GUI part only
		public void connectTSIsConditionally(bool connectIfNotConnected)
		{
            Utils.WriteDebugOutput24(string.Format("{0} {1} calling connectTSIs()", Utils.__FUNCTION__("connectTSIsConditionally"), Utils.__LINE__()), true);
            // When connectIfNotConnected is set, the call does nothing if every TSI is already
            // connected.
            connectTSIs(true, false, false, connectIfNotConnected);
		}

		/// <summary>
		/// Connect or disconnect to all active TSIs from our saved list
		/// CAlled from numerous places, make sure all callers have considered if they are happy to start connecting
		/// </summary>
		/// <param name="connect">True to connect, else Disconnect</param>
		public void connectTSIs(bool connect, bool prompt = false, bool connectIfCurrent = false, bool connectIfNotConnected = false)
		{
			// Cases that need prompting:
			// To connect (always if 'prompt') - if not the current configuration


			// Make sure this is the current instance of the file before we connect. Else it appears to be still connected
			// when it is not configured.
			bool isCurrentConfig = FileIsTsiCurrentConfig(Session.RemoteSessionTSIName, Session.RemoteSessionFile);

			// The config check runs before the connect/disconnect branch, so it also runs on
			// disconnect.
			if (connect)
			{
				Utils.WriteDebugOutput24(string.Format("{0} {1} cond={2} ", Utils.__FUNCTION__("connectTSIs"), Utils.__LINE__(), connectIfNotConnected.ToString()), true);

                // The current-config prompt and the current-config gate only apply when the
                // configuration is sent to Redis.
                if (Config.SendCFGToRedis)
                {
                    // Changeable behaviour for prompt if we were about to connect and this is not the current configuration
                    if (prompt && (isCurrentConfig == false))
                    {
                        // Confirm
                        DialogResult dialog = MessageBox.Show(String.Format("The configuration you are editing is not " +
                            "\nthe one currently running on the TSI-4000(s)" +
                            "\nAre you sure you wish to connect?"),
                            "Connect to TSI(s)",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.None,
                            MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.DefaultDesktopOnly);

                        // Cancel would go back into edit mode so don't offer that, only the current Redis incarnation is known

                        if (InvokeRequired == false)
                            this.TopMost = Config.KeepDialogBoxesOnTop || this.TopMost;


                        // Any other result carries on and connects.
                        if (dialog == DialogResult.No)
                        {
                            // Exit without doing anything
                            return;
                        }
                    }
                    else if(connectIfCurrent && (isCurrentConfig == false))
					{
                        // connectIfCurrent quietly skips connecting to a configuration that is not
                        // running. No prompt is shown.
                        return;
					}
                }

                // For the time being a conditional connect that is true when already connected is a straight drop-out case
                if (connectIfNotConnected && AllTsisConnected())
                {
                    return;
                }

                // Else Start to connect whether there is one or more to connect
                foreach (TSISystem tsi in TSISystemList.tsiSystemList)
                {
                    // Inactive TSIs and TSIs without an address are skipped and never added to the
                    // current connections.
                    if (tsi.Active && (tsi.IPAddress != null))
                    {
                        // if we are connected then we need to disconnect
                        if ((tsi.TSISocket != null) && tsi.TSISocket.IsConnected())
                        {
                            // Connected sockets are dropped first, so every active TSI is
                            // reconnected from scratch.
                            tsi.TSISocket.Disconnect();
                            
                            // Short pause so the disconnect can settle before the socket state is
                            // checked again.
                            System.Threading.Thread.Sleep(250);
                        }
                        // May or may not have just disconnected but null or closed socket means connect again
                        if ((tsi.TSISocket == null) || tsi.TSISocket.IsConnected() == false)
                        {
                            // Removing the handler before adding it keeps one subscription per
                            // TSI, even across repeated connects.
                            tsi.OnConnectFailed -= new ConnectEventHandler(tsi_OnConnectFailed);
                            tsi.OnConnectFailed += new ConnectEventHandler(tsi_OnConnectFailed);
                            // The TSI is recorded as current before Connect, and
                            // tsi_OnConnectFailed takes it out again on failure.
                            currentTSIConnections.AddConnection(tsi);
                            Utils.WriteDebugOutput24(String.Format("{0} {1} calling tsi.Connect() ", Utils.__FUNCTION__("connectTSIs"), Utils.__LINE__()), true);
                            // This pass skips a socket that is still connected after the
                            // disconnect and sleep.
                            tsi.Connect(this, null);
                        }
                    }
                }
            }
			else // handle disconnect
			{
				Utils.WriteDebugOutput24(String.Format("{0} {1} (disconnect) ", Utils.__FUNCTION__("connectTSIs"), Utils.__LINE__(), connectIfNotConnected.ToString()), true);
				DisconnectSession(Utils.__FUNCTION__("connectTSIs"), Utils.__LINE__());
			}
		}

		// Exclude responsibility for updating the change check
		private void DisconnectReconnect()
		{
			DisconnectSession(Utils.__FUNCTION__("DisconnectReconnect"), Utils.__LINE__());
			// Pause between disconnect and reconnect, matching the one in connectTSIs.
			System.Threading.Thread.Sleep(250);

			Utils.WriteDebugOutput24(String.Format("{0} {1} calling connectTSIs()", Utils.__FUNCTION__("DisconnectReconnect"), Utils.__LINE__()), true);
			connectTSIs(true, false, false, false);

			UpdateConnectionMenu();
			UpdateConnectedTSIBackupStateToolbar();
		}

		// Exclude responsibility for updating the change check
		private void DelayedConnect()
		{
			// Blocks the calling thread for five seconds, so this must not run on the UI thread.
			System.Threading.Thread.Sleep(5000);

			Utils.WriteDebugOutput24(String.Format("{0} {1} calling connectTSIs()", Utils.__FUNCTION__("DelayedConnect"), Utils.__LINE__()), true);
			connectTSIs(true, false, false, false);
            UpdateFileMenuItemState(false);
		}

		/// <summary>
		/// Before connecting to TSIs go a few preliminary checks and give the user opportunity to cancel
		/// </summary>
		/// <param name="TSIList"></param>
		/// <param name="ts"></param>
		public static void TestTsiConnections(TSIOpenSettingsList TSIList, frmTallySystem ts)
		{
			// Pre-checks are optional. When they are disabled, connecting goes ahead with no
			// checks.
			if (Config.PrecheckTsiConnections == false)
				return;

			TSIRemoteSession.StatusUpdate("Checking TSI Connections", ts);

			// Pass 0 checks every TSI's IPAddress1, then pass 1 checks every TSI's IPAddress2. An
			// empty address is skipped.
			for (int scnt = 0; scnt < 2; scnt++)
			{
				foreach (TSIOpenSettings tsi in TSIList.List)
				{
					// TSIs already marked offline are not probed.
					if (tsi.AssumeOnline)
					{
						// Checks run in order ping, TSI port, TSC port, Redis, SSH. The first
						// failure ends all checking, including for the remaining TSIs and
						// addresses.
						string ipaddress = (scnt == 0) ? tsi.IPAddress1 : tsi.IPAddress2;

						if (!string.IsNullOrEmpty(ipaddress))
						{
							// ping
							try
							{
								Pinger pinger = new Pinger();
								// PingHost is static, so the pinger instance is not used for the
								// check.
								if (!Pinger.PingHost(ipaddress))
								{
									TestTsiConnectionsPrompt(tsi, "TSI is not pingable");
									// Early returns leave the "Checking TSI Connections" status
									// text in place. Only a full pass clears it at the end.
									return;
								}
							}
							catch (Exception ex)
							{
								TestTsiConnectionsPrompt(tsi, "TSI ping failed");
								// Unexpected - report error
								Trace.WriteException(ex);
								return;
							}

							// then try tcp port
							try
							{
								TcpClient client = new TcpClient();
								// A completed connect proves the port is open. The socket is
								// closed right away and nothing is sent.
								client.Connect(ipaddress, Config.TSIConnectionPort());
								client.Close();
							}
							catch (Exception ex)
							{
								TestTsiConnectionsPrompt(tsi, "TSI socket connect failed");
								// Unexpected - report error
								Trace.WriteException(ex);
								return;
							}
							try
							{
								TcpClient client = new TcpClient();
								client.Connect(ipaddress, Config.TSCConnectionPort());
								client.Close();
							}
							catch (Exception ex)
							{
								TestTsiConnectionsPrompt(tsi, "TSC socket connect failed");
								// Unexpected - report error
								Trace.WriteException(ex);
								return;
							}

							// then try redis
							try
							{
								RedisConnect redis = new RedisConnect();
								// A null connection counts as failure. The password argument is
								// passed as an empty string.
								if (redis.Connect(ipaddress, "", Config.PrecheckTimeout) == null)
								{
									TestTsiConnectionsPrompt(tsi, "Redis connect failed");
									return;
								}
							}
							catch (Exception ex)
							{
								// Unexpected - report error
								Trace.WriteException(ex);
								// An exception from the Redis or SSH check is only traced. The
								// user gets no prompt, unlike the ping and socket checks.
								return;
							}

							try
							{
								// ssh
								if (TSIRemoteSession.TestRemoteConnection(ipaddress, Config.PrecheckTimeout, ts) == false)
								{
									TestTsiConnectionsPrompt(tsi, "SSH socket connect failed");
									return;
								}
							}
							catch (Exception ex)
							{
								// Unexpected - report error
								Trace.WriteException(ex);
								return;
							}
						}
					}
				}
			}
			// Reached only when every probed address passed every check.
			TSIRemoteSession.StatusUpdate("", ts);
		}
		private static void TestTsiConnectionsPrompt(TSIOpenSettings tsi, string str = "")
		{
			// Yes marks the TSI offline and saves the settings. No keeps it online, and the caller
			// still stops checking.
			switch (MessageBox.Show("TSI  " + tsi.TSIName + " " + str + ": Assume offline?\n\nClick Yes to assume offline from now on\nClick no to continue to assume TSI is online", "TSI initial connect failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{
				case DialogResult.Yes:
					// Disable this TSI from connect attempts until it gets re-enabled elsewhere
					tsi.AssumeOnline = false;
					// Stores the whole static settings list, not just this TSI.
					TSIOpenSettings.StoreTSISettings(TsiSettingsList);
					break;
				case DialogResult.No:
					break;
				default:
					Utils.WriteErrorLog("Unexpected dialog return ", Utils.__FUNCTION__("TestTsiConnectionsPrompt"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
					break;
			}
		}

		/// <summary>
		/// Raised by TSISystem when a connect attempt fails.
		/// </summary>
		private void tsi_OnConnectFailed(object sender, EventArgs e)
		{
			// sender is likely to null, else we need to disconnect just it
			if (sender != null)
			{
				// A null sender is ignored, so the failed TSI stays in the current connections.
				Trace.LogError("Unable to connect to TSI: " + ((TSISystem)sender).IPAddress + ", removing from list of current connections");
				Utils.WriteDebugOutput06(String.Format("{0} {1} (RemoveConnection) {2} ", Utils.__FUNCTION__("tsi_OnConnectFailed"), Utils.__LINE__(), ((TSISystem)sender).IPAddress));
				currentTSIConnections.RemoveConnection((TSISystem)sender);
				mainFormControl.UpdateConnectionMenu();
			}
        }
		/////////////

		// Drag-and-drop helper functions

		// Determine whether one string is accepted by the array of strings.  Useful  
		// for validating dragdrop acceptable node names
		public void DoDragAcceptance(ref DragEventArgs e, params String[] p)
        { 

            // Tree drags are read through the first listed format. That format is expected to
            // carry a List<TreeNode>.
            string[] f = e.Data.GetFormats();
            bool doDrop = false;

            e.Effect = DragDropEffects.None;
            // External file drops are always accepted with every effect, whatever node names are
            // allowed.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                e.Effect = DragDropEffects.All;
                return;
            }
            else if (e.Data.GetDataPresent(f[0], false))
            {
                // is this source or destination
                List<TreeNode> tns = (List<TreeNode>)e.Data.GetData(f[0]);
                // remove any nodes we maybe able to place into here (they don't have a source)
                for (int i = 0; i < tns.Count; i++)
                {
                    // The list is changed in place, and i is stepped back after each removal so
                    // the next node is not skipped.
                    if (NodeName.Read(tns[i].Name).source == null)
                    {
                        tns.Remove(tns[i]);
                        i--;
                    }
                }

                // Only the first remaining node decides acceptance. This needs at least one node
                // with a source left after the filter.
                if (tns.Count == 0)
                {
                    return;
                }
                NodeName.NodeNameStruct nn = NodeName.Read(tns[0].Name);
                for (int i = 0; i < p.Length; i++)
                {
                    // Exact, case-sensitive match of the node's source against the allowed names.
                    doDrop |= nn.source == p[i];
                }
                if (doDrop)
                { 
                    // Copy is the only effect granted to tree nodes, and the drop handlers and row
                    // highlight check for it.
                    e.Effect = DragDropEffects.Copy;
                }
            }
        }

		private void UMDGridView_DragOver(object sender, DragEventArgs e)
		{
			// Drag coordinates arrive in screen space and must be converted before the hit test.
			System.Drawing.Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
			var hitTest = ((DataGridView)sender).HitTest(clientPoint.X, clientPoint.Y);

			// Assumes the sender is a DynamicTableGridView. Only the listed drop columns accept
			// anything.
			if (((DynamicTableGridView)sender).DragDropColumnIndexList.Contains(hitTest.ColumnIndex))
			{
				// TMD read Tally columns to know the source for a UMD
				DoDragAcceptance(ref e,
					// The leading ones are for nodes in the configuration tree - the rest are generic single signal outputs
                    "ResourceItemOut", "ResourceItemIn", "InputDefinition", "Source", "Destination", "Signal", "TallyType", "TallyArea", "GPIInput", "PortsSWR", "PortsRTR", "PortsCPanel", "PortsGPI",
                    "GPIExpression", "UMDExpression", "RCPLEDExpression", "GlobalExpression");
            }
			else
			{
				e.Effect = DragDropEffects.None;
			}
        }

		private void GPIOutGridView_DragOver(object sender, DragEventArgs e)
		{
			System.Drawing.Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
			var hitTest = ((DataGridView)sender).HitTest(clientPoint.X, clientPoint.Y);


			// This list also allows OutputControlExpression, which the UMD grid does not.
			if (((DynamicTableGridView)sender).DragDropColumnIndexList.Contains(hitTest.ColumnIndex))
			{
				// TMD read Tally columns to know the source for a UMD
				DoDragAcceptance(ref e,
					// The leading ones are for nodes in the configuration tree - the rest are generic single signal outputs
					"ResourceItemOut", "ResourceItemIn", "InputDefinition", "Source", "Destination", "Signal", "TallyType", "TallyArea", "GPIInput", "PortsSWR", "PortsRTR", "PortsCPanel", "PortsGPI",
                    "OutputControlExpression", "GPIExpression", "UMDExpression", "RCPLEDExpression", "GlobalExpression");
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
        }

		private void ParallelDeviceGridView_DragOver(object sender, DragEventArgs e)
		{
			System.Drawing.Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
			var hitTest = ((DataGridView)sender).HitTest(clientPoint.X, clientPoint.Y);


			if (((DynamicTableGridView)sender).DragDropColumnIndexList.Contains(hitTest.ColumnIndex))
			{
				// Parallel device cells only take GPI port nodes.
				DoDragAcceptance(ref e, "PortsGPI");
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void signalGridView_DragOver(object sender, DragEventArgs e)
		{
			System.Drawing.Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
			var hitTest = ((DataGridView)sender).HitTest(clientPoint.X, clientPoint.Y);

			if (hitTest.Type == DataGridViewHitTestType.Cell)
			{
				// Drop columns and every dynamic column from DynamicColumnIndex onward share one
				// accept list.
				if ((((DynamicTableGridView)sender).DragDropColumnIndexList.Contains(hitTest.ColumnIndex))
					|| ((((DynamicTableGridView)sender).DynamicColumnCount > 0)
					&& hitTest.ColumnIndex >= ((DynamicTableGridView)sender).DynamicColumnIndex))
				{
					DoDragAcceptance(ref e,
						"ResourceItemIn", "ResourceItemOut", "InputDefinition", "Destination");
				}
				else if ((hitTest.ColumnIndex == SignalOriginDeviceColumn.Index) ||
						(hitTest.ColumnIndex == SignalOriginIOColumn.Index))
				{
					// The signal origin columns only take outputs and destinations.
					DoDragAcceptance(ref e,
						"ResourceItemOut", "Destination");
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}


		private void sourceGridView_DragOver(object sender, DragEventArgs e)
		{
			System.Drawing.Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
			var hitTest = ((DataGridView)sender).HitTest(clientPoint.X, clientPoint.Y);

			if (hitTest.Type == DataGridViewHitTestType.Cell)
			{
				// For a drop column that is not a name column, the effect is left as it was on
				// entry.
				if (((DynamicTableGridView)sender).DragDropColumnIndexList.Contains(hitTest.ColumnIndex))
				{
					// Only accept drags into the name colums if the name redirection option for this input is valid
					if ((hitTest.ColumnIndex == SourceShortNameColumn.Index) ||
						(hitTest.ColumnIndex == SourceLongNameColumn.Index))
					{
						// Assumes DataSource is an IList of Source objects and that RowIndex is a
						// real row in it.
						RedirectItemStyle redirectStyle = ResourceItem.GetRedirectStyle(((Source)((IList)((DataGridView)sender).DataSource)[hitTest.RowIndex]).RedirectStyle);
						// BOTH enables both name columns. SHORT_NAME and LONG_NAME each enable
						// only their own column.
						bool enabled = redirectStyle == RedirectItemStyle.BOTH;
						enabled |= (redirectStyle == RedirectItemStyle.SHORT_NAME && hitTest.ColumnIndex == SourceShortNameColumn.Index);
						enabled |= (redirectStyle == RedirectItemStyle.LONG_NAME && hitTest.ColumnIndex == SourceLongNameColumn.Index);
						if (enabled)
						{
							DoDragAcceptance(ref e,
								"ResourceItemIn", "InputDefinition");
						}
						else
						{
							e.Effect = DragDropEffects.None;
						}
					}
				}
				else if(((DynamicTableGridView)sender).DynamicColumnCount > 0 && hitTest.ColumnIndex >= ((DynamicTableGridView)sender).DynamicColumnIndex)
				{
					// These are tally column (validation comes back)
					DoDragAcceptance(ref e,
						"ResourceItemIn", "InputDefinition");
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}

		}
		private void destGridView_DragOver(object sender, DragEventArgs e)
		{
			System.Drawing.Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
			var hitTest = ((DataGridView)sender).HitTest(clientPoint.X, clientPoint.Y);

			if (hitTest.Type == DataGridViewHitTestType.Cell)
			{
				if (((DynamicTableGridView)sender).DragDropColumnIndexList.Contains(hitTest.ColumnIndex))
				{
					// TMD read Tally columns to know the source for a UMD
					DoDragAcceptance(ref e,
						"ResourceItemOut", "ResourceItemIn", "InputDefinition", "Source", "Destination", "Signal", "TallyType", "TallyArea", "GPIInput", "PortsSWR", "PortsRTR", "PortsCPanel", "PortsGPI",
                        "OutputControlExpression", "GPIExpression", "UMDExpression", "RCPLEDExpression", "GlobalExpression");
				}
				else if ((hitTest.ColumnIndex == DestDeviceOutputColumn.Index) ||
						(hitTest.ColumnIndex == DestDeviceOutputIOColumn.Index))
				{
					DoDragAcceptance(ref e,
						"ResourceItemOut");
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void tallyAreaGridView_DragOver(object sender, DragEventArgs e)
		{
			System.Drawing.Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
			var hitTest = ((DataGridView)sender).HitTest(clientPoint.X, clientPoint.Y);

			if (hitTest.Type == DataGridViewHitTestType.Cell)
			{
				if ((((DynamicTableGridView)sender).DragDropColumnIndexList.Contains(hitTest.ColumnIndex))
					|| ((((DynamicTableGridView)sender).DynamicColumnCount > 0)
					&& hitTest.ColumnIndex >= ((DynamicTableGridView)sender).DynamicColumnIndex))
				{
					// Tally area cells only take Destination nodes.
					DoDragAcceptance(ref e,
						"Destination");
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}
		private void resIOGridView_DragOver(object sender, DragEventArgs e)
		{
			System.Drawing.Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
			var hitTest = ((DataGridView)sender).HitTest(clientPoint.X, clientPoint.Y);

			// Drop columns are checked before the hit type, so a header in a drop column ends with
			// effect None.
			if (((DynamicTableGridView)sender).DragDropColumnIndexList.Contains(hitTest.ColumnIndex))
			{
				if (hitTest.Type == DataGridViewHitTestType.Cell)
				{
					// Only accept drags into the name colums if the name redirection option for this input is valid
					RedirectItemStyle redirectStyle = ResourceItem.GetRedirectStyle(((ResourceItemIO)((IList)((DataGridView)sender).DataSource)[hitTest.RowIndex]).RedirectStyle);
					bool enabled = redirectStyle == RedirectItemStyle.BOTH;
					enabled |= ((redirectStyle == RedirectItemStyle.SHORT_NAME) && (hitTest.ColumnIndex == ResourceIOShortNameColumn.Index));
					enabled |= ((redirectStyle == RedirectItemStyle.LONG_NAME) && (hitTest.ColumnIndex == ResourceIOLongNameColumn.Index));
					if (enabled)
					{
						// These are applicable only to the GPI resoirce input IO which is created as INPUT
						if (resIOSelectedInput == false)
						{
							DoDragAcceptance(ref e,
								"ResourceItemOut");
						}
						else
						{
							DoDragAcceptance(ref e,
								"ResourceItemIn", "InputDefinition");
						}
					}
					else
					{
						e.Effect = DragDropEffects.None;
					}
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		// node sources
		private void resourceList_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// Only nodes whose name has a destNodeName can be dragged. The drag carries all
			// selected nodes, not just the item clicked.
			if (!string.IsNullOrEmpty(NodeName.Read(((TreeNode)e.Item).Name).destNodeName))
			{
				DoDragDrop(hardwareTree.GetSelectedNodes(), DragDropEffects.Copy);
			}
		}
		private void expressionTree_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (!string.IsNullOrEmpty(NodeName.Read(((TreeNode)e.Item).Name).destNodeName))
			{
				DoDragDrop(expressionTree.GetSelectedNodes(), DragDropEffects.Copy);
			}
		}
		private void GPIInputTree_ItemDrag(object sender, ItemDragEventArgs e)
		{
			NodeName.NodeNameStruct nn = NodeName.Read(((TreeNode)e.Item).Name);
			// Same rule as the two trees above, written out as a null-and-empty test.
			if ((nn.destNodeName != null) && (nn.destNodeName != ""))
			{
				DoDragDrop(GPIInputTree.GetSelectedNodes(), DragDropEffects.Copy);
			}
		}

        void layoutTree_ItemDrag(object sender, ItemDragEventArgs e)
		{
			NodeName.NodeNameStruct nn = NodeName.Read(((TreeNode)e.Item).Name);
			if ((nn.destNodeName != null) && (nn.destNodeName != ""))
			{
				DoDragDrop(layoutTree.GetSelectedNodes(), DragDropEffects.Copy);
			}
		}



		/// <summary>
		/// Selects the row under the mouse only while a Copy drag is over a cell. It reads
		/// MousePosition because the event coordinates are not used.
		/// </summary>
		private void DoDragOverHighlightRow(DragEventArgs e)
		{
            if (e.Effect == DragDropEffects.Copy)
            {
                var ClientPoint = currentGridView.PointToClient(MousePosition);
                var hit = currentGridView.HitTest(ClientPoint.X, ClientPoint.Y);
                Trace.TraceEvent(hit.ToString());
                if (hit.Type == DataGridViewHitTestType.Cell)
                {
                    // Rows are reselected only on change, which avoids clearing the selection on
                    // every drag-over event.
                    if (!currentGridView.Rows[hit.RowIndex].Selected)
                    {
                            currentGridView.ClearSelection();
                            currentGridView.Rows[hit.RowIndex].Selected = true;
                    }
                }
            }
        }

		// Certin input fields (like Source) when dragged from hardware graph need to drag the ResourceItem.IO not the object
		private void DragDrop_IOSpecObjectToIOName(DynamicTableGridView tgv, int rowIndex, int columnIndex, DragDropObject ddObject, bool useAsRowKey)
		{
			if (ddObject.ObjectCount > 0)
			{
				// Each dropped IOSpec fills one row, starting at the drop row.
				int rl = rowIndex;

				for (int i = 0; i < ddObject.ObjectCount; i++)
				{
					// Only exact IOSpec types are written, and skipped items do not move the row
					// on.
					if (ddObject.Reference[i].reference.GetType() == typeof(IOSpec))
					{
						// Dropping on the new-row placeholder first adds a real row through the
						// bound list. Then the current cell is moved so the grid keeps a row to
						// write into.
						if (tgv.Rows[rl].IsNewRow)
						{
							// bellt&braces need to name the column (if its not default)
							// Case of the end of the rows remove one (don't add) and add one for the next to highlight, or the last one - wierd
							if (rl > 0)
							{
								tgv.CurrentCell = tgv[columnIndex, rl - 1];
								((IBindingList)tgv.DataSource).AddNew();
								tgv.CurrentCell = tgv[columnIndex, rl + 1];
							}
							else
							{
								tgv.CurrentCell = null;
								((IBindingList)tgv.DataSource).AddNew();
							}

						}
						// The IOSpec object isn't used in the IO field
						string s = (((IOSpec)ddObject.Reference[i].reference).IO);
						// As a row key the IO goes into the primary column, otherwise it goes into
						// the column that was dropped on.
						if (useAsRowKey)
						{
							tgv[tgv.PrimaryColumnIndex, rl].Value = s;
						}
						else
						{
							tgv[columnIndex, rl].Value = s;
						}

						// And while we are in here ensure that we have a tree entry for it
						if (tgv.ParentTreeListNode != null)
						{
							// The lookup key comes from column 0, but the added node uses the
							// primary column value. The two agree only when the primary column is
							// 0.
							if (tgv.ParentTreeListNode.Nodes.IndexOfKey(tgv[0, rl].Value.ToString()) == -1)
							{
								// Not add it
								tgv.ParentTreeListNode.Nodes.Add(
									tgv[tgv.PrimaryColumnIndex, rl].Value.ToString(),
									tgv[tgv.PrimaryColumnIndex, rl].Value.ToString());
							}
						}

						rl++;
					}
				}
			}
		}

		// Certin input fields (like Source) when dragged from hardware graph need to drag the ResourceItem.IO not the object
		private void DragDrop_IOSpecAsVerbatim(DynamicTableGridView tgv, int rowIndex, int columnIndex, DragDropObject ddObject)
		{
			if (ddObject.ObjectCount > 0)
			{
				int rl = rowIndex;

				for (int i = 0; i < ddObject.ObjectCount; i++)
				{
					// Accepts IOSpec and InputDefinition, and writes each as display text rather
					// than as an object.
					if ((ddObject.Reference[i].reference.GetType() == typeof(IOSpec)) || (ddObject.Reference[i].reference.GetType() == typeof(InputDefinition)))
					{
						if (tgv.Rows[rl].IsNewRow)
						{
							// bellt&braces need to name the column (if its not default)
							// Case of the end of the rows remove one (don't add) and add one for the next to highlight, or the last one - wierd
							if (rl > 0)
							{
								tgv.CurrentCell = tgv[columnIndex, rl - 1];
								((IBindingList)tgv.DataSource).AddNew();
								tgv.CurrentCell = tgv[columnIndex, rl + 1];
							}
							else
							{
								tgv.CurrentCell = null;
								((IBindingList)tgv.DataSource).AddNew();
							}
						}
						if (ddObject.Reference[i].reference.GetType() == typeof(IOSpec))
						{
							tgv[columnIndex, rl].Value = ((IOSpec)ddObject.Reference[i].reference).ToString();
						}
						else
						{
							// always visible so use verbatim here
							tgv[columnIndex, rl].Value = ((InputDefinition)ddObject.Reference[i].reference).DeviceInput.ToString();
						}
						// The row advances only for written items, so skipped types leave no gap.
						rl++;
					}
				}
			}
		}
	}
}

/*
 * Lets the user pick UMD displays, connect to the TSI systems behind them and switch those
 * displays into a direct-entry mode. In that mode each typed key, or a preset command, is
 * scheduled to every selected display. sendDirectButton_Click toggles the mode. Starting it
 * connects the selected devices' systems and sends 0x2E; EndDirectOperation leaves it and sends
 * 0x00. The directControlEnabled flag is shared by every handler and gates key forwarding and the
 * preset buttons. Recipients are always read from the list's current selection, so the list is
 * disabled while the mode is active.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Forms;
using System.Resources;
using System.Text;


namespace TallyConsoleApplication
{
    public partial class frmUMDDirectControl : ShadedForm 
    {
        /// <summary>
        /// Ten ESC bytes (ASCII 27) placed before each preset command string; Encoding.Default
        /// turns them into ten ESC characters.
        /// </summary>
        byte[] escapeSequence = {27, 27, 27, 27, 27, 27, 27, 27, 27, 27};

        /// <summary>
        /// Preset command bodies; a preset button handler sends one of them verbatim after the
        /// escape prefix.
        /// </summary>
        const string CMD_SHOW_SERIAL = "%10n%-10n%204w%-204w";
        const string CMD_SHOW_MENU = "%D%2X";
        const string CMD_ENABLE_MENU = "%15n%-15n%254w%-254w";
        const string CMD_DISABLE_MENU = "%14n%-14n%254w%-254w";
        const string CMD_STORE_PARAMETERS = "%111n%-111n%251w%-251w";

        /// <summary>
        /// True only between a start in which at least one TSI system was logged in and the next
        /// EndDirectOperation.
        /// </summary>
        bool directControlEnabled;

        public frmUMDDirectControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists only devices that have a port and a non-empty SerialID. Each item's Tag holds its
        /// UMDDevice, which the send handlers cast back, and the subitems follow the Port, Serial #
        /// and Section # column order.
        /// </summary>
        void PopulateUMDDevices()
        {
            List<AvailableDisplayUnitsInfo> availDevices = new List<AvailableDisplayUnitsInfo>();

            foreach (UMDDevice umd in Tables.umdDeviceList)
            {
                if ((umd.Port != null) && (!String.IsNullOrEmpty(umd.SerialID)))
                {
					displaysListView.Items.Add(umd.Name);
                    // Items.Count - 1 is the item added on the line above, so the Tag and subitems
                    // attach to it.
                    displaysListView.Items[displaysListView.Items.Count - 1].Tag = umd;
                    displaysListView.Items[displaysListView.Items.Count - 1].SubItems.Add(umd.PortName);
                    displaysListView.Items[displaysListView.Items.Count - 1].SubItems.Add(umd.SerialID);
                    displaysListView.Items[displaysListView.Items.Count - 1].SubItems.Add(umd.Section.ToString());
                }

            }

        }

        private void frmUMDDirectControl_Load(object sender, EventArgs e)
        {
            PopulateUMDDevices();
        }

        /// <summary>
        /// When direct mode is off, requires a selection and connects each distinct TSI system
        /// behind the selected UMDs. It enters the mode if any system ends up connected and logged
        /// in; when the mode is already on, the same button ends it.
        /// </summary>
        private void sendDirectButton_Click(object sender, EventArgs e)
        {
            if (!directControlEnabled)
            {
                bool atLeastOneSent = false;
                List<string> failList = new List<string>();
                List<TSISystem> availSystems = new List<TSISystem>();

                if (displaysListView.SelectedItems.Count > 0)
                {
	                // try to connect to all selected devices and attempt to send operation
	                for (int i = 0; i < displaysListView.Items.Count; i++)
	                {
	                    if (displaysListView.Items[i].Selected)
	                    {
	                        TSISystem tsi = ((UMDDevice)displaysListView.Items[i].Tag).Port.TSISystem;
	                        if (tsi != null)
	                        {
                                Utils.WriteDebugOutput06(String.Format("{0} {1} (AddConnection) {2} ",
                                    Utils.__FUNCTION__("sendDirectButton_Click"),
                                    Utils.__LINE__(83), tsi.IPAddress));

                                // Called once per selected device, so a system shared by several
                                // selected UMDs is passed to AddConnection more than once;
                                // availSystems deduplicates only the connect attempts and
                                // counting.
                                frmTallySystem.mainFormControl.currentTSIConnections.AddConnection(tsi);

	                            if (!availSystems.Contains(tsi))
	                            {
	                                availSystems.Add(tsi);
	
	                                // Connects only when there is no socket or the socket is
	                                // neither connecting nor connected. A socket still connecting
	                                // falls to the else-if and counts only if it is already logged
	                                // in, so it lands in neither the success nor the failure list.
	                                if ((tsi.TSISocket == null) || (!tsi.TSISocket.IsConnecting() &&
	                                    !tsi.TSISocket.IsConnected()))
	                                {
                                        Utils.WriteDebugOutput24(
                                            String.Format("{0} {1} calling tsi.Connect() ",
                                            Utils.__FUNCTION__("sendDirectButton_Click"),
                                            Utils.__LINE__(97)), true);
                                        tsi.Connect(null, null, false);
                                        // pause for connection
                                        DateTime exitTime = DateTime.Now.AddSeconds(3);
                                        // Polls every 150 ms for up to 3 seconds until the socket
                                        // is connected and logged in. This runs on the UI thread,
                                        // so two unconnected systems can block the form for about
                                        // 6 seconds.
                                        while ((!tsi.TSISocket.IsConnected() ||
                                            (tsi.TSISocket.IsConnected() &&
                                             !tsi.TSISocket.loggedIn)) && DateTime.Now < exitTime)
                                        {
                                            System.Threading.Thread.Sleep(150);
                                        }
	
	                                    // A system counts as reachable only once logged in; a
	                                    // connected but not logged-in socket is reported as a
	                                    // failure.
	                                    if ((tsi.TSISocket.IsConnected()) &&
                                            (tsi.TSISocket.loggedIn))
	                                    {
	                                        atLeastOneSent = true;
	                                    }
	                                    else
	                                    {
	                                        failList.Add(tsi.Name);
	                                    }
	
                                    }else if ((tsi.TSISocket.IsConnected()) &&
										(tsi.TSISocket.loggedIn))
	                                {
	                                    atLeastOneSent = true;
	                                }
	
	                            }
	
	                        }
	
	                    }
	
	                }
	
	                // A partial success still enters direct mode. The list and the selection
	                // buttons are disabled so the recipients of keystrokes and commands cannot
	                // change mid-operation.
	                if (atLeastOneSent)
	                {
	                    directControlEnabled = true;
	                    commentLabel.Visible = true;
	                    this.sendDirectButton.Text = "Stop Direct Entry Operation With Selected UMDs";
	                    this.presetGroupBox.Enabled = true;
	                    this.displaysListView.Enabled = false;
	                    this.selectAllButton.Enabled = false;
	                    this.unselectAllButton.Enabled = false;
	
	                    // put the units into direct entry mode
	                    SendDirectCommandToSelectedUMDs(0x2E);
	
	                    if (failList.Count > 0)
	                    {
	                        string failListString = "";
	
	                        // Joins the failed system names with commas; for example, failures "A"
	                        // and "B" give "A,B".
	                        foreach (string failedName in failList)
	                        {
	                            if (failListString != "")
	                            {
	                                failListString = failListString + "," + failedName;
	                            }else
	                            {
	                                failListString = failListString + failedName;
	                            }
	                        }
	
	                        // if there's at least one connectivity failure, tell the user
	                        MessageBox.Show("There was a connection failure to these TSI systems: \r\n" + failListString,
	                            "Partial Connectivity", MessageBoxButtons.OK, MessageBoxIcon.Warning);
	
	                    }
	
	                }else
	                {
	                    MessageBox.Show("Unable to connect to the TSI systems with the selected UMDs",
	                        "Connection Failure", MessageBoxButtons.OK, MessageBoxIcon.Warning);
	                }
	
                }else
                {
                    MessageBox.Show("One or more UMDs must be selected for the direct entry operation",
                        "Tally System Console 3.8", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }else
            {
                EndDirectOperation();
            }

        }

        /// <summary>
        /// Does nothing when the mode is off, so the button, Ctrl+F3 and FormClosing can all call
        /// it. It restores the idle UI and sends 0x00 to the same selected displays.
        /// </summary>
        private void EndDirectOperation()
        {
            if (directControlEnabled)
            {
	            directControlEnabled = false;
	            commentLabel.Visible = false;
	            this.sendDirectButton.Text = "Begin Direct Entry Operation With Selected UMDs";
	            this.presetGroupBox.Enabled = false;
	            this.displaysListView.Enabled = true;
	            this.selectAllButton.Enabled = true;
	            this.unselectAllButton.Enabled = true;
	
	            // put the units back into normal mode
	            SendDirectCommandToSelectedUMDs(0x00);
            }
        }

        /// <summary>
        /// KeyPreview is set on the form, so Ctrl+F3 reaches this handler even while a child
        /// control has focus.
        /// </summary>
        private void frmUMDDirectControl_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Modifiers == Keys.Control) && (e.KeyCode == Keys.F3))
            {
                EndDirectOperation();
            }
        }

        /// <summary>
        /// Forwards each typed character as a byte, keeping its low 8 bits; for example, 'A' is
        /// sent as 65. Marking it handled stops the key from also reaching the focused control.
        /// When the mode is off, keys pass through untouched.
        /// </summary>
        private void frmUMDDirectControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (directControlEnabled)
            {
                // send character to all screens selected
                for (int i = 0; i < displaysListView.Items.Count; i++)
                {
                    if (displaysListView.Items[i].Selected)
                    {
                        UMDDevice device = (UMDDevice)displaysListView.Items[i].Tag;
                        TSISystem tsi = device.Port.TSISystem;
                        // Skips, with no message, any display whose system is null or whose socket
                        // is no longer connected.
                        if ((tsi != null) && tsi.TSISocket.IsConnected())
                        {
                            // add to the buffer
                            tsi.scheduler.ScheduleUpdateDirectDisplayMessage(device, (byte)e.KeyChar);
                        }

                    }

                }

                e.Handled = true;
                
            }

        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Selects every listed item, then returns focus to the list.
        /// </summary>
        private void selectAllButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < displaysListView.Items.Count; i++)
            {
                displaysListView.Items[i].Selected = true;
            }
            displaysListView.Focus();
        }

        private void unselectAllButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < displaysListView.Items.Count; i++)
            {
                displaysListView.Items[i].Selected = false;
            }
        }

        /// <summary>
        /// Makes sure displays still in direct mode get the 0x00 command before the form closes.
        /// </summary>
        private void frmUMDDirectControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (directControlEnabled)
            {
                EndDirectOperation();
            }

        }

        /// <summary>
        /// Schedules a whole string to each selected display whose TSI system is non-null and
        /// connected. The preset buttons use this overload.
        /// </summary>
        void SendDirectCommandToSelectedUMDs(string text)
        {
            // send text to all screens selected
            for (int i = 0; i < displaysListView.Items.Count; i++)
            {
                if (displaysListView.Items[i].Selected)
                {
                    UMDDevice device = (UMDDevice)displaysListView.Items[i].Tag;
                    TSISystem tsi = device.Port.TSISystem;
                    if ((tsi != null) && tsi.TSISocket.IsConnected())
                    {
                        tsi.scheduler.ScheduleUpdateDirectDisplayMessage(device, text);
                    }

                }

            }
        }
	
        /// <summary>
        /// Byte overload with the same selection and connection filter; used for the 0x2E and 0x00
        /// mode switches.
        /// </summary>
        void SendDirectCommandToSelectedUMDs(byte singleChar)
        {
            // send character to all screens selected
            for (int i = 0; i < displaysListView.Items.Count; i++)
            {
                if (displaysListView.Items[i].Selected)
                {
                    UMDDevice device = (UMDDevice)displaysListView.Items[i].Tag;
                    TSISystem tsi = device.Port.TSISystem;
                    if ((tsi != null) && tsi.TSISocket.IsConnected())
                    {
                        tsi.scheduler.ScheduleUpdateDirectDisplayMessage(device, singleChar);
                    }

                }

            }
        }
	
        /// <summary>
        /// Each preset handler is a no-op unless direct mode is on. The group box holding these
        /// buttons is also disabled outside the mode. Each sends the ten-ESC prefix followed by its
        /// command constant.
        /// </summary>
        private void showMenuButton_Click(object sender, EventArgs e)
        {
            if (directControlEnabled)
            {
                SendDirectCommandToSelectedUMDs(
                    Encoding.Default.GetString(escapeSequence) + CMD_SHOW_MENU);
            }
        }

        private void showSerialButton_Click(object sender, EventArgs e)
        {
            if (directControlEnabled)
            {
                SendDirectCommandToSelectedUMDs(
                    Encoding.Default.GetString(escapeSequence) + CMD_SHOW_SERIAL);
            }
        }

        private void enableMenuButton_Click(object sender, EventArgs e)
        {
            if (directControlEnabled)
            {
                SendDirectCommandToSelectedUMDs(
                    Encoding.Default.GetString(escapeSequence) + CMD_ENABLE_MENU);
            }
        }

        private void disableMenuButton_Click(object sender, EventArgs e)
        {
            if (directControlEnabled)
            {
                SendDirectCommandToSelectedUMDs(
                    Encoding.Default.GetString(escapeSequence) + CMD_DISABLE_MENU);
            }
        }


    }
}

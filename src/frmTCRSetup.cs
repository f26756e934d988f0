/*
 * A dialog that shows a time-code unit's clock and reader options through a TSISystem and sends
 * edited values back to it. Two timers drive it: every 4 s the query tick schedules date and time
 * queries, and every 500 ms the clock tick advances the local clock copy and refreshes the display
 * and options. Both tick handlers run off the UI thread, so each UI method re-posts itself to the
 * form's thread with BeginInvoke. One-shot flags make sure each group of controls is filled only
 * once. The apply buttons turn the checkboxes into a bit mask and the radios into a mode number,
 * then schedule set commands. Closing stops both timers and disconnects only if this dialog made
 * the connection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Setup dialog for a unit's time-code reader port. Settings are read back from the unit once,
    /// then left to the operator.
    /// </summary>
    public class frmTCRSetup : ShadedForm
    {
        private System.Timers.Timer tmr_Query;      // Timer for querying the TSI date and time
        /// <summary>
        /// Ticks every 500 ms, advancing the local clock copy and refreshing the display. It is
        /// stopped on closing.
        /// </summary>
        private System.Timers.Timer tmr_UpdateClock;

        private TSISystem _tsi;
        /// <summary>
        /// Each of these four flags is set once its controls have been filled and is never cleared,
        /// so each load happens at most once for each dialog.
        /// </summary>
        private bool showedClockTimeSettings;
        private bool showedClockDateSettings;
        private bool showedEditClockUpdate;
        private bool showedClockUpdate;

        /// <summary>
        /// Stays false until the first query tick has run. After that, the display refreshes even
        /// when the clock is unsynced, and the edit fields can load.
        /// </summary>
        private bool ranFirstQuery;

        /// <summary>
        /// True when the connection existed before the dialog opened, so closing must leave it
        /// open.
        /// </summary>
        private bool tsiAlreadyConnected;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox syncTCPortBox;
        private System.Windows.Forms.CheckBox decodeDelayBox;
        private System.Windows.Forms.CheckBox holdTimeBox;
        /// <summary>
        /// When checked, Apply Settings takes the date-and-time path instead of sending the modes
        /// alone.
        /// </summary>
        private System.Windows.Forms.CheckBox includeDateTimeBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton dateRadio1;
        private System.Windows.Forms.RadioButton dateRadio2;
        private System.Windows.Forms.RadioButton dateRadio3;
        private Glass.GlassButton applyButton;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Shows a green circle while the unit's clock is in sync and a grey one otherwise.
        /// </summary>
        private Glass.GlassButton syncIndicator;
        private System.Windows.Forms.TextBox currentTimeBox;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox currentDateBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private Glass.GlassButton applyDateTimeButton;
        private System.Windows.Forms.DateTimePicker datePicker;
        private System.Windows.Forms.DateTimePicker timePicker;

        /// <summary>
        /// Builds the controls only, with no unit attached.
        /// </summary>
        public frmTCRSetup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With a null tsi, the timers still run but do nothing, and the title stays unchanged.
        /// </summary>
        public frmTCRSetup(TSISystem tsi)
        {
            InitializeComponent();

            this.ShowMaximizeBox = false;
            this.ShowMinimizeBox = false;
            this.ShowExitBox = false;

            _tsi = tsi;

            tmr_Query = new System.Timers.Timer();
            tmr_Query.Interval = 4000;
            tmr_Query.Enabled = true;
            tmr_Query.Elapsed += new System.Timers.ElapsedEventHandler(tmr_Query_Elapsed);

            tmr_UpdateClock = new System.Timers.Timer();
            tmr_UpdateClock.Interval = 500;
            tmr_UpdateClock.Enabled = true;
            tmr_UpdateClock.Elapsed += new System.Timers.ElapsedEventHandler(tmr_UpdateClock_Elapsed);

            if (tsi != null)
            {
                // A socket that is null or not connected takes the Connect path.
                if (tsi.TSISocket != null && tsi.TSISocket.IsConnected())
                {
                    tsiAlreadyConnected = true;
                    // Queries at once rather than waiting 4 s for the first tick.
                    tmr_Query_Elapsed(this, null);
                }
                else
                {
                    Utils.WriteDebugOutput24(string.Format("{0} {1} calling tsi.Connect() ", Utils.__FUNCTION__(".ctor"), Utils.__LINE__()), true);
                    // The callback runs the query handler directly. tsiAlreadyConnected stays
                    // false here, so closing the dialog will disconnect.
                    tsi.Connect(null, () =>
                    {
                        tmr_Query_Elapsed(this, null);  // Send now instead of waiting for the timer
                    }
                    , false);
                }
                // The timer was already enabled above, and Start keeps it enabled.
                tmr_Query.Start();
                this.Text = string.Format("TSI ID:{0} IP:{1}", _tsi.InterfaceID, _tsi.IPAddress);
            }
        }

        /// <summary>
        /// Timer callbacks run on a pool thread. The UI methods called here marshal themselves onto
        /// the form's thread.
        /// </summary>
        private void tmr_UpdateClock_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_tsi != null)
            {
                // The step must equal tmr_UpdateClock.Interval (500 ms) so that the local copy
                // keeps pace between 4 s queries. Change both together.
                _tsi.IncrementClockTime(500);
                UpdateClock();
                UpdateClockOptions();
            }
        }

        /// <summary>
        /// Called by the timer and also directly, with a null ElapsedEventArgs, from the
        /// constructor and the Connect callback. Neither argument is read.
        /// </summary>
        private void tmr_Query_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_tsi != null)
            {
                // This only schedules the queries on the unit's scheduler. Nothing here waits for
                // the replies.
                _tsi.scheduler.ScheduleQueryTSIDate();
                _tsi.scheduler.ScheduleQueryTSITime();
                // The first call only sends the queries; the date and time replies have not
                // arrived yet. The edit fields are loaded on the next call instead, about 4 s
                // later.
                if (ranFirstQuery)
                    UpdateEditDateTimeFields();
                else
                    ranFirstQuery = true;
            }
        }

        /// <summary>
        /// Reads _tsi with no null check of its own; its only caller here checks it first.
        /// </summary>
        public void UpdateClockOptions()
        {
            // On a timer thread this posts itself to the form's thread and returns. The real work
            // runs on that second, UI-thread call.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(UpdateClockOptions));
                return;
            }
            else
            {
                // Loaded only once. Reloading on every 500 ms tick would overwrite what the
                // operator has changed.
                if (_tsi.ReceivedClockTimeFromTSI && !showedClockTimeSettings)
                {
                    // Copies the three time options from the unit into the checkboxes. These are
                    // the same three bits that GetTimeMode packs when sending.
                    syncTCPortBox.Checked = _tsi.TCSyncToInternalClock;
                    holdTimeBox.Checked = _tsi.TCHoldOnPortFault;
                    decodeDelayBox.Checked = _tsi.TCCompensateDecodeDelay;
                    showedClockTimeSettings = true;
                }

                if (_tsi.ReceivedClockDateFromTSI && !showedClockDateSettings)
                {
                    // A negative mode leaves the radios as they are, but the settings still count
                    // as shown.
                    if (_tsi.TCDateMode >= 0)
                    {
                        // Modes 0, 1 and 2 select the first, second and third radio. A value above
                        // 2 selects none of them.
                        if (_tsi.TCDateMode == 0)
                            dateRadio1.Checked = true;
                        else if (_tsi.TCDateMode == 1)
                            dateRadio2.Checked = true;
                        else if (_tsi.TCDateMode == 2)
                            dateRadio3.Checked = true;
                    }
                    showedClockDateSettings = true;
                }
            }
        }

        private void frmTCRSetup_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fills both pickers once, from the unit's clock if it is synced or from local time if
        /// not. Whichever branch runs first decides the values for the rest of the dialog.
        /// </summary>
        private void UpdateEditDateTimeFields()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(UpdateEditDateTimeFields));
                return;
            }
            else
            {
                if (_tsi != null)
                {
                    if (_tsi.ClockInSync)
                    {
                        // Filled only once, so later ticks do not overwrite the operator's edits.
                        if (!showedEditClockUpdate)
                        {
                            // Both pickers get the same DateTime. One shows its date part and the
                            // other its time part.
                            datePicker.Value = timePicker.Value = _tsi.ClockTime.GetTime();
                            showedEditClockUpdate = true;
                        }
                    }
                    else
                    {
                        if (!showedEditClockUpdate)
                        {
                            // With no synced clock from the unit, this falls back to this
                            // computer's local time.
                            datePicker.Value = timePicker.Value = DateTime.Now;
                            showedEditClockUpdate = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every 500 ms tick, refreshing the current date and time boxes and the sync
        /// indicator.
        /// </summary>
        private void UpdateClock()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(UpdateClock));
                return;
            }
            else
            {
                if (_tsi != null)
                {
                    if (_tsi.ClockInSync)
                    {
                        // Before the first query, this loads the edit fields on the first synced
                        // tick only. After it, the call is made on every synced tick, but the
                        // loader's own flag turns later calls into no-ops.
                        if (ranFirstQuery || !showedClockUpdate)
                        {
                            UpdateEditDateTimeFields();
                        }
                        if (!showedClockUpdate)
                            showedClockUpdate = true;

                        // The date box uses the current culture's short date format, and the time
                        // box uses ClockTime's own ToString.
                        currentDateBox.Text = _tsi.ClockTime.GetTime().ToShortDateString();
                        currentTimeBox.Text = _tsi.ClockTime.ToString();

                        syncIndicator.Image = global::TallyConsoleApplication.Properties.Resources.small_green_circle;
                    }
                    else
                    {
                        // When not synced, the display keeps its old text unless the socket is
                        // down or the first query has run.
                        if ((_tsi.TSISocket != null && !_tsi.TSISocket.IsConnected()) || ranFirstQuery)
                        {
                            currentDateBox.Text = _tsi.ClockTime.GetTime().ToShortDateString();
                            currentTimeBox.Text = _tsi.ClockTime.ToString();
                        }

                        syncIndicator.Image = global::TallyConsoleApplication.Properties.Resources.small_grey_circle;
                    }
                }
            }
        }

        private void frmTCRSetup_Shown(object sender, EventArgs e)
        {
            tmr_UpdateClock.Start();
        }

        /// <summary>
        /// Both timers stop first, before the connection is dropped.
        /// </summary>
        private void frmTCRSetup_FormClosing(object sender, FormClosingEventArgs e)
        {
            tmr_UpdateClock.Stop();
            tmr_Query.Stop();

            if (_tsi != null)
            {
                // The connection is closed only if this dialog opened it.
                if (!tsiAlreadyConnected)
                    _tsi.Disconnect(Utils.__FUNCTION__("frmTCRSetup_FormClosing"), Utils.__LINE__());
            }
        }

        private void dateLabel_Click(object sender, EventArgs e)
        {
            MonthCalendar mc = new MonthCalendar();
            mc.Location = Control.MousePosition;
            mc.Show();
        }

        /// <summary>
        /// The result ranges from 0 to 7 and is sent as the time mode with both kinds of set
        /// command.
        /// </summary>
        private int GetTimeMode()
        {
            int temp = 0;
            // Bit 0 is sync, bit 1 is hold and bit 2 is decode delay. For example, sync and decode
            // delay checked gives 1 | 4 = 5.
            temp |= syncTCPortBox.Checked ? 1 << 0 : 0;
            temp |= holdTimeBox.Checked ? 1 << 1 : 0;
            temp |= decodeDelayBox.Checked ? 1 << 2 : 0;
            return temp;
        }

        /// <summary>
        /// The inverse of the TCDateMode mapping in UpdateClockOptions: the first, second and third
        /// radio give 0, 1 and 2.
        /// </summary>
        private int GetDateMode()
        {
            if (dateRadio1.Checked)
                return 0;
            else if (dateRadio2.Checked)
                return 1;
            else if (dateRadio3.Checked)
                return 2;
            // With no radio checked, this returns 0, the same as the first choice.
            return 0;
        }

        /// <summary>
        /// Without the date-and-time box, only the modes are sent. The date command gets just the
        /// date mode, and the time command gets the time mode plus the unit's frame rate.
        /// </summary>
        private void applyButton_Click(object sender, EventArgs e)
        {
            if (_tsi != null)
            {
                // The date-and-time path also sends both modes, so nothing more is needed here.
                if (includeDateTimeBox.Checked)
                {
                    this.applyDateTimeButton_Click(sender, e);
                    return;
                }
                else
                {
                    _tsi.scheduler.ScheduleSetTSIDate(GetDateMode());
                    _tsi.scheduler.ScheduleSetTSITime(GetTimeMode(), _tsi.ClockTime.FPS);
                }
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // OK always sends the edited date and time, whatever includeDateTimeBox shows.
            this.applyDateTimeButton_Click(sender, e);
            // Setting DialogResult closes a modal dialog, which then runs the FormClosing handler
            // and its disconnect logic.
            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Closes the dialog without sending anything. Any earlier Apply has already been
            // scheduled.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Sends the date mode with the picker's year, month and day. It then sends the time mode
        /// with the picker's hour, minute and second, a frame count and the frame rate.
        /// </summary>
        private void applyDateTimeButton_Click(object sender, EventArgs e)
        {
            if (_tsi != null)
            {
                // Stopping and starting again restarts the 4 s countdown from after the set
                // commands are scheduled.
                tmr_Query.Stop();
                _tsi.scheduler.ScheduleSetTSIDate(GetDateMode(), datePicker.Value.Year, datePicker.Value.Month, datePicker.Value.Day);
                // Uses the unit's current frame rate, so the frame count matches what the unit
                // expects.
                TCTime time = new TCTime(timePicker.Value, _tsi.ClockTime.FPS);
                // The sub-second part is sent as a frame count at the unit's frame rate.
                _tsi.scheduler.ScheduleSetTSITime(GetTimeMode(), timePicker.Value.Hour, timePicker.Value.Minute, timePicker.Value.Second, time.MillisecondsToFrames(time.Millisecond), _tsi.ClockTime.FPS);
                // Marks the local clock as unsynced, so the indicator turns grey after the new
                // time is sent.
                _tsi.ClockInSync = false;
                tmr_Query.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the options group and the clock group, then wires the button clicks and the Load,
        /// Shown and FormClosing handlers. The date picker shows month name, day and year, and the
        /// time picker uses up-down arrows.
        /// </summary>
        private void InitializeComponent()
        {
            this.syncTCPortBox = new System.Windows.Forms.CheckBox();
            this.decodeDelayBox = new System.Windows.Forms.CheckBox();
            this.holdTimeBox = new System.Windows.Forms.CheckBox();
            this.includeDateTimeBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.dateRadio1 = new System.Windows.Forms.RadioButton();
            this.dateRadio2 = new System.Windows.Forms.RadioButton();
            this.dateRadio3 = new System.Windows.Forms.RadioButton();
            this.applyButton = new Glass.GlassButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.syncIndicator = new Glass.GlassButton();
            this.currentTimeBox = new System.Windows.Forms.TextBox();
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.timePicker = new System.Windows.Forms.DateTimePicker();
            this.datePicker = new System.Windows.Forms.DateTimePicker();
            this.applyDateTimeButton = new Glass.GlassButton();
            this.currentDateBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // syncTCPortBox
            // 
            this.syncTCPortBox.AutoSize = true;
            this.syncTCPortBox.Font = new System.Drawing.Font("Arial", 9F);
            this.syncTCPortBox.ForeColor = System.Drawing.Color.White;
            this.syncTCPortBox.Location = new System.Drawing.Point(16, 21);
            this.syncTCPortBox.Name = "syncTCPortBox";
            this.syncTCPortBox.Size = new System.Drawing.Size(186, 19);
            this.syncTCPortBox.TabIndex = 0;
            this.syncTCPortBox.Text = "Synchronize to time code port";
            this.syncTCPortBox.UseVisualStyleBackColor = true;
            // 
            // decodeDelayBox
            // 
            this.decodeDelayBox.AutoSize = true;
            this.decodeDelayBox.Font = new System.Drawing.Font("Arial", 9F);
            this.decodeDelayBox.ForeColor = System.Drawing.Color.White;
            this.decodeDelayBox.Location = new System.Drawing.Point(16, 44);
            this.decodeDelayBox.Name = "decodeDelayBox";
            this.decodeDelayBox.Size = new System.Drawing.Size(201, 19);
            this.decodeDelayBox.TabIndex = 1;
            this.decodeDelayBox.Text = "Compensate for decoding delay";
            this.decodeDelayBox.UseVisualStyleBackColor = true;
            // 
            // holdTimeBox
            // 
            this.holdTimeBox.AutoSize = true;
            this.holdTimeBox.Font = new System.Drawing.Font("Arial", 9F);
            this.holdTimeBox.ForeColor = System.Drawing.Color.White;
            this.holdTimeBox.Location = new System.Drawing.Point(16, 67);
            this.holdTimeBox.Name = "holdTimeBox";
            this.holdTimeBox.Size = new System.Drawing.Size(122, 19);
            this.holdTimeBox.TabIndex = 2;
            this.holdTimeBox.Text = "Hold time on fault";
            this.holdTimeBox.UseVisualStyleBackColor = true;
            // 
            // includeDateTimeBox
            // 
            this.includeDateTimeBox.AutoSize = true;
            this.includeDateTimeBox.Font = new System.Drawing.Font("Arial", 9F);
            this.includeDateTimeBox.ForeColor = System.Drawing.Color.White;
            this.includeDateTimeBox.Location = new System.Drawing.Point(16, 214);
            this.includeDateTimeBox.Name = "includeDateTimeBox";
            this.includeDateTimeBox.Size = new System.Drawing.Size(181, 19);
            this.includeDateTimeBox.TabIndex = 3;
            this.includeDateTimeBox.Text = "Include edited date and time";
            this.includeDateTimeBox.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9F);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(13, 107);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 15);
            this.label1.TabIndex = 4;
            this.label1.Text = "Date Follows:";
            // 
            // dateRadio1
            // 
            this.dateRadio1.AutoSize = true;
            this.dateRadio1.Font = new System.Drawing.Font("Arial", 9F);
            this.dateRadio1.ForeColor = System.Drawing.Color.White;
            this.dateRadio1.Location = new System.Drawing.Point(35, 123);
            this.dateRadio1.Name = "dateRadio1";
            this.dateRadio1.Size = new System.Drawing.Size(86, 19);
            this.dateRadio1.TabIndex = 5;
            this.dateRadio1.TabStop = true;
            this.dateRadio1.Text = "Local clock";
            this.dateRadio1.UseVisualStyleBackColor = true;
            // 
            // dateRadio2
            // 
            this.dateRadio2.AutoSize = true;
            this.dateRadio2.Font = new System.Drawing.Font("Arial", 9F);
            this.dateRadio2.ForeColor = System.Drawing.Color.White;
            this.dateRadio2.Location = new System.Drawing.Point(35, 146);
            this.dateRadio2.Name = "dateRadio2";
            this.dateRadio2.Size = new System.Drawing.Size(136, 19);
            this.dateRadio2.TabIndex = 6;
            this.dateRadio2.TabStop = true;
            this.dateRadio2.Text = "Leitch encoded date";
            this.dateRadio2.UseVisualStyleBackColor = true;
            // 
            // dateRadio3
            // 
            this.dateRadio3.AutoSize = true;
            this.dateRadio3.Font = new System.Drawing.Font("Arial", 9F);
            this.dateRadio3.ForeColor = System.Drawing.Color.White;
            this.dateRadio3.Location = new System.Drawing.Point(35, 169);
            this.dateRadio3.Name = "dateRadio3";
            this.dateRadio3.Size = new System.Drawing.Size(146, 19);
            this.dateRadio3.TabIndex = 7;
            this.dateRadio3.TabStop = true;
            this.dateRadio3.Text = "SMPTE  encoded date";
            this.dateRadio3.UseVisualStyleBackColor = true;
            // 
            // applyButton
            // 
            this.applyButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.applyButton.Font = new System.Drawing.Font("Arial", 9F);
            this.applyButton.Location = new System.Drawing.Point(80, 263);
            this.applyButton.Name = "applyButton";
            this.applyButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.applyButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.applyButton.ShowInnerBorder = false;
            this.applyButton.Size = new System.Drawing.Size(117, 23);
            this.applyButton.TabIndex = 8;
            this.applyButton.Text = "Apply Settings";
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.syncTCPortBox);
            this.groupBox1.Controls.Add(this.applyButton);
            this.groupBox1.Controls.Add(this.decodeDelayBox);
            this.groupBox1.Controls.Add(this.dateRadio3);
            this.groupBox1.Controls.Add(this.holdTimeBox);
            this.groupBox1.Controls.Add(this.dateRadio2);
            this.groupBox1.Controls.Add(this.includeDateTimeBox);
            this.groupBox1.Controls.Add(this.dateRadio1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(20, 46);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(290, 310);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            // 
            // syncIndicator
            // 
            this.syncIndicator.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.syncIndicator.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.syncIndicator.ForeColor = System.Drawing.Color.Black;
            this.syncIndicator.Image = global::TallyConsoleApplication.Properties.Resources.small_grey_circle;
            this.syncIndicator.InnerBorderColor = System.Drawing.Color.Gainsboro;
            this.syncIndicator.Location = new System.Drawing.Point(224, 57);
            this.syncIndicator.Name = "syncIndicator";
            this.syncIndicator.OuterBorderColor = System.Drawing.Color.Gray;
            this.syncIndicator.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.syncIndicator.ShowInnerBorder = false;
            this.syncIndicator.Size = new System.Drawing.Size(33, 33);
            this.syncIndicator.TabIndex = 16;
            this.syncIndicator.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // currentTimeBox
            // 
            this.currentTimeBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.currentTimeBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.currentTimeBox.Enabled = false;
            this.currentTimeBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.currentTimeBox.ForeColor = System.Drawing.Color.White;
            this.currentTimeBox.Location = new System.Drawing.Point(16, 90);
            this.currentTimeBox.Name = "currentTimeBox";
            this.currentTimeBox.Size = new System.Drawing.Size(181, 22);
            this.currentTimeBox.TabIndex = 20;
            // 
            // OKButton
            // 
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(225, 393);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 21;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(316, 393);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 22;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.timePicker);
            this.groupBox2.Controls.Add(this.datePicker);
            this.groupBox2.Controls.Add(this.applyDateTimeButton);
            this.groupBox2.Controls.Add(this.currentDateBox);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.syncIndicator);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.currentTimeBox);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(320, 46);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(290, 310);
            this.groupBox2.TabIndex = 23;
            this.groupBox2.TabStop = false;
            // 
            // timePicker
            // 
            this.timePicker.CalendarForeColor = System.Drawing.Color.White;
            this.timePicker.CalendarMonthBackground = System.Drawing.Color.FromArgb(42, 42, 42);
            this.timePicker.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.timePicker.Location = new System.Drawing.Point(16, 215);
            this.timePicker.Name = "timePicker";
            this.timePicker.ShowUpDown = true;
            this.timePicker.Size = new System.Drawing.Size(181, 22);
            this.timePicker.TabIndex = 25;
            // 
            // datePicker
            // 
            this.datePicker.CalendarForeColor = System.Drawing.Color.White;
            this.datePicker.CalendarMonthBackground = System.Drawing.Color.FromArgb(42, 42, 42);
            this.datePicker.CustomFormat = "MMMM dd, yyyy";
            this.datePicker.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.datePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.datePicker.Location = new System.Drawing.Point(16, 162);
            this.datePicker.Name = "datePicker";
            this.datePicker.Size = new System.Drawing.Size(181, 22);
            this.datePicker.TabIndex = 24;
            // 
            // applyDateTimeButton
            // 
            this.applyDateTimeButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.applyDateTimeButton.Font = new System.Drawing.Font("Arial", 9F);
            this.applyDateTimeButton.Location = new System.Drawing.Point(72, 263);
            this.applyDateTimeButton.Name = "applyDateTimeButton";
            this.applyDateTimeButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.applyDateTimeButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.applyDateTimeButton.ShowInnerBorder = false;
            this.applyDateTimeButton.Size = new System.Drawing.Size(146, 23);
            this.applyDateTimeButton.TabIndex = 23;
            this.applyDateTimeButton.Text = "Apply Date and Time";
            this.applyDateTimeButton.Click += new System.EventHandler(this.applyDateTimeButton_Click);
            // 
            // currentDateBox
            // 
            this.currentDateBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.currentDateBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.currentDateBox.Enabled = false;
            this.currentDateBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.currentDateBox.ForeColor = System.Drawing.Color.White;
            this.currentDateBox.Location = new System.Drawing.Point(16, 39);
            this.currentDateBox.Name = "currentDateBox";
            this.currentDateBox.Size = new System.Drawing.Size(181, 22);
            this.currentDateBox.TabIndex = 22;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Arial", 9F);
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Location = new System.Drawing.Point(13, 21);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(101, 15);
            this.label5.TabIndex = 21;
            this.label5.Text = "Current TSI Date:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Arial", 9F);
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(13, 71);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(103, 15);
            this.label4.TabIndex = 4;
            this.label4.Text = "Current TSI Time:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Arial", 9F);
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(13, 146);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 15);
            this.label3.TabIndex = 2;
            this.label3.Text = "Edit Date:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 9F);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(13, 199);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 15);
            this.label2.TabIndex = 0;
            this.label2.Text = "Edit Time:";
            // 
            // frmTCRSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.ClientSize = new System.Drawing.Size(631, 435);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.groupBox1);
            this.Name = "frmTCRSetup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TCR Port Setup";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmTCRSetup_FormClosing);
            this.Load += new System.EventHandler(this.frmTCRSetup_Load);
            this.Shown += new System.EventHandler(this.frmTCRSetup_Shown);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

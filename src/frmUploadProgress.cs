/*
 * Shows one grid row per TSI system receiving a configuration upload, and polls each system's
 * message sender on a background thread until no upload is still running. Rows are added with
 * AddTSIUploadEntry. The Shown event sets formIsOpen and starts the monitoring thread, which reads
 * _tsiEntries directly and pushes each row's state and percent through UpdateUploadStatus; that
 * method marshals onto the UI thread with BeginInvoke. When polling ends, the thread either closes
 * the form itself or enables the Close button so the user can read the outcome. The per-row Cancel
 * button and Cancel All stop a backup or cancel a send on the chosen systems.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class frmUploadProgress : ShadedForm
    {
        /// <summary>
        /// Carries the form into the static thread method, because Thread.Start passes a single
        /// object parameter.
        /// </summary>
        public struct UploadThreadParams
        {
            public frmUploadProgress uploadProgressForm;
        }

        public bool stopMonitoring = false;
        public frmUploadProgress.UploadThreadParams uploadThreadParams;
        /// <summary>
        /// Gates UpdateUploadStatus: it is set true in the Shown handler and false in CloseForm, so
        /// status pushes made outside that window are dropped.
        /// </summary>
        public bool formIsOpen = false;

        /// <summary>
        /// Grid data source; list index i is the grid row index, which UpdateUploadStatus relies on
        /// when the thread passes i back.
        /// </summary>
        public BindingList<TSIUploadEntry> _tsiEntries = new BindingList<TSIUploadEntry>();
        private Thread t_Monitoring;

        public frmUploadProgress()
        {
            InitializeComponent();
            SizeGripStyle = SizeGripStyle.Show;
            MaximizeBox = true;
            MinimizeBox = false;

            // Set up the DataGridView.
            uploadDataGridView.AutoGenerateColumns = false;

            // Binding is by column position, matching the AddRange order in InitializeComponent;
            // the fourth column is the Cancel button and has no property.
            uploadDataGridView.Columns[0].DataPropertyName = "TSIName";
            uploadDataGridView.Columns[1].DataPropertyName = "ProgressStateString";            
            uploadDataGridView.Columns[2].DataPropertyName = "PercentCompleted";
            
            uploadDataGridView.DataSource = _tsiEntries;

            // The struct holds only this reference, so the copy boxed by Thread.Start still points
            // at this form.
            uploadThreadParams.uploadProgressForm = this;
        }
        /// <summary>
        /// New rows start at NONE and 0% until the monitoring thread reports real values.
        /// </summary>
        public void AddTSIUploadEntry(TSISystem tsi)
        {
            TSIUploadEntry tsiUploadEntry = new TSIUploadEntry();
            tsiUploadEntry.TSISystem = tsi;
            tsiUploadEntry.ProgressState = ProgressState.NONE;
            tsiUploadEntry.PercentCompleted = 0;

            _tsiEntries.Add(tsiUploadEntry);
        }

        private void StartMonitoring()
        {
            // A new thread is created each time; the only caller shown is the Shown handler.
            t_Monitoring = new Thread(UploadMonitoringThread);
            t_Monitoring.Start(uploadThreadParams);
        }

        /// <summary>
        /// Runs off the UI thread and touches the form only through the marshalling methods below,
        /// apart from reading _tsiEntries.
        /// </summary>
        public static void UploadMonitoringThread(Object param)
        {
            bool finished = false;
            bool closeForm = false;
            bool errorOccurred = false;
            frmUploadProgress.UploadThreadParams uploadThParams = (frmUploadProgress.UploadThreadParams)param;

            Trace.TraceEvent("Enter upload monitoring thread");

            while (finished == false)
            {
                // Each pass assumes everything is done; any entry still running or still
                // connecting clears the flag to force another pass.
                finished = true;
                // Reset every pass, so only the outcomes seen on the final pass decide how the
                // form ends.
                closeForm = false;
                errorOccurred = false;

                ProgressState progress;
                int percent;

                for (int i = 0; i < uploadThParams.uploadProgressForm._tsiEntries.Count; i++)
                {
                    TSIUploadEntry entry = uploadThParams.uploadProgressForm._tsiEntries[i];
                    progress = entry.TSISystem.scheduler.GetInitObject(null).messageSender.progressState;
                    percent = entry.TSISystem.scheduler.GetInitObject(null).messageSender.progressPercent;

                    if (entry.TSISystem.TSISocket != null)
                    {
                        if (entry.TSISystem.TSISocket.IsConnected())
                        {
                            // COMPLETED and the four failure states count as settled; any other
                            // state, NONE included, keeps the loop polling.
                            switch (progress)
                            {
                                case ProgressState.COMPLETED:
                                    break;
                                case ProgressState.CANCELLED:
                                case ProgressState.CONNECT_TIMEOUT:
                                case ProgressState.CONNECT_REGISTER_TIMEOUT:
                                case ProgressState.BACKUP_FAILED:
                                    errorOccurred = true;
                                    break;
                                default:
                                    finished = false;
                                    break;
                            }

                            // Row i gets the sender's own state and percent, for example
                            // BACKUP_IN_PROGRESS at 40.
                            uploadThParams.uploadProgressForm.UpdateUploadStatus(i, progress, percent);
                        }
                        else if (entry.TSISystem.TSISocket.IsConnecting())
                        {
                            // While the socket is still connecting, the row shows CONNECT_TSI at
                            // 0% regardless of the sender's percent.
                            finished = false;
                            uploadThParams.uploadProgressForm.UpdateUploadStatus(i, ProgressState.CONNECT_TSI, 0);
                        }
                        else
                        {
                            // A dropped connection counts as settled but blocks the automatic
                            // close; the row keeps the last reported percent.
                            closeForm = true;
                            uploadThParams.uploadProgressForm.UpdateUploadStatus(i, ProgressState.DISCONNECTED, percent);
                        }
                    }
                    else
                    {
                        closeForm = true;
                        uploadThParams.uploadProgressForm.UpdateUploadStatus(i, ProgressState.DISCONNECTED, percent);
                    }
                }
                
                // Example: two rows, one COMPLETED and one BACKUP_FAILED: finished stays true and
                // errorOccurred is true, so the loop exits and the Close button is enabled
                // instead.
                if (finished == true)
                    break;

                // Polls every 50 ms.
                Thread.Sleep(50);
            }

            Trace.TraceEvent("Upload monitoring thread finished");

            // The form closes itself only when, on the last pass, every row had a connected socket
            // and a COMPLETED state.
            if (!closeForm && (!errorOccurred))
                uploadThParams.uploadProgressForm.CloseForm();
            else
                uploadThParams.uploadProgressForm.EnableCloseButton();
        }

        private delegate void UpdateUploadStatusDelegate(int index, ProgressState progress, int percent);
        /// <summary>
        /// If marshalling is needed, the same call is queued on this form with BeginInvoke and
        /// returns without waiting; on the UI thread it writes the entry and repaints. Any
        /// exception, such as an index past the list end, is swallowed.
        /// </summary>
        public void UpdateUploadStatus(int index, ProgressState progress, int percent)
        {
            try
            {
                if(formIsOpen)
                {

                    if (frmTallySystem.mainFormControl.InvokeRequired)
                        this.BeginInvoke(new UpdateUploadStatusDelegate(UpdateUploadStatus), new Object[] { index, progress, percent });
                    else
                    {
                        // Skips the write and repaint when nothing changed, which is the common
                        // case during 50 ms polling.
                        if (_tsiEntries[index].ProgressState != progress || _tsiEntries[index].PercentCompleted != percent)
                        {
                            _tsiEntries[index].ProgressState = progress;
                            _tsiEntries[index].PercentCompleted = percent;

                            uploadDataGridView.Invalidate();
                        }
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// formIsOpen is cleared before Close so updates still queued from the thread become
        /// no-ops.
        /// </summary>
        public void CloseForm()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
                this.BeginInvoke(new MethodInvoker(CloseForm));
            else
            {
                formIsOpen = false;
                this.Close();
            }
        }

        /// <summary>
        /// The Close button starts disabled in InitializeComponent and is enabled only here.
        /// </summary>
        public void EnableCloseButton()
        {

            if (frmTallySystem.mainFormControl.InvokeRequired)
                this.BeginInvoke(new MethodInvoker(EnableCloseButton));
            else
                this.CloseUploadStatusButton.Enabled = true;
        }

        /// <summary>
        /// Monitoring starts only once the form is displayed, so BeginInvoke calls from the thread
        /// have a window handle to post to.
        /// </summary>
        private void frmUploadProgress_Shown(object sender, EventArgs e)
        {
            formIsOpen = true;
            StartMonitoring();
        }

        private void CloseUploadStatusButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void uploadDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only clicks in the Cancel button column act; other cells are ignored.
            if (e.ColumnIndex == CancelButtonColumn.Index)
            {
                BindingList<TSIUploadEntry> data = (BindingList<TSIUploadEntry>)uploadDataGridView.DataSource;
                if (e.RowIndex < data.Count)
                {
                    TSIUploadEntry entry = data[e.RowIndex];
                    if (entry.TSISystem.TSISocket != null)
                    {
                        if (entry.TSISystem.TSISocket.IsConnected())
                        {
                            // A connected socket that has not logged in is simply disconnected;
                            // the monitoring thread then reports the row as DISCONNECTED.
                            if (!entry.TSISystem.TSISocket.IsLoggedIn())
                            {
                                entry.TSISystem.Disconnect(Utils.__FUNCTION__("uploadDataGridView_CellContentClick"), Utils.__LINE__());
                                return;
                            }

                            ProgressState progressState = entry.TSISystem.scheduler.GetInitObject(null).messageSender.progressState;
                            // A backup in progress is stopped; otherwise a send is cancelled only
                            // if the sender flags one as active, and any other state is left
                            // alone.
                            if((progressState == ProgressState.BACKUP_CONNECT)||(progressState == ProgressState.BACKUP_IN_PROGRESS))
                            {
                                Trace.LogError("Cancelling backup operation for TSI: " + entry.TSISystem.Name + " (" + entry.TSISystem.IPAddress + ":" + entry.TSISystem.TSISocket.ConnectionPort.ToString() + ")");
                                entry.TSISystem.StopBackupProcess();
                            }
                            else if(entry.TSISystem.scheduler.GetInitObject(null).messageSender.sendTSIConfiguration)
                            {
                                Trace.LogError("Cancelling send operation for TSI: " + entry.TSISystem.Name + " (" + entry.TSISystem.IPAddress + ":" + entry.TSISystem.TSISocket.ConnectionPort.ToString() + ")");
                                entry.TSISystem.scheduler.GetInitObject(null).messageSender.Cancel();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the per-row Cancel, this continues after disconnecting an unlogged socket, and
        /// for every row with a socket it cancels the send whenever no backup is running, without
        /// checking whether a send is active.
        /// </summary>
        private void CancelAllUploadButton_Click(object sender, EventArgs e)
        {
            BindingList<TSIUploadEntry> data = (BindingList<TSIUploadEntry>)uploadDataGridView.DataSource;
            for (int i = 0; i < data.Count; i++)
            {
                TSIUploadEntry entry = data[i];
                if (entry.TSISystem.TSISocket != null)
                {
                    if (entry.TSISystem.TSISocket.IsConnected())
                    {
                        if (!entry.TSISystem.TSISocket.IsLoggedIn())
                        {
                            entry.TSISystem.Disconnect(Utils.__FUNCTION__("CancelAllUploadButton_Click"), Utils.__LINE__());
                        }
                    }

                    ProgressState progressState = entry.TSISystem.scheduler.GetInitObject(null).messageSender.progressState;
                    if ((progressState == ProgressState.BACKUP_CONNECT) || (progressState == ProgressState.BACKUP_IN_PROGRESS))
                    {
                        Trace.LogError("Cancelling backup operation for TSI: " + entry.TSISystem.Name + " (" + entry.TSISystem.IPAddress + ":" + entry.TSISystem.TSISocket.ConnectionPort.ToString() + ")");
                        entry.TSISystem.StopBackupProcess();
                    }
                    else
                    {
                        Trace.LogError("Cancelling send operation for TSI: " + entry.TSISystem.Name + " (" + entry.TSISystem.IPAddress + ":" + entry.TSISystem.TSISocket.ConnectionPort.ToString() + ")");
                        entry.TSISystem.scheduler.GetInitObject(null).messageSender.Cancel();
                    }
                }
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
        /// Column order in AddRange fixes the indices bound in the constructor; the Close button
        /// starts disabled here.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            this.uploadDataGridView = new System.Windows.Forms.DataGridView();
            this.TSINameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ProgressStateColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PercentColumn = new TallyConsoleApplication.DataGridViewProgressColumn();
            this.CancelButtonColumn = new System.Windows.Forms.DataGridViewButtonColumn();
            this.dataGridViewProgressColumn1 = new TallyConsoleApplication.DataGridViewProgressColumn();
            this.CloseUploadStatusButton = new Glass.GlassButton();
            this.CancelAllUploadButton = new Glass.GlassButton();
            ((System.ComponentModel.ISupportInitialize)(this.uploadDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // uploadDataGridView
            // 
            this.uploadDataGridView.AllowUserToAddRows = false;
            this.uploadDataGridView.AllowUserToDeleteRows = false;
            this.uploadDataGridView.AllowUserToResizeRows = false;
            this.uploadDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uploadDataGridView.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.uploadDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(63)))), ((int)(((byte)(72)))));
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.uploadDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.uploadDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uploadDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TSINameColumn,
            this.ProgressStateColumn,
            this.PercentColumn,
            this.CancelButtonColumn});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(38)))), ((int)(((byte)(43)))));
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(162)))), ((int)(((byte)(225)))));
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uploadDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.uploadDataGridView.EnableHeadersVisualStyles = false;
            this.uploadDataGridView.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.uploadDataGridView.Location = new System.Drawing.Point(30, 61);
            this.uploadDataGridView.MultiSelect = false;
            this.uploadDataGridView.Name = "uploadDataGridView";
            this.uploadDataGridView.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.uploadDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.uploadDataGridView.RowHeadersVisible = false;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(72)))), ((int)(((byte)(72)))), ((int)(((byte)(72)))));
            dataGridViewCellStyle4.ForeColor = System.Drawing.Color.Gainsboro;
            this.uploadDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.uploadDataGridView.RowTemplate.Height = 18;
            this.uploadDataGridView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.uploadDataGridView.Size = new System.Drawing.Size(473, 114);
            this.uploadDataGridView.TabIndex = 0;
            this.uploadDataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.uploadDataGridView_CellContentClick);
            // 
            // TSINameColumn
            // 
            this.TSINameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.TSINameColumn.HeaderText = "TSI System";
            this.TSINameColumn.Name = "TSINameColumn";
            this.TSINameColumn.ReadOnly = true;
            this.TSINameColumn.Width = 120;
            // 
            // ProgressStateColumn
            // 
            this.ProgressStateColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.ProgressStateColumn.HeaderText = "Progress State";
            this.ProgressStateColumn.Name = "ProgressStateColumn";
            this.ProgressStateColumn.ReadOnly = true;
            this.ProgressStateColumn.Width = 120;
            // 
            // PercentColumn
            // 
            this.PercentColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PercentColumn.HeaderText = "Percent Completed";
            this.PercentColumn.Name = "PercentColumn";
            this.PercentColumn.ReadOnly = true;
            // 
            // CancelButtonColumn
            // 
            this.CancelButtonColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.CancelButtonColumn.HeaderText = "";
            this.CancelButtonColumn.Name = "CancelButtonColumn";
            this.CancelButtonColumn.ReadOnly = true;
            this.CancelButtonColumn.Text = "Cancel";
            this.CancelButtonColumn.UseColumnTextForButtonValue = true;
            this.CancelButtonColumn.Width = 75;
            // 
            // dataGridViewProgressColumn1
            // 
            this.dataGridViewProgressColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewProgressColumn1.HeaderText = "Percent Completed";
            this.dataGridViewProgressColumn1.Name = "dataGridViewProgressColumn1";
            this.dataGridViewProgressColumn1.Width = 200;
            // 
            // CloseUploadStatusButton
            // 
            this.CloseUploadStatusButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.CloseUploadStatusButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CloseUploadStatusButton.Enabled = false;
            this.CloseUploadStatusButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CloseUploadStatusButton.Location = new System.Drawing.Point(222, 242);
            this.CloseUploadStatusButton.Name = "CloseUploadStatusButton";
            this.CloseUploadStatusButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.CloseUploadStatusButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CloseUploadStatusButton.ShowInnerBorder = false;
            this.CloseUploadStatusButton.Size = new System.Drawing.Size(85, 30);
            this.CloseUploadStatusButton.TabIndex = 1;
            this.CloseUploadStatusButton.Text = "&Close";
            this.CloseUploadStatusButton.Click += new System.EventHandler(this.CloseUploadStatusButton_Click);
            // 
            // CancelAllUploadButton
            // 
            this.CancelAllUploadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CancelAllUploadButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CancelAllUploadButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CancelAllUploadButton.Location = new System.Drawing.Point(30, 181);
            this.CancelAllUploadButton.Name = "CancelAllUploadButton";
            this.CancelAllUploadButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.CancelAllUploadButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CancelAllUploadButton.ShowInnerBorder = false;
            this.CancelAllUploadButton.Size = new System.Drawing.Size(91, 30);
            this.CancelAllUploadButton.TabIndex = 2;
            this.CancelAllUploadButton.Text = "Cancel &All";
            this.CancelAllUploadButton.Click += new System.EventHandler(this.CancelAllUploadButton_Click);
            // 
            // frmUploadProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.ClientSize = new System.Drawing.Size(535, 284);
            this.ControlBox = false;
            this.Controls.Add(this.CancelAllUploadButton);
            this.Controls.Add(this.CloseUploadStatusButton);
            this.Controls.Add(this.uploadDataGridView);
            this.MinimumSize = new System.Drawing.Size(0, 140);
            this.Name = "frmUploadProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TSI Configuration Upload Status";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(74)))), ((int)(((byte)(86)))));
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(74)))), ((int)(((byte)(86)))));
            this.Shown += new System.EventHandler(this.frmUploadProgress_Shown);
            this.Controls.SetChildIndex(this.uploadDataGridView, 0);
            this.Controls.SetChildIndex(this.CloseUploadStatusButton, 0);
            this.Controls.SetChildIndex(this.CancelAllUploadButton, 0);
            ((System.ComponentModel.ISupportInitialize)(this.uploadDataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private DataGridView uploadDataGridView;
        private DataGridViewProgressColumn dataGridViewProgressColumn1;
        private DataGridViewTextBoxColumn TSINameColumn;
        private DataGridViewTextBoxColumn ProgressStateColumn;
        private DataGridViewProgressColumn PercentColumn;
        private DataGridViewButtonColumn CancelButtonColumn;
        private Glass.GlassButton CancelAllUploadButton;
        private Glass.GlassButton CloseUploadStatusButton;
    }
}

/*
 * Shows upload progress for a list of TSI systems in a grid. When the work ends it either closes
 * itself or unlocks its Close button. Callers add rows with AddTSIUploadEntry. Shown sets
 * formIsOpen and starts a worker thread, which polls each row's socket and message-sender state
 * and sends the results through UpdateUploadStatus; that method moves onto the UI thread with
 * BeginInvoke. The worker ends when no row is still in progress, or when FormClosed sets
 * stopMonitoring and waits for it with Join. The per-row Cancel and Cancel All buttons stop
 * backups or sends on the TSI systems directly.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

namespace TallyConsoleApplication
{
    public class frmUploadProgress : ShadedForm
    {
        /// <summary>
        /// Matches UpdateUploadStatus so that method can repost itself through BeginInvoke with the
        /// same three arguments.
        /// </summary>
        private delegate void UpdateUploadStatusDelegate(int index, ProgressState progress, int percent);

        /// <summary>
        /// Passed to the worker as a boxed object. It carries only the form, which the static
        /// thread method needs to reach the rows and the UI methods.
        /// </summary>
        public struct UploadThreadParams
        {
            public frmUploadProgress uploadProgressForm;
        };

        /// <summary>
        /// Serves as the grid's data source. The worker thread reads rows from it by index, and the
        /// UI thread updates them.
        /// </summary>
        public BindingList<TSIUploadEntry> _tsiEntries = new BindingList<TSIUploadEntry>();
        /// <summary>
        /// Volatile because the UI thread sets it and the worker reads it at the start of each
        /// polling pass.
        /// </summary>
        public volatile bool stopMonitoring = false;
        public UploadThreadParams uploadThreadParams;
        /// <summary>
        /// Gates UpdateUploadStatus. It is true from Shown until FormClosed or CloseForm, so no
        /// updates are posted before the form is shown or after it closes.
        /// </summary>
        public bool formIsOpen = false;

        private DataGridView uploadDataGridView;
        private DataGridViewProgressColumn dataGridViewProgressColumn1;
        private System.ComponentModel.IContainer components = null;
        private Thread t_Monitoring = null;
        private Button CloseUploadStatusButton;
        private DataGridViewTextBoxColumn TSINameColumn;
        private DataGridViewTextBoxColumn ProgressStateColumn;
        private DataGridViewProgressColumn PercentColumn;
        private DataGridViewButtonColumn CancelButtonColumn;
        private Button CancelAllUploadButton;

        public frmUploadProgress()
        {
            InitializeComponent();

            this.SizeGripStyle = SizeGripStyle.Show;
            MaximizeBox = true;
            MinimizeBox = false;

            // With AutoGenerateColumns off, only the designer columns show. The first three bind
            // by index to entry properties, and column 3 holds the Cancel buttons.
            uploadDataGridView.AutoGenerateColumns = false;
            uploadDataGridView.Columns[0].DataPropertyName = "TSIName";
            uploadDataGridView.Columns[1].DataPropertyName = "ProgressStateString";
            uploadDataGridView.Columns[2].DataPropertyName = "PercentCompleted";
            uploadDataGridView.DataSource = _tsiEntries;

            uploadThreadParams.uploadProgressForm = this;
            this.FormClosed += new FormClosedEventHandler(frmUploadProgress_FormClosed);
        }

        /// <summary>
        /// Each row starts at NONE and 0%. The worker rereads Count on every pass, so rows added
        /// later are polled too.
        /// </summary>
        public void AddTSIUploadEntry(TSISystem tsi)
        {
            TSIUploadEntry entry = new TSIUploadEntry();

            entry.TSISystem = tsi;
            entry.ProgressState = ProgressState.NONE;
            entry.PercentCompleted = 0;

            _tsiEntries.Add(entry);
        }

        /// <summary>
        /// Runs from Shown. The thread is kept in t_Monitoring so that FormClosed can join it.
        /// </summary>
        private void StartMonitoring()
        {
            t_Monitoring = new Thread(UploadMonitoringThread);

            t_Monitoring.Start(this.uploadThreadParams);
        }

        /// <summary>
        /// Polls every 50 ms until no entry is still in progress or the form is closed, then closes the form if all
        /// uploads completed, or enables Close so the operator can read the failures.
        /// </summary>
        static public void UploadMonitoringThread(object param)
        {
            UploadThreadParams formParams = (UploadThreadParams)param;

            Trace.TraceEvent("Enter upload monitoring thread");

            bool transferErrorFound;
            bool transferCancelled;

            while (true)
            { 
                // A close from the UI thread ends the worker here without calling CloseForm or
                // EnableCloseButton.
                if (formParams.uploadProgressForm.stopMonitoring)
                {
                    return;
                }

                // shouldExit starts true and any row that is still busy clears it. Both flags are
                // reset each pass, so after the loop they describe only the final pass.
                bool shouldExit = true;
                transferErrorFound = false;
                transferCancelled = false;

                for (int i = 0; i < formParams.uploadProgressForm._tsiEntries.Count; i++)
                {
                    TSIUploadEntry entry = formParams.uploadProgressForm._tsiEntries[i];

                    ProgressState progress = entry.TSISystem.scheduler.GetInitObject(null).messageSender.progressState;
                    int percent = entry.TSISystem.scheduler.GetInitObject(null).messageSender.progressPercent;

                    //
                    // First check if the specified TSI is still connected.
                    // If it is not, we can assume the upload has completed or failed
                    //
                    if (entry.TSISystem.TSISocket != null)
                    {
                        // For a connected socket the sender's state decides. A cancel, timeout or
                        // backup failure marks the pass as cancelled, COMPLETED counts as done,
                        // and any other state keeps the loop polling.
                        if (entry.TSISystem.TSISocket.IsConnected())
                        {
                            switch (progress)
                            {
                                case ProgressState.CANCELLED:
                                case ProgressState.CONNECT_TIMEOUT:
                                case ProgressState.CONNECT_REGISTER_TIMEOUT:
                                case ProgressState.BACKUP_FAILED:

                                    transferCancelled = true;
                                    break;

                                case ProgressState.COMPLETED:

                                    break;

                                default:

                                    shouldExit = false;
                                    break;
                            }

                            formParams.uploadProgressForm.UpdateUploadStatus(i, progress, percent);
                        }
                        else if (entry.TSISystem.TSISocket.IsConnecting())
                        {
                            // A socket that is still connecting keeps the loop polling and shows
                            // CONNECT_TSI at 0%.
                            shouldExit = false;
                            formParams.uploadProgressForm.UpdateUploadStatus(i, ProgressState.CONNECT_TSI, 0);
                        }
                        else
                        {
                            // A socket that is neither connected nor connecting counts as a
                            // transfer error but does not keep the loop alive.
                            transferErrorFound = true;
                            formParams.uploadProgressForm.UpdateUploadStatus(i, ProgressState.DISCONNECTED, percent);
                        }
                    }
                    else
                    {
                        transferErrorFound = true;
                        formParams.uploadProgressForm.UpdateUploadStatus(i, ProgressState.DISCONNECTED, percent);
                    }
                }

                // Example: with two rows, one COMPLETED and one whose socket dropped, shouldExit
                // stays true and transferErrorFound is set. The loop ends and Close is enabled
                // instead of the form closing. An empty list exits on the first pass and closes
                // the form.
                if (shouldExit)
                {
                    break;
                }
                Thread.Sleep(50);
            }

            Trace.TraceEvent("Upload monitoring thread finished");

            if (!transferErrorFound && !transferCancelled)
            {
                formParams.uploadProgressForm.CloseForm();
            }
            else
            {
                formParams.uploadProgressForm.EnableCloseButton();
            }
        }
        
        /// <summary>
        /// Tests InvokeRequired on the main form. When it is true, the method reposts itself
        /// through this form's BeginInvoke and returns at once. Clearing formIsOpen before Close
        /// stops any further grid updates.
        /// </summary>
        public void CloseForm()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(CloseForm));
            }
            else
            {
                formIsOpen = false;
                this.Close();
            }
        }

        /// <summary>
        /// Uses the same marshalling as CloseForm. This is the only code that enables the Close
        /// button, which the designer creates disabled.
        /// </summary>
        public void EnableCloseButton()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(EnableCloseButton));
            }
            else
            {
                CloseUploadStatusButton.Enabled = true;
            }
        }


        public void UpdateUploadStatus(int index, ProgressState progress, int percent)
        {
            try
            {
                if (formIsOpen == true)
                {
                    if (frmTallySystem.mainFormControl.InvokeRequired)
                    {
                        this.BeginInvoke(new UpdateUploadStatusDelegate(UpdateUploadStatus), new object[] { index, progress, percent });

                    }
                    else
                    {
                        // Updates the row only when its state or percent has changed, then
                        // invalidates the grid so the progress cell repaints. An index out of
                        // range throws and is swallowed by the catch below.
                        if (_tsiEntries[index].ProgressState != progress ||
                            _tsiEntries[index].PercentCompleted != percent)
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
                // just here because during exiting form, there seems to be an issue with
                // asynchronous call on the uploadDataGridView.  Since nothing need to be
                // done past this point, just ignore the exception
            }
        }

        private void frmUploadProgress_Shown(object sender, EventArgs e)
        {
            // Must be set before the worker starts, because UpdateUploadStatus drops every update
            // while it is false.
            formIsOpen = true;

            StartMonitoring();
        }

        private void CloseUploadStatusButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void frmUploadProgress_FormClosed(object sender, FormClosedEventArgs e)
        {
            formIsOpen = false;
            // Setting the flag first lets the worker leave its loop so that Join can return. The
            // check on the current thread avoids a thread joining itself, which would block
            // forever.
            stopMonitoring = true;

            if (t_Monitoring != null && t_Monitoring != Thread.CurrentThread)
            {
                t_Monitoring.Join();
            }
        }

        /// <summary>
        /// Only clicks in the Cancel column act. A connected TSI that is not logged in is
        /// disconnected. One in BACKUP_CONNECT or BACKUP_IN_PROGRESS has its backup stopped.
        /// Otherwise a send is cancelled only while sendTSIConfiguration is set. A TSI without a
        /// connected socket is left alone.
        /// </summary>
        private void uploadDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
         {
              if ( e.ColumnIndex == CancelButtonColumn.Index )
              {
                   BindingList<TSIUploadEntry> uploadEntries = (BindingList<TSIUploadEntry>)uploadDataGridView.DataSource;

                   if ( e.RowIndex < uploadEntries.Count )
                   {
                       TSIUploadEntry entry = uploadEntries[e.RowIndex];

                       if (entry.TSISystem.TSISocket != null)
                       {
                           if (entry.TSISystem.TSISocket.IsConnected())
                           {
                               if (!entry.TSISystem.TSISocket.IsLoggedIn())
                               {
                                   entry.TSISystem.Disconnect(Utils.__FUNCTION__("uploadDataGridView_CellContentClick"), Utils.__LINE__(249));
                                   return;
                               }

                               ProgressState progress = entry.TSISystem.scheduler.GetInitObject(null).messageSender.progressState;

                               if ((progress == ProgressState.BACKUP_CONNECT) || (progress == ProgressState.BACKUP_IN_PROGRESS))
                               {
                                   Trace.LogError("Cancelling backup operation for TSI: " + entry.TSISystem.Name + " (" + entry.TSISystem.IPAddress + ":" + entry.TSISystem.TSISocket.ConnectionPort + ")");
                                   entry.TSISystem.StopBackupProcess();
                               }
                               else if (entry.TSISystem.scheduler.GetInitObject(null).messageSender.sendTSIConfiguration)
                               {
                                   Trace.LogError("Cancelling send operation for TSI: " + entry.TSISystem.Name + " (" + entry.TSISystem.IPAddress + ":" + entry.TSISystem.TSISocket.ConnectionPort + ")");
                                   entry.TSISystem.scheduler.GetInitObject(null).messageSender.Cancel();
                               }
                           }
                       }
                   }
              }
         }

        /// <summary>
        /// Every row with a socket, connected or not, reaches the cancel step, even right after
        /// being disconnected for not being logged in. Outside the two backup states the send is
        /// cancelled without checking sendTSIConfiguration. Rows with no socket are skipped.
        /// </summary>
        private void CancelAllUploadButton_Click(object sender, EventArgs e)
        {
            BindingList<TSIUploadEntry> uploadEntries = (BindingList<TSIUploadEntry>)uploadDataGridView.DataSource;

            for (int i = 0; i < uploadEntries.Count; i++)
            {
                TSIUploadEntry entry = uploadEntries[i];

                if ( entry.TSISystem.TSISocket != null)
                {
                    if (entry.TSISystem.TSISocket.IsConnected() &&
                        !entry.TSISystem.TSISocket.IsLoggedIn())
                    {
                        entry.TSISystem.Disconnect(Utils.__FUNCTION__("CancelAllUploadButton_Click"), Utils.__LINE__(291));
                    }
                
                    ProgressState progress = entry.TSISystem.scheduler.GetInitObject(null).messageSender.progressState;

                    if ((progress == ProgressState.BACKUP_CONNECT) || (progress == ProgressState.BACKUP_IN_PROGRESS))
                    {
                        Trace.LogError("Cancelling backup operation for TSI: " + entry.TSISystem.Name + " (" + entry.TSISystem.IPAddress + ":" + entry.TSISystem.TSISocket.ConnectionPort + ")");
                        entry.TSISystem.StopBackupProcess();
                    }
                    else
                    {
                        Trace.LogError("Cancelling send operation for TSI: " + entry.TSISystem.Name + " (" + entry.TSISystem.IPAddress + ":" + entry.TSISystem.TSISocket.ConnectionPort + ")");
                        entry.TSISystem.scheduler.GetInitObject(null).messageSender.Cancel();
                    }
                }
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.uploadDataGridView = new System.Windows.Forms.DataGridView();
            this.TSINameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ProgressStateColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PercentColumn = new DataGridViewProgressColumn();
            this.CancelButtonColumn = new System.Windows.Forms.DataGridViewButtonColumn();
            this.dataGridViewProgressColumn1 = new DataGridViewProgressColumn();
            this.CloseUploadStatusButton = new System.Windows.Forms.Button();
            this.CancelAllUploadButton = new System.Windows.Forms.Button();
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
            this.uploadDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.uploadDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uploadDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TSINameColumn,
            this.ProgressStateColumn,
            this.PercentColumn,
            this.CancelButtonColumn});
            this.uploadDataGridView.Location = new System.Drawing.Point(12, 43);
            this.uploadDataGridView.MultiSelect = false;
            this.uploadDataGridView.Name = "uploadDataGridView";
            this.uploadDataGridView.ReadOnly = true;
            this.uploadDataGridView.RowHeadersVisible = false;
            this.uploadDataGridView.RowTemplate.Height = 18;
            this.uploadDataGridView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.uploadDataGridView.Size = new System.Drawing.Size(501, 129);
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
            this.CloseUploadStatusButton.Enabled = false;
            this.CloseUploadStatusButton.Location = new System.Drawing.Point(223, 212);
            this.CloseUploadStatusButton.Name = "CloseUploadStatusButton";
            this.CloseUploadStatusButton.Size = new System.Drawing.Size(75, 22);
            this.CloseUploadStatusButton.TabIndex = 1;
            this.CloseUploadStatusButton.Text = "&Close";
            this.CloseUploadStatusButton.UseVisualStyleBackColor = true;
            this.CloseUploadStatusButton.Click += new System.EventHandler(this.CloseUploadStatusButton_Click);
            // 
            // CancelAllUploadButton
            // 
            this.CancelAllUploadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CancelAllUploadButton.Location = new System.Drawing.Point(12, 178);
            this.CancelAllUploadButton.Name = "CancelAllUploadButton";
            this.CancelAllUploadButton.Size = new System.Drawing.Size(91, 22);
            this.CancelAllUploadButton.TabIndex = 2;
            this.CancelAllUploadButton.Text = "Cancel &All";
            this.CancelAllUploadButton.UseVisualStyleBackColor = true;
            this.CancelAllUploadButton.Click += new System.EventHandler(this.CancelAllUploadButton_Click);
            // 
            // frmUploadProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(525, 246);
            this.Controls.Add(this.CancelAllUploadButton);
            this.Controls.Add(this.CloseUploadStatusButton);
            this.Controls.Add(this.uploadDataGridView);
            this.MinimumSize = new System.Drawing.Size(0, 140);
            this.Name = "frmUploadProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TSI Configuration Upload Status";
            this.Shown += new System.EventHandler(this.frmUploadProgress_Shown);
            this.Controls.SetChildIndex(this.uploadDataGridView, 0);
            this.Controls.SetChildIndex(this.CloseUploadStatusButton, 0);
            this.Controls.SetChildIndex(this.CancelAllUploadButton, 0);
            ((System.ComponentModel.ISupportInitialize)(this.uploadDataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}

/*
 * Shows a modal progress dialog for a transfer of known length and closes it once the reported
 * byte count reaches that length. A caller reports counts from any thread through
 * UpdateProgresBar, which moves the work onto the bar's thread. The first count below the length
 * starts a background thread that shows the dialog and polls the shared Uploaded and Running
 * fields. When the static enabled flag is false, the constructor and the methods return without
 * doing anything.
 */
namespace TallyConsoleApplication
{
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using TallyConsoleApplication;

    public partial class frmSSHProgressBar : Form
    {
        /// <summary>
        /// The signature matches UpdateProgresBarInvoked so that the update can be passed to
        /// Control.Invoke.
        /// </summary>
        private delegate void UpdateProgresBarDelegate (UInt64 uploaded);
        private Int64 Length;
        /// <summary>
        /// The last reported count, written by UpdateProgresBarInvoked and read by the polling loop
        /// in Task1.
        /// </summary>
        private Int64 Uploaded;
        /// <summary>
        /// Set once the monitor thread is started; it blocks a second start and tells the closing
        /// code whether a Close is still due.
        /// </summary>
        private Boolean Running;
        /// <summary>
        /// Static, so one switch covers every instance; when it is false, the form is never
        /// initialized.
        /// </summary>
        private static bool enabled;

        public frmSSHProgressBar (Int64 FileLength)
        {
            if (!frmSSHProgressBar.enabled)
            {
                return;
            }
            InitializeComponent ();
            Running = false;
            Length = FileLength;
            SSHProgressBar.Visible = true;
            // A scale of 1000 shows progress in tenths of a percent; the Minimum of 1 is the
            // reason for the clamp below.
            SSHProgressBar.Maximum = 1000;
            SSHProgressBar.Minimum = 1;
            SSHProgressBar.Value = 1;
            SSHProgressBar.Step = 1;
        }

        ~frmSSHProgressBar ()
        {
            if (!frmSSHProgressBar.enabled)
            {
                return;
            }

            Close ();
        }   // Destructor

        public void UpdateProgresBar (UInt64 uploaded)
        {
            if (!frmSSHProgressBar.enabled)
            {
                return;
            }

            // Control.Invoke runs the update on the thread that owns the bar and waits for it to
            // finish.
            if (SSHProgressBar.InvokeRequired)
            {
                UpdateProgresBarDelegate doit = new UpdateProgresBarDelegate (UpdateProgresBarInvoked);
                this.Invoke (doit, new object[] { uploaded });

                return;
            }

            UpdateProgresBarInvoked (uploaded);
        }   // UpdateProgressBar()

        public void UpdateProgresBarInvoked (UInt64 uploaded)
        {
            if (!frmSSHProgressBar.enabled)
            {
                return;
            }

            UInt64 LengthInt = (UInt64)Length;                                  // Keep the full 64-bit value

            // The multiply is done in UInt64 so that uploaded times 1000 cannot overflow uint. For
            // example, 250000 of 1000000 bytes gives 250.
            uint progress = (LengthInt == 0) ? 1 : (uint) (uploaded * (UInt64) SSHProgressBar.Maximum / LengthInt % (UInt64) SSHProgressBar.Maximum);
            // Minimum is 1, and a Value below Minimum throws, so a 0 is raised to 1; zero bytes
            // gives 0, and so does a full upload, since 1000 % 1000 is 0.
            progress = (progress == 0) ? 1 : progress;
            // Update the progress bar
            SSHProgressBar.Value = (int)progress;
            Uploaded = (long)uploaded;
            // The first report below Length starts the monitor. A report that already reaches
            // Length while nothing is running only sets the bar.
            if (Running == false)
            {
                if (Uploaded < Length)
                {           // If the progress bar is running, don't start a new one.  This may introduce phantom progress bars.
                    Running = true;
                    Thread TaskThread = new Thread (Task1);        // Start up a new thread to monitor the progress bar to close when done
                    TaskThread.IsBackground = true;
                    TaskThread.Start ();
                }
                return;
            }

            // While running, a report at or past Length closes the form and clears Running, so the
            // monitor skips its own Close.
            if (uploaded >= (UInt64)Length)
            {
                Close ();
                Running = false;
            }
        }   // UpdateProgressBarInvoked()

        /// <summary>
        /// Runs on the background thread started above, and marshals the modal ShowDialog onto the
        /// bar's thread when needed.
        /// </summary>
        private void Task1 ()
        {
            Running = true;
            try
            {
                if (SSHProgressBar.InvokeRequired)
                {
                    this.Invoke (new MethodInvoker (ShowProgressBar));
                }
                else
                {
                    ShowProgressBar ();
                }
                // Checks every 250 ms whether Uploaded has reached Length.
                while (Uploaded < Length)
                {
                    Thread.Sleep (250);
                };
                if (Running)
                {
                    Close ();
                }
                Running = false;
            }
            catch (Exception ex)
            {
                // On any exception, it logs the exception and still closes the form if it is
                // marked running.
                Trace.WriteException (ex);
                if (Running)
                {
                    Close ();
                }

                Running = false;
            }
        }   // Task1()

        private void ShowProgressBar ()
        {
            if (!frmSSHProgressBar.enabled)
            {
                return;
            }

            ShowDialog ();
        }   // ShowProgressBar()

        private void SSHProgressCancel (System.Object sender, System.EventArgs e)
        {
            if (!frmSSHProgressBar.enabled)
            {
                return;
            }

            // The button's DialogResult of Cancel also ends ShowDialog.
            Close ();                   // This might be the des ire of the progressbar module
        }   // SSHProgressCancel()
    }
}

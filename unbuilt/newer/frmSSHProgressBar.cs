/*
 * Shows a modal progress dialog for a transfer of known length, mapping byte counts onto a 1 to
 * 1000 bar. The first update below the total starts a worker thread that opens the dialog, polls
 * the shared Uploaded and Length fields every 250 ms, and closes the dialog once the total is
 * reached. Calls from other threads are marshalled through Invoke.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace TallyConsoleApplication
{
    public partial class frmSSHProgressBar : ShadedForm
    {
        #region Fields and Constructor

        private long Length;
        private long Uploaded;
        private bool Running;
        /// <summary>
        /// Static, so one value governs every instance; while it is false the constructor skips
        /// InitializeComponent and each method returns at once.
        /// </summary>
        private static bool enabled; // enable all other methods in this class

        public frmSSHProgressBar(long FileLength)
        {
            if (!enabled) return;
            InitializeComponent();

            Running = false;
            Length = FileLength;
            SSHProgressBar.Visible = true;

            // The bar counts 1000 steps rather than bytes, so a long file length still fits the
            // bar's int range.
            SSHProgressBar.Maximum = 1000;
            SSHProgressBar.Minimum = 1;
            SSHProgressBar.Value = 1;
            SSHProgressBar.Step = 1;
        }
        #endregion

        #region Finalizer

        ~frmSSHProgressBar()
        {
            if (!enabled) return;
        }
        #endregion

        #region Methods

        private delegate void UpdateProgresBarDelegate(ulong uploaded);
        public void UpdateProgresBar(ulong uploaded)
        {
            if (!enabled) return;
            if (SSHProgressBar.InvokeRequired == true)
            {
                UpdateProgresBarDelegate LambdaDelegate = new UpdateProgresBarDelegate(UpdateProgresBarInvoked);
                Invoke(LambdaDelegate, new object[] { uploaded });
                return;
            }
            UpdateProgresBarInvoked(uploaded);
        }

        public void UpdateProgresBarInvoked(ulong uploaded)
        {
            if (!enabled) return;
            long uiLength = Length;
            // Scales bytes to the bar: Length 4000 with uploaded 1000 gives 250, while uploaded
            // 4000 gives 1000 % 1000 = 0.
            uint uiPercent = (uiLength > 0) ? (uint)(((long)uploaded * SSHProgressBar.Maximum / uiLength) % SSHProgressBar.Maximum) : 0u;
            // A zero becomes 1 because the bar's Minimum is 1.
            uiPercent = (uiPercent == 0) ? 1u : (uint)uiPercent;
            SSHProgressBar.Value = (int)uiPercent;
            Uploaded = (long)uploaded;
            
            // Before the display thread runs, an update that still has bytes remaining starts it.
            if (!Running)
            {
                if (Uploaded < Length)
                {
                    Running = true;
                    System.Threading.Thread TaskThread = new System.Threading.Thread(new ThreadStart(Task1));
                    TaskThread.Start();
                }
                return;
            }
            if (uploaded >= (ulong)Length)
            {
                Close();
                Running = false;
            }
        }

        private void Task1()
        {
            Running = true;
            try
            {
                if (SSHProgressBar.InvokeRequired == true)
                {
                    Invoke(new MethodInvoker(ShowProgressBar));
                }
                else
                {
                    ShowProgressBar();
                }
                // Uploaded is written by UpdateProgresBarInvoked on the caller's side.
                while (Uploaded < Length)
                {
                    System.Threading.Thread.Sleep(250);
                }
                // Running is cleared after this close, so a later completed update does not call
                // Close a second time.
                if (Running)
                {
                    Close();
                }
                Running = false;
            }
            catch (Exception Ex)
            {
                Trace.WriteException(Ex, false, false, "", "", "");
                if (Running)
                {
                    Close();
                }
                Running = false;
            }
        }

        private void ShowProgressBar()
        {
            if (!enabled) return;
            ShowDialog();
        }

        private void SSHProgressCancel(object sender, EventArgs e)
        {
            if (!enabled) return;
            Close();
        }
        #endregion


    }
}

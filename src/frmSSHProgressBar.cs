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
        private static bool enabled; // enable all other methods in this class

        public frmSSHProgressBar(long FileLength)
        {
            // When disabled, InitializeComponent never runs and the controls stay null, so every
            // other member must return on this check first.
            if (!enabled) return;
            InitializeComponent();

            Running = false;
            Length = FileLength;
            SSHProgressBar.Visible = true;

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
                while (Uploaded < Length)
                {
                    System.Threading.Thread.Sleep(250);
                }
                // Running is already false if the update path closed the form.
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

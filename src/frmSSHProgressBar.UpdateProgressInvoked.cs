namespace TallyConsoleApplication
{
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using TallyConsoleApplication;

    public partial class frmSSHProgressBar
    {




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
            // A Value below Minimum (1) would throw ArgumentOutOfRangeException.
            progress = (progress == 0) ? 1 : progress;
            // Update the progress bar
            SSHProgressBar.Value = (int)progress;
            Uploaded = (long)uploaded;
            // The first update starts the thread that shows the dialog. Later updates only close
            // the form once it is complete.
            if (Running == false)
            {
                if (Uploaded < Length)
                {           // If the progress bar is running, don't start a new one.  This may introduce phantom progress bars.
                    Running = true;
                    // ShowDialog blocks until the form closes, so it is not run inside the
                    // caller's update.
                    Thread TaskThread = new Thread (Task1);        // Start up a new thread to monitor the progress bar to close when done
                    TaskThread.IsBackground = true;
                    TaskThread.Start ();
                }
                return;
            }

            if (uploaded >= (UInt64)Length)
            {
                Close ();
                Running = false;
            }
        }   // UpdateProgressBarInvoked()



    }
}

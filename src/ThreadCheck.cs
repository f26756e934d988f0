/*
 * Samples the process thread count every 5 seconds on a System.Timers.Timer and prints a console
 * line when the count falls below the previous sample. Once the count exceeds 400, it stops the
 * timer, shows an error box and calls Application.Exit.
 */
using System;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    class ThreadCheck
    {
        private System.Timers.Timer ThreadCheckTimer;
        /// <summary>
        /// Holds the previous sample; it starts at 0, so the first tick never reports a drop.
        /// </summary>
        private int threadCount;
        public ThreadCheck()
        {
            ThreadCheckTimer = new System.Timers.Timer();
            ThreadCheckTimer.Start();
            ThreadCheckTimer.Start();
            ThreadCheckTimer.Interval = 5000;
            ThreadCheckTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.ThreadCheckTimer_Elapsed);
        }

        private void ThreadCheckTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            int tCount = System.Diagnostics.Process.GetCurrentProcess().Threads.Count;
           if (tCount < threadCount)
            {
                Console.WriteLine(String.Format("{0}: #threads has fallen {1} -> {2} ", Utils.__FUNCTION__("ThreadCheckTimer_Elapsed"), threadCount, tCount));
            }
            threadCount = tCount;
            // The count is read again here, so it can differ from tCount.
            if ((System.Diagnostics.Process.GetCurrentProcess().Threads.Count) > 400)
            {
                ThreadCheckTimer.Stop();
                MessageBox.Show(String.Format("Too many threads in program"), "Program Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                Application.Exit();
            }
        }
    }
}

using System;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application. Command line switches are read by the main
        /// form itself (Environment.GetCommandLineArgs in its Load handler).
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmTallySystem());
        }

        /// <summary>
        /// Shows the standard exception dialog for an exception. The caption is the given title,
        /// or the application name when it is empty. Choosing Quit ends the application.
        /// </summary>
        /// <param name="title">Dialog caption; empty for the default.</param>
        /// <param name="exception">The exception to show.</param>
        public static void ShowExceptionDialog(string title, Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            using (ThreadExceptionDialog dialog = new ThreadExceptionDialog(exception))
            {
                if (!string.IsNullOrEmpty(title))
                {
                    dialog.Text = title;
                }
                if (dialog.ShowDialog() == DialogResult.Abort)
                {
                    Application.Exit();
                }
            }
        }
    }
}

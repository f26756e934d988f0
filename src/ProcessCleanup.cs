using System;
using System.Diagnostics; // For Process.Start:  To open a url or file from app
using System.Windows.Forms;
using StackExchange.Redis;
using Renci.SshNet;
using Logger = TallyConsoleApplication.Trace;
using System.Xml.Serialization;
using System.Net.Sockets;


namespace TallyConsoleApplication
{
    /// <summary>
    /// Stops copies of this program that have no main window.
    /// </summary>
    internal static class ProcessCleanup
    {
        static Process[] TC2ProcessArray = null; // Return list of possible TC2 Processes
        public static void Cleanup()
        {

            // Does nothing unless the config switch is on.
            if (!Config.EnableNullProcessDetect) return;
            // For Mono: the process name is "mono" and MainWindowHandle is always zero, so every
            // other Mono program would count as a windowless copy.
            if (Type.GetType("Mono.Runtime") != null) return;

            TC2ProcessArray = Process.GetProcessesByName(Config.ProcessName);// Get all processes corresponding to the current TC2 name

            int cnt = TC2ProcessArray.Length;

            foreach (Process p in TC2ProcessArray)
            {
                // Only windowless copies are killed, so any copy with a window is left alone, and so
                // is this process, whose window is not shown yet while the form loads.
                if (p.MainWindowHandle == System.IntPtr.Zero && p.Id != Process.GetCurrentProcess().Id)
                {
                    Utils.WriteErrorLog("Null TC3 process stopped", "", "", Utils.ErrorLogMode.ALL);
                    p.Kill();
                 }
            }
        }
    }
}

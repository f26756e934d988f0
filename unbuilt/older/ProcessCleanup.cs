using System;
using Newtonsoft.Json.Serialization;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
    static class ProcessCleanup
    {
        private static System.Diagnostics.Process[] TC2ProcessArray;

        public static void Cleanup()
        {
            // Off by default path: nothing is scanned unless the config flag is set.
            if (!Config.EnableNullProcessDetect)
                return;

            TC2ProcessArray = System.Diagnostics.Process.GetProcessesByName(Config.ProcessName);

            foreach (var proc in TC2ProcessArray)
            {
                // A copy with no main window handle is treated as leftover and killed; windowed
                // copies, including this one, are left running.
                if (proc.MainWindowHandle == IntPtr.Zero)
                {
                    Utils.WriteErrorLog("Null TC3 process stopped", "", "", Utils.ErrorLogMode.ALL, false);
                    proc.Kill();
                }
            }
        }
    }
}

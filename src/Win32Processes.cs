using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Finds the processes that hold a file open, through the Windows Restart Manager
    /// (rstrtmgr.dll). Used to log who locks a session file that cannot be saved.
    /// </summary>
    public static class Win32Processes
    {
        private const int RmRebootReasonNone = 0;
        private const int CCH_RM_MAX_APP_NAME = 255;
        private const int CCH_RM_MAX_SVC_NAME = 63;
        private const int ERROR_MORE_DATA = 234;

        [StructLayout(LayoutKind.Sequential)]
        private struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        private enum RM_APP_TYPE
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            public string strAppName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            public string strServiceShortName;
            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames,
                                                      uint nApplications, [In] RM_UNIQUE_PROCESS[] rgApplications,
                                                      uint nServices, string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo,
                                            [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

        /// <summary>
        /// The processes that have path open; empty when none is found or the query fails.
        /// </summary>
        public static List<Process> GetProcessesLockingFile(string path)
        {
            List<Process> processes = new List<Process>();
            uint handle;
            string key = Guid.NewGuid().ToString();

            if (RmStartSession(out handle, 0, key) != 0)
                return processes;

            try
            {
                string[] resources = new string[] { path };
                if (RmRegisterResources(handle, (uint)resources.Length, resources, 0, null, 0, null) != 0)
                    return processes;

                uint needed;
                uint count = 0;
                uint rebootReasons = RmRebootReasonNone;
                int result = RmGetList(handle, out needed, ref count, null, ref rebootReasons);
                if (result == ERROR_MORE_DATA)
                {
                    RM_PROCESS_INFO[] info = new RM_PROCESS_INFO[needed];
                    count = needed;
                    result = RmGetList(handle, out needed, ref count, info, ref rebootReasons);
                    if (result == 0)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            try
                            {
                                processes.Add(Process.GetProcessById(info[i].Process.dwProcessId));
                            }
                            catch (ArgumentException)
                            {
                                // The process has exited in the meantime.
                            }
                        }
                    }
                }
            }
            finally
            {
                RmEndSession(handle);
            }
            return processes;
        }
    }
}

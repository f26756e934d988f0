using System;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Raised when a backup starts its FTP transfer to a TSI.
    /// </summary>
    public class BackupConnectEventArgs : EventArgs
    {
        private TSISystem _tsi;

        public BackupConnectEventArgs(TSISystem tsi)
        {
            _tsi = tsi;
        }

        public TSISystem TSISystem
        {
            get { return _tsi; }
        }

        public string TSIName
        {
            get { return _tsi.Name; }
        }

        public string TSIIPAddress
        {
            get { return _tsi.IPAddress; }
        }
    }
}

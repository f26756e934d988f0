using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class FinishedBackupEventArgs : EventArgs
    {
        private List<TSISystem> _tsiList;
        private string _info;

        public FinishedBackupEventArgs(List<TSISystem> tsiList, string finishedBackupInfo)
        {
            _tsiList = tsiList;
            _info = finishedBackupInfo;
        }

        /// <summary>
        /// The systems the backup (or clear) succeeded on.
        /// </summary>
        public List<TSISystem> TSISystem
        {
            get { return _tsiList; }
        }

        public string FinishedBackupInfo
        {
            get { return _info; }
        }
    }
}

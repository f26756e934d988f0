using System;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Backup progress of one TSI, in percent.
    /// </summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        private TSISystem _tsi;
        private int _progress;

        public ProgressChangedEventArgs(TSISystem tsi, int progress)
        {
            _tsi = tsi;
            _progress = progress;
        }

        public TSISystem TSISystem
        {
            get { return _tsi; }
        }

        public int Progress
        {
            get { return _progress; }
        }
    }
}

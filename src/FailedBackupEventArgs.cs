using System;
using System.Net;

namespace TallyConsoleApplication
{
    public class FailedBackupEventArgs : EventArgs
    {
        private TSISystem _tsi;
        private Exception _ex;
        private TSIBackup.BackupState _state;

        public FailedBackupEventArgs(TSISystem tsi, Exception e, TSIBackup.BackupState state)
        {
            _tsi = tsi;
            _ex = e;
            _state = state;
        }

        public TSISystem TSISystem
        {
            get { return _tsi; }
        }

        public string TSIIPAddress
        {
            get { return (_tsi == null) ? "" : _tsi.IPAddress; }
        }

        /// <summary>
        /// The failure reason; for an FTP error the server's status text.
        /// </summary>
        public string FailedDescription
        {
            get
            {
                if (_ex == null)
                    return "";
                WebException webException = _ex as WebException;
                if (webException != null)
                {
                    FtpWebResponse ftpResponse = webException.Response as FtpWebResponse;
                    if (ftpResponse != null && !string.IsNullOrEmpty(ftpResponse.StatusDescription))
                        return ftpResponse.StatusDescription.Trim();
                }
                return _ex.Message;
            }
        }

        public string BackupStateDescription
        {
            get
            {
                switch (_state)
                {
                    case TSIBackup.BackupState.OK:
                        return "OK";
                    case TSIBackup.BackupState.ERROR_SAVE:
                        return "Session file could not be saved";
                    case TSIBackup.BackupState.ERROR_EXCEED_MAX_BCKUP_SIZE:
                        return "Backup exceeds the maximum backup size";
                    case TSIBackup.BackupState.ERROR_MIN_FREE_SPACE:
                        return "Not enough free disk space on TSI";
                    case TSIBackup.BackupState.ERROR_CANCELLED:
                        return "Backup cancelled";
                    default:
                        return "Backup error";
                }
            }
        }
    }
}

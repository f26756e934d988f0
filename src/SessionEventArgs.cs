/*
 * Carries the outcome of reading a session file to event handlers: the file name, the read status
 * and an exception. All three are fixed at construction and exposed read-only.
 */
using System;

namespace TallyConsoleApplication
{
    public class SessionEventArgs : EventArgs
    {
        private ReadStatus _readStatus;

        private string _filename;

        private Exception _exception;

        public SessionEventArgs(string filename, ReadStatus status, Exception ex)
        {
            this._filename = filename;
            this._readStatus = status;
            this._exception = ex;
        }

        public ReadStatus Status
        {
            get { return _readStatus; }
        }

        public string Filename
        {
            get { return _filename; }
        }

        public Exception Exception
        {
            get { return _exception; }
        }
    }
}

using System;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Command state of one TSI (restart, clear and restart, reboot, toggle ACO from the TSI
    /// grid). Start records the command; the operating-state changes seen by the status poller
    /// then move it on: a restart or reboot first leaves Running and is complete once Running
    /// again, an ACO toggle is complete with the next change. A command not completed within
    /// COMMAND_TIMEOUT is dropped. While a command is pending only the operating-status poll is
    /// allowed, so other status queries do not interfere with it.
    /// </summary>
    public class TsiControlCmd
    {
        public enum CmdType
        {
            NONE,
            RESTART,
            CLEAR_RESTART,
            REBOOT,
            TOGGLE_ACO
        }

        public enum CmdState
        {
            IDLE,
            PENDING,
            RESTARTING
        }

        public enum CmdPollType
        {
            OPERATING_STATUS,
            ACO_STATUS
        }

        private static readonly TimeSpan COMMAND_TIMEOUT = TimeSpan.FromSeconds(120);

        private string _ipAddress;
        private CmdType _type = CmdType.NONE;
        private CmdState _state = CmdState.IDLE;
        private DateTime _started;
        private object _lock = new object();

        public TsiControlCmd(string ipAddress)
        {
            _ipAddress = ipAddress;
        }

        public CmdState TsiCommandState
        {
            get
            {
                lock (_lock)
                {
                    CheckTimeout();
                    return _state;
                }
            }
        }

        public void Start(CmdType type)
        {
            lock (_lock)
            {
                _type = type;
                _state = (type == CmdType.NONE) ? CmdState.IDLE : CmdState.PENDING;
                _started = DateTime.Now;
            }
            Trace.TraceEvent("TSI command " + type.ToString() + " started" + (string.IsNullOrEmpty(_ipAddress) ? "" : " (" + _ipAddress + ")"));
        }

        public bool CommandAllowed(TSISystem tsi, CmdPollType pollType)
        {
            lock (_lock)
            {
                CheckTimeout();
                return (_state == CmdState.IDLE) || (pollType == CmdPollType.OPERATING_STATUS);
            }
        }

        /// <summary>
        /// Returns true when the change is the expected reaction to the pending command, false
        /// when no command explains it.
        /// </summary>
        public bool OperatingStateChange(TSISystem tsi, TSISystem.TsiState oldState, TSISystem.TsiState newState)
        {
            bool wasRunning = (oldState & TSISystem.TsiState.Running) == TSISystem.TsiState.Running;
            bool isRunning = (newState & TSISystem.TsiState.Running) == TSISystem.TsiState.Running;

            lock (_lock)
            {
                CheckTimeout();
                if (_state == CmdState.IDLE || oldState == newState)
                {
                    return false;
                }

                if (_type == CmdType.TOGGLE_ACO)
                {
                    Finish();
                    return true;
                }

                if (_state == CmdState.PENDING && wasRunning && !isRunning)
                {
                    _state = CmdState.RESTARTING;
                    return true;
                }
                if (isRunning)
                {
                    Finish();
                    return true;
                }
                return (_state == CmdState.RESTARTING);
            }
        }

        private void Finish()
        {
            Trace.TraceEvent("TSI command " + _type.ToString() + " completed" + (string.IsNullOrEmpty(_ipAddress) ? "" : " (" + _ipAddress + ")"));
            _type = CmdType.NONE;
            _state = CmdState.IDLE;
        }

        private void CheckTimeout()
        {
            if (_state != CmdState.IDLE && DateTime.Now - _started > COMMAND_TIMEOUT)
            {
                Trace.LogError("TSI command " + _type.ToString() + " timed out" + (string.IsNullOrEmpty(_ipAddress) ? "" : " (" + _ipAddress + ")"));
                _type = CmdType.NONE;
                _state = CmdState.IDLE;
            }
        }
    }
}

/*
 * Holds the upload progress of one TSI system for display: the system it refers to, a progress
 * state mapped to a readable label, and a completion percentage. All three are set and read
 * through plain properties with no checks or side effects.
 */
namespace TallyConsoleApplication
{
    public class TSIUploadEntry
    {
        /// <summary>
        /// The system being uploaded; it may still be null, which is why TSIName checks it before
        /// reading Name.
        /// </summary>
        private TSISystem _tsi;
        private ProgressState _state;
        private int _percent;

        public string TSIName
        {
            get
            {
                // An entry without an assigned system yields a null name instead of throwing.
                if (_tsi != null)
                    return _tsi.Name;
                return null;
            }
        }

        public TSISystem TSISystem
        {
            get
            {
                return _tsi;
            }
            set
            {
                _tsi = value;
            }
        }

        public ProgressState ProgressState
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        public string ProgressStateString
        {
            get
            {
                // Maps each known stage to the label shown to the user. The stages include the
                // data categories being sent and the connection, timeout, backup and cancel
                // outcomes.
                switch (_state)
                {
                    case ProgressState.NONE: return "None";
                    case ProgressState.RESOURCE_DEVICE: return "Resource Devices";
                    case ProgressState.INTERCONNECT: return "Interconnects";
                    case ProgressState.RESOURCE_ITEM_NAME: return "Resource I/O Items";
                    case ProgressState.RESOURCE_OUTPUT_CONTROL: return "Output Controls";
                    case ProgressState.DISPLAY_UNIT: return "Display Units";
                    case ProgressState.GPIOUT: return "GPI Outputs";
                    case ProgressState.GPIINPUT: return "GPI Inputs";
                    case ProgressState.PARALLEL_4212: return "Parallel Interface Devices";
                    case ProgressState.TALLY_AREAS: return "Tally Areas";
                    case ProgressState.TALLY_AREA_NAMES: return "Tally Area Names";
                    case ProgressState.GLOBAL_VARS: return "Subroutines";
                    case ProgressState.STATIC_VARS: return "Static Variables";
                    case ProgressState.LCP_VARS: return "LCP Variables";
                    case ProgressState.MONITOR_WALLS: return "Monitor Walls";
                    case ProgressState.RCP: return "Remote Control Panels";
                    case ProgressState.DISCONNECTED: return "Connection Lost";
                    case ProgressState.CONNECT_TSI: return "Connecting...";
                    case ProgressState.COMPLETED: return "Completed";
                    case ProgressState.CANCELLED: return "Cancelled";
                    case ProgressState.CONNECT_REGISTER_TIMEOUT: return "Timeout Registering Connection";
                    case ProgressState.CONNECT_TIMEOUT: return "Connect Timeout";
                    case ProgressState.LICENSE_TIMEOUT: return "License Check Timeout";
                    case ProgressState.BACKUP_CONNECT: return "Backup Connecting...";
                    case ProgressState.BACKUP_FAILED: return "Backup Failed";
                    case ProgressState.BACKUP_IN_PROGRESS: return "Backing Up...";
                    case ProgressState.GPIO_DEVICE_TYPES: return "GPI/O Device Types";


                    // Any state without a label falls back to its enum name, so a state named FOO
                    // shows as "State=FOO". New states therefore still display something without
                    // editing this switch.
                    default: return "State=" + _state.ToString();
                }
            }
        }

        public int PercentCompleted
        {
            get
            {
                return _percent;
            }
            // The value is stored as given, with no clamping; negatives or values above 100 are
            // kept unchanged.
            set
            {
                _percent = value;
            }
        }
    }
}

/*
 * Holds the application-wide constants shared across the console. These include boolean flags,
 * title strings built from the version, timeouts, size and name-length limits, serial-port
 * defaults, file and folder names, and lookup arrays that pair with enums. The const members are
 * fixed when the program is built. The static string fields that are not const or readonly can be
 * reassigned while the program runs, so code reading them sees the current value rather than a
 * fixed one.
 */
using System;

namespace TallyConsoleApplication
{
    public class Constants
    {
        /// <summary>
        /// Every boolean in this group and the two groups below equals true, and _false_ is the
        /// only false boolean in the class, so passing any of these names always passes true.
        /// </summary>
        public const bool Remote = true;
        public const bool Write = true;
        public const bool SaveRemote = true;
        public const bool Reboot = true;
        public const bool CheckForReboot = true;

        public const bool Closing = true;
        public const bool Newline = true;
        public const bool Filter = true;
        public const bool Clear = true;
        public const bool Show = true;
        public const bool Breakpoint = true;
        public const bool Conditional = true;
        public const bool Prompt = true;
        public const bool RawPath = true;
        public const bool Enable = true;
        public const bool IsFile = true;
        public const bool ParallDeviceActiveDefault = true;
        public const int DefaultErrorLogVerbosity = 1664;

        public const bool ConnectIfDisconnected = true;
        public const bool ConnectIfCurrent = true;
        public const bool Connect = true;

        public const bool _false_ = false;


        public const string PROGRAM_VERSION_NAME = "3.8";
        /// <summary>
        /// Each of the four title strings appends PROGRAM_VERSION_NAME to a fixed prefix; with
        /// "3.8" BASE_APPLICATION_TITLE becomes "Tally System Console 3.8" and
        /// APPLICATION_KNICKNAME becomes "Tally Console 3.8".
        /// </summary>
        public const string BASE_INSTALL_FOLDERNAME = "Tally System Console " + PROGRAM_VERSION_NAME;
        public const string BASE_APPLICATION_TITLE = "Tally System Console " + PROGRAM_VERSION_NAME;
        public const string APPLICATION_KNICKNAME = "Tally Console " + PROGRAM_VERSION_NAME;
        public const string APPLICATION_TITLE = "Tally System Console " + PROGRAM_VERSION_NAME;
        /// <summary>
        /// Uses the Windows Forms dialog filter syntax of description|pattern pairs, which gives
        /// three choices: the session files matching *.tc2, an "IP Address" entry matching *.*, and
        /// all files.
        /// </summary>
        public const string DIALOG_FILE_FILTER = APPLICATION_KNICKNAME + " Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";
        public const string NEW_SESSION = "<New Unsaved Session>";
        public const string DA_DEVICE_NAME = "*_DA";
        public const string DA_PORT_NAME = "*_DA";
        public const string COPY_STYLE = "INTERNAL_SYSTEM_STYLE_COPY";
        public const string ON_STYLE = "ON";
        public const string OFF_STYLE = "OFF";

        public const int CONNECT_TIMEOUT_SECONDS = 4;
        public const int LICENSE_TIMEOUT_SECONDS = 5;
        public const int LOGIN_TIMEOUT_SECONDS = 3;
        public const int TSI_CLOCK_SYNC_CHECK_SECONDS = 5;
        public const int MAX_TALLY_AREAS = 8;
        public const int MAX_TALLY_TYPES = 8;
        public const int MRU_DISPLAY_LENGTH = 40;
        public const int MAX_DEVICE_INPUTS = 2048;
        public const int MAX_DEVICE_OUTPUTS = 2048;
        public const int CHR_INVERT_COLOUR_VALUE = 219;
        public const int DEFAULT_SSH_PORT = 22;


        /// <summary>
        /// With no explicit values, Neutral is 0, Error is 1 and AllOk is 2.
        /// </summary>
        public enum ErrorState : int { Neutral, Error, AllOk }

        /// <summary>
        /// Found is 0, Error is 1 and New is 2.
        /// </summary>
        public enum Result : int { Found, Error , New}

        /// <summary>
        /// The two style arrays share their first four entries and differ only in the last one,
        /// which names the other style. Readonly fixes the array reference, but its elements can
        /// still be changed.
        /// </summary>
        public static readonly string[] STYLEA_TYPES = new string[] { "Primary", "Secondary", "Short", "Long", "Style B" };
        public static readonly string[] STYLEB_TYPES = new string[] { "Primary", "Secondary", "Short", "Long", "Style A" };

        /// <summary>
        /// Positions here must match RedirectType one for one; for example, RedirectType.BOTH is 5
        /// and REDIRECT_TYPES[5] is "Both". Adding or reordering an entry means changing both in
        /// the same way.
        /// </summary>
        public static readonly string[] REDIRECT_TYPES = new string[] { "None", "Primary", "Secondary", "Short", "Long", "Both" };
        /// <summary>
        /// Indexes into REDIRECT_TYPES.
        /// </summary>
        public enum RedirectType : int { NONE, PRIMARY, SECONDARY, SHORT, LONG, BOTH }

        /// <summary>
        /// Kind of status device expression table (UMD, GPI output, panel LED output).
        /// </summary>
        public enum ExpressTypeIndex : int { UMDExpressionType, GPIOutExpressionType, PanelOutExpressionType }

        /// <summary>
        /// Index 0 is "Standard" and index 1 is "Re-entry".
        /// </summary>
        public static readonly string[] INPUT_TYPES = new string[] { "Standard", "Re-entry" };



        public const int TCP_PORT_IDENTIFIER = 12;
        public const int GPI_3RD_PARTY_PORT_IDENTIFIER = 15;
        public const int GPI_3RD_PARTY_DGDT_PORT_ID_MIN = 103;
        public const int GPI_3RD_PARTY_DGDT_PORT_ID_MAX = 122;

        /// <summary>
        /// Most name limits are 40 characters, the long/short name limit is 80, and the status
        /// device name limit is 26.
        /// </summary>
        public const int MAX_SIGNAL_NAME_LENGTH = 40;
        public const int MAX_SOURCE_NAME_LENGTH = 40;
        public const int MAX_IO_NAME_LENGTH = 40;
        public const int MAX_LEVEL_NAME_LENGTH = 40;
        public const int MAX_LONG_SHORT_NAME_LENGTH = 80;
        public const int MAX_STAT_DEV_NAME_LENGTH = 26;



        /// <summary>
        /// The serial defaults are stored as text rather than numbers and describe 9600 baud, 8
        /// data bits, no parity and 1 stop bit.
        /// </summary>
        public const string DEFAULT_COMM_BAUD = "9600";
        public const string DEFAULT_COMM_DATA = "8";
        public const string DEFAULT_COMM_PARITY = "None";
        public const string DEFAULT_COMM_STOP = "1";

        /// <summary>
        /// These two file names are JSON files, and as mutable statics they can be pointed
        /// elsewhere at runtime.
        /// </summary>
        public static string default_tsiview_list = "RemoteTSIs.json";
        public static string default_object_export_file = "ObjectExport.json";
        public const string TSI_BACKUP_FOLDER = "TSIBCKUP";

        public static string TC2Backups = "TC2Backups";

        /// <summary>
        /// Ends with " - " so that a layout name can be appended directly after it.
        /// </summary>
        public const string TALLY_MAP_LAYOUT = "Tally Map Layout - ";

        //COMMENT_SYMBOL is used to preface a primary key and store comment data in the tables
        public static readonly string COMMENT_SYMBOL = ">>";

        // bcs default usernames and passwords
        public static string bcs_default_user_root = "ultritouch";
        public static string bcs_default_pasword_root = "password";

        // tsi4000 default usernames and passwords
        public static string tsi4000_default_user_root = "root";
        public static string tsi4000_default_user_user = "tsi4000";
        public static string tsi4000_default_user_redis = "redis";
        public static string tsi4000_default_pssword_root = "<TSI4000_ROOT_PASSWORD>";
        public static string tsi4000_default_pssword_user = "<TSI4000_USER_PASSWORD>";
        public static string tsi4000_default_pssword_redis = "<TSI4000_REDIS_PASSWORD>";

        // file extension
        public static string tc2File_default_extension = ".tc2";


        // resource template definition files for TSI4000
        public const string resourceDevTemplateDefinition = "ResourceDevices.dev";
        public const string statusDevTemplateDefinition = "StatusDevices.dev";
        public const string resourceIOListTemplateDefinition = "DeviceIOList.dev";

        public const string functionsDefinition = "Functions.def";
    }
}

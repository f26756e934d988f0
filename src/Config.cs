/*
 * Holds the application's settings as static fields and moves them between the Windows registry
 * and memory. Most registry access goes through OpenSubKey and CreateSubKey, which pick HKLM or
 * HKCU from UseLocalMachineRegistry, and most loaders use the generic Load helper, which
 * substitutes a default when the key or value is missing. LoadAppRegistrySettings runs
 * DefaultAppConfig first, so the folder fields it sets, InstallFolder above all, exist before
 * later loads use them as defaults; LoadConfigRegistrySettings likewise starts from DefaultConfig.
 * The same class also gives each running instance a TempN folder under BaseLocalTempFolder, keeps
 * a four-slot recent-file list, stores the network list as Configuration.xml, and resolves the
 * startup session path differently depending on the _SendCFGToRedis flag.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using System.Xml;

using Microsoft.Win32;
namespace TallyConsoleApplication
{
    /// <summary>
    /// Apart from the testVariable/test pair and the nested SaveToReg class, every member is
    /// static, so the settings exist as one process-wide copy; loading, saving and reading all
    /// touch the same fields with no locking.
    /// </summary>
    class Config
    {
        private bool testVariable;

        /// <summary>
        /// When false, SaveAppRegistrySettings, SaveConfigRegistrySettings, SaveActiveLibraries,
        /// the three SetTSIConfig setters and SaveToReg.Store return without touching the registry,
        /// and the two bulk savers still report success. GetDevRegKeys also returns early, leaving
        /// DeveloperForceBkup false. SaveMRUListRegSetting and SaveToReg.Retreive do not check this
        /// flag.
        /// </summary>
        public static bool EnableRegistryWrites = true;       // for debug metering
        public static bool EnableFileWrites = true;
        /// <summary>
        /// Registry path, relative to the hive chosen by OpenSubKey, under which every setting
        /// value in this class is stored; library entries live in the LIBRARY_SUBKEY child instead.
        /// </summary>
        public const string SUBKEY = "Software\\Gardadex Video\\Tally System Console 3.8";
        /// <summary>
        /// Child key holding one string value per active library, named by position ("0", "1", ...)
        /// as SaveActiveLibraries writes them.
        /// </summary>
        private const string LIBRARY_SUBKEY = SUBKEY + "\\Library Files";

        /// <summary>
        /// Fallback ports handed to Load by LoadAppRegistrySettings when the registry has no value;
        /// once a value has been saved, the stored one wins over these.
        /// </summary>
        private const int DEFAULT_SSH_PORT = 22;
        private const int DEFAULT_TSI_PORT = 10014;
        private const int DEFAULT_REDIS_PORT = 10024;
        private const int DEFAULT_TSCNET_PORT = 10015;
        private const int DEFAULT_REDIS_TSCNET_PORT = 10025;
        /// <summary>
        /// Not read from the registry: DefaultConfig copies it into LicensePort on every
        /// LoadConfigRegistrySettings call.
        /// </summary>
        private const int DEFAULT_LICENSE_PORT = 10002;
        /// <summary>
        /// Seeds the public UDPPort field at type initialization; nothing in this class loads or
        /// saves UDPPort.
        /// </summary>
        private const int DEFAULT_UDP_PORT = 10021;
        public const int DEFAULT_TCPIP_PORT = 10023;
        public const int DEFAULT_WHOISONLINE_QUERY_INTERVAL = 1000;

        /// <summary>
        /// Registry value names. The string, not the constant's identifier, is what gets looked up,
        /// so changing a string makes that setting fall back to its default on machines that saved
        /// under the old name.
        /// </summary>
        private const string REDIS_TSCNET_PORT = "RedisTscnetConnectPort";
        private const string REDIS_CONNECT_PORT = "RedisConnectPort";
        private const string TSI_CONNECT_PORT = "TSIConnectPort";
        private const string TSCNET_CONNECT_PORT = "TSCNETConnectPort";
        private const string SSH_CONNECT_PORT = "SSHConnectPort";
        private const string ERROR_LOG_VERBOSITY = "ErrorLogVerbosity";

        private const string AUTOCONNECT = "AutoConnect";
        private const string DEFINITION_FOLDER = "DefinitionsFolder";
        private const string LIBRARY_FOLDER = "LibraryFolder";
        private const string SAVE_CONFIG_FOLDER = "SavedConfigFolder";
        private const string INSTALL_FOLDER = "InstallFolder";
        private const string WIZARD_FOLDER = "WizardsFolder";
        private const string REMOTE_TEMP_FOLDER = "LocalTempFolder";       // hang onto the string for Registry compatibility 
        /// <summary>
        /// Folder created under BaseLocalTempFolder that holds the per-instance Temp0, Temp1, ...
        /// slots handed out by OpenTempFolder; FilePathIsRemoteTempFolder treats any path below it
        /// as a temp path.
        /// </summary>
        private const string REMOTE_TEMP_SUBFOLDER = "TC2Temp";
        private const string BACKUP_FOLDER = "BackupFolder";
        private const string CONNECT_TIMEOUT = "ConnectionTimeout";
        private const string LICENSE_TIMEOUT = "LicenseTimeout";
        private const string LOGIN_TIMEOUT = "LoginTimeout";
        private const string MESSAGE_SEND_DELAY = "_MessageSendDelay";
        private const string MESSAGE_SEND_BURST = "_MessageSendBurst";
        private const string NETWORK_DELAY = "_NetworkDelay";
        private const string NETWORK_BURST = "_NetworkBurst";
        private const string SCHEDULER_DELAY = "_SchedulerDelay.1";
        private const string SCHEDULER_BURST = "_SchedulerBurst.1";
        private const string TCP_NO_DELAY = "_TcpNoDelay";
        private const string GPI_INPUT_START_ZERO = "GPIInputBeginZero";
        /// <summary>
        /// Each of these three strings is both the registry value name and the default value of its
        /// field, so a machine without the value gets, for example, DefinedTallyTypePGM equal to
        /// "PGM".
        /// </summary>
        private const string PREDEFINED_TALLY_TYPE_PROGRAM = "PGM";
        private const string PREDEFINED_TALLY_TYPE_PRESET = "PST";
        private const string PREDEFINED_TALLY_TYPE_NORMAL = "NORMAL";

        /// <summary>
        /// Used the same way: it is both the value name and the default for DefaultTallyArea.
        /// </summary>
        private const string DEFAULT_TALLY_AREA = "TALLY_AREA_1";

        private const string FILTER_DA_DEVICE = "FilterDADevice";
        private const string CREATE_ALL_SOURCE_OVERRIDE = "CreateAllSourceOverride";
        private const string DA_INTERFACE_ACTIVE = "UseActiveTSIForDAInterface";
        private const string DA_INTERFACE_ID = "TSIInterfaceForDA";
        private const string INCREMENTAL_TSI_UPDATE = "IncrementalTSIUpdate";
        private const string VALIDATE_TABLES = "ValidateTables";
        private const string SHOW_FULL_SESSION_PATH = "ShowFullSessionPath";
        private const string STYLEA_DEFAULT = "StyleADefault";
        private const string STYLEB_DEFAULT = "StyleBDefault";

        private const string GPIO_DEVICE_ENABLE_FIRMWARE_SUPPORT = "GpioDeviceEnableFirmwareSupport";
        private const string GPI_3RD_PARTY_FIRMWARE_SUPPORT = "Gpi3rdPartyFirmwareSupport";
        private const string REDIS_WEBCONSOLE_FIRMWARE_SUPPORT = "RedisWebconsoleFirmwareSupport";

        private const string CUSTOM_INTERFACE = "CustomInterface";
        private const string STARTUP_SESSION = "StartupSessionFilename";
        private const string STARTUP_SESSION_TSINAME = "StartupSessionTsiName";
        private const string ADD_STATUS_DEVICE_PREFIX = "AddStatusDevicePrefixInTSI";
        private const string SELECT_DEFAULT_STYLE_ON_DRAGDROP = "SelectDefaultStyleOnDragDrop";
        private const string DEFAULT_DA_IMPORT_NAME = "DefaultDAImportName";
        private const string OPEN_FOLDER = "DefaultOpenFolder";
        private const string DISPLAY_OBJ_OVERRIDE_METHOD = "DisplayObjectOverrideMethod";
        private const string ADD_DEFAULT_IO_NAME = "AddIONameToTableWhenUsed";
        private const string NAME_COLUMN_READONLY = "NameColumnReadOnly";
        private const string PROMPT_OPEN_SESSION_NEXT_TIME = "PromptOpenSessionNextTime";
        private const string IGNORE_OLDER_BUILD_DATE = "IgnoreOlderSavedBuildDate";
        private const string TSI_DIRECT_COMM_MODE = "TSIDirectCommunicationMode";
        private const string DEFAULT_TALLY_TEXT_SIZE = "TallyTextSize";
        private const string MAX_STATUS_DEVICE_NAME_LENGTH = "MaxStatusDeviceNameLength";
        private const string DIRECTED_NIC_BROADCAST_ON_DISCOVERY = "DirectedNICBroadcastOnDiscovery";
        private const string DEFAULT_CUSTOM_TALLY_FONT_SIZE = "CustomTallyTextFontSize";
        private const string AUTOMATIC_CREATE_SWITCHER_BUS = "AutomaticCreateSwitcherBus";
        private const string USE_MIN_BACKUP_FREESPACE = "UseMinimumBackupFreeSpace";
        private const string USE_MAX_BACKUP_SIZE = "UseMaximumBackupSize";
        private const string MINIMUM_BACKUP_FREESPACE = "MinimumBackupFreeSpace";
        private const string MAXIMUM_BACKUP_SIZE = "MaximumBackupSize";
        private const string SOFTWARE_TEST_CLICK_ENABLE = "SoftwareTestClickEnable";
        private const string PROMPT_FOR_PASSWORDS_CLICK_ENABLE = "CredentialsRefreshEnable";
        private const string LIVE_EDIT_DIAGNOSTIC_VERBOSITY = "LiveEditDiagnosticVerbosity";
        private const string LIVE_EDIT_DIAGNOSTIC_VERBOSITY64 = LIVE_EDIT_DIAGNOSTIC_VERBOSITY + "64";       // for 64 bit TC2 edit control not DLL
        /// <summary>
        /// Expands to "LiveEditDiagnosticVerbosity64#1" (and "#2" below); these two names hold the
        /// UInt64 bit maps and are written as QWORD values, while the plain name holds the 32-bit
        /// DWORD map.
        /// </summary>
        private const string LIVE_EDIT_DIAGNOSTIC_VERBOSITY64_1 = LIVE_EDIT_DIAGNOSTIC_VERBOSITY64 + "#1";
        private const string LIVE_EDIT_DIAGNOSTIC_VERBOSITY64_2 = LIVE_EDIT_DIAGNOSTIC_VERBOSITY64 + "#2";
        private const string LIVE_EDIT_DIAGNOSTIC_ENABLE = "LiveEditDiagnosticEnable";
        private const string ENABLE_ERROR_LOG_MSG_BOX = "ErrorLogMessageBoxEnabled";
        private const string SHOW_TEMP_FOLDER = "ShowTempFolder";
        private const string TEMP_FILE_DELETE_ON_EXIT = "NoTempFileDeleteOnExit";               // check value because disable forces file retention
        private const string USE_UDP_QUERY_INTERVAL = "UseUdpQueryInterval";
        private const string UDP_QUERY_INTERVAL = "UdpQueryInterval";
        private const string LOCAL_BACKUP_FOLDER = "LocalBackupFolder";
        private const string TABLE_SORT_METHOD = "TableSortMethod";
        private const string XMIT_READONLY_ENTRIES = "TransmitReadOnlyEntries";
        private const string VGPI_DEFAULT_PREFIX = "VirtualGPIOutputPrefix";
        public const string PROMPT_SAVE_ON_EXIT = "PromptSaveConfigOnExit";
        private const string AUTO_SAVE_ON_EXIT = "AutoSaveConfigOnExit";
        /// <summary>
        /// Read directly in LoadConfigRegistrySettings rather than through Load; when it is absent,
        /// the value stored under PROMPT_OPEN_SESSION_NEXT_TIME is used instead.
        /// </summary>
        public const string PROMPT_SET_DEFAULT_CFG_ON_EXIT = "PromptSetDefaultConfigOnExit";
        private const string AUTO_SET_DEFAULT_CFG_ON_EXIT = "AutoSetDefaultConfigOnExit";
        private const string DISABLE_IO_SELECTION = "DisableIOSelection";
        private const string MERGE_BACKUP = "MergeBackup";
        private const string NORMAL_BACKUP = "NormalBackup";
        /// <summary>
        /// Read only by GetDevRegKeys, which writes false under this name when it is missing; the
        /// bulk save methods never write it.
        /// </summary>
        private const string DEV_FORCE_BACKUP = "DevForceBackup";
        private const string SEND_ONLY_SRC_SHORTLONGNAME = "SendSrcWithShortLongName";
        private const string SOURCE_TREE_SHOW_OVERRIDES = "SourceTreeShowNameOverrides";
        private const string TSI_CONFIG_AUTO_SELECT = "TSIConfigAutoSelect";
        private const string TSI_CONFIG_SELECT_ON_DOWNLOAD = "TSIConfigSelectOnDownload";
        private const string TSI_CONFIG_DOWNLOAD_ON_SELECT = "TSIConfigDownloadOnSelect";
        private const string TSI_REBOOT_ON_CURRENT_UPLOAD = "TSIRebootOnCurrentUpload";
        private const string RESTART_SYSTEM_ON_STATUS_DEVICE_RENAME = "RestartSystemOnStatusDeviceRename";
        public const string TSIOPEN_WIDTH = "TSIOpenWidth";
        public const string TSIOPEN_ADVANCED = "TSIOpenAdvanced";
        public const string TSIOPEN_SELECTED_TSI = "TSIOpenSelectedTSI";
        private const string NO_REDIS_FOR_UNKNOWN_TSIS = "NoRedisForUnknownTSIs";
        private const string KEEP_DIALOG_BOXES_ON_TOP = "KeepDialogBoxesOnTop";
        private const string SEND_CFG_TO_REDIS = "SendCFGToRedis";
        private const string DEFAULT_CONTROL_TYPE_IS_BCS = "DefaultControlTypeIsBcs";
        private const string READ_TSILIST_FROM_TC2 = "ReadTsiListFromTc2File";
        private const string TSI_ONLINE_BY_DEFAULT = "TsiOnlineByDefault";
        private const string TSI_ONLINE_IF_PINGABLE = "TsiOnlineIfPingable";
        private const string UPLOAD_ONLY_ON_CHANGE = "UploadOnlyOnChange";
        private const string UPLOAD_ON_EXIT = "UploadOnExit";
        private const string UPLOAD_ON_FILE_SAVE = "UploadOnFileSave";
        private const string UPLOAD_ON_CONFIG_SEND = "UploadOnConfigSend";
        private const string ALLOW_REDIS_CONTINUE_COMMAND = "AllowRedisContinueCommand";
        private const string DISABLE_PACKET_SUFFING = "DisablePacketStuffing";
        private const string LOAD_CONFIGURATION_DIRECTLY_FROM_REDIS_SERVER = "LoadConfigurationDirectlyfromRedisServer";
        private const string PUBLISH_LOADONSAVE_ON_CONFIG_SEND = "PublishLoadOnSaveOnConfigSend";
        private const string PROMPT_ON_TSI_REBOOT = "PromptOnTsiReboot";
        private const string PROMPT_ON_RUNNING_CONFIG_CHANGE = "PromptOnRunningConfigChange";
        private const string COPY_TEMPLATE_FILES = "CopyTemplateFilesToTSI4000";
        private const string EXTRACT_USED_TEMPLATES = "ExtractUsedTemplates";
        private const string PRECHECK_CONNECTIONS = "PrecheckConnections";
        private const string PRECHECK_TIMEOUT = "PrecheckTimeout";
        private const string DEFAULT_CRED_USAGE = "DefaultCredsUsage";
        /// <summary>
        /// The stored name is "UseDefaultSafety", not the constant's identifier; look for that
        /// string when inspecting saved settings.
        /// </summary>
        private const string USE_DEFAULT_CREDENTIALS = "UseDefaultSafety";

        private const string LEGACY_GPI_DT_SPEC = "LegacyGPIDTSpec";				// GPI destination type legacy 1->p,2->O,3->A values
        private const string LEGACY_SD_MSG_FORMAT = "legacySdMsgFormat";            // message sent to BCS update sd port
        private const string ENABLE_TSI_CONTROL = "EnableTsiControl";               // solve problem of taken control remotely and blocked 
        private const string LEAN_EDITING = "LeanEditing";
        private const string LEAN_EDITING_SAVE = "LeanEditingSave";             // remember editing style
        private const string LCP_VARIABLES_SAVE = "LcpVariablesSave";
        private const string ENABLE_TXI_TCP_FLAG = "EnableTxiTcpFlag";
        private const string CONFIG_OPEN_CLOSE_MESSAGES = "ConfigOpenCloseMessages";
        private const string ENABLE_COLUMN_SORTS = "EnableColumnSorts";
        private const string ENABLE_NULL_PROCESS_DETECT = "EnableNullProcessDetect";

        private const string MRU1 = "MRU1";
        private const string MRU2 = "MRU2";
        private const string MRU3 = "MRU3";
        private const string MRU4 = "MRU4";


        /// <summary>
        /// It also decides where CreateSubKey creates SUBKEY. Several readers fall back to HKCU
        /// directly when the chosen hive has no key, so with this true an HKCU copy can still be
        /// read.
        /// </summary>
        public static bool UseLocalMachineRegistry = false;               // support locked-down machines - can't write to HKCU, although LM write will require admin ability

        // port numbers
        public static int UDPPort = DEFAULT_UDP_PORT;                    // well known port number for UDP command between console and TS4000's

        // connection pools data structures
        public static BindingList<TSINetwork> networkList = new BindingList<TSINetwork>();

        // generic configuration
        public static bool AutoConnect;
        /// <summary>
        /// ConnectTimeout, LicenseTimeout and LoginTimeout default to 4000, 5000 and 3000 in
        /// LoadAppRegistrySettings and are written back by SaveAppRegistrySettings.
        /// </summary>
        public static int ConnectTimeout;
        public static int LicenseTimeout;
        public static int LoginTimeout;
        /// <summary>
        /// NetworkDelay and NetworkBurst default to 10 and 100; SchedulerBurst and SchedulerDelay
        /// take their defaults from Properties.Settings. Both save methods write all four.
        /// </summary>
        public static int NetworkDelay;
        public static int NetworkBurst;
        public static int SchedulerBurst;
        public static int SchedulerDelay;
        public static bool TcpNoDelay;
        /// <summary>
        /// Used by TSIConnectionPort only while SendCFGToRedis is false; otherwise
        /// RedisTsiConnectPort is returned. Defaults to DEFAULT_TSI_PORT, 10014.
        /// </summary>
        public static int TSIConnectPort;
        public static int RedisTscnetConnectPort;       // Redis XML interface
        public static int RedisTsiConnectPort;          // Redis XML interface

        public static int default_TSI4000_sshport;	// for controlling obj setting in TSI
        /// <summary>
        /// Counterpart for TSCConnectionPort: returned while SendCFGToRedis is false, else
        /// RedisTscnetConnectPort.
        /// </summary>
        public static int TSCNetConnectPort;
        /// <summary>
        /// Set only by DefaultConfig from DEFAULT_LICENSE_PORT; it is never loaded from or saved to
        /// the registry here.
        /// </summary>
        public static int LicensePort;

        // file locations
        public static string ProcessName;
        public static string HelpfileName;
        /// <summary>
        /// Always the executable's directory with a trailing backslash, because
        /// LoadDefaultDirectorySettings overwrites any registry value. It is the default for
        /// DefinitionsFolder, LibraryFolder, WizardsFolder, SavedCfgFolder and LocalBackupFolder,
        /// so it must be set before those loads.
        /// </summary>
        public static string InstallFolder;
        public static string DefinitionsFolder;
        public static string LibraryFolder;
        public static string WizardsFolder;
        public static string LocalTempFolder;		        // alias for RemoteTempFolder, but redis is local - gateway to TSI
        public static string BaseLocalTempFolder;		        // contains (once instatilated) space for SSH option and for Redis, the client in this console
        /// <summary>
        /// Defaults to the per-user documents subfolder plus Constants.TC2Backups and a backslash;
        /// old backups found under the install folder are moved or copied here at startup.
        /// </summary>
        public static string BackupFilesFolder;
        /// <summary>
        /// Configuration.xml is read and written here by plain string concatenation, so the value
        /// must end with a backslash; the InstallFolder default does.
        /// </summary>
        public static string SavedCfgFolder;

        // file/folder/path names
        public static string ErrorLogFilePath;
        /// <summary>
        /// Backing field for DebugLogFilePath; it stays null until that getter first runs.
        /// </summary>
        public static string _DebugLogFilePath;
        /// <summary>
        /// Built as application folder + executable file name + ".config", for example
        /// C:\Apps\Tool\ + Tool.exe + .config gives C:\Apps\Tool\Tool.exe.config.
        /// </summary>
        public static string ProgramSettingsFilePath;
        public static string TsiListFilePath;		    // output only (remote tsi file name too), becomes part of redis command file name
        public static string ObjectExportFilePath;

        // defaults
        public static bool GPIInputBeginAtZero;
        /// <summary>
        /// The three defined tally type names default to the value-name strings "PGM", "PST" and
        /// "NORMAL"; NORMAL is loaded and saved with the app settings, PGM and PST with the config
        /// settings.
        /// </summary>
        public static string DefinedTallyTypePGM;
        public static string DefinedTallyTypePST;
        public static string DefinedTallyTypeNORMAL;
        public static string DefaultTallyArea;

        // options
        public static bool FilterDADevice;
        public static bool CreateAllSourceOverride;       // CreateAllSourceOverride
        public static bool UseActiveTSIForDAInterface;
        /// <summary>
        /// Loaded with default 2 and saved as a DWORD together with UseActiveTSIForDAInterface.
        /// </summary>
        public static int DAInterfaceNumber;
        public static bool IncrementalTSIUpdate;
        public static bool ValidateTables;
        public static bool ShowFullSessionPath;
        public enum StyleTypes { PRIMARY, SECONDARY, SHORT, LONG, OTHER_STYLE };       // for reset main screen and for count
        /// <summary>
        /// Default to 3 and 4 when no value is stored; SaveConfigRegistrySettings writes them back
        /// as DWORDs.
        /// </summary>
        public static int StyleADefaultIdx;
        public static int StyleBDefaultIdx;
        /// <summary>
        /// Loaded as integers: Gpi3rdPartyFirmwareSupport and GpioDeviceEnableFirmwareSupport
        /// default to 0, RedisWebconsoleFirmwareSupport to 1.
        /// </summary>
        public static int Gpi3rdPartyFirmwareSupport;
        public static int GpioDeviceEnableFirmwareSupport;
        public static int RedisWebconsoleFirmwareSupport;
        public static int RouterConfigExportFirmwareSupport;            // export router configuration from TSI
        public static string CustomInterfaceFile;
        /// <summary>
        /// Holds either a full path or, in _SendCFGToRedis mode with a TSI name, possibly just a
        /// file name; SetStartupSessionFile writes it and GetStartupSessionFile turns it back into
        /// a usable path.
        /// </summary>
        public static string StartupSessionFile;
        public static string StartupSessionTsiName;                        // allow remote open session referenced from a TSI hosted TC2 file

        public static bool AddStatusDevicePrefix;
        public static bool SelectDefaultStyleOnDragDrop;
        public static string DefaultDAImportName;
        public static string OpenFolder;
        /// <summary>
        /// Persisted as its integer value; on load any stored integer is cast back, including
        /// values that match no named member.
        /// </summary>
        public static DisplayObjectOverrideTypes DisplayObjectOverrideMethod;
        public static bool AddDefaultIONameWhenUsed;
        public static bool NameColumnReadOnly;
        public static bool PromptOpenSessionNextTime;
        public static bool IgnoreOlderSavedBuildDate;							    // don't notify because not required as of next build
        /// <summary>
        /// Its default comes from Properties.Settings.Default.MaxStatusDeviceNameLength rather than
        /// from a literal.
        /// </summary>
        public static int MaxStatusDeviceNameLength;
        public static int DefaultTallyTextSize;
        public static int CustomTallyFontSize;

        public static bool TSIDirectCommunicationMode;
        public static bool DirectedNICBroadcastDiscovery;
        public static bool CreateSwitcherBus;
        public static bool UseMinBackupFreeSpace;
        public static bool UseMaxBackupSize;
        public static bool UseUdpQueryIntval;
        public static int MinBackupFreeSpace;
        /// <summary>
        /// 32-bit bit map stored as a DWORD, 255 when absent; the two UInt64 maps below also
        /// default to 255.
        /// </summary>
        public static int LiveEditLogVerbosityBitMap;
        public static UInt64 LiveEditLogVerbosityBitMap64_1;                                // very large int
        public static UInt64 LiveEditLogVerbosityBitMap64_2;                                // very large int
        public static bool LiveEditLogEnable;
        public static bool SoftwareTestClickEnable;
        public static bool CredentialsRefreshEnable;
        public static bool ErrorLogMessageBoxEnabled;
        public static bool ShowTempFolder;
        public static bool NoTempFileDeleteOnExit;
        public static int MaxBackupSize;
        public static int UdpQueryInterval;                                                 // how often to send UDP to flush out repeaters and updated TSIs
        public static string LocalBackupFolder;
        /// <summary>
        /// Persisted as an integer; BY_ORDERED_SEQUENCE when absent.
        /// </summary>
        public static TableSortMethods TableSortMethod;
        public static bool TransmitReadOnlyEntries;
        public static string VGPIOutputDefaultPrefix;
        /// <summary>
        /// ShowSaveConfigOnExitPrompt defaults to true and both Auto flags to false;
        /// ShowSetDefaultConfigOnExitPrompt is resolved by a separate lookup in
        /// LoadConfigRegistrySettings.
        /// </summary>
        public static bool ShowSaveConfigOnExitPrompt;
        public static bool AutoSaveConfigOnExit;
        public static bool ShowSetDefaultConfigOnExitPrompt;
        public static bool AutoSetDefaultConfigOnExit;
        public static bool uploadDestinationDef;
        public static bool uploadInputNames;
        public static bool uploadOutputNames;
        public static bool autoBackupQuery;
        public static bool UDPBackupQuery;
        public static bool TCPBackupQuery;
        public static bool DisableIOSelection;
        /// <summary>
        /// MergeBkup defaults to false and NormalBkup to true; DeveloperForceBkup is filled only by
        /// GetDevRegKeys and is not written by the save methods.
        /// </summary>
        public static bool MergeBkup;
        public static bool NormalBkup;
        public static bool DeveloperForceBkup;
        public static bool SendOnlySrcWithShortLongName;
        public static bool SourceTreeShowNameOverrides;
        public static bool TSIConfigAutoSelect;
        public static bool TSIConfigSelectOnDownload;
        public static bool TSIConfigDownloadOnSelect;
        public static bool RestartSystemOnStatusDeviceRename;           // necessary when switching between intrinsic to V2 or 3
        public static bool TSIRebootOnCurrentUpload;

        public static bool KeepDialogBoxesOnTop;                    // allow superimpose modeless dialog boxes for browsing
        /// <summary>
        /// When true, the SendCFGToRedis property reports false unless
        /// Session.SessionFileHasRedisTSIs is true; it defaults to true.
        /// </summary>
        public static bool NoRedisForUnknownTSIs;
        /// <summary>
        /// Raw stored flag, narrowed by the SendCFGToRedis property. SetStartupSessionFile,
        /// GetStartupSessionFile, ValidateOpenFolder and SaveConfigRegistrySettings read this field
        /// directly, while TSIConnectionPort, TSCConnectionPort, CloseTempFolder and
        /// GetStartupSessionTSIName go through the property, so the two groups can disagree.
        /// </summary>
        public static bool _SendCFGToRedis;
        /// <summary>
        /// Name of the file placed in each TempN slot; it holds the process ID of the owning
        /// instance as plain text.
        /// </summary>
        private static string PocessIDFile = "Tc2PID.txt";
        /// <summary>
        /// Number of same-named processes seen by the last OpenTempFolder call; it is also the
        /// first slot index that call tries.
        /// </summary>
        private static int TC2ProcessCount = 0;
        /// <summary>
        /// Snapshot of those processes, used to decide whether the PID recorded in a slot belongs
        /// to an instance that is still running.
        /// </summary>
        private static System.Diagnostics.Process[] TC2ProcessArray;


        public static bool DefaultControlTypeIsBcs;
        public static bool ReadTsiListFromTc2File;
        public static bool TsiOnlineByDefault;                      // initialize all TSIs as online
        public static bool TsiOnlineIfPingable;
        public static bool AllowRedisContinueCommand;
        public static bool UploadTc2FileOnlyOnChange;
        public static bool UploadTc2FileOnExit;
        public static bool UploadTc2FileOnFileSave;
        public static bool UploadTc2FileOnConfigSend;
        public static bool PublishLoadOnSaveOnConfigSend;
        public static bool LoadConfigurationDirectlyfromRedisServer;
        public static bool PromptOnTsiReboot;
        public static bool PromptOnRunningConfigChange;
        public static bool CopyTemplateFilesToTSI4000;
        public static bool ExtractUsedTemplates;
        /// <summary>
        /// Cleared by DefaultConfig and never persisted.
        /// </summary>
        public static bool DisplayLowLevelSSHConnectingStatus;
        public static bool DisablePacketStuffing;
        public static bool PrecheckTsiConnections;                  // timeout based ping
        public static int PrecheckTimeout;
        public static bool LcpVariablesSave;                        // don't bother saving LCP vaiables - just work on TSI as part of selective backup/download
        public static bool EnableTxiTcpFlag;                        // faster command support by allowing commands to return as soon as TCP ack'ed
        public static bool LegacyGPIDTSpec;					        // recover address scoping on indirect dests	
        public static bool legacySdMsgFormat;                       // porting of XML CSD messages to b3 02 10 04 df 03 etc
        public static bool UseDefaultCredentials;
        /// <summary>
        /// Loaded with default 7, then forced to 7 whenever DefaultControlTypeIsBcs is true.
        /// </summary>
        public static int defaultCredentialsUsageCode;
        public static bool EnableTsiControl;                        // solve problem of taken control remotely and blocked 
        public static bool LeanEditing;
        public static bool LeanEditingSave;                         // remember editing style
        public static bool ConfigOpenCloseMsgs;
        public static bool DisableSaveInMenu;                       // clean up UI for version ambivalence (function supported and deprecated simultaenously)
        public static bool ReplaceTSIIP;                            // clean  up prompt for port substitution
        public static bool EnableColumnSorts;                       // ability to suppress behavior of column sorting
        /// <summary>
        /// Defaults to true when absent and is saved with the other DWORD flags.
        /// </summary>
        public static bool EnableNullProcessDetect;

        /// <summary>
        /// Computed once from the directory of the executing assembly's first module, so an
        /// assembly in D:\Tools gives D:\Tools\TC2Debug.txt; later calls return the cached string.
        /// </summary>
        public static string DebugLogFilePath
        {
            get
            {
                if (_DebugLogFilePath == null)
                    _DebugLogFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\TC2Debug.txt";
                return _DebugLogFilePath;
            }
        }

        /// <summary>
        /// Effective form of the stored flag: true only when _SendCFGToRedis is true and either
        /// Session.SessionFileHasRedisTSIs is true or NoRedisForUnknownTSIs is false. Example:
        /// stored flag true, NoRedisForUnknownTSIs true and no such TSIs in the session gives
        /// false.
        /// </summary>
        public static bool SendCFGToRedis
        {
            get
            {
                bool useRedis = _SendCFGToRedis && (Session.SessionFileHasRedisTSIs || !NoRedisForUnknownTSIs);
                // Logs only when the stored flag is on but suppressed and the TSI list is
                // non-empty. Every such read writes to both the debug output and the error log
                // file, so a frequently polled caller produces one entry per call.
                if (_SendCFGToRedis && TSISystemList.tsiSystemList != null && TSISystemList.tsiSystemList.Count > 0 && !useRedis)
                {
                    int tsiCount = TSISystemList.tsiSystemList != null ? TSISystemList.tsiSystemList.Count : 0;
                    Utils.WriteDebugOutput40(String.Format("SendCFGToRedis={0} NoRedisForUnknownTSIs={1} HasRedisTSIs={2} tsisyslistCnt={3}", _SendCFGToRedis, NoRedisForUnknownTSIs, Session.SessionFileHasRedisTSIs, tsiCount), Utils.__FUNCTION__("SendCFGToRedis"), Utils.__LINE__(), true);
                    Utils.WriteErrorLog(String.Format("SendCFGToRedis={0} NoRedisForUnknownTSIs={1} HasRedisTSIs={2} tsisyslistCnt={3}", _SendCFGToRedis, NoRedisForUnknownTSIs, Session.SessionFileHasRedisTSIs, tsiCount), Utils.__FUNCTION__("SendCFGToRedis"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
                }
                return useRedis;
            }
            // Only the stored flag changes; the getter can still return false for the reasons
            // above.
            set
            {
                _SendCFGToRedis = value;
            }
        }

        /// <summary>
        /// Only does directory setup; LoadAppRegistrySettings calls it before any value is loaded.
        /// </summary>
        public static void DefaultAppConfig()
        {
            LoadDefaultDirectorySettings();
        }

        /// <summary>
        /// Chooses the hive from UseLocalMachineRegistry. RegistryKey.OpenSubKey returns null when
        /// the key is absent, which every caller here checks; the caller owns the returned key and
        /// closes it.
        /// </summary>
        public static RegistryKey OpenSubKey(string name, bool writable)
        {
            if (UseLocalMachineRegistry)   // condition set in LoadDefaults from registry
                return Registry.LocalMachine.OpenSubKey(name, writable);
            else
                return Registry.CurrentUser.OpenSubKey(name, writable);
        }

        /// <summary>
        /// Creates the path in the same hive that OpenSubKey reads. The created key object is not
        /// kept, so callers reopen the key with OpenSubKey afterwards.
        /// </summary>
        public static void CreateSubKey(string name)
        {
            if (UseLocalMachineRegistry)
                Registry.LocalMachine.CreateSubKey(name);
            else
                Registry.CurrentUser.CreateSubKey(name);
        }

        /// <summary>
        /// Plain forwarder to CreateSubKey, used by the writers; it behaves identically.
        /// </summary>
        public static void CreateSubKey2(string name)
        {
            CreateSubKey(name);
        }

        /// <summary>
        /// Sets the fields that LoadConfigRegistrySettings does not read through Load, so they hold
        /// values even when no registry key exists. The prompt lookup at the end of that method may
        /// overwrite ShowSetDefaultConfigOnExitPrompt afterwards.
        /// </summary>
        public static void DefaultConfig()
        {
            ShowSetDefaultConfigOnExitPrompt = true;
            PromptOpenSessionNextTime = true;
            LicensePort = DEFAULT_LICENSE_PORT;

            DisplayLowLevelSSHConnectingStatus = false;

        }

        /// <summary>
        /// Writes the app-level subset: startup session, folders, timeouts, ports, pacing and the
        /// MRU list. Returns true on success or when EnableRegistryWrites is false. Returns false
        /// after a warning box when any write throws; values written before the failure stay
        /// written.
        /// </summary>
        public static bool SaveAppRegistrySettings()
        {
            RegistryKey key = null;

            if (!EnableRegistryWrites)      // force not to write registry
                return true;

            try
            {
                // Opens the key writable, creates it on a miss, then reopens it. If the key still
                // cannot be opened, the first SetValue call on null throws and the catch reports
                // the failure.
                key = Config.OpenSubKey(SUBKEY, true);
                if (key == null)
                {
                    Config.CreateSubKey2(SUBKEY);
                    key = Config.OpenSubKey(SUBKEY, true);
                }

                Utils.WriteDebugOutput01(String.Format("StartupSessionTSI {0} {1} {2} {3} ", StartupSessionTsiName, Session.RemoteSessionTSIName, Utils.__LINE__(), Utils.__FUNCTION__("SaveAppRegistrySettings")));
                Trace.Write("Saving Session Name " + Utils.__FUNCTION__("SaveAppRegistrySettings") + " " + Utils.__LINE__());
                // The filtered form is stored. With _SendCFGToRedis and a TSI name only the file
                // name is kept, and without _SendCFGToRedis a path inside the temp folders becomes
                // an empty string, so no temp path survives a restart.
                key.SetValue(STARTUP_SESSION, GetStartupSessionFile(true), RegistryValueKind.String);
                // Empty unless SendCFGToRedis is true and a TSI name is set.
                key.SetValue(STARTUP_SESSION_TSINAME, GetStartupSessionTSIName(), RegistryValueKind.String);                    // allow remote TSI connection to web file
                // SavedCfgFolder, InstallFolder and LocalBackupFolder are written without a null
                // guard. RegistryKey.SetValue throws on a null value, so these fields must be
                // loaded before this runs.
                key.SetValue(SAVE_CONFIG_FOLDER, SavedCfgFolder, RegistryValueKind.String);
                key.SetValue(INSTALL_FOLDER, InstallFolder, RegistryValueKind.String);
                // A null custom interface is stored as an empty string, which
                // LoadConfigRegistrySettings reads back as "".
                key.SetValue(CUSTOM_INTERFACE, (CustomInterfaceFile != null ? CustomInterfaceFile : ""), RegistryValueKind.String);
                key.SetValue(LOCAL_BACKUP_FOLDER, LocalBackupFolder, RegistryValueKind.String);
                key.SetValue(CONNECT_TIMEOUT, ConnectTimeout, RegistryValueKind.DWord);
                key.SetValue(LICENSE_TIMEOUT, LicenseTimeout, RegistryValueKind.DWord);
                key.SetValue(LOGIN_TIMEOUT, LoginTimeout, RegistryValueKind.DWord);
                key.SetValue(PREDEFINED_TALLY_TYPE_NORMAL, DefinedTallyTypeNORMAL, RegistryValueKind.String);
                key.SetValue(REDIS_CONNECT_PORT, RedisTsiConnectPort, RegistryValueKind.DWord);
                key.SetValue(TSI_CONNECT_PORT, TSIConnectPort, RegistryValueKind.DWord);
                key.SetValue(TSCNET_CONNECT_PORT, TSCNetConnectPort, RegistryValueKind.DWord);
                key.SetValue(SSH_CONNECT_PORT, default_TSI4000_sshport, RegistryValueKind.DWord);
                // Only logs when OpenFolder equals the temp folder in _SendCFGToRedis mode; the
                // value written next is not changed.
                ValidateOpenFolder(Utils.__FUNCTION__("SaveAppRegistrySettings"), Utils.__LINE__());
                key.SetValue(OPEN_FOLDER, OpenFolder, RegistryValueKind.String);
                // Both save methods write the pacing values, so either one alone keeps them
                // current.
                key.SetValue(NETWORK_DELAY, NetworkDelay, RegistryValueKind.DWord);
                key.SetValue(NETWORK_BURST, NetworkBurst, RegistryValueKind.DWord);
                key.SetValue(SCHEDULER_DELAY, SchedulerDelay, RegistryValueKind.DWord);
                key.SetValue(SCHEDULER_BURST, SchedulerBurst, RegistryValueKind.DWord);
                key.SetValue(TCP_NO_DELAY, TcpNoDelay, RegistryValueKind.DWord);
                // Writes MRU1 up to MRU<Count>. Slots at or beyond Count keep whatever was stored
                // before. More than four entries would index past MRUConfigStrings and throw into
                // the catch.
                for (int i = 0; i < MRUList.Count; i++)
                    key.SetValue(MRUConfigStrings[i], MRUList[i], RegistryValueKind.String);
                key.Close();
                Trace.TraceEvent("saved to registry(startup session info) before closing application");
                return true;
            }
            catch (Exception ex)
            {
                if (key != null)
                    key.Close();
                MessageBox.Show("Error while saving registry settings to HKEY_LOCAL_MACHINE\\Software\\Gardadex Video\\Tally System Console 3.8", "Save Configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Trace.WriteException(ex);
            }
            return false;
        }

        /// <summary>
        /// Writes the full option set, including the folders set by LoadDefaultDirectorySettings
        /// and every flag read by LoadConfigRegistrySettings. It uses the same open-or-create
        /// pattern and return values as SaveAppRegistrySettings but does not write the MRU list.
        /// </summary>
        public static bool SaveConfigRegistrySettings()
        {
            RegistryKey key = null;

            if (!EnableRegistryWrites)      // force not to write registry
                return true;

            try
            {
                key = Config.OpenSubKey(SUBKEY, true);
                if (key == null)
                {
                    Config.CreateSubKey2(SUBKEY);
                    key = Config.OpenSubKey(SUBKEY, true);
                }
                // Booleans are written as DWORD values, 1 for true and 0 for false, and read back
                // with Convert.ToBoolean, which maps any non-zero number to true.
                key.SetValue(AUTOCONNECT, AutoConnect, RegistryValueKind.DWord);
                key.SetValue(DEFINITION_FOLDER, DefinitionsFolder, RegistryValueKind.String);
                key.SetValue(LIBRARY_FOLDER, LibraryFolder, RegistryValueKind.String);
                key.SetValue(WIZARD_FOLDER, WizardsFolder, RegistryValueKind.String);
                // The base temp folder is saved under the name LocalTempFolder. The per-instance
                // slot held in the LocalTempFolder field is never persisted; OpenTempFolder
                // chooses it again on each run.
                key.SetValue(REMOTE_TEMP_FOLDER, BaseLocalTempFolder, RegistryValueKind.String);
                key.SetValue(BACKUP_FOLDER, BackupFilesFolder, RegistryValueKind.String);
                key.SetValue(NETWORK_DELAY, NetworkDelay, RegistryValueKind.DWord);
                key.SetValue(NETWORK_BURST, NetworkBurst, RegistryValueKind.DWord);
                key.SetValue(SCHEDULER_DELAY, SchedulerDelay, RegistryValueKind.DWord);
                key.SetValue(SCHEDULER_BURST, SchedulerBurst, RegistryValueKind.DWord);
                key.SetValue(TCP_NO_DELAY, TcpNoDelay, RegistryValueKind.DWord);
                key.SetValue(GPI_INPUT_START_ZERO, GPIInputBeginAtZero, RegistryValueKind.DWord);
                key.SetValue(PREDEFINED_TALLY_TYPE_PROGRAM, DefinedTallyTypePGM, RegistryValueKind.String);
                key.SetValue(PREDEFINED_TALLY_TYPE_PRESET, DefinedTallyTypePST, RegistryValueKind.String);
                key.SetValue(DEFAULT_TALLY_AREA, DefaultTallyArea, RegistryValueKind.String);
                key.SetValue(FILTER_DA_DEVICE, FilterDADevice, RegistryValueKind.DWord);
                key.SetValue(CREATE_ALL_SOURCE_OVERRIDE, CreateAllSourceOverride, RegistryValueKind.DWord);
                key.SetValue(DA_INTERFACE_ACTIVE, UseActiveTSIForDAInterface, RegistryValueKind.DWord);
                key.SetValue(DA_INTERFACE_ID, DAInterfaceNumber, RegistryValueKind.DWord);
                key.SetValue(INCREMENTAL_TSI_UPDATE, IncrementalTSIUpdate, RegistryValueKind.DWord);
                key.SetValue(VALIDATE_TABLES, ValidateTables, RegistryValueKind.DWord);
                key.SetValue(SHOW_FULL_SESSION_PATH, ShowFullSessionPath, RegistryValueKind.DWord);
                key.SetValue(STYLEA_DEFAULT, StyleADefaultIdx, RegistryValueKind.DWord);
                key.SetValue(STYLEB_DEFAULT, StyleBDefaultIdx, RegistryValueKind.DWord);
                key.SetValue(CUSTOM_INTERFACE, (CustomInterfaceFile != null ? CustomInterfaceFile : ""), RegistryValueKind.String);
                key.SetValue(GPIO_DEVICE_ENABLE_FIRMWARE_SUPPORT, GpioDeviceEnableFirmwareSupport, RegistryValueKind.DWord);
                key.SetValue(GPI_3RD_PARTY_FIRMWARE_SUPPORT, Gpi3rdPartyFirmwareSupport, RegistryValueKind.DWord);
                key.SetValue(REDIS_WEBCONSOLE_FIRMWARE_SUPPORT, RedisWebconsoleFirmwareSupport, RegistryValueKind.DWord);
                Trace.Write("Saving Session Name " + Utils.__FUNCTION__("SaveConfigRegistrySettings") + " " + Utils.__LINE__());
                key.SetValue(STARTUP_SESSION, GetStartupSessionFile(true), RegistryValueKind.String);
                key.SetValue(STARTUP_SESSION_TSINAME, GetStartupSessionTSIName(), RegistryValueKind.String);        // allow remote TSI connection to web file

                key.SetValue(ADD_STATUS_DEVICE_PREFIX, AddStatusDevicePrefix, RegistryValueKind.DWord);
                key.SetValue(SELECT_DEFAULT_STYLE_ON_DRAGDROP, SelectDefaultStyleOnDragDrop, RegistryValueKind.DWord);
                key.SetValue(DEFAULT_DA_IMPORT_NAME, DefaultDAImportName, RegistryValueKind.String);
                // Enums are cast to int for the DWORD, and the loader casts them back.
                key.SetValue(DISPLAY_OBJ_OVERRIDE_METHOD, (int)DisplayObjectOverrideMethod, RegistryValueKind.DWord);
                key.SetValue(ADD_DEFAULT_IO_NAME, AddDefaultIONameWhenUsed, RegistryValueKind.DWord);
                key.SetValue(NAME_COLUMN_READONLY, NameColumnReadOnly, RegistryValueKind.DWord);
                key.SetValue(IGNORE_OLDER_BUILD_DATE, IgnoreOlderSavedBuildDate, RegistryValueKind.DWord);
                key.SetValue(DEFAULT_TALLY_TEXT_SIZE, DefaultTallyTextSize, RegistryValueKind.DWord);
                key.SetValue(DEFAULT_CUSTOM_TALLY_FONT_SIZE, CustomTallyFontSize, RegistryValueKind.DWord);

                key.SetValue(TSI_DIRECT_COMM_MODE, TSIDirectCommunicationMode, RegistryValueKind.DWord);
                key.SetValue(DIRECTED_NIC_BROADCAST_ON_DISCOVERY, DirectedNICBroadcastDiscovery, RegistryValueKind.DWord);
                key.SetValue(AUTOMATIC_CREATE_SWITCHER_BUS, CreateSwitcherBus, RegistryValueKind.DWord);
                key.SetValue(MAX_STATUS_DEVICE_NAME_LENGTH, MaxStatusDeviceNameLength, RegistryValueKind.DWord);
                key.SetValue(LIVE_EDIT_DIAGNOSTIC_VERBOSITY, LiveEditLogVerbosityBitMap, RegistryValueKind.DWord);
                // The UInt64 bit maps need QWORD values; the 32-bit map above stays a DWORD.
                key.SetValue(LIVE_EDIT_DIAGNOSTIC_VERBOSITY64_1, LiveEditLogVerbosityBitMap64_1, RegistryValueKind.QWord);
                key.SetValue(LIVE_EDIT_DIAGNOSTIC_VERBOSITY64_2, LiveEditLogVerbosityBitMap64_2, RegistryValueKind.QWord);
                key.SetValue(LIVE_EDIT_DIAGNOSTIC_ENABLE, LiveEditLogEnable, RegistryValueKind.DWord);
                key.SetValue(ENABLE_ERROR_LOG_MSG_BOX, ErrorLogMessageBoxEnabled, RegistryValueKind.DWord);
                key.SetValue(SHOW_TEMP_FOLDER, ShowTempFolder, RegistryValueKind.DWord);
                key.SetValue(SOFTWARE_TEST_CLICK_ENABLE, SoftwareTestClickEnable, RegistryValueKind.DWord);
                key.SetValue(PROMPT_FOR_PASSWORDS_CLICK_ENABLE, CredentialsRefreshEnable, RegistryValueKind.DWord);
                key.SetValue(TEMP_FILE_DELETE_ON_EXIT, NoTempFileDeleteOnExit, RegistryValueKind.DWord);
                key.SetValue(USE_MIN_BACKUP_FREESPACE, UseMinBackupFreeSpace, RegistryValueKind.DWord);
                key.SetValue(USE_MAX_BACKUP_SIZE, UseMaxBackupSize, RegistryValueKind.DWord);
                key.SetValue(MINIMUM_BACKUP_FREESPACE, MinBackupFreeSpace, RegistryValueKind.DWord);
                key.SetValue(MAXIMUM_BACKUP_SIZE, MaxBackupSize, RegistryValueKind.DWord);
                key.SetValue(USE_UDP_QUERY_INTERVAL, UseUdpQueryIntval, RegistryValueKind.DWord);
                key.SetValue(UDP_QUERY_INTERVAL, UdpQueryInterval, RegistryValueKind.DWord);
                key.SetValue(TABLE_SORT_METHOD, (int)TableSortMethod, RegistryValueKind.DWord);
                key.SetValue(XMIT_READONLY_ENTRIES, TransmitReadOnlyEntries, RegistryValueKind.DWord);
                key.SetValue(VGPI_DEFAULT_PREFIX, VGPIOutputDefaultPrefix, RegistryValueKind.String);
                key.SetValue(PROMPT_SAVE_ON_EXIT, ShowSaveConfigOnExitPrompt, RegistryValueKind.DWord);
                key.SetValue(AUTO_SAVE_ON_EXIT, AutoSaveConfigOnExit, RegistryValueKind.DWord);
                key.SetValue(PROMPT_SET_DEFAULT_CFG_ON_EXIT, ShowSetDefaultConfigOnExitPrompt, RegistryValueKind.DWord);
                key.SetValue(AUTO_SET_DEFAULT_CFG_ON_EXIT, AutoSetDefaultConfigOnExit, RegistryValueKind.DWord);
                key.SetValue(DISABLE_IO_SELECTION, DisableIOSelection, RegistryValueKind.DWord);
                key.SetValue(MERGE_BACKUP, MergeBkup, RegistryValueKind.DWord);
                key.SetValue(NORMAL_BACKUP, NormalBkup, RegistryValueKind.DWord);
                key.SetValue(SEND_ONLY_SRC_SHORTLONGNAME, SendOnlySrcWithShortLongName, RegistryValueKind.DWord);
                key.SetValue(SOURCE_TREE_SHOW_OVERRIDES, SourceTreeShowNameOverrides, RegistryValueKind.DWord);
                key.SetValue(TSI_CONFIG_AUTO_SELECT, TSIConfigAutoSelect, RegistryValueKind.DWord);
                key.SetValue(TSI_CONFIG_SELECT_ON_DOWNLOAD, TSIConfigSelectOnDownload, RegistryValueKind.DWord);
                key.SetValue(KEEP_DIALOG_BOXES_ON_TOP, KeepDialogBoxesOnTop, RegistryValueKind.DWord);
                key.SetValue(RESTART_SYSTEM_ON_STATUS_DEVICE_RENAME, RestartSystemOnStatusDeviceRename, RegistryValueKind.DWord);
                key.SetValue(TSI_CONFIG_DOWNLOAD_ON_SELECT, TSIConfigDownloadOnSelect, RegistryValueKind.DWord);
                key.SetValue(TSI_REBOOT_ON_CURRENT_UPLOAD, TSIRebootOnCurrentUpload, RegistryValueKind.DWord);
                key.SetValue(NO_REDIS_FOR_UNKNOWN_TSIS, NoRedisForUnknownTSIs, RegistryValueKind.DWord);
                Utils.WriteDebugOutput01(String.Format("StartupSessionTSI {0} {1} {2} {3} ", StartupSessionTsiName, Session.RemoteSessionTSIName, Utils.__LINE__(), Utils.__FUNCTION__("SaveConfigRegistrySettings")));
                // The raw stored flag is saved, not the SendCFGToRedis property, so a mode that
                // was only suppressed by NoRedisForUnknownTSIs is still saved as on.
                key.SetValue(SEND_CFG_TO_REDIS, _SendCFGToRedis, RegistryValueKind.DWord);

                key.SetValue(READ_TSILIST_FROM_TC2, ReadTsiListFromTc2File, RegistryValueKind.DWord);
                key.SetValue(TSI_ONLINE_BY_DEFAULT, TsiOnlineByDefault, RegistryValueKind.DWord);
                key.SetValue(TSI_ONLINE_IF_PINGABLE, TsiOnlineIfPingable, RegistryValueKind.DWord);
                key.SetValue(ALLOW_REDIS_CONTINUE_COMMAND, AllowRedisContinueCommand, RegistryValueKind.DWord);

                key.SetValue(UPLOAD_ONLY_ON_CHANGE, UploadTc2FileOnlyOnChange, RegistryValueKind.DWord);
                key.SetValue(UPLOAD_ON_EXIT, UploadTc2FileOnExit, RegistryValueKind.DWord);
                key.SetValue(UPLOAD_ON_FILE_SAVE, UploadTc2FileOnFileSave, RegistryValueKind.DWord);
                key.SetValue(UPLOAD_ON_CONFIG_SEND, UploadTc2FileOnConfigSend, RegistryValueKind.DWord);
                key.SetValue(PUBLISH_LOADONSAVE_ON_CONFIG_SEND, PublishLoadOnSaveOnConfigSend, RegistryValueKind.DWord);

                key.SetValue(LOAD_CONFIGURATION_DIRECTLY_FROM_REDIS_SERVER, LoadConfigurationDirectlyfromRedisServer, RegistryValueKind.DWord);

                key.SetValue(DISABLE_PACKET_SUFFING, DisablePacketStuffing, RegistryValueKind.DWord);
                Utils.WriteDebugOutput47(String.Format("writing PrecheckTsiConnections {0} to registry", PrecheckTsiConnections), Utils.__FUNCTION__("SaveConfigRegistrySettings"), Utils.__LINE__());
                key.SetValue(PRECHECK_CONNECTIONS, PrecheckTsiConnections, RegistryValueKind.DWord);
                key.SetValue(PRECHECK_TIMEOUT, PrecheckTimeout, RegistryValueKind.DWord);

                key.SetValue(PROMPT_ON_RUNNING_CONFIG_CHANGE, PromptOnRunningConfigChange, RegistryValueKind.DWord);
                key.SetValue(PROMPT_ON_TSI_REBOOT, PromptOnTsiReboot, RegistryValueKind.DWord);

                key.SetValue(COPY_TEMPLATE_FILES, CopyTemplateFilesToTSI4000, RegistryValueKind.DWord);
                key.SetValue(EXTRACT_USED_TEMPLATES, ExtractUsedTemplates, RegistryValueKind.DWord);

                key.SetValue(LEGACY_GPI_DT_SPEC, LegacyGPIDTSpec, RegistryValueKind.DWord);
                key.SetValue(ENABLE_TXI_TCP_FLAG, EnableTxiTcpFlag, RegistryValueKind.DWord);

                key.SetValue(LEGACY_SD_MSG_FORMAT, legacySdMsgFormat, RegistryValueKind.DWord);
                key.SetValue(DEFAULT_CONTROL_TYPE_IS_BCS, DefaultControlTypeIsBcs, RegistryValueKind.DWord);
                key.SetValue(USE_DEFAULT_CREDENTIALS, UseDefaultCredentials, RegistryValueKind.DWord);
                key.SetValue(DEFAULT_CRED_USAGE, defaultCredentialsUsageCode, RegistryValueKind.DWord);

                key.SetValue(LEAN_EDITING_SAVE, LeanEditingSave, RegistryValueKind.DWord);
                // Lean editing is persisted only when LeanEditingSave is on. LeanEditingSave false
                // with LeanEditing true stores 0, so the next load starts with LeanEditing false.
                key.SetValue(LEAN_EDITING, LeanEditingSave && LeanEditing, RegistryValueKind.DWord);
                key.SetValue(LCP_VARIABLES_SAVE, LcpVariablesSave, RegistryValueKind.DWord);
                key.SetValue(ENABLE_TSI_CONTROL, EnableTsiControl, RegistryValueKind.DWord);

                key.SetValue(CONFIG_OPEN_CLOSE_MESSAGES, ConfigOpenCloseMsgs, RegistryValueKind.DWord);
                key.SetValue(ENABLE_COLUMN_SORTS, EnableColumnSorts, RegistryValueKind.DWord);
                key.SetValue(ENABLE_NULL_PROCESS_DETECT, EnableNullProcessDetect, RegistryValueKind.DWord);

                key.Close();
                Trace.TraceEvent("Saved configuration to registry.");
                return true;
            }
            catch (Exception ex)
            {
                if (key != null)
                    key.Close();
                MessageBox.Show("Error while saving registry settings to HKEY_LOCAL_MACHINE\\Software\\Gardadex Video\\Tally System Console 3.8", "Save Configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Trace.WriteException(ex);
            }
            return false;
        }

        /// <summary>
        /// Writes only the MRU slots. It does not check EnableRegistryWrites, so AddMRUItem still
        /// updates the registry when writes are disabled.
        /// </summary>
        public static bool SaveMRUListRegSetting()
        {
            RegistryKey key = null;

            try
            {
                key = Config.OpenSubKey(SUBKEY, true);
                if (key == null)
                {
                    Config.CreateSubKey2(SUBKEY);
                    key = Config.OpenSubKey(SUBKEY, true);
                }
                for (int i = 0; i < MRUList.Count; i++)
                    key.SetValue(MRUConfigStrings[i], MRUList[i], RegistryValueKind.String);
                key.Close();
                Trace.TraceEvent("MRU List is saved to registry");
                return true;
            }
            catch (Exception ex)
            {
                if (key != null)
                    key.Close();
                MessageBox.Show("Error while saving MRU List to registry", "Save Configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Trace.WriteException(ex);
            }
            return false;
        }
        /// <summary>
        /// Fixed value names for the four recent-file slots; their count caps how many MRUList
        /// entries can be saved.
        /// </summary>
        static readonly string[] MRUConfigStrings = { "MRU1", "MRU2", "MRU3", "MRU4" };
        /// <summary>
        /// Most recent entry first. AddMRUItem keeps the list at four or fewer entries, and
        /// LoadAppRegistrySettings refills it from the slots.
        /// </summary>
        public static List<string> MRUList = new List<string>();

        /// <summary>
        /// Converts a raw registry object into the field type; Convert.ToInt32, Convert.ToBoolean,
        /// Convert.ToString and small lambdas all fit.
        /// </summary>
        delegate T ConvertDlg<T>(object src);
        delegate void SetValue(string name, object value, RegistryValueKind valueKind);
        // Converts 'str' DWORD registry key into an 'int' parameter value in 'param'.
        // 'str' is the name of key to look for in the registry, '_param' is the target parameter.
        // If you want to read a val from registry you should pass it by reference. This is due 
        // to the fact that functions in C# do not interact with the values passed by value and 
        // store the values passed directly. As an example, calling  
        //      Load(SomeRegObject, PARAMETER_NAME, ref DefaultValue, default_PARAMETER_NAME_value);
        // will modely the contents of the  variable 'DefaultValue' itself, whereas in other case, 
        //      Load(SomeRegObject, PARAMETER_NAME, DefaultValue, default_PARAMETER_NAME_value);
        // may result in contents of the DefaultValue variable not being modified.
        static void Load<T>(RegistryKey key, string Name, ref T variable, T defaultVariable, ConvertDlg<T> convert)
        {
            // The null-conditional leaves tempVar null when key is null, so no registry call is
            // made in that case.
            var tempVar = key?.GetValue(Name);

            if (key is null)
            {
                // default value load
                variable = defaultVariable;
            }
            else
            {
                // check return value  -- default value load
                if (tempVar == null)
                {
                    variable = defaultVariable;
                }
                else
                {
                    // Conversion errors are not caught here. A string "abc" stored for an int
                    // field makes Convert.ToInt32 throw, which ends the caller's whole sequence of
                    // loads in its catch.
                    variable = convert(tempVar);
                }
            }

            // check return value  -- default value load
            if(variable == null)
            {
                // Only reference types can reach this branch. An example is a lambda that returns
                // OpenFolder while OpenFolder is still null, which then falls back to the default
                // passed in.
                variable = defaultVariable;
            }
        }


        /// <summary>
        /// Thin generic wrapper around RegistryKey.SetValue; key must be open and writable.
        /// </summary>
        public static void Store<T>(RegistryKey key, string Name, T variable, RegistryValueKind k )
        {
            key.SetValue(Name, variable, k);
        }


        private void test()
        {
            Config.Load<bool>(null, "RegVariableName", ref testVariable, false, Convert.ToBoolean);
            Config.Store<bool>(null, "RegVariableName", testVariable, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Returns the raw stored object, or null when the key or value is missing or the read
        /// fails. No boolean conversion happens here; the caller converts.
        /// </summary>
        public static object LoadConfigRegSetting_Bool(string regSetName)
        {
            RegistryKey key = null;

            try
            {
                key = Config.OpenSubKey(SUBKEY, false);
                // Falls back to HKCU when the chosen hive has no key; with UseLocalMachineRegistry
                // false this repeats the same lookup.
                if (key == null)
                    key = Registry.CurrentUser.OpenSubKey(SUBKEY, false);


                if (key != null)
                {
                    var tmp = key.GetValue(regSetName);
                    key.Close();
                    return tmp;
                }
                    
            }
            catch (Exception ex)
            {
                if (key != null)
                    key.Close();
                Trace.WriteException(ex);
            }
            return null;
        }


        /// <summary>
        /// Computes the per-user and application folders, creates the documents and temp folders
        /// when missing, migrates the shipped TSI list and old backups out of the install folder,
        /// and loads the folder settings. Any exception ends the method through the outer catch,
        /// and fields not reached yet stay unchanged.
        /// </summary>
        public static void LoadDefaultDirectorySettings()
        {
            const string WIZARD_FOLDER_NAME = "Wizards";
            const string PROGRAM_SETTINGS = ".config";
            string exePath;
            string exeName;
            string myAppFolder;
            string myTempFolder;
            string homeFolder;
            // OpenTempFolder later counts processes with this name to choose a temp slot.
            ProcessName = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
            // For Mono: the process is mono-sgen; the help file takes the program's name, which is
            // the process name on Windows.
            HelpfileName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + ".chm";

            RegistryKey key = null;

            try
            {
                // A failure to open or create the key is only logged. key then stays null, and
                // every Load below assigns its default.
                try
                {
                    key = Config.OpenSubKey(SUBKEY, false);		// read only
                    if (key == null)
                    {
                        // Creates the key and reopens it read-only; if that still yields null, the
                        // thrown exception is logged by the catch below.
                        Config.CreateSubKey(SUBKEY);
                        key = Config.OpenSubKey(SUBKEY, false);
                        if (key == null)
                            throw new Exception("Unable to create/open registry key " + SUBKEY);
                    }
                }
                catch (Exception keyExcp)
                {
                    Trace.WriteException(keyExcp);
                }

                exePath = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                exeName = Path.GetFileName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                // The trailing backslash matters: InstallFolder and every path built from it are
                // joined by concatenation.
                myAppFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName)+@"\";
                // Per-user folder in the documents directory; TsiListFilePath,
                // ObjectExportFilePath and the default backup and open folders are built under it.
                homeFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "Tally System Console 3.8" + @"\";
                // Path.GetTempPath already ends with a separator, so this gives a subfolder of the
                // user temp directory with a trailing backslash; it becomes the default
                // BaseLocalTempFolder.
                myTempFolder = System.IO.Path.GetTempPath() + @"" + "Tally System Console 3.8" + @"\";  // use separate temp folder, there's no longer one for common settings

                if (!Directory.Exists(homeFolder))
                    Directory.CreateDirectory(homeFolder);

                if (!Directory.Exists(myTempFolder))
                    Directory.CreateDirectory(myTempFolder);
                Utils.Valid(!String.IsNullOrEmpty(myTempFolder), "system temp folder not found");

                Load(key, INSTALL_FOLDER, ref InstallFolder, UseLocalMachineRegistry ? myAppFolder : myAppFolder, Convert.ToString);         // always just the UI directory

                // Whatever was loaded above is replaced with the executable's folder; the defaults
                // below use this value.
                InstallFolder = myAppFolder;         // install always from where it's executing

                ProgramSettingsFilePath = myAppFolder + exeName + PROGRAM_SETTINGS;
                // The error log sits beside the executable, not in the documents folder.
                ErrorLogFilePath = InstallFolder + "ErrorLog.txt";
                TsiListFilePath = homeFolder + Constants.default_tsiview_list;
                ObjectExportFilePath = homeFolder + Constants.default_object_export_file;

                // move default file in installation directory into working directory to support versioning and installing on protected dirs
                var defaultTsiList = InstallFolder + Constants.default_tsiview_list;
                // One-time move of the shipped TSI list into the user's documents folder. An
                // existing working copy is never overwritten. Once moved, the install copy is
                // gone; when it cannot be removed from the install folder, it is copied instead.
                if (File.Exists(defaultTsiList)  && !File.Exists(TsiListFilePath))
                {
                    try
                    {
                        File.Move(defaultTsiList, TsiListFilePath); // cut now that we have a better working directory
                    }
                    catch (Exception moveExcp)
                    {
                        // If the move fails, for example because the install folder cannot be
                        // written, a copy is tried; a failed copy is only logged.
                        Trace.WriteException(moveExcp);
                        try
                        {
                            File.Copy(defaultTsiList, TsiListFilePath);
                        }
                        catch (Exception copyExcp)
                        {
                            Trace.WriteException(copyExcp);
                        }
                    }
                }


                // An empty string in the registry keeps the current OpenFolder. If that is still
                // null, Load's null check falls back to homeFolder.
                Load(key, OPEN_FOLDER, ref OpenFolder, homeFolder, (value) =>
                {
                    var tmp = Convert.ToString(value);
                    if (tmp.Length <= 0)
                    {
                        return OpenFolder;
                    }
                    else
                    {
                        return tmp;
                    }
                });

                ValidateOpenFolder(Utils.__FUNCTION__("LoadDefaultDirectorySettings"), Utils.__LINE__());

                // BaseLocalTempFolder defaults to the temp subfolder built above. Like OpenFolder,
                // it keeps its current value when the registry holds an empty string.
                Load(key, REMOTE_TEMP_FOLDER, ref BaseLocalTempFolder, string.IsNullOrEmpty(myTempFolder) ? homeFolder : myTempFolder, (value) =>
                {
                    var tmp = Convert.ToString(value);
                    if (tmp.Length <= 0)
                    {
                        return BaseLocalTempFolder;
                    }
                    else
                    {
                        return tmp;
                    }
                }); 
                // The definition and library folders default to the install folder itself.
                Load(key, DEFINITION_FOLDER, ref DefinitionsFolder, InstallFolder, Convert.ToString);

                Load(key, LIBRARY_FOLDER, ref LibraryFolder, InstallFolder , Convert.ToString);
                // The default wizards folder is InstallFolder plus Wizards and a backslash, so
                // C:\Apps\Tool\ gives C:\Apps\Tool\Wizards\.
                Load(key, WIZARD_FOLDER, ref WizardsFolder, InstallFolder + WIZARD_FOLDER_NAME + "\\", Convert.ToString);

                Load(key, BACKUP_FOLDER, ref BackupFilesFolder, homeFolder + Constants.TC2Backups +@"\", Convert.ToString);

                // transition folder(s)
                var targetPath = InstallFolder + Constants.TC2Backups;
                // One-time migration. It runs only when a backup folder still exists under the
                // install folder and the configured backup folder does not exist yet.
                if (Directory.Exists(targetPath) && !Directory.Exists(BackupFilesFolder))
                {
                    // The destination is created first and the old folder is then moved. If the
                    // move fails, CopyDirectory.Copy copies its contents instead.
                    Directory.CreateDirectory(BackupFilesFolder);
                    try
                    {
                        Directory.Move(targetPath, BackupFilesFolder);
                    }
                    catch (Exception)
                    {
                        // just do the save and get on with your life
                        try
                        {
                            CopyDirectory.Copy(targetPath, BackupFilesFolder);
                        }
                        catch (Exception CopyExcp)
                        {
                            Trace.WriteException(CopyExcp);
                        }

                    }
                    // overlay
                    if (Directory.Exists(BackupFilesFolder))
                    {
                        try
                        {
                            System.IO.DirectoryInfo dir = new DirectoryInfo(targetPath);
                            dir.MoveTo(targetPath + "Old");
                        }
                        catch (Exception dirMoveExcp)
                        {
                            Trace.WriteException(dirMoveExcp);
                        }
                        // If the old path still exists, the rename failed; the failure goes to the
                        // error log and startup continues.
                        if (Directory.Exists(targetPath))
                            Utils.WriteErrorLog8("Could not delete Old backup files", Utils.__FUNCTION__("LoadDefaultDirectorySettings"), Utils.__LINE__());
                    }
                }

            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }
        }

        /// <summary>
        /// Loads every option flag from SUBKEY after DefaultConfig. It falls back to HKCU and, when
        /// no key exists at all, to the default passed to each Load. On success it returns right
        /// after closing the key, so ValidateLocalBaseTempFolder at the end runs only when no key
        /// was found or an exception was caught.
        /// </summary>
        public static void LoadConfigRegistrySettings()
        {
            RegistryKey key = null;

            DefaultConfig();
            try
            {
                key = Config.OpenSubKey(SUBKEY, false);
                if (key == null)
                    key = Registry.CurrentUser.OpenSubKey(SUBKEY, false);

                // Each Load assigns the stored value or its default. A value that fails conversion
                // throws into the catch, so every field after it in this list keeps whatever it
                // held before the call.
                Load(key, DEFAULT_CUSTOM_TALLY_FONT_SIZE, ref CustomTallyFontSize, 8, Convert.ToInt32);
                Load(key, DEFAULT_TALLY_TEXT_SIZE, ref DefaultTallyTextSize, 0, Convert.ToInt32);
                Load(key, LIVE_EDIT_DIAGNOSTIC_VERBOSITY, ref LiveEditLogVerbosityBitMap, 255, Convert.ToInt32);
                Load(key, LIVE_EDIT_DIAGNOSTIC_VERBOSITY64_1, ref LiveEditLogVerbosityBitMap64_1, 255ul, Convert.ToUInt64);
                Load(key, LIVE_EDIT_DIAGNOSTIC_VERBOSITY64_2, ref LiveEditLogVerbosityBitMap64_2, 255ul, Convert.ToUInt64);
                Load(key, MAXIMUM_BACKUP_SIZE, ref MaxBackupSize, 2048, Convert.ToInt32);
                Load(key, MINIMUM_BACKUP_FREESPACE, ref MinBackupFreeSpace, 2048, Convert.ToInt32);
                Load(key, PRECHECK_TIMEOUT, ref PrecheckTimeout, 3000, Convert.ToInt32);
                Load(key, STYLEA_DEFAULT, ref StyleADefaultIdx, 3, Convert.ToInt32);
                Load(key, STYLEB_DEFAULT, ref StyleBDefaultIdx, 4, Convert.ToInt32);
                Load(key, MAX_STATUS_DEVICE_NAME_LENGTH, ref MaxStatusDeviceNameLength, Properties.Settings.Default.MaxStatusDeviceNameLength, Convert.ToInt32);
                Utils.WriteDebugOutput04(String.Format("LiveEditLogVerbosityBitMap64#1={0:X} {1}:{2}", LiveEditLogVerbosityBitMap64_1, Utils.__FUNCTION__("LoadConfigRegistrySettings"), Utils.__LINE__()));
                Load(key, GPIO_DEVICE_ENABLE_FIRMWARE_SUPPORT, ref GpioDeviceEnableFirmwareSupport, 0, Convert.ToInt32);
                Load(key, GPI_3RD_PARTY_FIRMWARE_SUPPORT, ref Gpi3rdPartyFirmwareSupport, 0, Convert.ToInt32);
                Load(key, REDIS_WEBCONSOLE_FIRMWARE_SUPPORT, ref RedisWebconsoleFirmwareSupport, 1, Convert.ToInt32);
                Load(key, UDP_QUERY_INTERVAL, ref UdpQueryInterval, 1, Convert.ToInt32);
                Load(key, ADD_DEFAULT_IO_NAME, ref AddDefaultIONameWhenUsed, false, Convert.ToBoolean);
                Load(key, ADD_STATUS_DEVICE_PREFIX, ref AddStatusDevicePrefix, false, Convert.ToBoolean);
                Load(key, AUTOCONNECT, ref AutoConnect, false, Convert.ToBoolean);
                Load(key, AUTOMATIC_CREATE_SWITCHER_BUS, ref CreateSwitcherBus, true, Convert.ToBoolean);
                Load(key, AUTO_SAVE_ON_EXIT, ref AutoSaveConfigOnExit, false, Convert.ToBoolean);
                Load(key, AUTO_SET_DEFAULT_CFG_ON_EXIT, ref AutoSetDefaultConfigOnExit, false, Convert.ToBoolean);
                Load(key, CONFIG_OPEN_CLOSE_MESSAGES, ref ConfigOpenCloseMsgs, true, Convert.ToBoolean);
                Load(key, ENABLE_COLUMN_SORTS, ref EnableColumnSorts, false, Convert.ToBoolean);
                Load(key, ENABLE_NULL_PROCESS_DETECT, ref EnableNullProcessDetect, true, Convert.ToBoolean);
                Load(key, COPY_TEMPLATE_FILES, ref CopyTemplateFilesToTSI4000, true, Convert.ToBoolean);
                Load(key, CREATE_ALL_SOURCE_OVERRIDE, ref CreateAllSourceOverride, false, Convert.ToBoolean);
                Load(key, DA_INTERFACE_ACTIVE, ref UseActiveTSIForDAInterface, true, Convert.ToBoolean);
                Load(key, DA_INTERFACE_ID, ref DAInterfaceNumber, 2, Convert.ToInt32);
                Load(key, DIRECTED_NIC_BROADCAST_ON_DISCOVERY, ref DirectedNICBroadcastDiscovery, false, Convert.ToBoolean);
                Load(key, DISABLE_IO_SELECTION, ref DisableIOSelection, false, Convert.ToBoolean);
                Load(key, ENABLE_ERROR_LOG_MSG_BOX, ref ErrorLogMessageBoxEnabled, false, Convert.ToBoolean);
                // ExtractUsedTemplates, DefaultControlTypeIsBcs and the send flag below take their
                // fallback from Properties.Settings instead of a literal.
                Load(key, EXTRACT_USED_TEMPLATES, ref ExtractUsedTemplates, Properties.Settings.Default.ExtractUsedTemplates, Convert.ToBoolean);
                Load(key, FILTER_DA_DEVICE, ref FilterDADevice, true, Convert.ToBoolean);
                Load(key, ENABLE_TXI_TCP_FLAG, ref EnableTxiTcpFlag, false, Convert.ToBoolean);
                Load(key, LCP_VARIABLES_SAVE, ref LcpVariablesSave, false, Convert.ToBoolean);
                Load(key, GPI_INPUT_START_ZERO, ref GPIInputBeginAtZero, false, Convert.ToBoolean);
                Load(key, IGNORE_OLDER_BUILD_DATE, ref IgnoreOlderSavedBuildDate, false, Convert.ToBoolean);
                Load(key, INCREMENTAL_TSI_UPDATE, ref IncrementalTSIUpdate, true, Convert.ToBoolean);
                Load(key, LEGACY_GPI_DT_SPEC, ref LegacyGPIDTSpec, false, Convert.ToBoolean);
                Load(key, LEGACY_SD_MSG_FORMAT, ref legacySdMsgFormat, false, Convert.ToBoolean);
                Load(key, DEFAULT_CONTROL_TYPE_IS_BCS, ref DefaultControlTypeIsBcs, Properties.Settings.Default.DefaultTC3Mode, Convert.ToBoolean);
                Load(key, USE_DEFAULT_CREDENTIALS, ref UseDefaultCredentials, true, Convert.ToBoolean);
                Load(key, DEFAULT_CRED_USAGE, ref defaultCredentialsUsageCode, 7, Convert.ToInt32);
                // Order matters: DefaultControlTypeIsBcs must already be loaded. When it is true,
                // the usage code is forced to 7 and UseDefaultCredentials to true, so a stored
                // code of 3 still yields 7.
                defaultCredentialsUsageCode = DefaultControlTypeIsBcs ? 7 : defaultCredentialsUsageCode;
                UseDefaultCredentials = DefaultControlTypeIsBcs || UseDefaultCredentials;
                Load(key, LEAN_EDITING_SAVE, ref LeanEditingSave, true, Convert.ToBoolean);
                // LEAN_EDITING was saved as LeanEditingSave && LeanEditing, so it reads true only
                // if both were on at save time.
                Load(key, LEAN_EDITING, ref LeanEditing, false, Convert.ToBoolean);
                Load(key, ENABLE_TSI_CONTROL, ref EnableTsiControl, true, Convert.ToBoolean);
                Load(key, LIVE_EDIT_DIAGNOSTIC_ENABLE, ref LiveEditLogEnable, false, Convert.ToBoolean);
                Load(key, MERGE_BACKUP, ref MergeBkup, false, Convert.ToBoolean);
                Load(key, NAME_COLUMN_READONLY, ref NameColumnReadOnly, false, Convert.ToBoolean);
                Load(key, NORMAL_BACKUP, ref NormalBkup, true, Convert.ToBoolean);
                Load(key, PRECHECK_CONNECTIONS, ref PrecheckTsiConnections, false, Convert.ToBoolean);
                Utils.WriteDebugOutput47(String.Format("reading PrecheckTsiConnections {0} from registry", PrecheckTsiConnections), Utils.__FUNCTION__("LoadConfigRegistrySettings"), Utils.__LINE__());
                Load(key, PROMPT_ON_RUNNING_CONFIG_CHANGE, ref PromptOnRunningConfigChange, true, Convert.ToBoolean);
                Load(key, TSI_ONLINE_IF_PINGABLE, ref TsiOnlineIfPingable, false, Convert.ToBoolean);
                Load(key, PROMPT_ON_TSI_REBOOT, ref PromptOnTsiReboot, true, Convert.ToBoolean);
                Load(key, PROMPT_SAVE_ON_EXIT, ref ShowSaveConfigOnExitPrompt, true, Convert.ToBoolean);
                Load(key, READ_TSILIST_FROM_TC2, ref ReadTsiListFromTc2File, false, Convert.ToBoolean);
                Load(key, TSI_ONLINE_BY_DEFAULT, ref TsiOnlineByDefault, true, Convert.ToBoolean);
                Load(key, SELECT_DEFAULT_STYLE_ON_DRAGDROP, ref SelectDefaultStyleOnDragDrop, true, Convert.ToBoolean);
                Load(key, SOFTWARE_TEST_CLICK_ENABLE, ref SoftwareTestClickEnable, false, Convert.ToBoolean);
                Load(key, PROMPT_FOR_PASSWORDS_CLICK_ENABLE, ref CredentialsRefreshEnable, false, Convert.ToBoolean);

                object objectValue;
                bool sendCfgToRedis = false;
                // Read into a local, then stored in the raw field _SendCFGToRedis; the default
                // follows DefaultTC3Mode, as DefaultControlTypeIsBcs does.
                Load(key, SEND_CFG_TO_REDIS, ref sendCfgToRedis, Properties.Settings.Default.DefaultTC3Mode, Convert.ToBoolean);
                _SendCFGToRedis = sendCfgToRedis;
                Load(key, SEND_ONLY_SRC_SHORTLONGNAME, ref SendOnlySrcWithShortLongName, false, Convert.ToBoolean);
                Load(key, SOURCE_TREE_SHOW_OVERRIDES, ref SourceTreeShowNameOverrides, false, Convert.ToBoolean);
                Load(key, SHOW_FULL_SESSION_PATH, ref ShowFullSessionPath, false, Convert.ToBoolean);
                Load(key, TEMP_FILE_DELETE_ON_EXIT, ref NoTempFileDeleteOnExit, false, Convert.ToBoolean);
                Load(key, TSI_CONFIG_AUTO_SELECT, ref TSIConfigAutoSelect, true, Convert.ToBoolean);
                Load(key, TSI_CONFIG_DOWNLOAD_ON_SELECT, ref TSIConfigDownloadOnSelect, true, Convert.ToBoolean);
                Load(key, TSI_CONFIG_SELECT_ON_DOWNLOAD, ref TSIConfigSelectOnDownload, false, Convert.ToBoolean);
                Load(key, RESTART_SYSTEM_ON_STATUS_DEVICE_RENAME, ref RestartSystemOnStatusDeviceRename, false, Convert.ToBoolean);
                Load(key, KEEP_DIALOG_BOXES_ON_TOP, ref KeepDialogBoxesOnTop, false, Convert.ToBoolean);
                Load(key, TSI_DIRECT_COMM_MODE, ref TSIDirectCommunicationMode, false, Convert.ToBoolean);
                Load(key, TSI_REBOOT_ON_CURRENT_UPLOAD, ref TSIRebootOnCurrentUpload, true, Convert.ToBoolean);
                Load(key, UPLOAD_ONLY_ON_CHANGE, ref UploadTc2FileOnlyOnChange, true, Convert.ToBoolean);
                Load(key, UPLOAD_ON_CONFIG_SEND, ref UploadTc2FileOnConfigSend, true, Convert.ToBoolean);
                Load(key, ALLOW_REDIS_CONTINUE_COMMAND, ref AllowRedisContinueCommand, false, Convert.ToBoolean);
                Load(key, PUBLISH_LOADONSAVE_ON_CONFIG_SEND, ref PublishLoadOnSaveOnConfigSend, true, Convert.ToBoolean);
                Load(key, LOAD_CONFIGURATION_DIRECTLY_FROM_REDIS_SERVER, ref LoadConfigurationDirectlyfromRedisServer, false, Convert.ToBoolean);
                Load(key, UPLOAD_ON_EXIT, ref UploadTc2FileOnExit, true, Convert.ToBoolean);
                Load(key, UPLOAD_ON_FILE_SAVE, ref UploadTc2FileOnFileSave, true, Convert.ToBoolean);
                Load(key, USE_MAX_BACKUP_SIZE, ref UseMaxBackupSize, true, Convert.ToBoolean);
                Load(key, USE_MIN_BACKUP_FREESPACE, ref UseMinBackupFreeSpace, true, Convert.ToBoolean);
                Load(key, USE_UDP_QUERY_INTERVAL, ref UseUdpQueryIntval, true, Convert.ToBoolean);
                Load(key, VALIDATE_TABLES, ref ValidateTables, true, Convert.ToBoolean);
                Load(key, XMIT_READONLY_ENTRIES, ref TransmitReadOnlyEntries, true, Convert.ToBoolean);
                Load(key, NO_REDIS_FOR_UNKNOWN_TSIS, ref NoRedisForUnknownTSIs, true, Convert.ToBoolean);
                Load(key, DISABLE_PACKET_SUFFING, ref DisablePacketStuffing, false, Convert.ToBoolean);
                Load(key, SHOW_TEMP_FOLDER, ref ShowTempFolder, false, Convert.ToBoolean);
                // String settings: CustomInterfaceFile and the startup session values default to
                // empty strings, DefaultDAImportName to "*DA" and VGPIOutputDefaultPrefix to "V_".
                Load(key, CUSTOM_INTERFACE, ref CustomInterfaceFile, "", Convert.ToString);
                Load(key, DEFAULT_DA_IMPORT_NAME, ref DefaultDAImportName, "*DA", Convert.ToString);
                Load(key, DEFAULT_TALLY_AREA, ref DefaultTallyArea, DEFAULT_TALLY_AREA, Convert.ToString);
                Load(key, PREDEFINED_TALLY_TYPE_PRESET, ref DefinedTallyTypePST, PREDEFINED_TALLY_TYPE_PRESET, Convert.ToString);
                Load(key, PREDEFINED_TALLY_TYPE_PROGRAM, ref DefinedTallyTypePGM, PREDEFINED_TALLY_TYPE_PROGRAM, Convert.ToString);
                Load(key, STARTUP_SESSION, ref StartupSessionFile, "", Convert.ToString);
                Load(key, STARTUP_SESSION_TSINAME, ref StartupSessionTsiName, "", Convert.ToString);
                Load(key, VGPI_DEFAULT_PREFIX, ref VGPIOutputDefaultPrefix, "V_", Convert.ToString);
                // The lambda casts the stored integer to the enum. C# accepts any integer in such
                // a cast, so an unknown stored number becomes an unnamed enum value rather than an
                // error.
                Load(key, TABLE_SORT_METHOD, ref TableSortMethod, TableSortMethods.BY_ORDERED_SEQUENCE, (value) => (TableSortMethods)Convert.ToInt32(value));
                Load(key, DISPLAY_OBJ_OVERRIDE_METHOD, ref DisplayObjectOverrideMethod, DisplayObjectOverrideTypes.TEXT_OVERRIDE, (value) => (DisplayObjectOverrideTypes)Convert.ToInt32(value));

                // No key in either hive: every Load above already assigned its default, and the
                // prompt flag is set to true here.
                if (key is null)
                {
                    TableSortMethod = TableSortMethods.BY_ORDERED_SEQUENCE;
                    DisplayObjectOverrideMethod = DisplayObjectOverrideTypes.TEXT_OVERRIDE;
                    ShowSetDefaultConfigOnExitPrompt = true;
                    Trace.LogError("No configuration found in registry.  Using default settings.");
                }
                else
                {
                    // Prompt precedence: PromptSetDefaultConfigOnExit if stored, else
                    // PromptOpenSessionNextTime, else the true set by DefaultConfig. Example: if
                    // only PromptOpenSessionNextTime = 0 is stored, the result is false.
                    if ((objectValue = key.GetValue(PROMPT_SET_DEFAULT_CFG_ON_EXIT)) != null)
                        ShowSetDefaultConfigOnExitPrompt = Convert.ToBoolean(objectValue);
                    else if ((objectValue = key.GetValue(PROMPT_OPEN_SESSION_NEXT_TIME)) != null)
                        ShowSetDefaultConfigOnExitPrompt = Convert.ToBoolean(objectValue);

                    key.Close();
                    Trace.TraceEvent("Loaded configuration from registry.");
                    // Returning here skips ValidateLocalBaseTempFolder on the normal path.
                    return;
                }
            }
            catch (Exception ex)
            {
                if (key != null)
                    key.Close();
                MessageBox.Show("Error while loading configuration from registry", "Load Configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Trace.WriteException(ex);
            }
            // Reached only when no key was found or the load threw. It reads
            // BaseLocalTempFolder.Length, so BaseLocalTempFolder must be non-null by now.
            ValidateLocalBaseTempFolder();
        }

        /// <summary>
        /// Runs DefaultAppConfig first so InstallFolder and the other folders exist before they
        /// serve as defaults, then loads ports, timeouts, pacing, the startup session and the MRU
        /// list. A missing key leaves every field at its default and the MRU list untouched. An
        /// exception shows a warning and stops the remaining loads.
        /// </summary>
        public static void LoadAppRegistrySettings()
        {
            RegistryKey key = null;

            DefaultAppConfig();
            try
            {
                key = Config.OpenSubKey(SUBKEY, false);
                if (key == null)
                    key = Registry.CurrentUser.OpenSubKey(SUBKEY, false);

                // The SSH port defaults to 22 through DEFAULT_SSH_PORT; the connect, license and
                // login timeouts default to 4000, 5000 and 3000.
                Load(key, SSH_CONNECT_PORT, ref default_TSI4000_sshport, DEFAULT_SSH_PORT, Convert.ToInt32);
                Load(key, CONNECT_TIMEOUT, ref ConnectTimeout, 4000, Convert.ToInt32);
                Load(key, PREDEFINED_TALLY_TYPE_NORMAL, ref DefinedTallyTypeNORMAL, PREDEFINED_TALLY_TYPE_NORMAL, Convert.ToString);

                Load(key, SAVE_CONFIG_FOLDER, ref SavedCfgFolder, InstallFolder, Convert.ToString);
                // The ref target is a static field of Utils, not of Config.
                Load(key, ERROR_LOG_VERBOSITY, ref Utils.ErrorLogVerbosity, Constants.DefaultErrorLogVerbosity, Convert.ToInt32);

                Load(key, LICENSE_TIMEOUT, ref LicenseTimeout, 5000, Convert.ToInt32);
                Load(key, LOCAL_BACKUP_FOLDER, ref LocalBackupFolder, InstallFolder, Convert.ToString);
                Load(key, LOGIN_TIMEOUT, ref LoginTimeout, 3000, Convert.ToInt32);
                Load(key, NETWORK_BURST, ref NetworkBurst, 100, Convert.ToInt32);
                Load(key, NETWORK_DELAY, ref NetworkDelay, 10, Convert.ToInt32);
                Load(key, SCHEDULER_BURST, ref SchedulerBurst, Properties.Settings.Default.SchedulerBurst, Convert.ToInt32);
                Load(key, SCHEDULER_DELAY, ref SchedulerDelay, Properties.Settings.Default.SchedulerDelay, Convert.ToInt32);
                Load(key, TCP_NO_DELAY, ref TcpNoDelay, false, Convert.ToBoolean);

                Utils.WriteDebugOutput25(String.Format("{0} {1} schedDelay={2} {3} ", Utils.__FUNCTION__("LoadAppRegistrySettings"), Utils.__LINE__(), SchedulerBurst, SchedulerDelay), true);

                // TSIConnectionPort and TSCConnectionPort later choose among these ports according
                // to SendCFGToRedis. RedisTscnetConnectPort falls back to DEFAULT_TSCNET_PORT,
                // 10015, the same default as TSCNetConnectPort.
                Load(key, REDIS_TSCNET_PORT, ref RedisTscnetConnectPort, DEFAULT_TSCNET_PORT, Convert.ToInt32);
                Load(key, REDIS_CONNECT_PORT, ref RedisTsiConnectPort, DEFAULT_REDIS_PORT, Convert.ToInt32);
                Load(key, TSCNET_CONNECT_PORT, ref TSCNetConnectPort, DEFAULT_TSCNET_PORT, Convert.ToInt32);

                Load(key, TSI_CONNECT_PORT, ref TSIConnectPort, DEFAULT_TSI_PORT, Convert.ToInt32);
                // No startup session by default, as in LoadConfigRegistrySettings.
                Load(key, STARTUP_SESSION, ref StartupSessionFile, "", Convert.ToString);
                Load(key, STARTUP_SESSION_TSINAME, ref StartupSessionTsiName, "", Convert.ToString);

                Load(key, SAVE_CONFIG_FOLDER, ref SavedCfgFolder, InstallFolder, Convert.ToString);

                if (key is null)
                {
                    Trace.LogError("No configuration found in registry.  Using default settings.");
                }
                else
                {
                    // Refilled in slot order, with empty or missing slots skipped, so the list
                    // compacts: MRU1 "a", MRU2 empty and MRU3 "c" give ["a", "c"].
                    MRUList.Clear();
                    foreach(var v in MRUConfigStrings)
                    {
                        var val = key.GetValue(v);
                        if (val != null && !string.IsNullOrEmpty(val.ToString()))
                        {
                            MRUList.Add(val.ToString());
                        }
                    }

                    key.Close();
                    Trace.TraceEvent("Loaded configuration from registry.");
                }

            }
            catch (Exception ex)
            {
                if (key != null)
                    key.Close();
                MessageBox.Show("Error while loading configuration from registry", "Load Configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Trace.WriteException(ex);
            }
        }

        //Write a configuration file in XML format, containing information on the available networks
        // and the configured TSIs
        public static void SaveConfigurationXML()
        {
            XmlTextWriter xwriter = null;
            try
            {
                // Overwrites SavedCfgFolder + "Configuration.xml"; the folder value needs its
                // trailing backslash. The output is a Configuration root with one network element
                // per networkList entry, each holding name and type children.
                xwriter = new XmlTextWriter(new StreamWriter(SavedCfgFolder + "Configuration.xml"));
                xwriter.Formatting = Formatting.Indented;
                xwriter.WriteStartDocument();
                xwriter.WriteStartElement("Configuration");
                for (int i = 0; i < networkList.Count; i++)
                {
                    xwriter.WriteStartElement("network");
                    xwriter.WriteStartElement("name");
                    xwriter.WriteString(networkList[i].Name);
                    xwriter.WriteEndElement();
                    xwriter.WriteStartElement("type");
                    xwriter.WriteString(networkList[i].NetworkType);
                    xwriter.WriteEndElement();
                    xwriter.WriteEndElement();
                }
                xwriter.WriteEndElement();
                Trace.TraceEvent("Saved configuration file.");
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }
            // Closing after the catch releases the file whether or not the write succeeded.
            if (xwriter != null)
                xwriter.Close();
        }

        /// <summary>
        /// Replaces networkList with the networks in Configuration.xml. A missing file returns
        /// without touching the list. A parse failure is logged, and the list keeps whatever was
        /// added before the failure.
        /// </summary>
        public static void LoadConfigurationXML()
        {
            var fi = new FileInfo(SavedCfgFolder + "Configuration.xml");
            XmlTextReader xreader = null;

            if (!fi.Exists)
                return;

            try
            {
                xreader = new XmlTextReader(SavedCfgFolder + "Configuration.xml");
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched.
                xreader.XmlResolver = null;
                xreader.WhitespaceHandling = WhitespaceHandling.None;
                xreader.MoveToContent();
                // Throws into the catch if the root is not Configuration. That happens before the
                // list is cleared, so a wrong file leaves networkList unchanged.
                xreader.ReadStartElement("Configuration");

                networkList.Clear();
                // Stops at the first element that is not network; for files written by
                // SaveConfigurationXML, that is the closing Configuration tag.
                while (!xreader.EOF && xreader.Name == "network")
                {
                    xreader.ReadStartElement("network");
                    TSINetwork newNetwork = new TSINetwork();
                    // ReadElementString also reads an empty element, as <type /> is written for a
                    // network without a type (or <name /> for one without a name).
                    newNetwork.Name = xreader.ReadElementString("name");
                    newNetwork.NetworkType = xreader.ReadElementString("type");
                    networkList.Add(newNetwork);
                    // Consumes the closing network tag so the reader sits on the next sibling for
                    // the loop test.
                    xreader.ReadEndElement();
                }

                Trace.TraceEvent("Loaded configuration XML.");
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }
            if (xreader != null)
                xreader.Close();
        }

        // Library files
        public static string[] GetActiveLibraries()
        {
            // Returns the string values under LIBRARY_SUBKEY in the order GetValueNames gives. Any
            // exception is swallowed, so the result holds whatever was collected up to that point;
            // a missing key gives an empty array.
            RegistryKey key = null;
            List<string> libraryList = new List<string>();

            try
            {
                key = Config.OpenSubKey(LIBRARY_SUBKEY, false);
                if (key == null)
                    key = Registry.CurrentUser.OpenSubKey(LIBRARY_SUBKEY, false);

                if (key != null)
                {
                    // Every value under the key is taken. A non-string value makes the cast throw,
                    // which ends the read with the entries gathered so far.
                    foreach (string name in key.GetValueNames())
                        libraryList.Add((string)key.GetValue(name));
                    key.Close();
                }
            }
            catch
            { }
            // Copies the list into a new array of exactly Count elements.
            string[] stringArray = new string[libraryList.Count];
            for (int i = 0; i < libraryList.Count; i++)
                stringArray[i] = libraryList[i];
            return stringArray;

        }

        /// <summary>
        /// Replaces the whole stored list. Every existing value is deleted, then each entry is
        /// written under its index, so ["a.lib", "b.lib"] becomes values "0" and "1". It does
        /// nothing when EnableRegistryWrites is false, and errors are only logged.
        /// </summary>
        public static void SaveActiveLibraries(string[] libraryList)
        {
            RegistryKey key = null;

            if (!EnableRegistryWrites)      // stop bothering to write registry
                return;

            try
            {
                key = Config.OpenSubKey(LIBRARY_SUBKEY, true);
                if (key == null)
                {
                    Config.CreateSubKey2(LIBRARY_SUBKEY);
                    key = Config.OpenSubKey(LIBRARY_SUBKEY, true);
                }
                if (key != null)
                {
                    foreach (string item in key.GetValueNames())
                        key.DeleteValue(item);          // previously client increments, but removes don't get cleaned out.  Just cleanse all keys every time

                    for (int i = 0; i < libraryList.Length; i++)
                        key.SetValue(i.ToString(), libraryList[i]);
                    key.Close();
                }
                else
                    Trace.LogError("Cannot open library subkey - no permission?");
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }
            finally
            {
                if (key != null)
                    key.Close();
            }

        }

        /// <summary>
        /// Normalizes the name through PhysicalSessionFile.GetLocalOrRemoteFileInfo and puts it at
        /// the top, trimming the list to four. Nothing is inserted when it already equals the top
        /// entry. A match further down is left in place, so the same file can appear twice. The
        /// list is saved to the registry on every call.
        /// </summary>
        public static void AddMRUItem(string filename)
        {
            if (MRUList.Count > 0)
            {
                // Compared after normalization, so two spellings that normalize to the same string
                // count as the same file.
                if (MRUList[0] != PhysicalSessionFile.GetLocalOrRemoteFileInfo(filename))
                {
                    Utils.WriteDebugOutput02(String.Format("MRU add {0} {1} {2} {3} ", filename, PhysicalSessionFile.GetLocalOrRemoteFileInfo(filename), Utils.__FUNCTION__("AddMRUItem"), Utils.__LINE__()));
                    MRUList.Insert(0, PhysicalSessionFile.GetLocalOrRemoteFileInfo(filename));

                    // The trim happens only in this branch; the other branch starts from an empty
                    // list and ends with one entry.
                    if (MRUList.Count > 4)
                        MRUList.RemoveAt(4);
                }
            }
            else
            {
                Utils.WriteDebugOutput02(String.Format("MRU add {0} {1} {2} ", PhysicalSessionFile.GetLocalOrRemoteFileInfo(filename), Utils.__FUNCTION__("AddMRUItem"), Utils.__LINE__()));
                MRUList.Insert(0, PhysicalSessionFile.GetLocalOrRemoteFileInfo(filename));
            }


            // Only the newest entry is compared with this instance's temp slot; a match shows an
            // information box, and the entry is kept.
            if (Utils.GetDirectoryWithTrailingBackslash(MRUList[0], true) == LocalTempFolder)     // only first entry tested
            {
                MessageBox.Show("Remote temp folder assigned to MRU list", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            SaveMRUListRegSetting();
        }

        /// <summary>
        /// Moves the first entry equal to filename to the top. The match is an exact string
        /// compare, without the normalization AddMRUItem applies. No match leaves the list
        /// unchanged, and nothing is saved here.
        /// </summary>
        public static void MoveMRUItemToTop(string filename)
        {
            for (int i = 0; i < MRUList.Count; i++)
            {
                if (MRUList[i] == filename)       // move this one to top
                {
                    MRUList.RemoveAt(i);
                    Utils.WriteDebugOutput02(String.Format("MRU move {0} {1} {2} ", filename, Utils.__FUNCTION__("MoveMRUItemToTop"), Utils.__LINE__()));
                    MRUList.Insert(0, filename);
                    return;
                }
            }
        }
        /// <summary>
        /// Reads the developer backup flag, starting from false. The key is opened writable so a
        /// missing value can be created as false. When the key does not exist, nothing is created
        /// and the flag stays false.
        /// </summary>
        public static void GetDevRegKeys()
        {
            RegistryKey key = null;

            DeveloperForceBkup = false;

            if (!EnableRegistryWrites)      // stop bothering to read registry
                return;
            try
            {
                key = Config.OpenSubKey(SUBKEY, true);

                if (key != null)
                {
                    // Development stuff

                    object objectValue;
                    if ((objectValue = key.GetValue(DEV_FORCE_BACKUP)) != null)
                        DeveloperForceBkup = Convert.ToBoolean(objectValue);
                    else
                        key.SetValue(DEV_FORCE_BACKUP, DeveloperForceBkup, RegistryValueKind.DWord);

                    key.Close();
                    return;
                }
            }
            catch (Exception ex)
            {
                if (key != null)
                    key.Close();
                MessageBox.Show("Error while loading configuration from registry", "Load Configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Trace.WriteException(ex);
            }
        }


        /// <summary>
        /// Persists only TSIConfigAutoSelect, using the same open-or-create pattern as the bulk
        /// save; the two setters below do the same for their own flag.
        /// </summary>
        public static void SetTSIConfigAutoSelect()
        {
            RegistryKey key = null;
            if (!EnableRegistryWrites)      // stop bothering to write registry
                return;
            try
            {
                key = Config.OpenSubKey(SUBKEY, true);
                if (key == null)
                {
                    Config.CreateSubKey2(SUBKEY);
                    key = Config.OpenSubKey(SUBKEY, true);
                }
                key.SetValue(TSI_CONFIG_AUTO_SELECT, TSIConfigAutoSelect, RegistryValueKind.DWord);
                key.Close();
            }
            catch (Exception ex)
            {
                if (key != null)
                    key.Close();
                MessageBox.Show("Error while saving TSI Auto Select to registry", "Save Configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Trace.WriteException(ex);
            }
        }

        public static void SetTSIConfigSelectOnDownload()
        {
            RegistryKey key = null;
            if (!EnableRegistryWrites)      // stop bothering to write registry
                return;
            try
            {
                key = Config.OpenSubKey(SUBKEY, true);
                if (key == null)
                {
                    Config.CreateSubKey2(SUBKEY);
                    key = Config.OpenSubKey(SUBKEY, true);
                }
                key.SetValue(TSI_CONFIG_SELECT_ON_DOWNLOAD, TSIConfigSelectOnDownload, RegistryValueKind.DWord);
                key.Close();
            }
            catch (Exception ex)
            {
                if (key != null)
                    key.Close();
                MessageBox.Show("Error while saving TSI Auto Select to registry", "Save Configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Trace.WriteException(ex);
            }
        }

        public static void SetTSIConfigDownloadOnSelect()
        {
            RegistryKey key = null;
            if (!EnableRegistryWrites)      // stop bothering to write registry
                return;
            try
            {
                key = Config.OpenSubKey(SUBKEY, true);
                if (key == null)
                {
                    Config.CreateSubKey2(SUBKEY);
                    key = Config.OpenSubKey(SUBKEY, true);
                }
                key.SetValue(TSI_CONFIG_DOWNLOAD_ON_SELECT, TSIConfigDownloadOnSelect, RegistryValueKind.DWord);
                key.Close();
            }
            catch (Exception ex)
            {
                if (key != null)
                    key.Close();
                MessageBox.Show("Error while saving TSI Auto Select to registry", "Save Configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Trace.WriteException(ex);
            }
        }

        /// <summary>
        /// Picks the port by the effective SendCFGToRedis. With default settings this gives 10014
        /// when the mode is off or suppressed and 10024 when it is on.
        /// </summary>
        public static int TSIConnectionPort()
        {
            if (!SendCFGToRedis)
                return TSIConnectPort;
            else
                return RedisTsiConnectPort;
        }

        /// <summary>
        /// Same choice for the other connection: TSCNetConnectPort when off, RedisTscnetConnectPort
        /// when on; both default to 10015.
        /// </summary>
        public static int TSCConnectionPort()
        {

            if (!SendCFGToRedis)
                return TSCNetConnectPort;
            else
                return RedisTscnetConnectPort;
        }

        /// <summary>
        /// Claims a per-instance folder BaseLocalTempFolder\TC2Temp\TempN\ and records this process
        /// ID in it. Slots are tried from N equal to the number of running instances up to 99. A
        /// slot is taken if its folder is new, has no PID file, or records a PID that is not a
        /// running instance. On success LocalTempFolder points to the slot; otherwise it keeps its
        /// previous value and an error is logged.
        /// </summary>
        public static void OpenTempFolder(bool Conditional = false)
        {
            bool foundanAbandonedFolder = false;

            // With Conditional true, an already assigned slot is kept, so repeated calls do not
            // claim extra folders.
            if (Conditional && Utils.StringIsPopulated(LocalTempFolder))
                return;

            // The list includes this process, so with one instance running the search starts at
            // Temp1, and with three it starts at Temp3.
            TC2ProcessArray = Process.GetProcessesByName(Config.ProcessName);
            TC2ProcessCount = TC2ProcessArray.Length;
            Utils.WriteDebugOutput12(Utils.__FUNCTION__("OpenTempFolder") + " " + Utils.__LINE__() + " ProcCount= " + TC2ProcessCount.ToString(), 2ul);
            // A missing base folder is logged, and the method returns before any slot is created,
            // leaving LocalTempFolder as it was.
            if (!Directory.Exists(Path.GetFullPath(BaseLocalTempFolder)))               // was returning a true from doesn't exist
            {
                Utils.WriteErrorLogMessage("Base temp folder does not esist: " + Path.GetFullPath(BaseLocalTempFolder), Utils.__FUNCTION__("OpenTempFolder"), Utils.__LINE__());
                return;
            }

            for (int i = TC2ProcessCount; i < 100 && !foundanAbandonedFolder; i++)
            {
                {
                    // Trailing backslashes are trimmed before joining, so a base of C:\Tmp\App\
                    // with i = 2 gives C:\Tmp\App\TC2Temp\Temp2\.
                    var tempFolder = Path.GetFullPath(BaseLocalTempFolder).TrimEnd('\\') + @"\"+ REMOTE_TEMP_SUBFOLDER + @"\Temp"+ i.ToString() + @"\";			// name TC2Temp\Temp#
                    var iow = Utils.ConcatenatePathAndFile(tempFolder, PocessIDFile);
                    // A new folder is created and claimed. The loop stops here even if creation
                    // did not take effect, and the checks after the loop report that case.
                    if (!Directory.Exists(tempFolder))
                    {
                        Directory.CreateDirectory(tempFolder);
                        if (Directory.Exists(tempFolder))
                        {
                            // The PID file is what marks the slot as owned; another instance
                            // running OpenTempFolder reads it.
                            File.WriteAllText(iow, Process.GetCurrentProcess().Id.ToString());
                            LocalTempFolder = tempFolder;
                            Utils.WriteDebugOutput12(Utils.__FUNCTION__("OpenTempFolder") + " " + Utils.__LINE__(), 2ul);
                        }
                        Utils.WriteDebugOutput12(Utils.__FUNCTION__("OpenTempFolder") + " " + Utils.__LINE__(), 2ul);
                        break;
                    }

                    // An existing folder without a PID file is treated as abandoned and claimed.
                    if (!File.Exists(iow))
                    {
                        File.WriteAllText(iow, Process.GetCurrentProcess().Id.ToString());
                        LocalTempFolder = tempFolder;
                        Utils.WriteDebugOutput12(Utils.__FUNCTION__("OpenTempFolder") + " " + Utils.__LINE__(), 2ul);
                        foundanAbandonedFolder = true;
                        break;
                    }

                    // Lines of the PID file are compared with the IDs of running instances. If the
                    // first line matches, the slot is in use and the search moves to the next
                    // index. If the first line matches no running instance, this process
                    // overwrites the file and takes the slot.
                    var exiisting = File.ReadAllLines(iow);
                    bool inUse = false;
                    foreach (var exch in exiisting)
                    {
                        foreach (var tc2 in TC2ProcessArray)
                        {
                            if(exch == tc2.Id.ToString())
                            {
                                Utils.WriteDebugOutput12(Utils.__FUNCTION__("OpenTempFolder") + " " + Utils.__LINE__() + "Pid in use", 2ul);
                                inUse = true;
                                break;
                            }
                        }
                        if (!inUse)
                        {
                            File.WriteAllText(iow, Process.GetCurrentProcess().Id.ToString());
                            LocalTempFolder = tempFolder;
                            Utils.WriteDebugOutput12(Utils.__FUNCTION__("OpenTempFolder") + " " + Utils.__LINE__() + "taking over existing temp folder ", 2ul);
                            foundanAbandonedFolder = true;
                            break;
                        }
                    }
                }
            }
            Utils.WriteDebugOutput12(Utils.__FUNCTION__("OpenTempFolder") + " " + Utils.__LINE__(), 2ul);
            // After the loop only logging remains; none of these checks clears or changes
            // LocalTempFolder.
            if (LocalTempFolder == null)
            {
                Utils.WriteErrorLogMessage("LocalTempFolder null name ", Utils.__FUNCTION__("OpenTempFolder"), Utils.__LINE__());
                return;
            }
            if (LocalTempFolder.Length == 0)
            {
                Utils.WriteErrorLogMessage("LocalTempFolder null name ", Utils.__FUNCTION__("OpenTempFolder"), Utils.__LINE__());
                return;
            }
            if (!Directory.Exists(LocalTempFolder))
            {
                Utils.WriteErrorLogMessage("LocalTempFolder does not exist: " + LocalTempFolder, Utils.__FUNCTION__("OpenTempFolder"), Utils.__LINE__());
            }
        }
        /// <summary>
        /// Checks only the base folder: it returns false with a log entry when the folder name is
        /// empty or the folder is missing, and true otherwise. BaseLocalTempFolder must not be
        /// null, since its Length is read.
        /// </summary>
        public static bool ValidateLocalBaseTempFolder()
        {
            if (BaseLocalTempFolder.Length == 0)
            {
                Utils.WriteErrorLogMessage("LocalTempFolder null name ", Utils.__FUNCTION__("ValidateLocalBaseTempFolder"), Utils.__LINE__());
                return false;
            }
            if (!Directory.Exists(Path.GetFullPath(BaseLocalTempFolder)))   // this should always exist - implies that Extract is enabled but nothing has been unzipped
            {
                Utils.WriteErrorLogMessage("LocalTempFolder does not exist: " + LocalTempFolder, Utils.__FUNCTION__("ValidateLocalBaseTempFolder"), Utils.__LINE__());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Callers pass their own function name and line so the log points at them. Returns true
        /// only when LocalTempFolder is non-empty and the folder exists on disk.
        /// </summary>
        public static bool ValidateLocalTempFolder(string file, string line)
        {
            if (LocalTempFolder == null)
            {
                Utils.WriteErrorLogMessage("LocalTempFolder null name ", file, line);
                return false;
            }
            if (LocalTempFolder.Length == 0)
            {
                Utils.WriteErrorLogMessage("LocalTempFolder null name ", file, line);
                return false;
            }
            if (!Directory.Exists(Path.GetFullPath(LocalTempFolder)))
            {
                Utils.WriteErrorLogMessage("LocalTempFolder does not exist: " + LocalTempFolder, file, line);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Releases this instance's slot when SendCFGToRedis is on by deleting the PID file. It
        /// also clears the slot's temp files when a startup TSI name is set and
        /// NoTempFileDeleteOnExit is false. With the mode off the PID file stays, and
        /// OpenTempFolder later reclaims the slot once no running instance has that PID.
        /// </summary>
        public static void CloseTempFolder()
        {

            if (!SendCFGToRedis)        // only local to the console if redis isn't involved
                return;

            if (LocalTempFolder == null)
                return;

            if (LocalTempFolder.Length == 0)
                return;

            // Deleting the PID file is what frees the slot for the next instance.
            File.Delete(Utils.ConcatenatePathAndFile(LocalTempFolder, PocessIDFile));

            if (StartupSessionTsiName == null)
                return;
            if (StartupSessionTsiName.Length == 0)
                return;
            if (Config.NoTempFileDeleteOnExit)
                return;

            frmTSIOpen.ClearTempFiles(LocalTempFolder);
        }

        /// <summary>
        /// Returns true when the file's directory is this instance's slot or lies anywhere under
        /// the TC2Temp root of BaseLocalTempFolder; the second test compares only the leading
        /// characters of the directory. file and line only label the debug output.
        /// </summary>
        public static bool FilePathIsRemoteTempFolder(string filepath, string file = "", string line="")
        {
            Utils.WriteDebugOutput07(Utils.__FUNCTION__("FilePathIsRemoteTempFolder") + " " + Path.GetFileName(file) + " " + line + " " + filepath, true);

            // A bare file name has no directory, so it is never a temp path.
            if (string.IsNullOrEmpty(Path.GetDirectoryName(filepath)))
            {
                Utils.WriteDebugOutput07(Utils.__FUNCTION__("FilePathIsRemoteTempFolder") + " " + Path.GetFileName(file) + " " + line + " " + filepath + " filepath has no path", true);
                return false;
            }

            // improve path mapping for new TC2Temp naming
            if (Utils.PathsAreEqual(LocalTempFolder, Path.GetDirectoryName(filepath)))
                return true;
            // With new path names, LocalTempFolder would be a deep subdirectory, thus causing the Equals condition to fail
            // Check to see if path, when stripped, could be a TC2-type Temp folder (special case for "Button Updates")

            string baseTempFolder = Utils.ExtendPath(Config.BaseLocalTempFolder, Config.REMOTE_TEMP_SUBFOLDER, false);
            string dirToTest = Path.GetDirectoryName(filepath);

            // since LocalTempFolder can point to a subdirectory  of the returned path, use the string copy approach
            if (string.IsNullOrEmpty(dirToTest))
                return false;
            try
            {
                // The length check keeps Substring in range; a directory shorter than the root
                // cannot be inside it.
                if (dirToTest.Length >= baseTempFolder.Length)
                    if (Utils.PathsAreEqual(baseTempFolder, dirToTest.Substring(0, baseTempFolder.Length)))
                        return true;
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
                Utils.Breakpoint();
            }
            // These diagnostics are written only when the path was not recognized, to show which
            // parts were compared.
            Utils.WriteDebugOutput07("BaseFolder      " + Config.BaseLocalTempFolder, true);
            Utils.WriteDebugOutput07("base+Temp       " + baseTempFolder, true);
            Utils.WriteDebugOutput07("RemoteFolder " + Config.LocalTempFolder, true);
            Utils.WriteDebugOutput07("Directory         " + Path.GetDirectoryName(filepath), true);
            if (dirToTest.Length >= baseTempFolder.Length)
                Utils.WriteDebugOutput07("PartialPath      " + dirToTest.Substring(0, baseTempFolder.Length), true);
            else
                Utils.WriteDebugOutput07("directory length < base+Temp.Length ", true);
            Utils.WriteDebugOutput07("dirLength        " + dirToTest.Length.ToString(), true);
            Utils.WriteDebugOutput07("BaseLength    " + baseTempFolder.Length.ToString(), true);

            return false;
        }

        /// <summary>
        /// Empty unless a name is set and SendCFGToRedis is true, so in direct mode no TSI name is
        /// saved.
        /// </summary>
        static private string GetStartupSessionTSIName()
        {
            if (String.IsNullOrEmpty(StartupSessionTsiName))
                return "";
            if (SendCFGToRedis)
                return StartupSessionTsiName;
            return "";
        }
        /// <summary>
        /// In _SendCFGToRedis mode with a TSI name, only the file name is kept (filterTempPath) or
        /// the file is re-rooted into this instance's slot; otherwise the path is stored unchanged.
        /// Example: C:\Work\show.tc2 with a TSI name and filterTempPath false becomes
        /// LocalTempFolder + show.tc2. The two else branches pair with the inner and then the outer
        /// if.
        /// </summary>
        public static void SetStartupSessionFile(string TsiName, string filepath, bool filterTempPath)
        {
            if (_SendCFGToRedis && Utils.StringIsPopulated(TsiName))      // support file name only (temp folder name) on startup
                if (filterTempPath)
                    StartupSessionFile = Path.GetFileName(filepath);
                else
                    StartupSessionFile = Utils.ConcatenatePathAndFile(Config.LocalTempFolder, Path.GetFileName(filepath));
            else
                StartupSessionFile = filepath;
        }

        /// <summary>
        /// Logs the value about to be returned and passes it through unchanged, so every exit of
        /// GetStartupSessionFile is traced.
        /// </summary>
        static string ReturnSessionFile(string str, string filter, string fnc, string line)
        {
            string msg;
            msg = String.Format("{0} {1} filter={2} returning [{3}] ", fnc, line, filter, str);
            Utils.WriteDebugOutput07(msg, true);

            return str;
        }
        // conditional remote/console mark
        public static string GetStartupSessionFile(bool filterTempPath = false)
        {
            bool folderExists = false;
            try
            {
                if (String.IsNullOrEmpty(StartupSessionFile))
                    return ReturnSessionFile("", Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__(), (filterTempPath).ToString());

                var dirname = Path.GetDirectoryName(StartupSessionFile);
                var filename = Path.GetFileName(StartupSessionFile);
                // Folder existence is computed here, but the only checks that use it are guarded
                // by Utils._false_. For a missing folder, GetAttributes throws; the exception is
                // logged and folderExists stays false.
                if (!string.IsNullOrEmpty(dirname))
                    folderExists = ((File.GetAttributes(Path.GetDirectoryName(StartupSessionFile)) & FileAttributes.Directory) == FileAttributes.Directory) && Directory.Exists(Path.GetDirectoryName(StartupSessionFile));
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }

            if ((Utils._false_) && !folderExists)               // false so that we don't point to reopen that folder automatically
                return ReturnSessionFile("", Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__(), (filterTempPath).ToString());
            if ((Utils._false_) && !File.Exists(StartupSessionFile))
                return ReturnSessionFile("", Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__(), (filterTempPath).ToString());

            // if we're using a server, ignore references to any workings already in place
            if (_SendCFGToRedis)
            {
                // With a TSI name, the directory part of the stored value is always discarded. The
                // file name is returned alone or joined to the current slot, so show.tc2 becomes
                // LocalTempFolder + show.tc2.
                if (Utils.StringIsPopulated(StartupSessionTsiName))
                {
                    if (filterTempPath)
                        return ReturnSessionFile(Path.GetFileName(StartupSessionFile), Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__(), (filterTempPath).ToString());
                    else
                        return ReturnSessionFile(Utils.ConcatenatePathAndFile(Config.LocalTempFolder, Path.GetFileName(StartupSessionFile)), Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__(), (filterTempPath).ToString());
                }
                else
                {
                    // Without a TSI name the stored value is returned as it is; a path inside the
                    // temp folders is only reported in the error log.
                    if (FilePathIsRemoteTempFolder(StartupSessionFile, Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__()))
                        Utils.WriteErrorLog("Temp Folder being returned because there is no remote TSI name " , Utils.__FUNCTION__("GetStartupSessionFile") , Utils.__LINE__(), Utils.ErrorLogMode.FILE);
                    return ReturnSessionFile(StartupSessionFile,  Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__(), (filterTempPath).ToString());

                }
            }
            else
            {
                // When saving in direct mode, a temp-folder path becomes empty, so the next start
                // does not open a file from a slot.
                if(filterTempPath && FilePathIsRemoteTempFolder(StartupSessionFile, Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__()))
                { 
                    return ReturnSessionFile("", Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__(), (filterTempPath).ToString());
                }
                else
                {
                    if (FilePathIsRemoteTempFolder(StartupSessionFile, Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__()))
                        Utils.WriteErrorLog("Temp Folder being returned in non-Redis mode", Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__(), Utils.ErrorLogMode.FILE);
                    // Example: a stored bare name show.tc2 with OpenFolder D:\Shows\ returns
                    // D:\Shows\show.tc2; a value that has a directory is returned unchanged.
                    if (String.IsNullOrEmpty(Path.GetDirectoryName(StartupSessionFile)))        // include Open folder in StartupSession file only for SSH or DIO
                        return ReturnSessionFile(Utils.ConcatenatePathAndFile(OpenFolder, StartupSessionFile), Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__(), (filterTempPath).ToString());
                    else
                        return ReturnSessionFile(StartupSessionFile, Utils.__FUNCTION__("GetStartupSessionFile"), Utils.__LINE__(), (filterTempPath).ToString());

                }
            }
        }
        /// <summary>
        /// Logs when _SendCFGToRedis is set and OpenFolder equals this instance's temp slot; it
        /// returns nothing and changes nothing.
        /// </summary>
        public static void ValidateOpenFolder(string function, string line)
        {
 
            if (!_SendCFGToRedis)
                return;

            if (!Utils.PathsAreEqual(Config.LocalTempFolder, Config.OpenFolder))
                return;


            Utils.WriteErrorLogMessage("OpenFolder equals TempFolder " + Config.LocalTempFolder, function, line );

        }

        /// <summary>
        /// Linear search that returns the first TSI whose IPAddress string exactly equals the
        /// argument, or null if none does. TSISystemList.tsiSystemList must be non-null.
        /// </summary>
        public static TSISystem FindTsiSystemByIP(string IPAddress)
        {
            foreach (TSISystem tsi in TSISystemList.tsiSystemList)
            {
                if (tsi.IPAddress == IPAddress)
                    return tsi;
            }
            return null;
        }


        /// <summary>
        /// Follows the same branches as GetStartupSessionFile with a trace line at each one. It
        /// skips the folder existence checks and does not join a bare name to OpenFolder in direct
        /// mode.
        /// </summary>
        public static string Debug_GetStartupSessionFile(bool filterTempPath)
        {

            Trace.Write(Utils.__FUNCTION__("Debug_GetStartupSessionFile") + " " + Utils.__LINE__());

            if (String.IsNullOrEmpty(StartupSessionFile))
            {
                Trace.Write(Utils.__FUNCTION__("Debug_GetStartupSessionFile") + " " + Utils.__LINE__());
                return "";
            }

            // if we're using a server, ignore references to any already in place
            if (_SendCFGToRedis)
            {
                Trace.Write(Utils.__FUNCTION__("Debug_GetStartupSessionFile") + " " + Utils.__LINE__());
                if (Utils.StringIsPopulated(StartupSessionTsiName))
                {
                    if (filterTempPath)
                    {
                        Trace.Write(Utils.__FUNCTION__("Debug_GetStartupSessionFile") + " " + Utils.__LINE__());
                        return Path.GetFileName(StartupSessionFile);
                    }
                    else
                    {
                        Trace.Write(Utils.__FUNCTION__("Debug_GetStartupSessionFile") + " " + Utils.__LINE__());
                        return Utils.ConcatenatePathAndFile(Config.LocalTempFolder, Path.GetFileName(StartupSessionFile));
                    }
                }
                else
                {
                    Trace.Write(Utils.__FUNCTION__("Debug_GetStartupSessionFile") + " " + Utils.__LINE__());
                    return StartupSessionFile;
                }
            }
            else
            {
                 Trace.Write(Utils.__FUNCTION__("Debug_GetStartupSessionFile") + " " + Utils.__LINE__());
                if (filterTempPath && FilePathIsRemoteTempFolder(StartupSessionFile, Utils.__FUNCTION__("Debug_GetStartupSessionFile"), Utils.__LINE__()))
                {
                    Trace.Write(Utils.__FUNCTION__("Debug_GetStartupSessionFile") + " " + Utils.__LINE__());
                    return "";
                }
                else
                {
                    if (FilePathIsRemoteTempFolder(StartupSessionFile, Utils.__FUNCTION__("Debug_GetStartupSessionFile"), Utils.__LINE__()))
                        Utils.WriteErrorLog("Temp Folder being returned in non-Redis mode", Utils.__FUNCTION__("Debug_GetStartupSessionFile"), Utils.__LINE__(), Utils.ErrorLogMode.FILE);

                    Trace.Write(Utils.__FUNCTION__("Debug_GetStartupSessionFile") + " " + Utils.__LINE__());
                    return StartupSessionFile;
                }
            }
        }

        /// <summary>
        /// Reads and writes one named string value directly under SUBKEY; the name is fixed at
        /// construction.
        /// </summary>
        public class SaveToReg
        {
            private string KeyName;

            public SaveToReg(string keyName)
            {
                KeyName = keyName;
            }

            /// <summary>
            /// Skipped when EnableRegistryWrites is false; otherwise it creates SUBKEY if needed
            /// and writes the value as a string.
            /// </summary>
            public void Store(string KeyValue)
            {
                RegistryKey key = null;
                if (!Config.EnableRegistryWrites)
                    return;
                try
                {
                    key = Config.OpenSubKey(SUBKEY, true);
                    if (key == null)
                    {
                        Config.CreateSubKey2(SUBKEY);
                        key = Config.OpenSubKey(SUBKEY, true);
                    }
                    key.SetValue(KeyName, KeyValue, RegistryValueKind.String);
                    key.Close();
                }
                catch (Exception ex)
                {
                    if (key != null)
                        key.Close();
                    MessageBox.Show("Error while saving TSI Auto Select to registry", "Save Configuration",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Trace.WriteException(ex);
                }
            }

            /// <summary>
            /// Returns the stored value as text, "0" when the value is absent, and null when the
            /// key cannot be opened or the read throws. It opens the key writable and creates
            /// SUBKEY when missing, even when EnableRegistryWrites is false.
            /// </summary>
            public string Retreive()
            {
                string value = null;
                RegistryKey key = null;
                try
                {
                    key = Config.OpenSubKey(SUBKEY, true);
                    if (key == null)
                    {
                        Config.CreateSubKey2(SUBKEY);
                        key = Config.OpenSubKey(SUBKEY, true);
                    }
                    value = key.GetValue(KeyName, "0").ToString();
                    key.Close();
                }
                catch (Exception ex)
                {
                    if (key != null)
                        key.Close();
                    MessageBox.Show("Error while saving TSI Auto Select to registry", "Save Configuration",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Trace.WriteException(ex);
                }
                return value;
            }
        }
    }
}

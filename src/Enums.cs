/*
 * Declares the enumerations the application shares for sections, table and grid kinds, device
 * types, dialog results, and progress and status values, plus connection state and credential
 * kinds in their own namespaces. Most members take implicit values counted from zero in
 * declaration order, so reordering or inserting a member changes the integer behind every later
 * member. A few enums pin values explicitly or jump partway through. Where NONE or UNKNOWN is not
 * listed first, the enum's default value is whatever member comes first.
 */
namespace TallyConsoleApplication
{
    /// <summary>
    /// This is a separate type from LoadingSection, with its own numbering, so converting between
    /// the two through an int does not keep names: SOURCES is 5 here and 6 in LoadingSection.
    /// </summary>
    public enum ValidationSection
    {
        NONE,
        TSI_SYSTEMS,
        INTERCONNECTS,
        PORT_DEVICES,
        PORT_CONFIG_PANEL,
        SOURCES,
        DESTINATION_DEFINITIONS,
        INPUT_DEFINITIONS,
        GPI_INPUT_DEFINITIONS,
        GPI_OUTPUTS,
        CONTROL_PANELS,
        DISPLAY_UNITS,
        PARALLEL_INTERFACE_DEVICES,
        RESOURCE_ITEM_INPUTS,
        RESOURCE_ITEM_OUTPUTS,
        TALLY_AREAS_LIST,
        TALLY_AREA,
        CONTROL_EXPRESSIONS,
        OUTPUT_CONTROL_EXPRESSIONS,
        GLOBAL_EXPRESSIONS,
        MONITOR_WALL,
        RCP_LAYOUT,
        RCP_MACROS,
        TALLY_MAP_INPUTS,
        LCP_PROFILE_SETUP,
        LCP_PROFILE_LAYOUT,
        LCP_PANEL_LAYOUT,
        LCP_PANEL_SETUP
    }

    public enum DisplayObjectOverrideTypes
    {
        TEXT_OVERRIDE,
        RAW_CONTROL,
        TEXT_AND_RAW_CONTROL
    }

    /// <summary>
    /// Values run from 0 to 33 in declaration order. LCP_PROFILES sits last at 33 rather than
    /// beside the other LCP members, so every earlier member keeps the value its position gives it.
    /// </summary>
    public enum LoadingSection
    {
        NONE,
        METADATA,
        TSI_SYSTEMS,               // TSi Systems
        INTERCONNECTS,             // System Interconnects
        PORT_DEVICES,
        RESOURCE_DEVICE,
        SOURCES,                   // Sources
        DESTINATION_DEFINITIONS,   // Destinations
        INPUT_DEFINITIONS,         // IO Items
        GPI_OUTPUTS,
        CONTROL_PANELS,            // Control Panels
        DISPLAY_UNITS,
        PARALLEL_INTERFACE_DEVICES,
        TALLY_AREAS,
        TALLY_AREA_NAMES,          // Tally Area Names
        CONTROL_EXPRESSIONS,
        OUTPUT_CONTROL_EXPRESSIONS,
        GLOBAL_EXPRESSIONS,
        MONITOR_WALL,              // Monitor Wall
        MONITOR_WALL_LAYOUT,       // Monitor Wall Layout
        DESCRIPTION_PARAMETERS,    // Description Parameters
        POPULATING,
        RCP_LAYOUTS,
        RCP_PANEL_LAYOUT,
        RCP_BUTTON_GROUPS,
        LCP_LAYOUTS,
        LCP_PANEL_LAYOUT,
        LCP_PROFILE_LAYOUT,
        TALLY_MAPS,
        TALLY_MAP_LAYOUTS,
        FUNCTIONKEYS,              // Keeps track of where the processing of the functional key definitions left off.
        CONFIGUPLOAD,              // Uploading of Configuration to a Remote TSI 
        BACKUPQUERYTPES,           // Types of queries perfomed for the Backup process.
        LCP_PROFILES
    }

    public enum Anchor
    {
        NONE,
        TOP,
        BOTTOM,
        MIDDLE,
    }

    public enum CharacterType
    {
        NONE,
        ALPHA,
        NUMERIC
    }

    public enum ColumnInsertPosition
    {
        NONE,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// There is no NONE member, so the default value is ASTERISK (0).
    /// </summary>
    public enum IconStyle
    {
        ASTERISK,
        ERROR,
        EXCLAMATION,
        HAND
    }

    //
    // For DynamicColumn Grids
    //
    public enum DynamicColumnType
    {
        EDITBOX,
        DROPDOWN
    }

    public enum DynamicColumnCellValidationType
    {
        NONE,
        INPUT,
        OUTPUT
    }

    /// <summary>
    /// UNKNOWN is 0 and NONE is 1, so an unassigned TableType field reads as UNKNOWN, not NONE.
    /// Values continue up to TALLY_MAP_INPUTS at 51.
    /// </summary>
    public enum TableType
    {
        UNKNOWN,
        NONE,
        SIGNALS,
        SOURCES,
        DESTINATIONS,
        MULTI_TALLY_AREAS,
        LEGACY_TALLY_AREAS,
        ALL_PORTS,
        SWR_PORTS,
        RTR_PORTS,
        UMD_PORTS,
        LCP_PORTS,
        LCP_DEVICES,
        LCP_PROFILE_SETUP,
        LCP_PANEL_LAYOUT,
        LCP_PROFILE_LAYOUT,
        PARALLEL_INTERFACE_PORTS,
        MODEL_4211_PARALLEL_INTERFACE_DEVICES,
        TXI_PARALLEL_INTERFACE_DEVICES,
        RCP_DEVICES,
        EMBER_PLUS_DEVICES,
        GRASS_VALLEY_LDK_DEVICES,
        MODBUS_RTU_DEVICES,
        MODBUS_ASCII_DEVICES,
        SMPTE_2110_DEVICES,
        FUTURE_DEVICES,
        VIRTUAL_GPI_RECEIVERS,
        DISPLAYS,
        GPI_OUTPUTS,
        LED_OUTPUTS,
        UMD_EXPRESSIONS,
        GPI_EXPRESSIONS,
        LED_EXPRESSIONS,
        CROSSPOINT_EXPRESSIONS,
        GLOBAL_EXPRESSIONS,
        TSI_SYSTEMS,
        MONITOR_WALLS,
        MONITOR_WALL_LAYOUT,
        RESOURCE_IO_ITEMS,
        RESOURCE_INPUT_ITEMS,
        RESOURCE_OUTPUT_ITEMS,
        INPUT_DEFINITIONS,
        SINGLE_CR_TALLY_AREA_LIST,
        MULTI_CR_TALLY_AREA_LIST,
        GPI_INPUT_DEFINITIONS,
        RCP_LAYOUTS,
        RCP_PANEL_LAYOUT,
        RCP_MACROS,
        RCP_BUTTON_GROUPS,
        TALLY_MAPS,
        TALLY_MAPS_LAYOUT,
        TALLY_MAP_INPUTS
    };

    public enum DragDropObjectType
    {
        UNKNOWN,
        RESOURCE_IN_IOSPEC,
        RESOURCE_OUT_IOSPEC,
        SOURCE,
        DESTINATION,
        SIGNAL,
        TALLY_AREA,
        TALLY_TYPE,
        CPANEL_DEVICE_PORT,
        GPI_DEVICE_PORT,
        ROUTER_DEVICE_PORT,
        SWITCHER_DEVICE_PORT,
        UMD_DEVICE_PORT,
        GPI_INPUTS,
        GPI_OUTPUTS,
        SUBROUTINE,
        OUTPUT_CTL_EXPRESSION,
        GPI_EXPRESSION,
        UMD_EXPRESSION,
        LED_EXPRESSION,
        DISPLAY_UNIT,
        INPUT_DEVICE_DEFINITION,
        PARALLEL_4211_DEVICE,
        PARALLEL_4212_DEVICE,
        RCP_DEVICE,
        RCP_MACRO,
        RCP_BUTTON_GROUP,
        LED_OUTPUTS,
        TALLY_MAP_INPUTS,
        LCP_PROFILE
    };

    public enum PasteAsType
    {
        SOURCE,
        DESTINATION,
        INPUT_DEFINITION,
        RESOURCE_INPUT,
        RESOURCE_OUTPUT,
        GPI_INPUT,
        PORT_DEVICE,
        TALLY_AREA,
        STYLE
    };

    /// <summary>
    /// NONE is not first here. SWITCHER is 0 and so is the default value, while NONE is 6, so
    /// default(PortDeviceType) cannot stand for "no device". Members after NONE run from 7
    /// (VIRTUAL_GPI_TCPIP) to 16 (DOWNSTREAM_KEY).
    /// </summary>
    public enum PortDeviceType
    {
        SWITCHER,
        ROUTER,
        UMD,
        PARALLEL_4211,
        PARALLEL_4212,
        RCP,
        NONE,
        VIRTUAL_GPI_TCPIP,
        VIRTUAL_GPI_SERIAL,
        PARALLEL_EMBER_PLUS,
        PARALLEL_GRASS_VALLEY_LDK,
        PARALLEL_MODBUS_RTU,
        PARALLEL_MODBUS_ASCII,
        PARALLEL_SMPTE_2110,
        PARALLEL_FUTURE,
        LCP,
        DOWNSTREAM_KEY
    };

    /// <summary>
    /// Holds the same four choices, numbered 0 to 3 in the same order, as DeleteStatus, but under
    /// different names (YES_ALL versus YES_TO_ALL). The two are distinct types, so a value of one
    /// has to be converted to reach the other.
    /// </summary>
    public enum DeleteRowResultTypes
    {
        YES,
        YES_ALL,
        NO,
        NO_ALL,
    };

    /// <summary>
    /// Values start at 1, so 0 matches no member. HB is 0x3, the same number as RX | TX, so under a
    /// bitwise test an HB value also shows both the RX and TX bits as set.
    /// </summary>
    public enum DataComsStatusType
    {
        RX = 0x1,
        TX = 0x2,
        HB = 0x3
    };

    public enum DuplicateDialogResultTypes
    {
        REPLACE,
        REPLACE_ALL,
        SKIP,
        SKIP_ALL,
        CANCEL
    };

    public enum DeleteStatus
    {
        YES,
        YES_TO_ALL,
        NO,
        NO_TO_ALL
    };

    public enum GridType
    {
        SIGNALS,
        SOURCE,
        DESTINATION,
        TALLY_AREA,
        TALLY_AREAS_LIST,
        PORT_DEVICE,
        UMD_DEVICE,
        GPI_OUTPUT,
        PARALLEL_DEVICE_INTERFACE,
        STATUS_DEVICE_EXPRESSION,
        GLOBAL_EXPRESSION,
        TSI_SYSTEMS,
        OUTPUT_CONTROL,
        MONITOR_WALL,
        RCP_MACRO_DEFINITIONS,
        RESOURCE_IO_ITEMS,
        INPUT_DEFINITIONS,
        GPI_INPUT_DEFINITIONS,
        RCP_BUTTON_GROUPS,
        TALLY_MAP_INPUTS,
        LCP_PROFILE_SETUP
    };

    public enum IOListType
    {
        NONE,
        INPUT,
        OUTPUT
    }

    public enum IOTreeNodeType
    {
        INPUT,
        OUTPUT
    }

    /// <summary>
    /// Members are positions 0 to 10 in declaration order, from SD_4211 at 0 to SD_EMBERP_GPIDEV at
    /// 10. Moving any member changes the index of every member after it.
    /// </summary>
    public enum ParallelPortDeviceTypeIndex
    {
        SD_4211,      //Serial Device
        SD_4211V,     //Serial Device (Vertical Page)
        SD_4212DEV,   //4212 Ethernet
        SD_VGPIDEV,   //Virtual GPI (TCP/IP)
        SD_IVRPP,     //Virtual GPI (Serial)
        SD_TCP4212DEV,//TXi
        SD_MODBUSR_DEV,// Modbus RTU
        SD_MODBUSA_DEV,// Modbus ASCII
        SD_2110_GPIDEV,
        SD_LDK_GPIDEV, // Grass Valley LDK
        SD_EMBERP_GPIDEV
    };


    public enum MergeType
    {
        ASK_USER,
        OVERWRITE,
        LEAVE
    };

    public enum SwitcherBusType
    {
        PGM,
        PST,
        EXT
    };

    public enum RedirectItemStyle
    {
        NONE,
        PRIMARY,
        SECONDARY,
        SHORT_NAME,
        LONG_NAME,
        BOTH,
        UNKNOWN
    };

    /// <summary>
    /// PRIMARY to LONG_NAME take 0 to 3, then the numbering jumps: STYLE_A is 10, STYLE_B is 11 and
    /// UNKNOWN is 12, so 4 to 9 match no member. RedirectItemStyle has similar names with different
    /// values; for example, PRIMARY is 1 there.
    /// </summary>
    public enum ResourceItemStyle
    {
        PRIMARY,
        SECONDARY,
        SHORT_NAME,
        LONG_NAME,
        STYLE_A = 10,
        STYLE_B,
        UNKNOWN
    };   
    
    /// <summary>
    /// SIGNAL_NEXTAIR has no explicit value and follows SIGNAL_ONAIR, so it is 0x02, and
    /// SIGNAL_ORIGIN jumps to 0x10. That makes 0x01, 0x02 and 0x10 distinct single bits, with
    /// SIGNAL_NORMAL as zero.
    /// </summary>
    public enum SignalUsageType
    {
        SIGNAL_NORMAL  = 0x00,
        SIGNAL_ONAIR   = 0x01,
        SIGNAL_NEXTAIR,
        SIGNAL_ORIGIN = 0x10,
    };

    /// <summary>
    /// PROGRAM_IDX is pinned to 0 and the others follow as 1 and 2, which gives contiguous
    /// positions for a three-slot array.
    /// </summary>
    public enum TallyTypeIndex
    {
        PROGRAM_IDX = 0,
        PRESET_IDX,
        NORMAL_IDX
    };

    public enum TableSortMethods
    {
        BY_ORDERED_GROUP,
        BY_ORDERED_SEQUENCE
    };

    public enum ItemInputType
    {
        STANDARD,        // Was Standard Channel
        REENTRY,         // Was Create Channel
        UNKNOWN
    };

    public enum Modifier
    {
        UNKNOWN,
        CONSOLE,
        ROUTER
    };

    public enum TreeListType
    {
        HARDWARE,
        DISPLAYS,
        GPI,
        IO_SIGNALS,
        LAYOUT,
        EXPRESSION
    };

    /// <summary>
    /// UMD_SINGLE_16x9 is 0 and UMD_NONE is 1, so the default value is not UMD_NONE. Value 2 is
    /// skipped; UMD_TRIPLE_4x3 restarts at 0x03, and the rest follow up to REMOTE_CONTROL_PANEL at
    /// 11.
    /// </summary>
    public enum LayoutObjectType
    {
        UMD_SINGLE_16x9 = 0,
        UMD_NONE = 1,
        UMD_TRIPLE_4x3 = 0x03,
        UMD_DUAL_4x3,
        UMD_SINGLE_4x3,
        UMD_QUAD_16x9,
        UMD_SOLLENEX16_4x3,
        RCP_LAYOUT_OBJECT,
        LCP_PANEL_LAYOUT_OBJECT,
        LCP_PROFILE_LAYOUT_OBJECT,
        REMOTE_CONTROL_PANEL,
    };

    public enum ExpressionDefaultType
    {
        NONE,
        RESOURCE_INPUT,
        RESOURCE_OUTPUT,
        GPI_INPUT,
        TALLY_AREA,
        TALLY_MAP,
        LCP_PROFILE
    };

    public enum ExpressionStyleType
    {
        GENERIC,
        TALLY_MAP_OUTPUT
    };

    /// <summary>
    /// UT_NON_LEGACY is -1, below UT_NONE at 0. After UT_D8C (0x09) the values continue implicitly,
    /// so UT_GPI is 0x0A and UT_DVIPN is 0x1A. The explicit 0x1b on UT_TSITM equals the next
    /// implicit value, so inserting a member above it would give two members 0x1b. The last member
    /// jumps to 0x3e8 (1000).
    /// </summary>
    public enum StatusDeviceTypes  // aka MatrixType to minimize confusion
    {
        UT_NON_LEGACY = -1,
        UT_NONE = 0x00,
        UT_D3C = 0x01,
        UT_D1C = 0x02,
        UT_S2C = 0x03,
        UT_S1C = 0x04,
        UT_D3C1 = 0x05,
        UT_S1C1 = 0x06,
        UT_D16C = 0x07,
        UT_D1C1 = 0x08,
        UT_D8C = 0x09,
        UT_GPI,
        UT_SVXV,
        UT_SVXVN,
        UT_DVXV,
        UT_SK2N,
        UT_DK2,
        UT_SBHN,
        UT_DBH,
        UT_D3CH,
        UT_SALN,
        UT_DAL,
        UT_D2C,
        UT_DVXV4,
        UT_SMVPN,
        UT_DMVP,
        UT_DAVI,
        UT_DVIPN,
        UT_TSITM = 0x1b,
        UT_EVERTZ_RDU1100 = 0x3e8
    };

    public enum ResourceType
    {
        NONE,
        INPUT,
        OUTPUT,
        INOUT
    }

    public enum ResourceItemType
    {
        INPUT,
        OUTPUT
    }

    public enum RouterOptionBoolean
    {
        OPTION_DISABLE,
        OPTION_ENABLE,
        UNKNOWN
    }

    public enum NetType
    {
        NONE = 0,
        LOCAL = 1,
        GLOBAL = 2,
       
    }

    /// <summary>
    /// A single value holds either a work stage, such as RESOURCE_DEVICE or MAPPING, or an outcome,
    /// such as COMPLETED, CANCELLED or one of the timeouts. It cannot hold both at once.
    /// </summary>
    public enum ProgressState
    {
        NONE,
        RESOURCE_DEVICE,
        INTERCONNECT,
        RESOURCE_ITEM_NAME,
        RESOURCE_OUTPUT_CONTROL,
        DISPLAY_UNIT,
        GPIOUT,
        GPIINPUT,
        PARALLEL_4212,
        TALLY_AREAS,
        TALLY_AREA_NAMES,
        GLOBAL_VARS,
        STATIC_VARS,
        LCP_VARS,
        MONITOR_WALLS,
        RCP,
        CONNECT_TSI,
        MAPPING,
        DISCONNECTED,
        COMPLETED,
        CANCELLED,
        CONNECT_TIMEOUT,
        CONNECT_REGISTER_TIMEOUT,
        LICENSE_TIMEOUT,
        BACKUP_CONNECT,
        BACKUP_FAILED,
        BACKUP_IN_PROGRESS,
        GPIO_DEVICE_TYPES
    }

    public enum TCP_COMMS_STATE
    {
        INIT = 0,
        CONNECT,
        SEND,
        RECEIVED,
        ERROR,
        STOP
    };

    public enum TableOperationResult
    {
        NONE,
        ADDED,
        IGNORED,
        FAILED,
        CANCELLED
    }

    public enum PrimaryKeyType
    {
        UNIQUE_ID,
        NAME
    }

    public enum ReadStatus
    {
        FINISHED,
        CANCELLED,
        FAILED
    }

    public enum ParallelInterfaceDeviceType
    {
        NONE,
        PARALLEL_4211,
        PARALLEL_4212,
        RCP,
        LCP,
        VIRTUAL_GPI,
        PARALLEL_EMBER_PLUS,
        PARALLEL_GRASS_VALLEY_LDK,
        PARALLEL_MODBUS_RTU,
        PARALLEL_MODBUS_ASCII,
        PARALLEL_SMPTE_2110,
        PARALLEL_FUTURE
    }

    public enum LicenseStatus
    {
        UNKNOWN,
        LICENSED,
        NOT_LICENSED
    }

    public enum LoadDefinitionResult
    {
        OK,
        FILE_MISSING,
        PARSE_ERROR
    }

}

namespace TallyConsoleApplication.Communication
{
    /// <summary>
    /// LOGGED_IN is a member of its own, separate from CONNECTED, so a test for CONNECTED alone
    /// does not match a logged-in state.
    /// </summary>
    public enum ConnectState
    {
        NONE,
        CONNECTED,
        CONNECTING,
        DISCONNECTED,
        LOGGED_IN
    }
}

namespace TallyConsoleApplication.SecureConnect
{
    public enum CredentialType
    {
        KEY,
        IV,
        ROOT,
        USER,
        REDIS
    }
}

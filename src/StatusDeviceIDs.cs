/*
 * Defines the fixed strings used by the custom interface file format: a header line, a
 * most-recently-used item marker, menu and tab markers, lowercase table and layout names,
 * resource-item prefixes and property keys. All are const values, so any code comparing against
 * them sees exactly this text, and editing one changes what that code matches.
 */
using System;

namespace TallyConsoleApplication
{
    public class CustomInterfaceConstants
    {
        /// <summary>
        /// The header text that identifies a custom interface file.
        /// </summary>
        public const string INTERFACE_FILE_HEADER = "Tally Console Custom Interface";

        public const string MRU_ITEM_MARKER = "--MRUMenuItem--";
        public const string IFC_MENU_MARKER = "menu";
        public const string IFC_TABS_MARKER = "tabs";

        /// <summary>
        /// Table markers are lowercase phrases that may contain spaces and slashes, for example
        /// "gpi/rcp inputs", so their exact spelling matters.
        /// </summary>
        public const string TBL_TSI1000_MARKER = "tsi1000 systems";
        public const string TBL_TSI_UNITS_MARKER = "tally system interface units";

        public const string TBL_COMM_PORTS_MARKER = "comm port setup";

        public const string TBL_GPI_INPUTS_CFG_MARKER = "gpi inputs configuration";
        public const string TBL_GPI_OUTPUTS_CFG_MARKER = "gpi outputs configuration";

        public const string TBL_DISPLAY_DEVICES = "display devices";

        public const string TBL_PARALLEL_DEVICES = "parallel devices";

        public const string TBL_GPI_RCP_INPUTS_MARKER = "gpi/rcp inputs";
        public const string TBL_GPI_RCP_OUTPUTS_MARKER = "gpi/rcp outputs";

        public const string TBL_INTERCONNECTS_MARKER = "interconnects";

        public const string TBL_SOURCES_MARKER = "sources";
        public const string TBL_INPUT_DEFINITIONS_MARKER = "input definitions";

        public const string TBL_DESTINATIONS_MARKER = "destinations";

        public const string TBL_RESOURCE_ITEMS_MARKER = "resource items";

        public const string TBL_TALLY_AREAS_MARKER = "tally areas";
        public const string TBL_LAYOUT_INFORMATION_MARKER = "layout information";

        public const string TBL_RCP_BUTTON_GROUPS_MARKER = "rcp button groups";
        public const string TBL_RCP_MACRO_DEF_MARKER = "rcp macro definitions";

        public const string TBL_TALLY_MAP_INPUTS_MARKER = "tally map inputs";

        public const string TBL_UMD_CONTROL_EXPRESSION_MARKER = "umd control expressions";
        public const string TBL_GPI_CONTROL_EXPRESSION_MARKER = "gpi control expressions";
        public const string TBL_RCP_CONTROL_EXPRESSION_MARKER = "rcp control expressions";
        public const string TBL_CROSSPOINT_CONTROL_EXPRESSION_MARKER = "crosspoint control expressions";

        public const string TBL_SUBROUTINES_MARKER = "subroutines";

        public const string LAYOUT_MONITOR_WALL_MARKER = "monitor wall layouts";
        public const string LAYOUT_RCP_MARKER = "rcp layouts";
        public const string LAYOUT_TALLY_MAP_MARKER = "tally map layouts";

        /// <summary>
        /// Both resource-item prefixes end in "device" and differ only in "input" versus "output".
        /// </summary>
        public const string RESOURCE_ITEMS_INPUT_DEVICE_PREFIX = "resource input items - device";
        public const string RESOURCE_ITEMS_OUTPUT_DEVICE_PREFIX = "resource output items - device";

        /// <summary>
        /// Property keys use lowercase words joined by underscores, unlike the space-separated
        /// table markers.
        /// </summary>
        public const string PROP_ACCESS_TO_PAGE = "access_page";
        public const string PROP_HIDE_COLUMNS = "hide_columns";
        public const string PROP_HIDE_DYNAMIC_COLUMNS = "hide_dynamic_columns";
        public const string PROP_HIDE_PORT_CONFIG_PANEL = "hide_port_config_panel";
        public const string PROP_ACCESS_TABLE = "access_table";
        public const string PROP_HIDE_IN_TREE = "hide_in_tree";

        public const string TBL_MONITOR_WALLS_MARKER = "monitor walls";


        /// <summary>
        /// Contains a slash, as the GPI/RCP markers do.
        /// </summary>
        public const string TBL_SINGLE_MULTI_CR_TALLY_AREA_MARKER = "single/multi cr tally area";



    }
}

using System;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Builds and reads the TreeNode.Name keys of the tree views. A key holds the tree
    /// (category), the node source (the kind of object, e.g. "ResourceItemIn", "GPIOUT") and the
    /// name of the object the node stands for. The node source is also the object type string
    /// stored with expression parameters, and maps to a DragDropObjectType.
    /// </summary>
    public static class NodeName
    {
        private const char SEPARATOR = '|';

        public struct NodeNameStruct
        {
            public string category;
            public string source;
            public string destNodeName;
        }

        /// <summary>
        /// The object name goes last, so it may itself contain the separator.
        /// </summary>
        public static string Generate(string category, string source, string destNodeName)
        {
            return category + SEPARATOR + source + SEPARATOR + destNodeName;
        }

        /// <summary>
        /// Keys not made by Generate (header nodes such as "RCPNode") give a struct whose
        /// members are all null.
        /// </summary>
        public static NodeNameStruct Read(string nodeName)
        {
            NodeNameStruct nns = new NodeNameStruct();
            if (String.IsNullOrEmpty(nodeName))
                return nns;

            string[] parts = nodeName.Split(new char[] { SEPARATOR }, 3);
            if (parts.Length == 3)
            {
                nns.category = parts[0];
                nns.source = parts[1];
                nns.destNodeName = parts[2];
            }
            return nns;
        }

        /// <summary>
        /// Node source (object type string) of a drag-drop object type. UNKNOWN gives "Generic",
        /// the type string of plain values.
        /// </summary>
        public static string ConvertFromDragDropType(DragDropObjectType type)
        {
            switch (type)
            {
                case DragDropObjectType.RESOURCE_IN_IOSPEC: return "ResourceItemIn";
                case DragDropObjectType.RESOURCE_OUT_IOSPEC: return "ResourceItemOut";
                case DragDropObjectType.SOURCE: return "Source";
                case DragDropObjectType.DESTINATION: return "Destination";
                case DragDropObjectType.SIGNAL: return "Signal";
                case DragDropObjectType.TALLY_AREA: return "TallyArea";
                case DragDropObjectType.TALLY_TYPE: return "TallyType";
                case DragDropObjectType.CPANEL_DEVICE_PORT: return "PortsLCP";
                case DragDropObjectType.GPI_DEVICE_PORT: return "PortsGPI";
                case DragDropObjectType.ROUTER_DEVICE_PORT: return "PortsRTR";
                case DragDropObjectType.SWITCHER_DEVICE_PORT: return "PortsSWR";
                case DragDropObjectType.UMD_DEVICE_PORT: return "PortsUMD";
                case DragDropObjectType.GPI_INPUTS: return "GPIInput";
                case DragDropObjectType.GPI_OUTPUTS: return "GPIOUT";
                case DragDropObjectType.SUBROUTINE: return "GlobalExpression";
                case DragDropObjectType.OUTPUT_CTL_EXPRESSION: return "OutputControlExpression";
                case DragDropObjectType.GPI_EXPRESSION: return "GPIExpression";
                case DragDropObjectType.UMD_EXPRESSION: return "UMDExpression";
                case DragDropObjectType.LED_EXPRESSION: return "RCPLEDExpression";
                case DragDropObjectType.DISPLAY_UNIT: return "UMD";
                case DragDropObjectType.INPUT_DEVICE_DEFINITION: return "InputDefinition";
                case DragDropObjectType.PARALLEL_4211_DEVICE: return "Parallel4211Device";
                case DragDropObjectType.PARALLEL_4212_DEVICE: return "Parallel4212Device";
                case DragDropObjectType.RCP_DEVICE: return "RCPDevice";
                case DragDropObjectType.RCP_MACRO: return "RCPMacro";
                case DragDropObjectType.RCP_BUTTON_GROUP: return "RCPButtonGroups";
                case DragDropObjectType.LED_OUTPUTS: return "CPanelLED";
                case DragDropObjectType.TALLY_MAP_INPUTS: return "TallyMapInputs";
                case DragDropObjectType.LCP_PROFILE: return "LcpProfilesNode";
                default: return "Generic";
            }
        }

        /// <summary>
        /// Drag-drop object type of a node source / object type string; unknown strings (and
        /// null) give UNKNOWN.
        /// </summary>
        public static DragDropObjectType ConvertToDragDropType(string source)
        {
            switch (source)
            {
                case "ResourceItemIn": return DragDropObjectType.RESOURCE_IN_IOSPEC;
                case "ResourceItemOut": return DragDropObjectType.RESOURCE_OUT_IOSPEC;
                case "Source": return DragDropObjectType.SOURCE;
                case "Destination": return DragDropObjectType.DESTINATION;
                case "Signal": return DragDropObjectType.SIGNAL;
                case "TallyArea": return DragDropObjectType.TALLY_AREA;
                case "TallyType": return DragDropObjectType.TALLY_TYPE;
                case "PortsLCP":
                case "PortsCPanel": return DragDropObjectType.CPANEL_DEVICE_PORT;
                case "PortsGPI": return DragDropObjectType.GPI_DEVICE_PORT;
                case "PortsRTR": return DragDropObjectType.ROUTER_DEVICE_PORT;
                case "PortsSWR": return DragDropObjectType.SWITCHER_DEVICE_PORT;
                case "PortsUMD": return DragDropObjectType.UMD_DEVICE_PORT;
                case "GPIInput": return DragDropObjectType.GPI_INPUTS;
                case "GPIOUT": return DragDropObjectType.GPI_OUTPUTS;
                case "GlobalExpression": return DragDropObjectType.SUBROUTINE;
                case "OutputControlExpression": return DragDropObjectType.OUTPUT_CTL_EXPRESSION;
                case "GPIExpression": return DragDropObjectType.GPI_EXPRESSION;
                case "UMDExpression": return DragDropObjectType.UMD_EXPRESSION;
                case "RCPLEDExpression": return DragDropObjectType.LED_EXPRESSION;
                case "UMD": return DragDropObjectType.DISPLAY_UNIT;
                case "InputDefinition": return DragDropObjectType.INPUT_DEVICE_DEFINITION;
                case "Parallel4211Device": return DragDropObjectType.PARALLEL_4211_DEVICE;
                case "Parallel4212Device": return DragDropObjectType.PARALLEL_4212_DEVICE;
                case "RCPDevice": return DragDropObjectType.RCP_DEVICE;
                case "RCPMacro": return DragDropObjectType.RCP_MACRO;
                case "RCPButtonGroups": return DragDropObjectType.RCP_BUTTON_GROUP;
                case "CPanelLED": return DragDropObjectType.LED_OUTPUTS;
                case "TallyMapInputs": return DragDropObjectType.TALLY_MAP_INPUTS;
                case "LcpProfilesNode": return DragDropObjectType.LCP_PROFILE;
                default: return DragDropObjectType.UNKNOWN;
            }
        }
    }
}

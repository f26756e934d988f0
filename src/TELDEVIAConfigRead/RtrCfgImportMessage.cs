/*
 * Plain data classes for one JSON message: a resource device with a name and a list of ioitems
 * entries, each holding id, level, short, long and alias names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TallyConsoleApplication.TELDEVIAConfigRead
{
    public class TeldeviaRtrCfgImportIO
    {
        /// <summary>
        /// Lowercase underscored property names serve directly as the JSON keys.
        /// </summary>
        public string id_name { get; set; }
        public string level_name { get; set; }
        public string short_name { get; set; }
        public string long_name { get; set; }
        public string alias_name { get; set; }
    }

    public class TeldeviaRtrCfgResourceDevice
    {
        public string name { get; set; }
        public List<TeldeviaRtrCfgImportIO> ioitems { get; set; }
    }

    public class TeldeviaRtrCfgImportMessage
    {
        public TeldeviaRtrCfgResourceDevice resource_device { get; set; }
    }
}

/*
 * Wraps TSI entries in its List property, the part saved and loaded as JSON.
 */
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class TSIOpenSettingsList : List<TSIOpenSettings>
    {
        public List<TSIOpenSettings> List { get; set; }

        public TSIOpenSettingsList()
        {
            List = new List<TSIOpenSettings>();
        }
    }
}

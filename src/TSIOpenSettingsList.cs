/*
 * Keeps TSI settings in its List property, which the constructor starts as an empty list.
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

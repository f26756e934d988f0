/*
 * Rebuilds a list of selectable switcher and router entries from the shared device table on
 * request. Routers get one entry per level, and other devices get one entry each. Callers read the
 * same list object through AvailabilityList, so its contents change whenever
 * UpdateAvailabilityList runs.
 */
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Used to generated the availability list for devices
    /// under the routers/switchers category.
    /// </summary>
    public class AvailableResourceDevices
    {
        private List<AvailableResourceDeviceInfo> availableResourceDevices;

        public AvailableResourceDevices()
        {
            availableResourceDevices = new List<AvailableResourceDeviceInfo>();
        }
        public List<AvailableResourceDeviceInfo> AvailabilityList
        {
            get
            {
                return availableResourceDevices;
            }
        }

        public void UpdateAvailabilityList()
        {
            // Clearing first means entries reflect only the current table and never pile up across
            // calls.
            availableResourceDevices.Clear();
            
            for (int i = 0; i < Tables.switcherRouterDeviceList.Count; i++)
            {
                TopologyObject currentTopo = Tables.switcherRouterDeviceList[i];
                // When Config.FilterDADevice is set, the device named Session.DADeviceName is left
                // out; otherwise every device is considered.
                if (Config.FilterDADevice == false || (Config.FilterDADevice == true && currentTopo.Name != Session.DADeviceName))
                {
                    if (currentTopo.GetDeviceType() == PortDeviceType.ROUTER)
                    {
                        // A router with no levels is listed once by name only if its resource
                        // device info exists and marks the level as optional; otherwise it is
                        // skipped.
                        if (currentTopo.Levels.Count > 0)
                        {
                            if (currentTopo.Name != null && currentTopo.Name != "")
                            {
                                foreach (string level in currentTopo.Levels.GetLevels())
                                {
                                    availableResourceDevices.Add(new AvailableResourceDeviceInfo(currentTopo.Name, level));
                                }
                            }
                        }
                        else if (currentTopo.GetResourceDeviceInfo() != null && currentTopo.GetResourceDeviceInfo().OptionalLevel == true)
                        {
                            if (currentTopo.Name != null && currentTopo.Name != "")
                            {
                                availableResourceDevices.Add(new AvailableResourceDeviceInfo(currentTopo.Name));
                            }
                        }
                    }
                    else
                    {
                        // Non-router devices get one entry without a level; on every path a null
                        // or empty name produces no entry.
                        if (currentTopo.Name != null && currentTopo.Name != "")
                        {
                            availableResourceDevices.Add(new AvailableResourceDeviceInfo(currentTopo.Name));
                        }
                    }
                }
            }


        }
    }
}

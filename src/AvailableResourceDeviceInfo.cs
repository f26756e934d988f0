/*
 * Pairs a resource device name with an optional level and renders them as one list entry's text.
 */
namespace TallyConsoleApplication
{
    /// <summary>
    /// Used to generate topology list
    /// </summary>
    public class AvailableResourceDeviceInfo
    {
        public string ResourceDeviceName;
        public string Level;

        public AvailableResourceDeviceInfo(string deviceName, string level)
        {
            ResourceDeviceName = deviceName;
            Level = level;
        }
        public AvailableResourceDeviceInfo(string deviceName)
        {
            ResourceDeviceName = deviceName;
            Level = null;
        }
        public string AvailableDeviceName
        {
            get
            {
                // A null level gives the name alone; level "2" on device "R" gives "R Level 2".
                return ResourceDeviceName + ((Level == null) ? ("") : (" Level " + Level));
            }
        }
        public override string ToString()
        {
            return this.AvailableDeviceName;
        }
    }
}

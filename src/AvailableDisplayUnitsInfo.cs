/*
 * Wraps a UMDDevice so that it shows in a list as one line of text.
 */
namespace TallyConsoleApplication
{
    /// <summary>
    /// Used to generate display unit list
    /// </summary>
    public class AvailableDisplayUnitsInfo
    {
        private UMDDevice umdDevice;
        public AvailableDisplayUnitsInfo(UMDDevice umd)
        {
            umdDevice = umd;
        }
        public string DisplayUnitTextDescription
        {
            get
            {
                // The text is the device name, then port, serial number and section in
                // parentheses, in that order.
                return umdDevice.Name + " (Port: " + umdDevice.PortName + ", Serial #:" + umdDevice.SerialID + ", Section #" + umdDevice.Section.ToString() + ")";
            }
        }
        public override string ToString()
        {
            return this.DisplayUnitTextDescription;
        }
    }
}

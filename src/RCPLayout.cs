/*
 * RCP form of _CPLayout that finds the panel object placed for a given RCP device and the highest
 * panel ID in use.
 */
using System;

namespace TallyConsoleApplication
{
    public class RCPLayout : _CPLayout
    {
        public RCPLayout() : base()
        {
        }

        /// <summary>
        /// Matches the device by reference, and returns null when this layout has no grid or no
        /// panel for that device.
        /// </summary>
        public RCPPanelObject GetRCPPanelObject(RCPDevice rcpDevice)
        {
            if (this.Layout != null)
            {
                foreach (LayoutObject lObject in this.Layout.GridObjects)
                {
                    if (lObject is RCPPanelObject)
                    {
                        if (((RCPPanelObject)lObject).GetRCPPanel() == rcpDevice)
                        {
                            return (RCPPanelObject)lObject;
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Scans every layout in Tables.RCPLayoutList, not only this one, and returns -1 when none
        /// of them holds an RCP panel object.
        /// </summary>
        public override Int32 GetLargestPanelID()
        {
            Int32 maxValue = -1;
            
            foreach (RCPLayout layout in Tables.RCPLayoutList)
            {
                foreach (LayoutObject lObject in layout.Layout.GridObjects)
                {
                    if (lObject is RCPPanelObject)
                    {
                        if (((RCPPanelObject)lObject).PanelID > maxValue)
                        {
                            maxValue = ((RCPPanelObject)lObject).PanelID;
                        }

                    }
                }
            }
            return maxValue;
        }
    }
}

/*
 * Same search as the panel layout's, but over Tables.LCPProfileLayoutList: returns the largest
 * PanelID of any LCPPanelObject in those layouts' grids.
 */
using System.Xml.Serialization;
using TallyConsoleApplication;

namespace TallyConsoleApplication
{
    public class LCPProfileLayout : LCPLayout
    {
        public LCPProfileLayout()
        {
        }

        public override int GetLargestPanelID()
        {
            // Returns -1 when no layout holds an LCPPanelObject; objects of other types never
            // count.
            int panelID = -1;

            foreach (LCPLayout lcpLayout in Tables.LCPProfileLayoutList)
            {
                foreach (LayoutObject layoutObject in lcpLayout.Layout.GridObjects)
                {
                    if (layoutObject is LCPPanelObject &&
                        ((LCPPanelObject)layoutObject).PanelID > panelID)
                    {
                        panelID = ((LCPPanelObject)layoutObject).PanelID;
                    }//if
                }//foreach
            }//foreach

            return panelID;
        }
    }
}

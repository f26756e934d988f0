/*
 * Computes the highest PanelID across the panel objects of every layout in
 * Tables.LCPPanelLayoutList, not only this one.
 */
namespace TallyConsoleApplication
{
	public class LCPPanelLayout : LCPLayout
	{
		public LCPPanelLayout()
		{
		}

        public override int GetLargestPanelID()
        {
            // Starts at -1, so the result is -1 when there are no panel objects; grid objects of
            // other types are skipped.
            int panelID = -1;

            foreach (LCPLayout lcpLayout in Tables.LCPPanelLayoutList)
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

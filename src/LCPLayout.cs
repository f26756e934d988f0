/*
 * Looks up, in this layout's grid, the panel object that is bound to a given LCP device.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using TallyConsoleApplication;

namespace TallyConsoleApplication
{
	public class LCPLayout : _CPLayout
	{
		public LCPLayout()
		{
		}

	    public LCPPanelObject GetLCPPanelObject(LCPDevice lcpDevice)
	    {
		    if (Layout != null)
		    {
			    foreach (LayoutObject layoutObject in Layout.GridObjects)
			    {
				    if (layoutObject is LCPPanelObject ) 
				    {
					    // Compares with == and returns the first match. Returns null when Layout
					    // is null or no panel object matches.
					    if (((LCPPanelObject)layoutObject).GetLCPPanel() == lcpDevice)
						    return (LCPPanelObject)layoutObject;
				    }//if
			    }//foreach
		    }//if
		    return null;
	    }//GetLCPPanelObject
    }

}

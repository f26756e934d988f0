/*
 * Wraps an RCP panel object and exposes only its PanelID as a string through ID, which returns
 * null when no panel is wrapped.
 */
namespace TallyConsoleApplication
{
    public class DErcppanel : DEobject
    {
        private RCPPanelObject _rcpPanel;





        //--------------------------------------------------------------------------------------------------
        public DErcppanel(RCPPanelObject panel)
        {
            _rcpPanel = panel;
        }





        //--------------------------------------------------------------------------------------------------
        public override string ID
        {
            get
            {
                if (_rcpPanel != null)
                {
                    return (_rcpPanel.PanelID.ToString());
                }

                return (null);
            }
        }

    }
}

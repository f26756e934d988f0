/*
 * Base layout object for an RCP panel: it is fixed in size but selectable, keeps a list of
 * selected button overlays and builds RCPButtons on its overlays. Load rebuilds one saved button,
 * tying it to its group, its order index, an optional panel LED and that LED's control expression.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public abstract class RCPPanelObject : _PanelObject
    {
        public enum RCPPanelSize : int
        {
            SIZE_20 = 20,
            SIZE_40 = 40
        };

        public RCPPanelObject()
            : base()
        {
            selectedButtons = new List<_ButtonOverlay>();
            this.LayoutObjectType = LayoutObjectType.RCP_LAYOUT_OBJECT;
            Resizable = false;
            Selectable = true;
            DragSelectable = true;
        }

        /// <summary>
        /// Casts the shared PanelPortDevice, so the cast throws if that device is not an RCPDevice.
        /// </summary>
        private RCPDevice PanelPortRCPDevice
        {
            get
            {
                return (RCPDevice)PanelPortDevice;
            }
            set
            {
                PanelPortDevice = value;
            }
        }

        public RCPButton GetNewButton(_ButtonOverlay overlay, _CPButtonGroup group)
        {
            return new RCPButton(this, overlay, group);
        }

        /// <summary>
        /// Works on layoutObject, not on this instance. A layoutObject that is not an
        /// RCPPanelObject makes the cast throw, and a null one is skipped.
        /// </summary>
        public void Load(LayoutObject layoutObject, _CPDevice cpDevice, String buttonGroupName, int buttonIndex, int buttonOrderIndex, string buttonLEDOutputName,
           	string buttonStyleName, bool hasControlStyleAttribute)
        {
            RCPPanelObject rcpObject = (RCPPanelObject)layoutObject;

            if (rcpObject != null)
            {

                RCPButtonGroup buttonGroup = Tables.GetRCPButtonGroup(buttonGroupName);
                // buttonIndex picks the overlay by position in GetButtonOverlays, so it must be in
                // range.
                RCPButtonOverlay buttonOverlay = (RCPButtonOverlay)rcpObject.GetButtonOverlays()[buttonIndex];
                RCPButton b = new RCPButton(rcpObject, buttonOverlay, buttonGroup);
                StatusDeviceControlExpression cExp = null;

                b.SetOrderIndex(buttonOrderIndex);

                if (!String.IsNullOrEmpty(buttonLEDOutputName))
                {
                    CPanel panel = Tables.GetControlPanel(cpDevice.Name);

                    if (panel != null)
                    {
                        foreach (CPanelLED logic in panel.PanelLEDs)
                        {
                            if (logic.Name == buttonLEDOutputName)
                            {
                                b.LEDOutputEntry = logic;
                                // An explicit style attribute wins over the LED's own
                                // ControlStyleName, and the first LED with a matching name ends
                                // the search.
                                if (hasControlStyleAttribute)
                                {
                                    cExp = Tables.GetLEDControlExpressionFromFilteredTable(buttonStyleName);
                                    break;
                                }
                                else
                                {
                                    cExp = Tables.GetLEDControlExpressionFromFilteredTable(logic.ControlStyleName);
                                    break;
                                }
                            }
                        }
                    }
                }
                buttonOverlay.RcpPanelButton = b;
                rcpObject.AssignPanelButton(buttonOverlay.RcpPanelButton);
                // cExp is still null here when no LED name was given, the control panel was not
                // found or no LED matched.
                rcpObject.AssignControlExpressionToButton(buttonOverlay, cExp, true);
            }
        }
    }
}

/*
 * Ties an LED status output to a remote control panel by linking its monitor expression to a panel
 * object on an RCP layout and to one of that panel's buttons, picked by a numeric Address.
 * ApplyPanelAndButtonObjectParameters finds or creates the layout and panel, then stores the panel
 * under the %PN parameter and the button under %BT. The ControlStyleName setter pushes the chosen
 * style onto the button held in %BT. RestoreStyleParameters reapplies the style kept in
 * originalStyleControl and refreshes the TSI configuration. Both constructors give monitorControl
 * and originalStyleControl the same MonitorControl, which looks up LED control expressions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TallyConsoleApplication 
{
    public class CPanelLED : StatusIndicatorOutputs
    {
        private CPanel _controlPanel;
        public CPanelLED()
        {
            monitorControl = new MonitorControl(new MonitorControl.SearchTableDelegate(Tables.GetLEDControlExpressionFromFilteredTable));
            originalStyleControl = monitorControl;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one sets _controlPanel.
        /// ApplyPanelAndButtonObjectParameters dereferences _controlPanel whenever %PN is absent,
        /// so the panel must be set before that call.
        /// </summary>
        public CPanelLED(CPanel rcp)
        {
            monitorControl = new MonitorControl(new MonitorControl.SearchTableDelegate(Tables.GetLEDControlExpressionFromFilteredTable));
            originalStyleControl = monitorControl;
            _controlPanel = rcp;
        }


        public CPanel ControlPanel
        {
            get { return _controlPanel; }
            set { _controlPanel = value; }
        }

        public override void ApplyPredefinedObjectParameters(MonitorControl mc)
        {
            base.ApplyPredefinedObjectParameters(mc);
        }

        public override void ApplyPanelAndButtonObjectParameters()
        {
            DescriptiveExpression de = monitorControl.GetExpressionLevelParameters();
            RCPLayout cdlong = null;
            RCPPanelObject cdl = null;

            // The layout search and panel creation run only when %PN is not yet set. Otherwise the
            // panel already stored in %PN is reused.
            if (!de.GetParameterHashTable().ContainsKey("%PN"))
            {

                RCPDevice cp = _controlPanel.ControlPanel;

                // Search for existing panel on all layouts
                foreach (RCPLayout layout in Tables.RCPLayoutList)
                {
                    // The first layout that already holds a panel for this device wins, and the
                    // search stops there.
                    cdl = layout.GetRCPPanelObject(cp);
                    if (cdl != null)
                    {
                        cdlong = layout;
                        break;
                    }
                }

                // Find layout and create new RCP panel if necessary
                if (cdlong == null)
                {
                    // If no layout holds the panel, a layout named after the control panel is
                    // reused, or a new one is created and registered.
                    cdlong = Tables.GetRCPLayout(_controlPanel.Name);
                    if (cdlong == null)
                    {
                        cdlong = new RCPLayout();
                        cdlong.Name = _controlPanel.Name;
                        Tables.Add(Tables.RCPLayoutList, cdlong);
                    }
                }

                // Find panel and create new one on layout if necessary
                if (cdl == null)
                {
                    // The new panel gets an ID one above the largest ID already on the layout.
                    CameraDelegationPanel cdp = new CameraDelegationPanel(frmTallySystem.mainFormControl.rcpLayoutControl, cdlong, _controlPanel.ControlPanel, cdlong.GetLargestPanelID() + 1, 3, 3);
                    Point p = cdlong.Layout.FindFreeVerticalSpot(cdp);
                    // The free spot is in grid cells of 15 pixels, so a spot of (2, 4) places the
                    // panel at Left 30, Top 60.
                    cdp.Left = (p.X * 15);
                    cdp.Top = (p.Y * 15);
                    cdlong.Layout.AddLayoutObject(cdp, null);
                    cdl = cdp;

                    // Add new panel to tree list view
                    frmTallySystem.mainFormControl.UpdateTreeListRCPLayouts();
                }

                // % RCP Panel parameter
                de.ReassignParameter("%PN", new InputParameter(cdl, "RCPPanel"), true);
            }
            else
            {
                cdl = (RCPPanelObject)((InputParameter)de.GetParameterHashTable()["%PN"]).objectReference;
            }

            // A numeric Address is a linear index into the panel's button overlays. With 8
            // overlays, "5" selects overlay 5, while "9" is out of range, leaves cdb null and
            // removes %BT. A non-numeric Address also removes %BT.
            if (Utils.IsNumeric(Address))
            {
                int linearButtonIndex = Convert.ToInt32(Address);
                RCPButton cdb = null;

                if (linearButtonIndex < cdl.GetButtonOverlays().Length)
                {

                    RCPButtonOverlay rco = (RCPButtonOverlay)cdl.GetButtonOverlays()[linearButtonIndex];

                    if (rco.RcpPanelButton == null)
                    {
                        cdb = null;
                    }
                    else
                    {
                        cdb = rco.RcpPanelButton;
                    }
                }

                if (cdb != null)
                {
                    // The button keeps a back-reference to this LED output.
                    cdb.LEDOutputEntry = this;
                    // %BT is added when missing, otherwise its existing parameter is pointed at
                    // the new button.
                    if (!de.GetParameterHashTable().ContainsKey("%BT"))
                    {
                        de.ReassignParameter("%BT", new InputParameter(cdb, "RCPButton"), true);
                    }
                    else
                    {
                        ((InputParameter)de.GetParameterHashTable()["%BT"]).objectReference = cdb;
                    }
                }
                else
                {
                    de.RemoveParameter("%BT");
                }
            }
            else
            {
                de.RemoveParameter("%BT");
            }
        }
        public override string ControlStyleName
        {
            get
            {
                return base.ControlStyleName;
            }
            set
            {
                base.ControlStyleName = value;
                DescriptiveExpression de = monitorControl.GetExpressionLevelParameters();
                // Only a button already stored in %BT receives the new style.
                if (de.GetParameterHashTable().ContainsKey("%BT"))
                {
                    RCPButton cdb = (RCPButton)((InputParameter)de.GetParameterHashTable()["%BT"]).objectReference;
                    if (cdb != null)
                    {
                        if (cdb.Group != null)
                        {
                            // When the button's group already uses this style, the button's own
                            // style is cleared so it follows the group. For example, group style
                            // "Red" and value "Red" give null, while value "Green" gives "Green".
                            if (cdb.Group.StyleName == value)
                            {
                                cdb.ButtonStyleName = null;
                            }
                            else
                            {
                                cdb.ButtonStyleName = value;
                            }
                        }
                        else
                        {
                            cdb.ButtonStyleName = value;
                        }
                    }
                }
            }
        }
        public override void RestoreStyleParameters()
        {
            // Update control style
            ControlExpression ce = Tables.GetLEDControlExpressionFromFilteredTable(originalStyleControl.ControlStyleName);
            // If the original style name matches no LED control expression, the style is cleared
            // instead of restored.
            if (ce != null)
            {
                monitorControl.AssignStyleNameAndParameters(ce.Name, originalStyleControl.GetExpressionLevelParameters().GetParameterList(), originalStyleControl.GetExpressionLevelParameters().GetParameterHashTable());
            }
            else
            {
                monitorControl.ControlStyleName = null;
            }

            // The raw expression is rebuilt after the style changes and before the TSI
            // configuration is refreshed.
            UpdateRawExpression();

            // Refresh TSi
            frmTallySystem.mainFormControl.UpdateTSIConfiguration(this, "RestoreStyleParameters", 322);
        }
    }
}

/*
 * Lets the layout editor place LCP panel buttons on a panel and link each one to an LCP profile.
 * Buttons are kept in the inherited panelButtons list, keyed by their Index. AssignLCPButton adds
 * or replaces an entry and marks its overlay assigned. UnassignLCPButton turns the button's LED
 * output off, pushes that change to the TSI configuration and drops the entry. Load rebuilds a
 * saved button on a given layout object, and a right-click menu offers one action that clears
 * profiles from buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public abstract class LCPPanelObject : _PanelObject
    {
        protected LCPDevice LCPPanelPortDevice;
        protected LCPButtonOverlay selectPendingButton;

        public LCPPanelObject()
        {
            selectedButtons = new List<_ButtonOverlay>();

            LayoutObjectType = LayoutObjectType.LCP_PANEL_LAYOUT_OBJECT;
            Resizable = false;
            Selectable = true;
            DragSelectable = true;
        }

        /// <summary>
        /// The button is bound to this panel and the given overlay, but creating it does not add it
        /// to panelButtons.
        /// </summary>
        public LCPButton GetNewButton(_ButtonOverlay overlay, _CPButtonGroup group)
        {
            return new LCPButton(this, overlay);
        }

        public LCPDevice GetLCPPanel()
        {
            return (LCPDevice)PanelPortDevice;
        }

        public LCPLayout LCPPanelLayoutWall
        {
            get { return (LCPLayout)_cpLayout; }
            set { _cpLayout = value; }
        }

        public LCPDevice AssignedLcpDevice
        {
            get { return Tables.GetLCPInterfaceDevice(PanelPortDevice.PrimaryName); }
        }

        public int AssignedLcpDeviceIndex
        {
            get { return Tables.GetLCPInterfaceDeviceIndex(PanelPortDevice.PrimaryName); }
        }

        public string AssignedLcpDeviceTsi
        {
            get { return Tables.GetLCPInterfaceDeviceTsiID(PanelPortDevice.PrimaryName); }
        }

        public void AssignLCPButton(LCPButton button, TargetReferenceObject targetObject)
        {
            if (targetObject.type == DragDropObjectType.LCP_PROFILE)
            {
                AssignLCPButton(button, (LCPProfile)targetObject.reference);
            }
        }

        /// <summary>
        /// Matches by Index: if panelButtons already holds a button with the same Index, the new
        /// button takes its slot; otherwise it is appended. For example, with entries of Index 0
        /// and 3, a button of Index 3 replaces the second entry and one of Index 5 becomes a third
        /// entry. The overlay is then marked assigned and pointed at the stored button, which is
        /// the same object passed in.
        /// </summary>
        public void AssignLCPButton(LCPButton button, LCPProfile profile = null)
        {
            _PButton lcpPButton = null;

            button.AssignedProfile = profile;

            for (int i = 0; i < panelButtons.Count; i++)
            {
                if (panelButtons[i].Index == button.Index)
                {
                    panelButtons[i] = button;
                    lcpPButton = panelButtons[i];
                    break;
                }
            }

            if (lcpPButton == null)
            {
                panelButtons.Add(button);
                lcpPButton = panelButtons[panelButtons.Count - 1];
            }

            lcpPButton.PButtonOverlay.AssignButton();
            lcpPButton.PButtonOverlay.PButton = lcpPButton;
        }

        public void UnassignLCPButton(_PButton button)
        {
            // The OFF LED control expression is created first if it is missing, because the LED
            // output below is switched to the style named OFF.
            if (!frmTallySystem.mainFormControl.uniqueIDPKTables.LEDControlExp.ContainsKey("OFF"))
            {
                frmTallySystem.mainFormControl.CreatePanelLEDOnOffExpressions();
            }

            // A button not held in panelButtons is left untouched. Otherwise it is unselected and
            // unassigned on its overlay, and its LED output, if any, is set to OFF and sent to the
            // TSI configuration. Only after that are the overlay's PButton link and the list entry
            // removed, since the LED step reaches the output through that link.
            if (panelButtons.Contains(button))
            {
                UnselectButton(button.PButtonOverlay);
                button.PButtonOverlay.UnassignButton();
                button.PButtonOverlay.SelectedGroup = false;
                if (button.PButtonOverlay.PButton != null && button.PButtonOverlay.PButton.LEDOutputEntry != null)
                {
                    button.PButtonOverlay.PButton.LEDOutputEntry.ControlStyleName = "OFF";
                    button.PButtonOverlay.PButton.LEDOutputEntry.UpdateRawExpression();
                    frmTallySystem.mainFormControl.UpdateTSIConfiguration(button.PButtonOverlay.PButton.LEDOutputEntry);
                }
                button.PButtonOverlay.PButton = null;
                panelButtons.Remove(button);
            }
        }

        public void Load(LayoutObject layoutObject, int buttonIndex, int buttonOrderIndex, string profileName)
        {
            // Works on the layout object passed in, not on this instance, and a null layoutObject
            // does nothing. The overlay at buttonIndex gets a new button with the saved order
            // index and the profile found by name, and the button is then registered through
            // AssignPanelButton.
            LCPPanelObject panelObject = (LCPPanelObject)layoutObject;

            if (panelObject != null)
            {
                LCPButtonOverlay btnOvl = (LCPButtonOverlay)panelObject.GetButtonOverlays()[buttonIndex];
                LCPButton button = new LCPButton(panelObject, btnOvl);

                button.SetOrderIndex(buttonOrderIndex);
                button.AssignedProfile = Tables.GetLCPProfile(profileName);
                btnOvl.PButton = button;
                panelObject.AssignPanelButton(btnOvl.PButton);
            }
        }

        public override void OnMouseClick(object sender, MouseEventArgs e)
        {
            ((MonitorWallControl)sender).GetVirtualMouseLocation(e);

            if (e.Button == MouseButtons.Right)
            {
                GetRightClickContextMenu().Show((Control)sender, new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Clears the profile from every selected button. Only when nothing is selected does it
        /// fall back to the button under the mouse, if there is one with an assigned button.
        /// </summary>
        private void LCPPanelButtonOverlay_UnassignButton_Click(object sender, EventArgs e)
		{
            bool ret = false;
            for (int i = 0; i < GetButtonOverlays().Length; i++)
            {
                _ButtonOverlay button = GetButtonOverlays()[i];

                if (button.Selected)
                {
                    button.PButton.AssignedProfile = null;
                    ret = true;
                }
            }
            if (ret) return;

            _ButtonOverlay button1 = GetButtonOverlay(VirtualMouseLocation);
            if (button1 == null || button1.PButton == null) return;
            button1.PButton.AssignedProfile = null;
        }

        public override ContextMenuStrip GetRightClickContextMenu(_ButtonOverlay clickedOverlay = null)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.BackColor = Color.GhostWhite;
            menu.ShowCheckMargin = false;
            menu.ShowImageMargin = true;

            ToolStripItem menuItem = menu.Items.Add("&Unassign button");
            menuItem.Click += new System.EventHandler(LCPPanelButtonOverlay_UnassignButton_Click);
            menuItem.Enabled = true;

            return menu;
        }

        
        public List<_PButton> GetLCPButtons()
        {
            return panelButtons;
        }
    }
}

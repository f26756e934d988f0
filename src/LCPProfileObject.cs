/*
 * Lets the layout editor build an LCP profile: buttons on the profile are linked to a tally area,
 * source or profile, grouped into LCPGroups, or marked with a special LOCK or TEST role. Buttons
 * live in the inherited panelButtons list keyed by Index, groups live in LCPButtonGroupList, and
 * each button's AssignedLcpGroup points at its group. Mouse clicks first look up the overlay under
 * VirtualMouseLocation. A left click scrolls that button's group, and a right click opens a menu
 * whose handlers act on the selected overlays or on the overlay under the mouse. Removing the
 * panel asks for confirmation and marks the session modified.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static TallyConsoleApplication._PanelObject;

namespace TallyConsoleApplication
{
    public abstract class LCPProfileObject : _PanelObject
    {
        public LCPGroupList LCPButtonGroupList = new LCPGroupList();
        public LCPGroupScroll ButtonScroll = new LCPGroupScroll();

        public LCPGroup LcpGroupScrolling;
        
        private LCPProfile _profile;

        public void LCPGroupAdd(LCPGroup lcpGroup)
        {
            LCPButtonGroupList.Add(lcpGroup);
        }

        /// <summary>
        /// Together with NextLCPGroup, walks LCPButtonGroupList through an index that the caller
        /// owns and passes by ref, so each caller keeps its own position.
        /// </summary>
        public LCPGroup FirstLCPGroup(ref int index)
        {
            return LCPButtonGroupList.FirstGroup(ref index);
        }

        public LCPGroup NextLCPGroup(ref int index)
        {
            return LCPButtonGroupList.NextGroup(ref index);
        }

        public LCPProfileObject()
        {
            selectedButtons = new List<_ButtonOverlay>();

            LayoutObjectType = LayoutObjectType.LCP_PROFILE_LAYOUT_OBJECT;
            Resizable = false;
            Selectable = true;
            DragSelectable = true;
        }

        public LCPLayout LCPProfileLayoutWall
        {
            get { return (LCPLayout)_cpLayout; }
            set { _cpLayout = value; }
        }

        public LCPProfile Profile
        {
            get { return _profile; }
            set { _profile = value; }
        }
        /// <summary>
        /// Returns the group list's own list rather than a copy, so changes made through it affect
        /// LCPButtonGroupList.
        /// </summary>
        public List<LCPGroup> GroupList { get { return LCPButtonGroupList.groupList; } }

        public void AssignLCPButton(LCPButton button, TargetReferenceObject targetObject)
        {
            // Only tally areas, sources and profiles are handled; any other drop type leaves the
            // button unchanged.
            switch (targetObject.type)
            {
                case DragDropObjectType.TALLY_AREA:
                    AssignLCPButton(button, (TallyArea)targetObject.reference);
                    break;
                case DragDropObjectType.SOURCE:
                    AssignLCPButton(button, (Source)targetObject.reference);
                    break;
                case DragDropObjectType.LCP_PROFILE:
                    AssignLCPButton(button, (LCPProfile)targetObject.reference);
                    break;
            }
        }

        /// <summary>
        /// Each typed overload sets just one of the button's assignments and then registers the
        /// button through AssignLCPButton(LCPButton).
        /// </summary>
        public void AssignLCPButton(LCPButton button, LCPProfile profile)
        {
            button.AssignedProfile = profile;
            AssignLCPButton(button);
        }

        public void AssignLCPButton(LCPButton button, Source source)
        {
            button.AssignedSource = source;
            AssignLCPButton(button);
        }

        public void AssignLCPButton(LCPButton button, TallyArea tallyArea)
        {
            button.AssignedTallyArea = tallyArea;
            AssignLCPButton(button);
        }

        public List<_PButton> GetLCPButtons()
        {
            return panelButtons;
        }

        /// <summary>
        /// Uses the same Index matching as on an LCP panel: a button whose Index is already in
        /// panelButtons takes that slot, and otherwise it is appended. Null entries in the list are
        /// skipped during the search. The overlay is then marked assigned and linked to the stored
        /// button.
        /// </summary>
        public void AssignLCPButton(LCPButton button)
        {
            _PButton lcpPButton = null;

            for (int i = 0; i < panelButtons.Count; i++)
            {
                _PButton pb = panelButtons[i];

                if (pb != null)
                {
                    if (pb.Index == button.Index)
                    {
                        panelButtons[i] = button;
                        lcpPButton = panelButtons[i];
                        break;
                    }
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
            // Ensures the OFF LED expression exists before the LED output is switched to it.
            if (!frmTallySystem.mainFormControl.uniqueIDPKTables.LEDControlExp.ContainsKey("OFF"))
            {
                frmTallySystem.mainFormControl.CreatePanelLEDOnOffExpressions();
            }

            // Buttons not in panelButtons are ignored. For the rest, the LED output is turned OFF
            // and sent to the TSI configuration while the overlay still links to the button, and
            // the link and list entry are removed last.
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

        /// <summary>
        /// Rebuilds a saved button on the layout object passed in, not on this instance. The
        /// overlay at buttonIndex gets a new button with its order index, and the special button
        /// type is stored on the overlay before AssignPanelButton registers it. A null layoutObject
        /// does nothing.
        /// </summary>
        public void Load(LayoutObject layoutObject, int buttonIndex, int buttonOrderIndex, string profileName, _ButtonOverlay.LCPSpecialButtonType buttonType)
        {
            LCPProfileObject panelObject = (LCPProfileObject)layoutObject;

            if (panelObject != null)
            {
                LCPButtonOverlay btnOvl = (LCPButtonOverlay)panelObject.GetButtonOverlays()[buttonIndex];
                LCPButton button = new LCPButton(panelObject, btnOvl);

                button.SetOrderIndex(buttonOrderIndex);
                btnOvl.PButton = button;
                btnOvl.PButton.PButtonOverlay.LcpButtonType = buttonType;
                panelObject.AssignPanelButton(btnOvl.PButton);
            }
        }

        /// <summary>
        /// Groups are compared by reference, and buttons of other groups keep whatever highlight
        /// they had; UnhighlightAssignedGroupButtons clears it on every non-null entry. A null
        /// group does nothing.
        /// </summary>
        public override void HighlightAssignedGroupButtons(_CPButtonGroup group)
        {
            if (group != null)
            {
                foreach (_PButton button in panelButtons)
                {
                    if (button.AssignedLcpGroup == group)
                    {
                        button.PButtonOverlay.SelectedGroup = true;
                    }
                }
            }
        }

        public override void UnhighlightAssignedGroupButtons()
        {
            foreach (_PButton button in panelButtons)
            {
                if (button != null)
                {
                    button.PButtonOverlay.SelectedGroup = false;
                }
            }
        }

        public override void OnMouseClick(object sender, MouseEventArgs e)
        {
            // Clicks that miss every overlay are ignored, so the context menu is only ever built
            // here for a non-null overlay.
            _ButtonOverlay clickedOverlay = GetButtonOverlay(VirtualMouseLocation);

            if(clickedOverlay == null)
            {
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                // An overlay that was hit but has no PButton is ignored.
                if (clickedOverlay.PButton != null && clickedOverlay.PButton.AssignedLcpGroup != null)
                {
                    clickedOverlay.PButton.AssignedLcpGroup.ScrollSingleResource();
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                GetRightClickContextMenu(clickedOverlay).Show((Control)sender, new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// The four special-button menu handlers differ only in the setter they pass to the shared
        /// handler below.
        /// </summary>
        private void LCPProfileButtonOverlay_AssignSelectButton_Click(object sender, EventArgs e)
		{
            LCPProfileButtonOverlay_AssignButton(sender, e, this.LcpSelectButtonAssign);
        }

        private void LCPProfileButtonOverlay_AssignLockButton_Click(object sender, EventArgs e)
		{
            LCPProfileButtonOverlay_AssignButton(sender, e, this.LcpLockButtonAssign);
        }

        private void LCPProfileButtonOverlay_AssignTestButton_Click(object sender, EventArgs e)
		{
            LCPProfileButtonOverlay_AssignButton(sender, e, this.LcpTestButtonAssign);
        }

        private void LCPProfileButtonOverlay_AssignRedGreenButton_Click(object sender, EventArgs e)
        {
            LCPProfileButtonOverlay_AssignButton(sender, e, this.LcpRedGreenButtonAssign);
        }
        
        private void LcpTestButtonAssign(_ButtonOverlay bol)
		{
            bol.LcpButtonType = _ButtonOverlay.LCPSpecialButtonType.TEST;
            return;
        }

        private void LcpSelectButtonAssign(_ButtonOverlay bol)
        {
            bol.LcpButtonType = _ButtonOverlay.LCPSpecialButtonType.SELECT;
            return;
        }
        private void LcpLockButtonAssign(_ButtonOverlay bol)
        {
            bol.LcpButtonType = _ButtonOverlay.LCPSpecialButtonType.LOCK;
            return;
        }

        private void LcpRedGreenButtonAssign(_ButtonOverlay bol)
        {
            bol.LcpButtonType = _ButtonOverlay.LCPSpecialButtonType.RED_GREEN;
            return;
        }

        /// <summary>
        /// Sets a special button type on an overlay, and each of the four Lcp...ButtonAssign
        /// methods matches it.
        /// </summary>
        private delegate void LcpSpecialButtonAssign(_ButtonOverlay bol);

        /// <summary>
        /// Applies assign to every selected overlay whose button is in no group. It then applies
        /// assign under the same rule to the overlay under the mouse, if that overlay has a button.
        /// Overlays whose button belongs to a group are left unchanged.
        /// </summary>
        private void LCPProfileButtonOverlay_AssignButton(object sender, EventArgs e, LcpSpecialButtonAssign assign)
		{
            _ButtonOverlay button;
            bool ret = false;
            for (int i = 0; i < GetButtonOverlays().Length; i++)
            {
                button = GetButtonOverlays()[i];

                if (button.Selected)
                {
                    if (button.PButton.AssignedLcpGroup == null)
                    {
                        assign(button);
                    }
                }
            }

            if (ret) return;

            button = GetButtonOverlay(VirtualMouseLocation);

            if (button != null)
            {
                if (button.PButton != null && button.PButton.AssignedLcpGroup == null)
                {
                    assign(button);
                }
            }
        }

        /// <summary>
        /// For each selected overlay, any LcpButtonType other than NONE, including NORMAL, is reset
        /// to NORMAL and the group is left alone. Only a NONE overlay is taken out of its group,
        /// through group.UnassignGroupButton. If anything was selected, the overlay under the mouse
        /// is not touched. Otherwise the same rule runs on that overlay, but its group is looked up
        /// in LCPButtonGroupList with FindLcpGroup instead of being read from its button.
        /// </summary>
        private void LCPProfileButtonOverlay_UnassignButton_Click(object sender, EventArgs e)
		{
            LCPGroup group;
            bool ret = false;
            _ButtonOverlay button;
            for (int i = 0; i < GetButtonOverlays().Length; i++)
            {
                _ButtonOverlay ovLays = GetButtonOverlays()[i];

                if (ovLays.Selected)
                {
                    if (ovLays.LcpButtonType != _ButtonOverlay.LCPSpecialButtonType.NONE)
                    {
                        ovLays.LcpButtonType = _ButtonOverlay.LCPSpecialButtonType.NORMAL;
                    }
                    else if ((group = ovLays.PButton.AssignedLcpGroup) != null)
                    {
                        group.UnassignGroupButton(this, ovLays);
                    }
                    ret = true;
                }
            }

            if (ret) return;

            button = GetButtonOverlay(VirtualMouseLocation);

            if (button.LcpButtonType != _ButtonOverlay.LCPSpecialButtonType.NONE)
            {
                button.LcpButtonType = _ButtonOverlay.LCPSpecialButtonType.NORMAL;
                return;
            }

            group = LCPButtonGroupList.FindLcpGroup(this, button);
            if (group != null)
            {
                group.UnassignGroupButton(this, button);
            }
        }

        /// <summary>
        /// Acts on the whole group of the button under the mouse: its buttons are cleared from the
        /// group first, and then the group is dropped from LCPButtonGroupList. Nothing happens when
        /// the mouse is not over a grouped button.
        /// </summary>
        private void LCPProfileButtonOverlay_UnassignGroup_Click(object sender, EventArgs e)
		{
            _ButtonOverlay button = GetButtonOverlay(VirtualMouseLocation);

            if (button == null)
            {
                return;
            }

            if (button.PButton == null || button.PButton.AssignedLcpGroup == null)
            {
                return;
            }

            LCPGroup group = button.PButton.AssignedLcpGroup;
            
            group.ClearGroupButtons();
            LCPButtonGroupList.RemoveGrp(group);
        }

        /// <summary>
        /// Like the insert and delete handlers below, this does nothing unless the mouse is over a
        /// button that belongs to a group, and that group then does the work.
        /// </summary>
        private void LCPProfileButtonOverlay_AssignPage(object sender, EventArgs e)
        {
            _ButtonOverlay button = GetButtonOverlay(VirtualMouseLocation);

            if (button == null)
            {
                return;
            }

            if (button.PButton == null || button.PButton.AssignedLcpGroup == null)
            {
                return;
            }
            button.PButton.AssignedLcpGroup.AssignResourcesToPage(null);
        }

        private void LCPProfileButtonOverlay_InsertResource_Click(object sender, EventArgs e)
        {
            _ButtonOverlay button = GetButtonOverlay(VirtualMouseLocation);

            if (button == null)
            {
                return;
            }

            if (button.PButton == null || button.PButton.AssignedLcpGroup == null)
            {
                return;
            }
            LCPGroup grp = button.PButton.AssignedLcpGroup;

            button.PButton.AssignedLcpGroup.InsertResource(button);
        }

        private void LCPProfileButtonOverlay_DeleteResource_Click(object sender, EventArgs e)
        {
            _ButtonOverlay button = GetButtonOverlay(VirtualMouseLocation);

            if (button == null)
            {
                return;
            }

            if (button.PButton == null || button.PButton.AssignedLcpGroup == null)
            {
                return;
            }
            LCPGroup grp = button.PButton.AssignedLcpGroup;

            button.PButton.AssignedLcpGroup.DeleteResource(button);
        }

        /// <summary>
        /// Adds one menu item with the given text and handler; the item is enabled unless enable is
        /// false.
        /// </summary>
        private void AssignenuItem(ContextMenuStrip menuStrip, string name, EventHandler eventHandler, bool enable = true)
        {
            ToolStripItem menuItem = menuStrip.Items.Add(name);
            menuItem.Click += new System.EventHandler(eventHandler.Invoke);
            menuItem.Enabled = enable;
        }

        public override ContextMenuStrip GetRightClickContextMenu(_ButtonOverlay clickedOverlay = null)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.BackColor = Color.GhostWhite;
            menu.ShowCheckMargin = false;
            menu.ShowImageMargin = true;
            // clickedOverlay must not be null here, while its PButton may be, and without a button
            // grp is null.
            LCPGroup grp = clickedOverlay.PButton?.AssignedLcpGroup;
            // Lock and Test roles are offered only for overlays outside any LCP group, which
            // matches the no-group rule in the shared assign handler.
            if (!_ButtonOverlay.InLcpGroup(clickedOverlay))
            {
                AssignenuItem(menu, "&Assign Lock Button", new EventHandler(this.LCPProfileButtonOverlay_AssignLockButton_Click));
                AssignenuItem(menu, "&Assign Test Button", new EventHandler(this.LCPProfileButtonOverlay_AssignTestButton_Click));
            }
            AssignenuItem(menu, "Unassign &Button", new EventHandler(this.LCPProfileButtonOverlay_UnassignButton_Click));
            AssignenuItem(menu, "Unassign &Group", new EventHandler(this.LCPProfileButtonOverlay_UnassignGroup_Click));
            AssignenuItem(menu, "&Insert resource", new EventHandler(this.LCPProfileButtonOverlay_InsertResource_Click));
            AssignenuItem(menu, "&Delete Resource", new EventHandler(this.LCPProfileButtonOverlay_DeleteResource_Click));
            // Assign page is enabled only when the clicked button has a group and
            // FindSelectedButtons on that group returns true; with no group the expression yields
            // false.
            AssignenuItem(menu, "&Assign page", new EventHandler(this.LCPProfileButtonOverlay_AssignPage), (grp != null ? grp.FindSelectedButtons() : grp != null));
            return menu;
        }

        /// <summary>
        /// After the user confirms, OnRemove runs before the panel is taken out of the layout, and
        /// the session is then flagged as modified. Answering No leaves everything as it was.
        /// </summary>
        public override void CPanelObject_RemovePanel_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to remove the panel from the layout?", "Remove Panel", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }
            OnRemove();

            panelObjectLayoutControl.RemovePanelFromLayout(this);
            frmTallySystem.SetModifiedSession(true, false);
        }

        public override void PanelObject_MoveToLayout_Click(Object sender, EventArgs e)
        {
            // The clicked menu item's text is used as the target layout's name. If no LCP profile
            // layout has that name, the panel stays where it is and nothing is redrawn.
            LCPLayout layout = Tables.GetLCPProfileLayout(((ToolStripItem)sender).Text);

            if (layout != null)
            {
                MoveToLayout(layout);
                panelObjectLayoutControl.Invalidate();
            }
        }
    }
}

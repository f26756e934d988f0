using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Button position of a remote control panel; its button is an RCPButton.
    /// </summary>
    public class RCPButtonOverlay : _ButtonOverlay
    {
        public RCPButtonOverlay(_PanelObject panel, int x, int y, int index)
            : base(panel, x, y, index)
        {
        }

        public RCPButton RcpPanelButton
        {
            get { return PButton as RCPButton; }
            set { PButton = value; }
        }

        /// <summary>
        /// Shows the button's group name, or its style when it is not in a group.
        /// </summary>
        protected override string GetLabel()
        {
            RCPButton button = RcpPanelButton;
            if (button == null)
                return null;
            if (button.Group != null)
                return button.Group.Name;
            return button.StyleName;
        }

        /// <summary>
        /// Right click on a button: menu with the button's properties and unassigning the selected
        /// buttons.
        /// </summary>
        public override void OnMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;

            ContextMenuStrip menu = new ContextMenuStrip();
            menu.BackColor = Color.GhostWhite;
            menu.ShowCheckMargin = false;
            menu.ShowImageMargin = false;
            menu.Items.Add("Button #" + (Index + 1).ToString()).Enabled = false;
            menu.Items.Add(new ToolStripSeparator());

            ToolStripItem propertiesItem = menu.Items.Add("&Properties...");
            propertiesItem.Enabled = (RcpPanelButton != null);
            propertiesItem.Click += new EventHandler(RCPButtonOverlay_Properties_Click);

            ToolStripItem unassignItem = menu.Items.Add("&Unassign selected buttons");
            unassignItem.Enabled = (_panel.panelObjectLayoutControl != null);
            unassignItem.Click += new EventHandler(RCPButtonOverlay_UnassignSelected_Click);

            menu.Show((Control)sender, e.Location);
        }

        private void RCPButtonOverlay_Properties_Click(object sender, EventArgs e)
        {
            if (RcpPanelButton == null)
                return;
            frmRCPButtonProperties propertiesForm = new frmRCPButtonProperties(RcpPanelButton);
            if (propertiesForm.ShowDialog() == DialogResult.Yes)
                frmTallySystem.SetModifiedSession(true, false);
        }

        private void RCPButtonOverlay_UnassignSelected_Click(object sender, EventArgs e)
        {
            CPLayoutControl layoutControl = _panel.panelObjectLayoutControl;
            if (layoutControl == null)
                return;
            layoutControl.UnassignSelectedButtons();
            layoutControl.Invalidate();
            frmTallySystem.SetModifiedSession(true, false);
        }
    }
}

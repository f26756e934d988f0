/*
 * Adds tally-map buttons to a layout editor tool strip that the base class supplies: swap axes,
 * freeze axes, open the profile dialog and open the properties dialog. The constructor builds the
 * buttons and appends them to that strip. The swap, freeze and profile handlers cast the base
 * class's mwControl to TallyMapControl and return early when it is null. The swap and freeze
 * handlers then repaint and mark the session modified. The public Toggle methods run the same
 * handlers from code, and the Update methods set a button's image and checked state without
 * running any handler.
 */
using System;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class TallyMapLayoutEditorControlStrip : LayoutEditorToolStripControl
    {
        /// <summary>
        /// Both axis buttons use CheckOnClick, so a user click flips Checked before the Click
        /// handler runs.
        /// </summary>
        ToolStripButton _swapAxisButton;
        ToolStripButton _freezeAxisButton;

        /// <summary>
        /// These two buttons are not check buttons; they show a non-transparent image only while
        /// their modal dialog is open.
        /// </summary>
        ToolStripButton _tallyMapProperties;
        ToolStripButton _tallyMapProfile;

        private System.ComponentModel.IContainer components;

        public TallyMapLayoutEditorControlStrip()
        {
            InitializeComponent();

            // The strip comes from the base class, and all new items are appended after whatever
            // it already holds.
            ToolStrip layoutEditorStrip = GetLayoutEditorToolStrip();

            ToolStripSeparator toolStripSeparator1 = new ToolStripSeparator();
            toolStripSeparator1.Height = 15;
            toolStripSeparator1.ForeColor = System.Drawing.Color.White;

            _swapAxisButton = new ToolStripButton(Properties.Resources.swap_table_axis_transparent);
            _swapAxisButton.AutoSize = true;
            _swapAxisButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _swapAxisButton.Width = 36;
            _swapAxisButton.Height = 36;
            _swapAxisButton.ImageScaling = ToolStripItemImageScaling.None;
            _swapAxisButton.CheckOnClick = true;
            _swapAxisButton.ToolTipText = "Switch Input/Output Axis";
            _swapAxisButton.Click += _swapAxisButton_Click;

            _freezeAxisButton = new ToolStripButton(Properties.Resources.freeze_axis_on);
            _freezeAxisButton.AutoSize = true;
            _freezeAxisButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _freezeAxisButton.Width = 36;
            _freezeAxisButton.Height = 36;
            _freezeAxisButton.ImageScaling = ToolStripItemImageScaling.None;
            _freezeAxisButton.CheckOnClick = true;
            _freezeAxisButton.ToolTipText = "Freeze Input/Output Axis Positioning";
            _freezeAxisButton.Click += _freezeAxisButton_Click;

            _tallyMapProperties = new ToolStripButton(Properties.Resources.tally_map_properties_transparent);
            _tallyMapProperties.AutoSize = true;
            _tallyMapProperties.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _tallyMapProperties.Width = 36;
            _tallyMapProperties.Height = 36;
            _tallyMapProperties.ImageScaling = ToolStripItemImageScaling.None;
            _tallyMapProperties.ToolTipText = "Tally Map Properties";
            _tallyMapProperties.Click += _tallyMapProperties_Click;

            _tallyMapProfile = new ToolStripButton(Properties.Resources.table_transparent);
            _tallyMapProfile.AutoSize = true;
            _tallyMapProfile.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _tallyMapProfile.Width = 36;
            _tallyMapProfile.Height = 36;
            _tallyMapProfile.ImageScaling = ToolStripItemImageScaling.None;
            _tallyMapProfile.ToolTipText = "Tally Map Profile";
            _tallyMapProfile.Click += _tallyMapProfile_Click;

            // The items appear in the order swap, freeze, separator, profile, properties, even
            // though the properties button is created first.
            layoutEditorStrip.Items.Add(_swapAxisButton);
            layoutEditorStrip.Items.Add(_freezeAxisButton);
            layoutEditorStrip.Items.Add(toolStripSeparator1);
            layoutEditorStrip.Items.Add(_tallyMapProfile);
            layoutEditorStrip.Items.Add(_tallyMapProperties);
        }

        private void _tallyMapProfile_Click(object sender, EventArgs e)
        {
            TallyMapControl tallyMapControl = (TallyMapControl)mwControl;

            if(tallyMapControl != null)
            {
                // The image changes here and is restored only after ShowDialog returns, so it
                // marks the button as active while the modal dialog is open.
                _tallyMapProfile.Image = Properties.Resources.table;

                frmTallyMapProfile tallyMapProfile = new frmTallyMapProfile();

                tallyMapProfile.ShowProfileForTallyMap(tallyMapControl.TallyMap);
                // ShowDialog blocks, so the tally map is refreshed only after the profile dialog
                // closes.
                tallyMapProfile.ShowDialog();
                tallyMapControl.Refresh();

                _tallyMapProfile.Image = Properties.Resources.table_transparent;
                this.Refresh();
            }
        }

        private void _tallyMapProperties_Click(object sender, EventArgs e)
        {
            _tallyMapProperties.Image = Properties.Resources.tally_map_properties;

            // The dialog edits the TallyMap taken from the main form's control, not from
            // mwControl, so it opens even when mwControl is null; only the refresh that follows is
            // guarded.
            frmTallyMapProperties tallyMapProperties = new frmTallyMapProperties(frmTallySystem.mainFormControl.tallyMapControl.TallyMap);
            tallyMapProperties.ShowDialog();

            if(mwControl != null)
            {
                ((TallyMapControl)mwControl).Refresh();
            }

            _tallyMapProperties.Image = Properties.Resources.tally_map_properties_transparent;
            this.Refresh();
        }

        private void _swapAxisButton_Click(object sender, EventArgs e)
        {
            TallyMapControl tallyMapControl = (TallyMapControl)mwControl;

            if(tallyMapControl != null)
            {
                // Drawing stays suspended across the flip and the optional re-freeze, so the
                // control repaints once, at ResumeDrawing.
                Utils.SuspendDrawing(tallyMapControl);

                tallyMapControl.FlipAxis();

                // FreezeAxis(true) is called again only when the map was already frozen, so the
                // freeze is applied again after the axes flip; an unfrozen map is left unfrozen.
                if(tallyMapControl.FreezeAxisFlag == true)
                {
                    tallyMapControl.FreezeAxis(tallyMapControl.FreezeAxisFlag);
                }

                Utils.ResumeDrawing(tallyMapControl);
                frmTallySystem.mainFormControl.Refresh();
                frmTallySystem.SetModifiedSession(true, false);
            }
        }

        private void _freezeAxisButton_Click(object sender, EventArgs e)
        {
            TallyMapControl tallyMapControl = (TallyMapControl)mwControl;

            if(tallyMapControl != null)
            {
                // The flag is inverted: a map with FreezeAxisFlag false gets FreezeAxis(true), and
                // a frozen map gets FreezeAxis(false).
                tallyMapControl.FreezeAxis(!tallyMapControl.FreezeAxisFlag);

                // update tally map size
                tallyMapControl.UpdateTotalControlSize();

                // set scroll position to tally map
                tallyMapControl.GridControl.AutoScrollPosition = new System.Drawing.Point(0, 0);
                // After the size update the grid scrolls back to its origin, so the view starts at
                // the top-left in both modes.
                tallyMapControl.GridControl.MoveHorizontalScroll(0);
                tallyMapControl.GridControl.MoveVerticalScroll(0);

                tallyMapControl.Refresh();
                frmTallySystem.mainFormControl.Refresh();
                frmTallySystem.SetModifiedSession(true, false);
            }
        }

        /// <summary>
        /// Calling the handler directly passes null EventArgs and does not change the button's
        /// Checked state; use UpdateFreezeAxisButtonImage to bring the button in line with the
        /// control.
        /// </summary>
        public void ToggleFreezeAxisButton()
        {
            _freezeAxisButton_Click(this, null);
        }

        /// <summary>
        /// Like ToggleFreezeAxisButton, this leaves Checked unchanged; UpdateSwapAxisButtonImage
        /// keeps the button in line with the control.
        /// </summary>
        public void ToggleFlipAxisButton()
        {
            _swapAxisButton_Click(this, null);
        }

        /// <summary>
        /// The image and Checked both follow the swapped argument: false gives the transparent
        /// image and unchecked, true gives the solid image and checked.
        /// </summary>
        public void UpdateSwapAxisButtonImage(bool swapped)
        {
            if(swapped == false)
            {
                _swapAxisButton.Image = Properties.Resources.swap_table_axis_transparent;
            }
            else
            {
                _swapAxisButton.Image = Properties.Resources.swap_table_axis;
            }

            _swapAxisButton.Checked = swapped;
        }

        /// <summary>
        /// A false argument shows the freeze_axis_off image and clears Checked, while true shows
        /// freeze_axis_on and sets it.
        /// </summary>
        public void UpdateFreezeAxisButtonImage(bool frozen)
        {
            if(frozen == false)
            {
                _freezeAxisButton.Image = Properties.Resources.freeze_axis_off;
            }
            else
            {
                _freezeAxisButton.Image = Properties.Resources.freeze_axis_on;
            }

            _freezeAxisButton.Checked = frozen;
        }

        /// <summary>
        /// Only the designer components container is disposed here; the buttons belong to the
        /// strip's item collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the base size and scaling of the strip control itself, inside a suspend/resume
        /// layout pair, before the constructor adds the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "TallyMapLayoutEditorControlStrip";
            this.Size = new System.Drawing.Size(563, 46);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}

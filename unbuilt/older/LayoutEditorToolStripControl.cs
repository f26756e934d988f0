/*
 * A user control that holds a tool strip with pan and full-screen toggle buttons, drawn by
 * LayoutEditorStripRenderer. Each toggle swaps its button between a solid and a transparent image.
 * It then pushes the new state to the MonitorWallControl set through SetParentMonitorWallControl.
 * Before that control is set, toggles change only the images. The full-screen toggle also
 * collapses or restores the main form's tree view and resizes the layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace TallyConsoleApplication
{
    public partial class LayoutEditorToolStripControl : UserControl
    {
        protected MonitorWallControl mwControl;

        public LayoutEditorToolStripControl()
        {
            InitializeComponent();
            // Paints in WM_PAINT only, by the control itself, through a back buffer to avoid
            // flicker.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            layoutEditorToolStrip.Renderer = new LayoutEditorStripRenderer();
        }

        public ToolStrip GetLayoutEditorToolStrip()
        {
            return layoutEditorToolStrip;
        }

        public void SetParentMonitorWallControl(MonitorWallControl mwc)
        {
            mwControl = mwc;
        }


        private void panLayoutButton_CheckedChanged(object sender, EventArgs e)
        {
            if (panLayoutButton.Checked)
            {
                panLayoutButton.Image = Properties.Resources.pan;
            }
            else
            {
                panLayoutButton.Image = Properties.Resources.pan_transparent;
            }

            if (mwControl != null)
            {
                mwControl.PanLayout = panLayoutButton.Checked;
            }
        }

        private void fullScreenButton_CheckedChanged(object sender, EventArgs e)
        {
            if (fullScreenButton.Checked)
            {
                fullScreenButton.Image = Properties.Resources.fullscreen;
            }
            else
            {
                fullScreenButton.Image = Properties.Resources.fullscreen_transparent;
            }

            if (mwControl != null)
            {
                mwControl.FullScreenLayout = fullScreenButton.Checked;
                // Order matters: the wall's flag is set first so this call reads the new state.
                // The main form is resized next, then the wall's size is updated and it is
                // repainted.
                frmTallySystem.mainFormControl.CollapseLeftHandTreeView(mwControl.FullScreenLayout);
                frmTallySystem.mainFormControl.OnResize();
                // TallyMapControl walls skip the total size update.
                if (!(mwControl is TallyMapControl))
                {
                    mwControl.UpdateTotalControlSize();
                }
                mwControl.Refresh();
            }
        }


        public void SetFullScreenButtonCheckState(bool state)
        {
            // Changing Checked raises CheckedChanged, so this has the same effects as a click.
            // Setting the current value again does nothing.
            fullScreenButton.Checked = state;
        }

        public void SetPanLayoutButtonCheckState(bool state)
        {
            panLayoutButton.Checked = state;
        }
    }
}

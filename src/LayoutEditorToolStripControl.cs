/*
 * Hosts a two-button toolstrip, drawn by LayoutEditorStripRenderer, that toggles panning and
 * full-screen on a MonitorWallControl. Both buttons check on click and swap between a solid and a
 * transparent icon as their state changes. The new state goes to the control given through
 * SetParentMonitorWallControl; until that call, only the icon changes. Full-screen also collapses
 * the main form's tree view and lays out the main form again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace TallyConsoleApplication
{
	public class LayoutEditorToolStripControl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Control the toggles act on; it is null until SetParentMonitorWallControl is called.
        /// </summary>
        protected MonitorWallControl mwControl;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripButton panLayoutButton;
        private System.Windows.Forms.ToolStripButton fullScreenButton;
        private ToolStrip layoutEditorToolStrip;

		public LayoutEditorToolStripControl()
		{
			InitializeComponent();

            //enable double buffering to reduce flicker
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            // The custom renderer is set after InitializeComponent, because the strip does not
            // exist before that call.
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
                panLayoutButton.Image = global::TallyConsoleApplication.Properties.Resources.pan;
            }
            else
            {
                panLayoutButton.Image = global::TallyConsoleApplication.Properties.Resources.pan_transparent;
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
                fullScreenButton.Image = global::TallyConsoleApplication.Properties.Resources.fullscreen;
            }
            else
            {
                fullScreenButton.Image = global::TallyConsoleApplication.Properties.Resources.fullscreen_transparent;
            }
            // The wall's flag is set first, then the main form collapses its tree view and
            // resizes, and only then does the wall recompute its size and repaint.
            if (mwControl != null) 
            {
                mwControl.FullScreenLayout = fullScreenButton.Checked; 
                frmTallySystem.mainFormControl.CollapseLeftHandTreeView(mwControl.FullScreenLayout);
                frmTallySystem.mainFormControl.OnResize();
                
				// TallyMapControl skips the total-size recalculation; every other wall type
				// recomputes it.
				if (!(mwControl is TallyMapControl))
				    mwControl.UpdateTotalControlSize();
                
                mwControl.Refresh();
            }
        }

        /// <summary>
        /// Checked raises CheckedChanged only when the value changes, so this runs the same handler
        /// as a click; setting the current value does nothing.
        /// </summary>
        public void SetFullScreenButtonCheckState(bool state)
        {
            fullScreenButton.Checked = state;
        }

        public void SetPanLayoutButtonCheckState(bool state)
        {
            panLayoutButton.Checked = state;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.layoutEditorToolStrip = new System.Windows.Forms.ToolStrip();
            this.panLayoutButton = new System.Windows.Forms.ToolStripButton();
            this.fullScreenButton = new System.Windows.Forms.ToolStripButton();
            this.layoutEditorToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // layoutEditorToolStrip
            // 
            this.layoutEditorToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.panLayoutButton,
            this.fullScreenButton});
            this.layoutEditorToolStrip.Location = new System.Drawing.Point(0, 0);
            this.layoutEditorToolStrip.Name = "layoutEditorToolStrip";
            this.layoutEditorToolStrip.Size = new System.Drawing.Size(150, 39);
            this.layoutEditorToolStrip.TabIndex = 0;
            this.layoutEditorToolStrip.Text = "toolStrip1";
            // 
            // panLayoutButton
            // 
            this.panLayoutButton.CheckOnClick = true;
            this.panLayoutButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.panLayoutButton.Image = global::TallyConsoleApplication.Properties.Resources.pan_transparent;
            this.panLayoutButton.ImageScaling = ToolStripItemImageScaling.None;
            this.panLayoutButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.panLayoutButton.Name = "panLayoutButton";
            this.panLayoutButton.Size = new System.Drawing.Size(36, 36);
            this.panLayoutButton.Text = "Pan Layout";
            this.panLayoutButton.CheckedChanged += new System.EventHandler(this.panLayoutButton_CheckedChanged);
            // 
            // fullScreenButton
            // 
            this.fullScreenButton.CheckOnClick = true;
            this.fullScreenButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.fullScreenButton.Image = global::TallyConsoleApplication.Properties.Resources.fullscreen_transparent;
            this.fullScreenButton.ImageScaling = ToolStripItemImageScaling.None;
            this.fullScreenButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.fullScreenButton.Name = "fullScreenButton";
            this.fullScreenButton.Size = new System.Drawing.Size(36, 36);
            this.fullScreenButton.Text = "Toggle Full-Screen";
            this.fullScreenButton.CheckedChanged += new System.EventHandler(this.fullScreenButton_CheckedChanged);
            // 
            // LayoutEditorToolStripControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.layoutEditorToolStrip);
            this.DoubleBuffered = true;
            this.Name = "LayoutEditorToolStripControl";
            this.layoutEditorToolStrip.ResumeLayout(false);
            this.layoutEditorToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

namespace TallyConsoleApplication
{
    partial class LayoutEditorToolStripControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.panLayoutButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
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
            this.fullScreenButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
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

        private System.Windows.Forms.ToolStripButton panLayoutButton;
        private System.Windows.Forms.ToolStripButton fullScreenButton;
        private System.Windows.Forms.ToolStrip layoutEditorToolStrip;
    }
}

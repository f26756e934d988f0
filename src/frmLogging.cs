using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Read-only viewer for a log held in a StringBuilder (backup validation status, session
    /// backup log). Close returns OK. The optional Dismiss button returns Cancel, which the caller
    /// takes as "clear the log".
    /// </summary>
    public class frmLogging : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private TextBox logTextBox;
        private Glass.GlassButton closeButton;
        private Glass.GlassButton dismissButton;

        public frmLogging(StringBuilder log)
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // The text is a snapshot: lines added to the builder later are not shown.
            logTextBox.Text = (log != null) ? log.ToString() : String.Empty;
            logTextBox.SelectionStart = logTextBox.TextLength;
            logTextBox.SelectionLength = 0;

            dismissButton.Visible = false;
        }

        public void ShowDismissButton(bool show)
        {
            dismissButton.Visible = show;
        }

        private void frmLogging_Shown(object sender, EventArgs e)
        {
            // Scrolls to the newest lines, which are at the end.
            logTextBox.ScrollToCaret();
            closeButton.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.logTextBox = new System.Windows.Forms.TextBox();
            this.closeButton = new Glass.GlassButton();
            this.dismissButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // logTextBox
            // 
            this.logTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.logTextBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.logTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.logTextBox.Font = new System.Drawing.Font("Courier New", 9F);
            this.logTextBox.ForeColor = System.Drawing.Color.White;
            this.logTextBox.Location = new System.Drawing.Point(12, 42);
            this.logTextBox.Multiline = true;
            this.logTextBox.Name = "logTextBox";
            this.logTextBox.ReadOnly = true;
            this.logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.logTextBox.Size = new System.Drawing.Size(676, 360);
            this.logTextBox.TabIndex = 0;
            this.logTextBox.WordWrap = false;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Font = new System.Drawing.Font("Arial", 9F);
            this.closeButton.Location = new System.Drawing.Point(603, 414);
            this.closeButton.Name = "closeButton";
            this.closeButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.closeButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.closeButton.ShowInnerBorder = false;
            this.closeButton.Size = new System.Drawing.Size(85, 30);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "Close";
            // 
            // dismissButton
            // 
            this.dismissButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.dismissButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.dismissButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.dismissButton.Font = new System.Drawing.Font("Arial", 9F);
            this.dismissButton.Location = new System.Drawing.Point(512, 414);
            this.dismissButton.Name = "dismissButton";
            this.dismissButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.dismissButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.dismissButton.ShowInnerBorder = false;
            this.dismissButton.Size = new System.Drawing.Size(85, 30);
            this.dismissButton.TabIndex = 2;
            this.dismissButton.Text = "Dismiss";
            // 
            // frmLogging
            // 
            this.AcceptButton = this.closeButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(700, 456);
            this.ControlBox = false;
            this.Controls.Add(this.dismissButton);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.logTextBox);
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "frmLogging";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Log";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Shown += new System.EventHandler(this.frmLogging_Shown);
            this.Controls.SetChildIndex(this.logTextBox, 0);
            this.Controls.SetChildIndex(this.closeButton, 0);
            this.Controls.SetChildIndex(this.dismissButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

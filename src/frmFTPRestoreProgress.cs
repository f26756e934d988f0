using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Modeless progress window of a TSI backup restore. The restore runs on a worker task and
    /// reports through SafeCloseForm (finished) and ShowRestoreError (failed); both may be called
    /// from that task, so they marshal onto the form's thread.
    /// </summary>
    public class frmFTPRestoreProgress : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label descriptionLabel;
        private ProgressBar restoreProgressBar;
        private TextBox errorTextBox;
        private Glass.GlassButton closeButton;

        public frmFTPRestoreProgress()
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // The close button appears only after a failure; a running restore cannot be
            // cancelled.
            errorTextBox.Visible = false;
            closeButton.Visible = false;
        }

        public string Description
        {
            get { return descriptionLabel.Text; }
            set
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action<string>(v => Description = v), value);
                    return;
                }
                descriptionLabel.Text = value;
            }
        }

        /// <summary>
        /// Closes the window once the restore has finished. Does nothing when it was already
        /// closed.
        /// </summary>
        public void SafeCloseForm()
        {
            if (this.IsDisposed || this.Disposing)
                return;

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(SafeCloseForm));
                return;
            }

            this.Close();
        }

        /// <summary>
        /// Stops the progress display, appends the reason to the error box and lets the user close
        /// the window. Several failures of one restore are listed one under the other.
        /// </summary>
        public void ShowRestoreError(string message)
        {
            if (this.IsDisposed || this.Disposing)
                return;

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<string>(ShowRestoreError), message);
                return;
            }

            restoreProgressBar.Style = ProgressBarStyle.Blocks;
            restoreProgressBar.Value = 0;
            descriptionLabel.Text = "Restore failed";

            if (errorTextBox.TextLength > 0)
                errorTextBox.AppendText(Environment.NewLine);
            errorTextBox.AppendText((message ?? String.Empty).Replace("\n", Environment.NewLine));

            errorTextBox.Visible = true;
            closeButton.Visible = true;
            closeButton.Focus();
            this.Activate();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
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
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.restoreProgressBar = new System.Windows.Forms.ProgressBar();
            this.errorTextBox = new System.Windows.Forms.TextBox();
            this.closeButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoEllipsis = true;
            this.descriptionLabel.BackColor = System.Drawing.Color.Transparent;
            this.descriptionLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.descriptionLabel.ForeColor = System.Drawing.Color.White;
            this.descriptionLabel.Location = new System.Drawing.Point(15, 46);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(420, 18);
            this.descriptionLabel.TabIndex = 0;
            this.descriptionLabel.Text = "Restoring backup...";
            // 
            // restoreProgressBar
            // 
            this.restoreProgressBar.Location = new System.Drawing.Point(15, 72);
            this.restoreProgressBar.MarqueeAnimationSpeed = 40;
            this.restoreProgressBar.Name = "restoreProgressBar";
            this.restoreProgressBar.Size = new System.Drawing.Size(420, 18);
            this.restoreProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.restoreProgressBar.TabIndex = 1;
            // 
            // errorTextBox
            // 
            this.errorTextBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.errorTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.errorTextBox.Font = new System.Drawing.Font("Arial", 9F);
            this.errorTextBox.ForeColor = System.Drawing.Color.FromArgb(255, 128, 128);
            this.errorTextBox.Location = new System.Drawing.Point(15, 100);
            this.errorTextBox.Multiline = true;
            this.errorTextBox.Name = "errorTextBox";
            this.errorTextBox.ReadOnly = true;
            this.errorTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.errorTextBox.Size = new System.Drawing.Size(420, 70);
            this.errorTextBox.TabIndex = 2;
            // 
            // closeButton
            // 
            this.closeButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.closeButton.Font = new System.Drawing.Font("Arial", 9F);
            this.closeButton.Location = new System.Drawing.Point(350, 180);
            this.closeButton.Name = "closeButton";
            this.closeButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.closeButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.closeButton.ShowInnerBorder = false;
            this.closeButton.Size = new System.Drawing.Size(85, 30);
            this.closeButton.TabIndex = 3;
            this.closeButton.Text = "Close";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // frmFTPRestoreProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.ClientSize = new System.Drawing.Size(450, 222);
            this.ControlBox = false;
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.errorTextBox);
            this.Controls.Add(this.restoreProgressBar);
            this.Controls.Add(this.descriptionLabel);
            this.Name = "frmFTPRestoreProgress";
            this.ShowIcon = false;
            // Shown modeless without an owner, so it keeps a taskbar entry to be found again.
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Restore TSI Session Backup";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Controls.SetChildIndex(this.descriptionLabel, 0);
            this.Controls.SetChildIndex(this.restoreProgressBar, 0);
            this.Controls.SetChildIndex(this.errorTextBox, 0);
            this.Controls.SetChildIndex(this.closeButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

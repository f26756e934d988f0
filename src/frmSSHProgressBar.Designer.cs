namespace TallyConsoleApplication
{
    partial class frmSSHProgressBar
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SSHProgressBar = new System.Windows.Forms.ProgressBar();
            this.SSHProgressBarCancel = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // SSHProgressBar
            // 
            this.SSHProgressBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.SSHProgressBar.Location = new System.Drawing.Point(22, 54);
            this.SSHProgressBar.Name = "SSHProgressBar";
            this.SSHProgressBar.Size = new System.Drawing.Size(456, 23);
            this.SSHProgressBar.TabIndex = 0;
            // 
            // SSHProgressBarCancel
            // 
            this.SSHProgressBarCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.SSHProgressBarCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.SSHProgressBarCancel.Font = new System.Drawing.Font("Arial", 9F);
            this.SSHProgressBarCancel.Location = new System.Drawing.Point(206, 100);
            this.SSHProgressBarCancel.Name = "SSHProgressBarCancel";
            this.SSHProgressBarCancel.OuterBorderColor = System.Drawing.Color.Gray;
            this.SSHProgressBarCancel.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.SSHProgressBarCancel.ShowInnerBorder = false;
            this.SSHProgressBarCancel.Size = new System.Drawing.Size(85, 30);
            this.SSHProgressBarCancel.TabIndex = 1;
            this.SSHProgressBarCancel.Text = "Cancel";
            this.SSHProgressBarCancel.Click += new System.EventHandler(this.SSHProgressCancel);
            // 
            // frmSSHProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.ClientSize = new System.Drawing.Size(497, 142);
            this.ControlBox = false;
            this.Controls.Add(this.SSHProgressBarCancel);
            this.Controls.Add(this.SSHProgressBar);
            this.Name = "frmSSHProgressBar";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Configuration Transfer in Progress";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(74)))), ((int)(((byte)(86)))));
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(74)))), ((int)(((byte)(86)))));
            this.Controls.SetChildIndex(this.SSHProgressBar, 0);
            this.Controls.SetChildIndex(this.SSHProgressBarCancel, 0);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.ProgressBar SSHProgressBar;
        private Glass.GlassButton SSHProgressBarCancel;
    }
}

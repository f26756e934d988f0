namespace TallyConsoleApplication
{
    partial class frmSSHProgressBar : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent ()
        {
            SSHProgressBar = new System.Windows.Forms.ProgressBar ();
            SSHProgressBarCancel = new System.Windows.Forms.Button ();
            SuspendLayout();
            // 
            // SSHProgressBar
            // 
            SSHProgressBar.Location = new System.Drawing.Point (35, 10);
            SSHProgressBar.Name = "SSHProgressBar";
            SSHProgressBar.Size = new System.Drawing.Size (426, 23);
            SSHProgressBar.TabIndex = 0;
            // 
            // SSHProgressBarCancel
            // 
            SSHProgressBarCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            SSHProgressBarCancel.Location = new System.Drawing.Point (207, 46);
            SSHProgressBarCancel.Name = "SSHProgressBarCancel";
            SSHProgressBarCancel.Size = new System.Drawing.Size (75, 23);
            SSHProgressBarCancel.TabIndex = 1;
            SSHProgressBarCancel.Text = "Cancel";
            SSHProgressBarCancel.UseVisualStyleBackColor = true;
            SSHProgressBarCancel.Click += new System.EventHandler (SSHProgressCancel);
            // 
            // frmSSHProgressBar
            // 
            AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size (501, 79);
            ControlBox = false;
            Controls.Add (SSHProgressBarCancel);
            Controls.Add (SSHProgressBar);
            Name = "frmSSHProgressBar";
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Configuration Transfer in Progress";
            ResumeLayout(false);

        }   // InitializeComponent()

        private System.Windows.Forms.ProgressBar SSHProgressBar;
        private System.Windows.Forms.Button SSHProgressBarCancel;
        #endregion
    }
}

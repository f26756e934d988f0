namespace TallyConsoleApplication
{
    partial class frmSessionLoadProgress
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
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
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.sessionFilenameLabel = new System.Windows.Forms.Label();
            this.loadStateLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(40, 97);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(402, 14);
            this.progressBar.TabIndex = 2;
            // 
            // sessionFilenameLabel
            // 
            this.sessionFilenameLabel.AutoSize = true;
            this.sessionFilenameLabel.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.sessionFilenameLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sessionFilenameLabel.ForeColor = System.Drawing.Color.White;
            this.sessionFilenameLabel.Location = new System.Drawing.Point(37, 49);
            this.sessionFilenameLabel.Name = "sessionFilenameLabel";
            this.sessionFilenameLabel.Size = new System.Drawing.Size(41, 15);
            this.sessionFilenameLabel.TabIndex = 24;
            this.sessionFilenameLabel.Text = "label1";
            this.sessionFilenameLabel.Visible = false;
            // 
            // loadStateLabel
            // 
            this.loadStateLabel.AutoSize = true;
            this.loadStateLabel.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.loadStateLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.loadStateLabel.ForeColor = System.Drawing.Color.White;
            this.loadStateLabel.Location = new System.Drawing.Point(37, 69);
            this.loadStateLabel.Name = "loadStateLabel";
            this.loadStateLabel.Size = new System.Drawing.Size(41, 15);
            this.loadStateLabel.TabIndex = 25;
            this.loadStateLabel.Text = "label2";
            this.loadStateLabel.Visible = false;
            // 
            // frmSessionLoadProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.ClientSize = new System.Drawing.Size(480, 134);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.loadStateLabel);
            this.Controls.Add(this.sessionFilenameLabel);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSessionLoadProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Loading Session...";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSessionLoadProgress_FormClosing);
            this.Shown += new System.EventHandler(this.frmSessionLoadProgress_Shown);
            this.VisibleChanged += new System.EventHandler(this.frmSessionLoadProgress_VisibleChanged);
            this.Controls.SetChildIndex(this.sessionFilenameLabel, 0);
            this.Controls.SetChildIndex(this.loadStateLabel, 0);
            this.Controls.SetChildIndex(this.progressBar, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label sessionFilenameLabel;
        private System.Windows.Forms.Label loadStateLabel;
    }
}

namespace TallyConsoleApplication
{
    partial class frmSessionLoadProgress: ShadedForm
    {
        private delegate void SetLoadingSectionDelegate(LoadingSection vs);
        private delegate void SetProgressDelegate(int progress);
        private delegate void SetSessionFilenameDelegate(string filename);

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
            this.progressBar.Location = new System.Drawing.Point(39, 78);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(402, 14);
            this.progressBar.TabIndex = 2;
            // 
            // sessionFilenameLabel
            // 
            this.sessionFilenameLabel.AutoSize = true;
            this.sessionFilenameLabel.BackColor = System.Drawing.Color.Transparent;
            this.sessionFilenameLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sessionFilenameLabel.Location = new System.Drawing.Point(36, 38);
            this.sessionFilenameLabel.Name = "sessionFilenameLabel";
            this.sessionFilenameLabel.Size = new System.Drawing.Size(48, 14);
            this.sessionFilenameLabel.TabIndex = 24;
            this.sessionFilenameLabel.Text = "label1";
            this.sessionFilenameLabel.Visible = false;
            // 
            // loadStateLabel
            // 
            this.loadStateLabel.AutoSize = true;
            this.loadStateLabel.BackColor = System.Drawing.Color.Transparent;
            this.loadStateLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.loadStateLabel.Location = new System.Drawing.Point(36, 58);
            this.loadStateLabel.Name = "loadStateLabel";
            this.loadStateLabel.Size = new System.Drawing.Size(45, 14);
            this.loadStateLabel.TabIndex = 25;
            this.loadStateLabel.Text = "label2";
            this.loadStateLabel.Visible = false;
            // 
            // frmSessionLoadProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 120);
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
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSessionLoadProgress_FormClosing);
            this.Shown += new System.EventHandler(this.frmSessionLoadProgress_Shown);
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
        private bool formIsOpen = false;
        private string statusMsg = "";
        private string sessionFilenameMsg = "";
    }
}

namespace TallyConsoleApplication
{
    using Glass;


    partial class frmUMDDirectControl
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
            this.sendDirectButton = new Glass.GlassButton();
            this.showMenuButton = new Glass.GlassButton();
            this.presetGroupBox = new System.Windows.Forms.GroupBox();
            this.disableMenuButton = new Glass.GlassButton();
            this.enableMenuButton = new Glass.GlassButton();
            this.showSerialButton = new Glass.GlassButton();
            this.commentLabel = new System.Windows.Forms.Label();
            this.displaysListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.OKButton = new Glass.GlassButton();
            this.unselectAllButton = new Glass.GlassButton();
            this.selectAllButton = new Glass.GlassButton();
            this.presetGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // sendDirectButton
            // 
            this.sendDirectButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sendDirectButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.sendDirectButton.Font = new System.Drawing.Font("Arial", 9F);
            this.sendDirectButton.Location = new System.Drawing.Point(421, 45);
            this.sendDirectButton.Name = "sendDirectButton";
            this.sendDirectButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.sendDirectButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.sendDirectButton.ShowInnerBorder = false;
            this.sendDirectButton.Size = new System.Drawing.Size(211, 47);
            this.sendDirectButton.TabIndex = 2;
            this.sendDirectButton.Text = "Begin Direct Entry Operation With Selected UMDs";
            this.sendDirectButton.Click += new System.EventHandler(this.sendDirectButton_Click);
            // 
            // showMenuButton
            // 
            this.showMenuButton.Font = new System.Drawing.Font("Arial", 9F);
            this.showMenuButton.Location = new System.Drawing.Point(6, 79);
            this.showMenuButton.Name = "showMenuButton";
            this.showMenuButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.showMenuButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.showMenuButton.ShowInnerBorder = false;
            this.showMenuButton.Size = new System.Drawing.Size(96, 24);
            this.showMenuButton.TabIndex = 3;
            this.showMenuButton.Text = "Show Menu";
            this.showMenuButton.Click += new System.EventHandler(this.showMenuButton_Click);
            // 
            // presetGroupBox
            // 
            this.presetGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.presetGroupBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.presetGroupBox.Controls.Add(this.disableMenuButton);
            this.presetGroupBox.Controls.Add(this.enableMenuButton);
            this.presetGroupBox.Controls.Add(this.showSerialButton);
            this.presetGroupBox.Controls.Add(this.showMenuButton);
            this.presetGroupBox.Enabled = false;
            this.presetGroupBox.Font = new System.Drawing.Font("Arial", 9F);
            this.presetGroupBox.ForeColor = System.Drawing.Color.White;
            this.presetGroupBox.Location = new System.Drawing.Point(421, 131);
            this.presetGroupBox.Name = "presetGroupBox";
            this.presetGroupBox.Size = new System.Drawing.Size(211, 253);
            this.presetGroupBox.TabIndex = 4;
            this.presetGroupBox.TabStop = false;
            this.presetGroupBox.Text = "Preset Commands";
            // 
            // disableMenuButton
            // 
            this.disableMenuButton.Font = new System.Drawing.Font("Arial", 9F);
            this.disableMenuButton.Location = new System.Drawing.Point(6, 49);
            this.disableMenuButton.Name = "disableMenuButton";
            this.disableMenuButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.disableMenuButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.disableMenuButton.ShowInnerBorder = false;
            this.disableMenuButton.Size = new System.Drawing.Size(96, 24);
            this.disableMenuButton.TabIndex = 8;
            this.disableMenuButton.Text = "Disable Menu";
            this.disableMenuButton.Click += new System.EventHandler(this.disableMenuButton_Click);
            // 
            // enableMenuButton
            // 
            this.enableMenuButton.Font = new System.Drawing.Font("Arial", 9F);
            this.enableMenuButton.Location = new System.Drawing.Point(6, 19);
            this.enableMenuButton.Name = "enableMenuButton";
            this.enableMenuButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.enableMenuButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.enableMenuButton.ShowInnerBorder = false;
            this.enableMenuButton.Size = new System.Drawing.Size(96, 24);
            this.enableMenuButton.TabIndex = 7;
            this.enableMenuButton.Text = "Enable Menu";
            this.enableMenuButton.Click += new System.EventHandler(this.enableMenuButton_Click);
            // 
            // showSerialButton
            // 
            this.showSerialButton.Font = new System.Drawing.Font("Arial", 9F);
            this.showSerialButton.Location = new System.Drawing.Point(109, 19);
            this.showSerialButton.Name = "showSerialButton";
            this.showSerialButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.showSerialButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.showSerialButton.ShowInnerBorder = false;
            this.showSerialButton.Size = new System.Drawing.Size(96, 24);
            this.showSerialButton.TabIndex = 6;
            this.showSerialButton.Text = "Show Serial #";
            this.showSerialButton.Click += new System.EventHandler(this.showSerialButton_Click);
            // 
            // commentLabel
            // 
            this.commentLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.commentLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(162)))), ((int)(((byte)(225)))));
            this.commentLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.commentLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.commentLabel.ForeColor = System.Drawing.Color.White;
            this.commentLabel.Location = new System.Drawing.Point(421, 95);
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.Size = new System.Drawing.Size(211, 33);
            this.commentLabel.TabIndex = 5;
            this.commentLabel.Text = "Accepting keystrokes from keyboard. Press Ctrl+F3 when done";
            this.commentLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.commentLabel.Visible = false;
            // 
            // displaysListView
            // 
            this.displaysListView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(63)))), ((int)(((byte)(72)))));
            this.displaysListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.displaysListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader4,
            this.columnHeader2,
            this.columnHeader3});
            this.displaysListView.Font = new System.Drawing.Font("Arial", 9F);
            this.displaysListView.ForeColor = System.Drawing.Color.White;
            this.displaysListView.FullRowSelect = true;
            this.displaysListView.GridLines = true;
            this.displaysListView.HideSelection = false;
            this.displaysListView.Location = new System.Drawing.Point(12, 45);
            this.displaysListView.Name = "displaysListView";
            this.displaysListView.ShowGroups = false;
            this.displaysListView.Size = new System.Drawing.Size(395, 339);
            this.displaysListView.TabIndex = 6;
            this.displaysListView.UseCompatibleStateImageBehavior = false;
            this.displaysListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Display Name";
            this.columnHeader1.Width = 115;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Port";
            this.columnHeader4.Width = 100;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Serial #";
            this.columnHeader2.Width = 75;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Section #";
            this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeader3.Width = 65;
            // 
            // OKButton
            // 
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(279, 435);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 9;
            this.OKButton.Text = "Close";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // unselectAllButton
            // 
            this.unselectAllButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.unselectAllButton.Font = new System.Drawing.Font("Arial", 9F);
            this.unselectAllButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.unselectAllButton.Location = new System.Drawing.Point(131, 390);
            this.unselectAllButton.Name = "unselectAllButton";
            this.unselectAllButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.unselectAllButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.unselectAllButton.ShowInnerBorder = false;
            this.unselectAllButton.Size = new System.Drawing.Size(113, 21);
            this.unselectAllButton.TabIndex = 8;
            this.unselectAllButton.Text = "Unselect All";
            this.unselectAllButton.Click += new System.EventHandler(this.unselectAllButton_Click);
            // 
            // selectAllButton
            // 
            this.selectAllButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.selectAllButton.Font = new System.Drawing.Font("Arial", 9F);
            this.selectAllButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.selectAllButton.Location = new System.Drawing.Point(12, 390);
            this.selectAllButton.Name = "selectAllButton";
            this.selectAllButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.selectAllButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.selectAllButton.ShowInnerBorder = false;
            this.selectAllButton.Size = new System.Drawing.Size(113, 21);
            this.selectAllButton.TabIndex = 7;
            this.selectAllButton.Text = "Select All";
            this.selectAllButton.Click += new System.EventHandler(this.selectAllButton_Click);
            // 
            // frmUMDDirectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.ClientSize = new System.Drawing.Size(644, 477);
            this.ControlBox = false;
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.unselectAllButton);
            this.Controls.Add(this.selectAllButton);
            this.Controls.Add(this.displaysListView);
            this.Controls.Add(this.commentLabel);
            this.Controls.Add(this.presetGroupBox);
            this.Controls.Add(this.sendDirectButton);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUMDDirectControl";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "UMD Direct Entry";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(74)))), ((int)(((byte)(86)))));
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(74)))), ((int)(((byte)(86)))));
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmUMDDirectControl_FormClosing);
            this.Load += new System.EventHandler(this.frmUMDDirectControl_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmUMDDirectControl_KeyDown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmUMDDirectControl_KeyPress);
            this.Controls.SetChildIndex(this.sendDirectButton, 0);
            this.Controls.SetChildIndex(this.presetGroupBox, 0);
            this.Controls.SetChildIndex(this.commentLabel, 0);
            this.Controls.SetChildIndex(this.displaysListView, 0);
            this.Controls.SetChildIndex(this.selectAllButton, 0);
            this.Controls.SetChildIndex(this.unselectAllButton, 0);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.presetGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private GlassButton sendDirectButton;
        private GlassButton showMenuButton;
        private System.Windows.Forms.GroupBox presetGroupBox;
        private System.Windows.Forms.Label commentLabel;
        private System.Windows.Forms.ListView displaysListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private GlassButton selectAllButton;
        private GlassButton unselectAllButton;
        private GlassButton OKButton;
        private GlassButton showSerialButton;
        private GlassButton disableMenuButton;
        private GlassButton enableMenuButton;
    }
}

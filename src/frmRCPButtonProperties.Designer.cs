namespace TallyConsoleApplication
{
    partial class frmRCPButtonProperties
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
            this.OKButton = new Glass.GlassButton();
            this.RemoveParamButton = new Glass.GlassButton();
            this.label3 = new System.Windows.Forms.Label();
            this.parameterBox = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.macrosBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(129, 374);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 10;
            this.OKButton.Text = "&OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // RemoveParamButton
            // 
            this.RemoveParamButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.RemoveParamButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.RemoveParamButton.Font = new System.Drawing.Font("Arial", 9F);
            this.RemoveParamButton.Location = new System.Drawing.Point(248, 334);
            this.RemoveParamButton.Name = "RemoveParamButton";
            this.RemoveParamButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.RemoveParamButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.RemoveParamButton.ShowInnerBorder = false;
            this.RemoveParamButton.Size = new System.Drawing.Size(74, 22);
            this.RemoveParamButton.TabIndex = 9;
            this.RemoveParamButton.Text = "&Remove";
            this.RemoveParamButton.Click += new System.EventHandler(this.RemoveParamButton_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(22, 215);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(252, 18);
            this.label3.TabIndex = 8;
            this.label3.Text = "Applied Parameters to RCP Button";
            // 
            // parameterBox
            // 
            this.parameterBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.parameterBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.parameterBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.parameterBox.Font = new System.Drawing.Font("Arial", 9F);
            this.parameterBox.ForeColor = System.Drawing.Color.White;
            this.parameterBox.FormattingEnabled = true;
            this.parameterBox.ItemHeight = 15;
            this.parameterBox.Location = new System.Drawing.Point(25, 236);
            this.parameterBox.Name = "parameterBox";
            this.parameterBox.ScrollAlwaysVisible = true;
            this.parameterBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.parameterBox.Size = new System.Drawing.Size(297, 92);
            this.parameterBox.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(22, 46);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(259, 18);
            this.label1.TabIndex = 12;
            this.label1.Text = "Applied Macros via Assigned Group";
            // 
            // macrosBox
            // 
            this.macrosBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.macrosBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.macrosBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.macrosBox.Font = new System.Drawing.Font("Arial", 9F);
            this.macrosBox.ForeColor = System.Drawing.Color.White;
            this.macrosBox.FormattingEnabled = true;
            this.macrosBox.ItemHeight = 15;
            this.macrosBox.Location = new System.Drawing.Point(25, 76);
            this.macrosBox.Name = "macrosBox";
            this.macrosBox.ScrollAlwaysVisible = true;
            this.macrosBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.macrosBox.Size = new System.Drawing.Size(297, 92);
            this.macrosBox.TabIndex = 11;
            // 
            // frmRCPButtonProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.ClientSize = new System.Drawing.Size(348, 416);
            this.Controls.Add(this.parameterBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.macrosBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.RemoveParamButton);
            this.Name = "frmRCPButtonProperties";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RCP Button Properties";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmRCPButtonProperties_FormClosing);
            this.Shown += new System.EventHandler(this.frmRCPButtonProperties_Shown);
            this.Controls.SetChildIndex(this.RemoveParamButton, 0);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.macrosBox, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.parameterBox, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Glass.GlassButton OKButton;
        private Glass.GlassButton RemoveParamButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListBox parameterBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox macrosBox;
    }
}

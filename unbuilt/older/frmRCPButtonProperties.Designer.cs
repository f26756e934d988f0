namespace TallyConsoleApplication 
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    partial class frmRCPButtonProperties: ShadedForm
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
            this.OKButton = new System.Windows.Forms.Button();
            this.RemoveParamButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.parameterBox = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.macrosBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.OKButton.Location = new System.Drawing.Point(130, 375);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(76, 22);
            this.OKButton.TabIndex = 10;
            this.OKButton.Text = "&OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // RemoveParamButton
            // 
            this.RemoveParamButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.RemoveParamButton.Location = new System.Drawing.Point(248, 337);
            this.RemoveParamButton.Name = "RemoveParamButton";
            this.RemoveParamButton.Size = new System.Drawing.Size(74, 22);
            this.RemoveParamButton.TabIndex = 9;
            this.RemoveParamButton.Text = "&Remove";
            this.RemoveParamButton.UseVisualStyleBackColor = true;
            this.RemoveParamButton.Click += new System.EventHandler(this.RemoveParamButton_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Location = new System.Drawing.Point(9, 211);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(172, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Applied Parameters to RCP Button:";
            // 
            // parameterBox
            // 
            this.parameterBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.parameterBox.FormattingEnabled = true;
            this.parameterBox.Location = new System.Drawing.Point(12, 236);
            this.parameterBox.Name = "parameterBox";
            this.parameterBox.ScrollAlwaysVisible = true;
            this.parameterBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.parameterBox.Size = new System.Drawing.Size(310, 95);
            this.parameterBox.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(9, 51);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(178, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "Applied Macros via Assigned Group:";
            // 
            // macrosBox
            // 
            this.macrosBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.macrosBox.FormattingEnabled = true;
            this.macrosBox.Location = new System.Drawing.Point(12, 76);
            this.macrosBox.Name = "macrosBox";
            this.macrosBox.ScrollAlwaysVisible = true;
            this.macrosBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.macrosBox.Size = new System.Drawing.Size(310, 95);
            this.macrosBox.TabIndex = 11;
            // 
            // frmRCPButtonProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(338, 409);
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

        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button RemoveParamButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListBox parameterBox;
        private _PButton _currentRCPButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox macrosBox;
        private bool _changedProperties;
    }
}

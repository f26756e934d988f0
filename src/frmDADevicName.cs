using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Asked before a legacy TSC configuration is imported: the name the DA device has in the file
    /// to import. Resources of that name are mapped onto the session's internal DA device by the
    /// import (Config.DefaultDAImportName). OK stores the name; Cancel stops the import.
    /// </summary>
    public class frmDADevicName : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label descriptionLabel;
        private Label nameLabel;
        private TextBox daNameTextBox;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;

        public frmDADevicName()
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;

            daNameTextBox.Text = Config.DefaultDAImportName;
        }

        private void frmDADevicName_Shown(object sender, EventArgs e)
        {
            daNameTextBox.Focus();
            daNameTextBox.SelectAll();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            string name = daNameTextBox.Text.Trim();
            if (name.Length == 0)
            {
                MessageBox.Show("Enter the name of the DA device used in the configuration to import.", this.Text,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The dialog stays open so a name can be entered.
                return;
            }

            Config.DefaultDAImportName = name;
            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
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
            this.nameLabel = new System.Windows.Forms.Label();
            this.daNameTextBox = new System.Windows.Forms.TextBox();
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.BackColor = System.Drawing.Color.Transparent;
            this.descriptionLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.descriptionLabel.ForeColor = System.Drawing.Color.White;
            this.descriptionLabel.Location = new System.Drawing.Point(21, 48);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(330, 15);
            this.descriptionLabel.TabIndex = 0;
            this.descriptionLabel.Text = "Enter the name of the DA device in the configuration to import:";
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.BackColor = System.Drawing.Color.Transparent;
            this.nameLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.nameLabel.ForeColor = System.Drawing.Color.White;
            this.nameLabel.Location = new System.Drawing.Point(21, 84);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(104, 15);
            this.nameLabel.TabIndex = 1;
            this.nameLabel.Text = "DA device name:";
            // 
            // daNameTextBox
            // 
            this.daNameTextBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.daNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.daNameTextBox.Font = new System.Drawing.Font("Arial", 9F);
            this.daNameTextBox.ForeColor = System.Drawing.Color.White;
            this.daNameTextBox.Location = new System.Drawing.Point(131, 81);
            this.daNameTextBox.Name = "daNameTextBox";
            this.daNameTextBox.Size = new System.Drawing.Size(220, 21);
            this.daNameTextBox.TabIndex = 2;
            // 
            // OKButton
            // 
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(100, 124);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 3;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(191, 124);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // frmDADevicName
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(380, 168);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.daNameTextBox);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.descriptionLabel);
            this.Name = "frmDADevicName";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            // The caller places the dialog over the main form itself.
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Import TSC Configuration";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Shown += new System.EventHandler(this.frmDADevicName_Shown);
            this.Controls.SetChildIndex(this.descriptionLabel, 0);
            this.Controls.SetChildIndex(this.nameLabel, 0);
            this.Controls.SetChildIndex(this.daNameTextBox, 0);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Asks for the IP address of the TSI whose session backup is to be restored. The list offers
    /// the addresses of the TSIs in the current session; any other address can be typed.
    /// </summary>
    public class frmFTPRestore : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label descriptionLabel;
        private Label ipAddressLabel;
        private ComboBox ipAddressComboBox;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;

        public frmFTPRestore()
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;

            if (TSISystemList.tsiSystemList != null)
            {
                foreach (TSISystem tsi in TSISystemList.tsiSystemList)
                {
                    if (!String.IsNullOrEmpty(tsi.IPAddress) && !ipAddressComboBox.Items.Contains(tsi.IPAddress))
                    {
                        ipAddressComboBox.Items.Add(tsi.IPAddress);
                    }
                }
            }

            if (ipAddressComboBox.Items.Count > 0)
            {
                ipAddressComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The address entered, valid once the dialog has returned OK.
        /// </summary>
        public string GetIPAddress()
        {
            return ipAddressComboBox.Text.Trim();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            IPAddress cmpAddr = new IPAddress(ipAddressComboBox.Text.Trim());
            if (cmpAddr.IsValidAddress() == false)
            {
                MessageBox.Show("Invalid TSI IP address entered", this.Text,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The dialog stays open so the address can be corrected.
                return;
            }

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
            this.ipAddressLabel = new System.Windows.Forms.Label();
            this.ipAddressComboBox = new System.Windows.Forms.ComboBox();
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
            this.descriptionLabel.Text = "Enter the IP address of the TSI holding the session backup:";
            // 
            // ipAddressLabel
            // 
            this.ipAddressLabel.AutoSize = true;
            this.ipAddressLabel.BackColor = System.Drawing.Color.Transparent;
            this.ipAddressLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.ipAddressLabel.ForeColor = System.Drawing.Color.White;
            this.ipAddressLabel.Location = new System.Drawing.Point(21, 84);
            this.ipAddressLabel.Name = "ipAddressLabel";
            this.ipAddressLabel.Size = new System.Drawing.Size(69, 15);
            this.ipAddressLabel.TabIndex = 1;
            this.ipAddressLabel.Text = "IP Address:";
            // 
            // ipAddressComboBox
            // 
            this.ipAddressComboBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.ipAddressComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ipAddressComboBox.Font = new System.Drawing.Font("Arial", 9F);
            this.ipAddressComboBox.ForeColor = System.Drawing.Color.White;
            this.ipAddressComboBox.Location = new System.Drawing.Point(100, 80);
            this.ipAddressComboBox.Name = "ipAddressComboBox";
            this.ipAddressComboBox.Size = new System.Drawing.Size(160, 23);
            this.ipAddressComboBox.TabIndex = 2;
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
            // frmFTPRestore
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
            this.Controls.Add(this.ipAddressComboBox);
            this.Controls.Add(this.ipAddressLabel);
            this.Controls.Add(this.descriptionLabel);
            this.Name = "frmFTPRestore";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Open Backup On TSI";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Controls.SetChildIndex(this.descriptionLabel, 0);
            this.Controls.SetChildIndex(this.ipAddressLabel, 0);
            this.Controls.SetChildIndex(this.ipAddressComboBox, 0);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

// Stand-in for the licence activation dialog of an outside licensing assembly that is not here: it opens and always refuses activation.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// TSI licence activation. This console has no licence server to verify an activation key
    /// against, so every activation attempt is refused and reported as failed: no key is created,
    /// stored or sent, and nothing on the TSI or in the console is unlocked.
    /// </summary>
    public class frmLicenseActivation : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label descriptionLabel;
        private Label tsiLabel;
        private ComboBox tsiComboBox;
        private Label keyLabel;
        private TextBox activationKeyTextBox;
        private Label statusLabel;
        private Glass.GlassButton activateButton;
        private Glass.GlassButton closeButton;

        public frmLicenseActivation()
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;

            if (TSISystemList.tsiSystemList != null)
            {
                foreach (TSISystem tsi in TSISystemList.tsiSystemList)
                {
                    tsiComboBox.Items.Add(string.Format("{0} ({1})", tsi.Name, tsi.IPAddress));
                }
            }
            if (tsiComboBox.Items.Count > 0)
            {
                tsiComboBox.SelectedIndex = 0;
            }

            statusLabel.Text = String.Empty;
            UpdateActivateButton();
        }

        private void UpdateActivateButton()
        {
            activateButton.Enabled = tsiComboBox.SelectedIndex >= 0 && activationKeyTextBox.Text.Trim().Length > 0;
        }

        private void input_Changed(object sender, EventArgs e)
        {
            statusLabel.Text = String.Empty;
            UpdateActivateButton();
        }

        private void activateButton_Click(object sender, EventArgs e)
        {
            // There is no licence server, so the key cannot be verified and the activation is
            // refused. The key entered is neither kept nor sent anywhere.
            string message = "Licence activation failed for TSI " + tsiComboBox.Text + ".\n" +
                             "No licence server is available to verify the activation key.\n" +
                             "The TSI licence has not been changed.";

            // Cleared first: the text change resets the status line.
            activationKeyTextBox.Clear();
            statusLabel.Text = "Activation failed: no licence server available.";

            MessageBox.Show(message, "TSI License Activation", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void closeButton_Click(object sender, EventArgs e)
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
            this.tsiLabel = new System.Windows.Forms.Label();
            this.tsiComboBox = new System.Windows.Forms.ComboBox();
            this.keyLabel = new System.Windows.Forms.Label();
            this.activationKeyTextBox = new System.Windows.Forms.TextBox();
            this.statusLabel = new System.Windows.Forms.Label();
            this.activateButton = new Glass.GlassButton();
            this.closeButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.BackColor = System.Drawing.Color.Transparent;
            this.descriptionLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.descriptionLabel.ForeColor = System.Drawing.Color.White;
            this.descriptionLabel.Location = new System.Drawing.Point(21, 46);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(330, 15);
            this.descriptionLabel.TabIndex = 0;
            this.descriptionLabel.Text = "Select the TSI and enter its licence activation key:";
            // 
            // tsiLabel
            // 
            this.tsiLabel.AutoSize = true;
            this.tsiLabel.BackColor = System.Drawing.Color.Transparent;
            this.tsiLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.tsiLabel.ForeColor = System.Drawing.Color.White;
            this.tsiLabel.Location = new System.Drawing.Point(21, 80);
            this.tsiLabel.Name = "tsiLabel";
            this.tsiLabel.Size = new System.Drawing.Size(28, 15);
            this.tsiLabel.TabIndex = 1;
            this.tsiLabel.Text = "TSI:";
            // 
            // tsiComboBox
            // 
            this.tsiComboBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.tsiComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tsiComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.tsiComboBox.Font = new System.Drawing.Font("Arial", 9F);
            this.tsiComboBox.ForeColor = System.Drawing.Color.White;
            this.tsiComboBox.Location = new System.Drawing.Point(120, 76);
            this.tsiComboBox.Name = "tsiComboBox";
            this.tsiComboBox.Size = new System.Drawing.Size(270, 23);
            this.tsiComboBox.TabIndex = 2;
            this.tsiComboBox.SelectedIndexChanged += new System.EventHandler(this.input_Changed);
            // 
            // keyLabel
            // 
            this.keyLabel.AutoSize = true;
            this.keyLabel.BackColor = System.Drawing.Color.Transparent;
            this.keyLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.keyLabel.ForeColor = System.Drawing.Color.White;
            this.keyLabel.Location = new System.Drawing.Point(21, 114);
            this.keyLabel.Name = "keyLabel";
            this.keyLabel.Size = new System.Drawing.Size(93, 15);
            this.keyLabel.TabIndex = 3;
            this.keyLabel.Text = "Activation key:";
            // 
            // activationKeyTextBox
            // 
            this.activationKeyTextBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.activationKeyTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.activationKeyTextBox.Font = new System.Drawing.Font("Arial", 9F);
            this.activationKeyTextBox.ForeColor = System.Drawing.Color.White;
            this.activationKeyTextBox.Location = new System.Drawing.Point(120, 111);
            this.activationKeyTextBox.Name = "activationKeyTextBox";
            this.activationKeyTextBox.Size = new System.Drawing.Size(270, 21);
            this.activationKeyTextBox.TabIndex = 4;
            this.activationKeyTextBox.TextChanged += new System.EventHandler(this.input_Changed);
            // 
            // statusLabel
            // 
            this.statusLabel.BackColor = System.Drawing.Color.Transparent;
            this.statusLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.statusLabel.ForeColor = System.Drawing.Color.FromArgb(255, 128, 128);
            this.statusLabel.Location = new System.Drawing.Point(21, 144);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(370, 18);
            this.statusLabel.TabIndex = 5;
            // 
            // activateButton
            // 
            this.activateButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.activateButton.Font = new System.Drawing.Font("Arial", 9F);
            this.activateButton.Location = new System.Drawing.Point(214, 172);
            this.activateButton.Name = "activateButton";
            this.activateButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.activateButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.activateButton.ShowInnerBorder = false;
            this.activateButton.Size = new System.Drawing.Size(85, 30);
            this.activateButton.TabIndex = 6;
            this.activateButton.Text = "Activate";
            this.activateButton.Click += new System.EventHandler(this.activateButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Font = new System.Drawing.Font("Arial", 9F);
            this.closeButton.Location = new System.Drawing.Point(305, 172);
            this.closeButton.Name = "closeButton";
            this.closeButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.closeButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.closeButton.ShowInnerBorder = false;
            this.closeButton.Size = new System.Drawing.Size(85, 30);
            this.closeButton.TabIndex = 7;
            this.closeButton.Text = "Close";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // frmLicenseActivation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(410, 214);
            this.ControlBox = false;
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.activateButton);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.activationKeyTextBox);
            this.Controls.Add(this.keyLabel);
            this.Controls.Add(this.tsiComboBox);
            this.Controls.Add(this.tsiLabel);
            this.Controls.Add(this.descriptionLabel);
            this.Name = "frmLicenseActivation";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TSI License Activation";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Controls.SetChildIndex(this.descriptionLabel, 0);
            this.Controls.SetChildIndex(this.tsiLabel, 0);
            this.Controls.SetChildIndex(this.tsiComboBox, 0);
            this.Controls.SetChildIndex(this.keyLabel, 0);
            this.Controls.SetChildIndex(this.activationKeyTextBox, 0);
            this.Controls.SetChildIndex(this.statusLabel, 0);
            this.Controls.SetChildIndex(this.activateButton, 0);
            this.Controls.SetChildIndex(this.closeButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

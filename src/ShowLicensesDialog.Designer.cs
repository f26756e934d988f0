namespace TallyConsoleApplication
{
    partial class ShowLicensesDialog
    {
        private System.ComponentModel.IContainer components = null;
        private Glass.GlassButton frmSSH_OK_Button;
        private RichEditReadOnly frmSSH_LicenseText_TextBox;
        private RichEditReadOnly frmREDIS_LicenseText_TextBox;
        private RichEditReadOnly frmNewtonsoft_Json_LicenseText_TextBox;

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
            this.frmSSH_OK_Button = new Glass.GlassButton();
            this.frmREDIS_LicenseText_TextBox = new RichEditReadOnly();
            this.frmSSH_LicenseText_TextBox = new RichEditReadOnly();
            this.frmNewtonsoft_Json_LicenseText_TextBox = new RichEditReadOnly();
            this.SuspendLayout();
            // 
            // frmSSH_OK_Button
            // 
            this.frmSSH_OK_Button.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.frmSSH_OK_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.frmSSH_OK_Button.Location = new System.Drawing.Point(229, 458);
            this.frmSSH_OK_Button.Name = "frmSSH_OK_Button";
            this.frmSSH_OK_Button.OuterBorderColor = System.Drawing.Color.Gray;
            this.frmSSH_OK_Button.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.frmSSH_OK_Button.ShowInnerBorder = false;
            this.frmSSH_OK_Button.Size = new System.Drawing.Size(85, 30);
            this.frmSSH_OK_Button.TabIndex = 0;
            this.frmSSH_OK_Button.Text = "OK";
            this.frmSSH_OK_Button.Click += new System.EventHandler(this.frmSSH_OK_Button_Click);
            // 
            // frmREDIS_LicenseText_TextBox
            // 
            this.frmREDIS_LicenseText_TextBox.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.frmREDIS_LicenseText_TextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.frmREDIS_LicenseText_TextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.frmREDIS_LicenseText_TextBox.Font = new System.Drawing.Font("Calibri Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frmREDIS_LicenseText_TextBox.ForeColor = System.Drawing.Color.White;
            this.frmREDIS_LicenseText_TextBox.Location = new System.Drawing.Point(17, 190);
            this.frmREDIS_LicenseText_TextBox.Name = "frmREDIS_LicenseText_TextBox";
            this.frmREDIS_LicenseText_TextBox.ReadOnly = true;
            this.frmREDIS_LicenseText_TextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.frmREDIS_LicenseText_TextBox.ShortcutsEnabled = false;
            this.frmREDIS_LicenseText_TextBox.Size = new System.Drawing.Size(504, 120);
            this.frmREDIS_LicenseText_TextBox.TabIndex = 1;
            this.frmREDIS_LicenseText_TextBox.Text = "";
            this.frmREDIS_LicenseText_TextBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.frmLicense_LinkClicked);
            this.frmREDIS_LicenseText_TextBox.SelectionChanged += new System.EventHandler(this.frmREDIS_LicenseText_Selection_Changed);
            this.frmREDIS_LicenseText_TextBox.TextChanged += new System.EventHandler(this.richTextBox1_TextChanged);
            // 
            // frmSSH_LicenseText_TextBox
            // 
            this.frmSSH_LicenseText_TextBox.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.frmSSH_LicenseText_TextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.frmSSH_LicenseText_TextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.frmSSH_LicenseText_TextBox.Font = new System.Drawing.Font("Calibri Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frmSSH_LicenseText_TextBox.ForeColor = System.Drawing.Color.White;
            this.frmSSH_LicenseText_TextBox.Location = new System.Drawing.Point(18, 52);
            this.frmSSH_LicenseText_TextBox.Name = "frmSSH_LicenseText_TextBox";
            this.frmSSH_LicenseText_TextBox.ReadOnly = true;
            this.frmSSH_LicenseText_TextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.frmSSH_LicenseText_TextBox.ShortcutsEnabled = false;
            this.frmSSH_LicenseText_TextBox.Size = new System.Drawing.Size(504, 122);
            this.frmSSH_LicenseText_TextBox.TabIndex = 1;
            this.frmSSH_LicenseText_TextBox.Text = "";
            this.frmSSH_LicenseText_TextBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.frmLicense_LinkClicked);
            this.frmSSH_LicenseText_TextBox.SelectionChanged += new System.EventHandler(this.frmSSH_LicenseText_Selection_Changed);
            this.frmSSH_LicenseText_TextBox.TextChanged += new System.EventHandler(this.richTextBox1_TextChanged);
            // 
            // frmNewtonsoft_Json_LicenseText_TextBox
            // 
            this.frmNewtonsoft_Json_LicenseText_TextBox.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.frmNewtonsoft_Json_LicenseText_TextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.frmNewtonsoft_Json_LicenseText_TextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.frmNewtonsoft_Json_LicenseText_TextBox.Font = new System.Drawing.Font("Calibri Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frmNewtonsoft_Json_LicenseText_TextBox.ForeColor = System.Drawing.Color.White;
            this.frmNewtonsoft_Json_LicenseText_TextBox.Location = new System.Drawing.Point(17, 326);
            this.frmNewtonsoft_Json_LicenseText_TextBox.Name = "frmNewtonsoft_Json_LicenseText_TextBox";
            this.frmNewtonsoft_Json_LicenseText_TextBox.ReadOnly = true;
            this.frmNewtonsoft_Json_LicenseText_TextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.frmNewtonsoft_Json_LicenseText_TextBox.ShortcutsEnabled = false;
            this.frmNewtonsoft_Json_LicenseText_TextBox.Size = new System.Drawing.Size(504, 120);
            this.frmNewtonsoft_Json_LicenseText_TextBox.TabIndex = 1;
            this.frmNewtonsoft_Json_LicenseText_TextBox.Text = "";
            this.frmNewtonsoft_Json_LicenseText_TextBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.frmLicense_LinkClicked);
            this.frmNewtonsoft_Json_LicenseText_TextBox.SelectionChanged += new System.EventHandler(this.frmNewtonsoft_Json_LicenseText_SelectionChanged);
            this.frmNewtonsoft_Json_LicenseText_TextBox.TextChanged += new System.EventHandler(this.richTextBox1_TextChanged);
            // 
            // ShowLicensesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.CancelButton = this.frmSSH_OK_Button;
            this.ClientSize = new System.Drawing.Size(540, 500);
            this.ControlBox = false;
            this.Controls.Add(this.frmNewtonsoft_Json_LicenseText_TextBox);
            this.Controls.Add(this.frmREDIS_LicenseText_TextBox);
            this.Controls.Add(this.frmSSH_LicenseText_TextBox);
            this.Controls.Add(this.frmSSH_OK_Button);
            this.MaximumSize = new System.Drawing.Size(540, 500);
            this.MinimumSize = new System.Drawing.Size(540, 500);
            this.Name = "ShowLicensesDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Credits";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Load += new System.EventHandler(this.ShowLicensesDialog_Load);
            this.Controls.SetChildIndex(this.frmSSH_OK_Button, 0);
            this.Controls.SetChildIndex(this.frmSSH_LicenseText_TextBox, 0);
            this.Controls.SetChildIndex(this.frmREDIS_LicenseText_TextBox, 0);
            this.Controls.SetChildIndex(this.frmNewtonsoft_Json_LicenseText_TextBox, 0);
            this.ResumeLayout(false);
        }
    }
}

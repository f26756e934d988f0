namespace TallyConsoleApplication
{
    partial class ShowLicensesDialog : System.Windows.Forms.Form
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
            this.frmSSH_OK_Button = new System.Windows.Forms.Button();
            this.frmREDIS_LicenseText_TextBox = new TallyConsoleApplication.RichEditReadOnly();
            this.frmSSH_LicenseText_TextBox = new TallyConsoleApplication.RichEditReadOnly();
            this.frmNewtonsoft_Json_LicenseText_TextBox = new TallyConsoleApplication.RichEditReadOnly();
            this.SuspendLayout();
            // 
            // frmSSH_OK_Button
            // 
            this.frmSSH_OK_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.frmSSH_OK_Button.Location = new System.Drawing.Point(225, 426);
            this.frmSSH_OK_Button.Name = "frmSSH_OK_Button";
            this.frmSSH_OK_Button.Size = new System.Drawing.Size(67, 23);
            this.frmSSH_OK_Button.TabIndex = 0;
            this.frmSSH_OK_Button.Text = "OK";
            this.frmSSH_OK_Button.UseVisualStyleBackColor = true;
            this.frmSSH_OK_Button.Click += new System.EventHandler(this.frmSSH_OK_Button_Click);
            // 
            // frmREDIS_LicenseText_TextBox
            // 
            this.frmREDIS_LicenseText_TextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.frmREDIS_LicenseText_TextBox.Font = new System.Drawing.Font("Calibri Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frmREDIS_LicenseText_TextBox.Location = new System.Drawing.Point(9, 151);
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
            this.frmSSH_LicenseText_TextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.frmSSH_LicenseText_TextBox.Font = new System.Drawing.Font("Calibri Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frmSSH_LicenseText_TextBox.Location = new System.Drawing.Point(10, 13);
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
            this.frmNewtonsoft_Json_LicenseText_TextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.frmNewtonsoft_Json_LicenseText_TextBox.Font = new System.Drawing.Font("Calibri Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frmNewtonsoft_Json_LicenseText_TextBox.Location = new System.Drawing.Point(9, 287);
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
            this.CancelButton = this.frmSSH_OK_Button;
            this.ClientSize = new System.Drawing.Size(524, 461);
            this.ControlBox = false;
            this.Controls.Add(this.frmNewtonsoft_Json_LicenseText_TextBox);
            this.Controls.Add(this.frmREDIS_LicenseText_TextBox);
            this.Controls.Add(this.frmSSH_LicenseText_TextBox);
            this.Controls.Add(this.frmSSH_OK_Button);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximumSize = new System.Drawing.Size(540, 500);
            this.MinimumSize = new System.Drawing.Size(540, 500);
            this.Name = "ShowLicensesDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Credits";
            this.Load += new System.EventHandler(this.ShowLicensesDialog_Load);
            this.ResumeLayout(false);

        }   // InitializeComponent()

        #endregion

        private System.Windows.Forms.Button frmSSH_OK_Button;
        private RichEditReadOnly frmSSH_LicenseText_TextBox;
        private RichEditReadOnly frmREDIS_LicenseText_TextBox;
        private RichEditReadOnly frmNewtonsoft_Json_LicenseText_TextBox;
    }
}

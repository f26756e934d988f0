/*
 * Implements a settings dialog that edits one TSIOpenSettings object in place: its name, the two
 * IP addresses, the assume-online flag and the BCS flag. Constructors fill the controls from a
 * settings object and keep a reference in TSISetup, which every handler reads or writes. OK copies
 * the edited fields back into TSISetup, while Submit on the password side writes the processed
 * passwords into TSISetup right away. Config.DefaultControlTypeIsBcs can force the BCS checkbox on
 * and lock it.
 */
using Glass;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class frmTsiOpenSettings : ShadedForm
    {

        #region Initialization
        public frmTsiOpenSettings()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The object is stored before the controls exist, so the name box's TextChanged handler
        /// already has a target if it fires during setup.
        /// </summary>
        public frmTsiOpenSettings(ref TSIOpenSettings tsiSetup)
        {
            TSISetup = tsiSetup;
            InitializeComponent();
        }

        /// <summary>
        /// TSISetup is assigned before the name box is filled because filling it raises
        /// TextChanged, whose handler sets TSISetup.Renamed; with the order swapped that handler
        /// would run against a null TSISetup.
        /// </summary>
        public frmTsiOpenSettings(TSIOpenSettings tsiSetup)
        {
            InitializeComponent();
            TSISetup = tsiSetup;
            frmTsiOpenSettingName_Text.Text = tsiSetup.TSIName;
            frmTsiOpenSettingIP1_Text.Text = tsiSetup.IPAddress1;
            frmTsiOpenSettingIP2_Text.Text = tsiSetup.IPAddress2;
            frmTsiOpenSettingOnline_Checkbox.Checked = tsiSetup.AssumeOnline;
            // A true config default checks the box even when the stored flag is false.
            frmTsiOpenSettingBCS_checkbox.Checked = tsiSetup.PlatformIsBCS || Config.DefaultControlTypeIsBcs;
        }

        /// <summary>
        /// The controls show the values of tsiSetup, but TSISetup, which OK and Submit write to, is
        /// n2. The BCS box is locked whenever the config default forces BCS on.
        /// </summary>
        public frmTsiOpenSettings(TSIOpenSettings tsiSetup, ref TSIOpenSettings n2)
        {
            InitializeComponent();
            TSISetup = n2;
            frmTsiOpenSettingName_Text.Text = tsiSetup.TSIName;
            frmTsiOpenSettingIP1_Text.Text = tsiSetup.IPAddress1;
            frmTsiOpenSettingIP2_Text.Text = tsiSetup.IPAddress2;
            frmTsiOpenSettingOnline_Checkbox.Checked = tsiSetup.AssumeOnline;
            frmTsiOpenSettingBCS_checkbox.Checked = tsiSetup.PlatformIsBCS || Config.DefaultControlTypeIsBcs;
            frmTsiOpenSettingBCS_checkbox.Enabled = !Config.DefaultControlTypeIsBcs;
        }
        #endregion

        #region Event Handling
        private void frmTsiOpenSettingIP1_Text_Click(object sender,EventArgs e)
        {
            return;
        }

        private void textBox3_TextChanged(object sender,EventArgs e)
        {
            return;
        }

        private void frmTsiOpenSettingName_Text_Changed(object sender,EventArgs e)
        {
            // Any edit to the name box marks the settings as renamed, including the one raised
            // when a constructor fills the box.
            TSISetup.Renamed = true;
        }

        private void frmTsiOpenSettingIP1_Text_Changed(object sender,EventArgs e)
        {
            return;
        }

        private void frmTsiOpenSettingIP2_Text_Changed(object sender,EventArgs e)
        {
            return;
        }

        private void frmTsiOpenSettingOK_Button_Clicked(object sender,EventArgs e)
        {
            // The OK button's DialogResult closes the dialog, and this handler copies each field
            // into the shared object first; Cancel copies nothing.
            TSISetup.TSIName = frmTsiOpenSettingName_Text.Text.ToString();
            TSISetup.IPAddress1 = frmTsiOpenSettingIP1_Text.Text.ToString();
            TSISetup.IPAddress2 = frmTsiOpenSettingIP2_Text.Text.ToString();
            TSISetup.AssumeOnline = frmTsiOpenSettingOnline_Checkbox.Checked;
            // The config default is ORed in again, so BCS is stored as true whenever it is forced
            // on, whatever the box shows.
            TSISetup.PlatformIsBCS = frmTsiOpenSettingBCS_checkbox.Checked || Config.DefaultControlTypeIsBcs;
        }

        private void frmTsiOpenSettingCancel_Button_Clicked(object sender,EventArgs e)
        {
            return;
        }

        /// <summary>
        /// Passwords are written to TSISetup here, not on OK, so pressing Cancel afterwards does
        /// not take them back. An empty entry field leaves that password unchanged.
        /// </summary>
        private void frmTsiOpenSettingPwSubmit_Button_Clicked(object sender,EventArgs e )
        {

            string tsi1Pw = frmTsiOpenSetting_PwA_Enter_Text.Text.ToString();
            string tsi2Pw = frmTsiOpenSetting_PwB_Enter_Text.Text.ToString();

            if ( String.IsNullOrEmpty(tsi1Pw) == false )
            {
                // The password is combined with the matching IP address through SetPw, so IP
                // Address A should be set before submitting the TSI-A password.
                tsi1Pw = TSIOpenSettings.SetPw(TSISetup.IPAddress1,tsi1Pw);
                TSISetup.Tsi1Password = Utils.CopyUsedStringToUnusedString(tsi1Pw,TSISetup.Tsi1Password);
            }
            if ( String.IsNullOrEmpty(tsi2Pw) == false )
            {
                tsi2Pw = TSIOpenSettings.SetPw(TSISetup.IPAddress2,tsi2Pw);
                TSISetup.Tsi2Password = Utils.CopyUsedStringToUnusedString(tsi2Pw,TSISetup.Tsi2Password);
            }
        }

        /// <summary>
        /// Recomputed after each keystroke in any of the four password boxes, so the button always
        /// reflects the current text.
        /// </summary>
        private void frmTsiOpenSettingPw_Submit_Enable()
        {
            UInt64 pw_TotalLenth = (UInt64)(
                                                 frmTsiOpenSetting_PwA_Enter_Text.Text.Length
                                               + frmTsiOpenSetting_PwB_Enter_Text.Text.Length
                                               + frmTsiOpenSetting_PwA_Verify_Text.Text.Length
                                               + frmTsiOpenSetting_PwA_Verify_Text.Text.Length
                                               );
            // With every summed box empty there is nothing to submit.
            if (  pw_TotalLenth == 0 ){
                frmTsiOpenSettings_PwSubmit_Button.Enabled = false;
                return;
            }

            // Blocks only when an entry field has text that differs from its verify field; for
            // example "abc" against "ab" disables Submit. An empty entry field never blocks,
            // whatever its verify field holds.
            bool pwA = ( frmTsiOpenSetting_PwA_Enter_Text.Text.Length > 0 &&
                         frmTsiOpenSetting_PwA_Enter_Text.Text.ToString()
                                        != frmTsiOpenSetting_PwA_Verify_Text.Text.ToString()
                       ) ? true : false;
            bool pwB = ( frmTsiOpenSetting_PwB_Enter_Text.Text.Length > 0 &&
                         frmTsiOpenSetting_PwB_Enter_Text.Text.ToString()
                                        != frmTsiOpenSetting_PwB_Verify_Text.Text.ToString()
                       ) ? true : false;
            if ( pwA || pwB )
            {
                frmTsiOpenSettings_PwSubmit_Button.Enabled = false;
                return;
            }
            frmTsiOpenSettings_PwSubmit_Button.Enabled = true;
            return;
        }

        private void frmTsiOpenSettingPwA_Text_Changed(object sender,EventArgs e)
        {
            frmTsiOpenSettingPw_Submit_Enable();
        }

        private void frmTsiOpenSettingPwB_Text_Changed(object sender,EventArgs e)
        {
            frmTsiOpenSettingPw_Submit_Enable();
        }

        private void frmTsiOpenSettingPwA_Verify_Text_Changed(object sender,EventArgs e)
        {
            frmTsiOpenSettingPw_Submit_Enable();
        }

        private void frmTsiOpenSettingPwB_Verify_Text_Changed(object sender,EventArgs e)
        {
            frmTsiOpenSettingPw_Submit_Enable();
        }

        /// <summary>
        /// Runs on Load, after the constructors, so a forced BCS default overrides the checkbox
        /// state they set.
        /// </summary>
        private void TsiOpenSettings_DialogLoad(object sender,EventArgs e)
        {
            if ( Config.DefaultControlTypeIsBcs )
            {
                frmTsiOpenSettingBCS_checkbox.Checked = true;
                frmTsiOpenSettingBCS_checkbox.Enabled = false;
            } else
            {
                frmTsiOpenSettingBCS_checkbox.Enabled = true;
            }
        }
        #endregion

        #region Instance Variables
        /// <summary>Required designer variable.</summary>
        private IContainer components = null;
        Label frmTsiOpenSettingName_Label;
        Label frmTsiOpenSettingIP1_Label;
        Label frmTsiOpenSettingIP2_Label;
        TextBox frmTsiOpenSettingName_Text;
        TextBox frmTsiOpenSettingIP2_Text;
        TextBox frmTsiOpenSettingIP1_Text;
        GlassButton frmTsiOpenSettingOK_Button;
        GlassButton frmTsiOpenSettingCancel_Button;
        CheckBox frmTsiOpenSettingOnline_Checkbox;
        TextBox frmTsiOpenSetting_PwB_Enter_Text;
        TextBox frmTsiOpenSetting_PwA_Enter_Text;
        Label frmTsiOpenSettingPassword_Label;
        GlassButton frmTsiOpenSettings_PwSubmit_Button;
        Label label1;
        Label label2;
        Label label3;
        Label label4;
        TextBox frmTsiOpenSetting_PwB_Verify_Text;
        TextBox frmTsiOpenSetting_PwA_Verify_Text;
        CheckBox frmTsiOpenSettingBCS_checkbox;
        #endregion

        #region Destructor
        /// <summary> Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released when disposing is true; the base form handles
            // the rest.
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary> Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.frmTsiOpenSettingName_Label = new System.Windows.Forms.Label();
            this.frmTsiOpenSettingIP1_Label = new System.Windows.Forms.Label();
            this.frmTsiOpenSettingIP2_Label = new System.Windows.Forms.Label();
            this.frmTsiOpenSettingName_Text = new System.Windows.Forms.TextBox();
            this.frmTsiOpenSettingIP2_Text = new System.Windows.Forms.TextBox();
            this.frmTsiOpenSettingIP1_Text = new System.Windows.Forms.TextBox();
            this.frmTsiOpenSettingOK_Button = new Glass.GlassButton();
            this.frmTsiOpenSettingCancel_Button = new Glass.GlassButton();
            this.frmTsiOpenSettingOnline_Checkbox = new System.Windows.Forms.CheckBox();
            this.frmTsiOpenSetting_PwB_Enter_Text = new System.Windows.Forms.TextBox();
            this.frmTsiOpenSetting_PwA_Enter_Text = new System.Windows.Forms.TextBox();
            this.frmTsiOpenSettingPassword_Label = new System.Windows.Forms.Label();
            this.frmTsiOpenSettings_PwSubmit_Button = new Glass.GlassButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.frmTsiOpenSetting_PwB_Verify_Text = new System.Windows.Forms.TextBox();
            this.frmTsiOpenSetting_PwA_Verify_Text = new System.Windows.Forms.TextBox();
            this.frmTsiOpenSettingBCS_checkbox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // frmTsiOpenSettingName_Label
            // 
            this.frmTsiOpenSettingName_Label.AutoSize = true;
            this.frmTsiOpenSettingName_Label.BackColor = System.Drawing.Color.Transparent;
            this.frmTsiOpenSettingName_Label.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSettingName_Label.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSettingName_Label.Location = new System.Drawing.Point(16, 63);
            this.frmTsiOpenSettingName_Label.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.frmTsiOpenSettingName_Label.Name = "frmTsiOpenSettingName_Label";
            this.frmTsiOpenSettingName_Label.Size = new System.Drawing.Size(62, 15);
            this.frmTsiOpenSettingName_Label.TabIndex = 10;
            this.frmTsiOpenSettingName_Label.Text = "TSI Name";
            // 
            // frmTsiOpenSettingIP1_Label
            // 
            this.frmTsiOpenSettingIP1_Label.AutoSize = true;
            this.frmTsiOpenSettingIP1_Label.BackColor = System.Drawing.Color.Transparent;
            this.frmTsiOpenSettingIP1_Label.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSettingIP1_Label.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSettingIP1_Label.Location = new System.Drawing.Point(16, 100);
            this.frmTsiOpenSettingIP1_Label.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.frmTsiOpenSettingIP1_Label.Name = "frmTsiOpenSettingIP1_Label";
            this.frmTsiOpenSettingIP1_Label.Size = new System.Drawing.Size(75, 15);
            this.frmTsiOpenSettingIP1_Label.TabIndex = 11;
            this.frmTsiOpenSettingIP1_Label.Text = "IP Address A";
            // 
            // frmTsiOpenSettingIP2_Label
            // 
            this.frmTsiOpenSettingIP2_Label.AutoSize = true;
            this.frmTsiOpenSettingIP2_Label.BackColor = System.Drawing.Color.Transparent;
            this.frmTsiOpenSettingIP2_Label.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSettingIP2_Label.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSettingIP2_Label.Location = new System.Drawing.Point(16, 143);
            this.frmTsiOpenSettingIP2_Label.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.frmTsiOpenSettingIP2_Label.Name = "frmTsiOpenSettingIP2_Label";
            this.frmTsiOpenSettingIP2_Label.Size = new System.Drawing.Size(77, 15);
            this.frmTsiOpenSettingIP2_Label.TabIndex = 12;
            this.frmTsiOpenSettingIP2_Label.Text = "IP Address B";
            // 
            // frmTsiOpenSettingName_Text
            // 
            this.frmTsiOpenSettingName_Text.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.frmTsiOpenSettingName_Text.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.frmTsiOpenSettingName_Text.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSettingName_Text.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSettingName_Text.Location = new System.Drawing.Point(159, 59);
            this.frmTsiOpenSettingName_Text.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSettingName_Text.Name = "frmTsiOpenSettingName_Text";
            this.frmTsiOpenSettingName_Text.Size = new System.Drawing.Size(242, 21);
            this.frmTsiOpenSettingName_Text.TabIndex = 0;
            this.frmTsiOpenSettingName_Text.TextChanged += new System.EventHandler(this.frmTsiOpenSettingName_Text_Changed);
            // 
            // frmTsiOpenSettingIP2_Text
            // 
            this.frmTsiOpenSettingIP2_Text.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.frmTsiOpenSettingIP2_Text.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.frmTsiOpenSettingIP2_Text.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSettingIP2_Text.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSettingIP2_Text.Location = new System.Drawing.Point(159, 143);
            this.frmTsiOpenSettingIP2_Text.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSettingIP2_Text.Name = "frmTsiOpenSettingIP2_Text";
            this.frmTsiOpenSettingIP2_Text.Size = new System.Drawing.Size(242, 21);
            this.frmTsiOpenSettingIP2_Text.TabIndex = 2;
            this.frmTsiOpenSettingIP2_Text.TextChanged += new System.EventHandler(this.frmTsiOpenSettingIP2_Text_Changed);
            // 
            // frmTsiOpenSettingIP1_Text
            // 
            this.frmTsiOpenSettingIP1_Text.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.frmTsiOpenSettingIP1_Text.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.frmTsiOpenSettingIP1_Text.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSettingIP1_Text.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSettingIP1_Text.Location = new System.Drawing.Point(159, 100);
            this.frmTsiOpenSettingIP1_Text.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSettingIP1_Text.Name = "frmTsiOpenSettingIP1_Text";
            this.frmTsiOpenSettingIP1_Text.Size = new System.Drawing.Size(242, 21);
            this.frmTsiOpenSettingIP1_Text.TabIndex = 1;
            this.frmTsiOpenSettingIP1_Text.TextChanged += new System.EventHandler(this.frmTsiOpenSettingIP1_Text_Changed);
            // 
            // frmTsiOpenSettingOK_Button
            // 
            this.frmTsiOpenSettingOK_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.frmTsiOpenSettingOK_Button.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.frmTsiOpenSettingOK_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.frmTsiOpenSettingOK_Button.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSettingOK_Button.Location = new System.Drawing.Point(159, 261);
            this.frmTsiOpenSettingOK_Button.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSettingOK_Button.Name = "frmTsiOpenSettingOK_Button";
            this.frmTsiOpenSettingOK_Button.OuterBorderColor = System.Drawing.Color.Gray;
            this.frmTsiOpenSettingOK_Button.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.frmTsiOpenSettingOK_Button.ShowInnerBorder = false;
            this.frmTsiOpenSettingOK_Button.Size = new System.Drawing.Size(113, 37);
            this.frmTsiOpenSettingOK_Button.TabIndex = 5;
            this.frmTsiOpenSettingOK_Button.Text = "OK";
            this.frmTsiOpenSettingOK_Button.Click += new System.EventHandler(this.frmTsiOpenSettingOK_Button_Clicked);
            // 
            // frmTsiOpenSettingCancel_Button
            // 
            this.frmTsiOpenSettingCancel_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.frmTsiOpenSettingCancel_Button.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.frmTsiOpenSettingCancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.frmTsiOpenSettingCancel_Button.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSettingCancel_Button.Location = new System.Drawing.Point(288, 261);
            this.frmTsiOpenSettingCancel_Button.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSettingCancel_Button.Name = "frmTsiOpenSettingCancel_Button";
            this.frmTsiOpenSettingCancel_Button.OuterBorderColor = System.Drawing.Color.Gray;
            this.frmTsiOpenSettingCancel_Button.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.frmTsiOpenSettingCancel_Button.ShowInnerBorder = false;
            this.frmTsiOpenSettingCancel_Button.Size = new System.Drawing.Size(113, 37);
            this.frmTsiOpenSettingCancel_Button.TabIndex = 6;
            this.frmTsiOpenSettingCancel_Button.Text = "Cancel";
            this.frmTsiOpenSettingCancel_Button.Click += new System.EventHandler(this.frmTsiOpenSettingCancel_Button_Clicked);
            // 
            // frmTsiOpenSettingOnline_Checkbox
            // 
            this.frmTsiOpenSettingOnline_Checkbox.AutoSize = true;
            this.frmTsiOpenSettingOnline_Checkbox.BackColor = System.Drawing.Color.Transparent;
            this.frmTsiOpenSettingOnline_Checkbox.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSettingOnline_Checkbox.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSettingOnline_Checkbox.Location = new System.Drawing.Point(20, 220);
            this.frmTsiOpenSettingOnline_Checkbox.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSettingOnline_Checkbox.Name = "frmTsiOpenSettingOnline_Checkbox";
            this.frmTsiOpenSettingOnline_Checkbox.Size = new System.Drawing.Size(109, 19);
            this.frmTsiOpenSettingOnline_Checkbox.TabIndex = 4;
            this.frmTsiOpenSettingOnline_Checkbox.Text = "Assume online";
            this.frmTsiOpenSettingOnline_Checkbox.UseVisualStyleBackColor = false;
            // 
            // frmTsiOpenSetting_PwB_Enter_Text
            // 
            this.frmTsiOpenSetting_PwB_Enter_Text.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.frmTsiOpenSetting_PwB_Enter_Text.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.frmTsiOpenSetting_PwB_Enter_Text.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSetting_PwB_Enter_Text.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSetting_PwB_Enter_Text.Location = new System.Drawing.Point(527, 143);
            this.frmTsiOpenSetting_PwB_Enter_Text.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSetting_PwB_Enter_Text.Name = "frmTsiOpenSetting_PwB_Enter_Text";
            this.frmTsiOpenSetting_PwB_Enter_Text.Size = new System.Drawing.Size(226, 21);
            this.frmTsiOpenSetting_PwB_Enter_Text.TabIndex = 19;
            this.frmTsiOpenSetting_PwB_Enter_Text.TabStop = false;
            this.frmTsiOpenSetting_PwB_Enter_Text.UseSystemPasswordChar = true;
            this.frmTsiOpenSetting_PwB_Enter_Text.TextChanged += new System.EventHandler(this.frmTsiOpenSettingPwB_Text_Changed);
            // 
            // frmTsiOpenSetting_PwA_Enter_Text
            // 
            this.frmTsiOpenSetting_PwA_Enter_Text.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.frmTsiOpenSetting_PwA_Enter_Text.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.frmTsiOpenSetting_PwA_Enter_Text.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSetting_PwA_Enter_Text.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSetting_PwA_Enter_Text.Location = new System.Drawing.Point(527, 100);
            this.frmTsiOpenSetting_PwA_Enter_Text.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSetting_PwA_Enter_Text.Name = "frmTsiOpenSetting_PwA_Enter_Text";
            this.frmTsiOpenSetting_PwA_Enter_Text.Size = new System.Drawing.Size(226, 21);
            this.frmTsiOpenSetting_PwA_Enter_Text.TabIndex = 16;
            this.frmTsiOpenSetting_PwA_Enter_Text.TabStop = false;
            this.frmTsiOpenSetting_PwA_Enter_Text.UseSystemPasswordChar = true;
            this.frmTsiOpenSetting_PwA_Enter_Text.TextChanged += new System.EventHandler(this.frmTsiOpenSettingPwA_Text_Changed);
            // 
            // frmTsiOpenSettingPassword_Label
            // 
            this.frmTsiOpenSettingPassword_Label.AutoSize = true;
            this.frmTsiOpenSettingPassword_Label.BackColor = System.Drawing.Color.Transparent;
            this.frmTsiOpenSettingPassword_Label.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSettingPassword_Label.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSettingPassword_Label.Location = new System.Drawing.Point(523, 63);
            this.frmTsiOpenSettingPassword_Label.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.frmTsiOpenSettingPassword_Label.Name = "frmTsiOpenSettingPassword_Label";
            this.frmTsiOpenSettingPassword_Label.Size = new System.Drawing.Size(95, 15);
            this.frmTsiOpenSettingPassword_Label.TabIndex = 13;
            this.frmTsiOpenSettingPassword_Label.Text = "Enter Password";
            // 
            // frmTsiOpenSettings_PwSubmit_Button
            // 
            this.frmTsiOpenSettings_PwSubmit_Button.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.frmTsiOpenSettings_PwSubmit_Button.Enabled = false;
            this.frmTsiOpenSettings_PwSubmit_Button.Location = new System.Drawing.Point(527, 191);
            this.frmTsiOpenSettings_PwSubmit_Button.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSettings_PwSubmit_Button.Name = "frmTsiOpenSettings_PwSubmit_Button";
            this.frmTsiOpenSettings_PwSubmit_Button.OuterBorderColor = System.Drawing.Color.Gray;
            this.frmTsiOpenSettings_PwSubmit_Button.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.frmTsiOpenSettings_PwSubmit_Button.ShowInnerBorder = false;
            this.frmTsiOpenSettings_PwSubmit_Button.Size = new System.Drawing.Size(128, 28);
            this.frmTsiOpenSettings_PwSubmit_Button.TabIndex = 21;
            this.frmTsiOpenSettings_PwSubmit_Button.TabStop = false;
            this.frmTsiOpenSettings_PwSubmit_Button.Text = "Submit";
            this.frmTsiOpenSettings_PwSubmit_Button.Click += new System.EventHandler(this.frmTsiOpenSettingPwSubmit_Button_Clicked);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(427, 52);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(3, 161);
            this.label1.TabIndex = 22;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Arial", 9F);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(460, 108);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(36, 15);
            this.label2.TabIndex = 15;
            this.label2.Text = "TSI-A";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Arial", 9F);
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(460, 146);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 15);
            this.label3.TabIndex = 18;
            this.label3.Text = "TSI-B";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("Arial", 9F);
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(776, 63);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(94, 15);
            this.label4.TabIndex = 14;
            this.label4.Text = "Verify Password";
            // 
            // frmTsiOpenSetting_PwB_Verify_Text
            // 
            this.frmTsiOpenSetting_PwB_Verify_Text.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.frmTsiOpenSetting_PwB_Verify_Text.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.frmTsiOpenSetting_PwB_Verify_Text.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSetting_PwB_Verify_Text.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSetting_PwB_Verify_Text.Location = new System.Drawing.Point(780, 143);
            this.frmTsiOpenSetting_PwB_Verify_Text.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSetting_PwB_Verify_Text.Name = "frmTsiOpenSetting_PwB_Verify_Text";
            this.frmTsiOpenSetting_PwB_Verify_Text.Size = new System.Drawing.Size(226, 21);
            this.frmTsiOpenSetting_PwB_Verify_Text.TabIndex = 20;
            this.frmTsiOpenSetting_PwB_Verify_Text.TabStop = false;
            this.frmTsiOpenSetting_PwB_Verify_Text.UseSystemPasswordChar = true;
            this.frmTsiOpenSetting_PwB_Verify_Text.TextChanged += new System.EventHandler(this.frmTsiOpenSettingPwB_Verify_Text_Changed);
            // 
            // frmTsiOpenSetting_PwA_Verify_Text
            // 
            this.frmTsiOpenSetting_PwA_Verify_Text.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.frmTsiOpenSetting_PwA_Verify_Text.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.frmTsiOpenSetting_PwA_Verify_Text.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSetting_PwA_Verify_Text.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSetting_PwA_Verify_Text.Location = new System.Drawing.Point(780, 100);
            this.frmTsiOpenSetting_PwA_Verify_Text.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSetting_PwA_Verify_Text.Name = "frmTsiOpenSetting_PwA_Verify_Text";
            this.frmTsiOpenSetting_PwA_Verify_Text.Size = new System.Drawing.Size(226, 21);
            this.frmTsiOpenSetting_PwA_Verify_Text.TabIndex = 17;
            this.frmTsiOpenSetting_PwA_Verify_Text.TabStop = false;
            this.frmTsiOpenSetting_PwA_Verify_Text.UseSystemPasswordChar = true;
            this.frmTsiOpenSetting_PwA_Verify_Text.TextChanged += new System.EventHandler(this.frmTsiOpenSettingPwA_Verify_Text_Changed);
            // 
            // frmTsiOpenSettingBCS_checkbox
            // 
            this.frmTsiOpenSettingBCS_checkbox.AutoSize = true;
            this.frmTsiOpenSettingBCS_checkbox.BackColor = System.Drawing.Color.Transparent;
            this.frmTsiOpenSettingBCS_checkbox.Font = new System.Drawing.Font("Arial", 9F);
            this.frmTsiOpenSettingBCS_checkbox.ForeColor = System.Drawing.Color.White;
            this.frmTsiOpenSettingBCS_checkbox.Location = new System.Drawing.Point(20, 183);
            this.frmTsiOpenSettingBCS_checkbox.Margin = new System.Windows.Forms.Padding(4);
            this.frmTsiOpenSettingBCS_checkbox.Name = "frmTsiOpenSettingBCS_checkbox";
            this.frmTsiOpenSettingBCS_checkbox.Size = new System.Drawing.Size(51, 19);
            this.frmTsiOpenSettingBCS_checkbox.TabIndex = 3;
            this.frmTsiOpenSettingBCS_checkbox.Text = "BCS";
            this.frmTsiOpenSettingBCS_checkbox.UseVisualStyleBackColor = false;
            // 
            // frmTsiOpenSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.ClientSize = new System.Drawing.Size(427, 329);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.frmTsiOpenSettingBCS_checkbox);
            this.Controls.Add(this.frmTsiOpenSettingOnline_Checkbox);
            this.Controls.Add(this.frmTsiOpenSettingCancel_Button);
            this.Controls.Add(this.frmTsiOpenSettings_PwSubmit_Button);
            this.Controls.Add(this.frmTsiOpenSettingOK_Button);
            this.Controls.Add(this.frmTsiOpenSetting_PwA_Verify_Text);
            this.Controls.Add(this.frmTsiOpenSetting_PwB_Verify_Text);
            this.Controls.Add(this.frmTsiOpenSetting_PwA_Enter_Text);
            this.Controls.Add(this.frmTsiOpenSetting_PwB_Enter_Text);
            this.Controls.Add(this.frmTsiOpenSettingIP1_Text);
            this.Controls.Add(this.frmTsiOpenSettingIP2_Text);
            this.Controls.Add(this.frmTsiOpenSettingName_Text);
            this.Controls.Add(this.frmTsiOpenSettingIP2_Label);
            this.Controls.Add(this.frmTsiOpenSettingIP1_Label);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.frmTsiOpenSettingPassword_Label);
            this.Controls.Add(this.frmTsiOpenSettingName_Label);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "frmTsiOpenSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "TSI Access Settings";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(74)))), ((int)(((byte)(86)))));
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(74)))), ((int)(((byte)(86)))));
            this.Load += new System.EventHandler(this.TsiOpenSettings_DialogLoad);
            this.Controls.SetChildIndex(this.frmTsiOpenSettingName_Label, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSettingPassword_Label, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSettingIP1_Label, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSettingIP2_Label, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSettingName_Text, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSettingIP2_Text, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSettingIP1_Text, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSetting_PwB_Enter_Text, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSetting_PwA_Enter_Text, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSetting_PwB_Verify_Text, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSetting_PwA_Verify_Text, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSettingOK_Button, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSettings_PwSubmit_Button, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSettingCancel_Button, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSettingOnline_Checkbox, 0);
            this.Controls.SetChildIndex(this.frmTsiOpenSettingBCS_checkbox, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #region Properties
        /// <summary>
        /// The settings object is edited in place, so a caller holding the same reference sees
        /// changes made by OK and Submit without any value being returned.
        /// </summary>
        TSIOpenSettings TSISetup
        {
            get;
            set;
        }
        #endregion
    }
}

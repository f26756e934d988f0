/*
 * Shows a fixed-size credits dialog with three read-only rich text boxes filled from license
 * resources. Links clicked in any box open through the shell, and each box clears any selection as
 * soon as it appears.
 */
using System;
using System.Windows.Forms;
using Glass;

namespace TallyConsoleApplication
{
    public partial class ShowLicensesDialog : ShadedForm
    {
        public ShowLicensesDialog()
        {
            InitializeComponent();
            // The boxes exist only once InitializeComponent has run, so their text is set
            // afterwards.
            this.frmSSH_LicenseText_TextBox.Text = Properties.Resources.SSH_NET_License;
            
            this.frmREDIS_LicenseText_TextBox.Text = Properties.Resources.REDIS_License;
            
            this.frmNewtonsoft_Json_LicenseText_TextBox.Text = Properties.Resources.NewtonSoft_JSON_License;
        }

        /// <summary>
        /// The button's DialogResult of OK closes the dialog, so nothing is needed here.
        /// </summary>
        private void frmSSH_OK_Button_Click(object sender, EventArgs e)
        {

        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }

        private void richTextBox1_TextChanged(object sender, EventArgs e)
        {

        }

        private void ShowLicensesDialog_Load(object sender, EventArgs e)
        {

        }

        private void frmREDIS_LicenseText_Selection_Changed(object sender, EventArgs e)
        {
            // Setting the length to zero on every change keeps text from staying highlighted.
            frmREDIS_LicenseText_TextBox.SelectionLength = 0;
        }

        private void frmSSH_LicenseText_Selection_Changed(object sender, EventArgs e)
        {
            frmSSH_LicenseText_TextBox.SelectionLength = 0;
        }

        private void frmLicense_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // Passes the link text to the shell's default handler.
            System.Diagnostics.Process.Start(e.LinkText);
        }

        private void frmNewtonsoft_Json_LicenseText_SelectionChanged(object sender, EventArgs e)
        {
            frmNewtonsoft_Json_LicenseText_TextBox.SelectionLength = 0;
        }
    }
}

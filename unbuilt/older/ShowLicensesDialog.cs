/*
 * Shows a fixed-size "Credits" dialog with three read-only rich-text boxes, each filled from a
 * string resource when the dialog is built. Any link clicked in a box is opened through
 * Process.Start, and any text selection is collapsed as soon as it is made.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class ShowLicensesDialog : System.Windows.Forms.Form
    {
        public ShowLicensesDialog()
        {
            this.InitializeComponent();
            // The text is set after InitializeComponent because the boxes don't exist before it,
            // and the designer leaves them empty.
            frmSSH_LicenseText_TextBox.Text = TallyConsoleApplication.Properties.Resources.SSH_NET_License;
            frmREDIS_LicenseText_TextBox.Text = TallyConsoleApplication.Properties.Resources.REDIS_License;
            frmNewtonsoft_Json_LicenseText_TextBox.Text = TallyConsoleApplication.Properties.Resources.NewtonSoft_JSON_License;
        }

        /// <summary>
        /// Nothing is needed here, because the designer sets this button's DialogResult to OK,
        /// which ends the modal dialog. It is also the CancelButton, so Esc does the same.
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

        /// <summary>
        /// Setting SelectionLength to 0 on each selection change shrinks any selection to the
        /// caret, so the text cannot be highlighted; all three boxes have such a handler.
        /// </summary>
        private void frmREDIS_LicenseText_Selection_Changed(object sender, EventArgs e)
        {
            frmREDIS_LicenseText_TextBox.SelectionLength = 0;
        }

        private void frmSSH_LicenseText_Selection_Changed(object sender, EventArgs e)
        {
            frmSSH_LicenseText_TextBox.SelectionLength = 0;
        }

        private void frmLicense_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // All three boxes share this handler, and the clicked link's text is passed straight
            // to Process.Start.
            System.Diagnostics.Process.Start(e.LinkText);
        }

        private void frmNewtonsoft_Json_LicenseText_SelectionChanged(object sender, EventArgs e)
        {
            frmNewtonsoft_Json_LicenseText_TextBox.SelectionLength = 0;
        }
    }
}

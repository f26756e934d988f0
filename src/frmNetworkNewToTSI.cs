/*
 * Collects a TSI ID, limited to 1 to 55 by the designer, and an IP address in a modal dialog. OK
 * checks the address with IPAddress.IsValidAddress, stores both values as strings in id and ip,
 * and sets DialogResult, which closes the dialog. Cancel only sets DialogResult. Callers read id
 * and ip, or GetIDValue, after an OK result.
 */
using System;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Form used to get a networked TSI IP address and system ID
    /// </summary>
    public partial class frmNetworkNewToTSI : ShadedForm
    {
        /// <summary>
        /// Set only by a successful OK, so it stays null after Cancel.
        /// </summary>
        public string id;
        public string ip;

        public frmNetworkNewToTSI()
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;
        }

        public frmNetworkNewToTSI(int startingID)
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // NumericUpDown throws ArgumentOutOfRangeException for values outside its 1 to 55
            // range, so startingID must already lie in that range.
            this.idNumericBox.Value = startingID;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            IPAddress cmpAddr = new IPAddress(this.ipAddressTextBox.Text);
            if (cmpAddr.IsValidAddress() == false)
            {
                MessageBox.Show("Invalid TSI IP address entered", this.Text,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            id = this.idNumericBox.Value.ToString();
            ip = this.ipAddressTextBox.Text;
            this.DialogResult = DialogResult.OK;
        }

        public void SetDescription(string s)
        {
            this.label3.Text = s;
        }

        public int GetIDValue()
        {
            return (int)this.idNumericBox.Value;
        }
    }  //  End of class frmNetworkNewToTSI
}

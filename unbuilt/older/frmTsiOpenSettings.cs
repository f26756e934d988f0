using System;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Represents form tsi open settings.
    /// </summary>
    public partial class frmTsiOpenSettings : Form
    {
        /// <summary>
        /// The TSI settings object that receives the edited values.
        /// </summary>
        private TSIOpenSettings TSISetup
        {
            get;
            set;
        }

        #region constructors

        /// <summary>
        /// Initializes a new instance of the frmTsiOpenSettings class.
        /// </summary>
        public frmTsiOpenSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="frmTsiOpenSettings"/> class.
        /// This constructor stores the settings object that receives the edited values.
        /// </summary>
        /// <param name="n1">The TSI open settings.</param>
        public frmTsiOpenSettings(ref TSIOpenSettings n1)
        {
            // The ref is only read here, so later changes to the caller's variable don't reach
            // TSISetup.
            TSISetup = n1;
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the frmTsiOpenSettings class and shows the given settings.
        /// </summary>
        /// <param name="n1">The TSI setup.</param>
        public frmTsiOpenSettings(TSIOpenSettings n1)
        {
            InitializeComponent();
            frmTsiOpenSettingName_Text.Text = n1.TSIName;
            frmTsiOpenSettingIP1_Text.Text = n1.IPAddress1;
            frmTsiOpenSettingIP2_Text.Text = n1.IPAddress2;
            frmTsiOpenSettingOnline_Checkbox.Checked = n1.AssumeOnline;
            TSISetup = n1;
        }

        /// <summary>
        /// Initializes a new instance of the frmTsiOpenSettings class.
        /// This constructor shows the values of the first settings object and stores the second one to receive the edited values.
        /// </summary>
        /// <param name="n1">The TSI object used as input.</param>
        /// <param name="n2">The tsiopensetting object.</param>
        public frmTsiOpenSettings(TSIOpenSettings n1, ref TSIOpenSettings n2)
        {
            InitializeComponent();
            // Assign TSISetup after filling the name box. Setting its Text raises TextChanged,
            // and that handler only writes to TSISetup once it is assigned. So opening the
            // dialog leaves Renamed as it was.
            frmTsiOpenSettingName_Text.Text = n1.TSIName;
            frmTsiOpenSettingIP1_Text.Text = n1.IPAddress1;
            frmTsiOpenSettingIP2_Text.Text = n1.IPAddress2;
            frmTsiOpenSettingOnline_Checkbox.Checked = n1.AssumeOnline;
            TSISetup = n2;
        }

        #endregion

        private void frmTsiOpenSettingIP1_Text_Click(object sender, EventArgs e)
        {
        }



        private void textBox3_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Marks the TSI setup as renamed.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">The event arguments.</param>
        private void frmTsiOpenSettingName_Text_Changed(object sender, EventArgs e)
        {
            // This is set on every edit and never cleared here, so it stays true even if the
            // dialog is then cancelled.
            if (TSISetup != null)
            {
                TSISetup.Renamed = true;
            }
        }

        private void frmTsiOpenSettingIP1_Text_Changed(object sender, EventArgs e)
        {
        }

        private void frmTsiOpenSettingIP2_Text_Changed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This runs before the form closes with the button's DialogResult.OK. Only this path
        /// copies the edited values back.
        /// </summary>
        private void frmTsiOpenSettingOK_Button_Clicked(object sender, EventArgs e)
        {
            TSISetup.TSIName = frmTsiOpenSettingName_Text.Text.ToString();
            TSISetup.IPAddress1 = frmTsiOpenSettingIP1_Text.Text.ToString();
            TSISetup.IPAddress2 = frmTsiOpenSettingIP2_Text.Text.ToString();
            TSISetup.AssumeOnline = frmTsiOpenSettingOnline_Checkbox.Checked;
        }

        /// <summary>
        /// Nothing to do here. The button's DialogResult.Cancel closes the form and leaves name,
        /// addresses and AssumeOnline untouched.
        /// </summary>
        private void frmTsiOpenSettingCancel_Button_Clicked(object sender, EventArgs e)
        {
        }
    }
}

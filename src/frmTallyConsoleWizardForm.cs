using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Window that shows a wizard's HTML pages next to the main form. The main form makes one
    /// instance at start-up and hooks Wiz_Entry_Click to every Help > Wizards menu item, whose Tag
    /// holds the WizardNavigation.WizardEntry. Links in the pages move between the wizard's steps;
    /// Back and Forward follow the browser history. Closing only hides the window so it can be
    /// reused.
    /// </summary>
    public class frmTallyConsoleWizardForm : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private WebBrowser wizardBrowser;
        private Glass.GlassButton backButton;
        private Glass.GlassButton forwardButton;
        private Glass.GlassButton closeButton;

        private frmTallySystem _mainForm;

        public frmTallyConsoleWizardForm(frmTallySystem mainForm)
        {
            InitializeComponent();

            this.ShowMaximizeBox = false;
            this.ShowMinimizeBox = true;
            this.MaximizeBox = false;

            _mainForm = mainForm;
            UpdateNavigationButtons();
        }

        /// <summary>
        /// The wizard's HTML file, or null when it does not exist. A relative name is looked up in
        /// the configured wizards folder.
        /// </summary>
        public FileInfo GetWizardFileInfo(string htmlFile)
        {
            if (String.IsNullOrEmpty(htmlFile))
                return null;

            try
            {
                string path = htmlFile;
                if (!Path.IsPathRooted(path))
                    path = Path.Combine(Config.WizardsFolder ?? String.Empty, path);

                FileInfo fi = new FileInfo(path);
                return fi.Exists ? fi : null;
            }
            catch (Exception ex)
            {
                Trace.TraceEvent("Wizard file " + htmlFile + " not usable: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Click handler of the Wizards menu items: opens the item's wizard on its first page.
        /// </summary>
        public void Wiz_Entry_Click(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            WizardNavigation.WizardEntry entry = (item != null) ? item.Tag as WizardNavigation.WizardEntry : null;
            if (entry == null)
                return;

            FileInfo fi = GetWizardFileInfo(entry.wizardHTMLFile);
            if (fi == null)
            {
                MessageBox.Show("The wizard file " + entry.wizardHTMLFile + " cannot be found.", "Wizard", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            this.Text = (item != null && !String.IsNullOrEmpty(item.Text)) ? item.Text : entry.wizardTitle;
            wizardBrowser.Navigate(new Uri(fi.FullName));

            if (!this.Visible)
            {
                if (_mainForm != null)
                    this.Show(_mainForm);
                else
                    this.Show();
            }
            if (this.WindowState == FormWindowState.Minimized)
                this.WindowState = FormWindowState.Normal;
            this.Activate();
        }

        private void UpdateNavigationButtons()
        {
            backButton.Enabled = wizardBrowser.CanGoBack;
            forwardButton.Enabled = wizardBrowser.CanGoForward;
        }

        private void wizardBrowser_CanGoChanged(object sender, EventArgs e)
        {
            UpdateNavigationButtons();
        }

        private void wizardBrowser_DocumentTitleChanged(object sender, EventArgs e)
        {
            // A page title, when the page has one, names the current step.
            if (!String.IsNullOrEmpty(wizardBrowser.DocumentTitle))
                this.Text = wizardBrowser.DocumentTitle;
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            wizardBrowser.GoBack();
        }

        private void forwardButton_Click(object sender, EventArgs e)
        {
            wizardBrowser.GoForward();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void frmTallyConsoleWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Kept for the next wizard; only the application shutting down disposes it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private static void SetButtonStyle(Glass.GlassButton button, string name, string text, int x, AnchorStyles anchor, int tabIndex)
        {
            button.Anchor = anchor;
            button.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            button.Font = new System.Drawing.Font("Arial", 9F);
            button.Location = new System.Drawing.Point(x, 528);
            button.Name = name;
            button.OuterBorderColor = System.Drawing.Color.Gray;
            button.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            button.ShowInnerBorder = false;
            button.Size = new System.Drawing.Size(85, 30);
            button.TabIndex = tabIndex;
            button.Text = text;
        }

        private void InitializeComponent()
        {
            this.wizardBrowser = new System.Windows.Forms.WebBrowser();
            this.backButton = new Glass.GlassButton();
            this.forwardButton = new Glass.GlassButton();
            this.closeButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // wizardBrowser
            // 
            this.wizardBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.wizardBrowser.IsWebBrowserContextMenuEnabled = false;
            this.wizardBrowser.Location = new System.Drawing.Point(6, 36);
            this.wizardBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.wizardBrowser.Name = "wizardBrowser";
            this.wizardBrowser.ScriptErrorsSuppressed = true;
            this.wizardBrowser.Size = new System.Drawing.Size(508, 480);
            this.wizardBrowser.TabIndex = 0;
            this.wizardBrowser.WebBrowserShortcutsEnabled = false;
            this.wizardBrowser.CanGoBackChanged += new System.EventHandler(this.wizardBrowser_CanGoChanged);
            this.wizardBrowser.CanGoForwardChanged += new System.EventHandler(this.wizardBrowser_CanGoChanged);
            this.wizardBrowser.DocumentTitleChanged += new System.EventHandler(this.wizardBrowser_DocumentTitleChanged);
            // 
            // buttons
            // 
            SetButtonStyle(this.backButton, "backButton", "< Back", 6, System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left, 1);
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            SetButtonStyle(this.forwardButton, "forwardButton", "Forward >", 97, System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left, 2);
            this.forwardButton.Click += new System.EventHandler(this.forwardButton_Click);
            SetButtonStyle(this.closeButton, "closeButton", "Close", 429, System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right, 3);
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // frmTallyConsoleWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.ClientSize = new System.Drawing.Size(520, 570);
            this.Controls.Add(this.wizardBrowser);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.forwardButton);
            this.Controls.Add(this.closeButton);
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "frmTallyConsoleWizardForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Wizard";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmTallyConsoleWizardForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

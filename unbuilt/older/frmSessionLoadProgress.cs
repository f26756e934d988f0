/*
 * Shows progress while a session loads: a file name line, a line naming the section being loaded,
 * and a progress bar. The public setters and the close method may be called from another thread.
 * Each checks InvokeRequired and, when needed, calls itself again through Invoke so the work runs
 * on the form's thread. The Shown and FormClosing handlers clear the placeholder label text,
 * reveal the labels and keep the flag that IsFormOpen reports.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmSessionLoadProgress: ShadedForm
    {
        public frmSessionLoadProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps each loading section to the text shown under the file name. A value not listed in
        /// the switch leaves statusMsg, and so the label, with its previous text.
        /// </summary>
        public void SetLoadingSection(LoadingSection ls)
        {
            // InvokeRequired required.
            if (!this.InvokeRequired)
            {
                switch (ls)
                {
                case LoadingSection.NONE:
                    statusMsg = "";
                    break;
                case LoadingSection.METADATA:
                    statusMsg = "Metadata and Option Values";
                    break;
                case LoadingSection.TSI_SYSTEMS:
                    statusMsg = "Tally System Interface Units";
                    break;
                case LoadingSection.INTERCONNECTS:
                    statusMsg = "Interconnects";
                    break;
                case LoadingSection.PORT_DEVICES:
                    statusMsg = "Port Device Configuration";
                    break;
                case LoadingSection.RESOURCE_DEVICE:
                    statusMsg = "Switcher and Router Devices";
                    break;
                case LoadingSection.SOURCES:
                    statusMsg = "Sources";
                    break;
                case LoadingSection.DESTINATION_DEFINITIONS:
                    statusMsg = "Destination Definitions";
                    break;
                case LoadingSection.INPUT_DEFINITIONS:
                    statusMsg = "Input Definitions";
                    break;
                case LoadingSection.CONTROL_PANELS:
                    statusMsg = "RCP Panels and Outputs";
                    break;
                case LoadingSection.GPI_OUTPUTS:
                    statusMsg = "GPI Outputs";
                    break;
                case LoadingSection.DISPLAY_UNITS:
                    statusMsg = "Display Units";
                    break;
                case LoadingSection.PARALLEL_INTERFACE_DEVICES:
                    statusMsg = "Parallel Interface Devices";
                    break;
                case LoadingSection.TALLY_AREAS:
                    statusMsg = "Tally Areas";
                    break;
                case LoadingSection.TALLY_AREA_NAMES:
                    statusMsg = "Tally Area Names";
                    break;
                case LoadingSection.CONTROL_EXPRESSIONS:
                    statusMsg = "Control Expressions";
                    break;
                case LoadingSection.OUTPUT_CONTROL_EXPRESSIONS:
                    statusMsg = "Output Control Expressions";
                    break;
                case LoadingSection.GLOBAL_EXPRESSIONS:
                    statusMsg = "Global Expressions";
                    break;
                case LoadingSection.MONITOR_WALL:
                    statusMsg = "Monitor Walls";
                    break;
                case LoadingSection.MONITOR_WALL_LAYOUT:
                    statusMsg = "Monitor Wall Layouts";
                    break;
                case LoadingSection.DESCRIPTION_PARAMETERS:
                    statusMsg = "Description Parameters";
                    break;
                case LoadingSection.POPULATING:
                    statusMsg = "Populating Tables...";
                    break;
                // Both layout sections share one message.
                case LoadingSection.RCP_LAYOUTS:
                case LoadingSection.RCP_PANEL_LAYOUT:
                    statusMsg = "Remote Control Panel Layouts";
                    break;
                case LoadingSection.RCP_BUTTON_GROUPS:
                    statusMsg = "Remote Control Panel Button Groups";
                    break;
                case LoadingSection.TALLY_MAPS:
                    statusMsg = "Tally Maps";
                    break;
                case LoadingSection.TALLY_MAP_LAYOUTS:
                    statusMsg = "Tally Map Layouts";
                    break;
                case LoadingSection.LCP_PROFILES:
                    statusMsg = "LCP-16 Profiles";
                    break;
                }
                loadStateLabel.Text = statusMsg;
                this.Invalidate();
            }
            else
            {
                // Invoke blocks the calling thread until the form's thread has run this method
                // again, where InvokeRequired is false and the label is updated.
                this.Invoke(new SetLoadingSectionDelegate(this.SetLoadingSection), ls);
            }
        }

        /// <summary>
        /// ProgressBar.Value must lie between Minimum and Maximum, which the designer leaves at the
        /// defaults of 0 and 100. A value outside that range throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetProgress(int progress)
        {
            // InvokeRequired required.
            if (!this.InvokeRequired)
            {
                progressBar.Value = progress;
                this.Invalidate();
            }
            else
            {
                this.Invoke(new SetProgressDelegate(this.SetProgress), progress);
            }
        }

        /// <summary>
        /// Shows only the part after the last backslash, with a "File" prefix and a trailing colon,
        /// so C:\Sessions\show.tsf becomes "File show.tsf:". A non-empty name with no backslash
        /// leaves the previous message in place, while a null or empty name is passed to the label
        /// as it is.
        /// </summary>
        public void SetSessionFilename(String filename)
        {
            // InvokeRequired required.
            if (!this.InvokeRequired)
            {
                if (!String.IsNullOrEmpty(filename))
                {
                    int lastSlashIndex = filename.LastIndexOf('\\');
                    if (lastSlashIndex >= 0)
                    {
                        sessionFilenameMsg = "File " + filename.Substring(lastSlashIndex + 1) + ":";
                    }
                }
                else
                {
                    sessionFilenameMsg = filename;
                }
                sessionFilenameLabel.Text = sessionFilenameMsg;
                this.Invalidate();
            }
            else
            {
                this.Invoke(new SetSessionFilenameDelegate(this.SetSessionFilename), filename);
            }
        }

        /// <summary>
        /// The labels are created hidden and hold designer placeholder text. Clearing them before
        /// making them visible keeps that text from ever appearing before the first update arrives.
        /// </summary>
        private void frmSessionLoadProgress_Shown(object sender, EventArgs e)
        {
            sessionFilenameLabel.Text = "";
            loadStateLabel.Text = "";

            sessionFilenameLabel.Visible = true;
            loadStateLabel.Visible = true;
            this.formIsOpen = true;
        }

        private void frmSessionLoadProgress_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.formIsOpen = false;
        }

        /// <summary>
        /// True only from the Shown handler until the FormClosing handler, so it is false before
        /// the form first appears and once a close has begun.
        /// </summary>
        public bool IsFormOpen()
        {
            return formIsOpen;
        }

        /// <summary>
        /// Sets OK as the dialog result before closing, so a caller that showed the form modally
        /// receives OK. From another thread it marshals itself the same way the setters do.
        /// </summary>
        public void CrossThreadSafeClose()
        {
            // InvokeRequired required.
            if (!this.InvokeRequired)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(this.CrossThreadSafeClose));
            }
        }
    }
}

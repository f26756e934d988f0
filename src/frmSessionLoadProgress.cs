/*
 * Shows a progress window while a session loads, driven by calls that may come from other threads.
 * SetLoadingSection, SetProgress and SetSessionFilename each run on the UI thread, passing
 * themselves through Invoke when called from elsewhere. CrossThreadSafeClose ends the dialog the
 * same way. The two labels start hidden; they are cleared and shown when the form becomes visible
 * and hidden again when it is hidden. formIsOpen follows that state, and IsFormOpen reports it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmSessionLoadProgress : ShadedForm
    {
        /// <summary>
        /// True from the form becoming visible until it is hidden or starts closing; read through
        /// IsFormOpen.
        /// </summary>
        bool formIsOpen = false;
        /// <summary>
        /// Kept between calls, so a LoadingSection value with no case in the switch leaves the
        /// previous text on the label.
        /// </summary>
        private string statusMsg = "";
        /// <summary>
        /// Label text built from the last filename passed to SetSessionFilename.
        /// </summary>
        private string sessionFilenameMsg = "";

        public frmSessionLoadProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Matches SetLoadingSection's signature so Invoke can re-enter it on the UI thread with
        /// the same argument.
        /// </summary>
        private delegate void SetLoadingSectionDelegate(TallyConsoleApplication.LoadingSection vs);
        public void SetLoadingSection(LoadingSection ls)
        {
            // InvokeRequired is true when the caller is not on the thread that created the form.
            // Invoke then blocks the caller until the UI thread has run the call.
            if (InvokeRequired == false)
            {
                // Maps each loading stage to the text shown under the filename; RCP_LAYOUTS and
                // RCP_PANEL_LAYOUT share one message.
                switch (ls)
                {
                    case LoadingSection.NONE: //  No state
                        statusMsg = "";
                        break;
                    case LoadingSection.METADATA: //  Loading metadata info
                        statusMsg = "Metadata and Option Values";
                        break;
                    case LoadingSection.TSI_SYSTEMS: //  Loading TSI Systems
                        statusMsg = "Tally System Interface Units";
                        break;
                    case LoadingSection.INTERCONNECTS: //  Loading interconnects
                        statusMsg = "Interconnects";
                        break;
                    case LoadingSection.PORT_DEVICES: //  Loading serial and network port devices
                        statusMsg = "Port Device Configuration";
                        break;
                    case LoadingSection.RESOURCE_DEVICE: //  Loading the video switcher and router devices
                        statusMsg = "Switcher and Router Devices";
                        break;
                    case LoadingSection.SOURCES: //  Loading the video sources
                        statusMsg = "Sources";
                        break;
                    case LoadingSection.DESTINATION_DEFINITIONS: //  Loading the destination definitions
                        statusMsg = "Destination Definitions";
                        break;
                    case LoadingSection.INPUT_DEFINITIONS:  //  Loading the input definitions
                        statusMsg = "Input Definitions";
                        break;
                    case LoadingSection.CONTROL_PANELS: //  Loading the video routing control panels and destination outputs
                        statusMsg = "RCP Panels and Outputs";
                        break;
                    case LoadingSection.GPI_OUTPUTS: //  Loading the GPI outputs
                        statusMsg = "GPI Outputs";
                        break;
                    case LoadingSection.DISPLAY_UNITS:  //  Loading the tally display units
                        statusMsg = "Display Units";
                        break;
                    case LoadingSection.PARALLEL_INTERFACE_DEVICES:  //  Loading the parallel interface devices
                        statusMsg = "Parallel Interface Devices";
                        break;
                    case LoadingSection.TALLY_AREAS:  //  Loading the tally areas
                        statusMsg = "Tally Areas";
                        break;
                    case LoadingSection.TALLY_AREA_NAMES:  //  Loading the tally area names
                        statusMsg = "Tally Area Names";
                        break;
                    case LoadingSection.CONTROL_EXPRESSIONS: //  Loading the control expressions
                        statusMsg = "Control Expressions";
                        break;
                    case LoadingSection.OUTPUT_CONTROL_EXPRESSIONS: //  Loading the output control expressions
                        statusMsg = "Output Control Expressions";
                        break;
                    case LoadingSection.GLOBAL_EXPRESSIONS: //  Loading the global expressions
                        statusMsg = "Global Expressions";
                        break;
                    case LoadingSection.MONITOR_WALL: //  Loading the monitor wall config
                        statusMsg = "Monitor Walls";
                        break;
                    case LoadingSection.MONITOR_WALL_LAYOUT: //  Loading the monitor wall layout
                        statusMsg = "Monitor Wall Layouts";
                        break;
                    case LoadingSection.DESCRIPTION_PARAMETERS: //  Loading the description parameters
                        statusMsg = "Description Parameters";
                        break;
                    case LoadingSection.POPULATING:  //  Populating the tables
                        statusMsg = "Populating Tables...";
                        break;
                    case LoadingSection.RCP_LAYOUTS:  //  Loading the remote control panel layouts
                    case LoadingSection.RCP_PANEL_LAYOUT:  //  Loading the remote control panel layouts
                        statusMsg = "Remote Control Panel Layouts";
                        break;
                    case LoadingSection.RCP_BUTTON_GROUPS:  //  Loading the remote control panel button groups
                        statusMsg = "Remote Control Panel Button Groups";
                        break;
                    case LoadingSection.TALLY_MAPS:  //  Loading the tally maps
                        statusMsg = "Tally Maps";
                        break;
                    case LoadingSection.TALLY_MAP_LAYOUTS:  //  Loading the tally map layouts
                        statusMsg = "Tally Map Layouts";
                        break;
                    case LoadingSection.LCP_PROFILES:
                        statusMsg = "LCP-16 Profiles";
                        break;
                }

                this.loadStateLabel.Text = statusMsg;
                // Refresh repaints at once rather than queuing a paint, so the new text is drawn
                // before the call returns to the loader.
                this.Refresh();
            }
            else
            {
                this.Invoke(new SetLoadingSectionDelegate(SetLoadingSection), ls);
            }
        }

        private delegate void SetProgressDelegate(int progress);
        public void SetProgress(int progress)
        {
            if (InvokeRequired == false)
            {
                // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum to Maximum,
                // which the designer leaves at the default 0 to 100, so progress must stay within
                // that range.
                this.progressBar.Value = progress;
                // Unlike the label setters, this only queues a repaint, which happens when the UI
                // thread next processes messages.
                this.Invalidate();
            }
            else
            {
                this.Invoke(new SetProgressDelegate(SetProgress), progress);
            }
        }

        private delegate void SetSessionFilenameDelegate(string filename);
        public void SetSessionFilename(string filename)
        {
            if (InvokeRequired == false)
            {
                // A null or empty filename is passed through unchanged, which clears the label.
                if ((string.IsNullOrEmpty(filename) == false))
                {
                    // Keeps only the part after the last backslash, so "C:\Sessions\show.tsf"
                    // gives "File show.tsf:". With no backslash, LastIndexOf returns -1 and
                    // Substring(0) keeps the whole name.
                    int lastSeparator = filename.LastIndexOf('\\');
                    sessionFilenameMsg = "File " + filename.Substring(lastSeparator + 1) + ":";
                }
                else
                    sessionFilenameMsg = filename;

                this.sessionFilenameLabel.Text = sessionFilenameMsg;
                this.Refresh();
            }
            else
            {
                this.Invoke(new SetSessionFilenameDelegate(SetSessionFilename), filename);
            }
        }

        /// <summary>
        /// Shown fires only on the first display, so VisibleChanged repeats the same reset to cover
        /// a form that is hidden and shown again.
        /// </summary>
        private void frmSessionLoadProgress_Shown(object sender, EventArgs e)
        {
            this.sessionFilenameLabel.Text = "";
            this.loadStateLabel.Text = "";
            this.sessionFilenameLabel.Visible = true;
            this.loadStateLabel.Visible = true;
            this.formIsOpen = true;
        }

        private void frmSessionLoadProgress_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                this.sessionFilenameLabel.Text = "";
                this.loadStateLabel.Text = "";
                this.sessionFilenameLabel.Visible = true;
                this.loadStateLabel.Visible = true;
                this.formIsOpen = true;
            }
            else
            {
                this.sessionFilenameLabel.Visible = false;
                this.loadStateLabel.Visible = false;
                this.formIsOpen = false;
            }
        }

        private void frmSessionLoadProgress_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clears the flag as soon as closing starts, before the form stops being visible.
            this.formIsOpen = false;
        }

        public bool IsFormOpen()
        {
            return this.formIsOpen;
        }

        public void CrossThreadSafeClose()
        {
            if (InvokeRequired == false)
            {
                // Setting DialogResult before Close gives a ShowDialog caller the OK result. The
                // Invoke branch re-enters this method on the UI thread because a form must be
                // closed on the thread that owns it.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                this.Invoke(new MethodInvoker(CrossThreadSafeClose));
            }
        }
    }
}

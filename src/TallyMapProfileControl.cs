using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Side panel of the tally map layout that lists the profile of the shown tally map: its
    /// default styles per output device type and the axis fonts.
    /// </summary>
    public class TallyMapProfileControl : UserControl
    {
        private Label titleLabel;
        private ListView profileList;

        public TallyMapProfileControl()
        {
            titleLabel = new Label();
            titleLabel.Dock = DockStyle.Top;
            titleLabel.Height = 22;
            titleLabel.TextAlign = ContentAlignment.MiddleLeft;
            titleLabel.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            titleLabel.ForeColor = Color.White;
            titleLabel.BackColor = Color.FromArgb(50, 50, 55);
            titleLabel.Text = "Tally Map Profile";

            profileList = new ListView();
            profileList.Dock = DockStyle.Fill;
            profileList.View = View.Details;
            profileList.FullRowSelect = true;
            profileList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            profileList.Columns.Add("Property", 150);
            profileList.Columns.Add("Value", 200);

            Controls.Add(profileList);
            Controls.Add(titleLabel);
        }

        /// <summary>
        /// Fills the panel from the tally map; null clears it.
        /// </summary>
        public void ShowProfileForTallyMap(TallyMap tallyMap)
        {
            profileList.BeginUpdate();
            profileList.Items.Clear();
            if (tallyMap == null)
            {
                titleLabel.Text = "Tally Map Profile";
            }
            else
            {
                titleLabel.Text = "Tally Map Profile: " + tallyMap.Name;
                AddItem("Inputs", tallyMap.GetTallyMapInputs().Count.ToString());
                AddItem("Default UMD style", StyleName(tallyMap.DefaultUMDTallyMapStyle));
                AddItem("Default GPI output style", StyleName(tallyMap.DefaultGPITallyMapStyle));
                AddItem("Default RCP LED style", StyleName(tallyMap.DefaultLEDTallyMapStyle));
                AddItem("Default output control style", StyleName(tallyMap.DefaultOpCtlTallyMapStyle));
                AddItem("Input axis font", tallyMap.InputAxisFontName + ", " + tallyMap.InputAxisFontSize.ToString());
                AddItem("Output axis font", tallyMap.OutputAxisFontName + ", " + tallyMap.OutputAxisFontSize.ToString());
            }
            profileList.EndUpdate();
        }

        private void AddItem(string property, string value)
        {
            ListViewItem item = new ListViewItem(property);
            item.SubItems.Add(value);
            profileList.Items.Add(item);
        }

        private static string StyleName(ControlExpression style)
        {
            return (style == null) ? "(none)" : style.Name;
        }
    }
}

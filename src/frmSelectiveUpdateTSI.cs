using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Picks the parts of the configuration that "Update Selected TSI Configuration" sends. The
    /// caller fills UpdateTSISelectedItems with the groups ticked last time and reads it back
    /// after OK.
    /// </summary>
    public class frmSelectiveUpdateTSI : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label descriptionLabel;
        private CheckedListBox groupsListBox;
        private Glass.GlassButton selectAllButton;
        private Glass.GlassButton clearAllButton;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;

        /// <summary>
        /// List captions of the message groups, in the order of the enum.
        /// </summary>
        private static readonly Dictionary<frmTallySystem.MsgGroups, string> groupCaptions = new Dictionary<frmTallySystem.MsgGroups, string>()
        {
            { frmTallySystem.MsgGroups.DESTINATION_DEFINTIONS, "Destination Definitions" },
            { frmTallySystem.MsgGroups.SOURCE_DEFINITIONS, "Source Definitions" },
            { frmTallySystem.MsgGroups.GPI_OUTPUTS, "GPI Outputs" },
            { frmTallySystem.MsgGroups.UMDS, "UMDs" },
            { frmTallySystem.MsgGroups.TALLY_AREA, "Tally Areas" },
            { frmTallySystem.MsgGroups.VARIABLES_SUBROUTINES, "Variables and Subroutines" },
            { frmTallySystem.MsgGroups.DEVICE_DEFINITIONS, "Device Definitions" },
            { frmTallySystem.MsgGroups.INPUT_OUTPUT_NAMES, "Input / Output Names" },
            { frmTallySystem.MsgGroups.TEXT_OVERRIDES, "Text Overrides" },
            { frmTallySystem.MsgGroups.SIGNAL_INTERCONNECT, "Signal Interconnects" },
            { frmTallySystem.MsgGroups.OUTPUT_CONTROLS, "Output Controls" },
        };

        private class GroupItem
        {
            public frmTallySystem.MsgGroups Group;
            public override string ToString()
            {
                string caption;
                return groupCaptions.TryGetValue(Group, out caption) ? caption : Group.ToString();
            }
        }

        public frmSelectiveUpdateTSI()
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;

            foreach (frmTallySystem.MsgGroups group in Enum.GetValues(typeof(frmTallySystem.MsgGroups)))
            {
                groupsListBox.Items.Add(new GroupItem() { Group = group }, false);
            }
        }

        /// <summary>
        /// The ticked groups. Setting it ticks exactly the groups in the list.
        /// </summary>
        public List<frmTallySystem.MsgGroups> UpdateTSISelectedItems
        {
            get
            {
                List<frmTallySystem.MsgGroups> selected = new List<frmTallySystem.MsgGroups>();
                foreach (GroupItem item in groupsListBox.CheckedItems)
                {
                    selected.Add(item.Group);
                }
                return selected;
            }
            set
            {
                for (int i = 0; i < groupsListBox.Items.Count; i++)
                {
                    GroupItem item = (GroupItem)groupsListBox.Items[i];
                    groupsListBox.SetItemChecked(i, value != null && value.Contains(item.Group));
                }
            }
        }

        private void SetAll(bool check)
        {
            for (int i = 0; i < groupsListBox.Items.Count; i++)
            {
                groupsListBox.SetItemChecked(i, check);
            }
        }

        private void selectAllButton_Click(object sender, EventArgs e)
        {
            SetAll(true);
        }

        private void clearAllButton_Click(object sender, EventArgs e)
        {
            SetAll(false);
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            if (groupsListBox.CheckedItems.Count == 0)
            {
                MessageBox.Show("Select at least one part of the configuration to send.", this.Text,
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.groupsListBox = new System.Windows.Forms.CheckedListBox();
            this.selectAllButton = new Glass.GlassButton();
            this.clearAllButton = new Glass.GlassButton();
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.BackColor = System.Drawing.Color.Transparent;
            this.descriptionLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.descriptionLabel.ForeColor = System.Drawing.Color.White;
            this.descriptionLabel.Location = new System.Drawing.Point(15, 44);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(300, 15);
            this.descriptionLabel.TabIndex = 0;
            this.descriptionLabel.Text = "Select the parts of the configuration to send to the TSIs:";
            // 
            // groupsListBox
            // 
            this.groupsListBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.groupsListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.groupsListBox.CheckOnClick = true;
            this.groupsListBox.Font = new System.Drawing.Font("Arial", 9F);
            this.groupsListBox.ForeColor = System.Drawing.Color.White;
            this.groupsListBox.IntegralHeight = false;
            this.groupsListBox.Location = new System.Drawing.Point(15, 66);
            this.groupsListBox.Name = "groupsListBox";
            this.groupsListBox.Size = new System.Drawing.Size(250, 220);
            this.groupsListBox.TabIndex = 1;
            // 
            // selectAllButton
            // 
            this.selectAllButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.selectAllButton.Font = new System.Drawing.Font("Arial", 9F);
            this.selectAllButton.Location = new System.Drawing.Point(275, 66);
            this.selectAllButton.Name = "selectAllButton";
            this.selectAllButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.selectAllButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.selectAllButton.ShowInnerBorder = false;
            this.selectAllButton.Size = new System.Drawing.Size(85, 30);
            this.selectAllButton.TabIndex = 2;
            this.selectAllButton.Text = "Select All";
            this.selectAllButton.Click += new System.EventHandler(this.selectAllButton_Click);
            // 
            // clearAllButton
            // 
            this.clearAllButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.clearAllButton.Font = new System.Drawing.Font("Arial", 9F);
            this.clearAllButton.Location = new System.Drawing.Point(275, 102);
            this.clearAllButton.Name = "clearAllButton";
            this.clearAllButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.clearAllButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.clearAllButton.ShowInnerBorder = false;
            this.clearAllButton.Size = new System.Drawing.Size(85, 30);
            this.clearAllButton.TabIndex = 3;
            this.clearAllButton.Text = "Clear All";
            this.clearAllButton.Click += new System.EventHandler(this.clearAllButton_Click);
            // 
            // OKButton
            // 
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(184, 298);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 4;
            this.OKButton.Text = "Send";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(275, 298);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // frmSelectiveUpdateTSI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(375, 340);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.clearAllButton);
            this.Controls.Add(this.selectAllButton);
            this.Controls.Add(this.groupsListBox);
            this.Controls.Add(this.descriptionLabel);
            this.Name = "frmSelectiveUpdateTSI";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Update Selected TSI Configuration";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Controls.SetChildIndex(this.descriptionLabel, 0);
            this.Controls.SetChildIndex(this.groupsListBox, 0);
            this.Controls.SetChildIndex(this.selectAllButton, 0);
            this.Controls.SetChildIndex(this.clearAllButton, 0);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Asks what to do when a merged or pasted entry has the same name as an existing one. One
    /// instance is shared (frmTallySystem.duplicateDialog) and shown again for every duplicate,
    /// so the "to all" answers are kept in ApplyReplaceToAll / ApplySkipToAll until
    /// ResetAllFlags. LastTable and ApplyToCurrentTable let the callers limit a "to all" answer
    /// to the table it was given for.
    /// </summary>
    public class frmDuplicateDialog : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label descriptionLabel;
        private Label existingLabel;
        private Label newLabel;
        private TextBox existingEntryTextBox;
        private TextBox newEntryTextBox;
        private CheckBox applyToAllCheckBox;
        private CheckBox applyToCurrentTableCheckBox;
        private Glass.GlassButton replaceButton;
        private Glass.GlassButton skipButton;
        private Glass.GlassButton cancelButton;

        private DuplicateDialogResultTypes _duplicateDialogResult = DuplicateDialogResultTypes.CANCEL;

        public frmDuplicateDialog()
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;
        }

        public bool ApplyReplaceToAll { get; set; }

        public bool ApplySkipToAll { get; set; }

        /// <summary>
        /// True when a "to all" answer is to hold only for the table it was given in.
        /// </summary>
        public bool ApplyToCurrentTable
        {
            get { return applyToCurrentTableCheckBox.Checked; }
        }

        /// <summary>
        /// The table the dialog was last shown for; set by the caller before ShowDialog.
        /// </summary>
        public object LastTable { get; set; }

        /// <summary>
        /// The answer of the last ShowDialog; CANCEL when the dialog was cancelled.
        /// </summary>
        public DuplicateDialogResultTypes DuplicateDialogResult
        {
            get { return _duplicateDialogResult; }
        }

        public void ResetAllFlags()
        {
            ApplyReplaceToAll = false;
            ApplySkipToAll = false;
            LastTable = null;
            _duplicateDialogResult = DuplicateDialogResultTypes.CANCEL;
            applyToAllCheckBox.Checked = false;
            applyToCurrentTableCheckBox.Checked = false;
        }

        public void SetDuplicateDescriptionText(string tableDescription, string entryName)
        {
            descriptionLabel.Text = string.Format("An entry named \"{0}\" already exists in {1}.\r\nReplace the existing entry with the new one, or skip the new one?",
                                                  entryName, tableDescription);
        }

        /// <summary>
        /// Shows the details of the existing entry and of the one being added side by side.
        /// </summary>
        public void PopulateEntryInfo(string existingEntryInfo, string newEntryInfo)
        {
            existingEntryTextBox.Text = existingEntryInfo ?? String.Empty;
            newEntryTextBox.Text = newEntryInfo ?? String.Empty;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The shared instance is shown many times; each showing starts from "no answer", so
            // closing the dialog any other way cancels.
            if (this.Visible)
            {
                _duplicateDialogResult = DuplicateDialogResultTypes.CANCEL;
                replaceButton.Focus();
            }
        }

        private void replaceButton_Click(object sender, EventArgs e)
        {
            if (applyToAllCheckBox.Checked)
            {
                ApplyReplaceToAll = true;
                ApplySkipToAll = false;
                _duplicateDialogResult = DuplicateDialogResultTypes.REPLACE_ALL;
            }
            else
            {
                _duplicateDialogResult = DuplicateDialogResultTypes.REPLACE;
            }
            this.DialogResult = DialogResult.OK;
        }

        private void skipButton_Click(object sender, EventArgs e)
        {
            if (applyToAllCheckBox.Checked)
            {
                ApplySkipToAll = true;
                ApplyReplaceToAll = false;
                _duplicateDialogResult = DuplicateDialogResultTypes.SKIP_ALL;
            }
            else
            {
                _duplicateDialogResult = DuplicateDialogResultTypes.SKIP;
            }
            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            _duplicateDialogResult = DuplicateDialogResultTypes.CANCEL;
            this.DialogResult = DialogResult.Cancel;
        }

        private void applyToAllCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Limiting to the current table only means something for a "to all" answer.
            applyToCurrentTableCheckBox.Enabled = applyToAllCheckBox.Checked;
            if (!applyToAllCheckBox.Checked)
                applyToCurrentTableCheckBox.Checked = false;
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
            this.existingLabel = new System.Windows.Forms.Label();
            this.newLabel = new System.Windows.Forms.Label();
            this.existingEntryTextBox = new System.Windows.Forms.TextBox();
            this.newEntryTextBox = new System.Windows.Forms.TextBox();
            this.applyToAllCheckBox = new System.Windows.Forms.CheckBox();
            this.applyToCurrentTableCheckBox = new System.Windows.Forms.CheckBox();
            this.replaceButton = new Glass.GlassButton();
            this.skipButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.BackColor = System.Drawing.Color.Transparent;
            this.descriptionLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.descriptionLabel.ForeColor = System.Drawing.Color.White;
            this.descriptionLabel.Location = new System.Drawing.Point(15, 42);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(590, 36);
            this.descriptionLabel.TabIndex = 0;
            this.descriptionLabel.Text = "An entry with this name already exists.";
            // 
            // existingLabel
            // 
            this.existingLabel.AutoSize = true;
            this.existingLabel.BackColor = System.Drawing.Color.Transparent;
            this.existingLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this.existingLabel.ForeColor = System.Drawing.Color.White;
            this.existingLabel.Location = new System.Drawing.Point(15, 84);
            this.existingLabel.Name = "existingLabel";
            this.existingLabel.Size = new System.Drawing.Size(95, 15);
            this.existingLabel.TabIndex = 1;
            this.existingLabel.Text = "Existing entry:";
            // 
            // newLabel
            // 
            this.newLabel.AutoSize = true;
            this.newLabel.BackColor = System.Drawing.Color.Transparent;
            this.newLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this.newLabel.ForeColor = System.Drawing.Color.White;
            this.newLabel.Location = new System.Drawing.Point(315, 84);
            this.newLabel.Name = "newLabel";
            this.newLabel.Size = new System.Drawing.Size(75, 15);
            this.newLabel.TabIndex = 2;
            this.newLabel.Text = "New entry:";
            // 
            // existingEntryTextBox
            // 
            this.existingEntryTextBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.existingEntryTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.existingEntryTextBox.Font = new System.Drawing.Font("Arial", 9F);
            this.existingEntryTextBox.ForeColor = System.Drawing.Color.White;
            this.existingEntryTextBox.Location = new System.Drawing.Point(15, 104);
            this.existingEntryTextBox.Multiline = true;
            this.existingEntryTextBox.Name = "existingEntryTextBox";
            this.existingEntryTextBox.ReadOnly = true;
            this.existingEntryTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.existingEntryTextBox.Size = new System.Drawing.Size(290, 200);
            this.existingEntryTextBox.TabIndex = 3;
            this.existingEntryTextBox.WordWrap = false;
            // 
            // newEntryTextBox
            // 
            this.newEntryTextBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.newEntryTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.newEntryTextBox.Font = new System.Drawing.Font("Arial", 9F);
            this.newEntryTextBox.ForeColor = System.Drawing.Color.White;
            this.newEntryTextBox.Location = new System.Drawing.Point(315, 104);
            this.newEntryTextBox.Multiline = true;
            this.newEntryTextBox.Name = "newEntryTextBox";
            this.newEntryTextBox.ReadOnly = true;
            this.newEntryTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.newEntryTextBox.Size = new System.Drawing.Size(290, 200);
            this.newEntryTextBox.TabIndex = 4;
            this.newEntryTextBox.WordWrap = false;
            // 
            // applyToAllCheckBox
            // 
            this.applyToAllCheckBox.AutoSize = true;
            this.applyToAllCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.applyToAllCheckBox.Font = new System.Drawing.Font("Arial", 9F);
            this.applyToAllCheckBox.ForeColor = System.Drawing.Color.White;
            this.applyToAllCheckBox.Location = new System.Drawing.Point(15, 314);
            this.applyToAllCheckBox.Name = "applyToAllCheckBox";
            this.applyToAllCheckBox.Size = new System.Drawing.Size(210, 19);
            this.applyToAllCheckBox.TabIndex = 5;
            this.applyToAllCheckBox.Text = "Apply to all remaining duplicates";
            this.applyToAllCheckBox.UseVisualStyleBackColor = false;
            this.applyToAllCheckBox.CheckedChanged += new System.EventHandler(this.applyToAllCheckBox_CheckedChanged);
            // 
            // applyToCurrentTableCheckBox
            // 
            this.applyToCurrentTableCheckBox.AutoSize = true;
            this.applyToCurrentTableCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.applyToCurrentTableCheckBox.Enabled = false;
            this.applyToCurrentTableCheckBox.Font = new System.Drawing.Font("Arial", 9F);
            this.applyToCurrentTableCheckBox.ForeColor = System.Drawing.Color.White;
            this.applyToCurrentTableCheckBox.Location = new System.Drawing.Point(35, 338);
            this.applyToCurrentTableCheckBox.Name = "applyToCurrentTableCheckBox";
            this.applyToCurrentTableCheckBox.Size = new System.Drawing.Size(200, 19);
            this.applyToCurrentTableCheckBox.TabIndex = 6;
            this.applyToCurrentTableCheckBox.Text = "Only for duplicates in this table";
            this.applyToCurrentTableCheckBox.UseVisualStyleBackColor = false;
            // 
            // replaceButton
            // 
            this.replaceButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.replaceButton.Font = new System.Drawing.Font("Arial", 9F);
            this.replaceButton.Location = new System.Drawing.Point(338, 370);
            this.replaceButton.Name = "replaceButton";
            this.replaceButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.replaceButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.replaceButton.ShowInnerBorder = false;
            this.replaceButton.Size = new System.Drawing.Size(85, 30);
            this.replaceButton.TabIndex = 7;
            this.replaceButton.Text = "Replace";
            this.replaceButton.Click += new System.EventHandler(this.replaceButton_Click);
            // 
            // skipButton
            // 
            this.skipButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.skipButton.Font = new System.Drawing.Font("Arial", 9F);
            this.skipButton.Location = new System.Drawing.Point(429, 370);
            this.skipButton.Name = "skipButton";
            this.skipButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.skipButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.skipButton.ShowInnerBorder = false;
            this.skipButton.Size = new System.Drawing.Size(85, 30);
            this.skipButton.TabIndex = 8;
            this.skipButton.Text = "Skip";
            this.skipButton.Click += new System.EventHandler(this.skipButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(520, 370);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // frmDuplicateDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(620, 412);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.skipButton);
            this.Controls.Add(this.replaceButton);
            this.Controls.Add(this.applyToCurrentTableCheckBox);
            this.Controls.Add(this.applyToAllCheckBox);
            this.Controls.Add(this.newEntryTextBox);
            this.Controls.Add(this.existingEntryTextBox);
            this.Controls.Add(this.newLabel);
            this.Controls.Add(this.existingLabel);
            this.Controls.Add(this.descriptionLabel);
            this.Name = "frmDuplicateDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Duplicate Entry";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Controls.SetChildIndex(this.descriptionLabel, 0);
            this.Controls.SetChildIndex(this.existingLabel, 0);
            this.Controls.SetChildIndex(this.newLabel, 0);
            this.Controls.SetChildIndex(this.existingEntryTextBox, 0);
            this.Controls.SetChildIndex(this.newEntryTextBox, 0);
            this.Controls.SetChildIndex(this.applyToAllCheckBox, 0);
            this.Controls.SetChildIndex(this.applyToCurrentTableCheckBox, 0);
            this.Controls.SetChildIndex(this.replaceButton, 0);
            this.Controls.SetChildIndex(this.skipButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

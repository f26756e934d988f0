using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Edits the session metadata (Session.metadataEntries) that is saved in the
    /// &lt;session_metadata&gt; section of the session file: library name, version, description
    /// and notes, auto-merge files and TSI active states after merge. OK replaces the entries and
    /// marks the session modified when anything changed; Cancel leaves them as they were.
    /// </summary>
    public class frmSessionProperties : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label sessionLabel;
        private Label sessionFileLabel;
        private DataGridView propertiesGridView;
        private DataGridViewComboBoxColumn fieldNameColumn;
        private DataGridViewTextBoxColumn valueColumn;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;

        public frmSessionProperties()
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;

            sessionFileLabel.Text = Session.Filename;

            foreach (SessionMetadataEntry entry in Session.metadataEntries)
            {
                // A field name unknown to this version is still shown and kept.
                if (!String.IsNullOrEmpty(entry.FieldName) && !fieldNameColumn.Items.Contains(entry.FieldName))
                    fieldNameColumn.Items.Add(entry.FieldName);
                propertiesGridView.Rows.Add(entry.FieldName, entry.Value);
            }
        }

        private void propertiesGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // A value not in the property list is left as typed rather than raising the default
            // error dialog.
            e.ThrowException = false;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            propertiesGridView.EndEdit();

            List<SessionMetadataEntry> entries = new List<SessionMetadataEntry>();
            foreach (DataGridViewRow row in propertiesGridView.Rows)
            {
                if (row.IsNewRow)
                    continue;

                string fieldName = Convert.ToString(row.Cells[fieldNameColumn.Index].Value);
                string value = Convert.ToString(row.Cells[valueColumn.Index].Value);

                // Rows without a property or a value are not saved, so they are dropped here.
                if (String.IsNullOrEmpty(fieldName) || String.IsNullOrEmpty(value))
                    continue;

                entries.Add(new SessionMetadataEntry(fieldName, value));
            }

            bool changed = entries.Count != Session.metadataEntries.Count;
            for (int i = 0; !changed && i < entries.Count; i++)
            {
                changed = entries[i].FieldName != Session.metadataEntries[i].FieldName
                       || entries[i].Value != Session.metadataEntries[i].Value;
            }

            if (changed)
            {
                Session.metadataEntries.Clear();
                foreach (SessionMetadataEntry entry in entries)
                {
                    Session.metadataEntries.Add(entry);
                }

                // The TSI active states applied after a merge are kept in their own list as well,
                // so it follows the edited entries.
                string activeMergeName = Session.GetPropertyName(Session.SessionPropertyType.ACTIVE_TSI_MERGE);
                Session.tsiActiveEntryAfterMerge.Clear();
                foreach (SessionMetadataEntry entry in entries)
                {
                    if (entry.FieldName == activeMergeName)
                    {
                        TSIActiveMergeEntry activeEntry = TSIActiveMergeEntry.ToActiveMergeEntryFromMetadataString(entry.Value);
                        if (activeEntry != null)
                            Session.tsiActiveEntryAfterMerge.Add(activeEntry);
                    }
                }

                frmTallySystem.SetModifiedSession(true);
            }

            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            propertiesGridView.CancelEdit();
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
            System.Windows.Forms.DataGridViewCellStyle cellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle headerStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.sessionLabel = new System.Windows.Forms.Label();
            this.sessionFileLabel = new System.Windows.Forms.Label();
            this.propertiesGridView = new System.Windows.Forms.DataGridView();
            this.fieldNameColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            ((System.ComponentModel.ISupportInitialize)(this.propertiesGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // sessionLabel
            // 
            this.sessionLabel.AutoSize = true;
            this.sessionLabel.BackColor = System.Drawing.Color.Transparent;
            this.sessionLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.sessionLabel.ForeColor = System.Drawing.Color.White;
            this.sessionLabel.Location = new System.Drawing.Point(15, 44);
            this.sessionLabel.Name = "sessionLabel";
            this.sessionLabel.Size = new System.Drawing.Size(54, 15);
            this.sessionLabel.TabIndex = 0;
            this.sessionLabel.Text = "Session:";
            // 
            // sessionFileLabel
            // 
            this.sessionFileLabel.AutoEllipsis = true;
            this.sessionFileLabel.BackColor = System.Drawing.Color.Transparent;
            this.sessionFileLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.sessionFileLabel.ForeColor = System.Drawing.Color.White;
            this.sessionFileLabel.Location = new System.Drawing.Point(75, 44);
            this.sessionFileLabel.Name = "sessionFileLabel";
            this.sessionFileLabel.Size = new System.Drawing.Size(510, 15);
            this.sessionFileLabel.TabIndex = 1;
            // 
            // fieldNameColumn
            // 
            this.fieldNameColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.fieldNameColumn.HeaderText = "Property";
            this.fieldNameColumn.Name = "fieldNameColumn";
            this.fieldNameColumn.Width = 160;
            // Filled before the column joins the grid: Mono's grid fails to add combo items after.
            foreach (string propertyName in Session.GetSessionPropertyList())
            {
                this.fieldNameColumn.Items.Add(propertyName);
            }
            // 
            // valueColumn
            // 
            this.valueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.valueColumn.HeaderText = "Value";
            this.valueColumn.Name = "valueColumn";
            // 
            // propertiesGridView
            // 
            cellStyle.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            cellStyle.Font = new System.Drawing.Font("Arial", 9F);
            cellStyle.ForeColor = System.Drawing.Color.White;
            cellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(67, 74, 86);
            cellStyle.SelectionForeColor = System.Drawing.Color.White;
            cellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            headerStyle.BackColor = System.Drawing.Color.FromArgb(55, 55, 70);
            headerStyle.Font = new System.Drawing.Font("Arial", 9F);
            headerStyle.ForeColor = System.Drawing.Color.White;
            this.propertiesGridView.AllowUserToResizeRows = false;
            this.propertiesGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.propertiesGridView.BackgroundColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.propertiesGridView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.propertiesGridView.ColumnHeadersDefaultCellStyle = headerStyle;
            this.propertiesGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.propertiesGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.fieldNameColumn,
            this.valueColumn});
            this.propertiesGridView.DefaultCellStyle = cellStyle;
            this.propertiesGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.propertiesGridView.EnableHeadersVisualStyles = false;
            this.propertiesGridView.GridColor = System.Drawing.Color.Gray;
            this.propertiesGridView.Location = new System.Drawing.Point(15, 68);
            this.propertiesGridView.Name = "propertiesGridView";
            this.propertiesGridView.RowHeadersWidth = 24;
            this.propertiesGridView.Size = new System.Drawing.Size(570, 250);
            this.propertiesGridView.TabIndex = 2;
            this.propertiesGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.propertiesGridView_DataError);
            // 
            // OKButton
            // 
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(409, 330);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 3;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(500, 330);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // frmSessionProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.ClientSize = new System.Drawing.Size(600, 372);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.propertiesGridView);
            this.Controls.Add(this.sessionFileLabel);
            this.Controls.Add(this.sessionLabel);
            this.Name = "frmSessionProperties";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Session Properties";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Controls.SetChildIndex(this.sessionLabel, 0);
            this.Controls.SetChildIndex(this.sessionFileLabel, 0);
            this.Controls.SetChildIndex(this.propertiesGridView, 0);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            ((System.ComponentModel.ISupportInitialize)(this.propertiesGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Edits the level names of a router: rename, add, delete and reorder. A renamed level keeps
    /// its LevelNode, whose Name is changed, so the node reports IsRename with the OldName and
    /// the caller can carry the rename into resource devices and columns. New levels get new
    /// nodes and deleted levels are left out. LevelList is the edited list after OK and the list
    /// given to the constructor otherwise; the caller's list is not changed before OK.
    /// </summary>
    public class frmLevelEdit : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label commentLabel;
        private DataGridView levelGridView;
        private DataGridViewTextBoxColumn levelNameColumn;
        private Glass.GlassButton moveUpButton;
        private Glass.GlassButton moveDownButton;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;

        private List<LevelNode> _levelList;

        public frmLevelEdit(List<LevelNode> levelList)
        {
            InitializeComponent();

            this.ShowMaximizeBox = false;
            this.ShowMinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            _levelList = levelList ?? new List<LevelNode>();

            foreach (LevelNode node in _levelList)
            {
                int rowIndex = levelGridView.Rows.Add(node.Name);
                levelGridView.Rows[rowIndex].Tag = node;
            }
        }

        public List<LevelNode> LevelList
        {
            get { return _levelList; }
        }

        private static string CellText(DataGridViewRow row)
        {
            object value = row.Cells[0].Value;
            return value == null ? String.Empty : value.ToString().Trim();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            levelGridView.EndEdit();

            List<string> names = new List<string>();
            List<LevelNode> nodes = new List<LevelNode>();

            foreach (DataGridViewRow row in levelGridView.Rows)
            {
                if (row.IsNewRow)
                    continue;

                string name = CellText(row);
                if (name.Length == 0)
                {
                    // An emptied row is a deleted level.
                    continue;
                }
                // The levels are stored as one comma-separated string.
                if (name.Contains(","))
                {
                    MessageBox.Show("The level name \"" + name + "\" cannot contain a comma.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (names.Contains(name))
                {
                    MessageBox.Show("The level name \"" + name + "\" is used more than once.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                names.Add(name);
                nodes.Add(row.Tag as LevelNode);
            }

            List<LevelNode> result = new List<LevelNode>();
            for (int i = 0; i < names.Count; i++)
            {
                if (nodes[i] != null)
                {
                    if (nodes[i].Name != names[i])
                        nodes[i].Name = names[i];
                    result.Add(nodes[i]);
                }
                else
                {
                    result.Add(new LevelNode(names[i]));
                }
            }

            _levelList = result;
            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void MoveCurrentRow(int offset)
        {
            // For Mono: a row header click selects the row but leaves the current cell on the old row (.NET
            // moves it to the row), so the old row was moved.
            if (levelGridView.SelectedRows.Count == 1) levelGridView.CurrentCell = levelGridView.SelectedRows[0].Cells[0];
            if (levelGridView.CurrentRow == null)
                return;

            levelGridView.EndEdit();

            int index = levelGridView.CurrentRow.Index;
            int target = index + offset;
            if (levelGridView.CurrentRow.IsNewRow || target < 0 || target >= levelGridView.Rows.Count || levelGridView.Rows[target].IsNewRow)
                return;

            DataGridViewRow row = levelGridView.Rows[index];
            levelGridView.Rows.RemoveAt(index);
            levelGridView.Rows.Insert(target, row);
            levelGridView.CurrentCell = levelGridView.Rows[target].Cells[0];
        }

        private void moveUpButton_Click(object sender, EventArgs e)
        {
            MoveCurrentRow(-1);
        }

        private void moveDownButton_Click(object sender, EventArgs e)
        {
            MoveCurrentRow(1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private static void SetButtonStyle(Glass.GlassButton button, string name, string text, int x, int y, int tabIndex)
        {
            button.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            button.Font = new System.Drawing.Font("Arial", 9F);
            button.Location = new System.Drawing.Point(x, y);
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
            System.Windows.Forms.DataGridViewCellStyle cellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.commentLabel = new System.Windows.Forms.Label();
            this.levelGridView = new System.Windows.Forms.DataGridView();
            this.levelNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.moveUpButton = new Glass.GlassButton();
            this.moveDownButton = new Glass.GlassButton();
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            ((System.ComponentModel.ISupportInitialize)(this.levelGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // commentLabel
            // 
            this.commentLabel.BackColor = System.Drawing.Color.Transparent;
            this.commentLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.commentLabel.ForeColor = System.Drawing.Color.White;
            this.commentLabel.Location = new System.Drawing.Point(12, 42);
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.Size = new System.Drawing.Size(340, 32);
            this.commentLabel.TabIndex = 10;
            this.commentLabel.Text = "Edit a name to rename a level, type in the last row to add one, clear a name or press Delete to remove one.";
            // 
            // levelNameColumn
            // 
            this.levelNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.levelNameColumn.HeaderText = "Level";
            this.levelNameColumn.Name = "levelNameColumn";
            this.levelNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // levelGridView
            // 
            cellStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            cellStyle.Font = new System.Drawing.Font("Arial", 9F);
            cellStyle.ForeColor = System.Drawing.Color.White;
            cellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(67, 74, 86);
            cellStyle.SelectionForeColor = System.Drawing.Color.White;
            this.levelGridView.AllowUserToAddRows = true;
            this.levelGridView.AllowUserToDeleteRows = true;
            this.levelGridView.AllowUserToResizeRows = false;
            this.levelGridView.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.levelGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.levelGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.levelNameColumn });
            this.levelGridView.DefaultCellStyle = cellStyle;
            this.levelGridView.EnableHeadersVisualStyles = false;
            this.levelGridView.Location = new System.Drawing.Point(15, 80);
            this.levelGridView.MultiSelect = false;
            this.levelGridView.Name = "levelGridView";
            this.levelGridView.RowHeadersWidth = 24;
            this.levelGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.levelGridView.Size = new System.Drawing.Size(246, 220);
            this.levelGridView.TabIndex = 0;
            // 
            // buttons
            // 
            SetButtonStyle(this.moveUpButton, "moveUpButton", "Move Up", 270, 80, 1);
            this.moveUpButton.Click += new System.EventHandler(this.moveUpButton_Click);
            SetButtonStyle(this.moveDownButton, "moveDownButton", "Move Down", 270, 116, 2);
            this.moveDownButton.Click += new System.EventHandler(this.moveDownButton_Click);
            SetButtonStyle(this.OKButton, "OKButton", "OK", 90, 315, 3);
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            SetButtonStyle(this.cancelButton, "cancelButton", "Cancel", 181, 315, 4);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // frmLevelEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(367, 357);
            this.Controls.Add(this.commentLabel);
            this.Controls.Add(this.levelGridView);
            this.Controls.Add(this.moveUpButton);
            this.Controls.Add(this.moveDownButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "frmLevelEdit";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Router Levels";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            ((System.ComponentModel.ISupportInitialize)(this.levelGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

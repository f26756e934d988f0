using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Lets the operator check TSIs out of a given list. With MultiCheck false only one TSI can be
    /// checked at a time. After an OK, GetSelectedTSIList returns the checked systems in list
    /// order.
    /// </summary>
    public class frmTSISelection : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label descriptionLabel;
        private ListView tsiListView;
        private ColumnHeader idColumn;
        private ColumnHeader ipColumn;
        private ColumnHeader nameColumn;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;

        private List<TSISystem> _tsiList;
        private bool _multiCheck = true;

        public frmTSISelection(List<TSISystem> tsiList)
        {
            InitializeComponent();

            this.ShowMaximizeBox = false;
            this.ShowMinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            _tsiList = tsiList ?? new List<TSISystem>();

            tsiListView.BeginUpdate();
            foreach (TSISystem tsi in _tsiList)
            {
                ListViewItem item = new ListViewItem(tsi.InterfaceNumber ?? String.Empty);
                item.SubItems.Add(tsi.IPAddress ?? String.Empty);
                item.SubItems.Add(tsi.Name ?? String.Empty);
                item.Tag = tsi;
                tsiListView.Items.Add(item);
            }
            tsiListView.EndUpdate();
        }

        /// <summary>
        /// Text shown above the list.
        /// </summary>
        public string Description
        {
            get { return descriptionLabel.Text; }
            set { descriptionLabel.Text = value; }
        }

        /// <summary>
        /// True allows several TSIs to be checked; false keeps at most one checked.
        /// </summary>
        public bool MultiCheck
        {
            get { return _multiCheck; }
            set
            {
                _multiCheck = value;
                if (!_multiCheck)
                {
                    // Keeps only the first checked item when switching to single selection.
                    bool found = false;
                    foreach (ListViewItem item in tsiListView.Items)
                    {
                        if (item.Checked)
                        {
                            if (found)
                                item.Checked = false;
                            found = true;
                        }
                    }
                }
            }
        }

        public List<TSISystem> GetSelectedTSIList()
        {
            List<TSISystem> selected = new List<TSISystem>();
            foreach (ListViewItem item in tsiListView.Items)
            {
                if (item.Checked)
                    selected.Add((TSISystem)item.Tag);
            }
            return selected;
        }

        private void tsiListView_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!_multiCheck && e.NewValue == CheckState.Checked)
            {
                foreach (ListViewItem item in tsiListView.Items)
                {
                    if (item.Index != e.Index && item.Checked)
                        item.Checked = false;
                }
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.tsiListView = new System.Windows.Forms.ListView();
            this.idColumn = new System.Windows.Forms.ColumnHeader();
            this.ipColumn = new System.Windows.Forms.ColumnHeader();
            this.nameColumn = new System.Windows.Forms.ColumnHeader();
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.BackColor = System.Drawing.Color.Transparent;
            this.descriptionLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.descriptionLabel.ForeColor = System.Drawing.Color.White;
            this.descriptionLabel.Location = new System.Drawing.Point(12, 42);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(396, 40);
            this.descriptionLabel.TabIndex = 5;
            this.descriptionLabel.Text = "Select TSIs:";
            // 
            // idColumn
            // 
            this.idColumn.Text = "ID";
            this.idColumn.Width = 50;
            // 
            // ipColumn
            // 
            this.ipColumn.Text = "IP Address";
            this.ipColumn.Width = 120;
            // 
            // nameColumn
            // 
            this.nameColumn.Text = "Name";
            this.nameColumn.Width = 200;
            // 
            // tsiListView
            // 
            this.tsiListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tsiListView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.tsiListView.CheckBoxes = true;
            this.tsiListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.idColumn, this.ipColumn, this.nameColumn });
            this.tsiListView.Font = new System.Drawing.Font("Arial", 9F);
            this.tsiListView.ForeColor = System.Drawing.Color.White;
            this.tsiListView.FullRowSelect = true;
            this.tsiListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.tsiListView.HideSelection = false;
            this.tsiListView.Location = new System.Drawing.Point(15, 86);
            this.tsiListView.MultiSelect = false;
            this.tsiListView.Name = "tsiListView";
            this.tsiListView.Size = new System.Drawing.Size(393, 210);
            this.tsiListView.TabIndex = 0;
            this.tsiListView.UseCompatibleStateImageBehavior = false;
            this.tsiListView.View = System.Windows.Forms.View.Details;
            this.tsiListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.tsiListView_ItemCheck);
            // 
            // OKButton
            // 
            this.OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(121, 310);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(212, 310);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // frmTSISelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(420, 352);
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.tsiListView);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "frmTSISelection";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select TSIs";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

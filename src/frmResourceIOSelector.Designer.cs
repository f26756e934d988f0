namespace TallyConsoleApplication
{
    partial class frmResourceIOSelector
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            this.ioCloseButton = new System.Windows.Forms.Button();
            this.IOSelectGridView = new ResourceIOGridView(this.components);
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label1 = new System.Windows.Forms.Label();
            this.IOSelectionLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.IOSelectGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // ioCloseButton
            // 
            this.ioCloseButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.ioCloseButton.Location = new System.Drawing.Point(264, 271);
            this.ioCloseButton.Name = "ioCloseButton";
            this.ioCloseButton.Size = new System.Drawing.Size(75, 23);
            this.ioCloseButton.TabIndex = 1;
            this.ioCloseButton.Text = "&Close";
            this.ioCloseButton.UseVisualStyleBackColor = true;
            this.ioCloseButton.Click += new System.EventHandler(this.ioCloseButton_Click);
            // 
            // IOSelectGridView
            // 
            this.IOSelectGridView.AllowUserToAddRows = false;
            this.IOSelectGridView.AllowUserToDeleteRows = false;
            this.IOSelectGridView.AllowUserToResizeColumns = false;
            this.IOSelectGridView.AllowUserToResizeRows = false;
            this.IOSelectGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.IOSelectGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.IOSelectGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.IOSelectGridView.ColumnHeadersVisible = false;
            this.IOSelectGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5,
            this.Column6});
            this.IOSelectGridView.GridColor = System.Drawing.SystemColors.ControlLight;
            this.IOSelectGridView.Location = new System.Drawing.Point(12, 80);
            this.IOSelectGridView.MultiSelect = false;
            this.IOSelectGridView.Name = "IOSelectGridView";
            this.IOSelectGridView.ReadOnly = true;
            this.IOSelectGridView.RowHeadersVisible = false;
            this.IOSelectGridView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.IOSelectGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.IOSelectGridView.Size = new System.Drawing.Size(587, 173);
            this.IOSelectGridView.TabIndex = 0;
            this.IOSelectGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.IOSelectGridView_CellClick);
            this.IOSelectGridView.MouseLeave += new System.EventHandler(this.IOSelectGridView_MouseLeave);
            this.IOSelectGridView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.IOSelectGridView_MouseMove);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.HeaderText = "Column1";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.HeaderText = "Column2";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column3.HeaderText = "Column3";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column4.HeaderText = "Column4";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            // 
            // Column5
            // 
            this.Column5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column5.HeaderText = "Column5";
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            // 
            // Column6
            // 
            this.Column6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column6.HeaderText = "Column6";
            this.Column6.Name = "Column6";
            this.Column6.ReadOnly = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(12, 55);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(159, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Select from the following entries:";
            // 
            // IOSelectionLabel
            // 
            this.IOSelectionLabel.AutoSize = true;
            this.IOSelectionLabel.BackColor = System.Drawing.Color.Transparent;
            this.IOSelectionLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.IOSelectionLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.IOSelectionLabel.Location = new System.Drawing.Point(12, 36);
            this.IOSelectionLabel.Name = "IOSelectionLabel";
            this.IOSelectionLabel.Size = new System.Drawing.Size(123, 16);
            this.IOSelectionLabel.TabIndex = 3;
            this.IOSelectionLabel.Text = "INPUTS / OUTPUTS";
            // 
            // frmResourceIOSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(611, 306);
            this.Controls.Add(this.ioCloseButton);
            this.Controls.Add(this.IOSelectGridView);
            this.Controls.Add(this.IOSelectionLabel);
            this.Controls.Add(this.label1);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmResourceIOSelector";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "I/O Selection";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmResourceIOSelector_KeyDown);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.IOSelectionLabel, 0);
            this.Controls.SetChildIndex(this.IOSelectGridView, 0);
            this.Controls.SetChildIndex(this.ioCloseButton, 0);
            ((System.ComponentModel.ISupportInitialize)(this.IOSelectGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ResourceIOGridView IOSelectGridView;
        private System.Windows.Forms.Button ioCloseButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label IOSelectionLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
    }
}

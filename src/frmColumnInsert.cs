using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Asks where dynamic columns are inserted (left or right of the selected column) and how
    /// many. The caller preloads ColumnInsertPosition with the last choice and reads it back, with
    /// GetNumberOfColumns, after an OK.
    /// </summary>
    public class frmColumnInsert : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private PictureBox iconBox;
        private Label commentLabel;
        private RadioButton leftRadio;
        private RadioButton rightRadio;
        private Label countLabel;
        private NumericUpDown countNumericBox;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;

        public frmColumnInsert(IconStyle iconStyle)
        {
            InitializeComponent();

            this.ShowMaximizeBox = false;
            this.ShowMinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            Icon icon;
            switch (iconStyle)
            {
                case IconStyle.ERROR:
                    icon = SystemIcons.Error;
                    break;
                case IconStyle.EXCLAMATION:
                    icon = SystemIcons.Exclamation;
                    break;
                case IconStyle.HAND:
                    icon = SystemIcons.Hand;
                    break;
                default:
                    icon = SystemIcons.Asterisk;
                    break;
            }
            this.iconBox.Image = icon.ToBitmap();
        }

        /// <summary>
        /// LEFT or RIGHT of the selected column. Setting NONE selects RIGHT, the main form's
        /// default.
        /// </summary>
        public ColumnInsertPosition ColumnInsertPosition
        {
            get
            {
                return leftRadio.Checked ? ColumnInsertPosition.LEFT : ColumnInsertPosition.RIGHT;
            }
            set
            {
                if (value == ColumnInsertPosition.LEFT)
                    leftRadio.Checked = true;
                else
                    rightRadio.Checked = true;
            }
        }

        public int GetNumberOfColumns()
        {
            return (int)countNumericBox.Value;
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
            this.iconBox = new System.Windows.Forms.PictureBox();
            this.commentLabel = new System.Windows.Forms.Label();
            this.leftRadio = new System.Windows.Forms.RadioButton();
            this.rightRadio = new System.Windows.Forms.RadioButton();
            this.countLabel = new System.Windows.Forms.Label();
            this.countNumericBox = new System.Windows.Forms.NumericUpDown();
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            ((System.ComponentModel.ISupportInitialize)(this.iconBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.countNumericBox)).BeginInit();
            this.SuspendLayout();
            // 
            // iconBox
            // 
            this.iconBox.BackColor = System.Drawing.Color.Transparent;
            this.iconBox.Location = new System.Drawing.Point(18, 48);
            this.iconBox.Name = "iconBox";
            this.iconBox.Size = new System.Drawing.Size(32, 32);
            this.iconBox.TabIndex = 10;
            this.iconBox.TabStop = false;
            // 
            // commentLabel
            // 
            this.commentLabel.AutoSize = true;
            this.commentLabel.BackColor = System.Drawing.Color.Transparent;
            this.commentLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.commentLabel.ForeColor = System.Drawing.Color.White;
            this.commentLabel.Location = new System.Drawing.Point(64, 48);
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.Size = new System.Drawing.Size(220, 15);
            this.commentLabel.TabIndex = 11;
            this.commentLabel.Text = "Insert new columns relative to the selected column:";
            // 
            // leftRadio
            // 
            this.leftRadio.AutoSize = true;
            this.leftRadio.BackColor = System.Drawing.Color.Transparent;
            this.leftRadio.Font = new System.Drawing.Font("Arial", 9F);
            this.leftRadio.ForeColor = System.Drawing.Color.White;
            this.leftRadio.Location = new System.Drawing.Point(67, 74);
            this.leftRadio.Name = "leftRadio";
            this.leftRadio.Size = new System.Drawing.Size(48, 19);
            this.leftRadio.TabIndex = 0;
            this.leftRadio.Text = "Left";
            this.leftRadio.UseVisualStyleBackColor = false;
            // 
            // rightRadio
            // 
            this.rightRadio.AutoSize = true;
            this.rightRadio.BackColor = System.Drawing.Color.Transparent;
            this.rightRadio.Checked = true;
            this.rightRadio.Font = new System.Drawing.Font("Arial", 9F);
            this.rightRadio.ForeColor = System.Drawing.Color.White;
            this.rightRadio.Location = new System.Drawing.Point(140, 74);
            this.rightRadio.Name = "rightRadio";
            this.rightRadio.Size = new System.Drawing.Size(55, 19);
            this.rightRadio.TabIndex = 1;
            this.rightRadio.TabStop = true;
            this.rightRadio.Text = "Right";
            this.rightRadio.UseVisualStyleBackColor = false;
            // 
            // countLabel
            // 
            this.countLabel.AutoSize = true;
            this.countLabel.BackColor = System.Drawing.Color.Transparent;
            this.countLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.countLabel.ForeColor = System.Drawing.Color.White;
            this.countLabel.Location = new System.Drawing.Point(64, 108);
            this.countLabel.Name = "countLabel";
            this.countLabel.Size = new System.Drawing.Size(117, 15);
            this.countLabel.TabIndex = 12;
            this.countLabel.Text = "Number of columns:";
            // 
            // countNumericBox
            // 
            this.countNumericBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.countNumericBox.Font = new System.Drawing.Font("Arial", 9F);
            this.countNumericBox.ForeColor = System.Drawing.Color.White;
            this.countNumericBox.Location = new System.Drawing.Point(190, 105);
            this.countNumericBox.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.countNumericBox.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.countNumericBox.Name = "countNumericBox";
            this.countNumericBox.Size = new System.Drawing.Size(60, 21);
            this.countNumericBox.TabIndex = 2;
            this.countNumericBox.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // OKButton
            // 
            this.OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(95, 145);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 3;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(186, 145);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // frmColumnInsert
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(366, 187);
            this.Controls.Add(this.iconBox);
            this.Controls.Add(this.commentLabel);
            this.Controls.Add(this.leftRadio);
            this.Controls.Add(this.rightRadio);
            this.Controls.Add(this.countLabel);
            this.Controls.Add(this.countNumericBox);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "frmColumnInsert";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert Columns";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            ((System.ComponentModel.ISupportInitialize)(this.iconBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.countNumericBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Asks for a TSI credential. The caller fills TSIPw_Prompt_label and reads
    /// TSIPw_Entry_textBox. The result tells the caller what to do next: Yes = use the typed
    /// password, No = load a credential export file instead, Cancel = no credential (the caller
    /// then treats the TSI as offline).
    /// </summary>
    public class Password_Dialog : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        public Label TSIPw_Prompt_label;
        public TextBox TSIPw_Entry_textBox;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton fileButton;
        private Glass.GlassButton cancelButton;

        public Password_Dialog()
        {
            InitializeComponent();

            this.ShowMaximizeBox = false;
            this.ShowMinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Yes;
        }

        private void fileButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.No;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void TSIPw_Entry_textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return accepts the password exactly as the OK button does.
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
                this.DialogResult = DialogResult.Yes;
            }
        }

        private void Password_Dialog_Shown(object sender, EventArgs e)
        {
            TSIPw_Entry_textBox.Focus();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            // The prompt carries the TSI name and address, so the form widens to fit it.
            if (!pe.ClipRectangle.IsEmpty && !String.IsNullOrEmpty(TSIPw_Prompt_label.Text))
            {
                int width = Utils.MeasureDisplayStringWidth(pe.Graphics, TSIPw_Prompt_label.Text, TSIPw_Prompt_label.Font);
                if (width > (this.Width - 2 * TSIPw_Prompt_label.Left))
                {
                    this.Width = width + 2 * TSIPw_Prompt_label.Left;
                }
            }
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
            this.TSIPw_Prompt_label = new System.Windows.Forms.Label();
            this.TSIPw_Entry_textBox = new System.Windows.Forms.TextBox();
            this.OKButton = new Glass.GlassButton();
            this.fileButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // TSIPw_Prompt_label
            // 
            this.TSIPw_Prompt_label.AutoSize = true;
            this.TSIPw_Prompt_label.BackColor = System.Drawing.Color.Transparent;
            this.TSIPw_Prompt_label.Font = new System.Drawing.Font("Arial", 9F);
            this.TSIPw_Prompt_label.ForeColor = System.Drawing.Color.White;
            this.TSIPw_Prompt_label.Location = new System.Drawing.Point(12, 46);
            this.TSIPw_Prompt_label.Name = "TSIPw_Prompt_label";
            this.TSIPw_Prompt_label.Size = new System.Drawing.Size(95, 15);
            this.TSIPw_Prompt_label.TabIndex = 5;
            this.TSIPw_Prompt_label.Text = "Enter password";
            // 
            // TSIPw_Entry_textBox
            // 
            this.TSIPw_Entry_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.TSIPw_Entry_textBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.TSIPw_Entry_textBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TSIPw_Entry_textBox.Font = new System.Drawing.Font("Arial", 9F);
            this.TSIPw_Entry_textBox.ForeColor = System.Drawing.Color.White;
            this.TSIPw_Entry_textBox.Location = new System.Drawing.Point(15, 74);
            this.TSIPw_Entry_textBox.Name = "TSIPw_Entry_textBox";
            this.TSIPw_Entry_textBox.Size = new System.Drawing.Size(416, 21);
            this.TSIPw_Entry_textBox.TabIndex = 0;
            this.TSIPw_Entry_textBox.UseSystemPasswordChar = true;
            this.TSIPw_Entry_textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TSIPw_Entry_textBox_KeyDown);
            // 
            // OKButton
            // 
            this.OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(62, 115);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // fileButton
            // 
            this.fileButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.fileButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.fileButton.Font = new System.Drawing.Font("Arial", 9F);
            this.fileButton.Location = new System.Drawing.Point(153, 115);
            this.fileButton.Name = "fileButton";
            this.fileButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.fileButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.fileButton.ShowInnerBorder = false;
            this.fileButton.Size = new System.Drawing.Size(140, 30);
            this.fileButton.TabIndex = 2;
            this.fileButton.Text = "Credential File...";
            this.fileButton.Click += new System.EventHandler(this.fileButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(299, 115);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // Password_Dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(443, 157);
            this.Controls.Add(this.TSIPw_Prompt_label);
            this.Controls.Add(this.TSIPw_Entry_textBox);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.fileButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "Password_Dialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TSI Credential";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Shown += new System.EventHandler(this.Password_Dialog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * A dialog for choosing a display unit section number between 1 and a maximum that defaults to 4.
 * The caller may set that maximum with SetMaxSection, then reads the choice with
 * GetSelectedSection after an OK result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication {
    public class frmDisplaySectionSelect : ShadedForm {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown sectionNumeric;
        private Glass.GlassButton applySectionButton;
        private Glass.GlassButton applySectionCancel;

        public frmDisplaySectionSelect() {
            InitializeComponent();
        }

        private void applySectionButton_Click(object sender, EventArgs e) {
            // The result lets a ShowDialog caller tell OK from Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void applySectionCancel_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// This replaces the designer's maximum of 4, and the control keeps its value inside the
        /// new range.
        /// </summary>
        public void SetMaxSection(int max) {
            sectionNumeric.Maximum = max;
        }

        public int GetSelectedSection() {
            // The cast drops any fraction, but the value is always whole here.
            return (int)sectionNumeric.Value;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            label1 = new System.Windows.Forms.Label();
            sectionNumeric = new System.Windows.Forms.NumericUpDown();
            applySectionButton = new Glass.GlassButton();
            applySectionCancel = new Glass.GlassButton();
            ((System.ComponentModel.ISupportInitialize)(sectionNumeric)).BeginInit();
            SuspendLayout();
            // label1
            label1.AutoSize = true;
            label1.BackColor = Color.Transparent;
            label1.Font = new Font("Arial", 9F);
            label1.ForeColor = Color.White;
            label1.Location = new Point(21, 47);
            label1.Name = "label1";
            label1.Size = new Size(234, 15);
            label1.TabIndex = 0;
            label1.Text = "Apply expression to display unit section #:";
            // sectionNumeric
            sectionNumeric.BackColor = Color.FromArgb(34, 34, 34);
            sectionNumeric.BorderStyle = BorderStyle.FixedSingle;
            sectionNumeric.Font = new Font("Arial", 9F);
            sectionNumeric.ForeColor = Color.White;
            sectionNumeric.Location = new Point(257, 46);
            sectionNumeric.Maximum = new decimal(new int[] { 4, 0, 0, 0 });
            sectionNumeric.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            sectionNumeric.Name = "sectionNumeric";
            sectionNumeric.Size = new Size(49, 21);
            sectionNumeric.TabIndex = 1;
            sectionNumeric.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // applySectionButton
            applySectionButton.BackColor = Color.FromArgb(33, 37, 41);
            applySectionButton.Font = new Font("Arial", 9F);
            applySectionButton.Location = new Point(84, 96);
            applySectionButton.Name = "applySectionButton";
            applySectionButton.OuterBorderColor = Color.Gray;
            applySectionButton.ShineColor = Color.FromArgb(33, 37, 41);
            applySectionButton.ShowInnerBorder = false;
            applySectionButton.Size = new Size(80, 30);
            applySectionButton.TabIndex = 2;
            applySectionButton.Text = "OK";
            applySectionButton.Click += new EventHandler(applySectionButton_Click);
            // applySectionCancel
            applySectionCancel.BackColor = Color.FromArgb(33, 37, 41);
            applySectionCancel.Font = new Font("Arial", 9F);
            applySectionCancel.Location = new Point(170, 96);
            applySectionCancel.Name = "applySectionCancel";
            applySectionCancel.OuterBorderColor = Color.Gray;
            applySectionCancel.ShineColor = Color.FromArgb(33, 37, 41);
            applySectionCancel.ShowInnerBorder = false;
            applySectionCancel.Size = new Size(80, 30);
            applySectionCancel.TabIndex = 3;
            applySectionCancel.Text = "Cancel";
            applySectionCancel.Click += new EventHandler(applySectionCancel_Click);
            // frmDisplaySectionSelect
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackGradientColorBegin = Color.FromArgb(33, 37, 41);
            BackGradientColorEnd = Color.FromArgb(33, 37, 41);
            ClientSize = new Size(330, 138);
            Controls.Add(applySectionCancel);
            Controls.Add(applySectionButton);
            Controls.Add(sectionNumeric);
            Controls.Add(label1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmDisplaySectionSelect";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Display Section";
            TitleColor = Color.White;
            TitleGradientColorBegin = Color.FromArgb(67, 74, 86);
            TitleGradientColorEnd = Color.FromArgb(67, 74, 86);
            Controls.SetChildIndex(label1, 0);
            Controls.SetChildIndex(sectionNumeric, 0);
            Controls.SetChildIndex(applySectionButton, 0);
            Controls.SetChildIndex(applySectionCancel, 0);
            ((System.ComponentModel.ISupportInitialize)(sectionNumeric)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

/*
 * Modal prompt with a caption, a message label, an optional italic note, a single-line text box,
 * and OK and Cancel buttons. Each Show overload fills those controls and blocks in ShowDialog. The
 * OK, Cancel and Enter handlers set DialogResult, hand focus back to the main form and hide the
 * dialog. Show then returns the typed text, or the default it was given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class InputBox : ShadedForm
    {
        private System.ComponentModel.IContainer components;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;
        private TextBox inputContents;
        private Label commentLabel;
        private Label NoteLbl;

        public InputBox()
        {
            InitializeComponent();

            MaximizeBox = false;
            MinimizeBox = false;
        }

        /// <summary>
        /// Any result other than OK returns defaultContents unchanged, so a caller can't tell a
        /// cancel from an accepted unchanged value. The note label is cleared so neither its
        /// designer placeholder nor an earlier note stays visible.
        /// </summary>
        public string Show(string caption, string text, string defaultContents)
        {
            this.Text = caption;
            commentLabel.Text = text;
            inputContents.Text = defaultContents;
            NoteLbl.Text = String.Empty;
            if (this.ShowDialog() == DialogResult.OK)
                return inputContents.Text;
            else
                return defaultContents;
        }

        /// <summary>
        /// Same as the three-argument overload, but also fills the italic note shown below the text
        /// box.
        /// </summary>
        public string Show(string caption, string text, string note, string defaultContents)
        {
            this.Text = caption;
            commentLabel.Text = text;
            inputContents.Text = defaultContents;
            NoteLbl.Text = note;
            if (this.ShowDialog() == DialogResult.OK)
                return inputContents.Text;
            else
                return defaultContents;
        }

        /// <summary>
        /// Passing windowOwner lets StartPosition CenterParent center the dialog over that window;
        /// otherwise it behaves like the first overload.
        /// </summary>
        public string Show(IWin32Window windowOwner, string caption, string text, string defaultContents)
        {
            this.Text = caption;
            commentLabel.Text = text;
            inputContents.Text = defaultContents;
            NoteLbl.Text = String.Empty;
            if (this.ShowDialog(windowOwner) == DialogResult.OK)
                return inputContents.Text;
            else
                return defaultContents;
        }

        /// <summary>
        /// OK has the lowest TabIndex and would otherwise get focus, so focus moves to the text box
        /// and typing goes straight into the field.
        /// </summary>
        private void InputBox_Shown(object sender, EventArgs e)
        {
            inputContents.Focus();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult is what makes ShowDialog return OK to Show.
            DialogResult = DialogResult.OK;
            frmTallySystem.mainFormControl.BringIntoFocus();
            this.Hide();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Escape also ends up here, because the form's CancelButton is this button.
            DialogResult = DialogResult.Cancel;
            frmTallySystem.mainFormControl.BringIntoFocus();
            this.Hide();
        }

        /// <summary>
        /// The form sets no AcceptButton, so Enter is caught here and treated like OK; other keys
        /// go on to the text box.
        /// </summary>
        private void inputContents_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                DialogResult = DialogResult.OK;
                frmTallySystem.mainFormControl.BringIntoFocus();
                this.Hide();
            }
        }

        /// <summary>
        /// Widens the form when the message is wider than the room right of the label's left edge,
        /// and never shrinks it. With Left 12, Width 450 and text measuring 500, 500 &gt; 438, so
        /// Width becomes 512.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            if (!pe.ClipRectangle.IsEmpty && !String.IsNullOrEmpty(commentLabel.Text))
            {
                int width = Utils.MeasureDisplayStringWidth(pe.Graphics, commentLabel.Text, commentLabel.Font);
                if (width > (this.Width - commentLabel.Left))
                {
                    this.Width = width + commentLabel.Left;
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
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            this.inputContents = new System.Windows.Forms.TextBox();
            this.commentLabel = new System.Windows.Forms.Label();
            this.NoteLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(135, 141);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 0;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(226, 141);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // inputContents
            // 
            this.inputContents.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.inputContents.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.inputContents.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.inputContents.Font = new System.Drawing.Font("Arial", 9F);
            this.inputContents.ForeColor = System.Drawing.Color.White;
            this.inputContents.Location = new System.Drawing.Point(15, 78);
            this.inputContents.Name = "inputContents";
            this.inputContents.Size = new System.Drawing.Size(416, 21);
            this.inputContents.TabIndex = 2;
            this.inputContents.KeyDown += new System.Windows.Forms.KeyEventHandler(this.inputContents_KeyDown);
            // 
            // commentLabel
            // 
            this.commentLabel.AutoSize = true;
            this.commentLabel.BackColor = System.Drawing.Color.Transparent;
            this.commentLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.commentLabel.ForeColor = System.Drawing.Color.White;
            this.commentLabel.Location = new System.Drawing.Point(12, 46);
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.Size = new System.Drawing.Size(115, 15);
            this.commentLabel.TabIndex = 6;
            this.commentLabel.Text = "Input Box Comment";
            // 
            // NoteLbl
            // 
            this.NoteLbl.AutoSize = true;
            this.NoteLbl.BackColor = System.Drawing.Color.Transparent;
            this.NoteLbl.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Italic);
            this.NoteLbl.ForeColor = System.Drawing.Color.White;
            this.NoteLbl.Location = new System.Drawing.Point(12, 114);
            this.NoteLbl.Name = "NoteLbl";
            this.NoteLbl.Size = new System.Drawing.Size(103, 14);
            this.NoteLbl.TabIndex = 24;
            this.NoteLbl.Text = "Input Box Comment";
            // 
            // InputBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(443, 183);
            this.ControlBox = false;
            this.Controls.Add(this.NoteLbl);
            this.Controls.Add(this.commentLabel);
            this.Controls.Add(this.inputContents);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Name = "InputBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Shown += new System.EventHandler(this.InputBox_Shown);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.Controls.SetChildIndex(this.inputContents, 0);
            this.Controls.SetChildIndex(this.commentLabel, 0);
            this.Controls.SetChildIndex(this.NoteLbl, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}

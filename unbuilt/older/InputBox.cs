/*
 * A modal text prompt. Each Show overload fills the caption, the prompt label, the default text
 * and an optional note, then blocks in ShowDialog. It returns the typed text only when the result
 * is OK. The OK button and the Return key accept, and the Cancel button rejects. Each of these
 * sets DialogResult, asks the main form to bring itself into focus and hides the box. OnPaint
 * widens the window whenever the prompt text would not fit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class InputBox : ShadedForm
    {
        public InputBox()
        {
            InitializeComponent();
            MaximizeBox = false;
            MinimizeBox = false;
        }

        public string Show(string caption, string text, string defaultContents)
        {
            Text = caption;
            commentLabel.Text = text;
            inputContents.Text = defaultContents;
            // Clears the note so text left by an earlier four-argument call on the same instance
            // does not linger.
            NoteLbl.Text = string.Empty;
            // Any result other than OK, including closing the window, returns defaultContents. An
            // OK with unchanged text returns the same string, so the caller cannot tell the two
            // apart.
            if (ShowDialog() == DialogResult.OK)
                return inputContents.Text;
            return defaultContents;
        }
        public string Show(string caption, string text, string note, string defaultContents)
        {
            Text = caption;
            commentLabel.Text = text;
            inputContents.Text = defaultContents;
            NoteLbl.Text = note;
            if (ShowDialog() == DialogResult.OK)
                return inputContents.Text;
            return defaultContents;
        }
        /// <summary>
        /// Shows an input box.
        /// </summary>
        /// <param name="windowOwner">Owning window.</param>
        /// <param name="caption">Window caption.</param>
        /// <param name="text">Text shown in window.</param>
        /// <param name="defaultContents">Default contents of the input box.</param>
        /// <returns>The input.  </returns>
        public string Show(IWin32Window windowOwner, string caption, string text, string defaultContents)
        {
            Text = caption;
            commentLabel.Text = text;
            inputContents.Text = defaultContents;
            NoteLbl.Text = string.Empty;

            // Same flow as the other overloads, but the dialog is modal to windowOwner.
            if (ShowDialog(windowOwner) == DialogResult.OK)
                return inputContents.Text;
            return defaultContents;
        }

        private void InputBox_Shown(object sender, EventArgs e)
        {
            // Puts the caret in the text box so the user can type at once.
            inputContents.Focus();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form ends ShowDialog with that value.
            DialogResult = DialogResult.OK;
            frmTallySystem.mainFormControl.BringIntoFocus();
            Hide();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            frmTallySystem.mainFormControl.BringIntoFocus();
            Hide();
        }

        private void inputContents_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return accepts here; every other key reaches the text box as usual.
            if (e.KeyCode == Keys.Return)
            {
                DialogResult = DialogResult.OK;
                frmTallySystem.mainFormControl.BringIntoFocus();
                Hide();
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // Skips painting with an empty clip or an empty prompt. Example: the label's Left is
            // 12, the text measures 500 and Width is 450. Since 500 > 438, Width becomes 512. The
            // window only grows here and never shrinks.
            if ((!pe.ClipRectangle.IsEmpty) && !string.IsNullOrEmpty(commentLabel.Text))
            {
                int w = Utils.MeasureDisplayStringWidth(pe.Graphics, commentLabel.Text, commentLabel.Font);
                if (w > (Width - commentLabel.Left))
                {
                    Width = w + commentLabel.Left;
                }
            }
        }

    }
}

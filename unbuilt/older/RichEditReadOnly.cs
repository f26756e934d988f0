/*
 * A RichTextBox that hides its caret after every window message, by letting the base control
 * handle the message and then calling user32 HideCaret on its handle.
 */
using System;
using System.Windows.Forms;
using TallyConsoleApplication;
using System.Runtime.InteropServices;

namespace TallyConsoleApplication
{
    class RichEditReadOnly : RichTextBox
    {
        [DllImport("user32.dll")]
        private static extern int HideCaret(IntPtr hwnd);

        public RichEditReadOnly() : base() { }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            HideCaret(Handle);
        }
    }
}

using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TallyConsoleApplication
{
    /// <summary>
    /// RichTextBox that keeps its caret hidden.
    /// </summary>
    class RichEditReadOnly : RichTextBox
    {
        [DllImport("user32.dll")]
        static extern int HideCaret(IntPtr hwnd);
            
        public RichEditReadOnly()
        {
        }
        /// <summary>
        /// HideCaret runs after every message, because Windows may show the caret again on focus or
        /// clicks.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // For Mono: there is no user32 to hide the caret with.
            if (Type.GetType("Mono.Runtime") == null)
                HideCaret(this.Handle);
        }
    }
}

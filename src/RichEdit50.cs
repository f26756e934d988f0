using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// RichTextBox backed by the RichEdit 5.0 window class (RICHEDIT50W from msftedit.dll) where
    /// that library exists, so that the RTF it reads and writes matches the newer rich edit
    /// control. Used off-screen to convert expression text to and from RTF. On platforms without
    /// msftedit.dll it is a plain RichTextBox.
    /// </summary>
    public class RichEdit50 : RichTextBox
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        private static IntPtr msftEditModule = IntPtr.Zero;
        private static bool msftEditChecked = false;

        /// <summary>
        /// Loads msftedit.dll once; true when the RICHEDIT50W class is available.
        /// </summary>
        private static bool MsftEditAvailable()
        {
            if (!msftEditChecked)
            {
                msftEditChecked = true;
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    msftEditModule = LoadLibrary("msftedit.dll");
                }
            }
            return msftEditModule != IntPtr.Zero;
        }

        /// <summary>
        /// For Mono: its RTF reader gives the closing \par a line of its own, where the rich edit
        /// control ends the text; that line break is dropped so the text reads back as written.
        /// </summary>
        public new string Rtf
        {
            get { return base.Rtf; }
            set { base.Rtf = value; DropClosingParLine(this); }
        }

        internal static void DropClosingParLine(RichTextBox box)
        {
            if (Type.GetType("Mono.Runtime") != null && box.Text.EndsWith("\n"))
            {
                box.Select(box.TextLength - 1, 1);
                box.SelectedText = "";
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (MsftEditAvailable())
                {
                    cp.ClassName = "RICHEDIT50W";
                }
                return cp;
            }
        }
    }
}

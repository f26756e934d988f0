/*
 * Wraps a KeyEventArgs so that a key press can be passed on as an ordinary EventArgs payload.
 */
using System;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class DoubleBufferPanelEventArgs : EventArgs
    {
        private KeyEventArgs _keyEventArgs;

        public DoubleBufferPanelEventArgs(KeyEventArgs e)
        {
            this._keyEventArgs = e;
        }

        public KeyEventArgs KeyEventArgs
        {
            get
            {
                return _keyEventArgs;
            }
        }
    }
}

/*
 * An EventArgs subclass with no fields, so it carries no data.
 */
using System;

namespace TallyConsoleApplication.Communication
{
    public class DisconnectEventArgs : EventArgs
    {
        public DisconnectEventArgs()
        {
        }
    }
}

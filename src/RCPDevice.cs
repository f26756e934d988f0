/*
 * _CPDevice built by passing 'z' for both reserved codes.
 */
using System.Windows.Forms;

namespace TallyConsoleApplication
{
        public class RCPDevice : _CPDevice
        {
            public RCPDevice()
                : base('z', 'z')
            {

            }
         }
}

using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.Serialization;

using System.Timers;

using StackExchange.Redis;
using System.Threading;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        #region  PortConfig

        /// <summary>
        /// Pink marks the secondary IP text box as invalid, and the normal window colour marks it
        /// as valid. This is safe to call from any thread.
        /// </summary>
        private void portDeviceConfigPanel_SecondaryIP_SetColoursValid(bool valid)
        {
            if (this.InvokeRequired)
            {
                // Marshals the call onto the UI thread with BeginInvoke, so the caller does not
                // wait; the colour change lands later, once the UI thread processes its message
                // queue.
                this.BeginInvoke(new SetColoursValidDelegate(this.portDeviceConfigPanel_SecondaryIP_SetColoursValid), new object[] { valid });
            }
            else
            {
                if (valid == false)
                {
                    this.portIP2.BackColor = Color.Pink;
                }
                else
                {
                    this.portIP2.BackColor = SystemColors.Window;
                }
            }
        }

        /// <summary>
        /// Colours the primary port number box. The primary IP check passes the same result for
        /// both the address and the port, so both boxes turn pink together when either part is bad.
        /// </summary>
        private void portDeviceConfigPanel_PrimaryIPPort_SetColoursValid(bool valid)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SetColoursValidDelegate(this.portDeviceConfigPanel_PrimaryIPPort_SetColoursValid), new object[] { valid });
            }
            else
            {
                if (valid == false)
                {
                    this.portPortNum1.BackColor = Color.Pink;
                }
                else
                {
                    this.portPortNum1.BackColor = SystemColors.Window;
                }
            }
        }

        /// <summary>
        /// Colours the secondary port number box. It follows the same rule as the primary box: the
        /// address and the port share one valid flag.
        /// </summary>
        private void portDeviceConfigPanel_SecondaryIPPort_SetColoursValid(bool valid)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SetColoursValidDelegate(this.portDeviceConfigPanel_SecondaryIPPort_SetColoursValid), new object[] { valid });
            }
            else
            {
                if (valid == false)
                {
                    this.portPortNum2.BackColor = Color.Pink;
                }
                else
                {
                    this.portPortNum2.BackColor = SystemColors.Window;
                }
            }
        }

        /// <summary>
        /// Each CellChangeLogic method in this region computes a validity flag, recolours its
        /// control to match, and returns the flag, so callers can combine the results.
        /// </summary>
        private bool portDeviceConfigPanel_MVPList_CellChangeLogic()
        {
            // An empty MVP list counts as invalid. At least one entry is needed before the panel
            // passes.
            bool valid = (this.mvpIPListBox.Items.Count == 0 ? false : true);
            this.portDeviceConfigPanel_MVPList_SetColoursValid(valid);
            return valid;
        }








        #endregion

        #region UI_Logic






        #endregion

        #region Passive_Validation






















        #endregion
        #region Tree_List_Name_Update

        #endregion
    }
}

using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Net;
using Renci.SshNet;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        // ^ Users are no longer able to create new tally types.  These two remain predefined.

        #region **** Table Initialization *****

        //
        // BindingList
        // This automated table system requires that all tables are BindingLists and have an AddNew() override.
        //
        // Usage as follows:
        //
        // 1. Create a standard BindingList object
        // 2. Call InitializeBindingList<>(ref bindingListObj);
        // 3. Override the AddNew method



        #endregion

        #region *** DynamicColumnHeaderText Overrides ***

        // Dynamic Column Text Overrides



        #endregion

        #region **** Menu and Mode Control ****


        #endregion

        #region **** Form and Timer Event Handlers ****


        #endregion

    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmConfiguration
    {












        #region controls

        TabPage tabPage1;

        #endregion

        #region constructors/destructor



        #endregion




    }
}

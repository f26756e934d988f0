using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using StackExchange.Redis;






namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        #region Edit Datagrid and I/O Tree Stuff
        


        /**
         * If parallel interface device was deleted, remove from underlying table and update the tree
         */
        #endregion

        #region Tree Input/Output functions

        #endregion

        #region signalGridView Events
        /**
         * If column was removed, update test if necessary
         */

        /**
         * If signal route was deleted, update column entries
         */
        #endregion
    }
}

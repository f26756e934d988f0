using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem:Form
    { 
        



 
        

        /// <summary>
        /// Read-only after construction. A default-constructed instance has a null name and the
        /// zero value of TallyTypeIndex.
        /// </summary>

        /// <summary>
        /// Pairs a queued update function with the argument array it is later invoked with; the
        /// arguments are passed as they stand, so their count and types must match what the target
        /// function unpacks.
        /// </summary>

        /// <summary>
        /// The data source and the list are held as plain object, so a consumer must cast them back
        /// to the types the drag started with.
        /// </summary>

        // functions that can be called from a thread

        /// <summary>
        /// The underlying values follow declaration order from zero, so inserting a member in the
        /// middle shifts every later value.
        /// </summary>

  
        /// <summary>
        /// COMS_ERROR is kept apart from INVALID, so a failed exchange with the controller is not
        /// reported as a bad backup. NONE is the zero value and the default.
        /// </summary>

        // Structures





        /// <summary>
        /// Bundles one validation section with its row check, its whole-table check, the data list
        /// and the grid that shows it, so a single list of these entries can drive the session
        /// check.
        /// </summary>

    }

    /// <summary>
    /// Maps a function key to a table type, its parameter string and the title shown for that
    /// table. All three values can be replaced after construction.
    /// </summary>
    public class FuncKeyLookupValue
    {
        TableType _typeTable;
        string _parameters;
        string _tableTitle;

        public TableType TypeTable
        {
            get { return _typeTable; }
            set { _typeTable = value; }
        }

        public string Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        public string TableTitle
        {
            get { return _tableTitle; }
            set { _tableTitle = value; }
        }

        public FuncKeyLookupValue(TableType tb, string pam, string title)
        {            
            _typeTable = tb;
            _parameters = pam;
            _tableTitle = title;
        }
    }
}

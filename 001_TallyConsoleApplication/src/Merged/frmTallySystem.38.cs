using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : System.Windows.Forms.Form
	{
		#region Class Event Handler Logic



















		
		#endregion

		#region Class Help and Utility Function Logic
















		
		














		// Function to remove this object from any control expression defiinitions it might be referenced in: Called from DynamicTableGridView


        // Function to remove this style from any monitor control instances that use it: Called from StyleListEditor

		// Function to remove a specific object from all control expression parameter definitions.
		// This is useful when deleting items that are used in expressions: ie. sources and devices.
		#endregion

		#region Class Monitor Wall, RCP Layout Control Related Functions



        #endregion
        #region Class Table Help and Refresh Logic



		#endregion







    }
}

/*
 * Marks a status-device control expression as coming from a GPI input, which only changes the name
 * shown in the tally input style list.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class GPIOutputControlExpression : StatusDeviceControlExpression
    {
        public GPIOutputControlExpression()
        {
        }

        public GPIOutputControlExpression(StatusDeviceControlExpression ce)
        {
            // Copies the settings of an existing expression into this one through its CopyTo
            // method, so that expression's values carry over.
            ce.CopyTo(this);
        }

        public override string TallyInputStyleName
        {
            get
            {
                // Example: a Name of "Cam1" is shown as "(GPI) » Cam1".
                return "(GPI) » " + Name;
            }
        }

    }
}

/*
 * Wraps a status-device control expression so its input style name is labelled as UMD.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class UMDControlExpression : StatusDeviceControlExpression
    {
        public UMDControlExpression() { }

        public UMDControlExpression(StatusDeviceControlExpression ce)
        {
            // Copies state from an existing expression into this one; a null argument throws.
            ce.CopyTo(this);
        }

        public override string TallyInputStyleName
        {
            get
            {
                // For example, Name "Cam1" yields "(UMD) » Cam1".
                return "(UMD) » " + Name;
            }
        }

    }
}

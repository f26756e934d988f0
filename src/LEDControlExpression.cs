/*
 * Status-device control expression for RCP LEDs; the copy constructor copies an existing
 * expression into the new one, and the style name prefixes "(RCP LED) » ".
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class LEDControlExpression : StatusDeviceControlExpression
    {
        public LEDControlExpression() : base() { }

        public LEDControlExpression(StatusDeviceControlExpression ce)
            : base()
        {
            ce.CopyTo(this);
        }

        public override string TallyInputStyleName
        {
            get
            {
                return "(RCP LED) » " + Name;
            }
        }
    }
}

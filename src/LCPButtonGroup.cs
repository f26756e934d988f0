/*
 * _CPButtonGroup subclass that adds no members, so it behaves exactly like its base.
 */
using TallyConsoleApplication;

namespace TallyConsoleApplication
{
    public class LCPButtonGroup : _CPButtonGroup
    {
        public LCPButtonGroup()
            : base()
        {

        }
    }
}

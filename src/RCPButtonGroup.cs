/*
 * _CPButtonGroup subclass that adds no members, so it behaves exactly like its base.
 */
using TallyConsoleApplication;

namespace TallyConsoleApplication
{
    public class RCPButtonGroup : _CPButtonGroup
    {
        public RCPButtonGroup()
            : base()
        {

        }
    }
}

/*
 * Wraps a Destination so that it can take part in expression evaluation as a DEsrcdest, which is
 * built from the destination's device output and the "ResourceItemOut" label. Name delegates to
 * the destination's fallback name, and DefaultEvaluation returns the base class's IOSpec value.
 */
using static TallyConsoleApplication.frmTallySystem;

namespace TallyConsoleApplication
{
    public class DEdestination : DEsrcdest
    {
        private Destination _destDefinition;

        //--------------------------------------------------------------------------------------------------
        public DEdestination(Destination dest) : base(new IOSpec(dest.DeviceOutput), "ResourceItemOut")
        {
            // The dest argument is already dereferenced in the base-constructor call, so it must
            // be non-null by the time this line runs.
            _destDefinition = dest;
        }

        //--------------------------------------------------------------------------------------------------
        public override string Name
        {
            get
            {
                if (_destDefinition != null)
                {
                    return (_destDefinition.GetFallbackName());
                }

                return (null);
            }
        }

        //--------------------------------------------------------------------------------------------------
        public override string DefaultEvaluation
        {
            get
            {
                return (this.IOSpec);
            }
        }

    }
}

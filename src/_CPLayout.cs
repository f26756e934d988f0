/*
 * Abstract layout base whose GetLargestPanelID returns 0 unless a subclass such as RCPLayout
 * overrides it.
 */
using System;

namespace TallyConsoleApplication
{
    public abstract class _CPLayout : LayoutTable
    {
        #region RemoteSourceLookup methods ....

        public virtual Int32 GetLargestPanelID()
        {
            return 0;
        }

        #endregion


    }

}

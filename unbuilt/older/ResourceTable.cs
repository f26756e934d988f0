/*
 * Holds ResourceItem entries in a list next to a separate Count field, both empty on construction.
 */
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    internal class ResourceTable
    {
        /// <summary>
        /// A plain field, not tied to resourceTableList.Count; nothing here updates it when the
        /// list changes.
        /// </summary>
        public int Count;
        public List<ResourceItem> resourceTableList;

        public ResourceTable()
        {
            this.resourceTableList = new List<ResourceItem>();
            this.Count = 0;
        }
    }
}

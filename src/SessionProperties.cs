/*
 * Plain data holder for a session's name, description, version, notes, and lists of metadata,
 * options and merge state. The constructor creates all four lists empty so they can be added to at
 * once, while the string fields start null.
 */
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class SessionProperties 
    {
        public string DAName;
        public string name;
        public string description;
        public string version;
        public string notes;
        public List<SessionMetadataEntry> metadataEntries;
        public List<OptionParameterEntry> optionEntries;
        public List<MergeSessionInfo> pendingToMergeFileList;
        public List<TSIActiveMergeEntry> tsiActiveAfterMerge;

        public SessionProperties()
        {
            this.metadataEntries = new List<SessionMetadataEntry>();
            this.optionEntries = new List<OptionParameterEntry>();
            this.pendingToMergeFileList = new List<MergeSessionInfo>();
            this.tsiActiveAfterMerge = new List<TSIActiveMergeEntry>();
        }
    }
}

namespace TallyConsoleApplication
{
    /// <summary>
    /// Active state to give a TSI system once all sessions are loaded and merged: from the
    /// "-set_tsi_active:" command-line switch or the session's "active_after_merge" metadata.
    /// ActiveSetting holds the state as its metadata keyword ("active", "inactive", "ignore").
    /// </summary>
    public class TSIActiveMergeEntry
    {
        public enum TSIActiveStates
        {
            SET_ACTIVE = 0,
            SET_INACTIVE = 1,
            IGNORE = 2
        }

        private const string ACTIVE = "active";
        private const string INACTIVE = "inactive";
        private const string IGNORED = "ignore";

        private string _tsiName;
        private string _activeSetting;

        public TSIActiveMergeEntry()
        {
        }

        public TSIActiveMergeEntry(string tsiName, TSIActiveStates state)
        {
            _tsiName = tsiName;
            _activeSetting = GetActiveSettingString(state);
        }

        public string TSIName
        {
            get { return _tsiName; }
            set { _tsiName = value; }
        }

        public string ActiveSetting
        {
            get { return _activeSetting; }
            set { _activeSetting = value; }
        }

        public static string GetActiveSettingString(TSIActiveStates state)
        {
            if (state == TSIActiveStates.SET_ACTIVE) return ACTIVE;
            if (state == TSIActiveStates.SET_INACTIVE) return INACTIVE;
            return IGNORED;
        }

        /// <summary>
        /// Anything but the active / inactive keywords (case-insensitive) is IGNORE.
        /// </summary>
        public static TSIActiveStates GetActiveSetting(string activeSetting)
        {
            if (activeSetting != null)
            {
                string s = activeSetting.Trim().ToLowerInvariant();
                if (s == ACTIVE) return TSIActiveStates.SET_ACTIVE;
                if (s == INACTIVE) return TSIActiveStates.SET_INACTIVE;
            }
            return TSIActiveStates.IGNORE;
        }

        /// <summary>
        /// Format is "setting;tsiname", e.g. "inactive;TSI2". The name goes last, so it may
        /// itself contain ';'.
        /// </summary>
        public static string ToMetadataStringExpression(TSIActiveMergeEntry entry)
        {
            return GetActiveSettingString(GetActiveSetting(entry.ActiveSetting)) + ";" + entry.TSIName;
        }

        /// <summary>
        /// Returns null for null or empty input, a missing separator, an empty name or an
        /// unknown setting.
        /// </summary>
        public static TSIActiveMergeEntry ToActiveMergeEntryFromMetadataString(string metadataString)
        {
            if (string.IsNullOrEmpty(metadataString))
                return null;

            int sep = metadataString.IndexOf(';');
            if (sep <= 0)
                return null;

            string setting = metadataString.Substring(0, sep).Trim().ToLowerInvariant();
            string tsiName = metadataString.Substring(sep + 1);
            if (string.IsNullOrEmpty(tsiName))
                return null;
            if (setting != ACTIVE && setting != INACTIVE && setting != IGNORED)
                return null;

            return new TSIActiveMergeEntry(tsiName, GetActiveSetting(setting));
        }
    }
}

using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Pairs TSIs that share an InterfaceID into one named settings entry; a TSI with no partner
    /// waits in TsiSystemList until Done stores it on its own.
    /// </summary>
    public class TSIOpenSettingsImport
    {
        // List of TSIs without a match in this.SettingsList IP address list
        private List<TSISystem> TsiSystemList;

        private TSIOpenSettingsList SettingsList;

        public TSIOpenSettingsImport()
        {
            TsiSystemList = new List<TSISystem>();
            SettingsList = new TSIOpenSettingsList();

            TSIOpenSettings.LoadTSISettings(SettingsList);
            TSIOpenSettings.updateTSISettingsDictionaries(ref SettingsList);
        }

        /// <summary>
        /// Only active TSIs are taken, and only when the list is being built from the tc2 file; an
        /// address already in SettingsList ends the call.
        /// </summary>
        public void Add(TSISystem tsi)
        {
            // If we have previously saved a copy, we should not be generating this list
            if (!Config.ReadTsiListFromTc2File)
                return;

            // No reason to add inactive TSIs
            if (!tsi.Active)
                return;

            try
            {
                // ignore redundant entries
                foreach (TSIOpenSettings tsiSetting in SettingsList.List)
                {
                    if (tsiSetting.IPAddress1 == tsi.IPAddress)
                        return;

                    if (tsiSetting.IPAddress2 == tsi.IPAddress)
                        return;
                }

                // Walks backwards so that RemoveAt(i) on a match cannot shift an entry that has
                // not been checked yet.
                for (int i = TsiSystemList.Count - 1; i >= 0; i--)
                {
                    TSISystem tsisys = TsiSystemList[i];

                    // this one has a match ?
                    if (tsisys.InterfaceID == tsi.InterfaceID)
                    {
                        // add to the match list
                        string name = Utils.getCommonName(tsisys.Name, tsi.Name) + "-";
                        // The "-" is appended before this check, so the name is never empty here
                        // and the "TSI-" default is not reached by this path.
                        name = (String.IsNullOrEmpty(name)) ? "TSI-" : name;
                        string ip1 = Utils.getIPOctet(tsisys.IPAddress, 3) + "-";
                        string ip2 = Utils.getIPOctet(tsi.IPAddress, 3);

                        TSIOpenSettings settings = new TSIOpenSettings();
                        settings.IPAddress1 = tsisys.IPAddress;
                        settings.IPAddress2 = tsi.IPAddress;
                        settings.TSIName = name + ip1 + ip2;
                        settings.AssumeOnline = TSIOpenSettings.SetOnlineIfPingable(settings.IPAddress1, settings.IPAddress2);

                        SettingsList.List.Add(settings);

                        //remove the match from from the array holding the unmatched
                        TsiSystemList.RemoveAt(i);
                        return;
                    }
                }

                // add to the unmatched array
                TsiSystemList.Add(tsi);
            }
            catch (Exception e) { Trace.WriteException(e, false); }
        }

        /// <summary>
        /// Turns every still-unmatched TSI into a single-address entry and then stores the whole
        /// list; it must run after the last Add.
        /// </summary>
        public void Done()
        {
            if (!Config.ReadTsiListFromTc2File)
                return;

            try
            {
                for (int i = TsiSystemList.Count - 1; i >= 0; i--)
                {
                    TSISystem tsisys = TsiSystemList[i];

                    TSIOpenSettings settings = new TSIOpenSettings();
                    settings.IPAddress1 = tsisys.IPAddress;
                    settings.IPAddress2 = "";
                    settings.TSIName = tsisys.Name;                 // Default name of first address inteface

                    settings.AssumeOnline = TSIOpenSettings.SetOnlineIfPingable(settings.IPAddress1, settings.IPAddress2);

                    SettingsList.List.Add(settings);

                    //remove the match from from the array holding the unmatched
                    TsiSystemList.RemoveAt(i);
                }

                // Stores the list only after all leftovers are added, so the saved file holds both
                // paired and single entries.
                TSIOpenSettings.StoreTSISettings(SettingsList);
            }
            catch (Exception) { throw; }
        }
    }
}

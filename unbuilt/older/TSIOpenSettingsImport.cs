/*
 * Builds TSI list entries from TSISystem records by pairing them on InterfaceID and appends them
 * to the saved list. The constructor loads the existing file, Add is called for each record, and
 * Done turns any leftovers into single-address entries and stores the whole list, so Done must
 * come last. Records whose address is already listed are ignored, and every new entry starts with
 * AssumeOnline false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TallyConsoleApplication;

namespace TallyConsoleApplication
{
    // this provides a "Add" and "done" routine for loading all tsis from ts1

    public class TSIOpenSettingsImport
    {
        /// <summary>
        /// Records that have not yet found a partner with the same InterfaceID; Add removes one
        /// when it is paired, and Done drains the rest.
        /// </summary>
        List<TSISystem> TsiSystemList;
        TSIOpenSettingsList SettingsList;

        /// <summary>
        /// When Config._SendCFGToRedis is off, both fields stay null; Add and Done return early on
        /// the same flag, so they never touch them.
        /// </summary>
        public TSIOpenSettingsImport()
        {
            if (!Config._SendCFGToRedis)
            {
                return;
            }
            TsiSystemList = new List<TSISystem>();
            SettingsList = new TSIOpenSettingsList();
            TSIOpenSettings.LoadTSISettings(SettingsList);
        }

        public void Add(TSISystem tsi)
        {
            if (!Config._SendCFGToRedis)
            {
                return;
            }
            if (!Config.ReadTsiListFromTc2File)
            {
                return;
            }

            if (!tsi.Active)
            {
                return;
            }
            try
            {

                // first check if the selected TSI already exists

                foreach (TSIOpenSettings settings in SettingsList.List)
                {
                    if (settings.IPAddress1 == tsi.IPAddress)
                    {
                        return;
                    }
                    if (settings.IPAddress2 == tsi.IPAddress)
                    {
                        return;
                    }
                }

                // Searching from the end, the most recently added pending record with the same
                // InterfaceID is paired with tsi; the loop returns at once, so at most one pair
                // forms per call.
                for (int i = TsiSystemList.Count - 1; i >= 0; i--)
                {

                    TSISystem t = TsiSystemList[i];

                    if (t.InterfaceID == tsi.InterfaceID)
                    {
                        string name =  Utils.getCommonName(t.Name, tsi.Name)  + "-";
                        // An empty or null common name leaves just -, which becomes TSI-; the name
                        // then gets the getIPOctet index 3 value of each address, joined by -.
                        name = (string.IsNullOrEmpty(name) || name == "-") ? "TSI-" : name;

                        string oc3 = Utils.getIPOctet(t.IPAddress, 3) + "-";
                        string oc4 = Utils.getIPOctet(tsi.IPAddress, 3);

                        TSIOpenSettings settings = new TSIOpenSettings();
                        settings.IPAddress1 = t.IPAddress;
                        settings.IPAddress2 = tsi.IPAddress;
                        settings.TSIName = name + oc3 + oc4;
                        settings.AssumeOnline = false;

                        SettingsList.List.Add(settings);

                        // otherwise we have a match
                        TsiSystemList.RemoveAt(i);
                        return;
                    }
                }

                // no match so add this to the "unmatched" list
                TsiSystemList.Add(tsi);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }
        }

        public void Done()
        {
            if (!Config._SendCFGToRedis)
            {
                return;
            }
            if (!Config.ReadTsiListFromTc2File)
            {
                return;
            }

            try
            {
                // convert everything remaining in the "unmatched" list to a list entry
                // this will include singleton ladder servers
                for (int i = TsiSystemList.Count - 1; i >= 0; i--)
                {
                    // Walking backwards keeps indices valid after RemoveAt, so entries are
                    // appended in reverse order of arrival and the pending list ends empty.
                    TSISystem t = TsiSystemList[i];

                    TSIOpenSettings settings = new TSIOpenSettings();
                    settings.IPAddress1 = t.IPAddress;
                    settings.IPAddress2 = "";
                    settings.TSIName = t.Name;
                    settings.AssumeOnline = false;
                    SettingsList.List.Add(settings);

                    TsiSystemList.RemoveAt(i);
                }

                // finally save the list
                TSIOpenSettings.StoreTSISettings(SettingsList);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

}

using System;
using System.Collections.Concurrent;
using System.Linq;

namespace TallyConsoleApplication
{
    public class TSISystemList
    {
        //list of all TSI systems found on database
        public static SortableBindingList<TSISystem> tsiSystemList;


        /// <summary>
        /// Linear scan with exact, case-sensitive name match; the first match wins if names repeat.
        /// Returns null when no system has that name. Throws if tsiSystemList has not been assigned
        /// yet.
        /// </summary>
        public static TSISystem GetTSISystem(string tsiName)
        {
            for (int i = 0; i < tsiSystemList.Count; i++)
            {
                if (tsiSystemList[i].Name == tsiName)
                {
                    return tsiSystemList[i];
                }
            }
            return null;
        }


        /// <summary>
        /// Compares the address as a plain string, so differing text for the same address (padding,
        /// leading zeros) will not match. Returns the first match or null.
        /// </summary>
        public static TSISystem GetTSISystemFromIpAddress(string IPAddress)
        {
            Utils.WriteDebugOutput20(String.Format("Finding IP address {0} {1} {2} ", IPAddress, Utils.__FUNCTION__("GetTSISystemFromIpAddress"), Utils.__LINE__(30)), true);

            for (int i = 0; i < tsiSystemList.Count; i++)
            {
                Utils.WriteDebugOutput20(String.Format("Checking IP address {0} {1} {2} ", tsiSystemList[i].IPAddress, Utils.__FUNCTION__("GetTSISystemFromIpAddress"), Utils.__LINE__(34)), true);

                if (tsiSystemList[i].IPAddress == IPAddress)
                {
                    Utils.WriteDebugOutput20(String.Format("IP address found {0} {1} {2} ", tsiSystemList[i].IPAddress, Utils.__FUNCTION__("GetTSISystemFromIpAddress"), Utils.__LINE__(38)), true);
                    return tsiSystemList[i];
                }
            }
            Utils.WriteDebugOutput20(String.Format("IP address not found  {0} {1} {2} ", IPAddress, Utils.__FUNCTION__("GetTSISystemFromIpAddress"), Utils.__LINE__(44)), true);
            return null;
        }

        /// <summary>
        /// Only the first character of interfaceID is compared; an empty or null ID returns null
        /// without scanning.
        /// </summary>
        public static TSISystem GetTSISystemFromID(string interfaceID)
        {
            if (!String.IsNullOrEmpty(interfaceID))
            {
                for (int i = 0; i < tsiSystemList.Count; i++)
                {
                    // InterfaceNumber is one-based, so subtract one to index InterfaceIDList. For
                    // example, interface number 3 looks up element 2.
                    int interfaceNumber = Convert.ToInt32(tsiSystemList[i].InterfaceNumber) - 1;
                    // Systems whose number falls outside the table are skipped rather than
                    // throwing an index error.
                    if (interfaceNumber < 0 || interfaceNumber >= TSCTables.InterfaceIDList.Length)
                        continue;

                    if (TSCTables.InterfaceIDList[interfaceNumber] == interfaceID[0])
                    {
                        return tsiSystemList[i];
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Return true if the TSISystem exists in the TSISystemList.
        /// Doesn't check every variable, but it is enough information
        /// to see if the user is editing an existing TSISystem or creating
        /// a new TSISystem.
        /// </summary>
        /// <param name="tsi"></param>
        /// <returns></returns>
        public static bool Contains(TSISystem tsi)
        {
            return (tsiSystemList.Contains(tsi));
        }

        /// <summary>
        /// Marks every system that shares its InterfaceID with at least one other system as
        /// redundant. A system with a unique ID stays non-redundant.
        /// </summary>
        public static void SetRedundantStatus()
        {
            //first set all systems to non-redundant.
            foreach (TSISystem tsi1 in tsiSystemList)
                tsi1.Redundant = false;


            // Now put the systems into groups based on InterfaceID
            // There can be redundant groups, they will be in the same group with the same InterfaceID
            foreach (TSISystem tsi1 in tsiSystemList)
            {
                // Compares every pair, so the cost is quadratic in the list size. Each matching
                // pair is visited twice, which is harmless because both sides are only ever set to
                // true.
                foreach (TSISystem tsi2 in tsiSystemList)
                {
                    // Reference comparison, which keeps a system from matching itself.
                    if (tsi1 != tsi2)
                        if (tsi1.InterfaceID == tsi2.InterfaceID)
                        {
                            tsi1.Redundant = tsi2.Redundant = true;
                        }
                }
            }
        }

        /// <summary>
        /// Returns the number of active systems
        /// </summary>
        public static int ActiveCount
        {
            // Recounted on every read; it is not cached, so it always reflects the current Active
            // flags.
            get
            {
                int ret = 0;
                foreach (TSISystem tsi in tsiSystemList)
                {
                    if (tsi.Active)
                        ret++;
                }

                return ret;
            }
        }
    }
}

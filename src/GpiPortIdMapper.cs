using System;
using System.Collections;
using System.IO;

using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Gives each distinct port name a sequential id starting at 103, scoped to one set.
    /// </summary>
    public class GpiPortSet
    {
        Hashtable ht;
        int       GpiPortId; 

        public object this[string k]
        {
            get
            {
                // An unknown key returns null rather than throwing.
                return (ht[k]);
            }
            // Assigning anything allocates the next id on the first write only; the assigned value
            // is ignored and later writes do nothing. For example, names A then B then A get 103,
            // 104, 103.
            set
            {
                if (false == ht.ContainsKey(k))
                {
                    ht[k] = GpiPortId++;
                }
            }
        }

        public void Clear()
        {
            GpiPortId = Constants.GPI_3RD_PARTY_DGDT_PORT_ID_MIN;
            ht.Clear();
        }

        public GpiPortSet()
        {
            GpiPortId = Constants.GPI_3RD_PARTY_DGDT_PORT_ID_MIN;
            Utils.WriteDebugOutput27(
                    $"{Path.GetFileName(Utils.__FILE__())} {Utils.__LINE__()} (new) ");

            ht = new Hashtable();
        }
    }

    public class GpiPortIdMapper
    {
        Dictionary<string, GpiPortSet> Map;

        public GpiPortIdMapper()
        {
            Map = new Dictionary<string, GpiPortSet>();
        }

        public void Add(string TsiName, string GpiPortName)
        {
            try
            {
                Utils.WriteDebugOutput27(
                    $"{Utils.__FUNCTION__()} {Utils.__LINE__()} {TsiName} {GpiPortName} ");

                if (false == Map.ContainsKey(TsiName))
                {
                    Utils.WriteDebugOutput27(
                        $"{Utils.__FUNCTION__()} {Utils.__LINE__()} {TsiName} {GpiPortName} (new tsi entry) ");

                    Map.Add(TsiName, new GpiPortSet());
                }
                else
                {
                    Utils.WriteDebugOutput27(
                        $"{Utils.__FUNCTION__()} {Utils.__LINE__()} {TsiName} {GpiPortName} (existing tsi entry) ");
                }
                // A self-assignment that only allocates an id when the name is new; re-adding a
                // name keeps its id.
                Map[TsiName][GpiPortName] = Map[TsiName][GpiPortName];
            }
            catch (Exception ex)
            {
                Utils.WriteDebugOutput27(
                    $"{Utils.__FUNCTION__()} {Utils.__LINE__()} {TsiName} {GpiPortName} {ex.Message} ");
            }
        }

        /// <summary>
        /// Clearing each set first also resets its counter to 103 before the sets are dropped.
        /// </summary>
        public void Reset()
        {
            foreach(KeyValuePair<string, GpiPortSet> kvp in Map)
            {
                kvp.Value.Clear();
            }
            Map.Clear();
        }
        public int Get(string TsiName, string GpiPortName)
        {
            // An unknown TSI name throws KeyNotFoundException; an unknown port name gives null,
            // which Convert turns into 0.
            return(Convert.ToInt32(Map[TsiName][GpiPortName]));
        }
    }
}

using System;
using System.Collections.Generic;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Keeps one connection and one database handle per IP address, cached in static dictionaries
    /// for the whole process.
    /// </summary>
    class RedisQuery
    {
        /// <summary>
        /// Plain dictionaries with no locking, so concurrent queries for a new address can race on
        /// the insert.
        /// </summary>
        public static Dictionary<string, ConnectionMultiplexer> RedisMultiPlex = new Dictionary<string, ConnectionMultiplexer>();
        public static Dictionary<string, IDatabase> RedisDb = new Dictionary<string, IDatabase>();

        public RedisQuery()
        {
        }

        public string QueryKey(string IPAddress, string key)
        {
            // Rejects anything that is not an IPv4 string before any connection attempt; callers
            // get null.
            if (!PhysicalSessionFile.ValidIPv4String(IPAddress))
            {
                Utils.WriteErrorLog("Error Querying Redis: invalide IP", Utils.__FUNCTION__(),
                    Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
                return (null);
            }

            try
            {
                if (!RedisMultiPlex.ContainsKey(IPAddress))
                {
                    // Connects with a 3000 ms timeout and an empty second argument; the result is
                    // cached even when null.
                    RedisMultiPlex[IPAddress] =
                        new RedisConnect().Connect(IPAddress, 
                                                   "", 
                                                   3000);
                }

                // A cached null connection makes every later query for this address return null,
                // because it is never connected again.
                if (Utils.Invalid(
                        (RedisMultiPlex[IPAddress] != null),
                        "TSI Database connect failed",
                        Utils.__FUNCTION__(),
                        Utils.__LINE__(),
                        false,
                        Utils.LogTarget.ERRLOG))
                    return (null);

                if (!RedisDb.ContainsKey(IPAddress))
                {
                    RedisDb[IPAddress] =
                        RedisMultiPlex[IPAddress].GetDatabase();
                }

                if (Utils.Invalid(
                        (RedisDb[IPAddress] != null),
                        "TSI Database not found",
                        Utils.__FUNCTION__(),
                        Utils.__LINE__(),
                        false,
                        Utils.LogTarget.ERRLOG))
                    return (null);

                // StringGet returns a RedisValue that converts implicitly to string; a missing key
                // gives null.
                return RedisDb[IPAddress].StringGet(key);


            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
                Utils.WriteErrorLog("Error Querying Redis: " + ex.Message,
                           Utils.__FUNCTION__(),
                           Utils.__LINE__(),
                           Utils.ErrorLogMode.FILE,
                           true);
                // Any exception is logged and turned into null, so callers cannot tell a failure
                // from a missing key.
                return (null);
            }
        }
    }
}

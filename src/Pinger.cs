/*
 * Checks whether a host answers a single ping, logs the outcome together with the current thread
 * id, and returns true only for a successful reply.
 */
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;

namespace TallyConsoleApplication
{
    internal class Pinger
    {
        public static bool PingHost(string nameOrAddress)
        {
            bool pingable = false;
            Ping pinger = null;

            // Only PingException is swallowed here; any other exception propagates after the
            // finally block disposes the Ping.
            try
            {
 
             pinger = new Ping();
                PingReply reply = pinger.Send(nameOrAddress);

                // Any status other than Success, such as a timeout, yields false.
                pingable = reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                // Discard PingExceptions and return false;
            }
            finally
            {
                if (pinger != null)
                {
                    pinger.Dispose();
                }
            }
            Utils.WriteDebugOutput41($"{Utils.__FUNCTION__("PingHost")}-{Utils.__LINE__(36)} " +
                $"thd={Thread.CurrentThread.ManagedThreadId} {nameOrAddress} ({(pingable ? "Pingable" : "No response")}) ");

            return pingable;

        }
    }
}

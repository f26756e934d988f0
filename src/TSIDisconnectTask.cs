/*
 * Bundles two Network connections with a one-element WaitHandle array holding an unsignaled
 * AutoResetEvent, which callers can wait on or signal.
 */
using System.Threading;
using TallyConsoleApplication.Communication;

namespace TallyConsoleApplication
{
    public class TSIDisconnectTask
    {
        public Network TSISocket;
        public Network TSCSocket;
        public WaitHandle[] waitHandles = new WaitHandle[1] { new AutoResetEvent(false) };

        public TSIDisconnectTask(Network netTSI, Network netTSC)
        {
            TSISocket = netTSI;
            TSCSocket = netTSC;
        }
    }
}

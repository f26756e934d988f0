using TallyConsoleApplication.Communication;

namespace TallyConsoleApplication
{
    /// <summary>
    /// WHO_IS_ONLINE query of one TSI over TCP port 10023 (the backup status query). Every reply
    /// is parsed like a UDP discovery reply and raised through TCPReceived; a failed exchange or
    /// a reply that is not a valid TSI answer is raised with null arguments.
    /// </summary>
    public class TSIDiscoveryTCP
    {
        private TCPNetwork _tcpNetwork;
        private bool _repeatQuery;

        public event DiscoveredTSIHandler TCPReceived;

        public TSIDiscoveryTCP(string ipAddress)
        {
            _tcpNetwork = new TCPNetwork(ipAddress);
            _tcpNetwork.OnReceive += new TCPNetwork.ReceiveDataEventHandler(_tcpNetwork_OnReceive);
        }

        /// <summary>
        /// Sends the query; with repeatAllowed the query is repeated every discovery interval on
        /// the same connection, otherwise the connection is closed after the first answer.
        /// </summary>
        public void StartQuery(bool repeatAllowed = false)
        {
            _repeatQuery = repeatAllowed;
            _tcpNetwork.StartQuery(repeatAllowed);
        }

        private void _tcpNetwork_OnReceive(object sender, ReceiveEventArgs e)
        {
            DiscoveredTSIEventArgs args = null;
            try
            {
                if (e != null && e.ReceivedData != null)
                {
                    TSIDiscoveryInfo info = TSIDiscovery.WhoIsOnlineReplyParser(e.ReceivedData);
                    if (info != null)
                    {
                        args = new DiscoveredTSIEventArgs(info);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Trace.WriteException(ex);
            }

            if (!_repeatQuery)
            {
                _tcpNetwork.StopQuery();
            }

            if (TCPReceived != null)
            {
                TCPReceived(this, args);
            }
        }
    }
}

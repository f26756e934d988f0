/*
 * Wraps a UdpClient that sends datagrams to Config.UDPPort. From construction on, a background
 * task polls for incoming datagrams and raises OnReceive for each one. Callers build the bytes
 * elsewhere and hand them to Send, to SendBroadcast (the limited broadcast address), or to
 * SendBroadcastInterfaces (one directed broadcast per IPv4 address of each Ethernet adapter).
 * Shutdown clears the loop flag and closes the socket. The receive loop then ends on either the
 * flag or the ObjectDisposedException from the closed client.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TallyConsoleApplication.Communication;
using System.Net.NetworkInformation;

namespace TallyConsoleApplication.Communication
{
    using IPAddress = System.Net.IPAddress;

    public class UDPNetwork 
    {
        // Local vars
        private UdpClient _udpClient;
        private readonly byte[] TSIUDPProtocolHeader = Encoding.Default.GetBytes("IVUDP001");
        // thread stop flag
        private bool _continue;
        private Task t_UDPReceive = null;

        public delegate void ReceiveDataEventHandler(object sender, ReceiveEventArgs e);

        public event ReceiveDataEventHandler OnReceive;


        /// <summary>
        /// The receive task starts at once. A datagram that arrives before any OnReceive handler is
        /// attached is logged and then dropped by DataReceiveHandler.
        /// </summary>
        public UDPNetwork()
        {
            _continue = true;
            _udpClient = new UdpClient();
            _udpClient.EnableBroadcast = true;
            t_UDPReceive = Task.Factory.StartNew(Receive);                            // start receive thread


        }

        // Constructor accepts #'s
        public UDPNetwork(int sourcePort)
        {
            _continue = true;

            // Binding to sourcePort lets datagrams sent to that port reach the receive loop.
            // UdpClient throws a SocketException if the port cannot be bound.
            _udpClient = new UdpClient(sourcePort);
            _udpClient.EnableBroadcast = true;
            t_UDPReceive = Task.Factory.StartNew(Receive);                            // start receive thread


        }


        /// <summary>
        /// Runs on the receive task, so handlers run there too and delay the next poll until they
        /// return.
        /// </summary>
        protected virtual void DataReceiveHandler(ReceiveEventArgs e)
        {
            if (OnReceive != null)
            {
                OnReceive(this, e);
            }
        }

        /// <summary>
        /// Send catches its own socket errors and returns false, so this method's result only
        /// reflects exceptions thrown outside Send.
        /// </summary>
        public bool SendBroadcast(byte[] dgram)
        {


            try
            {
                Send(dgram, IPAddress.Broadcast.ToString());
              
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteException(exception);
            }

            return false;
        }

        /// <summary>
        /// Returns false only for a null array; otherwise it returns true whatever each Send
        /// returns. Adapters that are not Ethernet, or that do not support IPv4, are skipped.
        /// </summary>
        public bool SendBroadcastInterfaces(byte[] dgram, NetworkInterface[] nics)
        {
            if (nics != null)
            {
                foreach (NetworkInterface adapter in nics)
                {
                    if (adapter.Supports(NetworkInterfaceComponent.IPv4) &&
                        adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        UnicastIPAddressInformationCollection uniCast =
                            adapter.GetIPProperties().UnicastAddresses;

                        foreach (UnicastIPAddressInformation uniCastIp in uniCast)
                        {
                            var ip = uniCastIp.Address;
                            var mask = uniCastIp.IPv4Mask;

                            if (ip != null && mask != null)
                            {
                                var ipBytes = ip.GetAddressBytes();
                                var maskBytes = mask.GetAddressBytes();

                                var ipInt = BitConverter.ToInt32(ipBytes, 0);
                                var maskInt = BitConverter.ToInt32(maskBytes, 0);

                                maskInt = ~maskInt;

                                var broadCastBytes = BitConverter.GetBytes(ipInt | maskInt);

                                Send(dgram, new IPAddress(broadCastBytes).ToString());

                            }
                        }
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }



        // Sends UDP Packet
        public bool Send(byte[] dgram, string host)
        {

            // Every datagram goes to the single port from Config, whatever the host.
            var destinationPort = Config.UDPPort;

            var temp = new byte[0];
            ArrayOps.ByteAppend(ref temp, dgram);

            Trace.TraceEvent("Sending UDP message:");
            Trace.WriteBytes(temp);

            try
            {
                var i = _udpClient.Send(temp, temp.Length, host, destinationPort);
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteException(exception);
                Trace.LogError("UDP message sending error: " + exception.Message);
            }

            return false;

        }


        // Close UDP Connection
        public void Close()
        {
            _udpClient.Close();
        }

        public bool IsClosed()
        {
            return !_continue;
        }

        public void Shutdown()
        {
            _continue = false;
			Close();
        }

        // Receive thread
        private void Receive()
        {
            // Each Receive overwrites this with the sender's endpoint.
            var remote = new IPEndPoint(IPAddress.Any, 0);

            while (_continue)
            {
                try
                {
                    // Checking Available first keeps Receive from blocking, so the loop notices
                    // _continue turning false within about one 100 ms sleep.
                    if (_udpClient != null && _udpClient.Available > 0)
                    {
                        var dgram = _udpClient.Receive(ref remote);
                        var response = Encoding.ASCII.GetString(dgram);

                        var receiveArgs = new ReceiveEventArgs(dgram);

                        // Raise the event using EventHandler
                        DataReceiveHandler(receiveArgs);

                        Trace.TraceEvent("UDP Received from " + remote.Address.ToString() + ":");
                        Trace.WriteBytes(dgram);
                    }
                }
                catch (ObjectDisposedException exception)
                {
                    Trace.WriteException(exception);
                    break;
                }
                catch (Exception exception)
                {
                    Trace.WriteException(exception);
                }
                Thread.Sleep(100);
            }

            Trace.TraceEvent("UDP Receive thread finished.");
        }

    }
}

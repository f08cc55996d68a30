/*
 * Listens for UDP multicast beacons and hands each accepted Beacon to a caller-supplied delegate.
 * Start gathers the IPv4 addresses of every interface that is up and not loopback, binds one
 * exclusive socket to port 9131, joins the multicast group on each of those addresses, then starts
 * an asynchronous receive loop. Each completed receive is decoded as ASCII and passed to
 * Beacon.MakeBeacon. If the beacon is accepted, it is stamped with the sender's IP before the
 * callback runs, and then the next receive is started. Stop sets the closed flag and closes the
 * socket, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace gc_commons.Devices
{
    public class BeaconListener
    {
        byte[] udpBeaconBuffer;

        /// <summary>
        /// Invoked once per accepted beacon, on whichever thread completes the receive rather than
        /// the thread that called Start.
        /// </summary>
        public BeaconCallback Callback;

        UdpClient client;
        public void Start(BeaconCallback callback)
        {
            Callback = callback;

            // Only IPv4 addresses of interfaces that are up. The group is joined once per address
            // so beacons are heard on each such network.
            List<IPAddress> IPs = new List<IPAddress>();
            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if ((netInterface.OperationalStatus == OperationalStatus.Up))
                {
                    foreach (UnicastIPAddressInformation address in netInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (((!IPAddress.IsLoopback(address.Address))
                          && (address.Address.AddressFamily == AddressFamily.InterNetwork))
                          && (address.Address != IPAddress.None))
                        {
                            IPs.Add(address.Address);
                        }
                    }
                }
            }

            try 
            {
                // Any failure while binding or joining is reported as the port being busy, even
                // when the real cause is something else.
                // Exclusive, so that a second program gets the busy error here too: mono would
                // otherwise let both bind the port.
                client = new UdpClient(AddressFamily.InterNetwork);
                client.ExclusiveAddressUse = true;
                client.Client.Bind(new IPEndPoint(IPAddress.Any, 9131));
                foreach (IPAddress address in IPs)
                {
                    client.JoinMulticastGroup(IPAddress.Parse("239.255.250.250"), address);
                }
                // closed has to be false before the first receive starts, or the callback would
                // return at once and the loop would never continue.
                closed = false;
                client.BeginReceive(new AsyncCallback(BeaconReceivedCallback), client);
            }
            catch (Exception )
            {
                // The socket is closed again, so the port is not kept from a later start.
                client?.Close();
                throw new BeaconPortBusyException();
            }

            udpBeaconBuffer = new byte[1024];
        }

        /// <summary>
        /// Starts true so no callback acts before Start; Stop sets it back to true.
        /// </summary>
        private bool closed = true;

        private void BeaconReceivedCallback(IAsyncResult result)
        {
            // Returning here without a new BeginReceive is what ends the loop after Stop.
            if (closed)
                return;
            UdpClient udpClient = result.AsyncState as UdpClient;
            if (result != null)
            {
                IPEndPoint ep = new IPEndPoint(0, 0);
                try
                {
                    udpBeaconBuffer = udpClient.EndReceive(result, ref ep);
                }
                catch (ObjectDisposedException)
                {
                    // Stop closed the socket after the check above.
                    return;
                }
                if (udpBeaconBuffer != null)
                {
                    // EndReceive returns an array sized to the datagram, so its full length is the
                    // message.
                    String DataReceived = Encoding.ASCII.GetString(udpBeaconBuffer, 0,
                                                    udpBeaconBuffer.Length);
                    // Only FormatException is swallowed here. Any other exception from parsing or
                    // from the callback leaves this method before the next receive is started.
                    try
                    {
                        Beacon beacon = Beacon.MakeBeacon(DataReceived);
                        if (beacon != null)
                        {
                            // Replaces the host parsed from Config-URL with the address the
                            // datagram actually came from.
                            beacon.Device.Address = ep.Address.ToString();
                            Callback(beacon);
                        }
                    }
                    catch (FormatException)
                    { }
                }
            }
            try
            {
                // Re-arms the receive for the next datagram with the same client as its state.
                udpClient.BeginReceive(new AsyncCallback(BeaconReceivedCallback), udpClient);
            }
            catch (ObjectDisposedException)
            {
                // Stopped while the beacon was handled.
            }
        }

        /// <summary>
        /// Requires an earlier Start, since client is null until then.
        /// </summary>
        public void Stop()
        {
            closed = true;
            client.Close();
        }

        public delegate void BeaconCallback(Beacon beacon);

        #region Error Handling

        /// <summary>
        /// Raised by Start for any failure to bind or join, whatever the underlying cause.
        /// </summary>
        public class BeaconPortBusyException : Exception
        {
            public BeaconPortBusyException() : 
                base("Only one piece of software is capable of listening to this multicast port at a time. Make sure that all others are closed before trying again.")
            {
            }
        }

        #endregion
    }
}

/*
 * Runs GCConnect against a one-client TCP server on the loopback address to check how replies are
 * read. RunCommand keeps only the line with the expected token, and WaitForResponse accepts a
 * prompt without a carriage return. ConnectTcp reports a refused port as false, and waiting for
 * text that never comes ends in TimeoutException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using gc_commons;
using Xunit;

namespace gc_commons.Tests
{
    public class GCConnectTests
    {
        /// <summary>
        /// A one-client server on 127.0.0.1 that answers the first command it reads with reply.
        /// </summary>
        private static int Serve(string greeting, string reply)
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint once
            // Start has bound it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The server runs in the background so the test thread can connect. Start has already
            // begun listening, so a connect cannot arrive too early.
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    byte[] bytes = Encoding.ASCII.GetBytes(greeting);
                    stream.Write(bytes, 0, bytes.Length);
                    if (reply != null)
                    {
                        // The single read takes the command, whatever it is, before the reply is
                        // sent.
                        stream.Read(new byte[256], 0, 256);
                        bytes = Encoding.ASCII.GetBytes(reply);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    // Holding the socket open for two seconds keeps the client from seeing a
                    // closed connection while it waits.
                    System.Threading.Thread.Sleep(2000);
                }
                listener.Stop();
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Fact]
        public void RunCommandReturnsTheLineWithTheTokenAndDropsEarlierOnes()
        {
            int port = Serve("", "device,0,0 ETH\rMACaddress,000C1E012345\r");
            var connection = new GCConnect();
            Assert.True(connection.ConnectTcp("127.0.0.1", port));
            string reply = connection.RunCommand("getmac\r", "MACaddress");
            Assert.Equal("MACaddress,000C1E012345\r", reply);
            // Substring(11) skips the ten letters of MACaddress and its comma.
            Assert.Equal("000C1E012345", reply.Substring(11).Trim());
            connection.DisconnectTcp();
        }

        [Fact]
        public void APromptWithoutCarriageReturnIsAReply()
        {
            int port = Serve("UserName", null);
            var connection = new GCConnect();
            connection.ConnectTcp("127.0.0.1", port);
            Assert.Equal("UserName", connection.WaitForResponse());
        }

        [Fact]
        public void ARefusedPortGivesFalse()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener leaves a port that was free a moment ago with nothing bound,
            // so the connect is refused.
            listener.Stop();
            Assert.False(new GCConnect().ConnectTcp("127.0.0.1", port));
        }

        [Fact]
        public void WaitingPastTimeoutThrows()
        {
            int port = Serve("710-1005-05\r", null);
            var connection = new GCConnect();
            connection.ConnectTcp("127.0.0.1", port);
            // The greeting arrives but never contains Update Success, and the server holds the
            // socket well past this timeout.
            connection.Timeout = 300;
            Assert.Throws<TimeoutException>(() => connection.WaitForResponseWith("Update Success"));
        }
    }
}

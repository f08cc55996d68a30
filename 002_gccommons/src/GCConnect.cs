using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace gc_commons
{
    /// <summary>
    /// The TCP command connection of a unit. Replies are lines ending in '\r'; a prompt such as
    /// "UserName" may come without one and counts as a reply once nothing more arrives for a
    /// moment. Received text waits in one buffer, so a background reader and a command can share
    /// the connection: each takes only the line it waits for.
    /// </summary>
    public class GCConnect
    {
        private const int PROMPT_QUIET_MS = 200;

        private TcpClient client;
        private NetworkStream stream;
        private readonly StringBuilder pending = new StringBuilder();
        private readonly object bufferLock = new object();
        private DateTime lastReceived;

        /// <summary>
        /// Milliseconds to wait for a connection or a reply; 0 waits without limit.
        /// </summary>
        public int Timeout { get; set; } = 5000;

        /// <summary>
        /// True when connected, false when the unit refuses the port. Throws TimeoutException when
        /// nothing answers within Timeout.
        /// </summary>
        public bool ConnectTcp(string host, int port)
        {
            DisconnectTcp();
            client = new TcpClient();
            try
            {
                var connecting = client.ConnectAsync(host, port);
                if (!connecting.Wait(Timeout > 0 ? Timeout : System.Threading.Timeout.Infinite))
                {
                    client.Close();
                    throw new TimeoutException("No answer from " + host + ":" + port);
                }
            }
            catch (AggregateException e)
            {
                client.Close();
                var socketError = e.InnerException as SocketException;
                if (socketError != null && socketError.SocketErrorCode == SocketError.ConnectionRefused)
                {
                    return false;
                }
                if (socketError != null && socketError.SocketErrorCode == SocketError.TimedOut)
                {
                    throw new TimeoutException(socketError.Message);
                }
                throw e.InnerException;
            }
            stream = client.GetStream();
            lock (bufferLock)
            {
                pending.Clear();
            }
            return true;
        }

        public void DisconnectTcp()
        {
            if (client != null)
            {
                client.Close();
            }
        }

        public void SendData(string data)
        {
            byte[] bytes = StrToByteArray(data);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static byte[] StrToByteArray(string str)
        {
            return Encoding.ASCII.GetBytes(str);
        }

        /// <summary>
        /// Sends the command and returns the line of its reply that contains one of expected, or
        /// its first line when none is given. Text received before the command is dropped.
        /// Returns an empty reply when the connection was refused.
        /// </summary>
        public string RunCommand(string command, params string[] expected)
        {
            if (stream == null)
            {
                return "";
            }
            lock (bufferLock)
            {
                ReadAvailable();
                pending.Clear();
            }
            SendData(command);
            return WaitForResponseWith(expected);
        }

        public string RunCommandAnyResponse(string command)
        {
            return RunCommand(command);
        }

        public string WaitForResponse()
        {
            return WaitForResponseWith();
        }

        /// <summary>
        /// Waits for a line that contains one of expected (any line when none is given), returns
        /// it with its '\r' and drops the lines before it. Throws TimeoutException past Timeout.
        /// </summary>
        public string WaitForResponseWith(params string[] expected)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (true)
            {
                lock (bufferLock)
                {
                    ReadAvailable();
                    string line = TakeLine(expected);
                    if (line != null)
                    {
                        return line;
                    }
                }
                if (Timeout > 0 && waited.ElapsedMilliseconds > Timeout)
                {
                    throw new TimeoutException("No reply from the unit within " + Timeout + " ms.");
                }
                Thread.Sleep(10);
            }
        }

        private void ReadAvailable()
        {
            if (stream == null)
            {
                throw new InvalidOperationException("Not connected.");
            }
            if (client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0)
            {
                throw new System.IO.IOException("The unit closed the connection.");
            }
            byte[] buffer = new byte[4096];
            while (client.Available > 0)
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                pending.Append(Encoding.ASCII.GetString(buffer, 0, read));
                lastReceived = DateTime.Now;
            }
        }

        private string TakeLine(string[] expected)
        {
            string text = pending.ToString();
            int start = 0;
            while (start < text.Length)
            {
                int end = text.IndexOf('\r', start);
                if (end < 0 && DateTime.Now.Subtract(lastReceived).TotalMilliseconds < PROMPT_QUIET_MS)
                {
                    return null;
                }
                int length = (end < 0 ? text.Length : end + 1) - start;
                string line = text.Substring(start, length);
                if (expected.Length == 0 || Array.Exists(expected, token => line.Contains(token)))
                {
                    pending.Remove(0, start + length);
                    return line;
                }
                start += length;
            }
            return null;
        }
    }
}

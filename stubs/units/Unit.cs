// Stand-in units: one of the maker's network units (iTach, Flex, GC100, GC200), played on its own
// address. It keeps its state, answers from it and changes it as commands and uploads arrive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace StandInUnits
{
    /// <summary>
    /// Plays one unit on its own address: Start opens the command, firmware and serial-learner
    /// ports and a beacon thread according to Kind, and every session reads and changes the same
    /// fields, codes and serial settings under locks. Rebooting only silences the beacon for
    /// RebootSeconds, while the TCP and HTTP ports keep answering, unlike a real unit, which drops
    /// off the network while it restarts. A sendir command is only checked for its part count and
    /// connector number, then logged and answered with completeir, whereas a real unit emits the IR
    /// on the connector.
    /// </summary>
    public class Unit
    {
        public static readonly Regex VersionPattern = new Regex(@"\d{3}-\d{4}-\d+[A-Za-z0-9]*");

        public string Kind { get; set; }
        public string Address { get; set; }
        public string MAC { get; set; }
        public string Host { get; set; }
        public string Password { get; set; }
        public string Login { get; set; }
        public string LoginPassword { get; set; }
        public bool Locked { get; set; }
        public bool NoLearner { get; set; }
        public string Codes { get; set; }
        public Dictionary<string, string> Fields { get; set; }

        /// <summary>
        /// Files stored on the unit by name: web pages and settings files.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public string LedPattern;
        public string Network;

        private readonly object stateLock = new object();
        private DateTime rebootUntil = DateTime.MinValue;
        private string[] codes = new string[0];
        /// <summary>
        /// A GC100's serial connectors ("1:1", "1:2") set to the GC-IRL's 9600 baud.
        /// </summary>
        private readonly HashSet<string> serialAt9600 = new HashSet<string>();

        public string Field(string key)
        {
            lock (stateLock)
            {
                string value;
                return Fields.TryGetValue(key, out value) ? value : "";
            }
        }

        public void SetField(string key, string value)
        {
            lock (stateLock)
            {
                Fields[key] = value;
            }
        }

        public string Revision { get { return Field("Revision"); } }

        public bool IsWifi
        {
            get { return Regex.IsMatch(Revision, @"-(1001|1007|1010|2000)-"); }
        }

        public bool Rebooting { get { return DateTime.Now < rebootUntil; } }

        public void Reboot(int seconds)
        {
            Program.Log(this, "reboots");
            rebootUntil = DateTime.Now.AddSeconds(seconds);
        }

        /// <summary>
        /// Takes the version written in a firmware image. False when the image carries none, or
        /// one for another kind of unit.
        /// </summary>
        public bool AdoptFirmware(string image)
        {
            Match version = VersionPattern.Match(image);
            string deviceId = Revision.Split('-').Length > 1 ? Revision.Split('-')[1] : "";
            if (!version.Success || version.Value.Split('-')[1] != deviceId)
            {
                Program.Log(this, "refuses firmware without a version for device " + deviceId);
                return false;
            }
            SetField("Revision", version.Value);
            Program.Log(this, "now runs " + version.Value);
            return true;
        }

        public string BeaconText()
        {
            var text = new StringBuilder("AMXB");
            string make = Field("Make");
            text.AppendFormat("<-UUID={0}>", Kind == "GC100" ? "GC100_" + MAC + "_" + make : make + "_" + MAC);
            lock (stateLock)
            {
                foreach (var field in Fields)
                {
                    string value = field.Value;
                    if (field.Key == "Config-Ver" && Files.ContainsKey("version.csv"))
                    {
                        value = Encoding.ASCII.GetString(Files["version.csv"]).Split(',')[0].Trim();
                    }
                    text.AppendFormat("<-{0}={1}>", field.Key, value);
                }
            }
            text.AppendFormat("<-Config-URL=http://{0}>", Address);
            return text.ToString();
        }

        public void Start(Settings settings)
        {
            if (Codes != null)
            {
                codes = settings.ReadCodes(Codes);
            }
            if (Kind == "GC200" && Fields.ContainsKey("Config-Ver"))
            {
                Files["version.csv"] = Encoding.ASCII.GetBytes(Fields["Config-Ver"]);
            }
            new HttpFace(this, settings).Start();
            if (Kind != "GC200")
            {
                Listen(4998, CommandSession);
            }
            if (Kind == "iTach")
            {
                Listen(49990, client => FirmwareSession(client, settings));
            }
            if (Kind == "GC100")
            {
                Listen(4999, client => SerialLearnerSession(client, "1:1"));
                Listen(5000, client => SerialLearnerSession(client, "1:2"));
            }
            new Thread(() => SendBeacons(settings)) { IsBackground = true }.Start();
        }

        private void SendBeacons(Settings settings)
        {
            var sender = new UdpClient(new IPEndPoint(IPAddress.Parse(Address), 0));
            sender.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Parse(Address).GetAddressBytes());
            sender.MulticastLoopback = true;
            var group = new IPEndPoint(IPAddress.Parse("239.255.250.250"), 9131);
            while (true)
            {
                if (!Rebooting)
                {
                    byte[] beacon = Encoding.ASCII.GetBytes(BeaconText());
                    sender.Send(beacon, beacon.Length, group);
                    Program.Log(this, "beacon " + Revision);
                }
                Thread.Sleep(settings.BeaconSeconds * 1000);
            }
        }

        /// <summary>
        /// Accepts connections on the port of the unit's address, one thread and session each.
        /// </summary>
        public void Listen(int port, Action<TcpClient> session)
        {
            var listener = new TcpListener(IPAddress.Parse(Address), port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        try
                        {
                            session(client);
                        }
                        catch (Exception e)
                        {
                            if (!(e is IOException || e is ObjectDisposedException || e is SocketException))
                            {
                                Program.Log(this, "port " + port + ": " + e);
                            }
                        }
                        finally
                        {
                            client.Close();
                        }
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads one line ending in '\r' (a following '\n' is skipped); null when the peer closes.
        /// </summary>
        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            while (true)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return null;
                }
                if (b == '\r')
                {
                    return line.ToString();
                }
                if (b != '\n')
                {
                    line.Append((char)b);
                }
            }
        }

        /// <summary>
        /// TCP 4998, the command port.
        /// </summary>
        private void CommandSession(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            Thread learning = null;
            bool learn = false;
            string command;
            while ((command = ReadLine(stream)) != null)
            {
                Program.Log(this, "command " + command);
                string[] parts = command.Split(',');
                switch (parts[0])
                {
                    case "getversion":
                        Write(stream, (Kind == "GC100" ? "version,0," : "") + Revision + "\r");
                        break;
                    case "getmac":
                        Write(stream, "MACaddress," + MAC + "\r");
                        break;
                    case "getdevices":
                        Write(stream, string.Join("", ModuleList().Select(m => "device," + m + "\r")) + "endlistdevices\r");
                        break;
                    case "get_IRL":
                        if (NoLearner || codes.Length == 0)
                        {
                            Write(stream, "IR Learner Unavailable\r");
                            break;
                        }
                        Write(stream, "IR Learner Enabled\r");
                        learn = true;
                        learning = new Thread(() =>
                        {
                            for (int i = 0; learn; i++)
                            {
                                Thread.Sleep(1000);
                                lock (stream)
                                {
                                    if (learn)
                                    {
                                        Write(stream, codes[i % codes.Length] + "\r");
                                    }
                                }
                            }
                        }) { IsBackground = true };
                        learning.Start();
                        break;
                    case "stop_IRL":
                        lock (stream)
                        {
                            learn = false;
                            Write(stream, "IR Learner Disabled\r");
                        }
                        break;
                    case "sendir":
                        Write(stream, SendIR(parts) + "\r");
                        break;
                    case "setbrand":
                        if (parts.Length > 3)
                        {
                            SetField("Make", parts[1]);
                            SetField("Model", parts[2]);
                            Host = parts[3];
                        }
                        Write(stream, command + "\r");
                        break;
                    case "setmac":
                        if (parts.Length > 1)
                        {
                            MAC = parts[1];
                        }
                        if (parts.Length > 4)
                        {
                            SetField("Make", parts[2]);
                            SetField("Model", parts[3]);
                            Host = parts[4];
                        }
                        Write(stream, command + "\r");
                        break;
                    case "set_SERIAL":
                        if (parts.Length > 2)
                        {
                            lock (serialAt9600)
                            {
                                if (parts[2] == "9600") serialAt9600.Add(parts[1]);
                                else serialAt9600.Remove(parts[1]);
                            }
                        }
                        Write(stream, command.Substring(4) + "\r");
                        break;
                    default:
                        Write(stream, Error("command") + "\r");
                        break;
                }
            }
            learn = false;
        }

        private string[] ModuleList()
        {
            if (Kind == "GC100")
            {
                return new[] { "0,0 ETHERNET", "1,1 SERIAL", "2,3 IR" };
            }
            string kind = Regex.IsMatch(Revision, "-(1007|1009)-") ? "1 SERIAL" : Regex.IsMatch(Revision, "-(1008|1010)-") ? "3 RELAY" : "3 IR";
            return new[] { "0,0 " + (IsWifi ? "WIFI" : "ETHERNET"), "1," + kind };
        }

        /// <summary>
        /// The error code of this model's table for a wrong command, connector or pulse list.
        /// </summary>
        public string Error(string what)
        {
            string[] table;
            if (Kind == "iTach") table = new[] { "ERR_001", "ERR_003", "ERR_010" };
            else if (Kind == "GC100") table = new[] { "Unknown Command 1", "Unknown Command 4", "Unknown Command 10" };
            else table = new[] { "ERR 001", "ERR 003", "ERR IR006" };
            return what == "command" ? table[0] : what == "connector" ? table[1] : table[2];
        }

        /// <summary>
        /// sendir,&lt;connector&gt;,&lt;id&gt;,&lt;frequency&gt;,&lt;repeat&gt;,&lt;offset&gt;,&lt;pulses&gt;...
        /// </summary>
        public string SendIR(string[] parts)
        {
            if (parts.Length < 8)
            {
                return Error("pulses");
            }
            string[] module = parts[1].Split(':');
            int connector;
            if (module.Length != 2 || !int.TryParse(module[1], out connector) || connector < 1 || connector > 3)
            {
                return Error("connector");
            }
            if ((parts.Length - 6) % 2 != 0)
            {
                return Error("pulses");
            }
            Program.Log(this, "sends IR on " + parts[1] + " at " + parts[3] + " Hz, " + (parts.Length - 6) / 2 + " pairs");
            return "completeir," + parts[1] + "," + parts[2];
        }

        /// <summary>
        /// TCP 49990, the iTach firmware port: lock, then login, then the firmware text.
        /// </summary>
        private void FirmwareSession(TcpClient client, Settings settings)
        {
            NetworkStream stream = client.GetStream();
            if (Locked)
            {
                Write(stream, "System Is Locked\r");
                return;
            }
            if (Login != null)
            {
                Write(stream, "UserName");
                if (ReadLine(stream) != Login)
                {
                    Write(stream, "ERROR\r");
                    return;
                }
                Write(stream, "Password");
                if (ReadLine(stream) != LoginPassword)
                {
                    Write(stream, "ERROR\r");
                    return;
                }
            }
            Write(stream, Revision + "\r");

            var image = new MemoryStream();
            byte[] buffer = new byte[4096];
            client.ReceiveTimeout = 1000;
            try
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    image.Write(buffer, 0, read);
                }
            }
            catch (IOException)
            {
                // A second without data ends the image.
            }
            Program.Log(this, "firmware port took " + image.Length + " bytes");
            if (AdoptFirmware(Encoding.ASCII.GetString(image.ToArray())))
            {
                Write(stream, "Update Success\r");
                Reboot(settings.RebootSeconds);
            }
            else
            {
                Write(stream, "Update Failed\r");
            }
        }

        /// <summary>
        /// TCP 4999 and 5000, a GC100's serial connectors with a GC-IRL attached: it sends what it
        /// learns as GC-IRL lines, one a second, once the connector is set to 9600 baud.
        /// </summary>
        private void SerialLearnerSession(TcpClient client, string connector)
        {
            NetworkStream stream = client.GetStream();
            for (int i = 0; codes.Length > 0; i++)
            {
                Thread.Sleep(1000);
                lock (serialAt9600)
                {
                    if (!serialAt9600.Contains(connector)) continue;
                }
                Write(stream, GcIrl.Compress(codes[i % codes.Length]) + "\r");
            }
        }
    }
}

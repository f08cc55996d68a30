// Stand-in units: the HTTP side of a unit, on port 80 of its address, with the paths that
// gc_commons' HttpModels, FirmwareUploader and GC200 and iHelp's updater call.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInUnits
{
    public class HttpFace
    {
        private class Request
        {
            public string Method;
            public string Path;
            public string Authorization;
            public string ContentType;
            public string ContentEncoding;
            public byte[] Body;

            public string Text { get { return Encoding.ASCII.GetString(Body); } }
        }

        private class Reply
        {
            public int Status = 200;
            public string Body = "";
            public string Challenge;

            public static Reply Json(object value)
            {
                return new Reply { Body = JsonConvert.SerializeObject(value) };
            }

            public static Reply Error(int status, string message)
            {
                return new Reply { Status = status, Body = message };
            }
        }

        private readonly Unit unit;
        private readonly Settings settings;

        public HttpFace(Unit unit, Settings settings)
        {
            this.unit = unit;
            this.settings = settings;
        }

        public void Start()
        {
            unit.Listen(80, Serve);
        }

        private void Serve(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            Request request = ReadRequest(stream);
            if (request == null)
            {
                return;
            }
            Reply reply;
            try
            {
                reply = Route(request);
            }
            catch (Exception e)
            {
                reply = Reply.Error(400, e.Message);
            }
            Program.Log(unit, string.Format("HTTP {0} {1} -> {2}", request.Method, request.Path, reply.Status));
            byte[] body = Encoding.UTF8.GetBytes(reply.Body);
            string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\n{4}Connection: close\r\n\r\n",
                reply.Status, StatusText(reply.Status), reply.Body.StartsWith("{") ? "application/json" : "text/plain", body.Length,
                reply.Challenge == null ? "" : "WWW-Authenticate: " + reply.Challenge + "\r\n");
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(body, 0, body.Length);
        }

        private static string StatusText(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 401: return "Unauthorized";
                case 404: return "Not Found";
                default: return "Bad Request";
            }
        }

        private static Request ReadRequest(NetworkStream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return null;
                }
                head.Append((char)b);
            }
            string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] start = lines[0].Split(' ');
            var request = new Request { Method = start[0], Path = start[1] };
            int length = 0;
            bool chunked = false;
            foreach (string line in lines.Skip(1))
            {
                int colon = line.IndexOf(':');
                string name = line.Substring(0, colon).Trim().ToLowerInvariant();
                string value = line.Substring(colon + 1).Trim();
                if (name == "content-length") length = int.Parse(value);
                if (name == "authorization") request.Authorization = value;
                if (name == "content-type") request.ContentType = value;
                if (name == "content-encoding") request.ContentEncoding = value;
                if (name == "transfer-encoding" && value.ToLowerInvariant() == "chunked") chunked = true;
                if (name == "expect" && value.ToLowerInvariant() == "100-continue")
                {
                    byte[] goOn = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                    stream.Write(goOn, 0, goOn.Length);
                }
            }
            request.Body = chunked ? ReadChunks(stream) : ReadExactly(stream, length);
            return request;
        }

        private static byte[] ReadExactly(Stream stream, int length)
        {
            byte[] body = new byte[length];
            int done = 0;
            while (done < length)
            {
                int read = stream.Read(body, done, length - done);
                if (read <= 0)
                {
                    throw new IOException("Body cut short.");
                }
                done += read;
            }
            return body;
        }

        private static byte[] ReadChunks(Stream stream)
        {
            var body = new MemoryStream();
            while (true)
            {
                var size = new StringBuilder();
                int b;
                while ((b = stream.ReadByte()) != '\n')
                {
                    if (b < 0) throw new IOException("Chunk cut short.");
                    if (b != '\r') size.Append((char)b);
                }
                int length = Convert.ToInt32(size.ToString().Split(';')[0].Trim(), 16);
                byte[] chunk = ReadExactly(stream, length + 2);
                if (length == 0)
                {
                    return body.ToArray();
                }
                body.Write(chunk, 0, length);
            }
        }

        private Reply Route(Request request)
        {
            string path = request.Path.Split('?')[0];
            string call = request.Method + " " + path;
            if (unit.Kind == "Flex") return FlexRoute(request, call);
            if (unit.Kind == "GC200") return GC200Route(request, call);
            if (unit.Kind == "iTach") return ITachRoute(request, call);
            return Reply.Error(404, "No web server");
        }

        private Reply Upgrade(Request request, bool reboot)
        {
            if (!unit.AdoptFirmware(request.Text))
            {
                return Reply.Error(400, "Firmware image not valid for this unit");
            }
            if (reboot)
            {
                unit.Reboot(settings.RebootSeconds);
            }
            return Reply.Json(new { status = "upgraded", firmware = unit.Revision });
        }

        private Reply Store(string name, byte[] content)
        {
            lock (unit.Files)
            {
                unit.Files[name] = content;
            }
            return Reply.Json(new { stored = name, bytes = content.Length });
        }

        private Reply Format()
        {
            lock (unit.Files)
            {
                unit.Files.Clear();
            }
            return Reply.Json(new { status = "formatted" });
        }

        private Reply Network(Request request)
        {
            if (!unit.IsWifi)
            {
                return Reply.Error(404, "Not a WiFi unit");
            }
            JObject network = JObject.Parse(request.Text);
            if (string.IsNullOrEmpty((string)network["Ssid"]))
            {
                return Reply.Error(400, "SSID missing");
            }
            unit.Network = network.ToString(Formatting.None);
            Program.Log(unit, "joins network " + network["Ssid"]);
            return Reply.Json(network);
        }

        private int MinorVersion()
        {
            Match minor = Regex.Match(unit.Revision, @"^\d+-\d+-(\d+)");
            return minor.Success ? int.Parse(minor.Groups[1].Value) : 0;
        }

        private Reply FlexRoute(Request request, string call)
        {
            Match file = Regex.Match(call, "^PUT /api/host/storage/files/www/(.+)$");
            Match irPort = Regex.Match(call, "^POST /api/v1/irports/(\\d+)/sendir/?$");
            if (call == "GET /api/host/id")
            {
                return Reply.Json(new { Make = unit.Field("Make"), Model = unit.Field("Model"), BoardVersion = 1, Firmware = unit.Revision, Board = unit.Field("PCB_PN"), MACaddress = unit.MAC });
            }
            if (call == "GET /api/v1/version/")
            {
                return Reply.Json(new { Make = unit.Field("Make"), Model = unit.Field("Model"), Host = unit.Host, FirmwareVersion = unit.Revision });
            }
            // Firmware below minor version 23 takes images at api/v1/version, later ones at
            // api/host/upgrade.
            if (call == "POST /api/v1/version" && MinorVersion() < 23 || call == "POST /api/host/upgrade" && MinorVersion() >= 23)
            {
                return Upgrade(request, true);
            }
            if (file.Success)
            {
                // A page sent as gzip must be gzip data (1F 8B first), or the unit can't serve it.
                if (request.ContentEncoding == "gzip" && !(request.Body.Length > 1 && request.Body[0] == 0x1F && request.Body[1] == 0x8B))
                {
                    return Reply.Error(400, "Not gzip data");
                }
                return Store(file.Groups[1].Value, request.Body);
            }
            if (call == "POST /api/v1/disk/format/")
            {
                return Format();
            }
            if (irPort.Success)
            {
                JObject code = JObject.Parse(request.Text);
                string[] parts = string.Format("sendir,1:{0},1,{1},{2},1,{3}", irPort.Groups[1].Value, code["frequency"], code["repeat"], code["irCode"]).Split(',');
                string result = unit.SendIR(parts);
                return result.StartsWith("completeir") ? Reply.Json(new { result }) : Reply.Error(400, result);
            }
            if (call == "POST /api/v1/network/")
            {
                return Network(request);
            }
            return Reply.Error(404, "Unknown path");
        }

        private Reply GC200Route(Request request, string call)
        {
            Match file = Regex.Match(call, "^PUT /api/host/storage/files/(.+)$");
            var unitPart = new { SN = unit.Field("Unit_SN"), address = unit.Field("Unit_Addr") };
            if (call == "GET /api/host/id")
            {
                return Reply.Json(new { MACaddress = unit.MAC, make = unit.Field("Make"), model = unit.Field("Model"), host = unit.Host, line = unit.Field("Line"), firmware = unit.Revision, board = unit.Field("PCB_PN"), unit = unitPart });
            }
            if (call == "PUT /api/host/id")
            {
                if (request.Authorization != "HostID " + unit.Password)
                {
                    return Reply.Error(401, "Wrong HostID");
                }
                JObject id = JObject.Parse(request.Text);
                if (id["MACaddress"] != null) unit.MAC = (string)id["MACaddress"];
                if (id["make"] != null) unit.SetField("Make", (string)id["make"]);
                if (id["model"] != null) unit.SetField("Model", (string)id["model"]);
                if (id["host"] != null) unit.Host = (string)id["host"];
                if (id["line"] != null) unit.SetField("Line", (string)id["line"]);
                return Reply.Json(new { MACaddress = unit.MAC });
            }
            if (call == "GET /api/host/id/unit")
            {
                return Reply.Json(unitPart);
            }
            if (call == "GET /version.csv")
            {
                lock (unit.Files)
                {
                    byte[] version;
                    return unit.Files.TryGetValue("version.csv", out version) ? new Reply { Body = Encoding.ASCII.GetString(version) } : Reply.Error(404, "No version.csv");
                }
            }
            if (call == "POST /api/host/storage/validate/manifest.csv")
            {
                lock (unit.Files)
                {
                    byte[] manifest;
                    if (!unit.Files.TryGetValue("manifest.csv", out manifest))
                    {
                        return Reply.Error(404, "No manifest.csv");
                    }
                    string[] missing = Encoding.ASCII.GetString(manifest).Split(new[] { '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(name => name.Trim()).Where(name => name != "" && !unit.Files.ContainsKey(name)).ToArray();
                    return missing.Length == 0 ? Reply.Json(new { valid = true }) : Reply.Error(400, "Missing: " + string.Join(" ", missing));
                }
            }
            if (call == "PUT /api/host/LEDs/1")
            {
                unit.LedPattern = (string)JObject.Parse(request.Text)["sequence"];
                Program.Log(unit, "LED pattern " + unit.LedPattern);
                return Reply.Json(new { sequence = unit.LedPattern });
            }
            if (call == "POST /api/host/storage/format/")
            {
                return Format();
            }
            if (call == "POST /api/host/reset/")
            {
                unit.Reboot(settings.RebootSeconds);
                return Reply.Json(new { status = "rebooting" });
            }
            if (file.Success)
            {
                return Store(file.Groups[1].Value, request.Body);
            }
            if (call == "POST /api/host/upgrade")
            {
                return Upgrade(request, false);
            }
            return Reply.Error(404, "Unknown path");
        }

        private Reply ITachRoute(Request request, string call)
        {
            if (call == "POST /mpfsupload")
            {
                if (unit.Login != null && request.Authorization != "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(unit.Login + ":" + unit.LoginPassword)))
                {
                    return new Reply { Status = 401, Body = "Login needed", Challenge = "Basic realm=\"iTach\"" };
                }
                Match part = Regex.Match(request.ContentType ?? "", "boundary=(.+)$");
                string body = Encoding.GetEncoding(28591).GetString(request.Body);
                Match file = Regex.Match(body, "filename=\"([^\"]*)\"\r\n(?:[^\r\n]+\r\n)*\r\n");
                if (!part.Success || !file.Success)
                {
                    return Reply.Error(400, "No file in the upload");
                }
                int start = file.Index + file.Length;
                int end = body.IndexOf("\r\n--" + part.Groups[1].Value, start, StringComparison.Ordinal);
                return Store(file.Groups[1].Value, Encoding.GetEncoding(28591).GetBytes(body.Substring(start, end - start)));
            }
            if (call == "POST /api/v1/network/")
            {
                return Network(request);
            }
            return Reply.Error(404, "Unknown path");
        }
    }
}

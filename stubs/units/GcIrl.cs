// Stand-in units: a GC-IRL IR learner, on a GC100's serial connector or on a serial port (the far
// end of a pty pair that stubs/run makes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace StandInUnits
{
    public static class GcIrl
    {
        /// <summary>
        /// Writes a sendir line as a GC-IRL line: a pulse pair that was written out before is sent
        /// again as a letter right after the previous pair, A for the first written pair.
        /// </summary>
        public static string Compress(string sendir)
        {
            string[] parts = sendir.Trim().Split(',');
            var text = new StringBuilder("GC-IRL," + parts[3]);
            var written = new List<string>();
            for (int i = 6; i + 1 < parts.Length; i += 2)
            {
                string pair = parts[i] + "," + parts[i + 1];
                int index = written.IndexOf(pair);
                if (index >= 0 && index < 26)
                {
                    text.Append((char)('A' + index));
                }
                else
                {
                    written.Add(pair);
                    text.Append("," + pair);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Serves the learner on the pty end at path, opening it again whenever the other side
        /// closes: "gv" gives its version, "id" its name, and "e4" starts sending learned codes.
        /// </summary>
        public static void Serve(string path, string[] codes)
        {
            while (true)
            {
                try
                {
                    using (var port = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
                    {
                        Session(port, codes);
                    }
                }
                catch (Exception e)
                {
                    if (!(e is IOException || e is FileNotFoundException || e is UnauthorizedAccessException))
                    {
                        Console.WriteLine("GC-IRL: " + e.Message);
                    }
                }
                Thread.Sleep(500);
            }
        }

        private static void Session(FileStream port, string[] codes)
        {
            var line = new StringBuilder();
            bool learning = false;
            while (true)
            {
                int b = port.ReadByte();
                if (b < 0)
                {
                    return;
                }
                if (b != '\r' && b != '\n')
                {
                    line.Append((char)b);
                    continue;
                }
                string command = line.ToString();
                line.Clear();
                if (command == "")
                {
                    continue;
                }
                Console.WriteLine("GC-IRL: command " + command);
                if (command == "gv")
                {
                    Send(port, "ver,GC-IRL,1.0\r");
                }
                else if (command == "id")
                {
                    Send(port, "device,GC-IRL\r");
                }
                else if (command == "e4" && !learning && codes.Length > 0)
                {
                    learning = true;
                    new Thread(() =>
                    {
                        try
                        {
                            for (int i = 0; ; i++)
                            {
                                Thread.Sleep(1000);
                                Send(port, Compress(codes[i % codes.Length]) + "\r");
                            }
                        }
                        catch (Exception)
                        {
                            // The port closed.
                        }
                    }) { IsBackground = true }.Start();
                }
            }
        }

        private static void Send(FileStream port, string text)
        {
            lock (port)
            {
                byte[] bytes = Encoding.ASCII.GetBytes(text);
                port.Write(bytes, 0, bytes.Length);
                port.Flush();
            }
        }
    }
}

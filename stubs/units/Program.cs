// Stand-in units: plays the maker's network units from a units file, for iHelp and gc_commons to
// find and talk to. stubs/run starts it inside a private network namespace.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;

namespace StandInUnits
{
    public class Settings
    {
        public int BeaconSeconds { get; set; } = 2;
        public int RebootSeconds { get; set; } = 4;
        public string SerialLearnerPath { get; set; }
        public string SerialLearnerCodes { get; set; }
        public List<Unit> Units { get; set; }

        [JsonIgnore]
        public string Folder { get; set; }

        /// <summary>
        /// The sendir lines of a codes file beside the units file.
        /// </summary>
        public string[] ReadCodes(string name)
        {
            return File.ReadAllLines(Path.Combine(Folder, name)).Where(line => line.Trim() != "").ToArray();
        }
    }

    public static class Program
    {
        private static readonly object logLock = new object();

        public static void Log(Unit unit, string what)
        {
            lock (logLock)
            {
                Console.WriteLine("{0:HH:mm:ss} {1} {2} {3}", DateTime.Now, unit.Kind, unit.Address, what);
            }
        }

        /// <summary>
        /// units.exe [units.json] plays the units; units.exe --list [units.json] prints each unit's
        /// address and MAC, and the GC-IRL's serial port, for stubs/run to make them.
        /// </summary>
        public static int Main(string[] args)
        {
            bool list = args.Length > 0 && args[0] == "--list";
            string file = args.Skip(list ? 1 : 0).FirstOrDefault() ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "units.json");
            var settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(file));
            settings.Folder = Path.GetDirectoryName(Path.GetFullPath(file));

            if (list)
            {
                foreach (Unit unit in settings.Units)
                {
                    Console.WriteLine("{0} {1}", unit.Address, unit.MAC);
                }
                if (settings.SerialLearnerPath != null)
                {
                    Console.WriteLine("pty " + settings.SerialLearnerPath);
                }
                return 0;
            }

            foreach (Unit unit in settings.Units)
            {
                unit.Start(settings);
                Log(unit, "ready, MAC " + unit.MAC);
            }
            if (settings.SerialLearnerPath != null)
            {
                string[] codes = settings.ReadCodes(settings.SerialLearnerCodes);
                new Thread(() => GcIrl.Serve(settings.SerialLearnerPath + ".unit", codes)) { IsBackground = true }.Start();
                Console.WriteLine("GC-IRL on the serial port " + settings.SerialLearnerPath);
            }
            Console.WriteLine("units ready");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

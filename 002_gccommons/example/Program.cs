using System;
using System.Collections.Generic;
using System.Threading;
using gc_commons.Devices;
using gc_commons.Learners;

namespace gc_commons.Example
{
    /// <summary>
    /// learn ADDRESS|SERIALPORT [COUNT]: learns COUNT IR codes (default 2) from a unit, or from a
    /// GC-IRL on a serial port, prints them, and sends the first one back to a unit.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: learn ADDRESS|SERIALPORT [COUNT]");
                return 2;
            }
            string target = args[0];
            int count = args.Length > 1 ? int.Parse(args[1]) : 2;

            // A GC-IRL can't be asked what it is, so a serial port makes one directly.
            bool serial = target.StartsWith("/") || target.StartsWith("COM");
            Device device = serial ? new GCIRL { Address = target } : DeviceFactory.buildDevice(target);
            Learner learner = device == null ? null : device.GetNewLearner();
            if (learner == null)
            {
                Console.WriteLine("Could not connect to a learner at " + target);
                return 1;
            }

            var codes = new List<string>();
            var learned = new ManualResetEventSlim();
            learner.StartLearn(code =>
            {
                lock (codes)
                {
                    if (codes.Count < count)
                    {
                        codes.Add(code.Trim());
                        Console.WriteLine("Learned: " + code.Trim());
                        if (codes.Count == count) learned.Set();
                    }
                }
            });
            learned.Wait();
            learner.StopLearn();

            if (learner is TcpLearner)
            {
                Console.WriteLine("Sent back: " + ((TcpLearner)learner).SendIR(codes[0] + "\r").Trim());
            }
            learner.Disconnect();
            return 0;
        }
    }
}

using System;
using System.IO;
using System.Reflection;
using System.Threading;
using gc_commons.Devices;
using iHelp;
using OEMConfigurator;
using Xunit;

// The tests share the stand-in units (stubs/run) and the beacon port, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iHelp.Tests
{
    static class Helpers
    {
        public static void LoadOEM()
        {
            if (Program.OEM == null)
            {
                Program.OEM = OEMConfig.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OEM"));
            }
        }

        public static object Call(object target, string method, params object[] args)
        {
            Type type = target.GetType();
            MethodInfo info;
            while ((info = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)) == null)
            {
                type = type.BaseType;
            }
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static T Get<T>(object target, string field)
        {
            return (T)Field(target, field).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
        }

        private static FieldInfo Field(object target, string field)
        {
            Type type = target.GetType();
            FieldInfo info;
            while ((info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)) == null)
            {
                type = type.BaseType;
            }
            return info;
        }

        /// <summary>
        /// Lets the form's thread handle what was posted to it until the condition holds, for up
        /// to ten seconds.
        /// </summary>
        public static void PumpUntil(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// An iTach-family beacon of the OEM make from 10.77.0.9, with extra fields.
        /// </summary>
        public static Beacon MakeBeacon(string mac, string revision, string extra = "", string make = "NorsaVio")
        {
            return Beacon.MakeBeacon(string.Format("AMXB<-UUID={0}_{1}><-SDKClass=Utility><-Make={0}><-Model=iTachIP2IR><-Revision={2}><-Pkg_Level=GCPK002><-PCB_PN=025-0030-10>{3}<-Config-URL=http://10.77.0.9>", make, mac, revision, extra));
        }

        /// <summary>
        /// Follows one stand-in unit by its beacons as frmBeaconList does: the first beacon makes
        /// the row, later ones update it and are counted.
        /// </summary>
        public static BeaconContainer Follow(BeaconListener listener, string address)
        {
            BeaconContainer container = null;
            var found = new ManualResetEventSlim();
            listener.Start(beacon =>
            {
                if (beacon.Device.Address != address)
                {
                    return;
                }
                if (container == null)
                {
                    beacon.RegisterNewBeacon();
                    container = new BeaconContainer(beacon);
                    found.Set();
                }
                else
                {
                    container.Beacon.Update(beacon);
                    container.Beacon.RegisterNewBeacon();
                }
            });
            Assert.True(found.Wait(15000), "no beacon from " + address);
            return container;
        }

        /// <summary>
        /// Runs one SingleUpdater to its done callback.
        /// </summary>
        public static Tuple<bool, string> RunUpdate(DeviceContainer item, bool force = false, string user = null, string password = null)
        {
            Tuple<bool, string> result = null;
            var done = new ManualResetEventSlim();
            var updater = new SingleUpdater(item, status => { }, (success, message) => { result = Tuple.Create(success, message); done.Set(); }, force);
            if (user != null)
            {
                updater.SetLogin(user, password);
            }
            updater.StartUpdate();
            Assert.True(done.Wait(150000), "the update did not finish");
            return result;
        }
    }
}

/*
 * Creates Device objects either from a live unit or from a version string. buildDevice tries a TCP
 * connection first. When the connection succeeds, the trimmed getversion reply decides the
 * subclass; when it fails or times out, the unit is treated as a GC200. In every path the address
 * is set before Populate runs, and a WebException from Populate yields null.
 */
using System;
using System.Text.RegularExpressions;
using gc_commons.Learners;
namespace gc_commons.Devices
{
    public class DeviceFactory
    {
        public static Device buildDevice(string ipAddress)
        {
            Device device;
            GCConnect gcCon = new GCConnect();
            Boolean result = false;
            try
            {
                // A TimeoutException counts as no connection; any other exception from ConnectTcp
                // propagates to the caller.
                result = gcCon.ConnectTcp(ipAddress, TcpLearner.TCP_PORT);
            }
            catch (TimeoutException)
            {
                result = false;
            }

            if (result)
            {
                String version = gcCon.RunCommandAnyResponse("getversion\r");
                gcCon.DisconnectTcp();
                // The reply is trimmed before classification, so surrounding line breaks never
                // reach Version.
                device = DeviceFactory.buildDeviceFromVersion(version.Trim());
                device.Address = ipAddress;
                try
                {
                    device.Populate();
                }
                catch (System.Net.WebException)
                {
                    return null;
                }
            }
            else
            {
                //Only GC200 doesn't answer on port 4998
                device = new GC200();
                device.Address = ipAddress;
                try
                {
                    device.Populate();
                }
                catch (System.Net.WebException)
                {
                    return null;
                }
            }
            return device;
        }

        /// <summary>
        /// Skips the TCP probe and treats the address as a GC200 directly, returning null on a
        /// WebException from Populate.
        /// </summary>
        public static gc_commons.Devices.GC200 buildGC200Device(string IPAddress)
        {
            gc_commons.Devices.GC200 device = new gc_commons.Devices.GC200();
            device.Address = IPAddress;
            try
            {
                device.Populate();
            }
            catch (System.Net.WebException)
            {
                return null;
            }
            return device;
        }

        /// <summary>
        /// The pattern is unanchored, so three digits, a dash, four digits, a dash and a digit
        /// anywhere in the string count as a match and are split three ways. Any other string,
        /// including an empty one, gives a GC100. Example: 710-3000-20 matches, lacks 710-4 and
        /// contains 3000, so it becomes a Flex.
        /// </summary>
        public static gc_commons.Devices.Device buildDeviceFromVersion(String version)
        {
            gc_commons.Devices.Device device;
            if (Regex.IsMatch(version, @"\d{3}-\d{4}-\d+.*"))
            {
                if (version.Contains("710-4"))
                {
                    device = new GC200();
                }
                else if (version.Contains("2000") || version.Contains("3000"))
                {
                    device = new Flex();
                }
                else
                {
                    device = new iTach();
                }
            }
            else
            {
                device = new GC100();
            }
            device.Version = version;
            return device;
        }
    }
}

/*
 * Turns one received beacon text into a Beacon that wraps a Device, and tracks how often and how
 * recently that unit's beacon was heard. MakeBeacon picks one of three parsers by substrings of
 * the raw text. Each parser splits the text into key/value pairs with ParseBeaconToDict, reads
 * fields through GetValueFromBeacon (empty string for a missing key) and fills the matching Device
 * subclass. Beacons that end up with no MAC or host address are dropped. A known Beacon is
 * refreshed from a newer one with Update, and callers call RegisterNewBeacon on each arrival so
 * IsStale and IsExpired measure time since the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace gc_commons.Devices
{
    public class Beacon
    {
        /// <summary>
        /// Raw beacon text as received. The PGM and webpage checks search it, and Update replaces
        /// it with the newest copy.
        /// </summary>
        public String Details { get; set; }
        /// <summary>
        /// Starts at 0 in the constructor and goes up by one on each RegisterNewBeacon call.
        /// </summary>
        public int BeaconCount { get; set; }
        /// <summary>
        /// Set by each parser to the subclass chosen for the beacon. Most checks below dereference
        /// it, so it has to be set before they run.
        /// </summary>
        public Device Device { get; set; }

        /// <summary>
        /// Local clock time of the last RegisterNewBeacon call. Until the first call it holds
        /// DateTime's default, so IsStale and IsExpired both report true.
        /// </summary>
        private DateTime LastBeaconTime;

        /// <summary>
        /// Private, so Beacons come only from the static parsers, which assign Device right after
        /// construction.
        /// </summary>
        private Beacon(String beacon)
        {
            BeaconCount = 0;
            Details = beacon;
        }

        /// <summary>
        /// Call this on every arrival of the unit's beacon; the stale and expiry clocks both
        /// restart from here.
        /// </summary>
        public void RegisterNewBeacon()
        {
            BeaconCount++;
            LastBeaconTime = DateTime.Now;
        }

        /// <summary>
        /// GC100 units get a longer window. Example: 30 seconds since the last beacon is stale for
        /// any other device (over 22) but not for a GC100 (needs over 120).
        /// </summary>
        public bool IsStale()
        {
            double secondsElapsed = DateTime.Now.Subtract(LastBeaconTime).TotalSeconds;
            return ((secondsElapsed > 22) && !(Device is GC100)) || (secondsElapsed > 120);
        }

        /// <summary>
        /// Same shape as IsStale with later limits: over 60 seconds for non-GC100 devices, over 180
        /// for a GC100. Example: 100 seconds is expired for an iTach but not for a GC100.
        /// </summary>
        public bool IsExpired()
        {
            double secondsElapsed = DateTime.Now.Subtract(LastBeaconTime).TotalSeconds;
            return ((secondsElapsed > 60) && !(Device is GC100)) || (secondsElapsed > 180);
        }

        /// <summary>
        /// True when the raw text carries the PGM_Incomplete marker, unless the device's
        /// MajorVersion is exactly "700".
        /// </summary>
        public Boolean PGMIncomplete()
        {
            return Details.Contains("PGM_Incomplete") && (Device.MajorVersion != "700");
        }

        public Boolean WebpageIncomplete()
        {
            // Same rule as PGMIncomplete for the WebPage_Incomplete marker; MajorVersion "700"
            // always gives false.
            return (Device.MajorVersion != "700") && Details.Contains("WebPage_Incomplete");
        }

        public Boolean WebpageError()
        {
            // This and the Status checks below return false when Status is null. They test
            // substrings, so a Status holding several markers satisfies several checks at once.
            return (Device.Status != null && (Device.Status.Contains("Error:Webpages") || Device.Status.Contains("Error:Config-Files")));
        }

        public Boolean VersionError()
        {
            return (Device.Status != null && Device.Status.Contains("Error:Config-Ver"));
        }

        public Boolean MacError()
        {
            return (Device.Status != null && Device.Status.Contains("Error:MACID"));
        }

        public Boolean FilesystemError()
        {
            return (Device.Status != null && Device.Status.Contains("Error:Filesystem"));
        }

        public Boolean IsDiscoveryBeacon()
        {
            // Uses the same Status substring test as the error checks, looking for the
            // Host:Discover marker.
            return (Device.Status != null && Device.Status.Contains("Host:Discover"));
        }
        #region Parsers


        /// <summary>
        /// Beacon keys for each device family. Several families share the same key text, and each
        /// parser reads only its own family's set.
        /// </summary>
        private const String GC100_BEACON_MODEL = "Model";
        private const String GC100_BEACON_SDK = "SDKClass";
        private const String GC100_BEACON_CONFIGNAME = "Config-Name";
        private const String GC100_BEACON_MAKE = "Make";
        private const String GC100_BEACON_REVISION = "Revision";
        private const String GC100_BEACON_PKG = "Pkg_Level";
        private const String GC100_BEACON_UUID = "UUID";
        private const String GC100_BEACON_CONFIGURL = "Config-URL";
        private const String ITACH_BEACON_MODEL = "Model";
        private const String ITACH_BEACON_SDK = "SDKClass";
        private const String ITACH_BEACON_MAKE = "Make";
        private const String ITACH_BEACON_REVISION = "Revision";
        private const String ITACH_BEACON_PKG = "Pkg_Level";
        private const String ITACH_BEACON_PCB = "PCB_PN";
        private const String ITACH_BEACON_STATUS = "Status";
        private const String ITACH_BEACON_UUID = "UUID";
        private const String ITACH_BEACON_CONFIGURL = "Config-URL";
        private const String GC200_BEACON_MODEL = "Model";
        private const String GC200_BEACON_SDK = "SDKClass";
        private const String GC200_BEACON_MAKE = "Make";
        private const String GC200_BEACON_REVISION = "Revision";
        private const String GC200_BEACON_PKG = "Pkg_Level";
        private const String GC200_BEACON_PCB = "PCB_PN";
        private const String GC200_BEACON_STATUS = "Status";
        private const String GC200_BEACON_UUID = "UUID";
        private const String GC200_BEACON_CONFIGURL = "Config-URL";
        private const String GC200_BEACON_LINE = "Line";
        private const String GC200_BEACON_SERIALNUMBER = "Unit_SN";
        private const String GC200_BEACON_MODADDR = "Unit_Addr";
        private const String GC200_BEACON_CONFIGVERSION = "Config-Ver";
        #endregion

        /// <summary>
        /// Chooses the parser by plain substring. Text containing GC100 goes to the GC100 parser
        /// even if it also contains 710-4, and text with neither goes to the iTach parser, which
        /// itself separates iTach from Flex.
        /// </summary>
        public static Beacon MakeBeacon(string beacon_string)
        {
            Beacon newBeacon;
            
            if (beacon_string.Contains("GC100"))
            {
                newBeacon = Beacon.ParseGC100Beacon(beacon_string);
            }
            else if (beacon_string.Contains("710-4"))
            {
                newBeacon = Beacon.ParseGC200Beacon(beacon_string);
            }
            else
            {
                newBeacon = Beacon.ParseiTachBeacon(beacon_string);
            }

            // Trim comes before the empty test, so a MAC or address made only of whitespace also
            // rejects the beacon.
            if ((newBeacon == null) || String.IsNullOrEmpty(newBeacon.Device.MAC_Address.Trim()) || String.IsNullOrEmpty(newBeacon.Device.Address.Trim()))
                return null;

            return newBeacon;
        }

        /// <summary>
        /// Copies fresh values from a newer beacon for the same unit into this one's Device, in
        /// place. Returns true only when a field shown in the table changed: MAC, address, model,
        /// and for two GC200s the serial number and unit address. Every other field is overwritten
        /// without affecting the result.
        /// </summary>
        public bool Update(Beacon entry)
        {
            bool needsTableChange = false;

            // These are updated correctly to the UI table when they change
            if (this.Device.MAC_Address != entry.Device.MAC_Address)
            {
                this.Device.MAC_Address = entry.Device.MAC_Address;
                needsTableChange = true;
            }
            if (this.Device.Address != entry.Device.Address)
            {
                this.Device.Address = entry.Device.Address;
                needsTableChange = true;
            }
            if (this.Device.Model != entry.Device.Model)
            {
                this.Device.Model = entry.Device.Model;
                needsTableChange = true;
            }

            // The extra fields are copied only when both sides are GC200. If the families differ
            // those fields are left alone, and the Device subclass itself is never replaced.
            if(this.Device is GC200 && entry.Device is GC200)
            {
                GC200 localDevice = (GC200)Device;
                GC200 remoteDevice = (GC200)entry.Device;
                if (localDevice.SerialNumber != remoteDevice.SerialNumber)
                {
                    localDevice.SerialNumber = remoteDevice.SerialNumber;
                    needsTableChange = true;
                }

                if (localDevice.UnitAddress != remoteDevice.UnitAddress)
                {
                    localDevice.UnitAddress = remoteDevice.UnitAddress;
                    needsTableChange = true;
                }
                // WebpageVersion and Line are copied every time but never count as a table change.
                localDevice.WebpageVersion = remoteDevice.WebpageVersion;
                localDevice.Line = remoteDevice.Line;
            }

            // This one will always be updated without making changes in the UI
            this.Details = entry.Details;
            this.Device.SDK = entry.Device.SDK;
            this.Device.Make = entry.Device.Make;
            this.Device.Status = entry.Device.Status;
            this.Device.PKG = entry.Device.PKG;
            this.Device.PCB = entry.Device.PCB;
            this.Device.Version = entry.Device.Version;
            this.Device.ConfigName = entry.Device.ConfigName;

            return needsTableChange;
        }


        /// <summary>
        /// Collects every &lt;key=value&gt; group, with an optional dash after the '&lt;', into a
        /// dictionary. Matching is lazy, so the key ends at the first '=' and the value at the
        /// first '&gt;'. Example: "&lt;-Model=A1&gt;&lt;Make=B&gt;" gives Model→A1 and Make→B. A
        /// repeated key keeps its last value, and text with no groups gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> ParseBeaconToDict(String str)
        {
            Dictionary<string, string> beaconDict = new Dictionary<string, string>();

            Regex r = new Regex("<-?(.*?)=(.*?)>");
            for (Match m = r.Match(str); m.Success; m = m.NextMatch())
            {
                beaconDict[m.Groups[1].Value] = m.Groups[2].Value;
            }
            return beaconDict;
        }

        /// <summary>
        /// A missing key reads as an empty string rather than null, so every field a parser fills
        /// from here is non-null.
        /// </summary>
        private static String GetValueFromBeacon(Dictionary<String, String> beacon, String key)
        {
            if (beacon.ContainsKey(key))
            {
                return beacon[key];
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Builds a GC100 device from the GC100 key set. Status and PCB are not read for this
        /// family.
        /// </summary>
        public static Beacon ParseGC100Beacon(String str)
        {
            Beacon beacon = new Beacon(str);

            Dictionary<String, String> beaconDict = Beacon.ParseBeaconToDict(str);

            beacon.Device = new GC100();

            beacon.Device.Model = Beacon.GetValueFromBeacon(beaconDict, GC100_BEACON_MODEL);
            beacon.Device.SDK = Beacon.GetValueFromBeacon(beaconDict, GC100_BEACON_SDK);
            // The Config-Name value is stored in PKG; the GC100 beacon's Pkg_Level key is not
            // read.
            beacon.Device.PKG = Beacon.GetValueFromBeacon(beaconDict, GC100_BEACON_CONFIGNAME);
            beacon.Device.Make = Beacon.GetValueFromBeacon(beaconDict, GC100_BEACON_MAKE);
            try
            {
                // The MAC is the second-to-last underscore-separated part of UUID, so A_B_C gives
                // B. A UUID with no underscore leaves a single part, Skip(1) empties it and First
                // throws. The catch turns that into an empty MAC, so MakeBeacon drops the beacon.
                beacon.Device.MAC_Address = Beacon.GetValueFromBeacon(beaconDict, GC100_BEACON_UUID).Split('_').Reverse().Skip(1).First();
            }
            catch (Exception)
            {
                beacon.Device.MAC_Address = "";
            }
            beacon.Device.Version = Beacon.GetValueFromBeacon(beaconDict, GC100_BEACON_REVISION);

            try
            {
                // The host comes from Config-URL. A missing or malformed URL makes the Uri
                // constructor throw and leaves the address empty, which also drops the beacon in
                // MakeBeacon. BeaconListener later overwrites this with the sender's IP.
                beacon.Device.Address = new Uri(Beacon.GetValueFromBeacon(beaconDict, GC100_BEACON_CONFIGURL)).Host;
            }
            catch (Exception)
            {
                beacon.Device.Address = "";
            }
            return beacon;

        }

        /// <summary>
        /// A revision containing 2000 or 3000 selects Flex and anything else selects iTach. This is
        /// the same test DeviceFactory applies to version strings.
        /// </summary>
        public static Beacon ParseiTachBeacon(String str)
        {
            Beacon beacon = new Beacon(str);
            Dictionary<String, String> beaconDict = Beacon.ParseBeaconToDict(str);
            String rev = Beacon.GetValueFromBeacon(beaconDict, ITACH_BEACON_REVISION);

            if (rev.Contains("2000") || rev.Contains("3000"))
            {
                beacon.Device = new Flex();
            }
            else
            {
                beacon.Device = new iTach();
            }
            beacon.Device.Version = rev;
            beacon.Device.Model = Beacon.GetValueFromBeacon(beaconDict, ITACH_BEACON_MODEL);
            beacon.Device.SDK = Beacon.GetValueFromBeacon(beaconDict, ITACH_BEACON_SDK);
            beacon.Device.PKG = Beacon.GetValueFromBeacon(beaconDict, ITACH_BEACON_PKG);
            beacon.Device.PCB = Beacon.GetValueFromBeacon(beaconDict, ITACH_BEACON_PCB);
            // If the new one (<-PCB_PN=0D1-P196-00 31235>) is missing, try the old one
            if(String.IsNullOrWhiteSpace(beacon.Device.PCB))
            {
                // In the old layout the value follows an empty assignment, as in <-PCB_PN=>value>,
                // which ParseBeaconToDict reads as an empty PCB_PN. This picks up the text after
                // '=>' instead, and gives an empty string if neither layout is present.
                beacon.Device.PCB = tryOldPcbPn(str);
            }
            beacon.Device.Status = Beacon.GetValueFromBeacon(beaconDict, ITACH_BEACON_STATUS);
            beacon.Device.Make = Beacon.GetValueFromBeacon(beaconDict, ITACH_BEACON_MAKE);
            try
            {
                // Unlike the GC100 layout, the MAC here is the last underscore part. A UUID with
                // no underscore yields the whole UUID, and an empty UUID yields an empty MAC.
                beacon.Device.MAC_Address = Beacon.GetValueFromBeacon(beaconDict, ITACH_BEACON_UUID).Split('_').Last();
            }
            catch (Exception)
            {
                beacon.Device.MAC_Address = "";
            }
            beacon.Device.Version = Beacon.GetValueFromBeacon(beaconDict, ITACH_BEACON_REVISION);

            try
            {
                beacon.Device.Address = new Uri(Beacon.GetValueFromBeacon(beaconDict, ITACH_BEACON_CONFIGURL)).Host;
            }
            catch (Exception)
            {
                beacon.Device.Address = "";
            }
            return beacon;
        }

        /// <summary>
        /// Uses the same field mapping as the iTach parser plus the GC200-only Config-Ver, Line,
        /// Unit_SN and Unit_Addr values. These are set through casts to GC200, which hold because
        /// Device was just created as one.
        /// </summary>
        public static Beacon ParseGC200Beacon(String str)
        {
            Beacon beacon = new Beacon(str);
            Dictionary<String, String> beaconDict = Beacon.ParseBeaconToDict(str);
            String rev = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_REVISION);

            beacon.Device = new GC200();

            beacon.Device.Version = rev;
            beacon.Device.Model = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_MODEL);
            beacon.Device.SDK = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_SDK);
            beacon.Device.PKG = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_PKG);
            beacon.Device.PCB = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_PCB);
            beacon.Device.Status = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_STATUS);
            beacon.Device.Make = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_MAKE);
            ((GC200)beacon.Device).WebpageVersion = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_CONFIGVERSION);
            try
            {
                beacon.Device.MAC_Address = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_UUID).Split('_').Last();
            }
            catch (Exception)
            {
                beacon.Device.MAC_Address = "";
            }
            beacon.Device.Version = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_REVISION);

            try
            {
                beacon.Device.Address = new Uri(Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_CONFIGURL)).Host;
            }
            catch (Exception)
            {
                beacon.Device.Address = "";
            }

            ((GC200)beacon.Device).Line = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_LINE);
            ((GC200)beacon.Device).SerialNumber = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_SERIALNUMBER);
            ((GC200)beacon.Device).UnitAddress = Beacon.GetValueFromBeacon(beaconDict, GC200_BEACON_MODADDR);
            
            return beacon;
        }
        #region Old pcb_pn method
        /// <summary>
        /// Captures everything after '&lt;-PCB_PN=&gt;' up to the next '&gt;'.
        /// </summary>
        private static Regex oldPcbRegex = new Regex(@"<-PCB_PN=>([^>]+)>");
        private static string tryOldPcbPn(string str)
        {
            return oldPcbRegex.Match(str).Groups[1].Value;
        }
        #endregion
    }
}

/*
 * Models iTach units and the GC-100 Plus, which all report firmware as major-deviceID-minor
 * followed by a suffix. The device ID constants decide which units are IR, serial, relay or Wi-Fi.
 * Populate reads getversion and getmac over one TCP session and then looks up a model name from
 * the device ID. NeedsUpgrade and CanUpgrade branch on the major version, minor version, device
 * ID, PKG and Model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gc_commons.Learners;
using System.Text.RegularExpressions;

namespace gc_commons.Devices {
    public class iTach : Device {
        /// <summary>
        /// These are compared with DeviceID; the WF codes are the Wi-Fi units in IsWifi.
        /// </summary>
        private const string WF2IR = "1001";
        private const string IP2IR = "1005";
        private const string WF2SL = "1007";
        private const string IP2SL = "1009";
        private const string WF2CC = "1010";
        private const string IP2CC = "1008";

        /// <summary>
        /// The GC-100 Plus counts as both IR and serial, is never relay or Wi-Fi, and cannot be
        /// upgraded.
        /// </summary>
        private const string GC100PLUS = "1003";

        public override System.Linq.ILookup<string, string> Error_Codes {
            get {
                return error_codes_lookup;
            }
        }

        public override string Version {
            get {
                return MajorVersion + "-" + DeviceID + "-" + MinorVersion + BuildSuffix;
            }
            // This regex has no dev marker. "710-1001-05b" gives 710, 1001, "05" and suffix "b".
            set {
                Match m = VersionRegex.Match(value);
                if (m.Success) {
                    MajorVersion = m.Groups[1].Value;
                    DeviceID = m.Groups[2].Value;
                    MinorVersion = m.Groups[3].Value;
                    BuildSuffix = m.Groups[4].Value;
                } else {
                    throw new FormatException();
                }
            }
        }

        private ILookup<string, string> error_codes_lookup = error_codes.ToLookup(x => x.Key, x => x.Value);

        public static Dictionary<string, string> error_codes = new Dictionary<string, string> {
            {"ERR_001", "Invalid command syntax"},
            {"ERR_003", "Invalid connector address"},
            {"ERR_005", "Invalid frequency value"},
            {"ERR_007", "Invalid offset value"},
            {"ERR_008", "Invalid IR pulse count"},
            {"ERR_009", "Invalid IR pulse value"},
            {"ERR_010", "Uneven number of IR transitions"},
            {"ERR_011", "No carriage return found"},
            {"ERR_013", "IR command sent to sensor"},
            {"ERR_015", "No carriage return found"},
            {"ERR_016", "No carriage return found"},
            {"ERR_017", "Bad command syntax"},
            {"ERR_018", "Sensor command sent to IR connector"},
            {"ERR_020", "Exceeds max IR length"},
            {"ERR_024", "Invalid baud rate"},
            {"ERR_025", "Invalid flow control setting"},
            {"ERR_026", "Invalid parity setting"},
            {"ERR_027", "Settings are locked"},
        };

        private System.Text.RegularExpressions.Regex VersionRegex = new System.Text.RegularExpressions.Regex(@"(\d+)-(\d+)-(\d+)([^\s]*)");


        /// <summary>
        /// Populate throws KeyNotFoundException for a device ID not listed here.
        /// </summary>
        private Dictionary<string, string> defaultModel = new Dictionary<string, string>() {
            {IP2IR, "iTach IP2IR"},
            {IP2SL, "iTach IP2SL"},
            {IP2CC, "iTach IP2CC"},
            {WF2IR, "iTach WF2IR"},
            {WF2SL, "iTach WF2SL"},
            {WF2CC, "iTach WF2CC"},
            {GC100PLUS, "GC-100 Plus"}
        };

        internal override void Populate() {
            var c = new GCConnect();
            c.ConnectTcp(Address, TcpLearner.TCP_PORT);
            try {
                // Version must be set first, because the model lookup below needs the DeviceID it
                // parses.
                Version = c.RunCommandAnyResponse("getversion\r");
                // The first 11 characters of the getmac reply are dropped before trimming; a
                // shorter reply throws.
                MAC_Address = c.RunCommand("getmac\r", "MACaddress").Substring(11).Trim();
                Model = defaultModel[DeviceID];
            } finally {
                c.DisconnectTcp();
            }
        }

        public override bool IsSerialDevice() {
            return (DeviceID == WF2SL) || (DeviceID == IP2SL) || (DeviceID == GC100PLUS);
        }

        public override bool IsRelayDevice() {
            return (DeviceID == WF2CC) || (DeviceID == IP2CC);
        }

        public override bool IsIRDevice() {
            return (DeviceID == WF2IR) || (DeviceID == IP2IR) || (DeviceID == GC100PLUS);
        }

        public override bool IsDevBuild() {
            return false;
        }

        public override bool IsWifi() {
            return (DeviceID == WF2IR) || (DeviceID == WF2SL) || (DeviceID == WF2CC);
        }

        public override bool isValidVersion() {
            return (MajorVersion == "700") || (MajorVersion == "701") || (MajorVersion == "710");
        }

        /// <summary>
        /// True only for the IP models 1005, 1009 and 1008.
        /// </summary>
        public override bool HasPOEOption() {
            return !IsWifi() && !(DeviceID == GC100PLUS);
        }

        /// <summary>
        /// For major 710, an IR unit with "GCPK001" in PKG needs an upgrade, and otherwise any
        /// minor other than exactly "05" does. The check is a string comparison, so "5" also counts
        /// as different. For major 700, every unit needs one unless Model contains "Audio" or it is
        /// the GC-100 Plus. Any other major gives false.
        /// </summary>
        public override bool NeedsUpgrade() {
            if (MajorVersion == "710") {

                if (IsIRDevice() && PKG.Contains("GCPK001")) {
                    // Learner change only relevant to IR devices, skip for sensor
                    return true;
                }

                if (MinorVersion != "05") {
                    return true;
                }
            } else if (MajorVersion == "700") {
                if (!Model.Contains("Audio") && !(DeviceID == GC100PLUS)) { //have to take audio off, it has is own upgrade.
                    return true;
                }
            }

            return false;
        }

        public override bool CanUpgrade() {
            if (DeviceID == GC100PLUS) {
                return false;
            }
            // int.Parse runs only for a 700 WF2IR, because && stops early. For example,
            // "700-1001-04" gives 4 < 5, so false.
            if ((MajorVersion == "700") && (DeviceID == WF2IR) && (int.Parse(MinorVersion) < 5)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens and closes its own TCP session for this one command.
        /// </summary>
        public void SetBrand(string make, string model, string host) {
            var c = new GCConnect();
            c.ConnectTcp(Address, TcpLearner.TCP_PORT);
            c.RunCommand(string.Format("setbrand,{0},{1},{2}\r", make, model, host), "setbrand");
            c.DisconnectTcp();
        }

        /// <summary>
        /// Returns null when the iTachLearner cannot connect.
        /// </summary>
        public override Learner GetNewLearner() {
            Learner learner = new iTachLearner();
            if (!learner.Connect(this)) {
                return null;
            }
            return learner;
        }
    }
}

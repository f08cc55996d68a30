/*
 * Models a Flex unit from the firmware version string it reports and its board string. Populate
 * opens a TCP session and fills make, model, board and firmware from an HttpModels Id request,
 * then reads the MAC with a getmac command. Assigning Version splits the firmware string with
 * VersionRegex into major, device ID, dev marker, minor and suffix, and the getter joins them
 * back. NeedsUpgrade checks the parsed minor number against the Wi-Fi or Ethernet constant, chosen
 * by device ID, and also checks IsDevBuild. The SetBrand and SetMac helpers each open a TCP
 * session, send one command and close it.
 */
using gc_commons.Learners;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;

namespace gc_commons.Devices {
    public class Flex : Device {
        /// <summary>
        /// These are compared with DeviceID, the second number of the version string: IsEthernet
        /// matches "3000" and IsWifi matches "2000".
        /// </summary>
        private const string FLEXIP = "3000";
        private const string FLEXWF = "2000";

        /// <summary>
        /// NeedsUpgrade compares these with MinorVersion parsed as a decimal. A minor of 25 is
        /// below 26 and needs an upgrade; a minor of 26 does not, unless it is a dev build.
        /// </summary>
        public const decimal CURRENT_ETHERNET_VERSION = 26;
        public const decimal CURRENT_WIFI_VERSION = 26;

        /// <summary>
        /// These follow the same major-deviceID-minor layout that the Version getter builds.
        /// </summary>
        public const string CURRENT_ETHERNET_VERSION_FULL = "710-3000-26";
        public const string CURRENT_WIFI_VERSION_FULL = "710-2000-26";

        public override System.Linq.ILookup<string, string> Error_Codes {
            get {
                return error_codes_lookup;
            }
        }

        /// <summary>
        /// This starts true, so IsDevBuild reports a dev build until Version has been assigned a
        /// parsed value.
        /// </summary>
        private bool devBuildMarked = true;

        public override string Version {
            get {
                // The "xx" dev marker is not written back. For example, "710-3000-xx26b" is read
                // back as "710-3000-26b", and only devBuildMarked keeps the marker.
                return MajorVersion + "-" + DeviceID + "-" + MinorVersion + BuildSuffix;
            }
            set {
                // The regex is not anchored, so any text before the pattern is ignored. Any
                // non-whitespace after the minor digits becomes BuildSuffix.
                Match m = VersionRegex.Match(value);
                if (m.Success) {
                    MajorVersion = m.Groups[1].Value;
                    DeviceID = m.Groups[2].Value;
                    devBuildMarked = !string.IsNullOrEmpty(m.Groups[3].Value);
                    MinorVersion = m.Groups[4].Value;
                    BuildSuffix = m.Groups[5].Value;
                } else {
                    // On a string that does not match, no field is changed before the throw.
                    throw new FormatException();
                }
            }
        }

        /// <summary>
        /// ToLookup copies error_codes when each instance is built. Entries added to the public
        /// static dictionary later do not show in this lookup.
        /// </summary>
        private ILookup<string, string> error_codes_lookup = error_codes.ToLookup(x => x.Key, x => x.Value);

        public static Dictionary<string, string> error_codes = new Dictionary<string, string> {
            {"ERR 001", "Command not found"},
            {"ERR 002", "Invalid command syntax"},
            {"ERR 003", "Invalid connector address"},
            {"ERR 004", "Cariage return not found"},
            {"ERR 005", "Command not supported"},
            {"ERR 006", "Settings are locked"},
            {"ERR IR001", "Invalid ID value"},
            {"ERR IR002", "Invalid frequency"},
            {"ERR IR003", "Invalid repeat count"},
            {"ERR IR004", "Invalid offset"},
            {"ERR IR005", "Invalid IR pulse value"},
            {"ERR IR006", "Odd number of IR pulse values"},
            {"ERR IR007", "Maximum pulse pair limit exceeded"},
            {"ERR SL001", "Invalid baud rate"},
            {"ERR SL002", "Invalid flow control setting"},
            {"ERR SL003", "Invalid parity setting"},
            {"ERR RS001", "Invalid logical relay type."},
            {"ERR RS002", "Invalid logical relay state."},
            {"ERR RS003", "Unsupported operation."},
            {"ERR RS004", "Logical relay disabled or not available."},
            {"ERR RS008", "Invalid sensor notify port value."},
            {"ERR RS009", "Invalid sensor notify timer value"},
        };

        /// <summary>
        /// The optional (xx) group sits between the second dash and the minor digits and marks a
        /// dev build.
        /// </summary>
        private System.Text.RegularExpressions.Regex VersionRegex = new System.Text.RegularExpressions.Regex(@"(\d+)-(\d+)-(xx)?(\d+)([^\s]*)");

        internal override void Populate() {
            var c = new GCConnect();
            // The TCP session stays open across the HTTP identity read; it is closed even when a
            // step throws.
            c.ConnectTcp(Address, TcpLearner.TCP_PORT);
            try {
                // The identity request runs while the TCP session is still open.
                var id = new HttpModels.Flex.Id().Get<HttpModels.Flex.Id>(Address);
                Make = id.Make;
                Model = id.Model;
                PCB = id.Board;
                // A firmware string that does not match VersionRegex throws here, so the MAC is
                // not read, though the finally block still disconnects.
                Version = id.Firmware;
                // The first 11 characters of the getmac reply are dropped before trimming. A
                // shorter reply throws ArgumentOutOfRangeException.
                MAC_Address = c.RunCommand("getmac\r", "MAC").Substring(11).Trim();
            } finally {
                c.DisconnectTcp();
            }
        }

        public override bool IsIRDevice() {
            return true; //all flex models are IR
        }

        public override bool IsSerialDevice() {
            return true; //all flex models are serial
        }

        public override bool IsRelayDevice() {
            return true; //all flex modes are relay
        }

        /// <summary>
        /// Cases: an "xx" marker gives true, and an empty or blank suffix gives false. A suffix of
        /// one letter from c to z followed by digits, such as "d3", counts as a release. Any other
        /// suffix, such as "a1" or "rc", counts as a dev build.
        /// </summary>
        public override bool IsDevBuild() {
            if (devBuildMarked == true) {
                return true;
            }
            if (string.IsNullOrWhiteSpace(BuildSuffix)) {
                return false;
            }
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("^[c-z]\\d+$");
            if (r.IsMatch(BuildSuffix)) {
                return false;
            }
            return true;
        }

        public override bool isValidVersion() {
            return (MajorVersion == "700") || (MajorVersion == "701") || (MajorVersion == "710");
        }

        /// <summary>
        /// decimal.Parse throws when MinorVersion is empty or not numeric, such as before Version
        /// is set. For example, Wi-Fi firmware "710-2000-24" gives 24 &lt; 26, so the result is
        /// true.
        /// </summary>
        public override bool NeedsUpgrade() {
            if (IsWifi()) {
                return decimal.Parse(MinorVersion) < CURRENT_WIFI_VERSION || IsDevBuild();
            } else {
                return decimal.Parse(MinorVersion) < CURRENT_ETHERNET_VERSION || IsDevBuild();
            }
        }

        /// <summary>
        /// Reads the third dash-separated token of PCB, first as decimal and then as hex. "12"
        /// gives 12 and "0A" gives 10 in hex, both true. "08" gives false, and "10" is taken as
        /// decimal 10, not hex 16.
        /// </summary>
        public override bool CanUpgrade() {
            if (PCB == null) {
                return false;
            }
            string[] tokens = PCB.Split('-');
            if (tokens.Length < 3) {
                return false;
            }
            try {
                return int.Parse(tokens[2]) > 8;
            } catch (FormatException fe) {
                try {
                    return Convert.ToInt32(tokens[2], 16) > 8;
                } catch (FormatException fe2) {
                    return false;
                }
            }
        }

        /// <summary>
        /// Each call opens and closes its own TCP session, so it does not depend on Populate having
        /// run.
        /// </summary>
        public void SetBrand(string make, string model, string host) {
            var c = new GCConnect();
            c.ConnectTcp(Address, TcpLearner.TCP_PORT);
            c.RunCommand(string.Format("setbrand,{0},{1},{2}\r", make, model, host), "brand");
            c.DisconnectTcp();
        }

        public void SetMac(string Mac) {
            var c = new GCConnect();
            c.ConnectTcp(Address, TcpLearner.TCP_PORT);
            c.RunCommand(string.Format("setmac,{0}\r", Mac), "setmac");
            c.DisconnectTcp();
        }

        /// <summary>
        /// This overload sends the MAC together with the make, model and host fields in a single
        /// setmac command.
        /// </summary>
        public void SetMac(string Mac, string make, string model, string host) {
            var c = new GCConnect();
            c.ConnectTcp(Address, TcpLearner.TCP_PORT);
            c.RunCommand(string.Format("setmac,{0},{1},{2},{3}\r", Mac, make, model, host), "setmac");
            c.DisconnectTcp();
        }

        public override bool IsWifi() {
            return DeviceID == FLEXWF;
        }

        public bool IsEthernet() {
            return DeviceID == FLEXIP;
        }

        /// <summary>
        /// A null or blank board string gives false; otherwise the result depends on whether the
        /// board string contains "025-0035".
        /// </summary>
        public bool IsPOE() {
            if (string.IsNullOrWhiteSpace(PCB)) {
                return false;
            }
            return PCB.Contains("025-0035");
        }

        /// <summary>
        /// Only the Ethernet model offers PoE; the Wi-Fi model and any unknown device ID give
        /// false.
        /// </summary>
        public override bool HasPOEOption() {
            return IsEthernet();
        }

        /// <summary>
        /// Posts the Format request with a null second argument.
        /// </summary>
        public void Format() {
            HttpModels.Flex.Format f = new HttpModels.Flex.Format();
            f.Post(Address, null);
        }
        /// <summary>
        /// Returns null when the iTachLearner cannot connect, so callers must check for null.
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

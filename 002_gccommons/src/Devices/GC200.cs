/*
 * Models a GC200 unit, almost entirely over its HTTP models. Populate fills identity from an Id
 * request and serial number and unit address from a Unit request, then reads the web page version
 * from version.csv. The device ID (4001 to 4004) sorts the unit as IR, RS232, relay or HDMI and
 * selects which CURRENT_* constant NeedsUpgrade checks. The web page version is a separate number
 * taken from the third underscore field and is checked against CURRENT_WEBPAGE_VERSION. The LED
 * pattern constants are sequence strings meant for SetLEDPattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.IO;
using gc_commons.Learners;
using gc_commons.HttpModels;
using gc_commons.HttpModels.GC200;
using gc_commons;

namespace gc_commons.Devices {
    public class GC200 : Device {
        /// <summary>
        /// These are passed unchanged as the LEDPattern sequence. DETECTED_PATTERN and
        /// BLINK_PATTERN hold the same string.
        /// </summary>
        public const string READY_TO_MAC_PATTERN = "-1,1,500";
        public const string READY_PATTERN = "0,1,500,500";
        public const string DETECTED_PATTERN = "-1,1,50,1";
        public const string FAILED_PATTERN = "0,1,20,20";
        public const string BLINK_PATTERN = "-1,1,50,1";

        /// <summary>
        /// NeedsUpgrade compares these with MinorVersion parsed as a decimal, choosing the constant
        /// by device ID.
        /// </summary>
        public const decimal CURRENT_IR_VERSION = 3;
        public const decimal CURRENT_RS232_VERSION = 2;
        public const decimal CURRENT_RELAY_VERSION = 2;
        public const decimal CURRENT_HDMI_VERSION = 2;
        /// <summary>
        /// A page version of "x_y_1.3" parses to 1.3 and counts as current; 1.25 does not.
        /// </summary>
        public const decimal CURRENT_WEBPAGE_VERSION = 1.3M;

        public string Host { get; set; }
        public string Line { get; set; }

        public string SerialNumber { get; set; }
        public string UnitAddress { get; set; }
        public string Password { get; set; }

        public string WebpageVersion { get; set; }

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
                return MajorVersion + "-" + DeviceID + "-" + MinorVersion + BuildSuffix;
            }
            set {
                // The unanchored regex ignores leading text, and everything up to whitespace after
                // the minor digits becomes BuildSuffix.
                Match m = VersionRegex.Match(value);
                if (m.Success) {
                    MajorVersion = m.Groups[1].Value;
                    DeviceID = m.Groups[2].Value;
                    devBuildMarked = !string.IsNullOrEmpty(m.Groups[3].Value);
                    MinorVersion = m.Groups[4].Value;
                    BuildSuffix = m.Groups[5].Value;
                } else {
                    throw new FormatException();
                }
            }
        }

        /// <summary>
        /// ToLookup copies the static dictionary once per instance.
        /// </summary>
        private ILookup<string, string> error_codes_lookup = error_codes.ToLookup(x => x.Key, x => x.Value);

        public static Dictionary<string, string> error_codes = new Dictionary<string, string> {
            {"ERR 001", "Unknown Command"},
            {"ERR 002", "Bad Syntax"},
            {"ERR 003", "Invalid Address"},
            {"ERR 004", "Missing Carriage Return"},
            {"ERR 005", "Not Supported"},
            {"ERR 007", "Internal Error"},

            {"ERR IR001", "IR Error"},
            {"ERR IR002", "invalid frequency"},
            {"ERR IR003", "invalid repeat"},
            {"ERR IR004", "invalid offset"},
            {"ERR IR005", "invalid pulse"},
            {"ERR IR006", "invalid pairs"},
            {"ERR IR008", "port unavailable/busy"},
            {"ERR IR020", "IR-in busy"},
            {"ERR IR021", "IR-in overflow"},

            {"ERR SL001", "Invalid 'baudrate' value"},
            {"ERR SL004", "Invalid 'databits' value"},
            {"ERR SL003", "Invalid 'parity' value"},
            {"ERR SL005", "Invalid 'stopbits' value"},
            {"ERR SL002", "Invalid 'flowcontrol' value"},
            {"ERR SL006", "Invalid 'duplex' value"},
            {"ERR SL007", "Invalid 'gender' value"},

            {"ERR RO001", "Invalid 'type'"},
            {"ERR RO002", "Invalid 'state'"},

            {"ERR SW001", "Invalid 'state'"},
            {"ERR SW010", "Frame Too Large"},
            {"ERR SW011", "Initiator TX Failure"},

            {"ERR SI001", "Unavailable port"},
            {"ERR SI002", "Invalid 'port' value"},
            {"ERR SI003", "Invalid 'timer' value"},
        };

        private System.Text.RegularExpressions.Regex VersionRegex = new System.Text.RegularExpressions.Regex(@"(\d+)-(\d+)-(xx)?(\d+)([^\s]*)");

        /// <summary>
        /// Gives outside callers a public way to run the internal Populate.
        /// </summary>
        public void PopulateHttp() {
            Populate();
        }
        /// <summary>
        /// Steps run in order. A failure in the Id or Unit request, or a FormatException from
        /// Version, stops the rest and leaves later fields as they were.
        /// </summary>
        internal override void Populate() {
            var id = new Id().Get<Id>(Address);
            Make = id.make;
            Model = id.model;
            PCB = id.board;
            Version = id.firmware;
            MAC_Address = id.MACaddress;
            Line = id.line;
            Host = id.host;
            var unit = new Unit().Get<Unit>(Address);
            SerialNumber = unit.SN;
            UnitAddress = unit.address;
            GetWebVersionFromFile();
        }

        public void GetWebVersionFromFile() {
            // Address is placed directly into the URL, and the request has a one-second timeout.
            WebRequest fileGet = WebRequest.Create(new Uri("http://" + Address + "/version.csv", UriKind.Absolute));
            fileGet.ContentType = "application/text";
            fileGet.Timeout = 1000;
            fileGet.Method = "GET";
            try {
                string csvResponse;
                using (HttpWebResponse response = (HttpWebResponse)fileGet.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream())) {
                    csvResponse = reader.ReadToEnd();
                }
                // Only the text before the first comma is kept. With no comma, the whole file is
                // kept, including any trailing newline, which DecimalWebpageVersion's number parse
                // tolerates.
                string[] version = csvResponse.Split(',');
                WebpageVersion = version[0];
            } catch (WebException) {
                WebpageVersion = "";
            }
        }

        /// <summary>
        /// Posts the Manifest request with a null second argument and reports the response's
        /// Success flag.
        /// </summary>
        public bool ManifestIsValid() {
            var m = new Manifest();
            var r = m.Post(Address, null);
            return r.Success;
        }

        public override bool IsIRDevice() {
            return IsIR();
        }

        public bool IsIR() { //for ease of use. IsIRDevice is part of the parent class.
            return DeviceID == "4001";
        }

        public override bool IsSerialDevice() {
            return IsRS232();
        }

        public bool IsRS232() {
            return DeviceID == "4002";
        }

        public override bool IsRelayDevice() {
            return IsRelay();
        }

        public bool IsRelay() {
            return DeviceID == "4003";
        }

        public bool IsHDMI() {
            return DeviceID == "4004";
        }

        /// <summary>
        /// Any non-blank suffix counts as a dev build. "710-4001-03" is a release, while
        /// "710-4001-03b" or "710-4001-xx03" is a dev build.
        /// </summary>
        public override bool IsDevBuild() {
            return devBuildMarked || !string.IsNullOrWhiteSpace(BuildSuffix);
        }

        /// <summary>
        /// Uses the third underscore-separated field, parsed with invariant culture so "." is
        /// always the decimal point. "a_b_1.25" gives 1.25. A blank version, fewer than three
        /// fields or an unparseable field gives 0, and fields after the third are ignored.
        /// </summary>
        public decimal DecimalWebpageVersion() {
            if (string.IsNullOrWhiteSpace(WebpageVersion)) {
                return 0;
            }
            string[] processVersion = WebpageVersion.Split('_');
            if (processVersion.Length < 3) {
                return 0;
            }
            decimal output;
            if (decimal.TryParse(processVersion[2], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out output)) {
                return output;
            }
            return 0;
        }

        public bool WebpagesAreDev() {
            decimal v = DecimalWebpageVersion();
            // A version finer than tenths, such as 1.25, counts as dev; releases such as 1.3 do not.
            // 0 is excluded because it means the version could not be read.
            return v != 0 && (v % 0.1M != 0); //not 0 and is not a round number of tenths
        }

        /// <summary>
        /// A page version of 1.4 is current and 1.25 is not. A 0, meaning unread, is never current.
        /// </summary>
        public bool WebpagesAreCurrent() {
            decimal v = DecimalWebpageVersion();
            return v != 0 && (v >= CURRENT_WEBPAGE_VERSION); //not 0 and >= current
        }

        public override bool isValidVersion() {
            return true;
        }

        /// <summary>
        /// An unrecognised device ID always needs an upgrade. For example, IR minor "2" gives 2
        /// &lt; 3, so true. decimal.Parse throws on an empty MinorVersion.
        /// </summary>
        public override bool NeedsUpgrade() {
            if (IsIR()) {
                return decimal.Parse(MinorVersion) < CURRENT_IR_VERSION || IsDevBuild();
            } else if (IsRS232()) {
                return decimal.Parse(MinorVersion) < CURRENT_RS232_VERSION || IsDevBuild();
            } else if (IsRelay()) {
                return decimal.Parse(MinorVersion) < CURRENT_RELAY_VERSION || IsDevBuild();
            } else if (IsHDMI()) {
                return decimal.Parse(MinorVersion) < CURRENT_HDMI_VERSION || IsDevBuild();
            }
            return true;
        }

        public bool WebNeedsUpgrade() {
            // True when the pages are missing, older than CURRENT_WEBPAGE_VERSION, or dev pages.
            return !WebpagesAreCurrent() || WebpagesAreDev();
        }

        public override bool CanUpgrade() {
            return true;
        }

        /// <summary>
        /// The caller fills the Id model, which is put to the device along with the password.
        /// </summary>
        public Response SetMac(Id id, string password) {
            return id.Put(Address, password);
        }

        /// <summary>
        /// Wraps the sequence in an LEDPattern and puts it with a null password, for example
        /// READY_PATTERN.
        /// </summary>
        public Response SetLEDPattern(string sequence) {
            var l = new LEDPattern() { sequence = sequence };
            return l.Put(Address, null);
        }

        public override bool IsWifi() {
            return false;
        }

        /// <summary>
        /// Because this is always true, HasPOEOption is always true; whether PoE is actually fitted
        /// is checked from the board string by IsPOE.
        /// </summary>
        public bool IsEthernet() {
            return true;
        }

        public bool IsPOE() {
            if (string.IsNullOrWhiteSpace(PCB)) {
                return false;
            }
            return PCB.Contains("025-0035");
        }

        public override bool HasPOEOption() {
            return IsEthernet();
        }

        /// <summary>
        /// Posts a Format request with a null second argument; Reboot below posts a Reset request
        /// the same way.
        /// </summary>
        public void Format() {
            Format f = new Format();
            f.Post(Address, null);
        }

        public void Reboot() {
            Reset r = new Reset();
            r.Post(Address, null);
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

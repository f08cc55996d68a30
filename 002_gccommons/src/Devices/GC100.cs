/*
 * Models a GC-100 unit. Populate sends getversion over TCP and lets the Version setter split the
 * reply into major version and device ID. The device ID then picks a model name from defaultModel,
 * and the MAC comes from an ARP lookup of Address through the Windows SendARP call. The version,
 * upgrade, dev-build and PoE queries are fixed at false. Learners are GCTcpCommLearner instances
 * on a chosen serial connector, with connector 1 as the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using gc_commons.Learners;

namespace gc_commons.Devices {
    public class GC100 : Device {
        /// <summary>
        /// Windows-only P/Invoke into iphlpapi.dll. It returns 0 on success, and physicalAddrLen is
        /// passed in as the buffer size and comes back as the number of bytes written.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        public static extern int SendARP(int destIp, int srcIP, byte[] macAddr, ref uint physicalAddrLen);

        public override System.Linq.ILookup<string, string> Error_Codes {
            get {
                return error_codes_lookup;
            }
        }

        public override string Version {
            get {
                // With a blank DeviceID, only the major version is returned, with no trailing
                // dash.
                if (string.IsNullOrWhiteSpace(DeviceID))
                    return MajorVersion;
                return MajorVersion + "-" + DeviceID;
            }
            set {
                // A dashed value such as "3.0-06" gives major "3.0" and device "06". Tokens after
                // the second are ignored.
                if (value.Contains("-")) {
                    var tokens = value.Trim().Split('-');
                    MajorVersion = tokens[0];
                    DeviceID = tokens[1];
                } else {
                    MajorVersion = value;
                    // Without a dash, the whole value becomes MajorVersion, and the device ID is
                    // "06" when it ends in "06", otherwise "12".
                    if(value.EndsWith("06")) {
                        DeviceID = "06";
                    } else {
                        DeviceID = "12";
                    }
                }
            }
        }

        private ILookup<string, string> error_codes_lookup = error_codes.ToLookup(x => x.Key, x => x.Value);

        public static Dictionary<string, string> error_codes = new Dictionary<string, string> {
            {"Unknown Command 1", "Invalid command syntax"},
            {"Unknown Command 2", "Invalid module address"},
            {"Unknown Command 3", "Invalid module address"},
            {"Unknown Command 4", "Invalid connector address"},
            {"Unknown Command 5", "IR command sent to sensor"},
            {"Unknown Command 6", "IR command sent to sensor"},
            {"Unknown Command 7", "IR command sent to sensor"},
            {"Unknown Command 8", "Offset set to an even value"},
            {"Unknown Command 9", "Exceeds max IR length"},
            {"Unknown Command 10", "Uneven number of IR transitions"},
            {"Unknown Command 11", "Module does not support relay cmd"},
            {"Unknown Command 12", "Carriage return not received"},
            {"Unknown Command 13", "Connector not configured as sensor"},
            {"Unknown Command 14", "Command not supported"},
            {"Unknown Command 15", "Exceeds max IR length"},
            {"Unknown Command 16", "Invalid number of IR transitions"},
            {"Unknown Command 21", "Module does not support IR"},
            {"Unknown Command 23", "Module soes not support this command"},
        };

        /// <summary>
        /// Only "06" and "12" are keys, so Populate throws KeyNotFoundException for any other
        /// device ID taken from a dashed version.
        /// </summary>
        private Dictionary<string, string> defaultModel = new Dictionary<string, string>() {
            {"06", "GC-100-06"},
            {"12", "GC-100-12"}
        };

        internal override void Populate() {
            var c = new GCConnect();
            c.ConnectTcp(Address, TcpLearner.TCP_PORT);
            try {
                Version = c.RunCommandAnyResponse("getversion\r");
                Model = defaultModel[DeviceID];
                // IPAddress.Parse needs a literal IP; a host name in Address throws
                // FormatException.
                byte[] ipAddr = System.Net.IPAddress.Parse(Address).GetAddressBytes();
                byte[] macAddr = new byte[6];
                uint macAddrLen = (uint)macAddr.Length;
                // ToInt32 keeps the four address bytes in their memory order, which is the layout
                // SendARP reads.
                if (SendARP(BitConverter.ToInt32(ipAddr, 0), 0, macAddr, ref macAddrLen) != 0)
                    throw new InvalidOperationException("SendARP failed.");
                string mac = "";
                // The loop runs only over the length SendARP returned. Bytes 00, 0C and 1E give
                // "000c1e", which becomes "000C1E" after upper-casing.
                for (int i = 0; i < macAddrLen; i++) {
                    mac += macAddr[i].ToString("x2");
                }
                MAC_Address = mac.ToUpperInvariant();
            } finally {
                c.DisconnectTcp();
            }
        }

        public override bool IsIRDevice() {
            return true; //all gc100 models are IR
        }

        public override bool IsSerialDevice() {
            return true; //all gc100 models are serial
        }

        public override bool IsRelayDevice() {
            return true; //all gc100 models are relay
        }

        public override bool IsWifi() {
            return false;
        }

        public override bool IsDevBuild() {
            return false;
        }

        public override bool isValidVersion() {
            return false;
        }

        public override bool NeedsUpgrade() {
            return false;
        }

        public override bool CanUpgrade() {
            return false;
        }

        public override bool HasPOEOption() {
            return false;
        }

        /// <summary>
        /// serialConnector goes straight to GCTcpCommLearner. Returns null when Connect fails.
        /// </summary>
        public Learner GetNewLearner(int serialConnector) {
            Learner learner = new GCTcpCommLearner(serialConnector);
            if (!learner.Connect(this)) {
                return null;
            }
            return learner;
        }
        public override Learner GetNewLearner() {
            return GetNewLearner(1);
        }

    }
}

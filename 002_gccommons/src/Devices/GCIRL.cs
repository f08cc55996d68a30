/*
 * Models a GCIRL, an IR-only learner reached through a SerialLearner. The version string is stored
 * as given and copied into MajorVersion. There are no error codes, Populate is not supported, and
 * all upgrade, PoE, Wi-Fi and dev-build queries are fixed at false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gc_commons.Learners;

namespace gc_commons.Devices {
    public class GCIRL : Device {

        public override ILookup<string, string> Error_Codes {
            get {
                return error_codes_lookup;
            }
        }

        /// <summary>
        /// The setter does no parsing, so any string is accepted and also becomes MajorVersion.
        /// </summary>
        public override string Version {
            get {
                return version;
            }
            set {
                version = value;
                MajorVersion = value;
            }
        }

        private string version = "";

        private ILookup<string, string> error_codes_lookup = error_codes.ToLookup(x => x.Key, x => x.Value);

        /// <summary>
        /// With an empty dictionary, looking up any key in Error_Codes gives an empty sequence.
        /// </summary>
        public static Dictionary<string, string> error_codes = new Dictionary<string, string> { };
        /// <summary>
        /// There is no device query for this type, so callers must set its fields directly.
        /// </summary>
        internal override void Populate() {
            throw new NotSupportedException();
        }
        public override bool IsIRDevice() {
            return true; //all gcrl are IR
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

        public override bool IsWifi() {
            return false;
        }

        /// <summary>
        /// Returns null when the SerialLearner cannot connect.
        /// </summary>
        public override Learner GetNewLearner() {
            Learner learner = new SerialLearner();
            if (!learner.Connect(this)) {
                return null;
            }
            return learner;
        }
        public override bool IsSerialDevice() {
            return false;
        }
        public override bool IsRelayDevice() {
            return false;
        }
    }
}

/*
 * Wraps a Device as a list row. DeviceContainer turns device fields into display strings, keeps a
 * numeric Status with a matching icon and message, and calls every registered listener each time
 * Busy is set. BeaconContainer takes its Device from a Beacon and adds the Discover flag that the
 * beacon list uses to highlight a row.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using gc_commons.Devices;

using iHelp.Properties;

namespace iHelp {
	public abstract class DeviceContainer
	{
		public abstract Device Device {get;}
		private bool busy;
		private List<UnitBusyCallBack> callbacks = new List<UnitBusyCallBack>();

		public const int STATUS_OKAY = 0;
		public const int STATUS_WARN = 1;
		public const int STATUS_ERR = 2;
		public const int STATUS_DEV = 3;
		public const int STATUS_BLANK = 4;
		public const int STATUS_UNREACHABLE = 5;

		public Bitmap StatusIcon {
			get {
				if (Status == STATUS_OKAY) return Resources.okayicon;
				if (Status == STATUS_WARN) return Resources.warnicon;
				if (Status == STATUS_ERR) return Resources.erricon;
				if (Status == STATUS_DEV) return Resources.devicon;
				if (Status == STATUS_BLANK) return Resources.blankicon;
				if (Status == STATUS_UNREACHABLE) return Resources.unreachableicon;
				// Any status outside 0 to 5 falls back to the blank icon.
				return Resources.blankicon;
			}
		}

		public string Make { get { return Device.Make; } }

		public string Model { get { return Device.Model; } }

		public string Address { get { return Device.Address; } }

		public string Mac { get { return Device.MAC_Address; } }

		public string SerialNumber {
			get {
				if (Device is GC200) {
					// Only GC200 devices supply this; for example, line "A" and serial "123" give
					// "A: 123". Any other device gives an empty string.
					return ((GC200)Device).Line + ": " + ((GC200)Device).SerialNumber;
				}

				return "";
			}
		}

		public string UnitAddress {
			get {
				if (Device is GC200) {
					return ((GC200)Device).UnitAddress;
				}

				return "";
			}
		}

        public bool Busy {
			get {
				return busy;
			}
			set {
				// Listeners are called on every set, even when the value is unchanged.
				busy = value;
				BroadcastBusyChange();
			}
		}

		public int Status {
			get;
			set;
		}

		public string StatusMessage {
			get;
			set;
		}

		public void ClearStatus() {
			// Dev builds reset to STATUS_DEV rather than OKAY, the same rule the BeaconContainer
			// constructor applies.
			if (Device.IsDevBuild()) {
				Status = STATUS_DEV;
			} else {
				Status = STATUS_OKAY;
			}
			StatusMessage = "";
		}

		public void AddBusyListener(UnitBusyCallBack callback) {
			// Duplicates are not checked, so a callback added twice runs twice on each change.
			callbacks.Add(callback);
		}

		public void BroadcastBusyChange() {
			foreach (UnitBusyCallBack callback in callbacks) {
				callback.Invoke();
			}
		}
	}

	public class BeaconContainer : DeviceContainer
	{
		public bool Discover;
		
		public BeaconContainer(Beacon beacon) {
			Beacon = beacon;
			if(beacon.Device.IsDevBuild()) {
				Status = STATUS_DEV;
				
			}
			else {
				Status = STATUS_OKAY;
			}
			Busy = false;
			StatusMessage = "";
        }
		public Beacon Beacon {get; set;}
		public override Device Device {
			get {
				return Beacon.Device;
			}
		} 
	}
}

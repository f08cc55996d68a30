/*
 * Holds the user-facing status, warning and failure text used when updating a connected unit, plus
 * static helpers that choose web pages and firmware images by device kind. The web-page helpers
 * ask Program.OEM for a set of web files and queue each one on the given FirmwareUploader. The
 * firmware helpers map a device's type, ID or version prefix to a named embedded resource and
 * return null when nothing matches. GetVersionNumberToInstall builds the target version string by
 * the same ID and major-version rules as the iTach firmware lookup.
 */
using System;

using gc_commons.Firmware;
using gc_commons.Devices;
using gc_commons.Common;

using OEMConfigurator;

namespace iHelp {
	static class UploadUtils {

		public const string STATUSMSG_UPLOADWEB = "Uploading web pages...";
		public const string STATUSMSG_WEBUPTODATE = "Web pages are up to date.";
		public const string STATUSMSG_REBOOT = "Waiting for unit to reboot...";
		public const string STATUSMSG_CONNECT = "Establishing connection...";
		public const string STATUSMSG_WEBDONE = "Web file successfully uploaded.";
		public const string STATUSMSG_UPDATEDONE = "Update complete.";
		public const string STATUSMSG_UPTODATE = "Already up to date.";
		public const string STATUSMSG_UPLOADFIRMWARE = "Uploading firmware...";

		public const string UPLOAD_WARNING = "Please do not disconnect a unit while it is being updated.";
		public const string UPLOAD_TIME_WARNING = "Updates may take several minutes.";

		public const string FAILWEB_TITLE = "Web Upload Failed";
		public const string FAILFIRMWARE_TITLE = "Firmware Upload Failed";
		public const string FAILUPGRADE_TITLE = "Unit Upgrade Failed";

		public const string FAILMSG_UPLOADFAILED = "Upload failed. Confirm your unit is connected and try again.";
		public const string FAILMSG_CONNECTION = "Unable to connect to unit.  Please make sure the unit is connected, and try again.";
		/// <summary>
		/// Strings containing {0} are format templates, and the caller fills the placeholder, for
		/// example with an exception message, a version string or a device kind.
		/// </summary>
		public const string FAILMSG_EXCEPTIONTHROWN = "An error occurred when attempting the upload:\n{0}";
		public const string FAILMSG_CANCELLED = "Upload was cancelled before being completed.";
		public const string FAILMSG_UNKNOWNFIRMWARE = "Unknown firmware version found: {0}";
		public const string FAILMSG_CANTUPGRADE = "This unit cannot be upgraded. Please contact support@vendor.example for instructions.";
		public const string FAILMSG_UNRECOGNIZEDUNIT = "Unit does not match list of approved units, and cannot be upgraded with this utility.";
		public const string FAILMSG_LOCKED = "Your unit's settings are locked. Please default your unit before attempting to upgrade again.";
		public const string FAILMSG_AUTHENTICATIONFAILED = "Authentication Failed.  Please check your username and password, and try again.";
		public const string FAILMSG_NODOWNGRADE = "This {0} can not be downgraded to versions earlier than 710-XXXX-13.";
		public const string FAILMSG_INTERMEDIATEDOWNGRADE = "This {0} has an intermediate firmware image installed.  Please install firmware version 710-XXXX-13 or later.";
		public const string FAILMSG_FIRMWAREFAILED = "Firmware upload failed.  Please confirm your firmware is a valid version.";
		public const string FAILMSG_FILEREADFAILED = "Upload failed.  Unable to open the selected file.";




		/// <summary>
		/// Fetches the web files for a Wi-Fi or wired unit, depending on the uploader's device, and
		/// queues each one on the uploader. Files that are neither compressed nor uncompressed web
		/// files are skipped without notice.
		/// </summary>
		public static void AddFlexPages(FirmwareUploader uploader) {
			var wfs = Program.OEM.GetFlexWebFiles(uploader.Device.IsWifi());
			foreach (var wf in wfs) {
				// Both branches queue the file the same way; the cast only reaches Content through
				// the concrete type.
				if (wf is CompressedWebFile) uploader.AddFlexPageFile(wf.Filename, ((CompressedWebFile)wf).Content);
				else if (wf is UncompressedWebFile) uploader.AddFlexPageFile(wf.Filename, ((UncompressedWebFile)wf).Content);
			}
		}


		/// <summary>
		/// The device is cast to GC200, so calling this for any other device type throws
		/// InvalidCastException.
		/// </summary>
		public static void AddGC200Pages(FirmwareUploader uploader) {
			var gc200 = (GC200)uploader.Device;
			// Maps the unit kind to a web-file set index: IR 0, HDMI 1, relay 2, RS232 3. The
			// checks run in this order, so the first match wins, and a unit matching none keeps 0
			// and gets the IR set.
			int dtype = 0;
			if (gc200.IsIR()) dtype = 0;
			else if (gc200.IsHDMI()) dtype = 1;
			else if (gc200.IsRelay()) dtype = 2;
			else if (gc200.IsRS232()) dtype = 3;

			var wfs = Program.OEM.GetGC200WebFiles(dtype);
			foreach (var wf in wfs) {
				if (wf is CompressedWebFile) uploader.AddFlexPageFile(wf.Filename, ((CompressedWebFile)wf).Content);
				else if (wf is UncompressedWebFile) uploader.AddFlexPageFile(wf.Filename, ((UncompressedWebFile)wf).Content);
			}
		}


		/// <summary>
		/// Returns the embedded web page for one of six known device IDs, or null for any other ID.
		/// </summary>
		public static byte[] GetITachPage(Device device) {
			var id = device.DeviceID;
			if (id == "1005") return Properties.Resources.iTachIP2IR;
			if (id == "1009") return Properties.Resources.iTachIP2SL;
			if (id == "1008") return Properties.Resources.iTachIP2CC;
			if (id == "1001") return Properties.Resources.iTachWF2IR;
			if (id == "1007") return Properties.Resources.iTachWF2SL;
			if (id == "1010") return Properties.Resources.iTachWF2CC;
			return null;
		}


		/// <summary>
		/// Picks the Ethernet or Wi-Fi image by resource name. ResourceManager.GetObject returns
		/// null for a missing name, so the result can be null.
		/// </summary>
		public static byte[] GetCurrentFlexFirmware(Flex flex) {
			var name = flex.IsEthernet() ? "iTachFlexEthernet" : "iTachFlexWifi";
			return (byte[])Properties.Resources.ResourceManager.GetObject(name);
		}


		/// <summary>
		/// Each unit kind maps to one image. A unit of no known kind returns null before any
		/// resource lookup is made.
		/// </summary>
		public static byte[] GetCurrentGC200Firmware(GC200 gc200) {
			string name = null;
			if (gc200.IsIR()) name = "GC200_IR";
			else if (gc200.IsRS232()) name = "GC200_Serial";
			else if (gc200.IsRelay()) name = "GC200_Relay";
			else if (gc200.IsHDMI()) name = "GC200_HDMI";

			if (name == null) return null;
			return (byte[])Properties.Resources.ResourceManager.GetObject(name);
		}


		/// <summary>
		/// Matches on the start of the version string, so "710-1008-03" selects the 710-1008 entry.
		/// Units on a 700 prefix get the -01 image and units on 710 get the -05 image, which agrees
		/// with GetVersionNumberToInstall. Any other prefix returns null.
		/// </summary>
		public static string GetCurrentITachFirmware(iTach itach) {
			var ver = itach.Version;
			if (ver.StartsWith("700-1005")) return Properties.Resources._710_1005_01;
			if (ver.StartsWith("710-1005")) return Properties.Resources._710_1005_05;
			if (ver.StartsWith("700-1008")) return Properties.Resources._710_1008_01;
			if (ver.StartsWith("710-1008")) return Properties.Resources._710_1008_05;
			if (ver.StartsWith("700-1009")) return Properties.Resources._710_1009_01;
			if (ver.StartsWith("710-1009")) return Properties.Resources._710_1009_05;
			if (ver.StartsWith("700-1001")) return Properties.Resources._710_1001_01;
			if (ver.StartsWith("710-1001")) return Properties.Resources._710_1001_05;
			if (ver.StartsWith("700-1007")) return Properties.Resources._710_1007_01;
			if (ver.StartsWith("710-1007")) return Properties.Resources._710_1007_05;
			if (ver.StartsWith("700-1010")) return Properties.Resources._710_1010_01;
			if (ver.StartsWith("710-1010")) return Properties.Resources._710_1010_05;
			return null;
		}


		/// <summary>
		/// Returns the full version the unit should end up on, or null when the device type, ID or
		/// major version is not handled.
		/// </summary>
		public static string GetVersionNumberToInstall(Device device) {
			if (device is Flex) {
				return ((Flex)device).IsEthernet() ? Flex.CURRENT_ETHERNET_VERSION_FULL : Flex.CURRENT_WIFI_VERSION_FULL;
			}

			if (device is iTach) {
				// These are the same six IDs that GetITachPage recognises.
				var knownIds = new[] { "1005", "1008", "1009", "1001", "1007", "1010" };
				if (Array.IndexOf(knownIds, device.DeviceID) < 0) return null;

				// For example, ID 1008 with major version 700 yields "710-1008-01", and with 710
				// it yields "710-1008-05". Any other major version falls through to null.
				if (device.MajorVersion == "700") return "710-" + device.DeviceID + "-01";
				if (device.MajorVersion == "710") return "710-" + device.DeviceID + "-05";
			}
			return null;
		}
	}
}

/*
 * Runs one device's update as a chain of asynchronous steps that report through StatusCallback and
 * DoneCallback. StartUpdate picks a path by device type. iTach units get firmware, a reboot wait,
 * then a page. Flex units get optional intermediate firmware, firmware, a reboot wait, then pages.
 * GC200 units get pages, then firmware. Each reboot wait stores the step to resume in nextStep and
 * enables one of two timers, which then calls that step or fails. The timers raise Elapsed on
 * thread-pool threads, so callbacks can arrive off the UI thread. The done and skipped flags are
 * set but never cleared, so each instance serves one run.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using gc_commons.Firmware;
using gc_commons.Devices;
using System.Net.NetworkInformation;

namespace iHelp
{
    class SingleUpdater
    {
        const Boolean FlexFirmwareFirst = true;

        DeviceContainer Item;

        /// <summary>
        /// Step to resume after a reboot wait. It is always assigned before a reboot timer is
        /// enabled, because the tick handlers call it with no null check.
        /// </summary>
        private Action nextStep;
        /// <summary>
        /// Lets a completion handler tell whether the other stage has already run, so it can finish
        /// instead of starting it.
        /// </summary>
        private Boolean PagesDone;
        private Boolean FirmwareDone;
        /// <summary>
        /// These change only the final message in Succeed. They report "up to date" only when both
        /// pages and firmware were skipped.
        /// </summary>
        private Boolean PagesSkipped = false;
        private Boolean FirmwareSkipped = false;
        /// <summary>
        /// RebootTimer watches the beacon count and RebootIPTimer pings the address. Which one runs
        /// depends on whether Item is a BeaconContainer.
        /// </summary>
        private System.Timers.Timer RebootTimer;
        private System.Timers.Timer RebootIPTimer;
        private Ping pingSender = new Ping();

        /// <summary>
        /// Beacon count used as the reboot baseline by RebootTimer_Tick.
        /// </summary>
        private int beaconCount;

        private bool Force;
        private Action<string> StatusCallback;
        private Action<bool, string> DoneCallback;

        private FirmwareUploader uploader;

        /// <summary>
        /// Both timers start disabled and tick every 2 s once enabled, repeating until a handler
        /// disables them. The uploader is bound to Item.Device for every later step.
        /// </summary>
        public SingleUpdater(DeviceContainer item, Action<string> statusCallback, Action<Boolean, string> doneCallback, bool force = false)
        {
            this.Item = item;
            this.StatusCallback = statusCallback;
            this.DoneCallback = doneCallback;
            this.Force = force;
                        
            this.RebootTimer = new System.Timers.Timer(2000);
            this.RebootTimer.Elapsed += new System.Timers.ElapsedEventHandler(RebootTimer_Tick);
            this.RebootIPTimer = new System.Timers.Timer(2000);
            this.RebootIPTimer.Elapsed += new System.Timers.ElapsedEventHandler(RebootIPTimer_Tick);
            this.uploader = new FirmwareUploader(Item.Device);
		}

        /// <summary>
        /// Forwards the credentials to the single uploader that every upload step of this instance
        /// uses.
        /// </summary>
        public void SetLogin(string user, string pass)
        {
            uploader.SetLogin(user, pass);
        }

        /// <summary>
        /// Start of the current reboot wait. Both tick handlers measure their timeouts from it, so
        /// it is set just before a timer is enabled.
        /// </summary>
        System.DateTime RebootTimeStamp;

		/// <summary>
		/// Returns true only for a GC200 whose webpage version is present and does not start with
		/// the OEM prefix. Any non-GC200 device, or a missing version, counts as not wrong. Such
		/// units still run through the flow, but their firmware is skipped.
		/// </summary>
		private bool isWrongBrandGC200(Device device)
		{
			if (device is GC200)
			{
				GC200 gc200 = (GC200)device;

				if (String.IsNullOrEmpty(gc200.WebpageVersion))
				{
					return false;
				}

				if (gc200.WebpageVersion.StartsWith(Program.OEM.GC200PageVersionPrefix))
				{
					return false;
				}

				return true;
			}

			return false;
		}

		public void StartUpdate()
        {
			Item.Busy = true;
			// Whitespace is removed from both makes before they are compared, so "A B" and "AB"
			// match.
			String ItemMake = System.Text.RegularExpressions.Regex.Replace(Item.Make, "\\s", string.Empty);
			String OEMMake = System.Text.RegularExpressions.Regex.Replace(Program.OEM.Make, "\\s", string.Empty);

			if (Item.Device is GC200 && ItemMake == OEMMake)
			{
				UpdateGC200();
                return;
			}

			else if (Item.Device is Flex && ItemMake == OEMMake)
			{
				// Fails only when the model matches neither OEM Flex model and the device's own
				// make also differs from the OEM make. A match on any one of the three lets the
				// update go on.
				if (Item.Device.Model.Equals(Program.OEM.FlexWifiModel) == false
					&& Item.Device.Model.Equals(Program.OEM.FlexIPModel) == false
					&& Item.Device.Make.Equals(Program.OEM.Make) == false)
				{
					Fail(UploadUtils.FAILMSG_UNRECOGNIZEDUNIT);
					return;
				}

                UpdateFlex();
                return;
            }
            else if (Item.Device is iTach)
            {
                UpdateITach();
                return;
            }

			// Reached by any device that is not a GC200 or Flex with the OEM make, and not an
			// iTach.
			Fail(UploadUtils.FAILMSG_UNRECOGNIZEDUNIT);
		}

        public void UpdateITach()
        {
            // A null image means no firmware is known for this unit, so it fails before anything
            // is uploaded.
            String ImageToLoad = UploadUtils.GetCurrentITachFirmware((iTach)Item.Device);
            if (ImageToLoad == null)
            {
				Fail(UploadUtils.FAILMSG_UNRECOGNIZEDUNIT);
                return;
            }

			StatusCallback(UploadUtils.STATUSMSG_UPLOADFIRMWARE);
            // Force uploads the firmware even when NeedsUpgrade returns false. Otherwise the unit
            // finishes at once, and no pages are sent.
            if (uploader.Device.NeedsUpgrade() || (Force == true))
            {                
                uploader.UploadiTachFirmware(ImageToLoad, UploadITachFirmwareDone);
            }
            else
            {
                Succeed();
            }
        }

        /// <summary>
        /// Completion handler for the iTach firmware upload. On success it begins the reboot wait,
        /// which ends in UploadITachPages. Each failure code maps to its own message.
        /// </summary>
        private void UploadITachFirmwareDone(int status, string message)
        {
			FirmwareDone = true;

            switch (status)
			{
				case FirmwareUploader.ITACH_SUCCESS:
					StatusCallback(UploadUtils.STATUSMSG_REBOOT);
					RebootTimeStamp = System.DateTime.Now;
					nextStep = UploadITachPages;
					if (Item is BeaconContainer)
					{
						beaconCount = ((BeaconContainer)Item).Beacon.BeaconCount;
						RebootTimer.Enabled = true;
					}
					else
					{
						RebootIPTimer.Enabled = true;
					}
					break;

				case FirmwareUploader.ITACH_LOCKED:
					Fail(UploadUtils.FAILMSG_LOCKED);
					break;

				case FirmwareUploader.ITACH_AUTHENTICATION_FAILED:
					Fail(UploadUtils.FAILMSG_AUTHENTICATIONFAILED);
					break;

				case FirmwareUploader.ITACH_UPLOAD_FAILED:
					Fail(String.Format(UploadUtils.FAILMSG_EXCEPTIONTHROWN, message));
					break;
			}
        }
		
		#region Flex
		
		/// <summary>
		/// Some Flex units first get intermediate firmware. Its handler waits for a reboot and then
		/// loads the current image.
		/// </summary>
		private void UpdateFlex()
        {
            if (uploader.needsIntermediateFirmware())
            {
				StatusCallback(UploadUtils.STATUSMSG_UPLOADFIRMWARE);
				uploader.UploadFlexFirmwareIntermediate(IntermediateDone);
            }
            else
            {
                UploadFlexFirmware();
            }
        }

        /// <summary>
        /// An exception thrown while starting the upload is reported as a failure. Errors that
        /// happen later arrive through FirmwareUploadDone instead.
        /// </summary>
        private void UploadFlexFirmware()
        {
            try
            {
				StatusCallback(UploadUtils.STATUSMSG_UPLOADFIRMWARE);
				uploader.UploadFlexFirmware(UploadUtils.GetCurrentFlexFirmware((Flex)Item.Device), FirmwareUploadDone);
            }
            catch (Exception ex)
            {
				Fail(String.Format(UploadUtils.FAILMSG_EXCEPTIONTHROWN, ex.Message));
            }
        }

		
		/// <summary>
		/// Runs when the intermediate image is uploaded. It takes the current beacon count as the
		/// baseline right away, then resumes with UploadFlexFirmware after the reboot.
		/// </summary>
		public void IntermediateDone(Device source, EventArgs args)
        {
			StatusCallback(UploadUtils.STATUSMSG_REBOOT);
			RebootTimeStamp = System.DateTime.Now;
			nextStep = UploadFlexFirmware;
            if (Item is BeaconContainer)
            {
                beaconCount = ((BeaconContainer)Item).Beacon.BeaconCount;
                RebootTimer.Enabled = true;
            }
            else
            {
                RebootIPTimer.Enabled = true;
            }
        }
		
        /// <summary>
        /// A baseline of 0 means none was taken. After 35 s the current count becomes the baseline.
        /// Example: a baseline of 10 runs nextStep when the count reaches 13. After 180 s without
        /// that the update fails.
        /// </summary>
        void RebootTimer_Tick(object sender, EventArgs args)
        {
            if (beaconCount == 0)
            {
                //This beacon doesn't count the same way.
                System.TimeSpan diff = System.DateTime.Now.Subtract(this.RebootTimeStamp);
                if (diff.TotalSeconds > 35)
                    beaconCount = ((BeaconContainer)Item).Beacon.BeaconCount;
            }
            else if (((BeaconContainer)Item).Beacon.BeaconCount >= beaconCount + 3)
            {
                //We're fairly confident the unit has rebooted.
                RebootTimer.Enabled = false;
                nextStep();
                return;
            }

			if (System.DateTime.Now.Subtract(RebootTimeStamp).TotalSeconds > 180.0)
			{
				RebootTimer.Enabled = false;
				Fail(UploadUtils.FAILMSG_UPLOADFAILED);
			}
        }

        private void RebootIPTimer_Tick(object sender, EventArgs args)
        {
            // Each 2 s tick sends one ping with a 500 ms timeout. The first reply is taken as the
            // reboot being finished. The limit is 120 s without a reply.
            PingReply reply = pingSender.Send(Item.Device.Address, 500);
            if(reply.Status == IPStatus.Success)
            {
                RebootIPTimer.Enabled = false;
                nextStep();
                return;
            }
            if (System.DateTime.Now.Subtract(RebootTimeStamp).TotalSeconds > 120.0)
            {
                RebootIPTimer.Enabled = false;
                Fail(UploadUtils.FAILMSG_UPLOADFAILED);
            }
        }

		#endregion
		#region GC200

		/// <summary>
		/// GC200 units get their pages before their firmware, the reverse of the Flex order.
		/// </summary>
		void UpdateGC200()
		{
			UploadGC200Pages();
		}

		private void UploadGC200Firmware()
		{
			try
			{
				StatusCallback(UploadUtils.STATUSMSG_UPLOADFIRMWARE);
				uploader.UploadGC200Firmware(UploadUtils.GetCurrentGC200Firmware((GC200)Item.Device), FirmwareUploadDone);
			}
			catch (Exception ex)
			{
				Fail(String.Format(UploadUtils.FAILMSG_EXCEPTIONTHROWN, ex.Message));
			}
		}


		/// <summary>
		/// Shared completion handler for Flex and GC200 firmware. Error is checked before
		/// Cancelled, so an upload that has both is reported as an error.
		/// </summary>
		public void FirmwareUploadDone(Device device, System.ComponentModel.AsyncCompletedEventArgs result)
		{
			FirmwareDone = true;
			if (result.Error != null)
			{
				Fail(String.Format(UploadUtils.FAILMSG_EXCEPTIONTHROWN, result.Error.Message));
			}
			else if (result.Cancelled)
			{
				Fail(UploadUtils.FAILMSG_CANCELLED);
			}
			else
			{
				// On the GC200 path the pages are already done, so the update ends here with no
				// reboot wait. On the Flex path this flag is still false, so the device reboots
				// and gets its pages next.
				if(PagesDone)
				{
					Succeed();
					return;
				}
				StatusCallback(UploadUtils.STATUSMSG_REBOOT);
				RebootTimeStamp = System.DateTime.Now;
				nextStep = UploadFlexPages;
				if (Item is BeaconContainer)
				{
					// Zero makes RebootTimer_Tick wait 35 s and then take its baseline, instead of
					// using the count as it stands right now.
					beaconCount = 0;
					RebootTimer.Enabled = true;
				}
				else
				{
					RebootIPTimer.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Runs as nextStep after the Flex firmware reboot; the page upload ends in
		/// FinishWebUpload.
		/// </summary>
		private void UploadFlexPages()
		{
			StatusCallback(UploadUtils.STATUSMSG_UPLOADWEB);
			UploadUtils.AddFlexPages(uploader);
			uploader.StartFlexUpload(FinishWebUpload, 1);
		}

		/// <summary>
		/// A beacon reporting a webpage or version error, or an IP unit with an invalid manifest,
		/// forces the pages to be re-sent.
		/// </summary>
		private void UploadGC200Pages()
		{
			Boolean wrongVersion = false;

			if (Item is BeaconContainer
				&& (((BeaconContainer)Item).Beacon.WebpageError()
					|| ((BeaconContainer)Item).Beacon.VersionError()))
			{
				//Special handling for GC200 IR4 and older.
				wrongVersion = true;
			}

			if (Item is IPDeviceContainer && !((GC200)Item.Device).ManifestIsValid())
			{
				//Special handling for GC200 IR4 and older.
				wrongVersion = true;
			}

			// A wrong-brand unit never gets pages. An IP unit otherwise always gets them. A beacon
			// unit gets them only on a version problem, when WebNeedsUpgrade returns true, or when
			// Force is set.
			if (!isWrongBrandGC200(Item.Device) && (Item is IPDeviceContainer || wrongVersion || ((GC200)Item.Device).WebNeedsUpgrade() || Force))
			{
				StatusCallback(UploadUtils.STATUSMSG_UPLOADWEB);
				UploadUtils.AddGC200Pages(uploader);
				uploader.StartGC200Upload(FinishGC200WebUpload, 1);
			}
			else
			{
				PagesSkipped = true;
				StatusCallback(UploadUtils.STATUSMSG_WEBUPTODATE);
				// The handler is called directly with no error, so the firmware stage still
				// follows when the pages are skipped.
				FinishGC200WebUpload(Item.Device, wasCancelled: false, error: null);
			}
		}

		/// <summary>
		/// On the Flex path firmware is already done when this runs, so a clean finish ends the
		/// update.
		/// </summary>
		private void FinishWebUpload(Device device, Boolean wasCancelled, Exception error)
		{
			PagesDone = true;
			if (error != null)
			{
				Fail(String.Format(UploadUtils.FAILMSG_EXCEPTIONTHROWN, error.Message));
			}
			else if (wasCancelled)
			{
				Fail(UploadUtils.FAILMSG_CANCELLED);
			}
			else if (FirmwareDone)
			{

				Succeed();
			}
			else if (uploader.Device.NeedsUpgrade() == false && Force == false)
			{
				FirmwareSkipped = true;
				Succeed();
			}
			else if (isWrongBrandGC200(Item.Device))
			{
				FirmwareSkipped = true;
				Succeed();
			}
			else
			{
				UploadFlexFirmware();
			}
		}

		/// <summary>
		/// After GC200 pages, whether uploaded or skipped, the firmware follows unless the unit is
		/// the wrong brand.
		/// </summary>
		private void FinishGC200WebUpload(Device device, Boolean wasCancelled, Exception error)
		{
			PagesDone = true;
			if (error != null)
			{
				Fail(String.Format(UploadUtils.FAILMSG_EXCEPTIONTHROWN, error.Message));
			}
			else if (wasCancelled)
			{
				Fail(UploadUtils.FAILMSG_CANCELLED);
			}
			else if (isWrongBrandGC200(Item.Device))
			{
				FirmwareSkipped = true;
				Succeed();
			}
			else
			{
				UploadGC200Firmware();
			}
		}
		#endregion
		#region iTach

		/// <summary>
		/// Last iTach step, run after the firmware reboot. The page is chosen from the device's
		/// reported version, and a null page means that version is unknown.
		/// </summary>
		private void UploadITachPages()
        {
			StatusCallback(UploadUtils.STATUSMSG_UPLOADWEB);
			byte[] page;
            try
            {
                page = UploadUtils.GetITachPage(Item.Device);
                if (page == null)
                {
					Fail(String.Format(UploadUtils.FAILMSG_UNKNOWNFIRMWARE, Item.Device.Version));
                    return;
                }
                else
                {
                    // No completion callback is passed, so success is reported as soon as this
                    // call returns without throwing.
                    uploader.UploadiTachPage(page, Item.Device.Version);
                }
            }
            catch (Exception ex)
            {
				Fail(String.Format(UploadUtils.FAILMSG_EXCEPTIONTHROWN, ex.Message));
                return;
            }
			Succeed();
        }
        #endregion
        /// <summary>
        /// Reports only through DoneCallback. Both tick handlers disable their timer before calling
        /// this.
        /// </summary>
        private void Fail(string message)
		{
			DoneCallback(false, message);
		}

		/// <summary>
		/// The PagesSkipped and FirmwareSkipped flags are never set on the iTach path, so it always
		/// reports the update-done message. A GC200 that had anything uploaded is rebooted before
		/// the report.
		/// </summary>
		private void Succeed()
		{
			if (PagesSkipped && FirmwareSkipped)
			{
				DoneCallback(true, UploadUtils.STATUSMSG_UPTODATE);
			}
			else
			{
				if (Item.Device is GC200)
				{
					try
					{
						((GC200)Item.Device).Reboot();
					}
					catch (System.Net.WebException)
					{
						//Expected Exception, do nothing.
					} 
				}
				DoneCallback(true, UploadUtils.STATUSMSG_UPDATEDONE);
			}
		}
	}
}

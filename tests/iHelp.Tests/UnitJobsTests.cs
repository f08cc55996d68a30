/*
 * Tests drive the program's list window, update window, updaters and device classes against units
 * at fixed 10.77.0.x addresses, covering adding units by IP and beacon, telling models apart,
 * firmware updates, reboot timing, formatting, LED blinking, branding and wireless settings.
 * Non-public handlers and fields such as "UpdateWithIPAddress" or "nextStep" are reached by name
 * through Helpers. Tests that need beacons start a BeaconListener and stop it in a finally block
 * so it does not outlive the test. Several tests change a unit's state (firmware, files, brand),
 * and later DeviceFactory.buildDevice calls read that state back from the unit.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using gc_commons.Devices;
using gc_commons.HttpModels;
using gc_commons.HttpModels.Flex;
using iHelp;
using Xunit;

namespace iHelp.Tests
{
    /// <summary>
    /// The program's jobs against the stand-in units of stubs/units/units.json.
    /// </summary>
    public class UnitJobsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the OEM settings are loaded before every
        /// test, including the branding test that reads Program.OEM.
        /// </summary>
        public UnitJobsTests()
        {
            Helpers.LoadOEM();
        }

        [Fact]
        public void AddByIPListsAUnitOfTheOEMMake()
        {
            var form = new frmBeaconList();
            Helpers.Call(form, "UpdateWithIPAddress", IPAddress.Parse("10.77.0.3"));
            // Assert.Single needs exactly one row, and IsType needs exactly IPDeviceContainer, not
            // a derived type.
            var row = Assert.IsType<IPDeviceContainer>(Assert.Single(Helpers.Get<BeaconListView>(form, "listViewBox").Objects.Cast<DeviceContainer>()));
            Assert.Equal("iTach Flex IP", row.Model);
            Assert.Equal("000C1E010003", row.Mac);

            // Its first beacon turns the row into a beacon row.
            Helpers.Call(form, "UpdateWithBeacon", Helpers.MakeBeacon("000C1E010003", "710-3000-12"));
            // Still a single row: the beacon for the same MAC replaces the IP row instead of
            // adding a second one.
            Assert.IsType<BeaconContainer>(Assert.Single(Helpers.Get<BeaconListView>(form, "listViewBox").Objects.Cast<DeviceContainer>()));
        }

        [Fact]
        public void DeviceFactoryTellsTheModelsApart()
        {
            // The class returned depends on what the unit at the address reports, and IsType
            // checks the exact class.
            var itach = Assert.IsType<iTach>(DeviceFactory.buildDevice("10.77.0.2"));
            Assert.Equal("iTach IP2IR", itach.Model);
            Assert.Equal("000C1E010002", itach.MAC_Address);
            var gc100 = Assert.IsType<GC100>(DeviceFactory.buildDevice("10.77.0.4"));
            Assert.Equal("000C1E010004", gc100.MAC_Address);
            var gc200 = Assert.IsType<GC200>(DeviceFactory.buildDevice("10.77.0.5"));
            Assert.Equal("4711", gc200.SerialNumber);
            // A unit of another make still builds as Flex, which is why its Make can be checked
            // here.
            Assert.Equal("Acme", Assert.IsType<Flex>(DeviceFactory.buildDevice("10.77.0.7")).Make);
        }

        [Fact]
        public void UpdatingAnITachNeedsItsLogin()
        {
            var listener = new BeaconListener();
            try
            {
                BeaconContainer itach = Helpers.Follow(listener, "10.77.0.6");
                // The wrong password must fail with the authentication message before the right
                // one is tried. The unit's firmware is then checked only after the later update.
                Assert.Equal(Tuple.Create(false, UploadUtils.FAILMSG_AUTHENTICATIONFAILED), Helpers.RunUpdate(itach, true, "admin", "wrong"));
                Assert.Equal(Tuple.Create(true, UploadUtils.STATUSMSG_UPDATEDONE), Helpers.RunUpdate(itach, true, "admin", "secret"));
                // The version is read only after a three-second wait, not as soon as RunUpdate
                // returns.
                Thread.Sleep(3000);
                Assert.Equal("710-1001-05", itach.Device.Version);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ARebootSeenLateRunsTheNextStepWithoutAlsoFailing()
        {
            var reports = new System.Collections.Generic.List<bool>();
            int steps = 0;
            // The completion callback of each updater appends its success flag to reports, so an
            // empty list at the end means neither updater reported success or failure.
            var byIP = new SingleUpdater(new IPDeviceContainer(DeviceFactory.buildDevice("10.77.0.2")), status => { }, (success, message) => reports.Add(success));
            var beacon = new BeaconContainer(Helpers.MakeBeacon("000C1E010002", "710-1005-05"));
            var byBeacon = new SingleUpdater(beacon, status => { }, (success, message) => reports.Add(success));
            foreach (SingleUpdater updater in new[] { byIP, byBeacon })
            {
                // nextStep is replaced by a counter, so each tick that runs the next step adds one
                // to steps.
                Helpers.Set(updater, "nextStep", (Action)(() => steps++));
                // Placing the reboot 200 seconds in the past makes both ticks act as if the reboot
                // is late.
                Helpers.Set(updater, "RebootTimeStamp", DateTime.Now.AddSeconds(-200));
            }
            // The updater recorded one beacon while the container now shows four, so the beacon
            // path sees the count grow from 1 to 4.
            Helpers.Set(byBeacon, "beaconCount", 1);
            beacon.Beacon.BeaconCount = 4;

            // Both tick handlers are called directly with a null sender instead of waiting for
            // their timers.
            Helpers.Call(byIP, "RebootIPTimer_Tick", null, EventArgs.Empty);
            Helpers.Call(byBeacon, "RebootTimer_Tick", null, EventArgs.Empty);
            Assert.Equal(2, steps);
            Assert.Empty(reports);
        }

        [Fact]
        public void AnOldFlexTakesTheIntermediateImageThenTheCurrentOne()
        {
            var listener = new BeaconListener();
            try
            {
                BeaconContainer flex = Helpers.Follow(listener, "10.77.0.3");
                // This unit needs the intermediate image before the update runs. Afterwards, its
                // Id reports the firmware given on the next lines.
                Assert.True(new gc_commons.Firmware.FirmwareUploader(flex.Device).needsIntermediateFirmware());
                Assert.Equal(Tuple.Create(true, UploadUtils.STATUSMSG_UPDATEDONE), Helpers.RunUpdate(flex));
                Assert.Equal("710-3000-26", new Id().Get<Id>("10.77.0.3").Firmware);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void TheUpdateWindowUpdatesAGC200AddedByIP()
        {
            var gc200 = new IPDeviceContainer(DeviceFactory.buildDevice("10.77.0.5"));
            var window = new frmUpdate(gc200);
            Helpers.Call(window, "btnStart_Click", null, EventArgs.Empty);
            var item = (UpdateListViewItem)Helpers.Get<ListView>(window, "lstUnits").Items[0];
            // Polls up to 300 times every 100 ms, about 30 seconds, and stops early on either done
            // or error. The asserts below tell the two apart.
            for (int i = 0; i < 300 && item.Status != UpdateListViewItem.STATUS_DONE && item.Status != UpdateListViewItem.STATUS_ERR; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(UploadUtils.STATUSMSG_UPDATEDONE, item.Note);
            Assert.Equal(UpdateListViewItem.STATUS_DONE, item.Status);
            Assert.False(gc200.Busy);
            // A fresh build reads the unit again, so version, manifest and webpage version come
            // from the unit rather than the earlier object.
            var updated = (GC200)DeviceFactory.buildDevice("10.77.0.5");
            Assert.Equal("710-4001-03", updated.Version);
            Assert.True(updated.ManifestIsValid());
            Assert.Equal("NorsaVio_GC200_1.3", updated.WebpageVersion);
        }

        [Fact]
        public void AUnitOfAnotherMakeIsNotUpdated()
        {
            var acme = new IPDeviceContainer(DeviceFactory.buildDevice("10.77.0.7"));
            // The Acme unit is refused with the unrecognized-unit message instead of being
            // updated.
            Assert.Equal(Tuple.Create(false, UploadUtils.FAILMSG_UNRECOGNIZEDUNIT), Helpers.RunUpdate(acme));
        }

        [Fact]
        public void FormattingAGC200EmptiesItsFiles()
        {
            var gc200 = (GC200)DeviceFactory.buildDevice("10.77.0.5");
            // Format, then Reboot, then reading the web version from file. The empty
            // WebpageVersion and invalid manifest are checked only after this sequence.
            gc200.Format();
            gc200.Reboot();
            gc200.GetWebVersionFromFile();
            Assert.Equal("", gc200.WebpageVersion);
            Assert.False(gc200.ManifestIsValid());
        }

        [Fact]
        public void BlinkSetsTheGC200LedPattern()
        {
            Assert.True(((GC200)DeviceFactory.buildDevice("10.77.0.5")).SetLEDPattern(GC200.BLINK_PATTERN).Success);
        }

        [Fact]
        public void BrandingAFlexChangesWhatItReports()
        {
            var flex = (Flex)DeviceFactory.buildDevice("10.77.0.7");
            // The new brand is checked through a fresh build and through the Version model's Host.
            flex.SetBrand(Program.OEM.Make, Program.OEM.FlexIPModel, Program.OEM.Host);
            Assert.Equal(Program.OEM.FlexIPModel, DeviceFactory.buildDevice("10.77.0.7").Model);
            Assert.Equal(Program.OEM.Host, new gc_commons.HttpModels.Flex.Version().Get<gc_commons.HttpModels.Flex.Version>("10.77.0.7").Host);
            // Sets the Acme brand back, so other tests that expect this unit to report Acme still
            // do.
            flex.SetBrand("Acme", "Acme Flex", "Acme");
        }

        [Fact]
        public void WirelessSettingsGoToWifiUnitsOnly()
        {
            var network = new Network { DHCP = true, NetworkType = Network.TYPE_INFRASTRUCTURE, Ssid = "workshop", SecurityMode = Network.SECURITY_WPA2, SecurityKey = "key" };
            // The same settings are accepted by the unit at .6, while the unit at .2 answers 404
            // Not Found.
            Assert.True(network.Post("10.77.0.6").Success);
            Response wired = network.Post("10.77.0.2");
            Assert.False(wired.Success);
            Assert.Equal(HttpStatusCode.NotFound, wired.StatusCode);
        }
    }
}

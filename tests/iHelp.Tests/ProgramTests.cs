/*
 * Exercises frmBeaconList and related forms through reflection. Beacons are fed to
 * UpdateWithBeacon, or rows are added to the list directly, and then rows, columns, colours,
 * groups, alerts and label text are read back. Timer and click handlers are called as plain
 * methods, so no user input is needed. Other tests check frmDetails, frmAbout, UploadUtils' choice
 * of firmware images and the OEM's web files.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrightIdeasSoftware;
using gc_commons.Devices;
using iHelp;
using Xunit;

namespace iHelp.Tests
{
    public class ProgramTests
    {
        private readonly frmBeaconList form;
        private readonly BeaconListView list;

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with a fresh form and an
        /// empty list. The OEM settings load once, since LoadOEM checks Program.OEM first.
        /// </summary>
        public ProgramTests()
        {
            Helpers.LoadOEM();
            form = new frmBeaconList();
            // The list is a private field, so it is read by name.
            list = Helpers.Get<BeaconListView>(form, "listViewBox");
        }

        private DeviceContainer[] Rows()
        {
            return list.Objects.Cast<DeviceContainer>().ToArray();
        }

        [Fact]
        public void StartShowsTheOEMNameAndASecondListenerIsRefused()
        {
            // The title and icon come from the OEM settings.
            Assert.Equal("iHelp", form.Text);
            Assert.Same(Program.OEM.iHelpIcon, form.Icon);
            var first = new BeaconListener();
            first.Start(beacon => { });
            try
            {
                // A second listener cannot bind the beacon port while the first holds it. finally
                // releases the port so later tests can listen.
                Assert.Throws<BeaconListener.BeaconPortBusyException>(() => new BeaconListener().Start(beacon => { }));
            }
            finally
            {
                first.Stop();
            }
        }

        [Fact]
        public void BeaconsOfTheOEMMakeAddOneRowEachAndCountRepeats()
        {
            // Two beacons with the same MAC make one row whose BeaconCount is 2. A beacon of
            // another make adds no row.
            Helpers.Call(form, "UpdateWithBeacon", Helpers.MakeBeacon("000C1E0000A1", "710-1005-04"));
            Helpers.Call(form, "UpdateWithBeacon", Helpers.MakeBeacon("000C1E0000A1", "710-1005-04"));
            Helpers.Call(form, "UpdateWithBeacon", Helpers.MakeBeacon("000C1E0000A2", "710-1005-04", "", "Acme"));

            var row = Assert.IsType<BeaconContainer>(Assert.Single(Rows()));
            Assert.Equal(2, row.Beacon.BeaconCount);
            Assert.Equal("Packet received from 10.77.0.9", Helpers.Get<Label>(form, "BeaconLabel").Text);
            OLVListItem item = list.Items.Cast<OLVListItem>().Single();
            // The first two columns are empty, followed by model, address and MAC.
            Assert.Equal(new[] { "", "", "iTachIP2IR", "10.77.0.9", "000C1E0000A1" }, item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            // 710-1005-04 on an IP2IR needs an upgrade, as ITachNeedsUpgrade expects, so the row
            // gets the warning icon and the update tooltip.
            Assert.Equal(DeviceContainer.STATUS_WARN, item.ImageIndex);
            Assert.StartsWith("A firmware update is available", item.ToolTipText);
        }

        [Fact]
        public void ADiscoveredUnitIsGreenForASecondAndUngroupedUnitsComeFirst()
        {
            // With its handle made here, the list's timers hand their work to this thread.
            IntPtr handle = list.Handle;
            // Line A and serial 4711 put this unit in the group A: 4711. Units without them go in
            // a group with an empty header, which is listed first.
            Helpers.Call(form, "UpdateWithBeacon", Beacon.MakeBeacon("AMXB<-UUID=NorsaVio_000C1E0000H1><-Make=NorsaVio><-Model=GC200 IR><-Revision=710-4001-03><-Line=A><-Unit_SN=4711><-Config-URL=http://10.77.0.9>"));
            // A unit already listed that sends a discovery beacon shows green. It answers pings and
            // auto refresh is off, so nothing but its own timer formats the row again.
            Helpers.Get<CheckBox>(form, "ckbExpire").Checked = false;
            // The first pass adds the row, and the second, coming from a unit already listed,
            // turns it SeaGreen.
            for (int i = 0; i < 2; i++)
            {
                Beacon discovery = Helpers.MakeBeacon("000C1E0000H2", "710-1005-05", "<-Status=Host:Discover>");
                discovery.Device.Address = "10.77.0.2";
                Helpers.Call(form, "UpdateWithBeacon", discovery);
            }
            OLVListItem discovered = list.Items.Cast<OLVListItem>().Single(item => ((DeviceContainer)item.RowObject).Mac == "000C1E0000H2");
            Assert.Equal(Color.SeaGreen, discovered.ForeColor);
            Assert.Equal(new[] { "", "A: 4711" }, list.Groups.Cast<ListViewGroup>().Select(group => group.Header));

            // The row's own timer sets it back to black, which this waits for for up to ten
            // seconds.
            Helpers.PumpUntil(() => list.Items.Cast<OLVListItem>().All(item => item.ForeColor == Color.Black));
            Assert.All(list.Items.Cast<OLVListItem>(), item => Assert.Equal(Color.Black, item.ForeColor));
        }

        [Fact]
        public void AUnitThatAnswersNoPingIsMarkedUnreachable()
        {
            // Nothing answers at 10.77.0.9.
            Helpers.Call(form, "UpdateWithBeacon", Helpers.MakeBeacon("000C1E0000J1", "710-1005-05"));
            DeviceContainer row = Assert.Single(Rows());
            // Pumping lets the ping result reach the row until it turns unreachable.
            Helpers.PumpUntil(() => row.Status == DeviceContainer.STATUS_UNREACHABLE);
            Assert.Equal(DeviceContainer.STATUS_UNREACHABLE, row.Status);
            Assert.StartsWith("Device appears to be unreachable.", row.StatusMessage);

            // A ping that ends after Refresh emptied the list finds no row and changes nothing.
            Helpers.Call(form, "Refresh_Click", null, EventArgs.Empty);
            Helpers.Call(form, "ClearAlerts", "000C1E0000J1");
            Helpers.Call(form, "SetUnitAlert", "000C1E0000J1", "gone", 5);
            Assert.Empty(Rows());
        }

        /// <summary>
        /// Pairs of errors in one beacon show which wins: an available update over PGM_Incomplete
        /// and MACID, PGM_Incomplete over Webpages, WebPage_Incomplete over Filesystem, Config-Ver
        /// over MACID, and MACID over Filesystem. Level 2 is used only for the invalid version.
        /// </summary>
        [Theory]
        [InlineData("710-3000-10Z", "", 2, "This device has an invalid firmware version")]
        [InlineData("710-1005-04", "<-PGM_Incomplete=1><-Status=Error:MACID>", 1, "A firmware update is available")]
        [InlineData("700-1001-04", "", 1, "This unit cannot be upgraded in the field. Contact NorsaVio technical support at support@vendor.example")]
        [InlineData("710-1005-05", "<-PGM_Incomplete=1><-Status=Error:Webpages>", 1, "Your unit must be upgraded")]
        [InlineData("710-1005-05", "<-WebPage_Incomplete=1><-Status=Error:Filesystem>", 1, "Device does not contain a properly formatted webpage")]
        [InlineData("710-1005-05", "<-Status=Error:Config-Ver Error:MACID>", 1, "Configuration webpage version does not appear")]
        [InlineData("710-1005-05", "<-Status=Error:MACID Error:Filesystem>", 1, "Device does not appear to have a valid MAC ID")]
        [InlineData("710-1005-05", "<-Status=Error:Filesystem>", 1, "Device encountered an error with it's file system")]
        public void CheckForStatusSetsTheFirstAlertThatApplies(string revision, string extra, int level, string message)
        {
            Beacon beacon = Helpers.MakeBeacon("000C1E0000B1", revision, extra);
            Helpers.Call(form, "UpdateWithBeacon", beacon);
            DeviceContainer row = Assert.Single(Rows());
            Assert.Equal(level, row.Status);
            Assert.StartsWith(message, row.StatusMessage);
        }

        [Fact]
        public void AWrongBrandGC200GetsNoUpgradeAlert()
        {
            var gc200 = new GC200 { Version = "710-4001-02", WebpageVersion = "Other_GC200_1.3" };
            // Only a non-empty page version with a prefix other than the OEM's counts as the wrong
            // brand.
            Assert.True((bool)Helpers.Call(form, "isWrongBrandGC200", gc200));
            gc200.WebpageVersion = "NorsaVio_GC200_1.3";
            Assert.False((bool)Helpers.Call(form, "isWrongBrandGC200", gc200));
            gc200.WebpageVersion = "";
            Assert.False((bool)Helpers.Call(form, "isWrongBrandGC200", gc200));

            Beacon beacon = Beacon.MakeBeacon("AMXB<-UUID=NorsaVio_000C1E0000C1><-Make=NorsaVio><-Model=GC200 IR><-Revision=710-4001-02><-Config-Ver=Other_GC200_1.3><-Status=Error:Webpages><-Config-URL=http://10.77.0.9>");
            Helpers.Call(form, "UpdateWithBeacon", beacon);
            // By GC200NeedsUpgrade, 710-4001-02 needs an upgrade. Yet the wrong-brand pages make
            // the row show the webpage error instead of an update alert.
            Assert.StartsWith("Device encountered an error in it's configuration webpage", Assert.Single(Rows()).StatusMessage);
        }

        [Fact]
        public void AutoRefreshGreysStaleRowsAndDropsExpiredOnesUnlessUnchecked()
        {
            Beacon stale = Helpers.MakeBeacon("000C1E0000D1", "710-1005-05");
            stale.RegisterNewBeacon();
            // LastBeaconTime is private, so reflection moves it 30 seconds back to make this
            // beacon stale.
            typeof(Beacon).GetField("LastBeaconTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(stale, DateTime.Now.AddSeconds(-30));
            list.AddObject(new BeaconContainer(stale));
            list.AddObject(new BeaconContainer(Helpers.MakeBeacon("000C1E0000D2", "710-1005-05")));

            Helpers.Get<CheckBox>(form, "ckbExpire").Checked = false;
            // With ckbExpire unchecked, the tick leaves both rows.
            Helpers.Call(form, "tmrExpirer_Tick", null, EventArgs.Empty);
            Assert.Equal(2, Rows().Length);

            Helpers.Get<CheckBox>(form, "ckbExpire").Checked = true;
            // With auto refresh on, the tick drops the row whose beacon was never registered. It
            // keeps the 30-second-old one and draws it in grey.
            Helpers.Call(form, "tmrExpirer_Tick", null, EventArgs.Empty);
            Assert.Same(stale, ((BeaconContainer)Assert.Single(Rows())).Beacon);
            Assert.Equal(Color.Gray, list.Items[0].ForeColor);
        }

        [Fact]
        public void RefreshEmptiesTheList()
        {
            Helpers.Call(form, "UpdateWithBeacon", Helpers.MakeBeacon("000C1E0000E1", "710-1005-05"));
            Helpers.Call(form, "Refresh_Click", null, EventArgs.Empty);
            Assert.Empty(Rows());
            // Refresh also resets the label to its searching text.
            Assert.Equal("Looking for units...", Helpers.Get<Label>(form, "BeaconLabel").Text);
        }

        [Fact]
        public void ExportWritesTheMacOfEveryRow()
        {
            Helpers.Call(form, "UpdateWithBeacon", Helpers.MakeBeacon("000C1E0000F1", "710-1005-05"));
            Helpers.Call(form, "UpdateWithBeacon", Helpers.MakeBeacon("000C1E0000F2", "710-1005-05"));
            Assert.Contains(Helpers.Get<ContextMenuStrip>(form, "RightClickOpts").Items.Cast<ToolStripItem>(), item => item.Text == "Export MAC Address File");
            // The file is written to the working directory. Its lines are sorted before comparing
            // because row order is not what is checked.
            Helpers.Call(form, "MACFileSave_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "000C1E0000F1", "000C1E0000F2" }, File.ReadAllLines("macaddresses.txt").OrderBy(mac => mac));
        }

        [Fact]
        public void TheIPColumnSortsAsNumbers()
        {
            foreach (string address in new[] { "10.77.0.10", "10.77.0.9", "10.77.0.100" })
            {
                Beacon beacon = Helpers.MakeBeacon("000C1E00" + address.Replace(".", "").Substring(4).PadLeft(4, '0'), "710-1005-05");
                beacon.Device.Address = address;
                list.AddObject(new BeaconContainer(beacon));
            }
            int ipColumn = list.Columns.IndexOf(list.AllColumns.Single(column => column.AspectName == "Address"));
            Helpers.Call(list, "OnColumnClick", new ColumnClickEventArgs(ipColumn));
            // The IP column installs IPComparer, which orders by number: 9, 10, 100, where text
            // order would give 10, 100, 9.
            Assert.IsType<IPComparer>(list.ListViewItemSorter);
            Assert.Equal(new[] { "10.77.0.9", "10.77.0.10", "10.77.0.100" }, list.Items.Cast<OLVListItem>().Select(item => ((DeviceContainer)item.RowObject).Address));
            list.Sort();
            // A second click on the same column reverses the order.
            Helpers.Call(list, "OnColumnClick", new ColumnClickEventArgs(ipColumn));
            Assert.Equal(new[] { "10.77.0.100", "10.77.0.10", "10.77.0.9" }, list.Items.Cast<OLVListItem>().Select(item => ((DeviceContainer)item.RowObject).Address));
        }

        [Fact]
        public void DetailsShowTheUnitAndItsBeacon()
        {
            Beacon beacon = Beacon.MakeBeacon("AMXB<-UUID=NorsaVio_000C1E0000G1><-Make=NorsaVio><-Model=GC200 IR><-Revision=710-4001-03><-Unit_SN=4711><-Unit_Addr=1><-Config-URL=http://10.77.0.5>");
            // The details text shows the address, the serial number and a dump of the raw beacon
            // fields.
            string text = new frmDetails(new BeaconContainer(beacon)).Controls["UnitDetails"].Text;
            Assert.Contains("IP Address:\t10.77.0.5", text);
            Assert.Contains("Serial Number:\t\t4711", text);
            Assert.Contains("Beacon Dump", text);
            Assert.Contains("<-Unit_Addr=1>", text);
        }

        [Fact]
        public void AboutShowsTheOEMNameCompanyAndMail()
        {
            string text = string.Join("\n", new frmAbout().Controls.Cast<Control>().Select(control => control.Text));
            Assert.Contains("iHelp", text);
            Assert.Contains("NorsaVio", text);
            Assert.Contains("support@vendor.example", text);
        }

        [Theory]
        [InlineData("700-1005-01", "710-1005-01")]
        [InlineData("710-1005-03", "710-1005-05")]
        public void TheITachImageInstallsTheVersionToInstall(string version, string expected)
        {
            var itach = new iTach { Version = version };
            // A 700 unit gets the 710 version with the same device and minor, while 710-1005-03
            // goes to minor 05. An image and a page exist for that version.
            Assert.Equal(expected, UploadUtils.GetVersionNumberToInstall(itach));
            Assert.Contains(expected, UploadUtils.GetCurrentITachFirmware(itach));
            Assert.NotNull(UploadUtils.GetITachPage(itach));
        }

        [Fact]
        public void UnknownUnitsGetNoImage()
        {
            var gc100plus = new iTach { Version = "710-1003-05" };
            // Device ID 1003, and a GC200 with ID 4009, get null rather than an image.
            Assert.Null(UploadUtils.GetVersionNumberToInstall(gc100plus));
            Assert.Null(UploadUtils.GetCurrentITachFirmware(gc100plus));
            Assert.Null(UploadUtils.GetITachPage(gc100plus));
            Assert.Null(UploadUtils.GetCurrentGC200Firmware(new GC200 { Version = "710-4009-01" }));
        }

        [Theory]
        [InlineData("710-4001-02", "710-4001-03")]
        [InlineData("710-4002-01", "710-4002-02")]
        [InlineData("710-4003-01", "710-4003-02")]
        [InlineData("710-4004-01", "710-4004-02")]
        [InlineData("710-3000-12", "710-3000-26")]
        [InlineData("710-2000-12", "710-2000-26")]
        public void TheFirmwareImageMatchesTheModel(string version, string installs)
        {
            // Versions containing -4 are GC200 types and the rest are Flex. Each image carries, as
            // ASCII text, the version it installs: 03 for 4001, 02 for 4002 to 4004, and 26 for
            // both Flex IDs.
            byte[] image = version.Contains("-4")
                ? UploadUtils.GetCurrentGC200Firmware(new GC200 { Version = version })
                : UploadUtils.GetCurrentFlexFirmware(new Flex { Version = version });
            Assert.Contains(installs, System.Text.Encoding.ASCII.GetString(image));
        }

        [Fact]
        public void TheOEMSettingsGiveEachGC200TypeItsPages()
        {
            // index.html comes back compressed, while version.csv is plain text starting with the
            // OEM's page version prefix.
            var files = Program.OEM.GetGC200WebFiles(3);
            Assert.Contains(files, file => file.Filename == "index.html" && file is gc_commons.Common.CompressedWebFile);
            Assert.Contains(files, file => file.Filename == "version.csv" && ((gc_commons.Common.UncompressedWebFile)file).Content.StartsWith(Program.OEM.GC200PageVersionPrefix));
            Assert.Contains(Program.OEM.GetFlexWebFiles(true), file => file.Filename == "success.html");
        }
    }
}

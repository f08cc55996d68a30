/*
 * Pins the version rules of the device classes. It covers which class DeviceFactory builds from a
 * version reply, how the Version setters split a string into parts, and the NeedsUpgrade,
 * CanUpgrade, IsDevBuild and WebNeedsUpgrade answers for each model. Each case builds its device
 * from strings alone, with no connection.
 */
using System;
using gc_commons.Devices;
using Xunit;

namespace gc_commons.Tests
{
    public class DeviceRulesTests
    {
        [Theory]
        [InlineData("710-4001-03", typeof(GC200))]
        [InlineData("710-3000-23", typeof(Flex))]
        [InlineData("710-1005-05\r", typeof(iTach))]
        [InlineData("version,0,3.0-12", typeof(GC100))]
        public void BuildDeviceFromVersionPicksTheModel(string version, Type type)
        {
            // A trailing carriage return still picks iTach, and the comma-separated version reply
            // picks GC100.
            Assert.IsType(type, DeviceFactory.buildDeviceFromVersion(version));
        }

        [Fact]
        public void VersionSettersSplitTheParts()
        {
            // The setter drops the xx before the minor number and keeps Z as BuildSuffix. The
            // getter joins the parts back without the xx, and the suffix makes IsDevBuild true.
            var flex = new Flex { Version = "710-2000-xx10Z" };
            Assert.Equal(new[] { "710", "2000", "10", "Z" }, new[] { flex.MajorVersion, flex.DeviceID, flex.MinorVersion, flex.BuildSuffix });
            Assert.Equal("710-2000-10Z", flex.Version);
            Assert.True(flex.IsDevBuild());
            // A dotted version puts its last part into DeviceID.
            var gc100 = new GC100 { Version = "3.0.06" };
            Assert.Equal("06", gc100.DeviceID);
            Assert.Throws<FormatException>(() => new iTach { Version = "unknown" });
            Assert.Throws<FormatException>(() => new GC200 { Version = "4001" });
        }

        [Theory]
        [InlineData("710-1005-05", "GCPK002", "iTach IP2IR", false)]
        [InlineData("710-1005-05", "GCPK001", "iTach IP2IR", true)]
        [InlineData("710-1008-05", "GCPK001", "iTach IP2CC", false)]
        [InlineData("710-1005-04", "GCPK002", "iTach IP2IR", true)]
        [InlineData("700-1005-01", "GCPK002", "iTach IP2IR", true)]
        [InlineData("700-1005-01", "GCPK002", "iTach Audio", false)]
        [InlineData("700-1003-01", "GCPK002", "GC-100 Plus", false)]
        public void ITachNeedsUpgrade(string version, string pkg, string model, bool expected)
        {
            // From the cases: at minor 05, only the GCPK001 package of the IP2IR needs an upgrade.
            // Minor 04 and the 700 line need one for the IP2IR, but not for the other two model
            // names.
            Assert.Equal(expected, new iTach { Version = version, PKG = pkg, Model = model }.NeedsUpgrade());
        }

        [Theory]
        [InlineData("710-1005-05", true)]
        [InlineData("700-1001-04", false)]
        [InlineData("700-1001-05", true)]
        [InlineData("710-1003-05", false)]
        public void ITachCanUpgrade(string version, bool expected)
        {
            // A 700 unit can upgrade from minor 05 but not from 04, and device ID 1003 cannot
            // upgrade even at 05.
            Assert.Equal(expected, new iTach { Version = version }.CanUpgrade());
        }

        [Theory]
        [InlineData("710-3000-26", false, false)]
        [InlineData("710-3000-26c12", false, false)]
        [InlineData("710-3000-23b3", true, true)]
        [InlineData("710-2000-22", false, true)]
        public void FlexDevBuildAndNeedsUpgrade(string version, bool dev, bool needs)
        {
            var flex = new Flex { Version = version };
            Assert.Equal(dev, flex.IsDevBuild());
            Assert.Equal(needs, flex.NeedsUpgrade());
        }

        [Theory]
        [InlineData("025-0035-10", true)]
        [InlineData("025-0035-0A", true)]
        [InlineData("025-0035-08", false)]
        [InlineData("025-0035", false)]
        [InlineData(null, false)]
        public void FlexCanUpgradeFollowsTheBoardRevision(string pcb, bool expected)
        {
            // The third part of the board number decides. 10 and 0A allow an upgrade, 08 does not,
            // and a missing third part or a null PCB gives false.
            Assert.Equal(expected, new Flex { PCB = pcb }.CanUpgrade());
        }

        [Theory]
        [InlineData("710-4001-03", false)]
        [InlineData("710-4001-02", true)]
        [InlineData("710-4001-xx03", true)]
        [InlineData("710-4002-02", false)]
        [InlineData("710-4004-01", true)]
        [InlineData("710-4009-09", true)]
        public void GC200NeedsUpgrade(string version, bool expected)
        {
            // The xx03 case needs an upgrade although plain 03 does not. Device IDs 4004 and 4009
            // need one at the minors listed.
            Assert.Equal(expected, new GC200 { Version = version }.NeedsUpgrade());
        }

        [Theory]
        [InlineData("NorsaVio_GC200_2", false)]
        [InlineData("NorsaVio_GC200_1.25", true)]
        [InlineData("NorsaVio_GC200_1.3", false)]
        [InlineData("NorsaVio_GC200_1.0", true)]
        [InlineData("GC200_1.3", true)]
        [InlineData("", true)]
        public void GC200WebNeedsUpgrade(string webVersion, bool expected)
        {
            // 1.25 counts as older than 1.3, so the number after the last underscore compares as a
            // decimal. A missing OEM prefix or an empty string also needs an upgrade.
            Assert.Equal(expected, new GC200 { WebpageVersion = webVersion }.WebNeedsUpgrade());
        }

        [Fact]
        public void GC100NeverUpgrades()
        {
            var gc100 = new GC100 { Version = "3.0-12" };
            Assert.False(gc100.NeedsUpgrade() || gc100.CanUpgrade() || gc100.IsDevBuild());
        }
    }
}

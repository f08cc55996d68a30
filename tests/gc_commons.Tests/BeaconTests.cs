/*
 * Checks that Beacon.MakeBeacon turns AMXB beacon text into the right device class and fields,
 * gives null when the MAC or the address is missing, and that a beacon tracks updates and
 * freshness.
 */
using gc_commons.Devices;
using Xunit;

namespace gc_commons.Tests
{
    public class BeaconTests
    {
        [Fact]
        public void GC100BeaconTakesTheMacBeforeTheMake()
        {
            // A GC100 UUID puts the MAC between "GC100_" and the make, the reverse of the make_MAC
            // order of the other units, and the parser must still pull out 000C1E024239.
            Beacon beacon = Beacon.MakeBeacon("AMXB<-UUID=GC100_000C1E024239_NorsaVio><-SDKClass=Utility><-Make=NorsaVio><-Model=GC-100-12><-Revision=3.0-12><Config-Name=GC-100><Config-URL=http://10.77.0.4>");
            Assert.IsType<GC100>(beacon.Device);
            Assert.Equal("000C1E024239", beacon.Device.MAC_Address);
            Assert.Equal("10.77.0.4", beacon.Device.Address);
            Assert.Equal("GC-100", beacon.Device.PKG);
        }

        /// <summary>
        /// Only the revision differs between these cases, so its second part alone chooses the
        /// class: 1005 gives iTach, while 3000 and 2000 both give Flex.
        /// </summary>
        [Theory]
        [InlineData("710-1005-05", typeof(iTach))]
        [InlineData("710-3000-23", typeof(Flex))]
        [InlineData("710-2000-23", typeof(Flex))]
        public void ITachFamilyBeaconsPickTheModelFromTheRevision(string revision, System.Type type)
        {
            Beacon beacon = Beacon.MakeBeacon("AMXB<-UUID=NorsaVio_000C1E012345><-SDKClass=Utility><-Make=NorsaVio><-Model=iTachIP2IR><-Revision=" + revision + "><-Pkg_Level=GCPK002><-PCB_PN=025-0026-06><-Status=Ready><-Config-URL=http://10.77.0.2>");
            Assert.IsType(type, beacon.Device);
            Assert.Equal("000C1E012345", beacon.Device.MAC_Address);
            Assert.Equal(revision, beacon.Device.Version);
            Assert.Equal("025-0026-06", beacon.Device.PCB);
        }

        [Fact]
        public void OldPcbFieldIsRead()
        {
            // Here the PCB_PN value follows "=>" rather than "=", and it must still read as
            // 025-0026-06.
            Beacon beacon = Beacon.MakeBeacon("AMXB<-UUID=NorsaVio_000C1E012345><-Make=NorsaVio><-Revision=710-1005-05><-PCB_PN=>025-0026-06><-Config-URL=http://10.77.0.2>");
            Assert.Equal("025-0026-06", beacon.Device.PCB);
        }

        [Fact]
        public void GC200BeaconCarriesUnitFields()
        {
            // The GC200 fields Unit_SN, Unit_Addr and Config-Ver land in SerialNumber, UnitAddress
            // and WebpageVersion, and with Status=Host:Discover present the beacon must count as a
            // discovery beacon.
            Beacon beacon = Beacon.MakeBeacon("AMXB<-UUID=NorsaVio_000C1E0A0B0C><-Make=NorsaVio><-Model=GC200 IR><-Revision=710-4001-03><-Config-Ver=NorsaVio_GC200_1.3><-Line=A><-Unit_SN=1234><-Unit_Addr=2><-Status=Host:Discover><-Config-URL=http://10.77.0.5>");
            var gc200 = Assert.IsType<GC200>(beacon.Device);
            Assert.Equal("1234", gc200.SerialNumber);
            Assert.Equal("2", gc200.UnitAddress);
            Assert.Equal("NorsaVio_GC200_1.3", gc200.WebpageVersion);
            Assert.True(beacon.IsDiscoveryBeacon());
        }

        /// <summary>
        /// The three cases lack, in turn, the UUID that carries the MAC, the Config-URL that
        /// carries the address, and the MAC part of a GC100 UUID.
        /// </summary>
        [Theory]
        [InlineData("AMXB<-Make=NorsaVio><-Revision=710-1005-05><-Config-URL=http://10.77.0.2>")]
        [InlineData("AMXB<-UUID=NorsaVio_000C1E012345><-Make=NorsaVio><-Revision=710-1005-05>")]
        [InlineData("AMXB<-UUID=GC100><-Make=NorsaVio><-Config-URL=http://10.77.0.4>")]
        public void BeaconsWithoutMacOrAddressAreNull(string text)
        {
            Assert.Null(Beacon.MakeBeacon(text));
        }

        [Fact]
        public void UpdateReportsOnlyTableChanges()
        {
            // A newer revision alone makes Update return false while the device still takes the
            // new minor version "05"; a changed Config-URL address makes it return true.
            Beacon first = Beacon.MakeBeacon("AMXB<-UUID=NorsaVio_000C1E012345><-Make=NorsaVio><-Model=iTachIP2IR><-Revision=710-1005-04><-Config-URL=http://10.77.0.2>");
            Assert.False(first.Update(Beacon.MakeBeacon("AMXB<-UUID=NorsaVio_000C1E012345><-Make=NorsaVio><-Model=iTachIP2IR><-Revision=710-1005-05><-Config-URL=http://10.77.0.2>")));
            Assert.Equal("05", first.Device.MinorVersion);
            Assert.True(first.Update(Beacon.MakeBeacon("AMXB<-UUID=NorsaVio_000C1E012345><-Make=NorsaVio><-Model=iTachIP2IR><-Revision=710-1005-05><-Config-URL=http://10.77.0.9>")));
        }

        [Fact]
        public void ABeaconIsStaleAndExpiredUntilRegistered()
        {
            // A beacon straight from MakeBeacon counts as both stale and expired, and only
            // RegisterNewBeacon makes it fresh.
            Beacon beacon = Beacon.MakeBeacon("AMXB<-UUID=NorsaVio_000C1E012345><-Make=NorsaVio><-Revision=710-1005-05><-Config-URL=http://10.77.0.2>");
            Assert.True(beacon.IsStale());
            Assert.True(beacon.IsExpired());
            beacon.RegisterNewBeacon();
            Assert.False(beacon.IsStale());
            Assert.False(beacon.IsExpired());
        }
    }
}

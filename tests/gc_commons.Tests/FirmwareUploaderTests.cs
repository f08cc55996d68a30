/*
 * Checks the order FirmwareUploader enforces when moving a Flex to new firmware. A unit below
 * minor 13 needs the intermediate image first, and old-format images are refused on 13 and on 10Z.
 * The intermediate image itself is refused where it is not needed, and each refusal is a
 * FlexVersionException.
 */
using System.Text;
using gc_commons.Devices;
using gc_commons.Firmware;
using Xunit;

namespace gc_commons.Tests
{
    public class FirmwareUploaderTests
    {
        /// <summary>
        /// The two images differ in the brackets around the leading version and in their text.
        /// isOldFlexFirmwareFormat says true for the first and false for the second.
        /// </summary>
        private static readonly byte[] OldImage = Encoding.ASCII.GetBytes("<710-3000-12> old image");
        private static readonly byte[] NewImage = Encoding.ASCII.GetBytes("710-3000-26 new image");

        private static FirmwareUploader ForFlex(string version)
        {
            return new FirmwareUploader(new Flex { Version = version, Address = "127.0.0.1" });
        }

        [Theory]
        [InlineData("710-3000-12", true)]
        [InlineData("710-3000-10Z", false)]
        [InlineData("710-3000-13", false)]
        public void IntermediateImageIsNeededBelow13(string version, bool expected)
        {
            // 710-3000-10Z needs no intermediate image even though 10 is below 13.
            Assert.Equal(expected, ForFlex(version).needsIntermediateFirmware());
        }

        [Fact]
        public void OldImagesAreRefusedFrom13AndOnTheIntermediateImage()
        {
            Assert.True(ForFlex("710-3000-13").isOldFlexFirmwareFormat(OldImage));
            Assert.Throws<FirmwareUploader.FlexVersionException>(() => ForFlex("710-3000-13").UploadFlexFirmware(OldImage, (d, e) => { }));
            Assert.Throws<FirmwareUploader.FlexVersionException>(() => ForFlex("710-3000-10Z").UploadFlexFirmware(OldImage, (d, e) => { }));
        }

        [Fact]
        public void NewImagesNeedTheIntermediateImageFirst()
        {
            Assert.False(ForFlex("710-3000-12").isOldFlexFirmwareFormat(NewImage));
            Assert.Throws<FirmwareUploader.FlexVersionException>(() => ForFlex("710-3000-12").UploadFlexFirmware(NewImage, (d, e) => { }));
        }

        [Theory]
        [InlineData("710-3000-13")]
        [InlineData("710-3000-10Z")]
        public void TheIntermediateImageIsRefusedWhenNotNeeded(string version)
        {
            Assert.Throws<FirmwareUploader.FlexVersionException>(() => ForFlex(version).UploadFlexFirmwareIntermediate((d, e) => { }));
        }
    }
}

/*
 * Drives gc_commons directly against units at fixed 10.77.0.x addresses and a serial device path.
 * Learners of each kind capture codes and send them back, and a Flex takes an IR code over HTTP.
 * MAC and brand setters change what the units report, and web pages go up from a zip to a Flex and
 * from a file to a login-protected unit. Tests that change a unit put its old MAC or brand back
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using gc_commons.Devices;
using gc_commons.Firmware;
using gc_commons.Learners;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace iHelp.Tests
{
    /// <summary>
    /// gc_commons' own calls, beside what the program makes, against the stand-in units.
    /// </summary>
    public class LibraryJobsTests
    {
        /// <summary>
        /// The path climbs from the test binaries to the codes file. Each line is a code a learner
        /// may report, and the first line is the code the iTach learner gives first.
        /// </summary>
        private static readonly string[] Codes = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/units/codes.txt"));

        /// <summary>
        /// Only the first code reported is kept, trimmed. StartLearn must return true, and a code
        /// must arrive within ten seconds.
        /// </summary>
        private static string LearnOne(Learner learner)
        {
            string learned = null;
            var got = new ManualResetEventSlim();
            Assert.True(learner.StartLearn(code => { if (learned == null) { learned = code.Trim(); got.Set(); } }));
            Assert.True(got.Wait(10000), "nothing learned");
            return learned;
        }

        [Fact]
        public void LearnersReadCodesFromEachKindOfLearnerAndAUnitTakesOneBack()
        {
            var itach = (TcpLearner)DeviceFactory.buildDevice("10.77.0.2").GetNewLearner();
            string code = LearnOne(itach);
            Assert.Equal(Codes[0], code);
            // While learning, the learner refuses to send. After StopLearn, the same code goes out
            // and the unit answers completeir.
            Assert.Throws<SendWhileLearningException>(() => itach.SendIR(code + "\r"));
            itach.StopLearn();
            Assert.Equal("completeir,1:1,1", itach.SendIR(code + "\r").Trim());
            // A code with a single timing number after the header gets an ERR_ reply.
            Assert.StartsWith("ERR_", itach.SendIR("sendir,1:1,1,38000,1,1,341\r").Trim());
            itach.Disconnect();

            Learner gc100 = DeviceFactory.buildDevice("10.77.0.4").GetNewLearner();
            Assert.IsType<GCTcpCommLearner>(gc100);
            Assert.Contains(LearnOne(gc100), Codes);
            gc100.StopLearn();
            gc100.Disconnect();
            // After Disconnect, sending on the old learner throws. A new GCTcpCommLearner can
            // still connect to the same unit and learn.
            Assert.ThrowsAny<Exception>(() => ((TcpLearner)gc100).SendIR("getversion\r"));
            var secondConnector = new GCTcpCommLearner(2);
            Assert.True(secondConnector.Connect(DeviceFactory.buildDevice("10.77.0.4")));
            Assert.Contains(LearnOne(secondConnector), Codes);
            secondConnector.StopLearn();
            secondConnector.Disconnect();

            // For a GCIRL, Address is a serial device path rather than an IP address.
            Learner serial = new GCIRL { Address = "/tmp/ttyGCIRL" }.GetNewLearner();
            Assert.Contains(LearnOne(serial), Codes);
            Assert.Equal("device,GC-IRL", serial.Device.Trim());
            serial.Disconnect();

            Assert.Null(DeviceFactory.buildDevice("10.77.0.5").GetNewLearner());
        }

        [Fact]
        public void AFlexSendsACodeOverHttp()
        {
            var code = new gc_commons.HttpModels.Flex.Code { frequency = 38000, irCode = "341,170,21,20", repeat = 1 };
            code.setIrPort(2);
            Assert.True(code.Post("10.77.0.3").Success);
            code.irCode = "341,170,21";
            // Three timing numbers, an odd count, make the post fail.
            Assert.False(code.Post("10.77.0.3").Success);
        }

        [Fact]
        public void MacAndBrandSettersChangeTheUnit()
        {
            var flex = (Flex)DeviceFactory.buildDevice("10.77.0.7");
            flex.SetMac("000C1E0100F7");
            // Building the device again reads the MAC back from the unit, so this checks the
            // stored value rather than the object.
            Assert.Equal("000C1E0100F7", DeviceFactory.buildDevice("10.77.0.7").MAC_Address);
            flex.SetMac("000C1E010007");
            Assert.Equal(flex.Version, new gc_commons.HttpModels.Flex.Version().Get<gc_commons.HttpModels.Flex.Version>("10.77.0.7").FirmwareVersion);

            GC200 gc200 = DeviceFactory.buildGC200Device("10.77.0.5");
            // SetMac on a GC200 takes a password: the wrong one fails and gc200 succeeds.
            Assert.False(gc200.SetMac(new gc_commons.HttpModels.GC200.Id { MACaddress = "000C1E0100F5" }, "wrong").Success);
            Assert.True(gc200.SetMac(new gc_commons.HttpModels.GC200.Id { MACaddress = "000C1E0100F5" }, "gc200").Success);
            Assert.Equal("000C1E0100F5", DeviceFactory.buildGC200Device("10.77.0.5").MAC_Address);
            gc200.SetMac(new gc_commons.HttpModels.GC200.Id { MACaddress = "000C1E010005" }, "gc200");

            var itach = (iTach)DeviceFactory.buildDevice("10.77.0.2");
            itach.SetBrand("NorsaVio", "iTachIP2IR Pro", "NorsaVio");
            var listener = new BeaconListener();
            try
            {
                // The pause gives the unit time to beacon with its new model before the listener
                // follows it.
                Thread.Sleep(2500);
                Assert.Equal("iTachIP2IR Pro", Helpers.Follow(listener, "10.77.0.2").Device.Model);
            }
            finally
            {
                listener.Stop();
                // The brand goes back inside finally, so a failed assert does not leave the unit
                // renamed for later tests.
                itach.SetBrand("NorsaVio", "iTachIP2IR", "NorsaVio");
            }
        }

        [Fact]
        public void PagesGoUpFromAZipAndFromAFile()
        {
            string zipPath = Path.GetTempFileName();
            using (var zip = new ZipOutputStream(File.Create(zipPath)))
            {
                foreach (string name in new[] { "www/index.html", "www/success.html" })
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    byte[] page = System.Text.Encoding.ASCII.GetBytes("<html>" + name + "</html>");
                    if (name == "www/index.html")
                    {
                        // Every page but success.html goes up as gzip data.
                        var gzipped = new MemoryStream();
                        using (var gzip = new System.IO.Compression.GZipStream(gzipped, System.IO.Compression.CompressionMode.Compress))
                        {
                            gzip.Write(page, 0, page.Length);
                        }
                        page = gzipped.ToArray();
                    }
                    zip.Write(page, 0, page.Length);
                }
            }
            var uploader = new FirmwareUploader(DeviceFactory.buildDevice("10.77.0.3"));
            uploader.AddFlexZippedPages(zipPath);
            // error starts non-null, so a callback that never runs cannot pass Assert.Null. On
            // success, the callback gets a null exception.
            Exception error = new Exception("not called");
            var done = new ManualResetEventSlim();
            uploader.StartFlexUpload((device, cancelled, e) => { error = e; done.Set(); }, 2);
            Assert.True(done.Wait(10000));
            Assert.Null(error);

            string pagePath = Path.GetTempFileName();
            File.WriteAllText(pagePath, "<html>page</html>");
            var locked = new FirmwareUploader(DeviceFactory.buildDevice("10.77.0.6"));
            Assert.False(locked.UploadiTachPage(pagePath, "710-1001-05"));
            locked.SetLogin("admin", "secret");
            Assert.True(locked.UploadiTachPage(pagePath, "710-1001-05"));
            Assert.True(locked.WaitUntilAvailable(3));
        }
    }
}

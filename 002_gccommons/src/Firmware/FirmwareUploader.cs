/*
 * Sends firmware images and web page files to a device. GC200 and Flex firmware go by an
 * asynchronous HTTP POST, and the raw completion is passed to a callback. Flex uploads are refused
 * with FlexVersionException when the image format does not fit the device's minor version, which
 * includes moving from 12 or earlier to the new format without the intermediate image. iTach
 * firmware goes over a TCP session with an optional username and password login. Page files are
 * queued, from a zip or one at a time, and sent by a few parallel WebClients; iTach pages instead
 * use a single hand-built multipart POST.
 */
using gc_commons.Devices;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace gc_commons.Firmware
{
    public class FirmwareUploader
    {
        public delegate void CallBack(gc_commons.Devices.Device device, bool wasCancelled, Exception error);
        public delegate void FlexFirmwareCallBack(gc_commons.Devices.Device device, UploadDataCompletedEventArgs e);
        public delegate void GC200FirmwareCallBack(gc_commons.Devices.Device device, UploadDataCompletedEventArgs e);
        public delegate void iTachFirmwareCallback(int status, string message);

        public class FlexVersionException : Exception
        {
            public FlexVersionException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// One queued page file holding either text or bytes; isBytes decides which upload call is
        /// used.
        /// </summary>
        private class FileUpload
        {
            public FileUpload(string filename, string content)
            {
                isBytes = false;
                StringContent = content;
                Filename = filename;
                FailureCount = 0;
            }

            public FileUpload(string filename, byte[] content)
            {
                isBytes = true;
                ByteContent = content;
                Filename = filename;
                FailureCount = 0;
            }

            private bool isBytes { get; set; }
            private string StringContent { get; set; }
            private Byte[] ByteContent { get; set; }
            private Device device { get; set; }
            private string Filename { get; set; }
            public int FailureCount { get; set; }

            public void Upload(WebClient client, Device device)
            {
                if (!(Filename.ToLower() == "success.html"))
                {
                    client.Headers.Add("Content-Encoding", "gzip");
                }

                String command = "";
                String method = "POST";
                if (device is Flex)
                {
                    command = "api/host/storage/files/www/";
                    method = "PUT";
                }
                else if (device is GC200)
                {
                    command = "api/host/storage/files/";
                    method = "PUT";
                }

                if (isBytes)
                {
                    // Asynchronous: the result arrives through the client's Completed events,
                    // which UploadQueue wires up before calling this.
                    client.UploadDataAsync(new Uri(String.Format("http://{0}/{1}{2}", device.Address, command, Filename)), method, ByteContent);
                }
                else
                {
                    client.UploadStringAsync(new Uri(String.Format("http://{0}/{1}{2}", device.Address, command, Filename)), method, StringContent);
                }
                
            }
            
        }

        /// <summary>
        /// Sends its files with a fixed number of requests in flight. Each success starts the next
        /// file. The first failure or cancellation stops further starts and is reported once.
        /// Success is reported once the queue is empty and nothing is still in flight.
        /// </summary>
        private class UploadQueue : Queue<FileUpload>
        {
            public UploadQueue(Device device)
            {
                Device = device;
            }

            private Device Device { get; set; }

            /// <summary>
            /// Starts up to howManyAtOnce uploads; if fewer files are queued, the extra calls find
            /// the queue empty and start nothing. With no files queued nothing starts, so the
            /// callback is never called.
            /// </summary>
            public void StartUploading(CallBack callback, int howManyAtOnce)
            {
                finishedCallback = callback;
                for (int i = 0; i < howManyAtOnce; i++)
                {
                    UploadNext();
                }
            }

            private CallBack finishedCallback;
            /// <summary>
            /// Number of started uploads not yet completed; raised in Upload and lowered in
            /// UploadDone.
            /// </summary>
            private int inProcess;
            /// <summary>
            /// Set on the first failure. After that, later completions are only counted down and
            /// otherwise ignored. It is never reset, so this queue reports no further result.
            /// </summary>
            private bool Cancelled;

            private void StringUploadDone(object sender, UploadStringCompletedEventArgs response)
            {
                UploadDone(response.Cancelled, response.Error);
            }

            private void DataUploadDone(object sender, UploadDataCompletedEventArgs response)
            {
                UploadDone(response.Cancelled, response.Error);
            }

            /// <summary>
            /// Example with 5 files, 4 at once: four start, and each success starts another until
            /// the queue drains. The completion that brings inProcess to 0 while Count is 0 reports
            /// success with no error.
            /// </summary>
            private void UploadDone(bool wasCancelled, Exception error)
            {
                inProcess--;
                if (Cancelled)
                {
                    return;
                }
                else if (wasCancelled || error != null)
                {
                    Cancelled = true;
                    finishedCallback(Device, wasCancelled, error);
                }
                else if (inProcess == 0 && Count == 0)
                {
                    finishedCallback(Device, wasCancelled, error);
                }
                else
                {
                    UploadNext();
                }
            }

            private bool UploadNext()
            {
                FileUpload upload;
                try
                {
                    // Dequeue throws on an empty queue; that becomes false, meaning no upload was
                    // started.
                    upload = Dequeue();
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
                if (upload != null)
                {
                    return Upload(upload);
                }
                else
                {
                    return false;
                }
            }

            private bool Upload(FileUpload upload)
            {

                using (WebClient client = new WebClient())
                {
                    // The counter is raised before the upload starts, so this upload is already
                    // counted when its completion decrements it.
                    inProcess++;
                    client.UploadStringCompleted += new UploadStringCompletedEventHandler(StringUploadDone);
                    client.UploadDataCompleted += new UploadDataCompletedEventHandler(DataUploadDone);
                    upload.Upload(client, Device);
                }
                return true;

            }

        }

        /// <summary>
        /// Created once per uploader, so pages added through any Add method build up in this one
        /// queue until an upload is started.
        /// </summary>
        private UploadQueue queue;

        public Device Device { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public FirmwareUploader(Device device)
        {
            Device = device;
            queue = new UploadQueue(device);
        }

        /// <summary>
        /// Sends up to secondsToWait pings, each with a one-second timeout, and returns true on the
        /// first reply. A value of 1 or less sends a single ping.
        /// </summary>
        public Boolean WaitUntilAvailable(int secondsToWait)
        {
            System.Net.NetworkInformation.Ping pinger = new System.Net.NetworkInformation.Ping();

            int sentAmount = 0;
            System.Net.NetworkInformation.PingReply reply;
            do
            {
                // A timed-out ping returns a non-success reply rather than throwing, so each loop
                // pass costs up to one second. With secondsToWait 3 and no replies, three pings
                // are sent and false is returned.
                reply = pinger.Send(Device.Address, 1000);
                sentAmount++;
                if (sentAmount >= secondsToWait && reply.Status != System.Net.NetworkInformation.IPStatus.Success)
                    return false;
            } while (reply.Status != System.Net.NetworkInformation.IPStatus.Success);
            return true;
        }

        #region Flex Firmware
        /// <summary>
        ///     Returns whether or not a Flex firmware image is a new style image (All firmware newer than 710-XXXX-12)
        ///     or an old image (All firmware older than or equal to 710-XXXX-12)
        /// </summary>
        /// <param name="firmware">Firmware image</param>
        /// <returns></returns>
        public Boolean isOldFlexFirmwareFormat(byte[] firmware)
        {
            // Reads exactly the first ten bytes, so an image shorter than ten bytes makes
            // Array.Copy throw. Old-format images begin with the text <710-.
            byte[] firstTenBytes = new byte[10];
            Array.Copy(firmware, 0, firstTenBytes, 0, 10);
            string firstTenString = System.Text.Encoding.UTF8.GetString(firstTenBytes);
            return firstTenString.StartsWith("<710-");
        }

        public Boolean needsIntermediateFirmware()
        {
            // For a non-Flex device the && stops before parsing. For a Flex device, a missing or
            // non-numeric MinorVersion makes Int32.Parse throw. Example: minor 12 without the
            // intermediate marker gives true; minor 10 with suffix Z gives false.
            return ((this.Device is Flex) && (Int32.Parse(this.Device.MinorVersion) < 13) && !hasIntermediateFirmware());
        }

        public Boolean hasIntermediateFirmware()
        {
            // The intermediate image is recognised only as minor version "10" together with build
            // suffix "Z".
            return ((this.Device is Flex) && (this.Device.MinorVersion == "10" && this.Device.BuildSuffix == "Z"));
        }

        /// <summary>
        ///     Uploads GC200 Firmware
        /// </summary>
        /// <param name="firmware"></param>
        /// <param name="callback"></param>
        public void UploadGC200Firmware(Byte[] firmware, GC200FirmwareCallBack callback)
        {
            // Posts the whole image to api/host/upgrade. The callback receives the raw completion
            // arguments, so checking for errors or cancellation is left to it.
            using (WebClient client = new WebClient())
            {
                client.UploadDataCompleted += (object s, UploadDataCompletedEventArgs e) =>
                {
                    callback(this.Device, e);
                };
                client.UploadDataAsync(new Uri(String.Format("http://{0}/api/host/upgrade", this.Device.Address)), firmware);
            }
        }

        /// <summary>
        ///     Uploads Flex Firmware
        /// </summary>
        /// <param name="firmware"></param>
        /// <param name="callback"></param>
        /// <exception cref="FlexVersionException">
        ///     Firmware Exception: Thrown when invalid firmware is attempted to be installed
        ///         
        /// </exception>
        public void UploadFlexFirmware(Byte[] firmware, FlexFirmwareCallBack callback)
        {

            // Parsed before any check, so a non-numeric MinorVersion throws before anything is
            // sent.
            int firmwarePatchVersion = Int32.Parse(this.Device.MinorVersion);
            // An old-format image is refused if the intermediate image is installed or the device
            // is at 13 or above. A new-format image is refused at 12 or below unless the
            // intermediate image is installed. Example: minor 10 with suffix Z accepts only
            // new-format images, minor 11 without it accepts only old-format ones, and minor 15
            // accepts only new-format ones.
            if (isOldFlexFirmwareFormat(firmware))
            {
                //If the flex device has an intermediate image, do not allow the user to install an old image.
                if (hasIntermediateFirmware())
                {
                    throw new FlexVersionException("Intermediate upgrade firmware image is currently installed.\nFlex Firmware version 710-XXXX-13 or later must now be installed.");
                }
                else if (firmwarePatchVersion >= 13)
                {
                    throw new FlexVersionException("Flex firmware, once upgraded to 710-XXXX-13 or over can not be downgraded to an earlier version than 710-XXXX-13.");
                }
            }
            else
            {
                if (firmwarePatchVersion <= 12 && !hasIntermediateFirmware())
                {
                    throw new FlexVersionException("Before upgrading Flex firmware from 710-XXXX-12 or earlier to 710-XXXX-13 or later, \nPlease call \"UploadFlexFirmwareIntermediate\" first, and wait for the Flex to restart\nThen call this method again with the firmware to install");
                }
            }


            String URLUsed;

            // The endpoint depends on the device's current minor version, not on the image: below
            // 23 it posts to api/v1/version, from 23 up to api/host/upgrade.
            if (firmwarePatchVersion < 23)
            {
                URLUsed = "api/v1/version";
            }
            else // minor version 23 or higher
            {
                URLUsed = "api/host/upgrade";
            }

            using (WebClient client = new WebClient())
            {
                client.UploadDataCompleted += (object s, UploadDataCompletedEventArgs e) =>
                {
                    callback(this.Device, e);
                };
                client.UploadDataAsync(new Uri(String.Format("http://{0}/{1}", this.Device.Address, URLUsed)), firmware);
            }
        }


        /// <summary>
        ///     Uploads Flex Firmware Intermediate Image
        /// </summary>
        /// <param name="callback">Callback done when Flex finishes uploading</param>
        /// <exception cref="FlexVersionException">
        ///     Firmware Exception: Thrown when invalid firmware is attempted to be installed
        ///         
        /// </exception>
        public void UploadFlexFirmwareIntermediate(FlexFirmwareCallBack callback)
        {
            // Refuses at minor 13 or above and when the intermediate image is already installed.
            // Otherwise the embedded image is chosen by DeviceID.
            int firmwarePatchVersion = Int32.Parse(this.Device.MinorVersion);
            if (firmwarePatchVersion >= 13)
            {
                throw new FlexVersionException("Firmware is already newer than 710-XXXX-13, so there is no need to install the intermediate image.\nCall UploadFlexFirmware to upload new firmware.");
            }
            else if (firmwarePatchVersion == 10 && this.Device.BuildSuffix == "Z")
            {
                throw new FlexVersionException("Intermediate upgrade firmware image is currently installed.\nCall UploadFlexFirmware to upload new firmware.");
            }

            byte[] firmware;

            // Only DeviceID 2000 and 3000 have an embedded image; any other ID throws a plain
            // Exception before anything is sent.
            if (this.Device.DeviceID == "2000")
            {
                firmware = Properties.Resources.iTachFlexWifiIntermediate;
            }
            else if (this.Device.DeviceID == "3000")
            {
                firmware = Properties.Resources.iTachFlexEthernetIntermediate;
            }
            else
            {
                throw new Exception();
            }
            using (WebClient client = new WebClient())
            {
                client.UploadDataCompleted += (object s, UploadDataCompletedEventArgs e) =>
                {
                    callback(this.Device, e);
                };
                // The intermediate image always goes to api/v1/version, the same endpoint
                // UploadFlexFirmware uses below minor 23.
                client.UploadDataAsync(new Uri(String.Format("http://{0}/api/v1/version", this.Device.Address)), firmware);
            }
        }
        #endregion

        #region iTach Firmware
        /// <summary>
        /// Connects to TCP port 49990 and reads the greeting. A lock message or a failed login is
        /// reported through the callback with ITACH_LOCKED or ITACH_AUTHENTICATION_FAILED, and the
        /// connection is closed. The firmware is sent on a background task only when the last
        /// response contains 710 or 700. That task then reports ITACH_SUCCESS or
        /// ITACH_UPLOAD_FAILED from its own thread.
        /// </summary>
        public void UploadiTachFirmware(String firmware, iTachFirmwareCallback callback)
        {
            GCConnect gcCon = new GCConnect();
            gcCon.ConnectTcp(this.Device.Address, 49990);
            string response = gcCon.WaitForResponse();

            if (response.Contains("System Is Locked"))
            {
                gcCon.DisconnectTcp();
                callback(ITACH_LOCKED, "Unit is Locked");
            }
            if (response.Contains("UserName"))
            {
                response = gcCon.RunCommand(this.Username + "\r", new String[] { "ERROR", "Password" });
                if (response.Contains("ERROR"))
                {
                    gcCon.DisconnectTcp();
                    callback(ITACH_AUTHENTICATION_FAILED, "Username not recognized");
                }
                else if (response.Contains("Password"))
                {
                    response = gcCon.RunCommand(this.Password + "\r", new String[] { "ERROR", "710", "700" });
                    if (response.Contains("ERROR"))
                    {
                        gcCon.DisconnectTcp();
                        callback(ITACH_AUTHENTICATION_FAILED, "Invalid Password");
                    }
                }
            }

            Task.Factory.StartNew(new Action(() => 
            {
                if (response.Contains("710") || response.Contains("700"))
                {
                    // The timeout is raised to 120000 ms, two minutes, before sending, and it
                    // governs the wait for Update Success below.
                    gcCon.Timeout = 120000;//set timeout to 2 minutes
                    gcCon.SendData(firmware);
                    try
                    {
                        response = gcCon.WaitForResponseWith("Update Success");
                    }
                    catch (Exception e)
                    {
                        // Any exception from the wait is passed on with its message as
                        // ITACH_UPLOAD_FAILED, and the connection is closed after the callback.
                        callback(ITACH_UPLOAD_FAILED, e.Message);
                        gcCon.DisconnectTcp();
                        return;
                    }
                    callback(ITACH_SUCCESS, "");
                    gcCon.DisconnectTcp();
                }
            }));
            
        }

        /// <summary>
        /// Status codes passed as the first argument of the iTachFirmwareCallback.
        /// </summary>
        public const int ITACH_SUCCESS = 0;
        public const int ITACH_LOCKED = 1;
        public const int ITACH_AUTHENTICATION_FAILED = 2;
        public const int ITACH_UPLOAD_FAILED = 3;
        #endregion

        #region Web Page Methods
        /// <summary>
        /// Queues every file in the zip under its bare file name, with folder paths dropped, so two
        /// entries with the same name in different folders are both queued under one name. Content
        /// is read as bytes, so gzip pages stay as they are.
        /// </summary>
        public void AddFlexZippedPages(string zipPath)
        {
            ZipFile zFile = null;
            try
            {
                FileStream fs = File.OpenRead(zipPath);
                zFile = new ZipFile(fs);

                foreach (ZipEntry zipEntry in zFile)
                {
                    if (!zipEntry.IsFile)
                    {
                        continue;           // Ignore directories
                    }
                    String entryFileName = Path.GetFileName(zipEntry.Name);

                    // Each entry is buffered whole in memory before it is queued. Nothing is sent
                    // until StartFlexUpload or StartGC200Upload runs.
                    MemoryStream content = new MemoryStream();
                    zFile.GetInputStream(zipEntry).CopyTo(content);

                    queue.Enqueue(new FileUpload(entryFileName, content.ToArray()));
                }
            }
            finally
            {
                if (zFile != null)
                {
                    zFile.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zFile.Close(); // Ensure we release resources
                }
            }
        }

        public void ExtractZipFile(String archiveFilenameIn, String password, String outFolder)
        {
            ZipFile zf = null;
            try
            {
                FileStream fs = File.OpenRead(archiveFilenameIn);
                zf = new ZipFile(fs);

                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                    {
                        continue;           // Ignore directories
                    }
                    String entryFileName = Path.GetFileName(zipEntry.Name);

                    StreamReader reader = new StreamReader(zf.GetInputStream(zipEntry));
                }
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }
        }

        /// <summary>
        /// Text content is later sent through UploadStringAsync and byte content through
        /// UploadDataAsync; either way it joins the shared queue.
        /// </summary>
        public void AddFlexPageFile(String filename, String content)
        {
            queue.Enqueue(new FileUpload(filename, content));
        }

        public void AddFlexPageFile(String filename, Byte[] content)
        {
            queue.Enqueue(new FileUpload(filename, content));
        }

        /// <summary>
        /// StartFlexUpload and StartGC200Upload drain the same queue. The endpoint for each file is
        /// chosen from the Device type, not from which of the two is called.
        /// </summary>
        public void StartFlexUpload(CallBack callback, int concurrentUploads = 4)
        {
            queue.StartUploading(callback, concurrentUploads);
        }

        public void StartGC200Upload(CallBack callback, int concurrentUploads = 4)
        {
            queue.StartUploading(callback, concurrentUploads);
        }
        #endregion

        /// <summary>
        /// Credentials used by both the iTach firmware login and the iTach page upload, so set them
        /// before either call.
        /// </summary>
        public void SetLogin(String username, String password)
        {
            Username = username;
            Password = password;
        }

        public Boolean UploadiTachPage(String sourceFilename, String targetFilename)
        {
            return UploadiTachPage(File.ReadAllBytes(sourceFilename), targetFilename);
        }

        /// <summary>
        /// Builds a multipart/form-data body by hand: the boundary line, a part for form field i
        /// carrying the target file name, an octet-stream content type, a blank line, the raw
        /// bytes, a CRLF, then the closing boundary. Returns false on any exception while sending
        /// or reading the response, including HTTP error statuses, which GetResponse raises as
        /// WebException.
        /// </summary>
        public Boolean UploadiTachPage(Byte[] filecontents, String targetFilename)
        {
            HttpWebRequest request;
            request = (HttpWebRequest)WebRequest.Create("http://" + Device.Address + "/mpfsupload");
            request.Credentials = new NetworkCredential(Username, Password);
            request.Method = "POST";
            request.Headers.Add("Authorization", request.Credentials.ToString());
            request.Accept = "*/*";
            request.ContentType = "multipart/form-data; boundary=125282808721657";
            request.Headers.Add("Pragma", "no-cache");
            List<Byte> bodyBytes = new List<byte>();
            bodyBytes.AddRange(GCConnect.StrToByteArray("--125282808721657"));
            bodyBytes.Add(0x0D);//CR
            bodyBytes.Add(0x0A);//LF
            bodyBytes.AddRange(GCConnect.StrToByteArray("Content-Disposition: form-data; name=\"i\"; filename=\""));
            bodyBytes.AddRange(GCConnect.StrToByteArray(targetFilename));
            bodyBytes.Add(0x22);//"
            bodyBytes.Add(0x0D);//CR
            bodyBytes.Add(0x0A);//LF
            bodyBytes.AddRange(GCConnect.StrToByteArray("Content-Type: application/octet-stream"));
            bodyBytes.Add(0x0D);//CR
            bodyBytes.Add(0x0A);//LF
            bodyBytes.Add(0x0D);//CR
            bodyBytes.Add(0x0A);//LF
            foreach (byte b in filecontents)
            {
                bodyBytes.Add(b);
            }
            bodyBytes.Add(0x0D);//CR
            bodyBytes.Add(0x0A);//LF
            bodyBytes.AddRange(GCConnect.StrToByteArray("--125282808721657--"));
            bodyBytes.Add(0x0D);//CR
            bodyBytes.Add(0x0A);//LF
            try
            {
                // Bytes are written one at a time from the list. The response body is read fully
                // and discarded, so only success or an exception decides the result.
                Stream os = request.GetRequestStream();
                for (int i = 0; i < bodyBytes.Count; i++)
                {
                    os.WriteByte(bodyBytes[i]);
                }

                os.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream());
                sr.ReadToEnd();
                response.Close();
                sr.Close();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}

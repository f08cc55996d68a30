using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using CsvHelper;

namespace gc_commons.Firmware
{
    /// <summary>
    /// Fetches the firmware index CSV once, when the object is constructed, so constructing it
    /// makes a network request. Lookups then use that in-memory list.
    /// </summary>
    class FirmwareDownloader
    {
        
        string FIRMWARE_CSV_LOCATION = "https://app.box.com/shared/static/FIRMWARE_CSV_ID.csv";
        WebClient client;
        IEnumerable<FirmwareRecord> records;
        public FirmwareDownloader()
        {
            // make a web client
            client = new WebClient();

            // get all the values from the csv
            loadFirmwareRecords();
        }

        /// <summary>
        /// Returns the first record whose Device, Asset and Type all equal the arguments exactly,
        /// with case counting. Only that record's Location is downloaded. Returns null when no
        /// record matches, and the download is never attempted.
        /// </summary>
        public FirmwareResource DownloadFile(string device, string asset, string type)
        {
            foreach (var record in records)
            {
                if (record.Device == device && record.Asset == asset && record.Type == type)
                {
                    // download the file
                    byte[] content = client.DownloadData(record.Location);
                    return new FirmwareResource(record, content);
                }
            }
            return null; // if we return null we couldn't find the record
        }

        private void loadFirmwareRecords()
        {
            CsvReader csv = new CsvReader(new StringReader(client.DownloadString(FIRMWARE_CSV_LOCATION)));
            // GetRecords reads rows lazily, so ToList reads the whole index now. Each DownloadFile
            // call then scans the stored list instead of the finished reader.
            records = csv.GetRecords<FirmwareRecord>().ToList(); // read into our class of FirmwareRecord
        }
    }

    class FirmwareRecord
    {
        public const string DEVICE_FLEX = "flex";
        public const string DEVICE_ITACH = "itach";
        public const string DEVICE_GC100 = "gc100";

        public const string ASSET_WEB = "web";
        public const string ASSET_FIRMWARE = "firmware";
        public const string ASSET_INTERMEDIATEFIRMWARE = "firmwareintermediate";

        public const string TYPE_WIFI = "wifi";
        public const string TYPE_ETHERNET = "ethernet";

        public string Device { get; set; } // can check for DEVICE_____
        public string Type { get; set; } // can check for TYPE_____
        public string Asset { get; set;  } // can check for ASSET_____
        public string Oem { get; set; } // null for releases
        public string Version { get; set; } // release version or zip version
        public string Location { get; set; } // http location
    }

    class FirmwareResource
    {
        public FirmwareRecord Record { get; set; } // metadata about the file we just downloaded
        public byte[] Content { get; set; }  // file we downloaded
        public FirmwareResource(FirmwareRecord record, byte[] content) {
            Record = record;
            Content = content;
        }
    }
}

/*
 * Loads one OEM settings folder. oem.json fills the public properties, icon.ico becomes the
 * program icon, and the Flex and GC200 subfolders supply the web page files for upload. Only Load
 * sets the folder that the two page methods read from, so an instance must come from Load.
 * Program.Main calls it once, before any form opens.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using gc_commons.Common;
using Newtonsoft.Json;

namespace OEMConfigurator
{
    /// <summary>
    /// The OEM settings: oem.json, icon.ico and the web page folders of one settings folder.
    /// </summary>
    public class OEMConfig
    {
        /// <summary>
        /// The page folder of each GC200 type, by the dtype that UploadUtils.AddGC200Pages passes.
        /// </summary>
        private static readonly string[] GC200_PAGE_FOLDERS = { "IR", "HDMI", "Relay", "RS232" };

        /// <summary>
        /// Set only by Load, after deserializing, because it is not a key in oem.json; the page
        /// methods build their paths from it.
        /// </summary>
        private string folder;

        /// <summary>
        /// Filled from oem.json by property name; a key the file lacks stays null, or false for
        /// iHelpAllowBrandSet.
        /// </summary>
        public string Make { get; set; }
        public string Company { get; set; }
        public string SupportMail { get; set; }
        public string Host { get; set; }
        public string iHelpName { get; set; }
        public bool iHelpAllowBrandSet { get; set; }
        public string iTach { get; set; }
        public string GC100 { get; set; }
        public string Flex { get; set; }
        public string FlexWifiModel { get; set; }
        public string FlexIPModel { get; set; }
        public string FlexIPPOEModel { get; set; }
        public string GC200PageVersionPrefix { get; set; }

        [JsonIgnore]
        public Icon iHelpIcon { get; private set; }

        public static OEMConfig Load(string folder)
        {
            // A missing oem.json or icon.ico makes Load throw, and Main does not catch it.
            var config = JsonConvert.DeserializeObject<OEMConfig>(File.ReadAllText(Path.Combine(folder, "oem.json")));
            config.folder = folder;
            config.iHelpIcon = new Icon(Path.Combine(folder, "icon.ico"));
            return config;
        }

        public List<WebFile> GetFlexWebFiles(bool wifi)
        {
            return ReadWebFiles(Path.Combine(folder, "Flex", wifi ? "WiFi" : "Ethernet"));
        }

        public List<WebFile> GetGC200WebFiles(int dtype)
        {
            // dtype picks a folder by position, so 0 is IR and 3 is RS232; any other value throws
            // IndexOutOfRangeException.
            return ReadWebFiles(Path.Combine(folder, "GC200", GC200_PAGE_FOLDERS[dtype]));
        }

        /// <summary>
        /// A file ending in .gz is already compressed and keeps its name without .gz.
        /// </summary>
        private static List<WebFile> ReadWebFiles(string pageFolder)
        {
            var files = new List<WebFile>();
            // Only files directly in the page folder are read, not files in its subfolders.
            foreach (string path in Directory.GetFiles(pageFolder))
            {
                string name = Path.GetFileName(path);
                // The match is case-sensitive: page.htm.gz becomes a CompressedWebFile named
                // page.htm with raw bytes, while page.htm.GZ is read as text.
                if (name.EndsWith(".gz"))
                {
                    files.Add(new CompressedWebFile { Filename = name.Substring(0, name.Length - 3), Content = File.ReadAllBytes(path) });
                }
                else
                {
                    files.Add(new UncompressedWebFile { Filename = name, Content = File.ReadAllText(path) });
                }
            }
            return files;
        }
    }
}

/*
 * Read-only window listing a device's details in a rich text box. The constructor picks sections
 * by device type. When the container is a beacon, each section is followed by a beacon dump.
 * OutputText appends each piece with one of four fixed styles: a label in bold and a value in
 * normal text. Tabs line the values up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using gc_commons;
using gc_commons.Devices;

namespace iHelp
{   
    public partial class frmDetails : Form
    {
        public frmDetails(DeviceContainer entry)
        {
            InitializeComponent();
            this.Icon = Program.OEM.iHelpIcon;
            // The type checks are separate ifs, so each matching check appends its own section.
            if (entry.Device is GC100)
            {
                GC100Details(entry);
            }

            if (entry.Device is iTach || entry.Device is Flex)
            {
                iTachDetails(entry);
            }

            if (entry.Device is GC200)
            {
                GC200Details(entry);
            }
        }

        /// <summary>
        /// A beacon container goes to the Beacon overload, which adds the dump. Any other container
        /// prints the device only.
        /// </summary>
        private void GC100Details(DeviceContainer container)
        {
            if (container is BeaconContainer)
            {
                GC100Details(((BeaconContainer)container).Beacon);
            }
            else
            {
                GC100Details(container.Device);
            }
        }

        private void iTachDetails(DeviceContainer container)
        {
            if (container is BeaconContainer)
            {
                iTachDetails(((BeaconContainer)container).Beacon);
            }
            else
            {
                iTachDetails(container.Device);
            }
        }

        private void GC200Details(DeviceContainer container)
        {
            if (container is BeaconContainer)
            {
                GC200Details(((BeaconContainer)container).Beacon);
            }
            else
            {
                GC200Details(container.Device);
            }
        }

        public void GC100Details(Device device)
        {
            OutputText(1, "                     Unit Details                      \r");
            OutputText(2, "IP Address:"); OutputText(4, "\t" + device.Address + "\r");
            OutputText(2, "MAC Address:"); OutputText(4, "\t" + device.MAC_Address + "\r");
            OutputText(2, "Model:"); OutputText(4, "\t\t" + device.Model + "\r");
            OutputText(2, "SDKClass:"); OutputText(4, "\t" + device.SDK + "\r");
            OutputText(2, "Make:"); OutputText(4, "\t\t" + device.Make + "\r");
            OutputText(2, "Revision:"); OutputText(4, "\t" + device.Version + "\r");
            OutputText(2, "Config-Name:"); OutputText(4, "\t" + device.ConfigName + "\r");
            UnitDetails.SelectionStart = 0;
        }

        /// <summary>
        /// Each "&lt;" gets a line break before it, so "&lt;a&gt;&lt;b&gt;" prints as two lines.
        /// Resetting SelectionStart to 0 puts the caret back at the top once all text is in.
        /// </summary>
        public void GC100Details(Beacon entry)
        {
            GC100Details(entry.Device);
            OutputText(1, "                    Beacon Dump                       \r");
            OutputText(4, entry.Details.Replace("<", "\r<"));
            UnitDetails.SelectionStart = 0;
        }

        public void iTachDetails(Device device)
        {
            OutputText(1, "                     Unit Details                      \r");
            OutputText(2, "IP Address:"); OutputText(4, "\t" + device.Address + "\r");
            OutputText(2, "MAC Address:"); OutputText(4, "\t" + device.MAC_Address + "\r");
            OutputText(2, "Model:"); OutputText(4, "\t\t" + device.Model + "\r");
            OutputText(2, "SDKClass:"); OutputText(4, "\t" + device.SDK + "\r");
            OutputText(2, "Make:"); OutputText(4, "\t\t" + device.Make + "\r");
            OutputText(2, "Revision:"); OutputText(4, "\t" + device.Version + "\r");
            OutputText(2, "Pkg_Level:"); OutputText(4, "\t" + device.PKG + "\r");
            OutputText(2, "PCB_PN:"); OutputText(4, "\t" + device.PCB + "\r");
            OutputText(2, "Status:"); OutputText(4, "\t\t" + device.Status + "\r");
        }

        public void iTachDetails(Beacon entry)
        {
            iTachDetails(entry.Device);
            OutputText(1, "                    Beacon Dump                       \r");
            OutputText(4, entry.Details.Replace("<", "\r<"));
            UnitDetails.SelectionStart = 0;
        }

        public void GC200Details(Device device)
        {
            OutputText(1, "                     Unit Details                      \r");
            OutputText(2, "IP Address:"); OutputText(4, "\t" + device.Address + "\r");
            OutputText(2, "MAC Address:"); OutputText(4, "\t" + device.MAC_Address + "\r");
            OutputText(2, "Model:"); OutputText(4, "\t\t" + device.Model + "\r");
            OutputText(2, "SDKClass:"); OutputText(4, "\t" + device.SDK + "\r");
            OutputText(2, "Make:"); OutputText(4, "\t\t" + device.Make + "\r");
            OutputText(2, "Revision:"); OutputText(4, "\t" + device.Version + "\r");
            OutputText(2, "Pkg_Level:"); OutputText(4, "\t" + device.PKG + "\r");
            OutputText(2, "PCB_PN:"); OutputText(4, "\t" + device.PCB + "\r");
            OutputText(2, "Status:"); OutputText(4, "\t\t" + device.Status + "\r");
            // The casts need a GC200 and throw for any other device. The constructor calls this
            // only after its GC200 check.
            OutputText(2, "Serial Number:"); OutputText(4, "\t\t" + ((GC200)device).SerialNumber + "\r");
            OutputText(2, "Unit Address:"); OutputText(4, "\t\t" + ((GC200)device).UnitAddress + "\r");
        }

        public void GC200Details(Beacon entry)
        {
            GC200Details(entry.Device);
            OutputText(1, "                    Beacon Dump                       \r");
            OutputText(4, entry.Details.Replace("<", "\r<"));
            UnitDetails.SelectionStart = 0;
        }

        /// <summary>
        /// Created once and shared by every window.
        /// </summary>
        private static readonly Font fontNorm = new Font("System", 8, FontStyle.Regular);
        private static readonly Font fontBold = new Font("System", 8, FontStyle.Bold );

        private void OutputText(Int32 iFontSelect, String strOut)
        {
            // Putting the caret at the end makes the style apply at the append point, even after
            // a caller moved it back to the top.
            UnitDetails.SelectionStart = UnitDetails.Text.Length;
            // Codes 1 to 4 set a style. Any other value appends with whatever style is in effect
            // at the end of the text.
            switch (iFontSelect)
            {
                case 1:  //Text=Bold White; Background=Black
                    UnitDetails.SelectionColor = Color.White;
                    UnitDetails.SelectionBackColor = Color.Black;
                    UnitDetails.SelectionFont = fontBold;
                    break;
                case 2:  //Text=Bold Black; Background=White
                    UnitDetails.SelectionColor = Color.Black;
                    UnitDetails.SelectionBackColor = Color.White;
                    UnitDetails.SelectionFont = fontBold;
                    break;
                // The background is left as it was, so red text uses the previous background.
                case 3:  //Text=Bold Red
                    UnitDetails.SelectionColor = Color.Red;
                    UnitDetails.SelectionFont = fontBold;
                    break;
                case 4:  //Text=Normal Black; Background=White
                    UnitDetails.SelectionColor = Color.Black;
                    UnitDetails.SelectionBackColor = Color.White;
                    UnitDetails.SelectionFont = fontNorm;
                    break;
            }

            UnitDetails.AppendText(strOut);
            // Redraws after each append, so the text appears while the remaining lines are still
            // being added.
            UnitDetails.Update();
        }

        private void btnDone_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}

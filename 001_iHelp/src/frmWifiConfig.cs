/*
 * Collects an SSID, a security mode and a key, and posts them to the unit at the address given to
 * the constructor. A successful post closes the window. A failed one keeps the window open and
 * shows the status description, so the user can try again.
 */
using System;
using System.Windows.Forms;
using gc_commons.HttpModels;
using gc_commons.HttpModels.Flex;

namespace iHelp
{
    /// <summary>
    /// Sends a unit its wireless network: SSID, security and key, with DHCP on, in infrastructure
    /// mode.
    /// </summary>
    public partial class frmWifiConfig : Form
    {
        /// <summary>
        /// The security mode of each entry of cmbSecurity, in its order.
        /// </summary>
        private static readonly int[] SECURITY_MODES = { Network.SECURITY_OPEN, Network.SECURITY_WEP, Network.SECURITY_WPA, Network.SECURITY_WPA2 };

        private string address;

        public frmWifiConfig(string address, string mac)
        {
            InitializeComponent();
            this.Icon = Program.OEM.iHelpIcon;
            this.address = address;
            this.Text = String.Format("Wireless Settings (MAC: {0})", mac);
            // Starting at Open means Save never indexes SECURITY_MODES with -1, since a drop-down
            // list does not let the user clear the selection.
            cmbSecurity.SelectedIndex = 0;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // An empty SSID is refused before anything is sent; the key may be empty, for example
            // with Open.
            if (txtSsid.Text == "")
            {
                MessageBox.Show("Please enter an SSID.");
                return;
            }
            // The selected index maps by position, so WPA2, the fourth entry, sends
            // Network.SECURITY_WPA2.
            var network = new Network
            {
                DHCP = true,
                NetworkType = Network.TYPE_INFRASTRUCTURE,
                Ssid = txtSsid.Text,
                SecurityMode = SECURITY_MODES[cmbSecurity.SelectedIndex],
                SecurityKey = txtKey.Text
            };
            Response response = network.Post(address);
            if (response.Success)
            {
                MessageBox.Show("Wireless settings sent. The unit joins the network on its next start.");
                this.Close();
            }
            else
            {
                MessageBox.Show(String.Format("Unable to change the wireless settings: {0}", response.StatusDescription));
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}

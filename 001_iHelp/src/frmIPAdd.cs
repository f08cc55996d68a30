/*
 * Dialog that asks for one IP address. The address is set only when it parses, and then the dialog
 * closes with OK. Bad input shows a message and leaves the dialog open.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace iHelp
{
    public partial class frmIPAdd : Form
    {
        public frmIPAdd()
        {
            InitializeComponent();
            this.Icon = Program.OEM.iHelpIcon;
        }
        public IPAddress IP;
        #region Button Events

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// IPAddress.Parse accepts both IPv4 and IPv6 text. IP stays unchanged when parsing throws.
        /// </summary>
        private void btnDone_Click(object sender, EventArgs e)
        {
            try
            {
                IP = IPAddress.Parse(txtIPAddress.Text);
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
            catch (System.ArgumentNullException)
            {
                System.Windows.Forms.MessageBox.Show("Please enter an IP address.");
            }
            catch (System.FormatException)
            {
                System.Windows.Forms.MessageBox.Show("IP address does not appear to be valid.");
            }
        }

        /// <summary>
        /// Enter runs the same check as the OK button.
        /// </summary>
        private void txtIPAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btnDone_Click(sender, e);
            }
        }

        #endregion
    }
}

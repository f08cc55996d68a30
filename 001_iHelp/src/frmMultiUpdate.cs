/*
 * Lists the chosen units and, when Start is pressed, runs one SingleUpdater per row on its own
 * background task, so the units update side by side. Each updater writes its progress into its
 * row's status and note. Its end result, or any exception it throws, becomes the row's final
 * status. frmUpdate uses the same window for a single unit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace iHelp
{
    /// <summary>
    /// Updates the listed units, one SingleUpdater each, once Start is pressed.
    /// </summary>
    public partial class frmMultiUpdate : Form
    {
        public frmMultiUpdate(List<DeviceContainer> entries)
        {
            InitializeComponent();
            this.Icon = Program.OEM.iHelpIcon;
            lblWarning.Text = UploadUtils.UPLOAD_WARNING + "\n" + UploadUtils.UPLOAD_TIME_WARNING;
            foreach (DeviceContainer entry in entries)
            {
                lstUnits.Items.Add(new UpdateListViewItem(entry));
            }
        }

        /// <summary>
        /// The login boxes are handed on only when filled, for units that ask for a login.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            // Disabled before the loop so a second click cannot start another round of updates on
            // the same units.
            btnStart.Enabled = false;
            foreach (UpdateListViewItem item in lstUnits.Items)
            {
                // The foreach variable is new in each pass, so each updater's callbacks write only
                // to their own row.
                var updater = new SingleUpdater(item.Device,
                    status => { item.SetStatus(UpdateListViewItem.STATUS_BUSY, status); item.UpdateNote(status); },
                    (success, message) => item.FinalStatus(success, message));
                // Either filled box is enough: a blank username with a password still calls
                // SetLogin with an empty username.
                if (txtUsername.Text != "" || txtPassword.Text != "")
                {
                    updater.SetLogin(txtUsername.Text, txtPassword.Text);
                }
                Task.Run(() =>
                {
                    try
                    {
                        updater.StartUpdate();
                    }
                    catch (Exception ex)
                    {
                        // An exception from StartUpdate is caught inside the task, so the row
                        // still ends with a failed status that carries the message.
                        item.FinalStatus(false, String.Format(UploadUtils.FAILMSG_EXCEPTIONTHROWN, ex.Message));
                    }
                });
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }

    /// <summary>
    /// The update window for one unit.
    /// </summary>
    public class frmUpdate : frmMultiUpdate
    {
        public frmUpdate(DeviceContainer entry) : base(new List<DeviceContainer> { entry })
        {
        }
    }
}

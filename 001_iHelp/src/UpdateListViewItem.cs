/*
 * List row showing one device's update state. Column 0 is the status icon, and the others show
 * model, MAC, version and a note. Setters store values and call Update, which marshals to the UI
 * thread when needed and then refreshes the cells, the icon and the tooltip. The icon index
 * doubles as the displayed status, and the row keeps the container's Busy flag in step with it.
 */
using System;
using System.Windows.Forms;

namespace iHelp
{
    class UpdateListViewItem : ListViewItem
    {
        /// <summary>
        /// These values are also indexes into the shared image list, in the order blank, busy,
        /// okay, error.
        /// </summary>
        public const Int32 STATUS_NONE = 0;
        public const Int32 STATUS_BUSY = 1;
        public const Int32 STATUS_DONE = 2;
        public const Int32 STATUS_ERR = 3;

        private const Int32 STATUS_DISPLAY_POSITION = 0;
        private const Int32 NAME_DISPLAY_POSITION = 1;
        private const Int32 MAC_DISPLAY_POSITION = 2;
        private const Int32 VERSION_DISPLAY_POSITION = 3;
        private const Int32 NOTE_DISPLAY_POSITION = 4;

        protected const string CLEAR_STATUS_MESSAGE = "";

        private static ImageList imageList;

        public DeviceContainer Device;

        /// <summary>
        /// Four empty subitems are added so that indexes 1 to 4 exist before UpdateSubItems assigns
        /// them.
        /// </summary>
        public UpdateListViewItem(DeviceContainer device)
            : base(CLEAR_STATUS_MESSAGE)
        {
            Device = device;
            SubItems.Add(CLEAR_STATUS_MESSAGE);
            SubItems.Add(CLEAR_STATUS_MESSAGE);
            SubItems.Add(CLEAR_STATUS_MESSAGE);
            SubItems.Add(CLEAR_STATUS_MESSAGE);
            UpdateSubItems();

            ImageIndex = STATUS_NONE;
        }

        public String Note { get; set; }
        public Int32 Status { get; set; }
        public String StatusText { get; set; }

        public virtual void SetStatus(int status, string text)
        {
            Status = status;
            StatusText = text;
            Update();
        }

        private delegate void Update_ThreadSafeCallback();

        public virtual void ClearStatus()
        {
            Status = STATUS_NONE;
            Device.Busy = false;
            ImageIndex = STATUS_NONE;
        }

        /// <summary>
        /// Returns the icon shown, which can lag behind Status until Update has run on the UI
        /// thread.
        /// </summary>
        public virtual Int32 GetStatus()
        {
            return ImageIndex;
        }

        /// <summary>
        /// Built once on first call and shared by every row, so the image order must match the
        /// status constants.
        /// </summary>
        public static ImageList GetImageList()
        {
            if (imageList == null)
            {
                imageList = new ImageList();
                imageList.Images.Add(iHelp.Properties.Resources.blankicon);
                imageList.Images.Add(iHelp.Properties.Resources.busyicon);
                imageList.Images.Add(iHelp.Properties.Resources.okayicon);
                imageList.Images.Add(iHelp.Properties.Resources.erricon);
            }

            return imageList;
        }

        public void UpdateNote(String note)
        {
            Note = note;
            Update();
        }

        /// <summary>
        /// Does nothing while the row is not in a list view, though the stored values are kept.
        /// From another thread it re-enters itself through Invoke, so the cells are only touched on
        /// the UI thread.
        /// </summary>
        public void Update()
        {
            if (ListView == null)
            {
                return;
            }

            if (ListView.InvokeRequired)
            {
                try
                {
                    Update_ThreadSafeCallback d = new Update_ThreadSafeCallback(Update);
                    ListView.Invoke(d);
                }
                catch (ObjectDisposedException) { } // This is a known issue, see google: ObjectDisposed System.Windows.Forms.Control.Invoke
            }
            else
            {
                UpdateSubItems();
                UpdateStatus();
            }
        }

        private void UpdateSubItems()
        {
            SubItems[NAME_DISPLAY_POSITION] = new ListViewSubItem(this, Device.Device.Model);
            SubItems[MAC_DISPLAY_POSITION] = new ListViewSubItem(this, Device.Device.MAC_Address);
            SubItems[VERSION_DISPLAY_POSITION] = new ListViewSubItem(this, Device.Device.Version);
            SubItems[NOTE_DISPLAY_POSITION] = new ListViewSubItem(this, Note);
        }

        private void UpdateStatus()
        {
            // Busy is true only for the busy status. Every other status releases the device.
            if (ImageIndex != Status)
            {
                if (Status == STATUS_BUSY)
                {
                    Device.Busy = true;
                }
                else
                {
                    Device.Busy = false;
                }

                ImageIndex = Status;

            }

            if (ToolTipText != StatusText)
            {
                ToolTipText = StatusText;
            }
        }

        /// <summary>
        /// On success the tooltip is cleared and on failure it shows the message. The note shows
        /// the message in both cases.
        /// </summary>
        public void FinalStatus(bool success, String message)
        {
            Device.Busy = false;
            if (success)
            {
                SetStatus(STATUS_DONE, CLEAR_STATUS_MESSAGE);
            }
            else
            { 
                SetStatus(STATUS_ERR, message); 
            }
            UpdateNote(message);
        }
    }
}

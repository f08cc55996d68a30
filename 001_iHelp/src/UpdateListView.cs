/*
 * A plain ListView of UpdateListViewItem rows with the same flicker suppression as BeaconListView.
 * It looks rows up by index, MAC address, selection or mouse position, and each lookup casts the
 * item to UpdateListViewItem.
 */
using System;
using System.Windows.Forms;

using gc_commons.Devices;

using iHelp;


namespace iHelp {
    class UpdateListView : ListView {
        public UpdateListView() {
            SmallImageList = UpdateListViewItem.GetImageList();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.EnableNotifyMessage, true);
        }

        protected override void OnNotifyMessage(Message m) {
            if(m.Msg != 0x14) { //Stop flicker effects of altering graphics in the control: https://docs.microsoft.com/cpp/mfc/reflected-window-message-ids?redirectedfrom=MSDN&view=vs-2015&viewFallbackFrom=vs-2010#wm_eraseconst
                base.OnNotifyMessage(m);
            }
        }

        public UpdateListViewItem GetUpdateItem(int index) {
            return (UpdateListViewItem)Items[index];
        }

        public UpdateListViewItem FindEntryByMac(string MacAddress) {
            for(int i = 0; i < Items.Count; i++) {
                // Matches only when the stored MAC is already upper case, because only the
                // argument is upper-cased.
                if(MacAddress.ToUpper() == GetUpdateItem(i).Device.Device.MAC_Address) return GetUpdateItem(i);
            }
            return null;
        }

        public UpdateListViewItem GetSelectedEntry() {
            // At least one item must be selected, because indexing an empty selection throws.
            return (UpdateListViewItem)SelectedItems[0];
        }

        public UpdateListViewItem GetEventItem(MouseEventArgs e) {
            // Returns null when no item lies under the pointer.
            return (UpdateListViewItem)GetItemAt(e.Location.X, e.Location.Y);
        }
    }
}

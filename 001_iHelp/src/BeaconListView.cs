/*
 * Shows device rows in an ObjectListView, colours beacon rows by their state, orders groups and
 * drops expired beacons. The constructor hooks FormatRowHandler to every row format and
 * GroupSortHandler to each group build, and GroupSortHandler installs CustomGroupComparer in
 * descending order. Each call to ClearExpiredAndUpdateStale removes expired beacons and refreshes
 * the rest. Every refresh re-runs FormatRowHandler, so row colours follow each beacon's state.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Drawing;
using System.Windows.Forms;

using BrightIdeasSoftware;

using gc_commons;

namespace iHelp {
    class BeaconListView : ObjectListView {

        public BeaconListView() {
            SmallImageList = GetImageList();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Without EnableNotifyMessage, OnNotifyMessage below is never called, so its message
            // filter would have no effect.
            SetStyle(ControlStyles.EnableNotifyMessage, true);

            FormatRow += FormatRowHandler;
            BeforeCreatingGroups += GroupSortHandler;
            HasCollapsibleGroups = false;
            CellToolTipShowing += new EventHandler<ToolTipShowingEventArgs>((object sender, ToolTipShowingEventArgs args) => {
                args.Text = ((DeviceContainer)args.Item.RowObject).StatusMessage;
            });
        }

        protected override void OnNotifyMessage(Message m) {
            if(m.Msg != 0x14) { //Stop flicker effects of altering graphics in the control: https://docs.microsoft.com/cpp/mfc/reflected-window-message-ids?redirectedfrom=MSDN&view=vs-2015&viewFallbackFrom=vs-2010#wm_eraseconst
                base.OnNotifyMessage(m);
            }
        }

        public DeviceContainer FindEntryByMac(string MacAddress) {
            if(Objects == null) return null;
            foreach(object item in Objects) {
                // Only the argument is upper-cased, so a match needs the stored MAC to be upper
                // case already; a null argument throws.
                if(MacAddress.ToUpper() == ((DeviceContainer)item).Device.MAC_Address) {
                    return (DeviceContainer)item;
                }
            }
            return null;
        }

        public DeviceContainer GetSelectedEntry() {
            if(SelectedObjects.Count == 0) return null;
            return (DeviceContainer)SelectedObjects[0];
        }

        public DeviceContainer GetEventItem(MouseEventArgs e) {
            OLVListItem item = GetItemAt(e.Location.X, e.Location.Y, out OLVColumn column);
            return (DeviceContainer)item.RowObject;
        }

        public void ClearExpiredAndUpdateStale() {
            if(Objects == null) return;
            List<object> expiredItems = new List<object>();

            // Expired items are only gathered here and removed in the second loop, so Objects is
            // not changed while it is being enumerated.
            foreach(object item in Objects) {
                if(item is BeaconContainer) {

                    if(((BeaconContainer)item).Beacon.IsExpired()) {
                        expiredItems.Add(item);
                    }
                    else {
                        // Refreshing re-runs FormatRowHandler, which is how a live beacon turns
                        // grey once it becomes stale.
                        RefreshObject(item);        
                    }
                }
            }
            foreach(object item in expiredItems) {
                RemoveObject(item);
            }
        }

        public class CustomGroupComparer : OLVGroupComparer, IComparer<OLVGroup> {
            private SortOrder sortOrder;
            public CustomGroupComparer(SortOrder order) : base(order) {
                this.sortOrder = order;
            }


            /// <summary>
            /// A group whose sort value and header are both blank counts as greater than any other
            /// group, and two such groups are equal. Otherwise sort values are compared when both
            /// are set, and headers are compared case-insensitively when they are not. SortValue is
            /// cast to string, so it must be a string or null.
            /// </summary>
            public new int Compare(OLVGroup x, OLVGroup y) {
                 int compareResult;
                if(string.IsNullOrWhiteSpace((string)x.SortValue) && string.IsNullOrWhiteSpace(x.Header)) {
                    compareResult = string.IsNullOrWhiteSpace((string)y.SortValue) && string.IsNullOrWhiteSpace(y.Header) ? 0 : 1;
                }
                else if(string.IsNullOrWhiteSpace((string)y.SortValue) && string.IsNullOrWhiteSpace(y.Header)) {
                    compareResult = -1;
                }
                else if(x.SortValue != null && y.SortValue != null) {
                    compareResult = x.SortValue.CompareTo(y.SortValue);
                }
                else {
                    compareResult = string.Compare(x.Header, y.Header, StringComparison.CurrentCultureIgnoreCase);
                }
                // The negation flips every case, blanks included: with x blank and y "A" the
                // result is 1, which becomes -1 under Descending, so the blank group comes first.
                if(sortOrder == SortOrder.Descending) {
                    compareResult = 0 - compareResult;
                }
                return compareResult;
            }
        }


        public void FormatRowHandler(object sender, FormatRowEventArgs e) {
            DeviceContainer container = (DeviceContainer)e.Model;
            
            // Discover takes precedence over stale, and stale over normal; rows that are not
            // beacons keep their default colour.
            if(container is BeaconContainer) {
                if(((BeaconContainer)container).Discover) {
                    e.Item.ForeColor = Color.SeaGreen;
                    // AutoReset is false, so the timer fires once. After 1000 ms, on the list's own
                    // thread, it clears Discover and refreshes only this unit's row, so the format
                    // picks the grey or black colour.
                    System.Timers.Timer timer = new System.Timers.Timer(1000) { AutoReset = false, SynchronizingObject = this };
                    timer.Elapsed += delegate(Object source, ElapsedEventArgs te) {
                        ((BeaconContainer)container).Discover = false;
                        RefreshObject(container);
                    };
                    timer.Start();
                }
                else if(((BeaconContainer)container).Beacon.IsStale()) {
                    e.Item.ForeColor = Color.Gray;
                }
                else {
                    e.Item.ForeColor = Color.Black;
                }
            }
        }


        public void GroupSortHandler(object sender, CreateGroupsEventArgs e) {
            // The comparer reverses its own results from the order passed to its constructor, and
            // GroupByOrder is also set to Descending.
            e.Parameters.GroupComparer = new CustomGroupComparer(SortOrder.Descending);
            e.Parameters.GroupByOrder = SortOrder.Descending;
        }

        /// <summary>
        /// Image indices 0 to 5 match DeviceContainer's STATUS_ constants, from OKAY through
        /// UNREACHABLE; busyicon sits at index 6 and has no constant.
        /// </summary>
        public static ImageList GetImageList() {
            return new ImageList() {
                Images = { Properties.Resources.okayicon, Properties.Resources.warnicon, Properties.Resources.erricon, Properties.Resources.devicon, Properties.Resources.blankicon, Properties.Resources.unreachableicon, Properties.Resources.busyicon }
            };
        }
    }
}

// Stand-in for the ObjectListView package (no registry here serves it): a Windows Forms ListView
// whose rows are model objects, with the members that iHelp's list calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class ObjectListView : ListView, ISupportInitialize
    {
        private List<object> objects = new List<object>();
        private OLVColumn lastSortColumn;
        private SortOrder sortOrder = SortOrder.Ascending;

        public ObjectListView()
        {
            AllColumns = new List<OLVColumn>();
        }

        public event EventHandler<FormatRowEventArgs> FormatRow;
        public event EventHandler<CreateGroupsEventArgs> BeforeCreatingGroups;
        public event EventHandler<ToolTipShowingEventArgs> CellToolTipShowing;
        public event EventHandler<AfterSortingEventArgs> AfterSorting;

        public List<OLVColumn> AllColumns { get; private set; }
        public OLVColumn AlwaysGroupByColumn { get; set; }
        public OLVColumn PrimarySortColumn { get; set; }
        public OLVColumn SecondarySortColumn { get; set; }
        public bool SortGroupItemsByPrimaryColumn { get; set; }
        public bool HasCollapsibleGroups { get; set; }
        public bool CellEditUseWholeCell { get; set; }

        private IComparer itemSorter;

        /// <summary>
        /// The comparer that orders the rows. Setting it sorts the rows, as it does a Windows
        /// ListView; the list sorts them itself, stably, so rows that compare equal keep their
        /// order.
        /// </summary>
        public new IComparer ListViewItemSorter
        {
            get { return itemSorter; }
            set
            {
                itemSorter = value;
                if (value != null)
                {
                    Arrange(Items.Cast<OLVListItem>().ToList(), value);
                }
            }
        }

        public void BeginInit()
        {
        }

        /// <summary>
        /// Only the columns whose IsVisible is true stay shown. The designer's Sorting becomes the
        /// list's own order, so that the ListView does not sort rows by their first cell itself.
        /// </summary>
        public void EndInit()
        {
            Columns.Clear();
            Columns.AddRange(AllColumns.Where(column => column.IsVisible).ToArray());
            if (Sorting != SortOrder.None)
            {
                sortOrder = Sorting;
                Sorting = SortOrder.None;
            }
        }

        /// <summary>
        /// The model objects in the list; setting it replaces all rows.
        /// </summary>
        public IEnumerable Objects
        {
            get { return new List<object>(objects); }
            set
            {
                objects = value == null ? new List<object>() : value.Cast<object>().ToList();
                Rebuild(null);
            }
        }

        public object SelectedObject
        {
            get { return SelectedItems.Count == 1 ? ((OLVListItem)SelectedItems[0]).RowObject : null; }
        }

        public IList SelectedObjects
        {
            get { return SelectedItems.Cast<OLVListItem>().Select(item => item.RowObject).ToList(); }
        }

        public void AddObject(object model)
        {
            objects.Add(model);
            OLVListItem item = MakeItem(model);
            Items.Add(item);
            ApplyGroups(Items.Cast<OLVListItem>().ToList());
        }

        public void RemoveObject(object model)
        {
            objects.Remove(model);
            OLVListItem item = FindItem(model);
            if (item != null)
            {
                Items.Remove(item);
            }
        }

        /// <summary>
        /// Re-reads the row from its model.
        /// </summary>
        public void RefreshObject(object model)
        {
            OLVListItem item = FindItem(model);
            if (item != null)
            {
                FillItem(item);
            }
        }

        /// <summary>
        /// Orders the rows by ListViewItemSorter when one is set, else by PrimarySortColumn then
        /// SecondarySortColumn, and raises AfterSorting.
        /// </summary>
        public new void Sort()
        {
            if (lastSortColumn == null)
            {
                lastSortColumn = PrimarySortColumn;
            }
            Rebuild(ListViewItemSorter ?? new ColumnComparer(PrimarySortColumn, SecondarySortColumn, sortOrder));
            RaiseAfterSorting(lastSortColumn);
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            var column = (OLVColumn)Columns[e.Column];
            sortOrder = (column == lastSortColumn && sortOrder == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
            lastSortColumn = column;
            Rebuild(new ColumnComparer(column, sortOrder));
            RaiseAfterSorting(column);
        }

        private void RaiseAfterSorting(OLVColumn column)
        {
            if (AfterSorting != null)
            {
                AfterSorting(this, new AfterSortingEventArgs(column, sortOrder));
            }
        }

        public OLVListItem GetItemAt(int x, int y, out OLVColumn column)
        {
            column = null;
            var item = GetItemAt(x, y) as OLVListItem;
            int left = item == null ? 0 : item.Bounds.Left;
            foreach (ColumnHeader header in Columns)
            {
                if (x >= left && x < left + header.Width)
                {
                    column = (OLVColumn)header;
                    break;
                }
                left += header.Width;
            }
            return item;
        }

        /// <summary>
        /// The scroll offset in pixels, as far as ListView shows it: the top row times the row
        /// height.
        /// </summary>
        public Point LowLevelScrollPosition
        {
            get
            {
                ListViewItem top = Items.Count == 0 ? null : TopItem;
                return top == null ? Point.Empty : new Point(0, top.Index * top.Bounds.Height);
            }
        }

        /// <summary>
        /// Scrolls by the offset, in whole rows.
        /// </summary>
        public void LowLevelScroll(int dx, int dy)
        {
            if (Items.Count == 0 || dy == 0)
            {
                return;
            }
            ListViewItem top = TopItem ?? Items[0];
            int row = Math.Max(0, Math.Min(Items.Count - 1, top.Index + dy / Math.Max(1, top.Bounds.Height)));
            TopItem = Items[row];
        }

        private OLVListItem FindItem(object model)
        {
            return Items.Cast<OLVListItem>().FirstOrDefault(item => item.RowObject == model);
        }

        private OLVListItem MakeItem(object model)
        {
            var item = new OLVListItem(model);
            for (int i = 1; i < Columns.Count; i++)
            {
                item.SubItems.Add("");
            }
            FillItem(item);
            return item;
        }

        private void FillItem(OLVListItem item)
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                item.SubItems[i].Text = ((OLVColumn)Columns[i]).GetStringValue(item.RowObject);
            }
            var first = Columns.Count > 0 ? (OLVColumn)Columns[0] : null;
            if (first != null && first.ImageGetter != null)
            {
                item.ImageIndex = Convert.ToInt32(first.ImageGetter(item.RowObject));
            }
            if (CellToolTipShowing != null)
            {
                var args = new ToolTipShowingEventArgs { Item = item, Text = item.ToolTipText };
                CellToolTipShowing(this, args);
                item.ToolTipText = args.Text;
            }
            if (FormatRow != null)
            {
                FormatRow(this, new FormatRowEventArgs { Model = item.RowObject, Item = item });
            }
        }

        /// <summary>
        /// Makes every row again from the model objects and arranges them.
        /// </summary>
        private void Rebuild(IComparer comparer)
        {
            Arrange(objects.Select(MakeItem).ToList(), comparer);
        }

        /// <summary>
        /// Shows the rows in the comparer's order when one is given, grouped. Selected rows stay
        /// selected.
        /// </summary>
        private void Arrange(List<OLVListItem> items, IComparer comparer)
        {
            if (comparer != null)
            {
                // OrderBy keeps rows that compare equal in the order they come in.
                items = items.OrderBy(item => item, Comparer<OLVListItem>.Create((x, y) => comparer.Compare(x, y))).ToList();
            }
            var selected = new HashSet<object>(SelectedItems.Cast<OLVListItem>().Select(item => item.RowObject));
            BeginUpdate();
            Items.Clear();
            Groups.Clear();
            ApplyGroups(items);
            Items.AddRange(items.ToArray());
            foreach (OLVListItem item in items.Where(item => selected.Contains(item.RowObject)))
            {
                item.Selected = true;
            }
            EndUpdate();
        }

        /// <summary>
        /// With AlwaysGroupByColumn set, puts the rows into one group for each distinct text of
        /// that column, ordered by the comparer that BeforeCreatingGroups leaves.
        /// </summary>
        private void ApplyGroups(List<OLVListItem> items)
        {
            if (AlwaysGroupByColumn == null)
            {
                return;
            }
            var parameters = new GroupingParameters { GroupByOrder = sortOrder };
            if (BeforeCreatingGroups != null)
            {
                BeforeCreatingGroups(this, new CreateGroupsEventArgs { Parameters = parameters });
            }
            List<OLVGroup> groups = items
                .Select(item => AlwaysGroupByColumn.GetStringValue(item.RowObject))
                .Distinct()
                .Select(key => new OLVGroup { Header = key, SortValue = key })
                .ToList();
            groups.Sort(parameters.GroupComparer ?? new OLVGroupComparer(parameters.GroupByOrder));

            Groups.Clear();
            var made = new Dictionary<string, ListViewGroup>();
            foreach (OLVGroup group in groups)
            {
                made[group.Header] = new ListViewGroup(group.Header, group.Header);
                Groups.Add(made[group.Header]);
            }
            foreach (OLVListItem item in items)
            {
                item.Group = made[AlwaysGroupByColumn.GetStringValue(item.RowObject)];
            }
        }
    }
}

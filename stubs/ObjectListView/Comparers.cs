// Stand-in for the ObjectListView package (no registry here serves it): groups and the comparers
// that order rows and groups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class OLVGroup
    {
        public string Header { get; set; }
        public IComparable SortValue { get; set; }
    }

    /// <summary>
    /// Compares the groups' SortValue, else their Header, in the order's direction.
    /// </summary>
    public class OLVGroupComparer : IComparer<OLVGroup>
    {
        private readonly SortOrder order;

        public OLVGroupComparer(SortOrder order)
        {
            this.order = order;
        }

        public int Compare(OLVGroup x, OLVGroup y)
        {
            int result = x.SortValue != null && y.SortValue != null
                ? x.SortValue.CompareTo(y.SortValue)
                : string.Compare(x.Header, y.Header, StringComparison.CurrentCultureIgnoreCase);
            return order == SortOrder.Descending ? -result : result;
        }
    }

    /// <summary>
    /// Compares two rows by the text of one column, then of a second one when given.
    /// </summary>
    public class ColumnComparer : IComparer
    {
        private readonly OLVColumn column;
        private readonly OLVColumn secondColumn;
        private readonly SortOrder order;

        public ColumnComparer(OLVColumn column, SortOrder order) : this(column, null, order)
        {
        }

        public ColumnComparer(OLVColumn column, OLVColumn secondColumn, SortOrder order)
        {
            this.column = column;
            this.secondColumn = secondColumn;
            this.order = order;
        }

        public int Compare(object x, object y)
        {
            object first = ((OLVListItem)x).RowObject;
            object second = ((OLVListItem)y).RowObject;
            int result = string.Compare(column.GetStringValue(first), column.GetStringValue(second), StringComparison.CurrentCultureIgnoreCase);
            if (result == 0 && secondColumn != null)
            {
                result = string.Compare(secondColumn.GetStringValue(first), secondColumn.GetStringValue(second), StringComparison.CurrentCultureIgnoreCase);
            }
            return order == SortOrder.Descending ? -result : result;
        }
    }
}

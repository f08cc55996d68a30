// Stand-in for the ObjectListView package (no registry here serves it): the event arguments the
// program's list handlers take.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class FormatRowEventArgs : EventArgs
    {
        public object Model { get; set; }
        public OLVListItem Item { get; set; }
    }

    public class ToolTipShowingEventArgs : EventArgs
    {
        public OLVListItem Item { get; set; }
        public string Text { get; set; }
    }

    public class AfterSortingEventArgs : EventArgs
    {
        public AfterSortingEventArgs(OLVColumn column, SortOrder order)
        {
            ColumnToSort = column;
            SortOrder = order;
        }

        public OLVColumn ColumnToSort { get; private set; }
        public SortOrder SortOrder { get; private set; }
    }

    public class GroupingParameters
    {
        public IComparer<OLVGroup> GroupComparer { get; set; }
        public SortOrder GroupByOrder { get; set; }
    }

    public class CreateGroupsEventArgs : EventArgs
    {
        public GroupingParameters Parameters { get; set; }
    }
}

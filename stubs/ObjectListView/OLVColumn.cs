// Stand-in for the ObjectListView package (no registry here serves it): a column that reads its
// cell text from the row object's property named by AspectName.
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public delegate object ImageGetterDelegate(object rowObject);

    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }

        public bool IsVisible { get; set; } = true;

        public ImageGetterDelegate ImageGetter { get; set; }

        /// <summary>
        /// The text of the row object's AspectName property; an empty name gives an empty cell.
        /// </summary>
        public string GetStringValue(object rowObject)
        {
            if (string.IsNullOrEmpty(AspectName) || rowObject == null)
            {
                return "";
            }
            var property = rowObject.GetType().GetProperty(AspectName);
            object value = property == null ? null : property.GetValue(rowObject, null);
            return value == null ? "" : value.ToString();
        }
    }

    public class OLVListItem : ListViewItem
    {
        public OLVListItem(object rowObject)
        {
            RowObject = rowObject;
        }

        public object RowObject { get; private set; }
    }
}

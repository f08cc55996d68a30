using System;
using System.Collections;
using System.Net;
using System.Windows.Forms;
using BrightIdeasSoftware;

namespace iHelp
{
    /// <summary>
    /// Orders list rows by their unit's IP address as numbers, so 10.0.0.9 comes before 10.0.0.10.
    /// An address that does not parse sorts as 0.0.0.0.
    /// </summary>
    class IPComparer : IComparer
    {
        private SortOrder sortOrder;

        public IPComparer(SortOrder order)
        {
            this.sortOrder = order;
        }

        public int Compare(object x, object y)
        {
            int result = AddressNumber((OLVListItem)x).CompareTo(AddressNumber((OLVListItem)y));
            return sortOrder == SortOrder.Descending ? -result : result;
        }

        private static long AddressNumber(OLVListItem item)
        {
            IPAddress address;
            if (!IPAddress.TryParse(((DeviceContainer)item.RowObject).Address, out address))
            {
                return 0;
            }
            long number = 0;
            foreach (byte part in address.GetAddressBytes())
            {
                number = number * 256 + part;
            }
            return number;
        }
    }
}

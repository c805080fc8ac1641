/*
 * Sorts FFL list rows with the non-generic IComparer interface: rows compare by the type string in
 * the first cell's Tag, ties by parsed expiration date, remaining ties by number.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace FIRE
{
    internal static class Comparers
    {
        /// <summary>
        /// Orders FFL list rows as licences are keyed: type (the first cell's Tag), then
        /// expiration date, then number.
        /// </summary>
        internal class RowKeyComparer : IComparer
        {
            private readonly int direction;

            public RowKeyComparer(SortOrder Order)
            {
                // Any order other than Descending, None included, sorts ascending; the sign
                // multiplies the final result, so all three keys reverse together.
                direction = Order == SortOrder.Descending ? -1 : 1;
            }

            public int Compare(object x, object y)
            {
                DataGridViewRow a = (DataGridViewRow)x;
                DataGridViewRow b = (DataGridViewRow)y;
                // Ordinal comparison of the type tags; a Tag that is not a string throws on the
                // cast.
                int result = string.CompareOrdinal((string)a.Cells[0].Tag, (string)b.Cells[0].Tag);
                // Each expiration cell must hold a string that DateTime.Parse accepts under the
                // current culture, or the sort throws.
                if (result == 0)
                    result = DateTime.Parse((string)a.Cells["colExpirationDate"].Value).CompareTo(DateTime.Parse((string)b.Cells["colExpirationDate"].Value));
                // Numbers compare by culture rules, unlike the ordinal type step.
                if (result == 0)
                    result = string.Compare((string)a.Cells["colNumber"].Value, (string)b.Cells["colNumber"].Value, StringComparison.CurrentCulture);
                return direction * result;
            }
        }
    }
}

/*
 * Orders CShItem objects for a listing through the non-generic IComparer. Folders always come
 * before files. Within each group the chosen column decides the order, and ties fall back to
 * display name. The direction then flips the column order only.
 */
using System;
using System.Collections;
using GarneVio.Client.Explorer.Enums;

namespace GarneVio.Client.Explorer
{
    /// <summary>Orders the items of a listing: folders first, then by the chosen column and direction.</summary>
    public class ItemComparer : IComparer
    {
        private readonly SortCriteria criteria;
        private readonly SortDirection direction;

        public ItemComparer(SortCriteria criteria, SortDirection direction)
        {
            this.criteria = criteria;
            this.direction = direction;
        }

        public int Compare(object x, object y)
        {
            CShItem a = (CShItem)x, b = (CShItem)y;
            if (a.IsFolder != b.IsFolder)
                return a.IsFolder ? -1 : 1;
            int result;
            switch (criteria)
            {
                case SortCriteria.Size: result = a.Length.CompareTo(b.Length); break;
                case SortCriteria.Type: result = string.Compare(a.TypeName, b.TypeName, StringComparison.CurrentCultureIgnoreCase); break;
                case SortCriteria.CreationDate: result = a.CreationTime.CompareTo(b.CreationTime); break;
                case SortCriteria.ModifiedDate: result = a.LastWriteTime.CompareTo(b.LastWriteTime); break;
                // Any other criterion yields 0, which leaves the display-name comparison below as
                // the only key.
                default: result = 0; break;
            }
            if (result == 0)
                result = string.Compare(a.DisplayName, b.DisplayName, StringComparison.CurrentCultureIgnoreCase);
            // Negating reverses both the column order and the name tie-break, but not the folder
            // grouping decided above.
            return direction == SortDirection.Descending ? -result : result;
        }
    }
}

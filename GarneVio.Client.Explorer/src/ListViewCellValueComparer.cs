namespace GarneVio.Client.Explorer
{
    using System;
    using System.Collections;
    using System.Windows.Forms;
    using GarneVio.Client.Explorer.Enums;

    /// <summary>
    /// Compares cell values within a ListView control.
    /// </summary>
    internal class ListViewCellValueComparer : IComparer
    {
        /// <summary>
        /// Gets/sets the result to use when comparing two values. 
        /// </summary>
        /// <value>
        /// True will return a value based on the comparison.
        /// False will oppose the value returned for a comparison.
        /// </value>
        private bool Ascending { get; set; }

        /// <summary>
        /// Gets/sets how the values within each cell should be treated.
        /// </summary>
        /// <value>
        /// This value will affect how the values within each cell are compared.
        /// </value>
        private ColumnType ColumnType { get; set; }

        /// <summary>
        /// Gets/sets the column index of the cells being compared.
        /// </summary>
        /// <value>
        /// The column index of the cells being compared.
        /// Each row within the ListView should contain cells in the same order.
        /// </value>
        private int ColumnIndex { get; set; }

        /// <summary>
        /// Sets up how the comparer determines row order.
        /// </summary>
        /// <param name="columnIndex">Column containing values to compare.</param>
        private void InitializeClass(int columnIndex, bool ascending)
        {
            this.Ascending = ascending;
            this.ColumnIndex = columnIndex;

            switch (this.ColumnIndex)
            {
                case 0:
                case 1:
                    this.ColumnType = ColumnType.String;
                    break;
                default:
                    this.ColumnType = ColumnType.Number;
                    break;
            }
        }

        /// <summary>
        /// Initializes a new instance of ListViewCellValueComparer, that 
        /// determines row order based on the values in the specified column of each row.
        /// </summary>
        /// <param name="columnIndex">Index of the column containing the values to compare.</param>
        public ListViewCellValueComparer(int columnIndex)
        {
            this.InitializeClass(columnIndex, true);
        }

        /// <summary>
        /// Initializes a new instance of ListViewCellValueComparer, that defaults 
        /// to using the first column when determining the row order.
        /// </summary>
        /// <param name="ascending">
        /// Reverse the results (sort descending instead of ascending).
        /// </param>
        public ListViewCellValueComparer(bool ascending)
        {
            this.InitializeClass(0, ascending);
        }

        /// <summary>
        /// Initializes a new instance of ListViewCellValueComparer, that 
        /// determines row order based on the values in the specified column of each row.
        /// </summary>
        /// <param name="columnIndex">Index of the column containing the values to compare.</param>
        /// <param name="ascending">
        /// Reverse the results (sort descending instead of ascending).
        /// </param>
        public ListViewCellValueComparer(int columnIndex, bool ascending)
        {
            this.InitializeClass(columnIndex, ascending);
        }

        /// <summary>
        /// Compares the value of a specified column within two rows.
        /// </summary>
        /// <param name="item1">Row containing the first value to compare.</param>
        /// <param name="item2">Row containing the second value to compare.</param>
        /// <returns>Value indicating the order that the items should be placed.</returns>
        public int Compare(object item1, object item2)
        {
            ListViewItem lvItem1 = (ListViewItem)item1;
            ListViewItem lvItem2 = (ListViewItem)item2;
            int result = 0;

            switch (this.ColumnType)
            {
                case ColumnType.String:
                    string item1Value = lvItem1.SubItems.Count > this.ColumnIndex ? lvItem1.SubItems[this.ColumnIndex].Text : string.Empty;
                    string item2Value = lvItem2.SubItems.Count > this.ColumnIndex ? lvItem2.SubItems[this.ColumnIndex].Text : string.Empty;
                    result = this.Ascending ? item1Value.CompareTo(item2Value) : item2Value.CompareTo(item1Value);
                    break;

                case ColumnType.Number:
                    double item1Number = lvItem1.SubItems.Count > this.ColumnIndex ? Convert.ToDouble(lvItem1.SubItems[this.ColumnIndex].Text ) : double.MinValue;
                    double item2Number = lvItem2.SubItems.Count > this.ColumnIndex ? Convert.ToDouble(lvItem2.SubItems[this.ColumnIndex].Text ) : double.MinValue;
                    result = this.Ascending ? item1Number.CompareTo(item2Number) : item2Number.CompareTo(item1Number);
                    break;

                case ColumnType.Boolean:
                case ColumnType.Date:
                case ColumnType.Time:
                case ColumnType.DateTime:
                    throw new Exception(string.Format("Unexpected ColumnType: {0}", this.ColumnType));

                default:
                    throw new Exception(string.Format("Unhandled ColumnType: {0}", this.ColumnType));
            }

            return result;
        }
    }
}

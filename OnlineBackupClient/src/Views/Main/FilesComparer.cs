using System;
using System.Collections;
using System.Windows.Forms;
using GarneVio.Business.ResourceModel;
using GarneVio.Plugins.MAPI;

namespace GarneVio.Client.Views.Main
{
    internal class FilesComparer : IComparer
    {
        public SortOrder Order { get; set; }

        public int SortColumn { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilesComparer"/> class.
        /// </summary>
        public FilesComparer()
        {
            Order = SortOrder.Ascending;
            SortColumn = 0;
        }

        /// <summary>
        /// Compares two ListViewItems based on the SortOrder, SortColumn, and the return value.
        /// </summary>
        /// <param name="x"> First item to compare </param>
        /// <param name="y"> Second item to compare </param>
        /// <returns> The result of the comparison.</returns>
        public int Compare(object x, object y)
        {
            int returnVal = 0;
            var listItem1 = (ListViewItem)x;
            var listItem2 = (ListViewItem)y;
            CompareType compareType = GetCompareType(listItem1, listItem2);

            switch (compareType)
            {
                case CompareType.DirToDir:
                    returnVal = String.Compare(listItem1.SubItems[0].Text, listItem2.SubItems[0].Text, StringComparison.OrdinalIgnoreCase);
                    break;
                case CompareType.DirToFile:
                    returnVal = -1;
                    break;
                case CompareType.FileToDir:
                    returnVal = 1;
                    break;
                case CompareType.FileToFile:
                        if (listItem1.Tag is MAPIBaseNode)
                        {
                            if (listItem1.Tag is MAPIFolderNode && listItem2.Tag is MAPIFolderNode)
                            {
                                switch (SortColumn)
                                {
                                    case 0:
                                        returnVal = System.String.Compare(listItem1.Text, listItem2.Text, StringComparison.OrdinalIgnoreCase);
                                        break;
                                    case 1:
                                        returnVal = (listItem1.Tag as MAPIFolderNode).SizeBytes.CompareTo((listItem2.Tag as MAPIFolderNode).SizeBytes);
                                        break;
                                    case 2:
                                        returnVal = (listItem1.Tag as MAPIFolderNode).Versions.Count.CompareTo((listItem2.Tag as MAPIFolderNode).Versions.Count);
                                        break;
                                }
                            }
                            else
                            {
                                returnVal = System.String.Compare(listItem1.Text, listItem2.Text, StringComparison.OrdinalIgnoreCase);
                            }
                        }
                        else if (listItem1.Tag is ServerFile && listItem2.Tag is ServerFile)
                        {
                            var serverFile1 = (ServerFile)listItem1.Tag;
                            var serverFile2 = (ServerFile)listItem2.Tag;
                            switch (SortColumn)
                            {
                                case 0:
                                    returnVal = String.Compare(serverFile1.FileName, serverFile2.FileName, StringComparison.OrdinalIgnoreCase);
                                    break;
                                case 1:
                                    returnVal = serverFile1.Size.CompareTo(serverFile2.Size);
                                    break;
                                case 2:
                                    returnVal = serverFile1.NumberOfVersions.CompareTo(serverFile2.NumberOfVersions);

                                    break;
                            }
                        }
                        else
                        {
                            returnVal = String.Compare(listItem1.Text, listItem2.Text, StringComparison.OrdinalIgnoreCase);
                        }

                    break;
            }

            if (compareType == CompareType.DirToDir || compareType == CompareType.FileToFile)
            {
                //Reverse the sort order if required
                if (Order == SortOrder.Descending)
                    returnVal *= -1;
            }
     
            return returnVal;
        }

        private CompareType GetCompareType(ListViewItem x, ListViewItem y)
        {
            int value = x.SubItems.Count == 1 ? 208 : 240;
            value |= y.SubItems.Count == 1 ? 13 : 15;
            return (CompareType)value;
        }

        /// <summary>
        ///A value of 240 for compareTypeIndex determines that x Item is a file
        ///A value of 15 for compareTypeIndex determines that y Item is a file
        ///Thus if both are files sum of these two values i.e. 255 is sent as parameter from the case DirSel
        ///
        ///A value of 208 for compareTypeIndex determines that x Item is a directory
        ///A value of 13 for compareTypeIndex determines that y Item is a directory
        ///Thus if both are directories a sum of these two values i.e. 221 is sent as parameter from the case DirSel
        /// </summary>
        private enum CompareType
        {
            DirToDir = 221,
            DirToFile = 223,
            FileToDir = 253,
            FileToFile = 255
        }

    }
}

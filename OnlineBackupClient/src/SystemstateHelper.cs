using System.Windows.Forms;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Plugins.Common.Implementation;
using GarneVio.Plugins.Common.Implementation.Base;
using GarneVio.Plugins.Systemstate;
using System.Collections.Generic;

namespace GarneVio.Client
{
    internal class SystemstateHelper
    {
        private SystemstateHelper()
        {
        }

        /// <summary>
        /// Gets the versions.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="treeNodeSelected">The tree node selected.</param>
        /// <param name="listViewSelectedItems">The list view selected items.</param>
        /// <param name="listHasFocus">if set to <c>true</c> [list has focus].</param>
        /// <returns></returns>
        public static IList<T> GetVersions<T>(TreeNode treeNodeSelected, ListView.SelectedListViewItemCollection listViewSelectedItems, bool listHasFocus)
            where T : FileVersion
        {
            var basePluginContext = GetBasePluginContext(treeNodeSelected, listViewSelectedItems, listHasFocus);
            IList<T> result = null;
            if (basePluginContext != null && basePluginContext.Storage != null)
            {
                result = basePluginContext.Storage.GetFileVersions<T>(basePluginContext.Plugin.Uid.ToString(), "Systemstate.xml");
            }

            return result;
        }

        /// <summary>
        /// Determines whether NT systemstate is selected in tree node and list
        /// </summary>
        /// <param name="treeNodeSelected">The tree node selected.</param>
        /// <param name="listViewSelectedItems">The list view selected items.</param>
        /// <returns></returns>
        public static bool NtSystemstateSelected(TreeNode treeNodeSelected, ListView.SelectedListViewItemCollection listViewSelectedItems)
        {
            bool isPluginNode;
            string name;
            if (listViewSelectedItems.Count > 0)
            {
                isPluginNode = (listViewSelectedItems[0].Tag is SystemstatePluginContext) ||
                                 (listViewSelectedItems[0].Tag is RootPluginNode &&
                                  (listViewSelectedItems[0].Tag as RootPluginNode).PluginContext is SystemstatePluginContext);
                name = listViewSelectedItems[0].Text;
            }
            else
            {
                isPluginNode = treeNodeSelected.Tag is RootPluginNode;
                name = treeNodeSelected.Text;
            }
            return name.Equals("System State", System.StringComparison.OrdinalIgnoreCase) &&
                    !isPluginNode;
        }

        /// <summary>
        /// Gets the base plugin context.
        /// </summary>
        /// <param name="treeNodeSelected">The tree node selected.</param>
        /// <param name="listViewSelectedItems">The list view selected items.</param>
        /// <param name="listHasFocus">if set to <c>true</c> [list has focus].</param>
        /// <returns></returns>
        internal static BasePluginContext GetBasePluginContext(TreeNode treeNodeSelected, ListView.SelectedListViewItemCollection listViewSelectedItems, bool listHasFocus)
        {
            BasePluginContext basePluginContext = null;
            RootPluginNode rootPluginNode = null;
            if (listViewSelectedItems.Count > 0 && listHasFocus)
            {
                basePluginContext = listViewSelectedItems[0].Tag as GarneVio.Plugins.Common.Implementation.Base.BasePluginContext;
                if (basePluginContext == null)
                {
                    rootPluginNode = listViewSelectedItems[0].Tag as RootPluginNode;
                }
            }
            else
            {
                rootPluginNode = treeNodeSelected.Tag as RootPluginNode;
            }
            if (basePluginContext == null && rootPluginNode != null)
            {
                basePluginContext = rootPluginNode.PluginContext as GarneVio.Plugins.Common.Implementation.Base.BasePluginContext;
            }
            return basePluginContext;
        }
    }
}

using System;
using System.Windows.Forms;
using System.Collections;
using GarneVio.Plugins.Enums;
using GarneVio.Client.Shared.Common;

namespace GarneVio.Plugins.MAPI
{
    /// <summary>
    /// custom ArrayList.
    /// </summary>
    public class MAPIArrayList
    {
        #region fields

        /// <summary>
        /// "\" replacer so we won't get confused with the split method
        /// </summary>
        String separator;

        /// <summary>
        /// list of the elements
        /// </summary>
        ArrayList list;

        #endregion fields

        #region constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public MAPIArrayList()
        {
            this.separator = Helper.MakeUniqueGuidString();
            this.list = new ArrayList();
        }
        #endregion constructors

        #region accessors
        /// <summary>
        /// Accessor.
        /// </summary>
        public ELEMENT this[int index]
        {
            get
            {
                return (ELEMENT)this.list[index];
            }
        }

        /// <summary>
        /// Gets the item count.
        /// </summary>
        public int Count
        {
            get
            {
                return this.list.Count;
            }
        }
        #endregion accessors

        #region List Methods

        /// <summary>
        /// Determines if node is present in the array.
        /// </summary>
        /// <param name="node">TreeNode item.</param>
        /// <returns>True if the node is present.</returns>
        public bool Contains(TreeNode node)
        {
            return this.Find(node) > -1;
        }

        bool Contains(ELEMENT element)
        {
            return this.Find(element) > -1;
        }

        /// <summary>
        /// Adds the node to the ArrayList.
        /// </summary>
        /// <param name="node">The node to add.</param>
        /// <returns>ArrayList list count.</returns>
        public int Add(TreeNode node)
        {
            if (this.Contains(node))
                throw new Exception("Element(node) already exists");

            ELEMENT element = new ELEMENT();
            MAPIBaseNode tag = (MAPIBaseNode)(node.Tag);
            element.Path = tag.FullPath;
            element.NormalizedPath = this.Normalize(element.Path);
            element.Type = tag.Type;
            element.ID = tag.ID;
            element.IDPath = this.MakeIDPath(node);
            return this.list.Add(element);
        }

        /// <summary>
        /// Adds the element to the ArrayList.
        /// </summary>
        /// <param name="element">The element to add.</param>
        /// <returns>ArrayList list count.</returns>
        public int Add(ELEMENT element)
        {
            if (this.Contains(element))
                throw new Exception("Element already exists");

            return this.list.Add(element);
        }

        /// <summary>
        /// Removes the specified TreeNode.
        /// </summary>
        /// <param name="node">TreeNode.</param>
        public void Remove(TreeNode node)
        {
            int index = this.Find(node);
            if (index == -1)
                throw new Exception("Node could not be found");

            this.list.RemoveAt(index);
        }

        /// <summary>
        /// Removes the specified index.
        /// </summary>
        /// <param name="index">Element index.</param>
        public void RemoveAt(int index)
        {
            this.list.RemoveAt(index);
        }

        /// <summary>
        /// Clears the items from the ArrayList.
        /// </summary>
        public void Clear()
        {
            this.list.Clear();
        }

        /// <summary>
        /// Converts the ArrayList into an Array.
        /// </summary>
        /// <returns>An Enumerator.</returns>
        public IEnumerator GetEnumerator()
        {
            ELEMENT[] nodes = new ELEMENT[this.list.Count];
            for (int i = 0; i < this.list.Count; i++)
            {
                nodes[i] = ((ELEMENT)this.list[i]);
            }

            return nodes.GetEnumerator();
        }

        /// <summary>
        /// Determines whether the ID path of the element at index starts with the ID path of the node.
        /// </summary>
        /// <param name="index">Element index.</param>
        /// <param name="node">TreeNode tag object.</param>
        /// <returns>True if found.</returns>
        public bool StartsWith(int index, TreeNode node)
        {
            MAPIBaseNode tag = (MAPIBaseNode)(node.Tag);
            return this[index].IDPath.StartsWith(tag.FullIDPath);
        }
        #endregion List Methods

        #region utility methods

        /// <summary>
        /// Searches for item in the array and returns its index if found. otherwise -1.
        /// </summary>
        /// <param name="node">TreeNode tag</param>
        /// <returns>Index if found.</returns>
        private int Find(TreeNode node)
        {
            int index = -1;
            ELEMENT element;
            MAPIBaseNode tag = (MAPIBaseNode)(node.Tag);
            for (int i = 0; i < this.list.Count; i++)
            {
                element = (ELEMENT)(this.list[i]);
                if (element.ID == tag.ID)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Searches for item in the array and returns its index if found. otherwise -1.
        /// </summary>
        /// <param name="element">ELEMENT item</param>
        /// <returns>Index if found.</returns>
        private int Find(ELEMENT element)
        {
            int index = -1;
            ELEMENT item;
            for (int i = 0; i < this.list.Count; i++)
            {
                item = (ELEMENT)(this.list[i]);
                if (item.ID == element.ID)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Replaces the backslashes ocurrences.
        /// </summary>
        /// <param name="path">Path name.</param>
        /// <returns>Normalized path name.</returns>
        private string Normalize(string path)
        {
            string delimiter = Helper.GetGUIDSeparator(path);
            if (delimiter == null)
            {
                return path;
            }

            return path.Replace(delimiter, this.separator);
        }

        /// <summary>
        /// Gets the ID path.
        /// </summary>
        /// <param name="node">TreeNode.</param>
        /// <returns>ID path.</returns>
        private string MakeIDPath(TreeNode node)
        {
            MAPIBaseNode tag = (MAPIBaseNode)(node.Tag);
            MAPIBaseNode parentTag = (MAPIBaseNode)(tag.TreeParent.Tag);
            return String.Format("{0}\\{1}", parentTag.FullIDPath, tag.ID);
        }
        #endregion utility methods
    }
}

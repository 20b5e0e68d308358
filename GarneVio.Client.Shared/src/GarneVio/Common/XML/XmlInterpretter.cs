/*
 * Reads typed attribute values from XML nodes and builds element paths under a parent node. The
 * attribute readers return the caller's default only when the attribute is absent; a value that is
 * present but malformed throws from Convert. All CreateElement overloads lead to one recursive
 * method, which works from the last path segment upward, reusing nodes found by SelectSingleNode
 * and creating the rest.
 */
using System;
using System.Xml;
using System.IO;
using System.Globalization;

namespace GarneVio.Common.XML
{
    public sealed class XmlInterpretter
    {
        public static string GetStringAttribute(XmlNode node, string attribute)
        {
            string result = null;
            XmlAttribute attr = node.Attributes[attribute];
            if (attr != null)
            {
                result = attr.Value;
            }
            return result;
        }

        public static bool GetBooleanAttribute(XmlNode node, string attribute, bool @default)
        {
            bool result = @default;
            XmlAttribute attr = node.Attributes[attribute];
            if (attr != null)
            {
                // Convert.ToBoolean accepts only True or False, in any case; any other text, such
                // as 1, throws FormatException.
                result = Convert.ToBoolean(attr.Value, CultureInfo.InvariantCulture);
            }
            return result;
        }

        public static int GetIntegerAttribute(XmlNode node, string attribute, int @default)
        {
            int result = @default;
            XmlAttribute attr = node.Attributes[attribute];
            if (attr != null)
            {
                result = Convert.ToInt32(attr.Value, CultureInfo.InvariantCulture);
            }
            return result;
        }

        /// <summary>
        /// Removes the first child again and again until none remain; a null node is ignored.
        /// </summary>
        public static void ClearChildNodes(XmlNode node)
        {
            while (node != null && node.FirstChild != null)
            {
                node.RemoveChild(node.FirstChild);
            }
        }

        /// <summary>
        /// Passes a null parent, so the new element is created but never appended anywhere.
        /// </summary>
        public static XmlElement CreateElement(XmlDocument document, string path)
        {
            return CreateElement(document, path, null, true);
        }

        public static XmlElement CreateElement(XmlDocument document, string path, XmlNode parent, bool useExisting)
        {
            XmlElement newRoot = null;
            return CreateElement(document, path, parent, useExisting, true, ref newRoot);
        }

        public static XmlElement CreateElement(XmlDocument document, string path, XmlNode parent, bool useExisting, bool addRoot, ref XmlElement root)
        {
            XmlElement result = null;

            if (!string.IsNullOrEmpty(path))
            {
                if (useExisting && parent != null)
                {
                    result = parent.SelectSingleNode(path) as XmlElement;
                }

                if (result == null) // Not found
                {
                    // Splits off the last segment as the element name; the rest becomes the path
                    // that the recursive call looks up or builds.
                    string nodeName = Path.GetFileName(path);
                    path = Path.GetDirectoryName(path);
                    if (path != null)
                    {
                        path = path.Replace(Path.DirectorySeparatorChar, '/');
                    }

                    result = document.CreateElement(nodeName);

                    if (root == null)
                    {
                        root = result;

                    }
                    // Go to up
                    XmlElement oldRoot = root;
                    XmlElement newRoot = CreateElement(document, path, parent, useExisting, false, ref root);

                    // For b/c with b already under parent, b is returned here and receives c, then
                    // is appended to parent again, which moves it to the end of parent's children.
                    if (newRoot != null)
                    {
                        if (root == oldRoot)
                        {
                            root = newRoot;
                        }
                        newRoot.AppendChild(result);
                    }

                    // Create end addition
                    if (addRoot && root != null && parent != null)
                    {
                        if (parent == document)
                        {
                            // An XmlDocument holds only one root element, so its content is
                            // cleared before the new root is added.
                            parent.RemoveAll();
                        }
                        parent.AppendChild(root);
                    }
                }

            }

            return result;
        }
    }
}

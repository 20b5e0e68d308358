/*
 * Implements the provider contracts over an XmlDocument. Every key is an XmlElement, sub-paths are
 * XPath expressions evaluated against a parent element, and member values live in nodes chosen by
 * XmlMemberStorageAttribute. Backslashes in paths become slashes first, so registry-style paths
 * work unchanged. The multiple-key methods address repeated child elements matched by one path and
 * can resize that set to an exact count. Methods return false when the container does not wrap an
 * element.
 */
using System;
using System.Xml;
using System.Reflection;
using GarneVio.Common.XML;

namespace GarneVio.Reflection.Serialization.Specific
{
    public class XmlSerializationProvider : IMultipleSerializationProvider
    {
        #region Classes

        private class XmlKeyContainer : SerializationKeyContainer
        {
            public XmlKeyContainer(XmlElement key) : base(key)
            {
            }

            public XmlElement Key
            {
                get { return this.keyValue as XmlElement; }
            }

            public static XmlElement GetKey(SerializationKeyContainer container)
            {
                XmlKeyContainer xKey = container as XmlKeyContainer;
                if (xKey == null)
                    return null;

                return xKey.Key;
            }
        }

        #endregion

        #region Fields

        private readonly XmlDocument document;
        private readonly XmlElement root;

        #endregion

        #region Constructors

        /// <summary>
        /// Uses the document element as the root.
        /// </summary>
        public XmlSerializationProvider(XmlDocument document) : this(document, document.DocumentElement)
        {
        }

        /// <summary>
        /// Takes the document from the element's owner, so new nodes are created in the same
        /// document.
        /// </summary>
        public XmlSerializationProvider(XmlElement root) : this(root.OwnerDocument, root)
        {
        }

        public XmlSerializationProvider(XmlDocument document, XmlElement root)
        {
            this.document = document;
            this.root = root;
        }

        #endregion

        #region ISerializationProvider Members

        SerializationKeyContainer ISerializationProvider.RootKey
        {
            get { return new XmlKeyContainer(this.root); }
        }

        bool ISerializationProvider.OpenSubKey(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer key, bool create)
        {
            key = null;

            XmlElement xParentKey = XmlKeyContainer.GetKey(parentKey);
            if (xParentKey == null)
                return false;

            // Turns registry-style separators into XPath steps, so "A\B" is looked up as "A/B".
            subPath = subPath.Replace('\\', '/');
            // Only an element match counts; a path that hits an attribute or text node is treated
            // as absent.
            XmlElement xKey = xParentKey.SelectSingleNode(subPath) as XmlElement;

            // A new element is made through XmlInterpretter only when the lookup failed and create
            // is set.
            if (create && xKey == null)
                xKey = XmlInterpretter.CreateElement(this.document, subPath, xParentKey, true);

            // The container is assigned even when no element was found, so only the return value
            // tells success.
            key = new XmlKeyContainer(xKey);

            return (xKey != null);
        }

        bool ISerializationProvider.DeleteSubKey(SerializationKeyContainer parentKey, string subPath)
        {
            XmlElement xParentKey = XmlKeyContainer.GetKey(parentKey);
            if (xParentKey == null)
                return false;

            subPath = subPath.Replace('\\', '/');
            // Removes every node the XPath matches, not just the first, and returns true even when
            // nothing matched.
            XmlNodeList xNodes = xParentKey.SelectNodes(subPath);
            foreach (XmlNode xNode in xNodes)
            {
                xNode.ParentNode.RemoveChild(xNode);
            }

            return true;
        }

        bool ISerializationProvider.ReadValue(MemberInfo member, out object value, SerializationKeyContainer key)
        {
            value = null;

            XmlElement xKey = XmlKeyContainer.GetKey(key);
            if (xKey == null)
                return false;

            // Reads without creating nodes; the member's storage mode decides whether the value
            // comes from an attribute or from the first child of the owner element.
            XmlNode xNode = XmlMemberStorageAttribute.GetMemberDataNode(member, xKey, false);
            if (xNode != null)
            {
                // The node's raw string is returned, with no conversion to the member type.
                value = xNode.Value;
                return true;
            }

            return false;
        }

        bool ISerializationProvider.WriteValue(MemberInfo member, object value, SerializationKeyContainer key)
        {
            XmlElement xKey = XmlKeyContainer.GetKey(key);
            if (xKey == null)
                return false;

            // A non-null value is written as its ToString text, creating the owner element and
            // data node as needed.
            if (value != null)
            {
                XmlNode xNode = XmlMemberStorageAttribute.GetMemberDataNode(member, xKey, true);
                xNode.Value = value.ToString();
            }
            else
            {
                // A null value clears the member instead. An attribute is removed; otherwise the
                // member's own child element is removed, or, when the owner is the key itself, the
                // key's child nodes are cleared.
                switch (XmlMemberStorageAttribute.GetMemberStorageMode(member))
                {
                    case XmlStorageMode.Attribute:
                        xKey.RemoveAttribute(member.Name);
                        break;
                    default:
                        XmlElement xOwner = XmlMemberStorageAttribute.GetMemberOwnerElement(member, xKey, false);
                        if (xOwner != null)
                        {
                            if (xOwner.Equals(xKey))
                                XmlInterpretter.ClearChildNodes(xKey);
                            else
                                xKey.RemoveChild(xOwner);
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Wraps each matched element in a container, in document order; an empty match gives an
        /// empty array and true.
        /// </summary>
        bool DoSelectSubKeys(XmlElement parent, string subPath, out SerializationKeyContainer[] subKeys)
        {
            subKeys = null;
            XmlNodeList xNodes = parent.SelectNodes(subPath);
            if (xNodes != null)
            {
                subKeys = new SerializationKeyContainer[xNodes.Count];
                int i = 0;
                foreach (XmlElement xNode in xNodes)
                {
                    subKeys[i++] = new XmlKeyContainer(xNode);
                }
            }

            return (subKeys != null);
        }

        bool IMultipleSerializationProvider.SelectSubKeys(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer[] subKeys)
        {
            subKeys = null;

            XmlElement xParentKey = XmlKeyContainer.GetKey(parentKey);
            if (xParentKey == null)
                return false;

            subPath = subPath.Replace('\\', '/');

            return DoSelectSubKeys(xParentKey, subPath, out subKeys);
        }

        bool IMultipleSerializationProvider.CreateSubKeys(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer[] subKeys, int count)
        {
            subKeys = null;

            XmlElement xParentKey = XmlKeyContainer.GetKey(parentKey);
            if (xParentKey == null)
                return false;

            subPath = subPath.Replace('\\', '/');
            XmlNodeList xNodes = xParentKey.SelectNodes(subPath);
            // The difference between the requested and existing counts drives the resize: 5
            // matches and count 3 give -2, so two nodes are removed; 1 match and count 3 give 2,
            // so two elements are appended.
            int xCountToCreate = count - xNodes.Count;
            if (xNodes != null)
            {
                if (xCountToCreate < 0)
                {
                    foreach (XmlNode xNode in xNodes)
                    {
                        xNode.ParentNode.RemoveChild(xNode);
                        // The increment comes before the test, so the loop removes exactly as many
                        // nodes as the surplus, in document order.
                        if (++xCountToCreate >= 0)
                            break;
                    }
                }

                if (xCountToCreate > 0)
                {
                    // The do-while is entered only with a positive count, and it makes one new
                    // element per missing item.
                    do
                    {
                        XmlInterpretter.CreateElement(xParentKey.OwnerDocument, subPath, xParentKey, false);
                    } while (--xCountToCreate > 0);
                }
            }

            // Re-selects after the edits and reports success only if the match count now equals
            // count.
            return DoSelectSubKeys(xParentKey, subPath, out subKeys) && subKeys.Length == count;
        }

        #endregion
    }
}

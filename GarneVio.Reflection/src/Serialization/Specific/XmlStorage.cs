/*
 * Attributes and helpers that map members and classes onto XML. XmlMemberStorageAttribute picks
 * the kind of node that holds a member's value, such as an attribute, text, CDATA or comment, and
 * whether the member gets its own child element or shares its parent. GetMemberOwnerElement and
 * GetMemberDataNode turn that choice into nodes and create them on demand.
 * XmlClassStorageAttribute supplies the file name and root XPath used by XmlSerializer. The file
 * name is resolved against the startup folder or the client application data folder.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Windows.Forms;
using GarneVio.Common.XML;
using GarneVio.Client.Shared.SystemCore.Win32;

namespace GarneVio.Reflection.Serialization.Specific
{
    /// <summary>
    /// Determine the way the property or field will be stored in XML file, as a Element, Attribute or InnerText of an element
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class XmlMemberStorageAttribute : Attribute
    {
        #region Fields
        /// <summary>
        /// Text unless the constructor sets a mode; the helpers also use Text when no attribute is
        /// present.
        /// </summary>
        public readonly XmlStorageMode StorageMode = XmlStorageMode.Text;
        private XmlInlineMode inline;
        #endregion

        #region Properties
        public XmlInlineMode Inline
        {
            get { return this.inline; }
            set { this.inline = value; }
        }
        #endregion

        public XmlMemberStorageAttribute()
        {
        }

        public XmlMemberStorageAttribute(XmlStorageMode storageMode)
        {
            this.StorageMode = storageMode;
        }

        public static XmlMemberStorageAttribute GetXmlMemberStorageAttribute(MemberInfo member)
        {
            var xAttributes = member.GetCustomAttributes(typeof(XmlMemberStorageAttribute), false);
            if (xAttributes.Length > 0)
                return xAttributes[0] as XmlMemberStorageAttribute;

            return null;
        }

        public static XmlStorageMode GetMemberStorageMode(MemberInfo member)
        {
            XmlMemberStorageAttribute xAttribute = GetXmlMemberStorageAttribute(member);
            if (xAttribute == null)
                return XmlStorageMode.Text;

            return xAttribute.StorageMode;
        }

        public static bool IsMemberInline(MemberInfo member)
        {
            XmlMemberStorageAttribute xAttribute = GetXmlMemberStorageAttribute(member);
            // A missing attribute falls back to default(XmlInlineMode); any value other than
            // Inline or Element reaches the default branch.
            XmlInlineMode xInline = xAttribute == null ? default(XmlInlineMode) : xAttribute.Inline;

            switch (xInline)
            {
                case XmlInlineMode.Inline:
                    return true;
                case XmlInlineMode.Element:
                    return false;
                default:
                    // In the automatic case, arrays and lists count as inline, so their items sit
                    // directly under the parent instead of inside a wrapper element named after
                    // the member.
                    return SerializationStrategies.IsArrayMember(member) || SerializationStrategies.IsListMember(member);
            }
        }

        /// <summary>
        /// Returns the element that holds the member's data. That is the parent itself for
        /// attribute storage or inline members; otherwise it is a child named after the member,
        /// which is appended when missing and create is set, or null when missing. For example, a
        /// non-inline text member Title under Settings resolves to the Title child of Settings.
        /// </summary>
        public static XmlElement GetMemberOwnerElement(MemberInfo member, XmlElement parent, bool create)
        {
            XmlStorageMode xStorageMode = GetMemberStorageMode(member);
            XmlElement xParent = parent;

            // Attribute does not need an specific element stucture to exist
            if (xStorageMode != XmlStorageMode.Attribute)
            {
                // many of a kind or inlined elements does not require an stucture as well
                bool xInline = IsMemberInline(member);

                if (!xInline)
                {
                    xParent = parent.SelectSingleNode(member.Name) as XmlElement;
                    if (create && xParent == null)
                    {
                        xParent = parent.OwnerDocument.CreateElement(member.Name);
                        parent.AppendChild(xParent);
                    }
                }
            }

            return xParent;
        }

        public static XmlNode GetMemberDataNode(MemberInfo member, XmlElement parent, bool create)
        {
            var xOwner = GetMemberOwnerElement(member, parent, create);
            if (xOwner == null)
                return null;

            XmlStorageMode xStorageMode = GetMemberStorageMode(member);
            switch (xStorageMode)
            {
                case XmlStorageMode.Attribute:
                    // In attribute mode the owner is always the parent, and the XML attribute is
                    // keyed by the member name.
                    var xAttribute = xOwner.Attributes[member.Name];
                    if (create && xAttribute == null)
                    {
                        xAttribute = xOwner.OwnerDocument.CreateAttribute(member.Name);
                        xOwner.Attributes.Append(xAttribute);
                    }
                    return xAttribute;
            }

            // Other modes use the owner's first child, whatever its node type; a new node is made
            // only when the owner has no children.
            var xChild = xOwner.FirstChild;
            if (create && xChild == null)
            {
                switch (xStorageMode)
                {
                    case XmlStorageMode.CData:
                        xChild = xOwner.OwnerDocument.CreateCDataSection("");
                        break;
                    case XmlStorageMode.Comment:
                        xChild = xOwner.OwnerDocument.CreateComment("");
                        break;
                    case XmlStorageMode.Text:
                        xChild = xOwner.OwnerDocument.CreateTextNode("");
                        break;
                }
                xOwner.AppendChild(xChild);
            }

            return xChild;
        }
    }

    /// <summary>
    /// Specify the sotrage where the object must be stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class XmlClassStorageAttribute : Attribute
    {
		#region Fields
        public readonly string FileName;
        public readonly string RootPath;
		private bool relativePerProject;
		#endregion

		#region Properties
		/// <summary>
		/// When true, the file name is resolved against Application.StartupPath; otherwise it is
		/// resolved against the client application data folder.
		/// </summary>
		public bool RelativePerProject
		{
			get { return this.relativePerProject; }
			set
			{
				this.relativePerProject = value;
			}
		}
		#endregion

        public XmlClassStorageAttribute(string fileName) : this(fileName, null)
        {
        }

        public XmlClassStorageAttribute(string fileName, string rootPath)
        {
            this.FileName = fileName;
            this.RootPath = rootPath;
        }

        public static XmlClassStorageAttribute GetObjectStorageAttribute(object obj)
        {
            var xAttributes = obj.GetType().GetCustomAttributes(typeof(XmlClassStorageAttribute), false);
            if (xAttributes.Length > 0)
                return xAttributes[0] as XmlClassStorageAttribute;

            return null;
        }

        /// <summary>
        /// Null when there is no attribute or no file name; otherwise the name is mapped onto the
        /// base folder chosen by RelativePerProject.
        /// </summary>
        public static string GetObjectStorageFileName(object obj)
        {
            var xAttribute = GetObjectStorageAttribute(obj);
            var xResult = xAttribute == null ? null : xAttribute.FileName;
            if (xAttribute != null && !string.IsNullOrEmpty(xResult))
            {
				if (xAttribute.RelativePerProject)
					xResult = Win32Helper.MapPath(Application.StartupPath, xResult);
				else
					xResult = Win32Helper.MapPath(Win32Helper.GetClientApplicationData(), xResult);
            }
            return xResult;
        }

        /// <summary>
        /// The root XPath defaults to the runtime type name, so an instance of AppSettings is
        /// stored under a top-level AppSettings element.
        /// </summary>
        public static string GetObjectStorageRootPath(object obj)
        {
            var xAttribute = GetObjectStorageAttribute(obj);
            if (xAttribute == null)
                return obj.GetType().Name;

            return xAttribute.RootPath ?? obj.GetType().Name;
        }

        public static bool IsObjectStoragePathRelative(object obj)
        {
            var xAttribute = GetObjectStorageAttribute(obj);
            if (xAttribute == null)
                return false;

            return xAttribute.RelativePerProject;
        }
    }
}

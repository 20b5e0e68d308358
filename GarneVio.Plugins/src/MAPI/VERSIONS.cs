/*
 * Holds an ordered list of VERSION entries, added either directly or parsed from XML elements, and
 * exposes them by index and through foreach.
 */
using System;
using System.Collections;
using System.Xml;
using DiagnosticsService = GarneVio.Diagnostics.Interfaces.DiagnosticsService;
using DiagnosticLevel = GarneVio.Diagnostics.Interfaces.DiagnosticLevel;

namespace GarneVio.Plugins.MAPI
{
    [Serializable]
    public class VERSIONS
    {
        ArrayList _list;

        public VERSIONS()
        {
            _list = new ArrayList();
        }

        public VERSION this[int index]
        {
            get { return (VERSION)_list[index]; }
        }
        /// <summary>
        /// Casts the index to int and forwards to the int indexer, so both overloads read the same
        /// list.
        /// </summary>
        public VERSION this[uint index]
        {
            get { return this[(int)index]; }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Returns the zero-based position of the new entry, as ArrayList.Add does.
        /// </summary>
        public int Add(VERSION value)
        {
            return _list.Add(value);
        }

        /// <summary>
        /// Copies the entries into a new array first, so the enumerator walks a snapshot. Entries
        /// added during a foreach neither appear in it nor invalidate it.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            VERSION[] array = new VERSION[_list.Count];
            for (int i = 0; i < _list.Count; i++)
            {
                array[i] = (VERSION)_list[i];
            }
            return array.GetEnumerator();
        }

        public int Add(XmlNode node)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { node }, System.Threading.Thread.CurrentThread.Name);
            VERSION version = new VERSION();
            version.Number = uint.Parse(node.Attributes["Number"].Value);
            version.Created = MAPIPlugin.Helpers.Global.StringToDateTime(node.Attributes["Created"].Value);
            version.Modified = MAPIPlugin.Helpers.Global.StringToDateTime(node.Attributes["Modified"].Value);
            version.Size = long.Parse(node.Attributes["Size"].Value);
            // The computer name comes from the ServerName attribute of the document's first child
            // node, not from this element, so every version parsed from one document gets the same
            // name.
            version.ComputerName = node.OwnerDocument.FirstChild.Attributes["ServerName"].Value;
            version.StoreFolderName = node.Attributes["StoreFolderName"].Value;
            version.ForMailboxes = Boolean.Parse(node.Attributes["ForMailboxes"].Value);
            // Only one folder-name attribute is read: MailboxFolderName when ForMailboxes is true,
            // otherwise PublicFolderFolderName. The other property is left unset.
            if (version.ForMailboxes)
            {
                version.MailboxFolderName = node.Attributes["MailboxFolderName"].Value;
            }
            else
            {
                version.PublicFolderFolderName = node.Attributes["PublicFolderFolderName"].Value;
            }
            version.RetentionValue = int.Parse(node.Attributes["RetentionValue"].Value);
            return Add(version);
        }
    }
}

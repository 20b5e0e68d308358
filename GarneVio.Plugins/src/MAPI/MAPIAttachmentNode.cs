/*
 * Builds a tree node for one mail attachment from either a live wrapper attachment or a saved XML
 * element, giving both forms the attachment item type and icon.
 */
using System;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Plugins.Enums;
using System.Xml;
using DiagnosticsService = GarneVio.Diagnostics.Interfaces.DiagnosticsService;

namespace GarneVio.Plugins.MAPI
{
    [Serializable]
    public class MAPIAttachmentNode : MAPIBaseNode
    {
        public MAPIAttachmentNode(
            MAPIPlugin.Wrapper.ATTACHMENT attachment)
            : base(false)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { attachment }, System.Threading.Thread.CurrentThread.Name);
            // The live constructor copies the size and the file name. The XML constructor reads
            // only the FileName attribute and sets no size here.
            SizeBytes = attachment.Size;
            Text = attachment.FileName;
            Type = PluginBackupItemType.Mapi_Attachment;
            ImageIndex = (int)IMAGE_INDEX.Attachment;
        }
        public MAPIAttachmentNode(XmlNode node)
            : base(node)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { node }, System.Threading.Thread.CurrentThread.Name);
            // If the FileName attribute is missing, the indexer returns null and reading Value
            // throws NullReferenceException.
            Text = node.Attributes["FileName"].Value;
            Type = PluginBackupItemType.Mapi_Attachment;
            ImageIndex = (int)IMAGE_INDEX.Attachment;
        }
    }
}

/*
 * Applies versioned XML edits to files on disk. ProcessPatchSet loads the patch text and the
 * target file and keeps only the Patch elements whose Version is above OldVersion and at most
 * NewVersion. It hands each of their child elements to Apply, which runs one Add, Set or Remove on
 * every node its Path selects and reports whether any node was touched. The target is written back
 * only when something changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GarneVio.Updater.Shared.XmlPatcher
{
    /// <summary>
    /// Applies patch sets of the form
    /// &lt;Patches&gt;&lt;Patch Version="v"&gt; Add | Set | Remove ... &lt;/Patch&gt;&lt;/Patches&gt;
    /// to their files: a Patch applies when OldVersion &lt; v &lt;= NewVersion.
    /// Add Path="xpath" Unless="relative xpath": appends its content to each node at Path lacking Unless.
    /// Set Path="xpath" [Attribute="name"]: sets that attribute (or the inner text) to its text.
    /// Remove Path="xpath": removes the nodes.
    /// </summary>
    public static class XmlPatcher
    {
        public static void ProcessPatchSets(IEnumerable<XmlPatchSet> patchSets)
        {
            foreach (XmlPatchSet patchSet in patchSets)
                ProcessPatchSet(patchSet);
        }

        public static void ProcessPatchSet(XmlPatchSet patchSet)
        {
            // A missing target file or empty patch text is a silent no-op, not an error.
            if (!File.Exists(patchSet.FilePath) || string.IsNullOrEmpty(patchSet.Patches))
                return;

            var patches = new XmlDocument { XmlResolver = null };
            patches.LoadXml(patchSet.Patches);
            // PreserveWhitespace keeps the file's own formatting when it is saved back.
            var target = new XmlDocument { XmlResolver = null, PreserveWhitespace = true };
            target.Load(patchSet.FilePath);

            bool changed = false;
            foreach (XmlElement patch in patches.SelectNodes("/Patches/Patch"))
            {
                // A missing or malformed Version attribute makes the Version constructor throw.
                var version = new Version(patch.GetAttribute("Version"));
                // With OldVersion 1.0 and NewVersion 2.0, Patches 1.5 and 2.0 run, while 1.0 and
                // 2.1 are skipped.
                if (version <= patchSet.OldVersion || version > patchSet.NewVersion)
                    continue;
                foreach (XmlNode operation in patch.ChildNodes)
                {
                    // Comments and text between operations are ignored.
                    if (operation is XmlElement element)
                        changed |= Apply(target, element);
                }
            }

            if (changed)
                target.Save(patchSet.FilePath);
        }

        private static bool Apply(XmlDocument target, XmlElement operation)
        {
            bool changed = false;
            foreach (XmlNode node in target.SelectNodes(operation.GetAttribute("Path")))
            {
                switch (operation.Name)
                {
                    case "Add":
                        string unless = operation.GetAttribute("Unless");
                        // Unless is evaluated relative to the selected node, so content that is
                        // already there is not added twice.
                        if (unless.Length > 0 && node.SelectSingleNode(unless) != null)
                            continue;
                        foreach (XmlNode child in operation.ChildNodes)
                            node.AppendChild(target.ImportNode(child, true));
                        break;
                    case "Set":
                        string attribute = operation.GetAttribute("Attribute");
                        if (attribute.Length > 0)
                            ((XmlElement)node).SetAttribute(attribute, operation.InnerText);
                        else
                            node.InnerText = operation.InnerText;
                        break;
                    case "Remove":
                        node.ParentNode.RemoveChild(node);
                        break;
                    default:
                        throw new NotSupportedException("Unknown patch operation: " + operation.Name);
                }
                changed = true;
            }
            return changed;
        }
    }
}

/*
 * Decides whether resource paths pass include or exclude filters built from FilterItem wildcard
 * patterns. FilterProcessor turns each pattern into a case-insensitive regex. Pattern items are
 * matched against the full path and all others against the leaf name only, with AnyType content
 * split on '|'. Before matching, FilterGroup narrows a pattern list by filing items under the
 * lowercased first path token of their content. A resource is then checked only against the groups
 * whose name occurs in it, plus the catch-all group. FilterItem wraps a FilterItemDo for XML and
 * data-contract serialization and formats display names from a static per-type template table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.DomainObjects.Filters;
using GarneVio.KnownObjects.Framework;

namespace GarneVio.Entities.Filtering
{
    /// <summary>
    /// State lives on the one instance behind Singleton&lt;FilterGroup&gt;.Instance, so every
    /// caller shares the cached pattern list and groups.
    /// </summary>
    public class FilterGroup : Singleton<FilterGroup>
    {
        /// <summary>
        /// Key for AnyType items and for items whose content contains no group name; its items are
        /// returned whatever the resource name.
        /// </summary>
        private const string OtherGroupName = "NOGROUP";

        FilterGroup() { }

        /// <summary>
        /// A private copy of the last pattern list, so later changes to the caller's list are not
        /// seen until the next call compares them.
        /// </summary>
        private IEnumerable<FilterItem> Patterns { get; set; }
        
        private Dictionary<string, List<FilterItem>> groups;
        /// <summary>
        /// Built lazily from Patterns, so it must only be read after Patterns is set, which
        /// GetItemsToCheck ensures before reading it.
        /// </summary>
        private Dictionary<string, List<FilterItem>> Groups
        {
            get { return groups ?? (groups = GetFilterGroups()); }
        }

        private List<string> groupNames;
        private IEnumerable<string> GroupNames
        {
            get { return groupNames ?? (groupNames = GetGroupNames());     }
        }

        /// <summary>
        /// Example: patterns "C:\Users\*.doc" and AnyType "*.tmp" give group "c" holding the first
        /// item and NOGROUP holding the second. For "D:\Docs\a.doc" the name "c" occurs in "Docs",
        /// so both items are returned.
        /// </summary>
        public List<FilterItem> GetItemsToCheck(IList<FilterItem> patterns, string resourceName)
        {
            // SequenceEqual compares in order with default equality, which for FilterItem is
            // reference identity since it does not override Equals. Both caches are cleared
            // because GetFilterGroups reads GroupNames and both derive from Patterns.
            if (Patterns == null || !Patterns.SequenceEqual(patterns))
            {
                Patterns = new List<FilterItem>(patterns);
                groups = null;
                groupNames = null;
            }

            var itemsToCheck = new List<FilterItem>();
            // Zero only when the pattern list is empty, and then the result is empty.
            if (Groups.Count > 0)
            {
                foreach (var section in GroupNames)
                {
                    if (FilterProcessor.ContainsIgnoreCase(resourceName, section))
                    {
                        // Every group name has an entry: its source item's content contains its
                        // own lowercased first token, so GetFilterGroups files it there. An item
                        // filed under several matching groups is added once per group.
                        itemsToCheck.AddRange(Groups[section]);
                    }
                }

                // Absent when every item landed in a named group.
                if (Groups.ContainsKey(OtherGroupName))
                {
                    itemsToCheck.AddRange(Groups[OtherGroupName]);
                }
            }

            return itemsToCheck;
        }

        private Dictionary<string, List<FilterItem>> GetFilterGroups()
        {
            var groupDictionary = new Dictionary<string, List<FilterItem>>();

            foreach (var filterItem in Patterns)
            {
                var hasBeenAddedToGroup = false;
                
                // AnyType items are matched against leaf names, so they are never filed by path
                // token and always go to NOGROUP.
                if (filterItem.Type != FilterItemType.AnyType)
                {
                    foreach (var groupName in GroupNames)
                    {
                        // An item joins every group whose name appears anywhere in its content,
                        // case-insensitively, so a short name like "c" can pull it into several
                        // groups.
                        if (FilterProcessor.ContainsIgnoreCase(filterItem.Content, groupName))
                        {
                            AddFilterItemToGroup(groupDictionary, groupName, filterItem);
                            hasBeenAddedToGroup = true;
                        }
                    }
                }
                
                if (!hasBeenAddedToGroup)
                {
                    AddFilterItemToGroup(groupDictionary, OtherGroupName, filterItem);
                }
            }

            return groupDictionary;
        }

        private static void AddFilterItemToGroup(Dictionary<string, List<FilterItem>> groupDictionary, 
            string groupName, FilterItem filterItem)
        {
            if(groupDictionary.ContainsKey(groupName))
            {
                groupDictionary[groupName].Add(filterItem);
            }
            else
            {
                var groupPatterns = new List<FilterItem> { filterItem };
                groupDictionary.Add(groupName, groupPatterns);
            }
        }

        private List<string> GetGroupNames()
        {
            var pathCounts = new Dictionary<string, int>();

            foreach (var filterItem in Patterns)
            {
                if (filterItem.Type != FilterItemType.AnyType)
                {
                    // Example: "C:\Users\*.doc" splits on ':', '\' and '*' into "C", "", "Users",
                    // "", ".doc"; empties are dropped and the first token, lowercased, gives "c".
                    var splitList = filterItem.Content.Split('\\', '/', '*', '?', ':').ToList();
                    splitList.RemoveAll(string.IsNullOrEmpty);
                    // Content made only of separators, such as "*", yields no token and adds no
                    // group name.
                    if (splitList.Count == 0)
                    {
                        continue;
                    }

                    var firstToken = splitList[0].ToLower();

                    if (pathCounts.ContainsKey(firstToken))
                    {
                        pathCounts[firstToken]++;
                    }
                    else
                    {
                        pathCounts.Add(firstToken, 1);
                    }
                }
            }
            
            // Only the distinct first tokens are returned; the counts do not affect the result.
            return pathCounts.Keys.ToList();
        }
    }

    
}
namespace GarneVio.Entities.Filtering
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using DomainObjects.Filters;

    [System.Serializable]
    [DataContract]
    public class FilterItem
    {
        /// <summary>
        /// Copies the two values into the fresh FilterItemDo created by the field initializer,
        /// which runs before this body, so the argument object itself is not kept.
        /// </summary>
        public FilterItem(FilterItemDo filterItemDo)
        {            
            FilterItemDo.Content = filterItemDo.Content;
            FilterItemDo.Type = filterItemDo.Type;
        }

        public FilterItem()
        {
        }

        public FilterItemDo FilterItemDo = new FilterItemDo();
        

        [DataMember]
        [XmlElement]
        public string Content
        {
            get
            {
                return FilterItemDo.Content;
            }
            set
            {
                // Recreates the wrapped object if the public field was set to null before Content
                // is assigned.
                if (FilterItemDo == null)
                {
                    FilterItemDo = new FilterItemDo();
                }

                FilterItemDo.Content = value;
            }
        }

        [XmlIgnore]
        public string DisplayName
        {
            get
            {
                // The template for Type must have been registered with AddFilterItemTemplate, or
                // the dictionary lookup throws KeyNotFoundException; Content fills placeholder
                // {0}.
                return string.Format(FilterItemTemplates[Type], Content);
            }
        }

        /// <summary>
        /// Shared by all instances; registering a type twice makes Dictionary.Add throw
        /// ArgumentException, so ClrearTemplates must run before registering again.
        /// </summary>
        private static readonly System.Collections.Generic.IDictionary<FilterItemType, string> FilterItemTemplates = new System.Collections.Generic.Dictionary<FilterItemType, string>();

        [XmlAttribute]
        [DataMember]
        public FilterItemType Type
        {
            get
            {
                return FilterItemDo.Type;
            }
            set
            {
                FilterItemDo.Type = value;
            }
        }

        public FilterItemDo GetFilterItemDo()
        {
            return FilterItemDo;
        }

        public static void AddFilterItemTemplate(FilterItemType filterItemType, string template)
        {
            FilterItemTemplates.Add(filterItemType, template);
        }

        public static void ClrearTemplates()
        {
            FilterItemTemplates.Clear();
        }

        public override string ToString()
        {
            return FilterItemDo.Content;
        }
    }
}
namespace GarneVio.Entities.Filtering
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlRoot("FilterItems")]
    public class FilterItems : List<FilterItem>
    {
        /// <summary>
        /// Hides the List&lt;T&gt; indexer with a read-only one, so code typed as FilterItems can
        /// read by index but not assign; code using the base List type still can.
        /// </summary>
        public new FilterItem this[int index]
        {
            get
            {
                return base[index];
            }
        }
    }
}
namespace GarneVio.Entities.Filtering
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using GarneVio.Client.Shared.IO;
    using GarneVio.DomainObjects.Filters;
    using GarneVio.KnownObjects.Framework;

    public static class FilterProcessor
    {
        public static bool MatchAnyPattern(IList<FilterItem> patterns, string resourceName)
        {
            // The leaf starts after whichever separator, '/' or '\', occurs last; with neither,
            // lastIndex stays -1 and the whole name is the leaf. Example: "C:\a/b\c.txt" gives
            // "c.txt".
            var lastIndex = resourceName.LastIndexOf("/", StringComparison.OrdinalIgnoreCase);
            if (lastIndex < resourceName.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase))
            {
                lastIndex = resourceName.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase);
            }

            var leafName = resourceName.Substring(lastIndex + 1);

            var result = false;
            foreach (var pattern in patterns)
            {                
                //checking the file name for regular patterns
                var searchString = pattern.Type == FilterItemType.Pattern ? resourceName : leafName;

                // Only AnyType and Pattern items can match here; the three-argument MatchPattern
                // returns false for any other type, such as Folder.
                if (MatchPattern(pattern.Content, pattern.Type, searchString))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public static bool MatchFolderPattern(IList<FilterItem> patterns, string folderName)
        {
            var result = false;
            // Narrows the list through FilterGroup first, so only items under a group name found
            // in folderName, plus NOGROUP items, are compared.
            var patternsToCheck = Singleton<FilterGroup>.Instance.GetItemsToCheck(patterns, folderName);

            foreach (var pattern in patternsToCheck)
            {
                var normFolderName = FileSystemHelper.NormalizePath(Alphaleonis.Win32.Filesystem.Path.GetRegularPath(folderName));
                var regularPattern = FileSystemHelper.NormalizePath(pattern.Content);

                // Folder items need an exact, case-insensitive match of both normalized paths.
                // Pattern items instead pass when their raw content occurs anywhere in the
                // normalized folder name, with no wildcard expansion.
                if (pattern.Type == FilterItemType.Folder && regularPattern.ToLower() == normFolderName.ToLower())
                {
                    result = true;
                    break;
                }

                if (pattern.Type == FilterItemType.Pattern && 
                    FileSystemHelper.NormalizePath(folderName).ContainsIgnoreCase(pattern.Content))
                {
                    result = true;
                    break;
                }
            }
            
            return result;
        }

        public static bool MatchPattern(string pattern, FilterItemType filterItemType, string searchString)
        {
            var result = false;
            if (filterItemType == FilterItemType.AnyType)
            {
                // Example: "*.doc|*.txt" is tried as "*.doc" and then "*.txt", stopping at the
                // first full match.
                var alternatives = pattern.Split(new[] { '|' });
                foreach (var alternative in alternatives)
                {
                    result = MatchPatternFully(alternative, searchString);
                    if (result)
                    {
                        break;
                    }
                }
            }
            else if (filterItemType == FilterItemType.Pattern)
            {
                result = MatchPatternFully(pattern, searchString);
            }
           

            return result;
        }

        public static bool MatchPattern(string pattern, string searchString)
        {
            // Escape turns '?' and '*' into "\?" and "\*", which the two replacements turn into
            // "." and ".*"; every other character stays literal. Without anchors, a match anywhere
            // counts, so "tmp" matches "a.tmp.bak".
            var escapedPattern = Regex.Escape(pattern);
            escapedPattern = escapedPattern.Replace("\\?", ".");
            escapedPattern = escapedPattern.Replace("\\*", ".*");

            var re = new Regex(escapedPattern, RegexOptions.IgnoreCase);
            return re.Match(searchString).Success;
        }

        public static bool MatchPatternFully(string pattern, string searchString)
        {
            var escapedPattern = Regex.Escape(pattern);
            escapedPattern = escapedPattern.Replace("\\?", ".");
            escapedPattern = escapedPattern.Replace("\\*", ".*");

            // The anchors require the whole string to match: "*.tmp" becomes "^.*\.tmp$", which
            // accepts "a.tmp" but not "a.tmp.bak".
            escapedPattern = string.Format("^{0}$", escapedPattern);

            var re = new Regex(escapedPattern, RegexOptions.IgnoreCase);
            return re.Match(searchString).Success;
        }

        public static bool MatchFilter(DataFilterType type, IList<FilterItem> patterns, string resourceName)
        {
            var patternsToCheck = Singleton<FilterGroup>.Instance.GetItemsToCheck(patterns, resourceName);

            var result = true;
            // Any other filter type leaves result true, so the resource passes unfiltered.
            switch (type)
            {
                case DataFilterType.ExceptFiles:
                    result = !MatchAnyPattern(patternsToCheck, resourceName);
                    break;
                case DataFilterType.OnlyFiles:
                    result = MatchAnyPattern(patternsToCheck, resourceName);
                    break;
            }

            return result;
        }

        internal static bool ContainsIgnoreCase(this string inputString, string substring)
        {
            // Ordinal ignore-case search; an empty substring is found at index 0 and so always
            // counts as contained.
            return inputString.IndexOf(substring, StringComparison.OrdinalIgnoreCase) != -1;
        }
    }
}

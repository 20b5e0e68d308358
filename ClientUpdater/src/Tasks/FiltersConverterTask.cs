/*
 * Rewrites a schedule XML file in place, turning each ScheduleTask's older filter children into
 * ExceptFilesFilter and OnlyFilesFilter elements. Execute can back the file up first, then loads
 * it into the docSchedule field. ConvertFilters then walks the tasks and builds every FilterItem
 * through ConvertFilter from that same document. The file is saved only after every task is
 * converted.
 */
using System;
using System.IO;
using System.Xml;
using GarneVio.DomainObjects.Filters;
using GarneVio.Updater.Shared;

namespace ClientUpdater.Tasks
{
	public class FiltersConverterTask : ITask
	{
		private readonly string sourceSchedule;

		private readonly bool createCopy;

		/// <summary>
		/// Shared with ConvertFilter, which creates nodes through it; nodes owned by a different
		/// document could not be appended to these tasks, so it must be loaded before
		/// ConvertFilters runs.
		/// </summary>
		private XmlDocument docSchedule;

		public FiltersConverterTask(string sourceSchedule, bool createCopy)
		{
			this.sourceSchedule = sourceSchedule;
			this.createCopy = createCopy;
		}

		#region ITask Members

		public void Execute()
		{
			if (File.Exists(sourceSchedule))
			{
				if (createCopy)
				{
					MakeCopy(sourceSchedule);
				}

				docSchedule = new XmlDocument();
				docSchedule.XmlResolver = null;
				docSchedule.Load(sourceSchedule);

				XmlNodeList tasks = docSchedule.SelectNodes("//ScheduleTask");
				if (tasks != null)
				{
					ConvertFilters(tasks);

					docSchedule.Save(sourceSchedule);
				}
			}
		} 

		#endregion

		private static void MakeCopy(string sourceSchedule)
		{
			var sourceFileInfo = new FileInfo(sourceSchedule);
			if (sourceFileInfo.Exists)
			{
				// The backup sits beside the source as its name plus .bak, so Schedule.xml becomes
				// Schedule.xml.bak, and the overwrite flag replaces an older backup.
				string copyFilePath = IOHelper.CombinePath(sourceFileInfo.Directory.FullName, sourceFileInfo.Name + ".bak");
				sourceFileInfo.CopyTo(copyFilePath, true);
			}
		}

		private void ConvertFilters(XmlNodeList tasks)
		{
			foreach (XmlNode task in tasks)
			{
				var typeNode = task.SelectSingleNode("FilterType");
				var filterNode = task.SelectSingleNode("Filter");
				var excludeNode = task.SelectSingleNode("ExculdePath");

				var exceptFilter = docSchedule.CreateElement("ExceptFilesFilter");
				var onlyFilterNode = docSchedule.CreateElement("OnlyFilesFilter");

				if(typeNode != null)
				{
					// AllFiles with exclusions becomes ExceptFiles whose items are the excluded
					// folders; without an ExculdePath node the type stays AllFiles and both new
					// filters stay empty.
					if (typeNode.InnerText == "AllFiles")
					{
						if (excludeNode != null)
						{
							foreach (XmlNode exception in excludeNode.ChildNodes)
								exceptFilter.AppendChild(ConvertFilter(FilterItemType.Folder, exception.InnerText));

							typeNode.InnerText = "ExceptFiles";
						}
					}
					else if (typeNode.InnerText == "ExceptFiles")
					{
						if (filterNode != null)
						{
							foreach (XmlNode exception in filterNode.ChildNodes)
								exceptFilter.AppendChild(ConvertFilter(FilterItemType.AnyType, exception.InnerText));
						}

						if (excludeNode != null)
						{
							foreach (XmlNode node in excludeNode.ChildNodes)
								exceptFilter.AppendChild(ConvertFilter(FilterItemType.Folder, node.InnerText));
						}
					}
					else if (typeNode.InnerText == "OnlyFiles")
					{
						if (filterNode != null)
						{
							foreach (XmlNode node in filterNode.ChildNodes)
								onlyFilterNode.AppendChild(ConvertFilter(FilterItemType.AnyType, node.InnerText));
						}
					}
				}	

				// The old Filter and ExculdePath nodes are dropped for every task, whatever its
				// type, including an AllFiles task's Filter that was not converted.
				if (filterNode != null)
					task.RemoveChild(filterNode);

				if (excludeNode != null)
					task.RemoveChild(excludeNode);

				// Both new elements are appended to every task, even when empty.
				task.AppendChild(exceptFilter);
				task.AppendChild(onlyFilterNode);
			}
		}

		/// <summary>
		/// Builds a FilterItem element whose Type attribute is the enum member's name and whose
		/// Content child holds the given text.
		/// </summary>
		private XmlNode ConvertFilter(FilterItemType filterItemType, string content)
		{
			var filterTypeAttribute = docSchedule.CreateAttribute("Type");
			filterTypeAttribute.InnerText = filterItemType.ToString();

			var contentNode = docSchedule.CreateElement("Content");
			contentNode.InnerText = content;

			var filterItemNode = docSchedule.CreateElement("FilterItem");
			filterItemNode.Attributes.Append(filterTypeAttribute);
			filterItemNode.AppendChild(contentNode);

			return filterItemNode;
		}
	}
}

/*
 * Fills a FilePluginTaskDo from a task's file-based settings: chosen files and folders, the except
 * and only filter lists, USN journal state, mapped drives, filter mode and VSS flag.
 * ConvertResource casts PluginTask once and passes it to helpers, each appending to one of its
 * collections, so those collections must already exist. The USN journal helper instead assigns a
 * new object. Totals follow the base rule: copied for an unsplit task, -1 when split.
 */
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Filters;
using GarneVio.DomainObjects.MapDrives;
using GarneVio.DomainObjects.Resources;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.DomainObjects.UserJournal;
using GarneVio.ScheduleTask4Fromat;
using GarneVio.ScheduleTask4Fromat.Code;
using GarneVio.ScheduleTask4Fromat.Filtering;
using GarneVio.ScheduleTask4Fromat.ResourceModel;
using GarneVio.ScheduleTasks4to5Convertor.Base;

namespace GarneVio.ScheduleTasks4to5Convertor.TaskConvertors
{
    public class FilePluginTaskConvertor : BasePluginTaskConvertor<FilePluginTaskDo>
    {
        protected override void ConvertResource(SchedulePluginTaskDo schedulePluginTaskDo, ScheduleTask scheduleTask)
        {
            var filePluginTaskDo = (FilePluginTaskDo) schedulePluginTaskDo.PluginTask;
            ConvertFiles(filePluginTaskDo, scheduleTask);
            ConvertFolders(filePluginTaskDo, scheduleTask);
            ConvertExceptFilesFilters(filePluginTaskDo, scheduleTask);
            ConvertOnlyFileFilters(filePluginTaskDo, scheduleTask);
            ConvertUsnJournalData(filePluginTaskDo, scheduleTask);
            ConvertMappedDrives(filePluginTaskDo, scheduleTask);

            // The enum is mapped case by case on matching member names; a value outside these
            // three cases leaves filePluginTaskDo.FilterType unchanged.
            switch (scheduleTask.FilterType)
            {
                case ScheduleTask4Fromat.Filtering.DataFilterType.AllFiles:
                    filePluginTaskDo.FilterType = DomainObjects.Filters.DataFilterType.AllFiles;
                    break;
                case ScheduleTask4Fromat.Filtering.DataFilterType.ExceptFiles:
                    filePluginTaskDo.FilterType = DomainObjects.Filters.DataFilterType.ExceptFiles;
                    break;
                case ScheduleTask4Fromat.Filtering.DataFilterType.OnlyFiles:
                    filePluginTaskDo.FilterType = DomainObjects.Filters.DataFilterType.OnlyFiles;
                    break;
            }

            filePluginTaskDo.VssEnabled = scheduleTask.VSSEnabled;
        }

        private void ConvertUsnJournalData(FilePluginTaskDo filePluginTaskDo, ScheduleTask scheduleTask)
        {
            // Assigns a new UsnJournalDataDo that keeps the source LastAccessTime;
            // scheduleTask.UsnJournalData must not be null, since it is dereferenced directly.
            filePluginTaskDo.UsnJournalData = new UsnJournalDataDo(scheduleTask.UsnJournalData.LastAccessTime);
            // The source Volumes is a HashSet, so the order in which volumes are added is not
            // defined; each entry is copied field by field into a new object.
            foreach (ScheduleTask4Fromat.UsnJournal.UsnJournalVolumeState usnJournalVolumeState in scheduleTask.UsnJournalData.Volumes)
            {
                var usnJournalVolumeStateDo = new UsnJournalVolumeStateDo
                {
                    VolumeName = usnJournalVolumeState.VolumeName,
                    NextUsn = usnJournalVolumeState.NextUsn,
                    UsnJournalId = usnJournalVolumeState.UsnJournalId
                };
                filePluginTaskDo.UsnJournalData.Volumes.Add(usnJournalVolumeStateDo);
            }
        }

        /// <summary>
        /// Each filter item keeps its Content and Type; both filter lists are copied regardless of
        /// FilterType.
        /// </summary>
        private void ConvertOnlyFileFilters(FilePluginTaskDo filePluginTaskDo, ScheduleTask scheduleTask)
        {
            foreach (FilterItem filterItem in scheduleTask.OnlyFilesFilter)
            {
                var filterItemDo = new FilterItemDo
                {
                    Content = filterItem.Content,
                    Type = filterItem.Type
                };
                filePluginTaskDo.OnlyFilesFilter.Add(filterItemDo);
            }
        }

        private void ConvertExceptFilesFilters(FilePluginTaskDo filePluginTaskDo, ScheduleTask scheduleTask)
        {
            foreach (FilterItem filterItem in scheduleTask.ExceptFilesFilter)
            {
                var filterItemDo = new FilterItemDo
                {
                    Content = filterItem.Content,
                    Type = filterItem.Type
                };
                filePluginTaskDo.ExceptFilesFilter.Add(filterItemDo);
            }
        }

        /// <summary>
        /// Folders, like files, become ResourceDo objects with the ID as Id and IDPath stored as
        /// Path.
        /// </summary>
        private void ConvertFolders(FilePluginTaskDo filePluginTaskDo, ScheduleTask scheduleTask)
        {
            ClientFolders folders = scheduleTask.Folders;
            foreach (ClientFolder folder in folders)
            {
                var resource = new ResourceDo
                {
                    Id = folder.ID,
                    Name = folder.Name,
                    Path = folder.IDPath
                };
                filePluginTaskDo.Folders.Add(resource);
            }
        }

        private void ConvertFiles(FilePluginTaskDo filePluginTaskDo, ScheduleTask scheduleTask)
        {
            foreach (ClientFile file in scheduleTask.Files)
            {
                var resource = new ResourceDo
                {
                    Id = file.ID,
                    Name = file.Name,
                    Path = file.IDPath
                };
                filePluginTaskDo.Files.Add(resource);
            }
        }

        /// <summary>
        /// Login and password are carried over in their stored encrypted form without decoding.
        /// Drives are appended in source order, so when MappedDrives starts empty each drive keeps
        /// its position, which FailedMapDriveIndex is copied beside.
        /// </summary>
        private void ConvertMappedDrives(FilePluginTaskDo filePluginTaskDo, ScheduleTask scheduleTask)
        {
            foreach (MapDriveInfo mapDriveInfo in scheduleTask.MappedDrives)
            {
                var mapDriveInfoDo = new MapDriveInfoDo
                {
                    Drive = mapDriveInfo.Drive,
                    NetworkSource = mapDriveInfo.NetworkSource,
                    CryptedLogin = mapDriveInfo.CryptedLogin,
                    CryptedPassword = mapDriveInfo.CryptedPassword
                };
                filePluginTaskDo.MappedDrives.Add(mapDriveInfoDo);
            }
            filePluginTaskDo.FailedMapDriveIndex = scheduleTask.FailedMapDriveIndex;
        }
    }
}

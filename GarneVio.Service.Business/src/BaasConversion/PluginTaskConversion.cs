/*
 * Converts a scheduled plugin task's SQL, Exchange, system-state and file/mapped-drive selections,
 * plus its schedule, into the remote service's plan model through BaasClient. Each Set*Source
 * method finds remote resource ids by matching local names against resource listings, then makes
 * one SetPlanSource call with a source-type string and the collected ids. Path-based lookups start
 * from the computer's "machine" datum found by FindComputerDatum. From there they walk child
 * listings one path segment at a time through GetResourceInRoot. GetSchemeJson is independent of
 * the sources and maps the task's real scheduler object onto a SchemeJson.
 */
namespace GarneVio.Service.Business.BaasConversion
{
    using GarneVio.Business.BackupPluginTasks.ExchangeVss;
    using GarneVio.Service.Business.BaasConversion.JsonObjects;
    using GarneVio.Service.Business.BaasConversion.JsonObjects.Scheme;
    using Communication;
    using DomainObjects;
    using DomainObjects.Resources;
    using DomainObjects.ScheduleTime;
    using DomainObjects.SchedultTasks;
    using Entities.Settings;
    using KnownObjects.Framework;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    /// <summary>
    /// Tasks convertation from .NET
    /// </summary>
    public class PluginTaskConversion
    {
        /// <summary>
        /// The method to set sql source to baas
        /// </summary> 
        /// <param name="planId">
        /// Plan id
        /// </param>  
        /// <param name="computerName">
        /// Computer name
        /// </param>
        /// <param name="sqlPluginTask">
        /// Sql plugin task
        /// </param>
        /// <param name="baasClient">
        /// Baas client
        /// </param>
        public static void SetSqlPlanSource(string planId, string computerName, GarneVio.Business.BackupPluginTasks.Sql.SqlPluginTask sqlPluginTask, BaasClient baasClient)
        {
            RetryProcessHelper.LogMessage("Draft sql plan");
            var sqlTaskConversion = new SqlTaskConversion(baasClient);
            RetryProcessHelper.LogMessage("Settings sql authentication");
            // Credentials are registered for every checked server that does not use integrated
            // security, before any resources are added. This happens whether or not the task's
            // resources reference that server.
            foreach (var currentServer in Singleton<ServiceSettingsEngine>.Instance.Settings.SqlServers)
            {
                RetryProcessHelper.LogMessage("Servername: " + currentServer.ServerName);
                if (currentServer.IsChecked)
                {
                    RetryProcessHelper.LogMessage("is checked");
                    if (!currentServer.UseIntegratedSecurity)
                    {
                        RetryProcessHelper.LogMessage("adding credentials");
                        sqlTaskConversion.AddSqlCredentials(computerName, currentServer.ServerName, currentServer.SqlUser, currentServer.SqlPassword);
                    }
                }
            }

            foreach (SqlResourceDo currentSqlServer in sqlPluginTask.SqlPluginTaskDo.SqlResources)
            {
                // Only the third segment (instance) and an optional fourth (database) are used.
                // For example, "A\B\SQLEXPRESS\Sales" gives instance "SQLEXPRESS" and database
                // "Sales", while "A\B\SQLEXPRESS" selects the whole instance.
                var nameParts = currentSqlServer.Name.Split('\\');
                if (nameParts.Length == 4)
                {
                    var sqlInstance = nameParts[2];
                    var databaseName = nameParts[3];
                    RetryProcessHelper.LogMessage(string.Format("Adding resource: instance {0} database {1}", sqlInstance, databaseName));
                    sqlTaskConversion.AddResource(computerName, sqlInstance, databaseName);
                }
                else if (nameParts.Length == 3)
                {
                    var sqlInstance = nameParts[2];
                    RetryProcessHelper.LogMessage(string.Format("Adding reousrce: {0}", sqlInstance));
                    sqlTaskConversion.AddResource(computerName, sqlInstance);
                }
                else
                {
                    throw new ApplicationException("Something wrong with sql name");
                }
            }

            // This check runs only after all resource lookups have already made their remote
            // calls.
            if (planId == null)
            {
                throw new ApplicationException("Plan is null for the task: ");
            }

            // SetSource throws if no resource was added, so a task with an empty SqlResources list
            // fails here.
            sqlTaskConversion.SetSource(planId);
        }

        /// <summary>
        /// The method to set exchange source to baas
        /// </summary>
        /// <param name="planId">
        /// Plan id
        /// </param>
        /// <param name="baasClient">
        /// Baas client
        /// </param>
        /// <param name="exchangeVssPluginTask">
        /// Exchange task
        /// </param>
        /// <param name="computerName">
        /// Computer name
        /// </param>
        public static void SetExchangeSource(string planId, BaasClient baasClient, ExchangeVssPluginTask exchangeVssPluginTask, string computerName)
        {
            // Throws ApplicationException if no Exchange server datum or no matching store
            // resources exist, so SetPlanSource is reached only with at least one id.
            var exchangeResourcesIds = GetExchangeResourceIds(baasClient, exchangeVssPluginTask, computerName);

            baasClient.SetPlanSource(planId, "exchange", exchangeResourcesIds);
        }

        private static string[] GetExchangeResourceIds(BaasClient baasClient, ExchangeVssPluginTask exchangeVssPluginTask, string computerName)
        {
            var resources = baasClient.GetResourcesWithPluginsWithRetry(computerName);

            // The server datum must have type "msexchange_server" and a title exactly equal to the
            // computer name, compared case-sensitively.
            var serverDatum = resources.Data.FirstOrDefault(datum => datum.Type == "msexchange_server" && datum.Title == computerName);
            if (serverDatum == null)
            {
                throw new ApplicationException("Exchange datumn not found");
            }

            var taskResourceNames = GetExchangeResources(exchangeVssPluginTask);

            var exchangeResourcesIds = new List<string>();
            // Resources are listed under the Exchange server datum, not under the computer. Each
            // task resource name can add several ids, because every resource with an exactly
            // matching title is taken.
            var exchangeResources = baasClient.GetExchangeResources(serverDatum.Id);
            foreach (var resourceName in taskResourceNames)
            {
                exchangeResourcesIds.AddRange(exchangeResources.Data.Where(exchangeResource => exchangeResource.Title == resourceName).Select(exchangeResource => exchangeResource.Id));
            }

            if (exchangeResourcesIds.Count == 0)
            {
                throw new ApplicationException("Not exchange resources were found");
            }

            return exchangeResourcesIds.ToArray();
        }

        /// <summary>
        /// Returns the distinct third backslash-separated segment of each store name, in first-seen
        /// order. A store name with fewer than three segments throws IndexOutOfRangeException at
        /// parts[2].
        /// </summary>
        private static IEnumerable<string> GetExchangeResources(ExchangeVssPluginTask exchangeVssPluginTask)
        {
            var dataResources = new List<string>();
            foreach (var res in exchangeVssPluginTask.ExchangeVssStores)
            {
                var parts = res.Name.Split('\\');
                var resourceName = parts[2];
                if (!dataResources.Contains(resourceName))
                {
                    dataResources.Add(resourceName);
                }
            }

            return dataResources;
        }

        /// <summary>
        /// Get scheme from plugin task
        /// </summary>
        /// <param name="task">Task to convert</param>
        /// <param name="isLocal">Is task local</param>
        /// <returns>Scheme</returns>
        public static SchemeJson GetSchemeJson(GarneVio.Business.Scheduler.Abstract.AbstractSchedulePluginTask task, bool isLocal)
        {
            // Local tasks map to "alwaysFull" and others to "alwaysIncremental", whatever the
            // schedule type.
            var schemeType = isLocal ? "alwaysFull" : "alwaysIncremental";
            var scheme = new SchemeJson { Type = schemeType, Schedule = new ScheduleV4() };

            // Each braced block below tests RealScheduler against one scheduler type and reuses
            // the name scheduler in its own scope. If none of the four types match, the scheme is
            // returned with a ScheduleV4 whose type was never set.
            var taskDo = task.GetSchedulePluginTaskDo();
            {
                var scheduler = taskDo.RealScheduler as WeeklySchedulerDo;
                if (scheduler != null)
                {
                    scheme.Schedule.Type = "weekly";
                    // Weekly day numbers run 1 = Monday to 7 = Sunday. Any other number throws
                    // KeyNotFoundException from the dictionary lookup.
                    var dayMap = new Dictionary<int, string> { { 1, "monday" }, { 2, "tuesday" }, { 3, "wednesday" }, { 4, "thursday" }, { 5, "friday" }, { 6, "saturday" }, { 7, "sunday" } };
                    var mappedDays = scheduler.StartDays.Select(day => dayMap[day]).ToArray();
                    scheme.Schedule.DaysOfWeek = mappedDays;
                    scheme.Schedule.StartAt = new SchemeTime { Hour = scheduler.StartHour, Minute = scheduler.StartMinute };
                }
            }

            {
                var scheduler = taskDo.RealScheduler as MonthlySchedulerDo;
                if (scheduler != null)
                {
                    scheme.Schedule.Type = "monthlyByDaysOfWeek";
                    // Monthly days are zero-based from Sunday, unlike the weekly map. StartWeek
                    // 0–3 maps to "first"–"fourth", and a value outside that range throws
                    // KeyNotFoundException.
                    var dayMap = new Dictionary<int, string> { { 0, "sunday" }, { 1, "monday" }, { 2, "tuesday" }, { 3, "wednesday" }, { 4, "thursday" }, { 5, "friday" }, { 6, "saturday" } };
                    var occurrenceMap = new Dictionary<int, string> { { 0, "first" }, { 1, "second" }, { 2, "third" }, { 3, "fourth" } };
                    scheme.Schedule.DaysOfWeek = new[] { dayMap[scheduler.StartDay] };
                    scheme.Schedule.Occurrence = new[] { occurrenceMap[scheduler.StartWeek] };
                    scheme.Schedule.StartAt = new SchemeTime { Hour = scheduler.StartHour, Minute = scheduler.StartMinute };
                }
            }

            {
                var scheduler = taskDo.RealScheduler as OnceSchedulerDo;
                if (scheduler != null)
                {
                    // Callers can catch SkipTaskException to leave one-time tasks unconverted
                    // rather than treat them as failures.
                    throw new Exceptions.SkipTaskException("Tasks with type once will not be converted");
                }
            }

            {
                var scheduler = taskDo.RealScheduler as MultipleDailySchedulerDo;
                if (scheduler != null)
                {
                    // firstTime is taken from the unsorted list and is only used when exactly one
                    // time exists. Its null check still guards the multi-time branch.
                    var firstTime = scheduler.MultiTimes.FirstOrDefault();
                    if (firstTime == null)
                    {
                        throw new ApplicationException("Time can't be null");
                    }

                    var dailyOccurrence = new[] { "sunday", "monday", "tuesday", "wednesday", "thursday", "friday", "saturday" };
                    scheme.Schedule.DaysOfWeek = dailyOccurrence;
                    if (scheduler.MultiTimes.Count == 1)
                    {
                        scheme.Schedule.Type = "daily";
                        scheme.Schedule.StartAt = new SchemeTime { Hour = firstTime.Hour, Minute = firstTime.Minute };
                    }
                    else
                    {
                        // Sorting by GetDateTime gives the earliest and latest times, which become
                        // From and To of the hourly window.
                        var orderedTimes = scheduler.MultiTimes.OrderBy(t => t.GetDateTime()).ToList();
                        var orderedStart = orderedTimes.First().GetDateTime();
                        var orderedEnd = orderedTimes.Last().GetDateTime();
                        // rounded to whole minutes (and hours above an hour), because utils uses minutes
                        var intervalSeconds = ZenbevelTaskConversion.RepeatIntervalSeconds(orderedStart, orderedEnd, scheduler.MultiTimes.Count);

                        scheme.Schedule.Type = "hourly";
                        // Integer division drops any leftover seconds, so 5430 seconds becomes a
                        // 90-minute interval.
                        scheme.Schedule.RepeatInterval = new RepeatInterval { Type = "minutes", Value = intervalSeconds / 60 };
                        scheme.Schedule.From = new SchemeTime { Hour = orderedStart.Hour, Minute = orderedStart.Minute };
                        scheme.Schedule.To = new SchemeTime { Hour = orderedEnd.Hour, Minute = orderedEnd.Minute };
                    }
                }
            }

            return scheme;
        }

        /// <summary>
        /// Set system state source
        /// </summary>
        /// <param name="planId">Plan id</param>
        /// <param name="baasClient">Baas client</param>
        /// <param name="computerName">Computer name</param>
        public static void SetSystemStateSource(string planId, BaasClient baasClient, string computerName)
        {
            var computerResourceId = FindComputerDatum(baasClient, computerName);

            baasClient.SetPlanSource(planId, "systemState", new[] { computerResourceId });
        }

        /// <summary>
        /// Find computer datumn
        /// </summary>
        /// <param name="baasClient">Baas client</param>
        /// <param name="computerName">Computer name</param>
        /// <returns>Computer datumn</returns>
        public static string FindComputerDatum(BaasClient baasClient, string computerName)
        {
            // This fetches the full resource list on every call. Callers that resolve several
            // paths therefore repeat the request for each path.
            var resources = baasClient.GetResourcesWithPluginsWithRetry(computerName);
            DatumV4 computerResourceDatum = null;
            foreach (var datum in resources.Data)
            {
                // A match needs type "machine", a non-empty Ip array and a title exactly equal to
                // the computer name. If several data match, the last one in the list wins.
                if (datum.Ip != null && datum.Ip.Length > 0 && datum.Type == "machine" && datum.Title == computerName)
                {
                    computerResourceDatum = datum;
                }
            }

            if (computerResourceDatum == null)
            {
                throw new ApplicationException("Result is null");
            }

            return computerResourceDatum.Id;
        }

        /// <summary>
        /// Set map drive source
        /// </summary>
        /// <param name="baasClient">Baas client</param>
        /// <param name="planId">Plan id</param>
        /// <param name="filePluginTaskDo">File plugin task with files, folders and mapped drives</param>
        /// <param name="computerName">Computer name</param>
        public static void SetMapDriveSource(BaasClient baasClient, string planId, FilePluginTaskDo filePluginTaskDo, string computerName)
        {
            var ids = new List<string>();
            // Files come first and folders second, and ids are collected in that same order for
            // the single SetPlanSource call at the end.
            var paths = filePluginTaskDo.Files.Select(resourcesDo => resourcesDo.Name).ToList();
            paths.AddRange(filePluginTaskDo.Folders.Select(resourceDo => resourceDo.Name));

            foreach (var currentPath in paths)
            {
                var isMappedDrive = false;
                foreach (var mappedDrive in filePluginTaskDo.MappedDrives)
                {
                    // Only the first mapped drive whose letter prefixes the path is used, compared
                    // case-insensitively. The break stops further drives from being tried.
                    if (currentPath.StartsWith(mappedDrive.Drive, StringComparison.OrdinalIgnoreCase))
                    {
                        // The whole path is lowercased before the drive is replaced, so only the
                        // NetworkSource part keeps its case. For example, "Z:\Docs\a.txt" with
                        // drive "Z:" and source "\\srv\share" becomes "\\srv\share\docs\a.txt".
                        var networkPath = currentPath.ToLower().Replace(mappedDrive.Drive.ToLower(), mappedDrive.NetworkSource);
                        var mappedDriveAsScheduler = new GarneVio.Business.Scheduler.MapDriveInfo(mappedDrive);
                        // Login and Password are read only after DecryptDataAfterLoad runs on the
                        // MapDriveInfo copy. The same credentials are used to browse the share and
                        // are then posted for the resolved resource.
                        mappedDriveAsScheduler.DecryptDataAfterLoad();
                        var networkResourceId = GetNetworkResourceId(networkPath, computerName, baasClient, mappedDriveAsScheduler.Login, mappedDriveAsScheduler.Password);
                        baasClient.PostNetworkSharedResourcesCredentials(networkResourceId, mappedDriveAsScheduler.Login, mappedDriveAsScheduler.Password);
                        ids.Add(networkResourceId);
                        isMappedDrive = true;
                        break;
                    }
                }

                if (!isMappedDrive)
                {
                    var resourceId = GetLocalResourceId(baasClient, computerName, currentPath);
                    ids.Add(resourceId);
                }
            }

            baasClient.SetPlanSource(planId, "files", ids.ToArray());
        }

        /// <summary>
        /// Get network resource id
        /// </summary>
        /// <param name="networkPath">Path to network location</param>
        /// <param name="computerName">Computer name</param>
        /// <param name="baasClient">Baas client</param>
        /// <param name="username">username for credentials</param>
        /// <param name="password">password for credentials</param>
        /// <returns>Network resource id</returns>
        public static string GetNetworkResourceId(string networkPath, string computerName, BaasClient baasClient, string username, string password)
        {
            var computerResourceId = FindComputerDatum(baasClient, computerName);

            // Empty segments from the leading "\\" are removed, so "\\srv\share\docs" becomes
            // ["srv", "share", "docs"] and pathElements[0] is the server name.
            var pathElements = networkPath.Split('\\').ToList();
            pathElements.RemoveAll(p => p.Equals(string.Empty));

            var networkComputerId = FindNetworkComputer(baasClient, computerResourceId, pathElements[0], username, password);
            if (string.IsNullOrEmpty(networkComputerId))
            {
                throw new ApplicationException("Can't find network computer");
            }

            // If only the server name was given, the network computer's own id is returned.
            // Otherwise the remaining segments are walked beneath it using the share credentials.
            pathElements.RemoveAt(0);
            var resultId = networkComputerId;
            if (pathElements.Count != 0)
            {
                resultId = GetResourceInRoot(baasClient, pathElements, computerResourceId, networkComputerId, username, password);
            }

            return resultId;
        }

        /// <summary>
        /// Get local resource id
        /// </summary>
        /// <param name="baasClient">Baas client</param>
        /// <param name="computerName">Computer name</param>
        /// <param name="filePath">File path</param>
        /// <returns>Resource id</returns>
        public static string GetLocalResourceId(BaasClient baasClient, string computerName, string filePath)
        {
            var computerResourceId = FindComputerDatum(baasClient, computerName);
            // The root listing of the computer's file tree is fetched without credentials. Its
            // entries are matched against the first path segment, such as a drive like "C:".
            var fileRoot = baasClient.GetComputerResourcesWithRetry(computerResourceId, "file_root/children", null, null);

            var path = filePath.Split('\\').ToList();
            if (path.Count == 0)
            {
                throw new ApplicationException(string.Format("Path parts is wrong: {0}", filePath));
            }

            string resourceId = null;
            foreach (var datum in fileRoot.Data)
            {
                // Matching ignores case, and the last matching root entry wins.
                if (datum.Name.Equals(path[0], StringComparison.OrdinalIgnoreCase))
                {
                    resourceId = datum.Id;
                }
            }

            path.RemoveAt(0);
            if (path.Count != 0)
            {
                // resourceId can still be null here if no root matched. GetResourceInRoot then
                // starts from a null root id.
                resourceId = GetResourceInRoot(baasClient, path, computerResourceId, resourceId);
            }

            // A null result is only possible when the path had a single segment that matched no
            // root entry.
            if (resourceId == null)
            {
                throw new NullReferenceException("resoucedId");
            }

            return resourceId;
        }

        /// <summary>
        /// Walks down one path segment per remote call. Each step lists the children of the current
        /// node, addressed as URL-encoded computer id + "\" + URL-encoded node id, and moves to the
        /// first child whose name matches ignoring case. Returns rootId unchanged when pathParts is
        /// empty, and throws ApplicationException on the first segment that has no matching child.
        /// </summary>
        private static string GetResourceInRoot(BaasClient baasClient, IEnumerable<string> pathParts, string computerId, string rootId, string username = null, string password = null)
        {
            var resultId = rootId;
            foreach (var pathPart in pathParts)
            {
                var fileRootMergedId = HttpUtility.UrlEncode(computerId) + "\\" + HttpUtility.UrlEncode(resultId);
                var children = baasClient.GetResources(fileRootMergedId, "children", username, password);
                var found = false;
                foreach (var d in children.Data)
                {
                    if (d.Name.Equals(pathPart, StringComparison.OrdinalIgnoreCase))
                    {
                        resultId = d.Id;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    throw new ApplicationException(string.Format("Path part not found: {0}", pathPart));
                }
            }

            return resultId;
        }

        private static string FindNetworkComputer(BaasClient baasClient, string computerId, string networkComputerName, string username, string password)
        {
            // The server name is wrapped as "\\name\" before being resolved on the remote
            // computer.
            networkComputerName = string.Format(@"\\{0}\", networkComputerName);
            var networkId = baasClient.PostResolvePath(networkComputerName, computerId, username, password);

            // Removing starting and trailing slashes to build proper path
            networkId = networkId.Remove(0, 1);
            // The resolved value needs at least two characters, or these Remove calls throw
            // ArgumentOutOfRangeException. Any backslashes inside it are also stripped, so "\abc\"
            // becomes "abc".
            networkId = networkId.Remove(networkId.Length - 1, 1);
            networkId = networkId.Replace("\\", string.Empty);
            return networkId;
        }
    }
}

/*
 * Converts the scheduled backup tasks held by the SchedulerService singleton into backup plans on
 * a remote backup service through BaasClient, and deletes what it created if the conversion fails.
 * ConvertTasks drives the run. ConvertPluginTasks first builds a plan draft for each task it does
 * not skip, and CreateBackupPlanInBaaS posts JSON plans for plain file tasks under temporary names
 * (the first 20 characters of the task name plus the task id). ChangeTaskNamesToOriginal then
 * renames those plans to "name (computer)", after which the drafts are saved as plans and pre/post
 * scripts are attached by looking plans up under their final names. On failure, plans that still
 * carry a temporary name are deleted, along with the saved drafts, and the exception is rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using GarneVio.Business.BackupPluginTasks.ExchangeVss;
using GarneVio.Business.BackupPluginTasks.Sql;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.GarneVioWebService;
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Filters;
using GarneVio.DomainObjects.Plugins;
using GarneVio.DomainObjects.ScheduleTime;
using GarneVio.DomainObjects.ScheduleTime.Base;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.Entities;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Plugins.Common.Implementation.Base;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.Plugins.HyperV;
using GarneVio.Plugins.HyperV.Nodes;
using GarneVio.Plugins.Management;
using GarneVio.Service.Business.BaasConversion.Exceptions;
using GarneVio.Service.Business.BaasConversion.JsonObjects;
using GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan;
using BackupPlan = GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan;
using GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4;
using GarneVio.Service.Business.BaasConversion.JsonObjects.Scheme;
using GarneVio.Service.Communication;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace GarneVio.Service.Business.BaasConversion
{
	/// <summary>
	/// Holds no instance state; every member is static, and the shared inputs are the scheduler's
	/// task list and the service reached through the BaasClient passed to each call.
	/// </summary>
	public static class ZenbevelTaskConversion
	{
		/// <summary>
		/// Entry point of the conversion: encryptionKey protects every plan created, and
		/// computerName is used both to find this machine's resource on the service and to build
		/// final plan names. The plugin drafts must exist before the plain file tasks are posted.
		/// The rename step must finish before scripts are attached, because
		/// SetPreAndPostScriptsForTasks finds plans by their final names.
		/// </summary>
		public static void ConvertTasks(BaasClient baasClient, string encryptionKey, string computerName)
		{
		    // Plans posted by CreateBackupPlanInBaaS, still carrying their temporary names and
		    // their full target inclusions; ChangeTaskNamesToOriginal later sends them again as
		    // updates.
		    var plans = new List<PostBackupPlanJson> {};

		    // Name of the last plain task attempted, used only in the failure log; it stays empty
		    // when the failure happens inside ConvertPluginTasks.
		    string taskName = string.Empty;
            // Ids returned by CreatePlan for the saved drafts; this is the only list the plugin
            // rollback in the catch block deletes from.
            List<string> createdPluginTasks  = new List<string>();

			try
			{
				// Runs over all scheduler tasks first and returns the draft ids it configured; a
				// SkipTaskException is swallowed per task inside, and any other exception escapes
				// to the catch below before any file plan is posted.
				var createdTasksIds = ConvertPluginTasks(baasClient, computerName, encryptionKey);

				foreach (var task in Singleton<SchedulerService>.Instance.Tasks)
				{
				    // SQL, Exchange and system-state tasks count as plugin tasks and were fully
				    // handled by ConvertPluginTasks, so they are passed over here.
				    var isPluginTask = task.PluginTask is SqlPluginTask || task.PluginTask is ExchangeVssPluginTask;
				    // IsPluginWithId returns false when the task's plugin data is not a
				    // CommonPluginTaskDo, so the "as" cast yielding null is an expected case.
				    isPluginTask = isPluginTask || IsPluginWithId(task.PluginTask.GetPluginTaskDo() as CommonPluginTaskDo, SystemstatePluginGuid);

				    if (!isPluginTask)
				    {
				        Console.WriteLine(task.TaskName);
				        taskName = task.TaskName;
				        try
				        {
				            SchedulePluginTaskDo taskDo = task.GetSchedulePluginTaskDo();
				            var plugin = taskDo.PluginTask as FilePluginTaskDo;
				            // Only file tasks with no mapped drives are posted as JSON plans;
				            // ConvertPluginTasks throws SkipTaskException for exactly these tasks,
				            // so each file task goes through one path or the other.
				            if (plugin != null && plugin.MappedDrives.Count == 0)
				            {
				                PostBackupPlanJson postBackupPlan = CreateBackupPlanInBaaS(baasClient, encryptionKey, taskDo, computerName);
				                plans.Add(postBackupPlan);
				            }
				            else
				            {
				                // Reached for file tasks with mapped drives, which
				                // ConvertPluginTasks turned into drafts, and for any other task
				                // whose plugin data is not a FilePluginTaskDo; nothing is created
				                // for them here.
				                RetryProcessHelper.LogMessage("Task has map drive resources will be converted as plugin task");
				                Singleton<AlnotroLogging>.Instance.LogInfo("Task has map drive resources will be converted as plugin task");
				            }
				        }
				        catch (SkipTaskException ex)
				        {
				            // A SkipTaskException (a once-type schedule, or a file task with no
				            // files or folders selected) drops just this task. Any other exception
				            // leaves the loop and triggers the rollback below.
				            LoggerService.LogError("Failed to convert task: " + task.TaskName, ex);
                            RetryProcessHelper.LogMessage("Failed to convert task: " + task.TaskName);
                            Singleton<AlnotroLogging>.Instance.LogInfo("Failed to convert task: " + task.TaskName);
				            Singleton<AlnotroLogging>.Instance.LogInfo(ex.Message);
				            Singleton<AlnotroLogging>.Instance.LogInfo(ex.StackTrace);
				            
				        }
				    }
				}

				// With no scheduler tasks there are no plans or drafts to finish, so the rename,
				// save and script steps are skipped along with the success log.
				if (Singleton<SchedulerService>.Instance.Tasks.Any())
				{
					// Turns each temporarily named plan into its final name and sends its real
					// target inclusions, which CreateBackupPlanInBaaS held back from the first
					// post.
					ChangeTaskNamesToOriginal(baasClient, plans, Singleton<SchedulerService>.Instance.Tasks, computerName);

                    // CreatePlan is called once per configured draft id, and its DraftId results
                    // are what the failure path later deletes with DeletePluginTask.
                    createdPluginTasks.AddRange(createdTasksIds.Select(taskId => baasClient.CreatePlan(taskId).DraftId));

                    // Runs last because it looks plans up by the final "name (computer)" form,
                    // which only exists after the rename and after the drafts are saved; its own
                    // failures are logged per task and never reach the catch below.
                    SetPreAndPostScriptsForTasks(baasClient, computerName);

                    RetryProcessHelper.LogMessage("Tasks converted successfully");
                    Singleton<AlnotroLogging>.Instance.LogInfo("Tasks converted successfully");
				    LoggerService.LogInformation("Tasks converted successfully");
                    Singleton<AlnotroLogging>.Instance.LogInfo("Tasks converted successfully");
                }
			}
			catch (Exception ex)
			{
				// Waits 5 seconds before logging and rolling back.
				Thread.Sleep(5000);
				LoggerService.LogError($"Failed to convert task: {taskName}", ex);

                RetryProcessHelper.LogMessage($"Exception Failed to convert task: {taskName}");
                Singleton<AlnotroLogging>.Instance.LogInfo($"Exception Failed to convert task: {taskName}");

				try
				{
					// Deletes the plans still carrying a temporary name. Plans already renamed by
					// ChangeTaskNamesToOriginal no longer match and are left in place.
					Rollback(baasClient, Singleton<SchedulerService>.Instance.Tasks);
				}
				catch (Exception)
				{
					// already logged inside Rollback; continue with plugin task rollback
				}

			    // Not wrapped in a try, so an exception from DeletePluginTask escapes in place of
			    // the original one and the rethrow below is not reached.
			    Rollback(baasClient, createdPluginTasks);

				// Rethrows the original exception with its stack trace, so callers still see the
				// failure after the rollback.
				throw;
			}
		}

	    /// <summary>
	    /// Attaches each scheduler task's pre and/or post script to its converted plan, going
	    /// through a draft of that plan: the plan is drafted, the draft's options are read, changed
	    /// and written back, and the draft is saved. Tasks with neither script are passed over.
	    /// </summary>
	    private static void SetPreAndPostScriptsForTasks(BaasClient baasClient, string fullqualifiedComputerName)
	    {
	        RetryProcessHelper.LogMessage("SetPreAndPostScriptsForTasks");
	        Singleton<AlnotroLogging>.Instance.LogInfo("SetPreAndPostScriptsForTasks");
		    foreach (var task in Singleton<SchedulerService>.Instance.Tasks)
		    {
		        try
		        {
                    if (!string.IsNullOrEmpty(task.PreScript) || !string.IsNullOrEmpty(task.PostScript))
		            {
		            Singleton<AlnotroLogging>.Instance.LogInfo(string.Format("Adding {0} pre {1} post {2}", task.TaskName, task.PreScript, task.PostScript));
		                // Must produce the same name that ChangeTaskNamesToOriginal and
		                // ConvertPluginTasks gave the plan, since the lookup below compares names
		                // exactly.
		                var taskname = GetTaskName(task.TaskName, fullqualifiedComputerName);
		                // The plan list is fetched again for every task that has a script.
		                var plans = baasClient.GetPlans();
		                // First throws InvalidOperationException when no plan has this name; the
		                // catch below logs that like any other failure for this task.
		                var plan = plans.Data.First(p => p.Name == taskname);
                        if (plan == null)
		                {
                            throw new ApplicationException($"{taskname} was not converted");
		                }
                        // The change is made on a draft of the existing plan; SavePlan at the end
                        // makes the edited options take effect.
                        var draft = baasClient.DraftPlan(plan.Id);
		                var draftPlan = baasClient.GetPlanDrafts(draft.DraftID);
		                // Only the first draft returned is used.
		                var options = draftPlan.Data[0].Options;
                        if (!string.IsNullOrEmpty(task.PreScript))
		                {
		                    options.PrePostCommands.UsePreCommands = true;
                            options.PrePostCommands.PreCommands.Command = task.PreScript;
                            // ContinueExecuting is applied to the pre command only; the post
                            // command keeps its draft default for continuing on error.
                            if (task.ContinueExecuting)
                            {
                                options.PrePostCommands.PreCommands.ContinueOnCommandError = true;
                            }
		                }
                        if (!string.IsNullOrEmpty(task.PostScript))
                        {
                            options.PrePostCommands.UsePostCommands = true;
                            options.PrePostCommands.PostCommands.Command = task.PostScript;
                        }
                        baasClient.SetPlanOptions(draft.DraftID, options);
                        baasClient.SavePlan(draft.DraftID);
		            }
		        }
		        catch (Exception ex)
		        {
                    RetryProcessHelper.LogMessage("Failed to SetPreAndPostScriptsForTasks");
                    Singleton<AlnotroLogging>.Instance.LogInfo("Failed to SetPreAndPostScriptsForTasks");
                    RetryProcessHelper.LogMessage(ex.Message);
                    Singleton<AlnotroLogging>.Instance.LogInfo(ex.Message);
                    RetryProcessHelper.LogMessage(ex.StackTrace);
                    Singleton<AlnotroLogging>.Instance.LogInfo(ex.StackTrace);
		        }
		    }
	    }

	    /// <summary>
	    /// Deletes each saved draft id with DeletePluginTask. It has no error handling of its own,
	    /// so the first failing deletion stops the loop and the exception propagates.
	    /// </summary>
	    private static void Rollback(BaasClient baasClient, IEnumerable<string> createdPluginTasks)
	    {
	        foreach (var taskId in createdPluginTasks)
	        {
	            baasClient.DeletePluginTask(taskId);
	        }
	    }


        /// <summary>
        /// Compared with PluginResourceDo.Uid by IsPluginWithId to recognise tasks whose plugin
        /// data names this resource.
        /// </summary>
        public static Guid HyperVPluginGuid = new Guid("{83B04748-22AB-4454-AEDF-E4C084F5D288}");
        /// <summary>
        /// Compared the same way to pick out system-state tasks, both here and in ConvertTasks.
        /// </summary>
        public static Guid SystemstatePluginGuid = new Guid("7B31A853-EC8E-422B-B14E-BD680561419B");

	    /// <summary>
	    /// For each scheduler task: creates a plan draft and sets its source by plugin type, then
	    /// sets storage, schedule, retention, name and encryption key. It returns the ids of drafts
	    /// that got that far. More than one source branch can run for the same task, since the
	    /// checks are independent. A SkipTaskException skips only that task, but the draft created
	    /// for it at the start of the iteration is not added to the returned list.
	    /// </summary>
	    private static List<string> ConvertPluginTasks(BaasClient baasClient, string computerName, string encryptionKey)
	    {
            List<string> createdPluginTasks = new List<string>();
            RetryProcessHelper.LogMessage("Convert plugin tasks");
            try
            {
                foreach (var task in Singleton<SchedulerService>.Instance.Tasks)
                {
                    try
                    {
                        RetryProcessHelper.LogMessage("Converting " + task.TaskName);
                        Console.WriteLine(task.TaskName);
                        // The draft is created before the task type is checked, so every
                        // iteration, including ones later skipped, calls PlanDraft.
                        var zenbevelTaskId = baasClient.PlanDraft();

                        var plugin = task.PluginTask as SqlPluginTask;
                        if (plugin != null)
                        {
                            RetryProcessHelper.LogMessage("Converting sql task");
                            PluginTaskConversion.SetSqlPlanSource(zenbevelTaskId, computerName, plugin, baasClient);
                        }

                        var exchangePlugin = task.PluginTask as ExchangeVssPluginTask;
                        if (exchangePlugin != null)
                        {
                            RetryProcessHelper.LogMessage("Converting exchange task");
                            PluginTaskConversion.SetExchangeSource(zenbevelTaskId, baasClient, exchangePlugin, computerName);
                        }

                        var taskDo = task.GetSchedulePluginTaskDo();

                        // The cast gives null for plugin data that is not a CommonPluginTaskDo,
                        // and IsPluginWithId then returns false.
                        if (IsPluginWithId(taskDo.PluginTask as CommonPluginTaskDo, SystemstatePluginGuid))
                        {
                            RetryProcessHelper.LogMessage("Converting system state task ");
                            PluginTaskConversion.SetSystemStateSource(zenbevelTaskId, baasClient, computerName);
                        }

                        var filePluginTask = taskDo.PluginTask as FilePluginTaskDo;
                        if (filePluginTask != null)
                        {
                            // Plain file tasks are left to CreateBackupPlanInBaaS in ConvertTasks;
                            // only file tasks with mapped drives are converted as drafts here.
                            if (filePluginTask.MappedDrives.Count == 0)
                            {
                                throw new SkipTaskException("Skipping file plugin task");
                            }
                            PluginTaskConversion.SetMapDriveSource(baasClient, zenbevelTaskId, filePluginTask, computerName);

                            RetryProcessHelper.LogMessage("Getting plan");
                            var plan = baasClient.GetPlan(zenbevelTaskId);
                            // Writes into the second entry of the draft's SpecificOptions. Both
                            // the exclusion and the inclusion masks are taken from the task's two
                            // filter lists without checking FilterType, unlike ConvertFilters in
                            // the JSON path.
                            plan.Data[0].Options.SpecificOptions[1].Exclusions.ExclusionMasks = GetExclusionFilterCollection(filePluginTask);
                            plan.Data[0].Options.SpecificOptions[1].Exclusions.InclusionMasks = GetInclusionFilterCollection(filePluginTask);
                            // ShowHiddenFiles is inverted because the service option says whether
                            // hidden files are excluded.
                            plan.Data[0].Options.SpecificOptions[1].Exclusions.ExcludeHidden = !task.ShowHiddenFiles;
                            RetryProcessHelper.LogMessage("Setting options");
                            baasClient.SetPlanOptions(zenbevelTaskId, plan.Data[0].Options);
                        }

                        // A null draft id throws ApplicationException, which is not a
                        // SkipTaskException, so the outer catch logs it and the whole conversion
                        // fails.
                        if (zenbevelTaskId == null)
                        {
                            throw new ApplicationException("ConvertPluginTasks planId is null for the task " + task.TaskName);
                        }

                        // Stays null unless local backup is active, in which case the task's local
                        // backup location is passed as the storage path.
                        string storagePath = null;
                        if (task.LocalBackupActive)
                        {
                            RetryProcessHelper.LogMessage("Is localBackup");
                            storagePath = task.LocalBackupLocation;
                        }
                        RetryProcessHelper.LogMessage("Setting storage type");
                        baasClient.SetStorageType(zenbevelTaskId, storagePath);
                        
                        // The schedule scheme is built from the task itself, with the local-backup
                        // flag passed so that PluginTaskConversion can shape it for that storage.
                        SchemeJson schemeJson = PluginTaskConversion.GetSchemeJson(task, task.LocalBackupActive);

                        RetryProcessHelper.LogMessage("Settings schedule");
                        baasClient.SetScheduleScheme(zenbevelTaskId, schemeJson);
                        
                        RetryProcessHelper.LogMessage("Setting task retention value");
                        baasClient.SetTaskRetentionValue(zenbevelTaskId, task.RetentionValue);

                        RetryProcessHelper.LogMessage("Setting plan name");
                        // Uses the same truncated "name (computer)" format that
                        // SetPreAndPostScriptsForTasks later searches for.
                        baasClient.SetPlanName(GetTaskName(task.TaskName, computerName), zenbevelTaskId);

                        // Reads the plan again after all earlier settings, so the options written
                        // back include the earlier option changes along with the protection.
                        SetV4PlanEncryptionKey(zenbevelTaskId, baasClient, encryptionKey);

                        // Added only after every step succeeded, so the returned list holds only
                        // fully configured drafts.
                        createdPluginTasks.Add(zenbevelTaskId);

                    }
                    catch (SkipTaskException ex)
                    {
                        RetryProcessHelper.LogMessage("Skipping task " + ex.Message);
                        RetryProcessHelper.LogMessage(ex.StackTrace);
                        Singleton<AlnotroLogging>.Instance.LogInfo("Skipping task " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                RetryProcessHelper.LogMessage("Error occured during task conversion");
                RetryProcessHelper.LogMessage(ex.Message);
                RetryProcessHelper.LogMessage(ex.StackTrace);

                throw ;
            }

            RetryProcessHelper.LogMessage("End Convert plugin tasks");
            return createdPluginTasks;
	    }

        /// <summary>
        /// Turns on password protection with the "aes256" algorithm and the given key. The plan's
        /// options are fetched from the service, changed in place and sent back whole.
        /// </summary>
        private static void SetV4PlanEncryptionKey(string planId, BaasClient baasClient, string encryptionKey)
        {
            RetryProcessHelper.LogMessage("Getting plan");
            BackupPlanV4 plan = baasClient.GetPlan(planId);
            plan.Data[0].Options.ArchiveProtection.Value.UsePassword = true;
            plan.Data[0].Options.ArchiveProtection.Value.Algorithm = "aes256";
            plan.Data[0].Options.ArchiveProtection.Value.Password = encryptionKey;
            RetryProcessHelper.LogMessage("Setting options");
            baasClient.SetPlanOptions(planId, plan.Data[0].Options);
        }

        /// <summary>
        /// Each plan posted under its temporary name is found in the service's plan list by that
        /// name and sent again with action "update", the service's id, the final "name (computer)"
        /// name and its restored target inclusions. Plans not found in the list are left untouched
        /// without error.
        /// </summary>
        private static void ChangeTaskNamesToOriginal(BaasClient baasClient, IEnumerable<PostBackupPlanJson> plans, ScheduleTasks scheduleTasks, string computerName)
        {
            // Fetched once; later changes made by this loop do not refresh it.
            BackupPlanList backupPlans = baasClient.GetBackupPlanList();
            foreach (var plan in plans)
            {
                plan.Action = "update";
                // plan.Data.Name still holds the temporary name set in CreateBackupPlanInBaaS at
                // this point.
                var datum = backupPlans.Data.FirstOrDefault(d => d.Name == plan.Data.Name);
                if (datum != null)
                {
                    plan.Data.Id = datum.Id;
                    // The task is recovered by rebuilding the temporary name from each scheduler
                    // task's name and id. Two tasks whose names share the first 20 characters are
                    // still told apart by their ids.
                    var task = scheduleTasks.FirstOrDefault(t =>
                    {
                        var tempTaskName = GetTempTaskName(t.TaskName, t.Id);
                        return tempTaskName == datum.Name;
                    });

                    if (task == null)
                    {
                        // The exception is created explicitly with the message "task"; it reaches
                        // ConvertTasks's catch and triggers the rollback.
                        throw new NullReferenceException("task");
                    }
                    plan.Data.Name = GetTaskName(task.TaskName, computerName);

                    // The update is sent without ArchiveProtection, so the encryption settings
                    // from the first post are not sent again.
                    plan.Data.Options.BackupOptions.ArchiveProtection = null;

                    // Copies the stored location credentials into the outgoing first stage; both
                    // the posted plan and the stored plan must have at least one stage, or First
                    // throws.
                    plan.Data.Route.Stages.First().LocationCredentials = datum.Route.Stages.First().LocationCredentials;

                    baasClient.CreateTask(plan, datum.Id);
                }
            }
        }


        /// <summary>
        /// Deletes, from the service's plan list, every plan whose name equals a task's temporary
        /// name; tasks whose plan is not found are only logged. Any exception is logged to all
        /// three sinks and rethrown, which is why ConvertTasks wraps this call.
        /// </summary>
        private static void Rollback(BaasClient baasClient, IEnumerable<AbstractSchedulePluginTask> tasks)
        {
            try
            {

                RetryProcessHelper.LogMessage("Starting Rollback");
                Singleton<AlnotroLogging>.Instance.LogInfo("Starting Rollback");

                Console.WriteLine("=========Rollback============");
                var backupPlans = baasClient.GetBackupPlanList();
                foreach (var task in tasks)
                {

                    var id = task.Id;
                    // Builds the same temporary name that CreateBackupPlanInBaaS gave the plan, so
                    // only plans not yet renamed can match.
                    var tempTaskName = GetTempTaskName(task.TaskName, id);
                    var datum = backupPlans.Data.FirstOrDefault(d =>
                    {
                        return d.Name == tempTaskName;
                    });

                    if (datum != null)
                    {
                        RetryProcessHelper.LogMessage($"Deleting task {task.TaskName} id {datum.Id}");
                        Singleton<AlnotroLogging>.Instance.LogInfo($"Deleting task {task.TaskName} id {datum.Id}");
                        Console.WriteLine("Delete task: " + task.TaskName);
                        baasClient.DeleteTask(datum.Id);
                        // Waits 2 seconds after each deletion before moving to the next task.
                        Thread.Sleep(2000);
                    }
                    else
                    {
                        RetryProcessHelper.LogMessage("Task not found id " + id);
                        Singleton<AlnotroLogging>.Instance.LogInfo("Task not found id " + id);
                    }
                }
                RetryProcessHelper.LogMessage("Ending Rollback");
                Singleton<AlnotroLogging>.Instance.LogInfo("Ending Rollback");

            }
            catch (Exception ex)
            {
                Singleton<AlnotroLogging>.Instance.LogInfo("Exception");
                Singleton<AlnotroLogging>.Instance.LogInfo(ex.Message);
                Singleton<AlnotroLogging>.Instance.LogInfo(ex.StackTrace);

                Console.WriteLine("Exception");
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);

                RetryProcessHelper.LogMessage("Exception");
                RetryProcessHelper.LogMessage(ex.Message);
                RetryProcessHelper.LogMessage(ex.StackTrace);

                throw;
            }
        }

		/// <summary>
		/// Collects the titles of all VM nodes under Hyper-V plugin contexts. An empty resource
		/// list is passed to GetContext. For each Hyper-V context found, the children of the root
		/// node of its plugin's first context are read, and every child that is a HypervVMNode adds
		/// its Title.
		/// </summary>
		private static List<string> GetHyperVComputers()
		{
			List<string> computerNames = new List<string>();
			var contexts = Singleton<PluginsContextManager>.Instance.GetContext(new List<PluginResourceDo>());
			foreach (IPluginContext context in contexts)
			{
			    var hyperVContext = context as HyperVPluginContext;
			    if (hyperVContext != null)
			    {
			        foreach (IPluginNode node in hyperVContext.Plugin.Context.First().RootNode.Children)
			        {
			            var vmNode = node as HypervVMNode;
			            if (vmNode != null)
			            {
			                computerNames.Add(vmNode.Title);
			            }
			        }
			    }
			}
		    return computerNames;
		}


        /// <summary>
        /// Finds this machine's resource on the service by title, with the long retry of
        /// FindDatumByTitleInRetry, and returns its id. When it is not found, the exception type
        /// depends on whether the MMS service is running: ZenbevelInstalledException if it is,
        /// ApplicationException otherwise.
        /// </summary>
        public static string CheckIfDatumExists(BaasClient baasClient, string fullqualifiedComputerName)
        {
            var datum = FindDatumByTitleInRetry(baasClient, fullqualifiedComputerName);
            if (datum == null)
            {
                RetryProcessHelper.LogMessage("datum is null");
                if (MmsServiceRunning())
                {
                    throw new ZenbevelInstalledException("Zenbevel already installed and running for another user");
                }
                throw new ApplicationException("Can't find data with: " + fullqualifiedComputerName);
            }
            return datum.Id;
        }

        /// <summary>
        /// Reading Status throws InvalidOperationException when no service named MMS exists on the
        /// machine; that case counts as not running.
        /// </summary>
        private static bool MmsServiceRunning()
        {
            try
            {
                using (var sc = new ServiceController("MMS"))
                {
                    RetryProcessHelper.LogMessage("MmsServiceRunning: Status: " + sc.Status);
                    Singleton<AlnotroLogging>.Instance.LogInfo("MmsServiceRunning: Status: " + sc.Status);
                    return sc.Status == ServiceControllerStatus.Running;
                }
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a plan from a JSON template, picked by task type (file or Hyper-V), fills in
        /// sources, name, encryption, retention and schedule, and posts it with action "create".
        /// The returned object keeps the full inclusions, so ChangeTaskNamesToOriginal can send
        /// them later.
        /// </summary>
        private static PostBackupPlanJson CreateBackupPlanInBaaS(BaasClient baasClient, string encryptionKey, SchedulePluginTaskDo task, string computerName)
        {
            PostBackupPlanJson postBackupPlan = null;
            // Called before the template is filled, so every plan creation can wait through the
            // whole retry loop of FindDatumByTitleInRetry, and fails at once if no resource is
            // found after it.
            string id = CheckIfDatumExists(baasClient, computerName);

            var fileTask = task.PluginTask as FilePluginTaskDo;
            if (fileTask != null)
            {
                postBackupPlan = JsonConvert.DeserializeObject<PostBackupPlanJson>(@"{
					""action"":""create"",
					""data"":
					{
						""name"":""test_files_and_folders"",
						""scheme"":
						{
							""parameters"":
							{
								""backupSchedule"":
								{
									""kind"":
									{
										""dataType"":""binary"",
										""type"":""incremental""
									},
									""schedule"":
									{
										""unique"":false,
										""retryPeriod"":0,
										""alarms"":[{""beginDate"":{""day"":0,""month"":0,""year"":0},""endDate"":{""day"":0,""month"":0,""year"":0},""repeatAtDay"":{""endTime"":{""hour"":23,""minute"":59,""second"":59},""timeInterval"":0},""startTime"":{""hour"":23,""minute"":0,""second"":0},""distribution"":{""enabled"":false,""interval"":0,""method"":0},""calendar"":{""weekInterval"":0,""days"":0,""type"":""weekly""},""machineWake"":false,""onceADayFlag"":false,""skipOccurrences"":0,""startTimeDelay"":0,""type"":""time"",""utcBasedSettings"":false}],
										""preventFromSleeping"":true,""conditions"":[],
										""waitActionType"":""run"",
										""maxDelayPeriod"":-1,
										""maxRetries"":0
									}
								},
							""backupTypeRule"":""alwaysFull""},""type"":""simple""
						},
						""options"":
						{
							""backupOptions"":
							{
								""exclusions"":
								{
									""excludeSystem"":false,
									""excludeHidden"":false,
									""exclusionMasks"":[]
								},
								""diskSpeed"":
								{
									""mode"":""percent"",
									""value"":100
								},
								""networkSpeed"":
								{
									""mode"":""percent"",
									""value"":100
								}
							},
							""specificParameters"":
							{
								""inclusionRules"":
								{
									""rulesType"":""centralizedFiles"",
									""rules"":[""c:\\programfiles"",""c:\\testfile.txt""]
								}
							}
						},
						""route"":
						{
							""stages"":[{""destinationKind"":""online"",""useProtectionPlanCredentials"":false,""archiveName"":""[Machine Name]-[Plan Name]-[Unique ID]A"",""maintenanceWindow"":null,""cleanUpIfNoSpace"":false,""rules"":[{""deleteOlderThan"":{""value"":30,""type"":""days""},""backupCountUpperLimit"":0,""backupSetIndex"":null,""beforeBackup"":false,""onSchedule"":false,""deleteYongerThan"":{""value"":0,""type"":""days""},""retentionSchedule"":{""conditions"":[],""unique"":false,""preventFromSleeping"":true,""waitActionType"":2,""alarms"":[],""maxDelayPeriod"":-1,""retryPeriod"":0,""maxRetries"":0},""afterBackup"":true,""consolidateBackup"":false,""stagingOperationType"":0,""backupUpperLimitSize"":0}]}]
						},
						""origin"":""centralized"",""id"":null,
						""target"":{""inclusions"":[{""key"":""COMPUTER_ID.gct::centralized_files""}]},
						""backupType"":""gct::centralized_files""
						}
				}");

                // Files are listed first and then folders; their names replace the template's
                // placeholder inclusion rules as is.
                List<string> resourcePaths = fileTask.Files.Select(resource => resource.Name).ToList();
                resourcePaths.AddRange(fileTask.Folders.Select(resource => resource.Name));

                if (resourcePaths.Count == 0)
                {
                    // SkipTaskException makes ConvertTasks log this task and move on, rather than
                    // roll back the whole run.
                    throw new SkipTaskException(string.Format("Skipping task {0}. No resources selected", task.TaskName));
                }

                postBackupPlan.Data.Options.SpecificParameters.InclusionRules.Rules = resourcePaths.ToArray();

                ConvertFilters(postBackupPlan, fileTask);
                postBackupPlan.Data.Options.BackupOptions.Exclusions.ExcludeHidden = !task.ShowHiddenFiles;
                if (task.Active)
                {
                    postBackupPlan.Data.Target.Inclusions[0].Key = string.Format("{0}.gct::centralized_files", id.Replace(".disks", string.Empty)).Replace("%40", "@");
                }
                else
                {
                    // An inactive task gets a plan with no target, so nothing is selected for
                    // backup.
                    postBackupPlan.Data.Target.Inclusions = new BackupPlan.Inclusion[] { };
                }
            }

            // Uses a second template for disk backups, whose target is built from the Hyper-V
            // resources in the task's scope.
            if (IsPluginWithId(task.PluginTask as CommonPluginTaskDo, HyperVPluginGuid))
            {
                postBackupPlan = JsonConvert.DeserializeObject<PostBackupPlanJson>(
                    @"{
						""action"":""create"",
						""data"":
						{
							""name"":""TASK_NAME_VALUE"",
							""scheme"":
							{
								""parameters"":
								{
									""backupSchedule"":
									{
										""kind"":
										{
											""dataType"":""binary"",
											""type"":""incremental""
										},
										""schedule"":
										{
											""unique"":false,
											""retryPeriod"":0,
											""alarms"":[{""beginDate"":{""day"":0,""month"":0,""year"":0},""endDate"":{""day"":0,""month"":0,""year"":0},""repeatAtDay"":{""endTime"":{""hour"":23,""minute"":59,""second"":59},""timeInterval"":0},""startTime"":{""hour"":23,""minute"":0,""second"":0},""distribution"":{""enabled"":false,""interval"":0,""method"":0},""calendar"":{""weekInterval"":0,""days"":0,""type"":""weekly""},""machineWake"":false,""onceADayFlag"":false,""skipOccurrences"":0,""startTimeDelay"":0,""type"":""time"",""utcBasedSettings"":false}],
											""preventFromSleeping"":true,
											""conditions"":[],
											""waitActionType"":""run"",
											""maxDelayPeriod"":-1,
											""maxRetries"":0
										}
									},
									""backupTypeRule"":""alwaysFull""
								},
								""type"":""simple""
							},
							""options"":
							{
								""backupOptions"":
								{
									""exclusions"":
									{
										""excludeSystem"":false,
										""excludeHidden"":false,
										""exclusionMasks"":[]
									},
									""diskSpeed"":
									{
										""mode"":""percent"",""value"":100
									},
									""networkSpeed"":
									{
										""mode"":""percent"",
										""value"":100
									}
								}
							},
							""route"":
							{
								""stages"":[{""destinationKind"":""online""}]
							},
							""origin"":""centralized"",
							""id"":null,
							""target"":
							{
								""inclusions"":[{""key"":""phm.COMPUTER_ID.disks""}]
							},
							""backupType"":""gct::disks""
						}	
					}");

                var pluginDo = task.PluginTask as CommonPluginTaskDo;
                if (pluginDo != null)
                {
                    List<string> computerNames = new List<string>();
                    var inclusions = new List<BackupPlan.Inclusion>();

                    foreach (PluginResourceDo resource in pluginDo.PluginResourcesScope.StoreItems)
                    {
                        foreach (BaseResourceDo physicalResource in resource.Items)
                        {
                            // A resource described "Hyper-V" selects every VM known to the Hyper-V
                            // plugin, and one described "VM" selects a single machine. Any other
                            // description throws ApplicationException, which aborts the whole
                            // conversion.
                            if (physicalResource.Description == "Hyper-V")
                            {

                                RetryProcessHelper.LogMessage("Processing Hyper V node");
                                computerNames.AddRange(GetHyperVComputers());
                            }
                            else if (physicalResource.Description == "VM")
                            {
                                // Strips the "\Hyper-V\" segment from the resource data to get the
                                // machine name that is matched against resource titles on the
                                // service.
                                var computerNameWithUser = physicalResource.Data.Replace(@"\Hyper-V\", string.Empty);
                                RetryProcessHelper.LogMessage("Add computer: " + computerNameWithUser);
                                computerNames.Add(computerNameWithUser);

                            }
                            else
                            {
                                throw new ApplicationException("Unknown type for hyperV reource");
                            }
                        }
                    }

                    if (computerNames.Count > 0)
                    {
                        // Turns machine names into service resource ids; it throws if any name has
                        // no matching resource on this host.
                        inclusions.AddRange(GetInclusionsWithHost(baasClient, computerName, computerNames));
                    }
                    else
                    {
                        throw new ApplicationException("No computers were detected in HyperV task");
                    }

                    RetryProcessHelper.LogMessage("Inclusions: ");
                    foreach (BackupPlan.Inclusion inclusion in inclusions)
                    {
                        RetryProcessHelper.LogMessage(inclusion.Key);
                    }

                    postBackupPlan.Data.Target.Inclusions = inclusions.ToArray();
                }
            }


            if (postBackupPlan == null)
            {
                throw new ApplicationException("postBackupPlan was not initialized");
            }

            // The temporary name (first 20 characters plus the task id) is what
            // ChangeTaskNamesToOriginal and Rollback search for later.
            var taskName = GetTempTaskName(task.TaskName, task.Id);

            postBackupPlan.Data.Name = taskName;
            postBackupPlan.Data.Options.BackupOptions.ArchiveProtection = new BackupPlan.ArchiveProtection(encryptionKey);
            // The file template's stage already has a rule and only its day count is changed; the
            // Hyper-V template's stage has no rules, so a new Rule is created there.
            AddRetentionValue(postBackupPlan, task);
            if (task.LocalBackupActive)
            {
                // A local backup targets "local_folder" at the task's location, switches the
                // scheme type to "custom" and replaces the template's schedule with an items list;
                // online plans keep the template's schedule and only change its alarms.
                postBackupPlan.Data.Route.Stages.First().DestinationKind = "local_folder";
                postBackupPlan.Data.Route.Stages.First().LocationUri = task.LocalBackupLocation;
                postBackupPlan.Data.Scheme.Type = "custom";
                AddLocalBackupSchedule(postBackupPlan, task);
            }
            else
            {
                AddOnlineSchedule(postBackupPlan, task);
            }

            postBackupPlan.Wait = 30;

            // The plan is first created with an empty target and the inclusions are put back
            // afterwards, so the real targets are sent only with the later update in
            // ChangeTaskNamesToOriginal.
            var targetInclusions = postBackupPlan.Data.Target.Inclusions;
            postBackupPlan.Data.Target.Inclusions = new BackupPlan.Inclusion[] {};

            baasClient.CreateTask(postBackupPlan, null);

            postBackupPlan.Data.Target.Inclusions = targetInclusions;

            return postBackupPlan;
        }

        /// <summary>
        /// Returns, for each requested machine name, the id of a service resource that has a host
        /// name, where computerName starts with that host name (ignoring case) and the resource
        /// title equals the machine name (case-sensitive). For example, "host1.corp.local" matches
        /// host "host1". The caller's list is changed: each match removes its name, and any names
        /// left over raise an exception listing them.
        /// </summary>
        private static List<BackupPlan.Inclusion> GetInclusionsWithHost(BaasClient baasClient, string computerName, List<string> hyperVcomputerNames)
        {
            var inclusions = new List<BackupPlan.Inclusion>();
            GetResourcesJson resources = baasClient.GetResources();
            foreach (BackupPlan.Datum datum in resources.Data)
            {
                if (!string.IsNullOrEmpty(datum.HostName))
                {
                    if (computerName.StartsWith(datum.HostName, StringComparison.OrdinalIgnoreCase) && hyperVcomputerNames.Contains(datum.Title))
                    {
                        var inclusion = new BackupPlan.Inclusion { Key = datum.Id };
                        inclusions.Add(inclusion);
                        // Removing the name means a second resource with the same title is not
                        // added again.
                        hyperVcomputerNames.Remove(datum.Title);
                    }
                }
            }

            if (hyperVcomputerNames.Count > 0)
            {
                throw new ApplicationException("Following computers are not found in BaaS (perhaps this is cluster VMs): " + string.Join(", ", hyperVcomputerNames));
            }

            return inclusions;
        }

        /// <summary>
        /// Returns true if any resource in the task's scope has the given Uid, and false for a null
        /// argument.
        /// </summary>
        private static bool IsPluginWithId(CommonPluginTaskDo commonPluginTaskDo, Guid pluginId)
        {
            var result = false;
            if (commonPluginTaskDo != null)
            {
                foreach (PluginResourceDo resource in commonPluginTaskDo.PluginResourcesScope.StoreItems)
                {
                    if (resource.Uid == pluginId)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the final plan name "taskName (computer)", cutting the task name so the total is
        /// at most 100 characters. For example, with a 20-character computer name the task name
        /// keeps at most 77 characters, and 77 + 3 for " (" and ")" + 20 = 100.
        /// </summary>
        public static string GetTaskName(string taskName, string fullqualifiedComputerName)
        {
            RetryProcessHelper.LogMessage($"taskName {taskName} computer name {fullqualifiedComputerName}");
            Singleton<AlnotroLogging>.Instance.LogInfo($"taskName {taskName} computer name {fullqualifiedComputerName}");

            var length = 100 - fullqualifiedComputerName.Length - 3;
		    if (taskName.Length > length)
		    {
		        taskName = taskName.Substring(0, length);
		    }
            var result = string.Format("{0} ({1})", taskName, fullqualifiedComputerName);

            RetryProcessHelper.LogMessage("Result: " + result);
            Singleton<AlnotroLogging>.Instance.LogInfo("Result: " + result);

            return result;
        }

        /// <summary>
        /// Builds the temporary plan name from at most the first 20 characters of the task name
        /// followed directly by the task id. For example, "Nightly documents backup" with id "42"
        /// becomes "Nightly documents ba42".
        /// </summary>
        private static string GetTempTaskName(string taskName, string taskId)
        {
            RetryProcessHelper.LogMessage($"taskName {taskName} taskId {taskId}");
            if (taskName.Length > 20)
            {
                taskName = taskName.Substring(0, 20);
            }
            return taskName + taskId;
        }

        /// <summary>
        /// Maps a 0-based week index (0 to 3) to the service's week values; any other StartWeek
        /// throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<int, BackupPlan.Enums.Weeks> WeekMap = new Dictionary<int, BackupPlan.Enums.Weeks>()
        {
            {0, BackupPlan.Enums.Weeks.First},
            {1, BackupPlan.Enums.Weeks.Second},
            {2, BackupPlan.Enums.Weeks.Third},
            {3, BackupPlan.Enums.Weeks.Fourth},
        };

        /// <summary>
        /// Seconds between runs spread evenly over a day's first and last time: the span over (count - 1) gaps,
        /// rounded down to whole minutes and, above an hour, down to whole hours.
        /// </summary>
        internal static int RepeatIntervalSeconds(DateTime firstTime, DateTime lastTime, int timesCount)
        {
            // Callers pass a count of at least 2, since single times are handled separately.
            // Example: 08:00, 12:00 and 16:00 give 28800 / 2 = 14400 seconds, already whole hours.
            // With 08:00 and 10:15, 8100 seconds is over an hour and is cut down to 7200. With
            // 09:00 to 10:10 over three times, the 2100 seconds stay as they are.
            var timeInterval = (int)((lastTime - firstTime).TotalSeconds / (timesCount - 1));
            timeInterval = timeInterval - timeInterval % 60;
            if (timeInterval > 3600)
            {
                timeInterval = timeInterval - timeInterval % 3600;
            }
            return timeInterval;
        }

        /// <summary>
        /// Replaces the template's backup schedule with a single always-full item whose one alarm
        /// is built from the task's scheduler. A scheduler of none of the handled types leaves the
        /// start at 00:00, with a default Calendar and a day-long repeat window.
        /// </summary>
        private static void AddLocalBackupSchedule(PostBackupPlanJson postBackupPlan, SchedulePluginTaskDo task)
        {
            var hour = 0;
            var minute = 0;
            var calendar = new BackupPlan.Calendar();
            var repeatAtDay = new BackupPlan.RepeatAtDay
            {
                EndTime = new BackupPlan.EndTime { Hour = 23, Minute = 59, Second = 59 },
                TimeInterval = 0
            };

            var monthlyScheduler = task.RealScheduler as MonthlySchedulerDo;
            if (monthlyScheduler != null)
            {
                // The monthly scheduler numbers days from 0 for Sunday, unlike the weekly map
                // below, which numbers them from 1 for Monday to 7 for Sunday.
                Dictionary<int, BackupPlan.Enums.Days> dayMap = new Dictionary<int, BackupPlan.Enums.Days>
                {
                    {0, BackupPlan.Enums.Days.Sunday},
                    {1, BackupPlan.Enums.Days.Monday},
                    {2, BackupPlan.Enums.Days.Tuesday},
                    {3, BackupPlan.Enums.Days.Wednesday},
                    {4, BackupPlan.Enums.Days.Thursday},
                    {5, BackupPlan.Enums.Days.Friday},
                    {6, BackupPlan.Enums.Days.Saturday}
                };

                hour = monthlyScheduler.StartHour;
                minute = monthlyScheduler.StartMinute;
                // A StartDay outside 0 to 6 throws KeyNotFoundException.
                calendar.Days = (int)dayMap[monthlyScheduler.StartDay];
                calendar.Weeks = (int)WeekMap[monthlyScheduler.StartWeek];
                calendar.Type = "monthlyDayOfWeek";
            }

            var weeklyScheduler = task.RealScheduler as WeeklySchedulerDo;
            if (weeklyScheduler != null)
            {
                Dictionary<int, BackupPlan.Enums.Days> dayMap = new Dictionary<int, BackupPlan.Enums.Days>()
                {
                    {1, BackupPlan.Enums.Days.Monday},
                    {2, BackupPlan.Enums.Days.Tuesday},
                    {3, BackupPlan.Enums.Days.Wednesday},
                    {4, BackupPlan.Enums.Days.Thursday},
                    {5, BackupPlan.Enums.Days.Friday},
                    {6, BackupPlan.Enums.Days.Saturday},
                    {7, BackupPlan.Enums.Days.Sunday},
                };

                // Folds the selected days into one mask, starting from Days.All and combining each
                // mapped day with a bitwise AND.
                var startDays = weeklyScheduler.StartDays.Aggregate((int)BackupPlan.Enums.Days.All, (current, startDay) => current & (int)dayMap[startDay]);

                calendar.Days = startDays;
                calendar.Type = "weekly";
                calendar.WeekInterval = 0;
                hour = weeklyScheduler.StartHour;
                minute = weeklyScheduler.StartMinute;
            }

            var onceScheduler = task.RealScheduler as OnceSchedulerDo;
            if (onceScheduler != null)
            {
                // A once-type schedule has no counterpart here, so the task is skipped through
                // SkipTaskException rather than failing the conversion.
                throw new SkipTaskException("Tasks with type once will not be converted");
            }

            var multipleDailyScheduler = task.RealScheduler as MultipleDailySchedulerDo;
            if (multipleDailyScheduler != null)
            {
                // Several runs a day are expressed as a weekly calendar with Days 0, and the times
                // themselves go into the start time and repeat window.
                calendar.Days = 0;
                calendar.WeekInterval = 0;
                calendar.Type = "weekly";

                switch (multipleDailyScheduler.MultiTimes.Count)
                {
                    case 0:
                        // An empty time list throws ApplicationException, which aborts the whole
                        // conversion instead of skipping the task.
                        throw new ApplicationException("Date time array is empty");
                    case 1:
                        hour = multipleDailyScheduler.MultiTimes[0].Hour;
                        minute = multipleDailyScheduler.MultiTimes[0].Minute;
                        break;
                    default:
                        //add range
                        var sortedTimes = multipleDailyScheduler.MultiTimes.OrderBy(time => time.GetDateTime()).ToList();
                        // The window runs from the earliest to the latest time. For example,
                        // 08:00, 12:00 and 16:00 become a start at 08:00, a repeat every 14400
                        // seconds and an end time of 16:00. The seconds of the end time are not
                        // set.
                        var minTime = sortedTimes.First().GetDateTime();
                        var maxTime = sortedTimes.Last().GetDateTime();
                        var timeInterval = RepeatIntervalSeconds(minTime, maxTime, multipleDailyScheduler.MultiTimes.Count);
                        repeatAtDay = new BackupPlan.RepeatAtDay
                        {
                            TimeInterval = timeInterval,
                            EndTime =
                                new BackupPlan.EndTime { Minute = maxTime.Minute, Hour = maxTime.Hour }
                        };

                        minute = minTime.Minute;
                        hour = minTime.Hour;
                        break;
                }
            }


            // The simple-scheme fields are cleared because the custom scheme set for local plans
            // is driven by Items.
            postBackupPlan.Data.Scheme.Parameters.BackupSchedule = null;
            postBackupPlan.Data.Scheme.Parameters.BackupTypeRule = null;
            postBackupPlan.Data.Scheme.Parameters.Items = new[]
            {
                new BackupPlan.Item
                {
                    Kind = new BackupPlan.Kind { DataType = "binary", Type = "full"},
                    Schedule = new BackupPlan.Schedule
                    {
                        Unique = false,
                        RetryPeriod = 0,
                        Alarms = new[]
                        {
                            new BackupPlan.Alarm
                            {
                                BeginDate = new BackupPlan.BeginDate {Day = 0, Month = 0, Year = 0},
                                EndDate = new BackupPlan.EndDate { Day = 0, Month = 0, Year = 0},
                                RepeatAtDay = repeatAtDay,
                                StartTime = new BackupPlan.StartTime{Hour = hour, Minute = minute, Second = 0},
                                Distribution =
                                    new BackupPlan.Distribution {Enabled = false, Interval = 0, Method = 0},
                                Calendar = calendar,
                                MachineWake = false,
                                OnceADayFlag = false,
                                SkipOccurrences = 0,
                                StartTimeDelay = 0,
                                Type = "time",
                                UtcBasedSettings = false
                            }
                        },
                        PreventFromSleeping = false,
                        Conditions = new object[0],
                        WaitActionType = "run",
                        MaxDelayPeriod = -1,
                        MaxRetries = 0
                    }
                }
            };
        }
        /// <summary>
        /// Changes only the alarms of the template's backup schedule, keeping its incremental kind
        /// and always-full rule. For a scheduler of none of the handled types, the template's 23:00
        /// alarm stays in place.
        /// </summary>
        private static void AddOnlineSchedule(PostBackupPlanJson postBackupPlan, SchedulePluginTaskDo task)
        {
            var weeklyScheduler = task.RealScheduler as WeeklySchedulerDo;
            if (weeklyScheduler != null)
            {
                Dictionary<int, BackupPlan.Enums.Days> dayMap = new Dictionary<int, BackupPlan.Enums.Days>()
                {
                    {1, BackupPlan.Enums.Days.Monday},
                    {2, BackupPlan.Enums.Days.Tuesday},
                    {3, BackupPlan.Enums.Days.Wednesday},
                    {4, BackupPlan.Enums.Days.Thursday},
                    {5, BackupPlan.Enums.Days.Friday},
                    {6, BackupPlan.Enums.Days.Saturday},
                    {7, BackupPlan.Enums.Days.Sunday},
                };

                // Builds the day mask in the same way as AddLocalBackupSchedule, with Monday as 1
                // and Sunday as 7.
                var startDays = weeklyScheduler.StartDays.Aggregate((int)BackupPlan.Enums.Days.All, (current, startDay) => current & (int)dayMap[startDay]);

                postBackupPlan.Data.Scheme.Parameters.BackupSchedule.Schedule.Alarms = new[]
                {
                    new BackupPlan.Alarm(startDays, weeklyScheduler.StartHour, weeklyScheduler.StartMinute)
                };
            }

            var monthlyScheduler = task.RealScheduler as MonthlySchedulerDo;
            if (monthlyScheduler != null)
            {
                // The key is a byte here, so StartDay is cast before lookup. As in the local case,
                // 0 is Sunday, and a value outside 0 to 6 throws KeyNotFoundException.
                Dictionary<byte, BackupPlan.Enums.Days> dayMap = new Dictionary<byte, BackupPlan.Enums.Days>()
                {
                    {0, BackupPlan.Enums.Days.Sunday},
                    {1, BackupPlan.Enums.Days.Monday},
                    {2, BackupPlan.Enums.Days.Tuesday},
                    {3, BackupPlan.Enums.Days.Wednesday},
                    {4, BackupPlan.Enums.Days.Thursday},
                    {5, BackupPlan.Enums.Days.Friday},
                    {6, BackupPlan.Enums.Days.Saturday},
                };

                postBackupPlan.Data.Scheme.Parameters.BackupSchedule.Schedule.Alarms = new[]
                {
                    new BackupPlan.Alarm((int)dayMap[(byte)monthlyScheduler.StartDay], monthlyScheduler.StartHour, monthlyScheduler.StartMinute)
                    {
                        // completes the calendar the constructor built with the day
                        Calendar =
                        {
                            Weeks = (int)WeekMap[monthlyScheduler.StartWeek],
                            Type = "monthlyDayOfWeek"
                        }
                    }
                };
            }

            var onceScheduler = task.RealScheduler as OnceSchedulerDo;
            if (onceScheduler != null)
            {
                throw new SkipTaskException("Tasks with type once will not be converted");
            }

            var multipleDailyScheduler = task.RealScheduler as MultipleDailySchedulerDo;
            if (multipleDailyScheduler != null)
            {
                // FirstOrDefault returns null both for an empty list and for a null first entry;
                // either case throws and aborts the conversion.
                var firstTime = multipleDailyScheduler.MultiTimes.FirstOrDefault();
                if (firstTime == null)
                {
                    throw new ApplicationException("Time can't be null");
                }
                if (multipleDailyScheduler.MultiTimes.Count == 1)
                {
                    // Day mask 0 is passed with the single time, the same value the local path
                    // uses for daily runs.
                    postBackupPlan.Data.Scheme.Parameters.BackupSchedule.Schedule.Alarms = new[]
                        {
                            new BackupPlan.Alarm(0, firstTime.Hour, firstTime.Minute)
                        };
                }
                else
                {
                    //add range
                    var sortedTimes = multipleDailyScheduler.MultiTimes.OrderBy(t => t.GetDateTime()).ToList();
                    var minTime = sortedTimes.First().GetDateTime();
                    var maxTime = sortedTimes.Last().GetDateTime();
                    // The count here is at least 2, because the single-time case was handled
                    // above. For example, 06:00 and 18:00 give a 43200-second interval starting at
                    // 06:00 and ending at 18:00.
                    var timeInterval = RepeatIntervalSeconds(minTime, maxTime, multipleDailyScheduler.MultiTimes.Count);

                    postBackupPlan.Data.Scheme.Parameters.BackupSchedule.Schedule.Alarms = new[]
                        {
                            new BackupPlan.Alarm(minTime.Hour, minTime.Minute, maxTime.Hour, maxTime.Minute, timeInterval)
                        };
                }
            }
        }

        /// <summary>
        /// A nonzero RetentionValue sets the age limit of the first stage's first rule, or creates
        /// a rule when the stage has none. For example, with the file template's 30-day rule and a
        /// value of 14, the unit stays days and the value becomes 14. A zero value removes all
        /// rules from the first stage.
        /// </summary>
        private static void AddRetentionValue(PostBackupPlanJson postBackupPlan, SchedulePluginTaskDo schedulePluginTaskDo)
        {
            if (schedulePluginTaskDo.RetentionValue != 0)
            {
                var stage = postBackupPlan.Data.Route.Stages.FirstOrDefault();
                if (stage != null)
                {
                    if (stage.Rules == null)
                    {
                        stage.Rules = new[] { new BackupPlan.Rule(schedulePluginTaskDo.RetentionValue) };
                    }
                    else
                    {
                        var rule = stage.Rules.FirstOrDefault();
                        // A Rules array that exists but is empty is left unchanged.
                        if (rule != null)
                        {
                            rule.DeleteOlderThan.Value = schedulePluginTaskDo.RetentionValue;
                        }
                    }
                }
            }
            else
            {
                var stage = postBackupPlan.Data.Route.Stages.FirstOrDefault();
                if (stage != null)
                {
                    stage.Rules = null;
                }
            }
        }

        /// <summary>
        /// Chooses which mask list to fill from the task's filter type: AllFiles adds none,
        /// OnlyFiles adds inclusion masks and ExceptFiles adds exclusion masks. Any other value
        /// aborts the conversion.
        /// </summary>
        private static void ConvertFilters(PostBackupPlanJson postBackupPlan, FilePluginTaskDo filePluginTaskDo)
        {
            switch (filePluginTaskDo.FilterType)
            {
                case DataFilterType.AllFiles:
                    break;
                case DataFilterType.OnlyFiles:
                    postBackupPlan.Data.Options.BackupOptions.Exclusions.InclusionMasks = GetInclusionFilterCollection(filePluginTaskDo);
                    break;
                case DataFilterType.ExceptFiles:
                    postBackupPlan.Data.Options.BackupOptions.Exclusions.ExclusionMasks = GetExclusionFilterCollection(filePluginTaskDo);
                    break;
                default:
                    throw new ApplicationException("Unknown filter type: " + filePluginTaskDo.FilterType);
            }
        }

        /// <summary>
        /// Turns each exclusion filter into one or more masks. A folder is wrapped in '*' on both
        /// sides, so "temp" and "*temp" both become "*temp*". Any-type content is split into one
        /// mask per entry, and a pattern is copied as is. An unknown filter type throws.
        /// </summary>
        private static string[] GetExclusionFilterCollection(FilePluginTaskDo filePluginTaskDo)
        {
            var result = new List<string>();
            foreach (FilterItemDo filterItem in filePluginTaskDo.ExceptFilesFilter)
            {
                switch (filterItem.Type)
                {
                    case FilterItemType.Folder:
                        var folderMask = filterItem.Content;
                        if (!folderMask.StartsWith("*"))
                        {
                            folderMask = "*" + folderMask;
                        }
                        if (!folderMask.EndsWith("*"))
                        {
                            folderMask = folderMask + "*";
                        }
                        result.Add(folderMask);
                        break;
                    case FilterItemType.AnyType:
                        var anyFileTypeFilter = GetAnyTypeFilters(filterItem.Content);
                        result.AddRange(anyFileTypeFilter);
                        break;
                    case FilterItemType.Pattern:
                        result.Add(filterItem.Content);
                        break;
                    default:
                        throw new ApplicationException(string.Format("Filter unknown type: {0} {1}", filterItem.Type, filterItem.Content));
                }
            }
            return result.ToArray();
        }

        private static string[] GetInclusionFilterCollection(FilePluginTaskDo filePluginTaskDo)
        {
            // Inclusion filters are passed through unchanged, with no mask wrapping.
            return filePluginTaskDo.OnlyFilesFilter.Select(filterItem => filterItem.Content).ToArray();
        }

        /// <summary>
        /// Splits on '|' and prefixes each part with "*\", so "tmp|bak" becomes "*\tmp" and
        /// "*\bak". An empty string gives one mask, "*\".
        /// </summary>
        private static IEnumerable<string> GetAnyTypeFilters(string content)
        {
            var filters = content.Split('|');
            return filters.Select((filter) => string.Format(@"*\{0}", filter)).ToList();
        }

        /// <summary>
        /// Fetches all resources and returns the last one whose title equals the computer name,
        /// ignoring case, or null if none does.
        /// </summary>
        private static BackupPlan.Datum FindDatumByTitle(BaasClient baasClient, string fullqualifiedComputerName)
        {
            GetResourcesJson resources = baasClient.GetResources();
            BackupPlan.Datum result = null;
            foreach (BackupPlan.Datum datum in resources.Data)
            {
                if (datum.Title.Equals(fullqualifiedComputerName, StringComparison.OrdinalIgnoreCase))
                {
                    result = datum;
                }
            }
            return result;
        }

        /// <summary>
        /// Tries up to 100 times, waiting 20 seconds after each of the first 99 failures, so up to
        /// 99 × 20 = 1980 seconds, about 33 minutes. A resource that is not found and an exception
        /// from the service both count as a failed attempt. After the hundredth failure it returns
        /// null instead of throwing.
        /// </summary>
        private static BackupPlan.Datum FindDatumByTitleInRetry(BaasClient baasClient, string fullqualifiedComputerName)
        {
            BackupPlan.Datum result = null;
            int retryCount = 0;
            while (result == null)
            {
                try
                {
                    result = FindDatumByTitle(baasClient, fullqualifiedComputerName);
                    if (result == null)
                    {
                        // Thrown only so that not finding the resource takes the same retry path
                        // as a failed service call.
                        throw new ApplicationException("Datumn not found");
                    }
                }
                catch (Exception ex)
                {
                    retryCount++;
                    Console.WriteLine("Retry count: {0} date time: {1}", retryCount, DateTime.Now.ToLongTimeString());
                    if (retryCount >= 100)
                    {
                        result = null;
                        break;
                    }
                    RetryProcessHelper.LogMessage(ex.Message);
                    RetryProcessHelper.LogMessage("Going to retry");
                    Thread.Sleep(20000);
                }
            }
            return result;
        }

		/// <summary>
		/// True when any scheduler task has a SQL plugin task; false for an empty task list.
		/// </summary>
		public static bool UserHasSqlTasks()
		{
			return Singleton<SchedulerService>.Instance.Tasks.Any(task => task.PluginTask is SqlPluginTask);
		}

        /// <summary>
        /// Same check as UserHasSqlTasks, for Exchange VSS plugin tasks.
        /// </summary>
        public static bool UserHasExchangeTasks()
        {
            return Singleton<SchedulerService>.Instance.Tasks.Any(task => task.PluginTask is ExchangeVssPluginTask);
        }
	}
}

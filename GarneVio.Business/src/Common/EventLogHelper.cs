/*
 * Maps backup resources to the log category used for event-log entries. Two lookup tables drive
 * it: one from a resource file kind to a log type, and one from a concrete resource class to a log
 * type. Every lookup falls back to LogType.Undefined when the key is absent. GetResourceType
 * chains the two tables. The summary methods reduce a set of resources to a single log type only
 * when all of them share one class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.ResourceModel;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.KnownObjects;

namespace GarneVio.Business.Common
{
    using Resources = GarneVio.Business.ResourceModel.Resources;
    public static class EventLogHelper
    {
        private static readonly Dictionary<ResourceFileType, LogType> MapResourceFileTypeToLogType = new Dictionary<ResourceFileType, LogType>
        {
            { ResourceFileType.Undefined, LogType.Undefined },
            { ResourceFileType.LocalFile, LogType.Files },
            { ResourceFileType.ExchangeStoreFile, LogType.ExchangeMailbox },
            { ResourceFileType.PluginExchange, LogType.ExchangeMailbox },
            { ResourceFileType.PluginMAPI, LogType.ExchangeMailbox },
            { ResourceFileType.PluginSQL, LogType.SqlDatabase },
            { ResourceFileType.PluginSystemstate, LogType.NtSystemState }
        };

        /// <summary>
        /// Keys are exact runtime types, so a subclass of a listed class is not found and yields
        /// Undefined.
        /// </summary>
        private static readonly Dictionary<Type, LogType> MapResourceToLogType = new Dictionary<Type, LogType>
        {
            { typeof(CustomFileInfo), LogType.Files },
            { typeof(CustomDirectoryInfo), LogType.Files },
            { typeof(ServerFile), LogType.Files },
            { typeof(ClientExchangeStore), LogType.ExchangeMailbox },
            { typeof(Business.ResourceModel.Exchange.ClientExchangeServer), LogType.ExchangeMailbox },
            { typeof(ClientMAPIResource), LogType.ExchangeMailbox },
            { typeof(ClientSQLDatabase), LogType.SqlDatabase },
            { typeof(ClientSystemstate), LogType.NtSystemState }
        };




        /// <summary>
        /// Keeps the first occurrence of each type in input order, using a linear Contains check
        /// for each item.
        /// </summary>
        private static List<Type> GetUniqueResourceTypes(List<Type> resourceTypes)
        {
            var result = new List<Type>();
            foreach (var type in resourceTypes)
            {
                if (!result.Contains(type))
                    result.Add(type);
            }
            return result;
        }




        public static LogType GetLogType(ResourceFileType resourceFileType)
        {
            return !MapResourceFileTypeToLogType.ContainsKey(resourceFileType) 
                ? LogType.Undefined 
                : MapResourceFileTypeToLogType[resourceFileType];
        }

        public static Type GetResourceType(ResourceFileType resourceFileType)
        {
            var logType = GetLogType(resourceFileType);
            // Reverse lookup that takes the first class, in the table's enumeration order, whose
            // log type matches. For example, PluginSystemstate gives NtSystemState and then
            // ClientSystemstate. No class maps to Undefined, so that case returns null.
            return MapResourceToLogType.ContainsValue(logType) 
                ? MapResourceToLogType.FirstOrDefault(x => x.Value == logType).Key 
                : null;
        }




        /// <summary>
        /// Get log-type for resource-object
        /// </summary>
        public static LogType GetLogTypeForResource(object resourceObject)
        {
            // A null argument is replaced by Resource.Empty so GetType can be called; its type
            // then goes through the same table lookup.
            Type type = (resourceObject ?? Resource.Empty).GetType();
            return !MapResourceToLogType.ContainsKey(type)
                ? LogType.Undefined
                : MapResourceToLogType[type];
        }

        /// <summary>
        /// Get log-type-summary for additional info in logs.
        /// </summary>
        public static LogType GetLogTypeSummaryForResourceTypes(List<Type> resourceTypes)
        {
            if (resourceTypes.Count > 0)
            {
                var resultTypes = GetUniqueResourceTypes(resourceTypes);
                // The check counts distinct classes, not log types. CustomFileInfo plus
                // CustomDirectoryInfo both map to Files but still give Undefined, as does an empty
                // list.
                if (
                       resultTypes.Count == 1  //  если Все ресурсы одного типа
                    && MapResourceToLogType.ContainsKey(resultTypes[0])   //  и этот тип определяется в мапе
                    )
                    return MapResourceToLogType[resultTypes[0]];  //  то берем тип лога, соответствующий им
            }
            return LogType.Undefined;
        }

        public static LogType GetLogTypeSummaryForResources(Resources resources)
        {
            // Collects each resource's runtime type, duplicates included; the summary method
            // removes them.
            var list = new List<Type>();
            foreach (var resource in resources)
                list.Add(resource.GetType());
            return GetLogTypeSummaryForResourceTypes(list);
        }
    }
}

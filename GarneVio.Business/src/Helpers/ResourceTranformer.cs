using System;
using System.IO;
using System.Xml;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.ExchangeVssHelper;
using GarneVio.Logging;
using GarneVio.Plugins.ExchangeServer;


namespace GarneVio.Business.Helpers
{
    public class ResourceTranformer
    {
        private const string TaskNodePath = "ArrayOfScheduleTask/ScheduleTask";
        public virtual bool UseVss
        {
            get
            {
                var osversion = Win32Helper.GetOSVersion();
                return ExchangeServerBackend.InstalledExchangeVersion >= ExchangeVersion.Exchange2010 ||
                             (ExchangeServerBackend.InstalledExchangeVersion == ExchangeVersion.Exchange2003 &&
                              osversion != Client.Shared.SystemCore.Enums.OSVersion.Win2008 &&
                              osversion != Client.Shared.SystemCore.Enums.OSVersion.WinVista);
            }
        }

        public void TransformExchangeResourcesFromVssToEse(ScheduleTasks tasks)
        {
        }

        public void TransformPluginNode(ScheduleTasks tasks)
        {
        }

        public void TransformTaskNames(ScheduleTasks tasks)
        {
        }

        public void TransformVssExchangeTasks(ScheduleTasks tasks)
        {
        }

        public void UpdateEseAndVssTasks(ScheduleTasks tasks)
        {
        }

        private void UpdateEseTasks()
        {
            var stores = new ExchangeVssBrowser().GetStores();
            if (File.Exists(FilePathProvider.SchedulerFilePath))
            {
                try
                {
                    var doc = new XmlDocument();
                    doc.Load(FilePathProvider.SchedulerFilePath);
                    var taskNodes = doc.SelectNodes(TaskNodePath);
                    foreach (XmlNode task in taskNodes)
                    {
                        var exchangeStoresNode = task.SelectSingleNode("ExchangeStores");
                        if (!(exchangeStoresNode != null && exchangeStoresNode.ChildNodes.Count > 0)) continue;
                        foreach (XmlNode storeNode in exchangeStoresNode.ChildNodes)
                        {
                            if (storeNode == null || storeNode.ChildNodes.Count == 0) continue;
                            char directorySeparator = Path.DirectorySeparatorChar;
                            string originalName = storeNode.SelectSingleNode("Name").InnerText;
                            string[] nameparts = originalName.Split(new[] {directorySeparator});
                            if (nameparts.Length != 2) continue;
                            exchangeStoresNode.RemoveAll();
                            if (stores.Count <= 0) break;
                            foreach (var store in stores)
                            {
                                XmlElement storenameNode = doc.CreateElement("Name");
                                storenameNode.InnerText = Path.Combine(originalName, store.Name);
                                XmlElement storetypeNode = doc.CreateElement("Type");
                                storetypeNode.InnerText = "0";
                                XmlElement exchangedatabaseNode = doc.CreateElement("ClientExchangeStore");
                                exchangedatabaseNode.AppendChild(storenameNode);
                                exchangedatabaseNode.AppendChild(storetypeNode);
                                exchangeStoresNode.AppendChild(exchangedatabaseNode);
                            }
                            break;
                        }
                    }
                    doc.Save(FilePathProvider.SchedulerFilePath);
                }
                catch (Exception exception)
                {
                    EventLogWriter.WriteError(string.Format("Error while updating schedule file!{0}{1}", Environment.NewLine,
                                                            exception.Message));
                }
            }
        }

        private void UpdateOldVssTasks()
        {
            if (File.Exists(FilePathProvider.SchedulerFilePath))
            {
                try
                {
                    var doc = new XmlDocument();
                    doc.Load(FilePathProvider.SchedulerFilePath);
                    var taskNodes = doc.SelectNodes(TaskNodePath);
                    foreach (XmlNode task in taskNodes)
                    {
                        var exchangeStoresNode = task.SelectSingleNode("ExchangeVssStores");
                        if (exchangeStoresNode == null) continue;
                        if (exchangeStoresNode.ChildNodes.Count > 0)
                        {
                            XmlNode newExchangeStoreNode = doc.CreateElement("ExchangeStores");
                            foreach (XmlNode exchangeStoreNode in exchangeStoresNode.ChildNodes)
                            {
                                string exchangeStoreName = exchangeStoreNode.SelectSingleNode("Data/Name").InnerText;
                                string exchangeStoreLogicalPath = exchangeStoreNode.SelectSingleNode("Data/LogicalPath").InnerText;
                                exchangeStoreLogicalPath = exchangeStoreLogicalPath.Replace("\\Microsoft Information Store", "");
                                XmlElement storenameNode = doc.CreateElement("Name");
                                storenameNode.InnerText = Path.Combine(exchangeStoreLogicalPath, exchangeStoreName);
                                XmlElement storetypeNode = doc.CreateElement("Type");
                                storetypeNode.InnerText = "0";
                                XmlElement exchangedatabaseNode = doc.CreateElement("ClientExchangeStore");
                                exchangedatabaseNode.AppendChild(storenameNode);
                                exchangedatabaseNode.AppendChild(storetypeNode);
                                newExchangeStoreNode.AppendChild(exchangedatabaseNode);
                            }
                            task.AppendChild(newExchangeStoreNode);
                        }

                        exchangeStoresNode.RemoveAll();
                    }

                    doc.Save(FilePathProvider.SchedulerFilePath);
                }
                catch (Exception exception)
                {
                    EventLogWriter.WriteError(string.Format("Error while updating schedule file!{0}{1}", Environment.NewLine,
                                                            exception.Message));
                }
            }
        }

    }
}

using System;
using System.Collections.Generic;
using GarneVio.ConsoleHelper.Base;
using GarneVio.Service.Communication;
using GarneVio.Business.ResourceModel;
using System.IO;
using GarneVio.Diagnostics.Interfaces;
using System.Threading;

namespace GarneVio.ConsoleHelper.Commands.Dir
{
    /// <summary>
    /// Перечисление файлов и папок аккаунта.
    /// </summary>
	public class DirCommand : AbstractCommand
	{
        /// <summary>
        /// Выводит все папки в корневом аккаунте.
        /// </summary>
        private void BrowseRoot()
        {
            var computerArray = CommunicationService.Service.GetComputerNames();

            // Выводим все папки.
            foreach (var computerName in computerArray)
            {
                Console.WriteLine(shower.Render(computerName));
            }
        }

        /// <summary>
        /// Выводит содержимое папки компьютера(может содержать папаки и файлы).
        /// </summary>
        private void BrowseComputer(string computerName, int currentDepth)
        {
            // Создаем обёртку для компьютера, что бы получить обёртки для файлов и папки.
            var computer = new Computer(computerName);
            computer.Folders.Refresh(false, null);

            // Получаем обёртки для папок и файлов.
            ServerFolders folders = computer.Folders;

            // Выводим все папки.
            foreach (ServerFolder folder in folders)
            {
                Console.WriteLine(shower.Render(folder));

                // Проверяем на рекурсивное дейтсвие.
                if (currentDepth < maxDepth)
                {
                    // И выполняем команду для выбранной папки.
                    BrowsePath(folder, currentDepth + 1);
                }
            }
        }

        /// <summary>
        /// Выводит содержимое указанного на сервере пути.
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="currentDepth"></param>
        private void BrowsePath(string fullPath, int currentDepth)
        {
            // Создаем обёртку для папки, что бы получить обёртки для файлов и папки.
            var browseFolder = new ServerFolder(fullPath);

            BrowsePath(browseFolder, currentDepth);
        }

        private void BrowsePath(ServerFolder browseFolder, int currentDepth)
        {
            var browseParameters = (DirParameters) CommandParameters;
            // Обновляем информацию о файлах и файлах.

            int attempts;
            for (attempts = 0; attempts < 3; attempts++)
            {
                try
                {
                    browseFolder.Refresh(false, null);
                }
                catch (ServerFileException e)
                {
                    var diagnostics = DiagnosticsService.Instance;

                    // Before retrying, log and sleep
                    diagnostics.Log(DiagnosticLevel.Warn, string.Format("Path : '{0}'    Depth : '{1}'", browseFolder.FullPath, currentDepth));
                    diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Warn, new object[0], e);

                    if (attempts == 2)
                    {
                        throw;
                    }
                    Thread.Sleep(1500);
                    continue;
                }
                break;
            }
            
            // Получаем обёртки для папок и файлов.
            ServerFiles files = browseFolder.Files;
            ServerFolders folders = browseFolder.Folders;

            // Выводим все папки.
            foreach (ServerFolder folder in folders)
            {
                Console.WriteLine(shower.Render(folder));

                // Проверяем на рекурсивное дейтсвие.
                if (currentDepth < maxDepth)
                {
                    // И выполняем команду для выбранной папки.
                    BrowsePath(folder, currentDepth + 1);
                }
            }

            // Выводим все файлы.
            foreach (ServerFile file in files)
            {
                if (browseParameters.ShowType == ShowType.BrowseLong)
                {
                    // Выводим все версии файла.
                    var versions = new List<GarneVioWebService.GarneVioServiceReference.FileVersion>(file.Versions);
                    for (int i = 0; i < versions.Count; i++)
                    {
                        var version = versions[i];
                        Console.WriteLine(fullShower.Render(file, version, i + 1));
                    }
                }
                else
                {
                    Console.WriteLine(shower.Render(file));
                }
            }
        }
        
        /// <summary>
        /// Инициализирует обёртки "View" объекты.
        /// </summary>
        /// <param name="dirParams"></param>
        private void InitShower(DirParameters dirParams)
        {
            if (dirParams.ShowType == ShowType.BrowseShort)
            {
                shortShower = new FolderShortShower();
                shower = shortShower;
            }
            else
            {
                fullShower = new FolderFullShower();
                shower = fullShower;
            }

            shower.ShowFullName = dirParams.BrowseDepth > 1;
        }
        protected override ICommandResult DoExecute()
        {
            DirParameters param = (DirParameters)CommandParameters;
            // Инициализация "View" объекта.
            InitShower(param);

            maxDepth = param.BrowseDepth;

            // Проверяем, указана ли папка.
            if (Helper.IsContainsData(param.Path))
            {
                // Выполняем команду для указанного адреса.
                int dirCharIndex = param.Path.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                if (dirCharIndex == -1 || (dirCharIndex + 1 == param.Path.Length && dirCharIndex == param.Path.IndexOf(System.IO.Path.DirectorySeparatorChar)))
                {
                    BrowseComputer(param.Path, 1);                    
                }
                else
                {
                    BrowsePath(param.Path, 1);
                }
            }
            else
            {
                BrowseRoot();
            }

            return new DirCommandResult(null);
        }


        protected override void VerifyParameterns()
        {
            var param = CommandParameters as IVerifier;
            param.Validate();
        }




        private FolderFullShower fullShower;
        private FolderShortShower shortShower;

        private FolderShower shower;

        private int maxDepth;

	}
}

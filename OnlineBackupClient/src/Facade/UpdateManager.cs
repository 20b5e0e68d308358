/*
 * The client's side of a software update: tells the screens that a new version is out (as the service
 * reports it through its UpdateAvailable callback), and on the
 * user's request starts the client starter (the template GarneVio/Resources/ClientStarter.cs,
 * compiled here, which relaunches the client once the update signals it or after an hour) and then
 * the update in the service, with the progression dialog.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using GarneVio.Client.Forms.Facade;
using GarneVio.Interfaces;
using GarneVio.KnownObjects.Framework;
using Microsoft.CSharp;

namespace GarneVio.Client.Facade
{
    public class UpdateManager : Singleton<UpdateManager>
    {
        private const string StarterEventName = @"Global\GarneVio.ClientStarter";
        private static Process clientStarter;
        private readonly Subject subject = new Subject(typeof(UpdateManager).FullName);
        private Version availableVersion;

        private UpdateManager()
        {
        }

        /// <summary>Whether the service has told of a new version (UpdateAvailable).</summary>
        public bool IsUpdateAvailable
        {
            get { return availableVersion != null; }
        }

        public bool IsUpdateInProgress
        {
            get { return ApplicationManager.Proxy.RemoteService.IsUpdateInProgress(); }
        }

        public void Attach(IObserver observer)
        {
            subject.Attach(observer);
        }

        public void OnUpdateAvailable(Version version)
        {
            availableVersion = version;
            subject.Notify("newversion-available", version);
        }

        public void StartUpdateProcess()
        {
            StartClientStarter();
            var mainForm = Controller.MainForm as MainForm;
            if (mainForm != null) mainForm.ShowUpdateProgressionDialog();
            ApplicationManager.Proxy.RemoteService.StartUpdate();
        }

        public static void StopClientStarter()
        {
            if (clientStarter != null && !clientStarter.HasExited) clientStarter.Kill();
            clientStarter = null;
        }

        /// <summary>Compiles the starter as OnlineBackupClient.exe in a folder of its own, so that the client it starts passes the single-instance check.</summary>
        private static void StartClientStarter()
        {
            string source;
            using (var reader = new StreamReader(typeof(UpdateManager).Assembly.GetManifestResourceStream("GarneVio.Client.Resources.ClientStarter.cs")))
            {
                source = reader.ReadToEnd().Replace("EventName0", StarterEventName).Replace("ApplicationPath0", Application.ExecutablePath);
            }

            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GarneVio.ClientStarter")).FullName;
            var parameters = new CompilerParameters(new[] { "System.dll" }, Path.Combine(folder, "OnlineBackupClient.exe")) { GenerateExecutable = true };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            if (results.Errors.HasErrors) throw new InvalidOperationException(results.Errors[0].ToString());
            clientStarter = Process.Start(results.PathToAssembly);
        }
    }
}

/*
 * Stand-in for the GarneVio backup web server (<server>/GarneVioService/BackupService.svc).
 * Hosts IGarneVioService on a Mono ServiceHost at http://127.0.0.1:<port>/GarneVioService/BackupService.svc
 * with the secured binding the client expects (user name over the server certificate, SOAP 1.2).
 * Accounts are the lines "name password [e-mail]" of <data>/users.txt; everything else stays in <data>.
 * It also stands in for the update host: the files of <data>/updates under http://127.0.0.1:<port>/updates/.
 * Usage: mono BackupServer.exe [--port 8733] [--data backup-server-data] [--user name:password[:e-mail]]
 */
using System;
using System.Diagnostics;
using System.IdentityModel.Selectors;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Text;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.ExceptionHelpers;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Stubs.BackupServer
{
    public static class Program
    {
        public const string InstallerUser = "Installer";
        public const string InstallerPassword = "<installer-password>";
        private const string CertificatePassword = "garnevio";

        public static int Main(string[] args)
        {
            int port = 8733;
            string data = "backup-server-data";
            string user = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--user") user = args[i + 1];
            }
            var store = new AccountStore(Path.GetFullPath(data));
            if (user != null)
                store.AddUser(user.Split(':'));

            var address = new Uri(string.Format("http://127.0.0.1:{0}/GarneVioService/BackupService.svc", port));
            var host = new ServiceHost(new BackupService(store), address);
            var encoding = new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressing10, Encoding.UTF8);
            encoding.ReaderQuotas.MaxArrayLength = encoding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            var transport = new HttpTransportBindingElement { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            host.AddServiceEndpoint(typeof(IGarneVioService), new CustomBinding(UserNameForCertificateElement.Create(), encoding, transport), "");

            var credentials = new ServiceCredentials();
            credentials.ServiceCertificate.Certificate = LoadCertificate(address.Host);
            credentials.UserNameAuthentication.UserNamePasswordValidationMode = UserNamePasswordValidationMode.Custom;
            credentials.UserNameAuthentication.CustomUserNamePasswordValidator = new Validator(store);
            host.Description.Behaviors.Remove<ServiceCredentials>();
            host.Description.Behaviors.Add(credentials);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;

            host.Open();
            Console.WriteLine("Backup server listening on {0}, data in {1}", address, store.Folder);
            ServeUpdates(port, Path.Combine(store.Folder, "updates"));
            return 0;
        }

        /// <summary>Serves the plain files of the folder under /updates/ (404 when missing), for good; "+" shares the port with the service host's listener.</summary>
        private static void ServeUpdates(int port, string folder)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://+:{0}/updates/", port));
            listener.Start();
            while (true)
            {
                var context = listener.GetContext();
                var file = Path.Combine(folder, Path.GetFileName(context.Request.Url.LocalPath));
                if (File.Exists(file))
                {
                    var body = File.ReadAllBytes(file);
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        /// <summary>
        /// The server certificate, named after the host as the client's DNS identity expects. It is
        /// made once with openssl and shared by every run of the stand-in (in the user's application
        /// data), and its public part stands in the user's TrustedPeople store, where the client
        /// looks for it and trusts it.
        /// </summary>
        private static X509Certificate2 LoadCertificate(string hostName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarneVio", "BackupServer");
            Directory.CreateDirectory(folder);
            string pfx = Path.Combine(folder, hostName + ".pfx"), temp = Path.Combine(folder, Guid.NewGuid().ToString("N"));
            if (!File.Exists(pfx))
            {
                Run(string.Format("req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN={0} -keyout \"{1}.key\" -out \"{1}.crt\"", hostName, temp));
                Run(string.Format("pkcs12 -export -legacy -inkey \"{0}.key\" -in \"{0}.crt\" -out \"{0}.pfx\" -passout pass:{1}", temp, CertificatePassword));
                try
                {
                    File.Move(temp + ".pfx", pfx);
                }
                catch (IOException)
                {
                    // Another server made it first.
                }
                foreach (var file in Directory.GetFiles(folder, Path.GetFileName(temp) + ".*"))
                    File.Delete(file);
            }
            var certificate = new X509Certificate2(pfx, CertificatePassword);
            var trusted = new X509Store(StoreName.TrustedPeople, StoreLocation.CurrentUser);
            trusted.Open(OpenFlags.ReadWrite);
            if (trusted.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count == 0)
            {
                foreach (var old in trusted.Certificates.Find(X509FindType.FindBySubjectName, hostName, false))
                    trusted.Remove(old);
                trusted.Add(new X509Certificate2(certificate.RawData));
            }
            trusted.Close();
            return certificate;
        }

        private static void Run(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("openssl " + arguments + " failed");
            }
        }

        private sealed class Validator : UserNamePasswordValidator
        {
            private readonly AccountStore store;

            public Validator(AccountStore store)
            {
                this.store = store;
            }

            public override void Validate(string userName, string password)
            {
                if (userName == InstallerUser && password == InstallerPassword)
                    return;
                var user = store.FindUser(userName);
                if (user == null || user[1] != password)
                    throw ServerFault.Create((int)ServerExceptionType.InvalidAccount, (int)InvalidAccountExceptionType.InvalidCredentials,
                                             "The user name or password is not valid.");
            }
        }
    }
}

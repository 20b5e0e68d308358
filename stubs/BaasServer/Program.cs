/*
 * Stand-in for the backup-as-a-service REST API (account routing, management console, backup console) that the
 * service's migration (GarneVio.Service.Business' BaasClient) calls, up to the client installer: sign-in cookies, the computer's migration
 * status (starts "Imported"), the log upload and the TCP endpoints to check. Plain HTTP/1.1 on a TcpListener bound to
 * 127.0.0.1 (Mono's HttpListener refuses the client's body-less POST and sends one cookie only).
 * Usage: mono BaasServer.exe [--port 8735] [--data baas-server-data]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace GarneVio.Stubs.BaasServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8735;
            string data = "baas-server-data";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            Directory.CreateDirectory(data);
            string self = "http://127.0.0.1:" + port;
            var status = new Dictionary<string, int>();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("BaaS server listening on {0}, data in {1}", self, Path.GetFullPath(data));
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    try
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var first = reader.ReadLine();
                        if (string.IsNullOrEmpty(first)) continue;
                        var parts = first.Split(' ');
                        int length = 0;
                        for (var line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
                        var buffer = new char[length];
                        for (int read = 0; read < length;) read += reader.Read(buffer, read, length - read);
                        string method = parts[0], body = new string(buffer), path = parts[1].Split('?')[0], reply = "{}", headers = string.Empty, code = "200 OK";
                        var query = Regex.Matches(parts[1], "[?&]([^=&]+)=([^&]*)");
                        Func<string, string> get = name => { foreach (Match m in query) if (m.Groups[1].Value == name) return Uri.UnescapeDataString(m.Groups[2].Value); return string.Empty; };
                        string machine = get("external_id");
                        Console.WriteLine("{0} {1}", method, parts[1]);
                        // This routes on the path alone, and sign-in hands session cookies to
                        // every request without checking any credentials, where the real service
                        // would verify them.
                        if (path == "/api/1/accounts/")
                            reply = string.Format("{{\"id\":1,\"login\":\"{0}\",\"server_url\":\"{1}\"}}", get("login"), self);
                        else if (path == "/migration/backupagent/login")
                            headers = string.Format("Set-Cookie: session_user=1\r\nSet-Cookie: session_id={0}\r\nSet-Cookie: session_expire_on={1}\r\n", Guid.NewGuid().ToString("N"), DateTime.UtcNow.AddHours(1).Ticks);
                        else if (path == "/api/1/groups/self/backupconsole")
                            reply = string.Format("{{\"token\":\"{0}\",\"host\":\"{1}\",\"url\":\"{1}\"}}", Guid.NewGuid().ToString("N"), self);
                        else if (path == "/api/remote_connection")
                        {
                            headers = "Set-Cookie: session=" + Guid.NewGuid().ToString("N") + "; path=/\r\n";
                            reply = "{\"host_name\":\"ams\",\"user_name\":\"user\"}";
                        }
                        else if (path == "/api/1/users/self/hosts")
                            reply = string.Format("[{{\"name\":\"backup console\",\"host\":\"127.0.0.1\",\"port\":{0}}}]", port);
                        else if (path == "/migration/backupagent/machines/" && method == "PUT")
                        {
                            var value = Regex.Match(body, "\"migration_status\":(\\d+)");
                            if (value.Success) status[machine] = int.Parse(value.Groups[1].Value);
                            if (body.Contains("\"log\"")) File.AppendAllText(Path.Combine(data, "log-" + machine + ".txt"), body + Environment.NewLine);
                        }
                        else if (path == "/migration/backupagent/machines/")
                            reply = string.Format("{{\"name\":\"machine-{0}\",\"migration_status\":{1}}}", machine, status.ContainsKey(machine) ? status[machine] : 1);
                        else if (path != "/migration/backupagent/actions/activate")
                            code = "404 Not Found";
                        var bytes = Encoding.UTF8.GetBytes(reply);
                        var head = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0}\r\nContent-Type: application/json\r\nContent-Length: {1}\r\nConnection: close\r\n{2}\r\n", code, bytes.Length, headers));
                        stream.Write(head, 0, head.Length);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
        }
    }
}

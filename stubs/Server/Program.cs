// Stand-in for every web server SchoolApp calls (the team site with its user requests, news and
// texts, the error report endpoint, the update downloads, the school's plan files and the Discord
// webhook): a small HttpListener on 127.0.0.1 serving files under www/ and keeping users, error
// reports and webhook messages beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SchoolAppServer
{
    public class User
    {
        public string id, signedup, lastonline, username, os;
        public int permission;
    }

    public class Server
    {
        const string Uninstantiated = "%uninstantiated%";
        readonly HttpListener listener = new HttpListener();
        readonly string www, usersFile;
        readonly object gate = new object();

        public List<string> ErrorReports { get; } = new List<string>();
        public List<string> WebhookMessages { get; } = new List<string>();
        public int Port { get; }
        public string Url => $"http://127.0.0.1:{Port}/";

        /// <summary>Serves www/ beside the program; users, reports and messages are kept in the folder given, else beside the program.</summary>
        public Server(int port, string folder = null)
        {
            www = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www");
            folder = folder ?? AppDomain.CurrentDomain.BaseDirectory;
            usersFile = Path.Combine(folder, "users.json");
            Port = port;
            listener.Prefixes.Add(Url);
        }

        public static void Main(string[] args)
        {
            var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 5080);
            server.Start();
            Console.WriteLine($"SchoolApp server stand-in on {server.Url}");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Stop();

        void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            int status = 200;
            byte[] reply;
            try
            {
                reply = Respond(path, request.QueryString, body, ref status);
            }
            catch (Exception e)
            {
                status = 500;
                reply = Encoding.UTF8.GetBytes(e.Message);
            }
            Console.WriteLine($"[server] {request.HttpMethod} {Uri.UnescapeDataString(request.Url.PathAndQuery)} -> {status}");
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        byte[] Respond(string path, System.Collections.Specialized.NameValueCollection query, string body, ref int status)
        {
            string text;
            if (path == "Request/GetUserData.php" && query["method"] == "approveID")
                text = "true<br>" + (LoadUsers().Any(u => u.id == query["id"]) ? "true" : "false");
            else if (path == "Request/ModifyUser.php")
                text = ModifyUser(query);
            else if (path == "Request/GetNews.php")
                text = "true<br>" + string.Join("<br>", Directory.GetFiles(Path.Combine(www, "assets", "news"), "*.txt").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n));
            else if (path == "Request/ExceptionHandler.php")
                text = ErrorReport(body);
            else if (path.StartsWith("api/webhooks/"))
            {
                lock (gate)
                {
                    WebhookMessages.Add(body);
                    File.AppendAllText(Path.Combine(Path.GetDirectoryName(usersFile), "webhooks.log"), body + "\n");
                }
                Console.WriteLine("[webhook] " + body);
                status = 204;
                return new byte[0];
            }
            else if (path.EndsWith("archive/refs/heads/Data.zip"))
                return Archive();
            else
            {
                string file = Path.GetFullPath(Path.Combine(www, path));
                if (!file.StartsWith(Path.GetFullPath(www)) || !File.Exists(file)) { status = 404; return Encoding.UTF8.GetBytes("Not found"); }
                return File.ReadAllBytes(file);
            }
            return Encoding.UTF8.GetBytes(text);
        }

        static string Error(string title, string message, string function) =>
            "false<br>" + JsonConvert.SerializeObject(new { errortitle = title, errormessage = message, file = "Server", line = "0", function });

        string ModifyUser(System.Collections.Specialized.NameValueCollection query)
        {
            lock (gate)
            {
                List<User> users = LoadUsers();
                User user = users.FirstOrDefault(u => u.id == query["id"]);
                switch (query["method"])
                {
                    case "addUser":
                        if (user != null) return Error("User exists", $"The id {query["id"]} is taken", "addUser");
                        user = new User { id = query["id"], signedup = query["signedup"] };
                        users.Add(user);
                        break;
                    case "modifyUser":
                        if (user == null) return Error("Unknown user", $"No user has the id {query["id"]}", "modifyUser");
                        break;
                    case "getUserByID":
                        if (user == null) return Error("Unknown user", $"No user has the id {query["id"]}", "getUserByID");
                        return "true<br>" + JsonConvert.SerializeObject(user);
                    default:
                        return Error("Unknown method", $"ModifyUser.php has no method {query["method"]}", "ModifyUser");
                }
                foreach (string key in new[] { "username", "lastonline", "os", "permission" })
                {
                    string value = query[key];
                    if (value == null) continue;
                    if (value == Uninstantiated) value = null;
                    if (key == "username") user.username = value;
                    if (key == "lastonline") user.lastonline = value;
                    if (key == "os") user.os = value;
                    if (key == "permission") user.permission = int.TryParse(value, out int p) ? p : 0;
                }
                File.WriteAllText(usersFile, JsonConvert.SerializeObject(users, Formatting.Indented));
                return "true";
            }
        }

        List<User> LoadUsers() => File.Exists(usersFile) ? JsonConvert.DeserializeObject<List<User>>(File.ReadAllText(usersFile)) : new List<User>();

        string ErrorReport(string body)
        {
            JObject report;
            try { report = JObject.Parse(body); }
            catch (JsonException) { report = null; }
            if (report?["infotitle"] == null) return Error("Invalid report", "The body is not an error report's JSON", "ExceptionHandler");
            lock (gate)
            {
                ErrorReports.Add(body);
                File.AppendAllText(Path.Combine(Path.GetDirectoryName(usersFile), "errorreports.log"), body + "\n");
            }
            Console.WriteLine("[error report] " + body);
            return "true";
        }

        /// <summary>The update archive, zipped on request from the folder holding SchoolApp-Data/.</summary>
        byte[] Archive()
        {
            string zip = Path.Combine(Path.GetTempPath(), $"SchoolApp-Data-{Guid.NewGuid():N}.zip");
            ZipFile.CreateFromDirectory(Path.Combine(www, "update"), zip, CompressionLevel.Fastest, false);
            byte[] bytes = File.ReadAllBytes(zip);
            File.Delete(zip);
            return bytes;
        }
    }
}

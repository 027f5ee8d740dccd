// Stand-in for the game server's HTTP scripts, written from what the client sends and reads: it listens on
// 127.0.0.1 only, keeps sessions as random tokens in memory (a "sid" cookie) and its data in plain files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GameServer
{
    /// <summary>One request as the server saw it (method, path without the query, query and form fields).</summary>
    public record ServerRequest(string Method, string Path, Dictionary<string, string> Query, Dictionary<string, string> Form);

    /// <summary>
    /// One script call: the request's path, query and form fields, and the signed-in login (null without a session).
    /// </summary>
    public sealed class Call
    {
        public HttpListenerContext Context { get; init; }
        public string Path { get; init; }
        public string Login { get; init; }
        public Dictionary<string, string> Query { get; init; }
        public Dictionary<string, string> Form { get; init; }
        /// <summary>A query field, else the form field of that name, else null.</summary>
        public string this[string field] => Query.GetValueOrDefault(field) ?? Form.GetValueOrDefault(field);
    }

    /// <summary>
    /// Marks a method of the server (in any of its partial files, one a game area) that answers a script:
    /// <c>bool Name(Call call)</c>, true when it answered. Methods that share a path (action.php's acodes) are
    /// asked in turn; a script that needs a session answers session_expired without one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ScriptAttribute : Attribute
    {
        public ScriptAttribute(string path) => Path = path;
        public string Path { get; }
        /// <summary>False for a script a visitor without a session may call.</summary>
        public bool SignedIn { get; init; } = true;
    }

    public sealed partial class Server : IDisposable
    {
        private static readonly ILookup<string, (MethodInfo method, ScriptAttribute script)> Scripts = typeof(Server)
            .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .SelectMany(m => m.GetCustomAttributes<ScriptAttribute>().Select(a => (m, a)))
            .ToLookup(h => h.a.Path);

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>(); // sid -> login
        private readonly List<ServerRequest> requests = new List<ServerRequest>();

        public int Port { get; }
        public string Url => $"http://127.0.0.1:{Port}/";
        public string DataDir { get; }
        /// <summary>Where each request is told (the console program prints them).</summary>
        public Action<string> Log { get; set; }

        public IReadOnlyList<ServerRequest> Requests { get { lock (requests) return requests.ToList(); } }

        private Server(int port, string dataDir)
        {
            Port = port;
            DataDir = dataDir;
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "GameServer" }.Start();
            StartLocations();
            StartBattle();
        }

        /// <summary>Starts listening on 127.0.0.1:port (0 takes a free port) with the data in dataDir.</summary>
        public static Server Start(int port, string dataDir)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return new Server(port, dataDir);
        }

        /// <summary>Forgets every session, as a server restart does: the next script call answers session_expired.</summary>
        public void DropSessions() { lock (sessions) sessions.Clear(); }

        public void Dispose() { if (listener.IsListening) listener.Close(); StopLocations(); StopBattle(); }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e)
                {
                    Log?.Invoke("error: " + e);
                    // The listener may be closed by now (a test ending while a request is in flight).
                    try { Answer(context, 500, "text/plain", e.Message); } catch (Exception) { }
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimStart('/');
            var query = request.QueryString.AllKeys.Where(k => k != null).ToDictionary(k => k, k => request.QueryString[k]);
            var form = ReadForm(request);
            lock (requests) requests.Add(new ServerRequest(request.HttpMethod, path, query, form));
            Log?.Invoke($"{request.HttpMethod} {request.Url.PathAndQuery} {string.Join("&", form.Where(f => !f.Key.Contains("pass")).Select(f => f.Key + "=" + f.Value))}");

            string login = null;
            var sid = request.Cookies["sid"]?.Value;
            if (sid != null) lock (sessions) sessions.TryGetValue(sid, out login);

            switch (path)
            {
                case "login.php":
                    Login(context, form);
                    return;
                case "auth.php":
                    Auth(context, query, form);
                    return;
                case "logout.php":
                    if (sid != null) lock (sessions) sessions.Remove(sid);
                    context.Response.SetCookie(new Cookie("sid", "") { Path = "/", Expires = DateTime.UtcNow.AddDays(-1) });
                    AnswerXml(context, new XElement("logout", new XAttribute("error", "0")));
                    return;
                case "reg/reg.php":
                    Register(context, form);
                    return;
                case "xml/locobotxml.php":
                    AnswerXml(context, XDocument.Load(Path.Combine(DataDir, "locobots.xml")).Root);
                    return;
            }

            // The scripts below serve a signed-in player; without a session they answer as an expired one.
            var scripts = new[] { "xml/agreement_check.php", "game_unity.php", "exit.php" };
            if (scripts.Contains(path) && login == null)
            {
                AnswerXml(context, new XElement("error", new XAttribute("error", "session_expired")));
                return;
            }

            switch (path)
            {
                case "xml/agreement_check.php":
                    Agreements(context, login, query);
                    return;
                case "game_unity.php" when query.GetValueOrDefault("flName") == "top":
                    AnswerXml(context, Top(login));
                    return;
                case "game_unity.php" when query.GetValueOrDefault("flName") == "main":
                    var main = WithBattleParams(login, sid, WithLocationsParams(login, sid, LoadPlayer(login).Root.Element("main")));
                    main = WithGraveyardParams(login, WithBuildingParams(main));
                    main = WithOwnOrdersCount(login, main);
                    AnswerXml(context, new XElement("root", main.Attributes(), main.Nodes())); // the client's GameModelRoot reads <root>
                    return;
                case "exit.php":
                    // Leaves whatever building the player is in: back to the main square.
                    var player = LoadPlayer(login);
                    player.Root.Element("main").SetAttributeValue("state", "MainObject");
                    player.Save(PlayerPath(login), SaveOptions.DisableFormatting);
                    AnswerXml(context, new XElement("root", new XAttribute("error", "0")));
                    return;
            }

            if (Scripts.Contains(path))
            {
                if (login == null && Scripts[path].Any(h => h.script.SignedIn))
                {
                    AnswerXml(context, new XElement("error", new XAttribute("error", "session_expired")));
                    return;
                }
                var call = new Call { Context = context, Path = path, Login = login, Query = query, Form = form };
                foreach (var (method, _) in Scripts[path])
                    if ((bool)method.Invoke(this, new object[] { call })) return;
            }

            // Anything else is a file under data/www (the localization file, the agreement documents).
            var file = Path.GetFullPath(Path.Combine(DataDir, "www", path));
            var types = new Dictionary<string, string> { [".xml"] = "text/xml; charset=utf-8", [".html"] = "text/html; charset=utf-8", [".jpg"] = "image/jpeg", [".png"] = "image/png" };
            if (request.HttpMethod == "GET" && file.StartsWith(Path.GetFullPath(Path.Combine(DataDir, "www"))) && File.Exists(file))
                Answer(context, 200, types.GetValueOrDefault(Path.GetExtension(file), "application/octet-stream"), File.ReadAllBytes(file));
            else
                Answer(context, 404, "text/plain", "Not found: " + path);
        }

        private void Login(HttpListenerContext context, Dictionary<string, string> form)
        {
            var login = form.GetValueOrDefault("data[login]")?.Trim();
            var account = ReadAccounts().FirstOrDefault(a => a.login == login && a.password == form.GetValueOrDefault("data[password]"));
            if (account.login == null)
            {
                AnswerXml(context, new XElement("login", new XAttribute("error", "Wrong login or password.")));
                return;
            }
            var sid = NewSession(context, account.login);
            AnswerXml(context, new XElement("login", new XAttribute("error", "0"), new XAttribute("sid", sid), new XAttribute("uid", account.uid)));
        }

        /// <summary>POST sid and uid: signs in again with a stored session. GET guid: the social sign-in poll,
        /// which keeps waiting (403), as no browser sign-in reaches this stand-in.</summary>
        private void Auth(HttpListenerContext context, Dictionary<string, string> query, Dictionary<string, string> form)
        {
            string login = null;
            var sid = form.GetValueOrDefault("sid");
            if (!query.ContainsKey("guid") && sid != null) lock (sessions) sessions.TryGetValue(sid, out login);
            var uid = ReadAccounts().FirstOrDefault(a => a.login == login).uid;
            if (login == null || uid != form.GetValueOrDefault("uid"))
            {
                Answer(context, 403, "text/plain", "Forbidden");
                return;
            }
            context.Response.SetCookie(new Cookie("sid", sid) { Path = "/" });
            AnswerXml(context, new XElement("auth", new XAttribute("error", "0")));
        }

        private void Register(HttpListenerContext context, Dictionary<string, string> form)
        {
            var nick = form.GetValueOrDefault("data[nick]") ?? "";
            var email = form.GetValueOrDefault("data[email]") ?? "";
            var password = form.GetValueOrDefault("data[passw]") ?? "";
            var accounts = ReadAccounts();
            string error = null;
            if (nick.Length < 3 || nick.Any(c => !char.IsLetterOrDigit(c) && c != '_'))
                error = "The nickname must have at least 3 letters, digits or _.";
            else if (accounts.Any(a => string.Equals(a.login, nick, StringComparison.OrdinalIgnoreCase)))
                error = "This nickname is taken.";
            else if (!email.Contains('@'))
                error = "The e-mail address is not valid.";
            else if (password.Length < 6 || password.Contains(' '))
                error = "The password must have at least 6 characters and no spaces.";
            else if (password != form.GetValueOrDefault("data[passw2]"))
                error = "The passwords differ.";
            if (error != null)
            {
                AnswerXml(context, new XElement("reg", new XElement("auth", new XAttribute("result", "error"), new XAttribute("error", error))));
                return;
            }

            var uid = (accounts.Select(a => int.Parse(a.uid)).DefaultIfEmpty(1000).Max() + 1).ToString();
            File.AppendAllText(Path.Combine(DataDir, "accounts.txt"), $"{nick} {password} {uid}\n");
            var player = XDocument.Load(Path.Combine(DataDir, "new_player.xml"), LoadOptions.PreserveWhitespace);
            player.Root.SetAttributeValue("rd", form.GetValueOrDefault("data[rd]"));
            player.Save(PlayerPath(nick), SaveOptions.DisableFormatting);
            var sid = NewSession(context, nick);
            AnswerXml(context, new XElement("reg", new XElement("auth", new XAttribute("result", "ok"), new XAttribute("sid", sid), new XAttribute("uid", uid))));
        }

        /// <summary>Lists the documents under www/agreements until the player agrees (mode=agree).</summary>
        private void Agreements(HttpListenerContext context, string login, Dictionary<string, string> query)
        {
            var player = LoadPlayer(login);
            var answer = new XElement("agreements", new XAttribute("error", "0"));
            if (query.GetValueOrDefault("mode") == "agree")
            {
                player.Root.SetAttributeValue("agreed", "1");
                player.Save(PlayerPath(login), SaveOptions.DisableFormatting);
            }
            else if ((string)player.Root.Attribute("agreed") != "1")
            {
                foreach (var document in Directory.GetFiles(Path.Combine(DataDir, "www", "agreements")).OrderBy(f => f, StringComparer.Ordinal))
                    answer.Add(new XElement("agreement", new XAttribute("url", Url + "agreements/" + Path.GetFileName(document))));
            }
            AnswerXml(context, answer);
        }

        private string NewSession(HttpListenerContext context, string login)
        {
            var sid = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            lock (sessions) sessions[sid] = login;
            context.Response.SetCookie(new Cookie("sid", sid) { Path = "/" });
            return sid;
        }

        /// <summary>accounts.txt: one account a line, "login password uid"; lines starting with # are comments.</summary>
        private List<(string login, string password, string uid)> ReadAccounts()
            => File.ReadAllLines(Path.Combine(DataDir, "accounts.txt"))
                .Select(line => line.Trim())
                .Where(line => line.Length > 0 && !line.StartsWith("#"))
                .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .Select(parts => (parts[0], parts[1], parts[2]))
                .ToList();

        private string PlayerPath(string login) => Path.Combine(DataDir, "players", login + ".xml");

        /// <summary>The player's file; read again while the locations or battle server (another thread) is still writing it.</summary>
        private XDocument LoadPlayer(string login)
        {
            for (var attempt = 0; ; attempt++)
            {
                try { return XDocument.Load(PlayerPath(login), LoadOptions.PreserveWhitespace); }
                catch (Exception e) when (attempt < 50 && (e is IOException || e is System.Xml.XmlException)) { Thread.Sleep(10); }
            }
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            var form = new Dictionary<string, string>();
            if (!request.HasEntityBody || request.ContentType == "application/binary") return form;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var type = request.ContentType ?? "";
            if (type.StartsWith("multipart/form-data"))
            {
                var boundary = "--" + type.Substring(type.IndexOf("boundary=", StringComparison.Ordinal) + 9).Trim('"');
                foreach (var part in body.Split(boundary).Skip(1).Where(p => !p.StartsWith("--")))
                {
                    var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    var nameStart = part.IndexOf("name=\"", StringComparison.Ordinal) + 6;
                    if (headerEnd < 0 || nameStart < 6) continue;
                    form[part.Substring(nameStart, part.IndexOf('"', nameStart) - nameStart)] = part.Substring(headerEnd + 4).TrimEnd('\r', '\n');
                }
            }
            else
            {
                foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var eq = pair.IndexOf('=');
                    form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }
            return form;
        }

        /// <summary>Answers the element as the document; %HOST% in the data becomes the server's own URL.</summary>
        private void AnswerXml(HttpListenerContext context, XElement root)
            => Answer(context, 200, "text/xml; charset=utf-8", root.ToString(SaveOptions.DisableFormatting).Replace("%HOST%", Url));

        private static void Answer(HttpListenerContext context, int code, string contentType, string text)
            => Answer(context, code, contentType, new UTF8Encoding(false).GetBytes(text));

        private static void Answer(HttpListenerContext context, int code, string contentType, byte[] bytes)
        {
            context.Response.StatusCode = code;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}

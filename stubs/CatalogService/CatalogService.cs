// Stand-in for the catalog web API (sessions, accounts and projects), not the real service: a
// small HTTP server on the add-in's Local environment address that keeps everything in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CatalogService
{
    public class CatalogServer : IDisposable
    {
        public const string ApiPath = "/BELSADEX-API/v1/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        // Accounts by lower-case user name, with the password they were created with.
        private readonly Dictionary<string, JObject> _accounts = new Dictionary<string, JObject>();
        // Session identifier -> lower-case user name.
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        private readonly List<JObject> _projects = new List<JObject>();

        public CatalogServer(int port)
        {
            BaseUrl = "http://localhost:" + port + ApiPath;
            _listener.Prefixes.Add(BaseUrl);
        }

        public string BaseUrl { get; private set; }

        /// <summary>The projects (post data) received, in order, each with the sender's user name.</summary>
        public IList<JObject> Projects
        {
            get { lock (_lock) return _projects.Select(p => (JObject)p.DeepClone()).ToList(); }
        }

        public void Start()
        {
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(ar);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return; // stopped
            }

            int status;
            JToken answer;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string resource = context.Request.Url.AbsolutePath.Substring(ApiPath.Length).Trim('/');
                lock (_lock)
                    status = Handle(context.Request.HttpMethod, resource, context.Request.Headers["session-identifier"],
                        body, "http://" + context.Request.Url.Authority, out answer);
            }
            catch (JsonException)
            {
                status = 400;
                answer = null;
            }
            Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, status);

            context.Response.StatusCode = status;
            byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? string.Empty : answer.ToString(Formatting.None));
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private int Handle(string method, string resource, string sessionId, string body, string site, out JToken answer)
        {
            answer = null;
            string user = null;
            bool validSession = !string.IsNullOrEmpty(sessionId) && _sessions.TryGetValue(sessionId, out user);

            if (resource == "sessions" && method == "POST")
            {
                JObject login = JObject.Parse(body);
                JObject account;
                string name = ((string)login["username"] ?? string.Empty).ToLowerInvariant();
                if (!_accounts.TryGetValue(name, out account) || (string)account["Password"] != (string)login["password"])
                    return 401;
                answer = OpenSession(name, site);
                return 200;
            }
            if (resource == "accounts" && method == "POST")
            {
                JObject account = JObject.Parse(body);
                string name = ((string)account["UserName"] ?? string.Empty).ToLowerInvariant();
                if (name.Length == 0 || string.IsNullOrEmpty((string)account["Password"]))
                    return 400;
                if (_accounts.ContainsKey(name))
                    return 409;
                // The catalog answers a last name as text, empty when the account was made without one.
                if (account["LastName"] == null || account["LastName"].Type == JTokenType.Null)
                    account["LastName"] = string.Empty;
                _accounts[name] = account;
                answer = OpenSession(name, site);
                return 200;
            }
            if (!validSession)
                return 401;

            if (resource == "sessions" && method == "GET")
            {
                answer = SessionAnswer(sessionId, user, site);
                return 200;
            }
            if (resource == "sessions" && method == "DELETE")
            {
                _sessions.Remove(sessionId);
                return 200;
            }
            if (resource == "projects" && method == "POST")
            {
                JObject project = JObject.Parse(body);
                project["ReceivedFrom"] = user;
                _projects.Add(project);
                Console.WriteLine("project \"{0}\" from {1} with {2} items", (string)project["Name"], user, ((JArray)project["Items"] ?? new JArray()).Count);
                return 200;
            }
            if (resource == "accounts" && method == "GET")
            {
                answer = Public(_accounts[user]);
                return 200;
            }
            if (resource == "accounts" && method == "PUT")
            {
                JObject changes = JObject.Parse(body);
                JObject account = _accounts[user];
                string name = ((string)changes["UserName"] ?? user).ToLowerInvariant();
                if (name != user && _accounts.ContainsKey(name))
                    return 409;
                foreach (JProperty property in changes.Properties())
                {
                    // A password left out, or sent as null, keeps the stored one.
                    if (property.Name != "Password" || property.Value.Type == JTokenType.String)
                        account[property.Name] = property.Value;
                }
                if (name != user)
                {
                    _accounts.Remove(user);
                    _accounts[name] = account;
                    foreach (string id in _sessions.Where(s => s.Value == user).Select(s => s.Key).ToList())
                        _sessions[id] = name;
                }
                answer = Public(account);
                return 200;
            }
            return 404;
        }

        private JObject OpenSession(string user, string site)
        {
            string id = Guid.NewGuid().ToString("N");
            _sessions[id] = user;
            return SessionAnswer(id, user, site);
        }

        private JObject SessionAnswer(string id, string user, string site)
        {
            return new JObject { { "Identifier", id }, { "Defaulturl", site }, { "Account", Public(_accounts[user]) } };
        }

        // The account as it is sent back: the password never leaves the service.
        private static JObject Public(JObject account)
        {
            var copy = (JObject)account.DeepClone();
            copy.Remove("Password");
            return copy;
        }
    }

    public static class Program
    {
        /// <summary>
        /// Usage: CatalogService.exe [port]; the port is 8080, the add-in's Local environment, unless given.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (var server = new CatalogServer(port))
            {
                server.Start();
                Console.WriteLine("Catalog stand-in listening on " + server.BaseUrl + " (Ctrl+C stops it)");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}

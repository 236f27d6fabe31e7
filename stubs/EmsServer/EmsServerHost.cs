// Stand-in for the program's back-end server: the HTTP host. It binds 127.0.0.1 only, matches routes without regard
// to case and hands each request to the handler of its route (see Routes*.cs, Soap.cs).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;

namespace EmsServer
{
    /// <summary>
    /// Runs the stand-in server in-process: <c>Start(port, dataDir)</c> returns the base URL, <c>Stop</c>/<c>Dispose</c>
    /// end it.
    /// </summary>
    public partial class EmsServerHost : IDisposable
    {
        private readonly List<Route> _routes = new List<Route>();
        private HttpListener _listener;
        private Thread _thread;

        public Store Store { get; private set; }
        public int Port { get; private set; }
        public string BaseUrl { get; private set; }

        public EmsServerHost()
        {
            AddGatewayRoutes();
            AddSyncRoutes();
            AddChatAndEkgRoutes();
        }

        /// <summary>Opens the store in dataDirectory (seeding it when new) and listens on http://127.0.0.1:port/.</summary>
        public string Start(int port, string dataDirectory)
        {
            Store = new Store(dataDirectory);
            Port = port;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "EmsServer" };
            _thread.Start();
            return BaseUrl;
        }

        public void Stop()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
                Store.Dispose();
            }
        }

        public void Dispose() { Stop(); }

        /// <summary>A loopback port that is free at the moment of the call.</summary>
        public static int GetFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>The encryptedPwd form of a password under the shipped seed's cipher key.</summary>
        public string EncryptPassword(string plain) { return Store.EncryptPassword(plain); }

        private void Listen()
        {
            var listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                reply = Handle(new Call(context.Request));
            }
            catch (Exception ex)
            {
                reply = Reply.Error(500, ex.Message);
            }
            try
            {
                var body = Encoding.UTF8.GetBytes(reply.Body ?? string.Empty);
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private Reply Handle(Call call)
        {
            if (call.Method == "POST" && !string.IsNullOrEmpty(call.Headers["SOAPAction"]))
            {
                return Soap(call);
            }
            foreach (var route in _routes.Where(r => r.Method == call.Method))
            {
                var match = route.Pattern.Match(call.Path);
                if (match.Success)
                {
                    call.Match = match;
                    return route.Handler(call);
                }
            }
            return Reply.Error(404, "No route for " + call.Method + " " + call.Path);
        }

        private void On(string method, string pattern, Func<Call, Reply> handler)
        {
            _routes.Add(new Route { Method = method, Pattern = new Regex("^" + pattern + "$", RegexOptions.IgnoreCase), Handler = handler });
        }

        /// <summary>
        /// The user a Basic header names ("userId:secret", or "username:secret"), or null. The secret must be an unexpired
        /// token the user got at a login, or the stored (encrypted) password.
        /// </summary>
        private Dictionary<string, object> Authorize(Call call)
        {
            var header = call.Headers["Authorization"] ?? string.Empty;
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string text;
            try
            {
                text = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            var colon = text.IndexOf(':');
            if (colon < 0)
            {
                return null;
            }
            var name = text.Substring(0, colon);
            var secret = text.Substring(colon + 1);
            var user = Store.Single("SELECT * FROM users WHERE CAST(user_id AS TEXT) = @p0 OR username = @p0", name);
            if (user == null)
            {
                return null;
            }
            var password = (string)user["password"];
            var tokenUser = Store.TokenUser(secret);
            var allowed = (tokenUser != null && Convert.ToInt64(tokenUser["user_id"]) == Convert.ToInt64(user["user_id"]))
                || secret == password;
            return allowed ? user : null;
        }

        private class Route
        {
            public string Method;
            public Regex Pattern;
            public Func<Call, Reply> Handler;
        }
    }

    /// <summary>One request: decoded path (no leading "/"), query, headers, body and the route's captures.</summary>
    public class Call
    {
        public Call(HttpListenerRequest request)
        {
            Method = request.HttpMethod.ToUpperInvariant();
            Path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim().TrimStart('/');
            // Parsed here rather than by System.Web, whose use in-process (under Mono) resets the host's appSettings.
            Query = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in request.Url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                Query.Add(Unescape(parts[0]), parts.Length > 1 ? Unescape(parts[1]) : string.Empty);
            }
            Headers = request.Headers;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                Body = reader.ReadToEnd();
            }
        }

        private static string Unescape(string text) { return Uri.UnescapeDataString(text.Replace('+', ' ')); }

        public string Method;
        public string Path;
        public NameValueCollection Query;
        public NameValueCollection Headers;
        public string Body;
        public Match Match;

        public string this[string group] { get { return Match.Groups[group].Value; } }
        public long Id(string group) { return long.Parse(Match.Groups[group].Value); }
    }

    public class Reply
    {
        public int Status = 200;
        public string Body = string.Empty;
        public string ContentType = "application/json; charset=utf-8";

        public static Reply Json(object value) { return new Reply { Body = JsonConvert.SerializeObject(value) }; }
        public static Reply Empty() { return new Reply(); }
        public static Reply Error(int status, string message) { return new Reply { Status = status, Body = JsonConvert.SerializeObject(new { Message = message }) }; }
    }
}

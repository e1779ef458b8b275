// Stand-in for the classifier web service, which can't be had here. It listens on 127.0.0.1 and
// serves, from the JSON data file it ships (classifier-data.json), the segments of the logged-in
// user, their classifiers, a classifier's tables and a table's class tree. A login whose email
// and key are not in the file is refused (401), as is any request without a login's token.
//   POST {prefix}api/auth {email, key} -> {token}
//   GET  {prefix}api/segments | api/segments/{uuid}/classifiers | api/classifiers/{id}/tables |
//        api/tables/{id}/classes
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public sealed class ClassifierService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;
        private readonly JObject _tokens = new JObject();

        /// <summary>prefix: e.g. "http://127.0.0.1:18643/"; dataFile: the JSON the service serves.</summary>
        public ClassifierService(string prefix, string dataFile)
        {
            _data = JObject.Parse(File.ReadAllText(dataFile));
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>The data file shipped beside the service's assembly.</summary>
        public static string DefaultDataFile => Path.Combine(Path.GetDirectoryName(typeof(ClassifierService).Assembly.Location), "classifier-data.json");

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                int status = 200;
                JToken answer;
                lock (_tokens)
                    answer = Answer(context.Request, ref status);
                byte[] bytes = Encoding.UTF8.GetBytes(answer?.ToString() ?? "");
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private JToken Answer(HttpListenerRequest request, ref int status)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/').SkipWhile(p => p != "api").Skip(1).ToArray();
            if (request.HttpMethod == "POST" && path.SequenceEqual(new[] { "auth" }))
            {
                JObject login = JObject.Parse(new StreamReader(request.InputStream).ReadToEnd());
                JToken user = _data["users"].FirstOrDefault(u => (string)u["email"] == (string)login["email"] && (string)u["key"] == (string)login["key"]);
                if (user == null)
                {
                    status = 401;
                    return new JObject { ["message"] = "wrong email or key" };
                }
                string token = Guid.NewGuid().ToString("N");
                _tokens[token] = user["email"];
                return new JObject { ["token"] = token };
            }

            string auth = request.Headers["Authorization"] ?? "";
            JToken email = auth.StartsWith("Bearer ") ? _tokens[auth.Substring(7)] : null;
            if (email == null)
            {
                status = 401;
                return null;
            }
            JToken[] segments = _data["users"].First(u => (string)u["email"] == (string)email)["segments"]
                .Select(s => _data["segments"].First(d => (string)d["uuid"] == (string)s)).ToArray();

            if (request.HttpMethod == "GET" && path.Length == 1 && path[0] == "segments")
                return new JArray(segments);
            if (request.HttpMethod == "GET" && path.Length == 3 && path[0] == "segments" && path[2] == "classifiers" && segments.Any(s => (string)s["uuid"] == path[1]))
                return new JArray(_data["classifiers"].Where(c => (string)c["segment"] == path[1]));
            if (request.HttpMethod == "GET" && path.Length == 3 && path[0] == "classifiers" && path[2] == "tables")
                return new JArray(_data["tables"].Where(t => (string)t["classifier"] == path[1]));
            if (request.HttpMethod == "GET" && path.Length == 3 && path[0] == "tables" && path[2] == "classes")
                return _data["classes"][path[1]] ?? new JArray();
            status = 404;
            return null;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            using (new ClassifierService(args.Length > 0 ? args[0] : "http://127.0.0.1:18643/", args.Length > 1 ? args[1] : DefaultDataFile))
            {
                Console.WriteLine("Stand-in classifier service running; press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}

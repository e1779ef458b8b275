// Stand-in for the cloud service of element parameters and attachments, which can't be had here.
// It listens on 127.0.0.1, keeps in memory what is sent and returns it:
//   GET/PUT {prefix}elements/{guid}/parameters/{ref}      {Name, Value} (Value null when none was put)
//   GET     {prefix}elements/{guid}/attachments           [{Name, Url}]
//   POST    {prefix}elements/{guid}/attachments?name=...  the file's bytes
//   GET     {prefix}elements/{guid}/attachments/{index}   the file's bytes
//   DELETE  {prefix}elements/{guid}/attachments/{index}   404 for an index not in the list
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public sealed class CloudService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _prefix;
        private readonly Dictionary<string, JToken> _parameters = new Dictionary<string, JToken>();
        private readonly Dictionary<string, List<KeyValuePair<string, byte[]>>> _attachments = new Dictionary<string, List<KeyValuePair<string, byte[]>>>();

        /// <summary>prefix: e.g. "http://127.0.0.1:18644/".</summary>
        public CloudService(string prefix)
        {
            _prefix = prefix;
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                int status = 200;
                byte[] answer;
                lock (_parameters)
                    answer = Answer(context.Request, ref status);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        private byte[] Answer(HttpListenerRequest request, ref int status)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).SkipWhile(p => p != "elements").ToArray();
            string method = request.HttpMethod;
            if (path.Length == 4 && path[2] == "parameters")
            {
                string key = path[1] + "/" + path[3];
                if (method == "PUT")
                    _parameters[key] = JObject.Parse(new StreamReader(request.InputStream).ReadToEnd())["Value"];
                if (method == "GET" || method == "PUT")
                    return Json(new JObject { ["Name"] = path[3], ["Value"] = _parameters.TryGetValue(key, out JToken value) ? value : null });
            }
            if (path.Length >= 3 && path[2] == "attachments")
            {
                if (!_attachments.TryGetValue(path[1], out var files))
                    _attachments[path[1]] = files = new List<KeyValuePair<string, byte[]>>();
                if (path.Length == 3 && method == "POST")
                {
                    MemoryStream body = new MemoryStream();
                    request.InputStream.CopyTo(body);
                    files.Add(new KeyValuePair<string, byte[]>(request.QueryString["name"] ?? "attachment", body.ToArray()));
                }
                if (path.Length == 3 && (method == "GET" || method == "POST"))
                    return Json(new JArray(files.Select((f, i) => new JObject { ["Name"] = f.Key, ["Url"] = _prefix + "elements/" + Uri.EscapeDataString(path[1]) + "/attachments/" + i })));
                if (path.Length == 4 && int.TryParse(path[3], out int index) && index >= 0 && index < files.Count)
                {
                    byte[] content = files[index].Value;
                    if (method == "DELETE")
                        files.RemoveAt(index);
                    if (method == "GET" || method == "DELETE")
                        return method == "GET" ? content : new byte[0];
                }
            }
            status = 404;
            return new byte[0];
        }

        private static byte[] Json(JToken token) => Encoding.UTF8.GetBytes(token.ToString());

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            using (new CloudService(args.Length > 0 ? args[0] : "http://127.0.0.1:18644/"))
            {
                Console.WriteLine("Stand-in cloud service running; press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}

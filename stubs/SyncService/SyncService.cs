// Stand-in for the sync web service, which can't be had here. It listens on 127.0.0.1, keeps in
// memory, per project, what the imports send (definitions, element values, classification tables
// and the elements classified in them, system types, systems and their relations) and answers
// the queries from it. Only the one user it was started with may log in (401 otherwise), and
// every other call needs the login's token.
//   POST {prefix}login {email, key} -> {token}
//   POST {prefix}import ImportDto -> the import as stored (with the ids it gave)
//   POST {prefix}query QueryDto -> ImportDto, or a list of tables for "classification-systems"
//   POST {prefix}upload?name=N (the file's bytes) -> {url};  GET {prefix}files/{n}/{name}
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
    public sealed class SyncService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _prefix, _email, _key;
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly JObject _projects = new JObject();
        private readonly List<byte[]> _files = new List<byte[]>();
        private int _lastId;

        public SyncService(string prefix, string email, string key)
        {
            (_prefix, _email, _key) = (prefix, email, key);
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
                byte[] bytes;
                lock (_projects)
                    bytes = Answer(context.Request, ref status);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private byte[] Answer(HttpListenerRequest request, ref int status)
        {
            string path = request.Url.AbsolutePath.Substring(new Uri(_prefix).AbsolutePath.Length);
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            if (path == "login")
            {
                JObject login = JObject.Parse(Encoding.UTF8.GetString(body.ToArray()));
                string token = Guid.NewGuid().ToString("N");
                if ((string)login["email"] == _email && (string)login["key"] == _key && _tokens.Add(token))
                    return Json(new JObject { ["token"] = token });
                status = 401;
                return new byte[0];
            }
            if (path.StartsWith("files/") && int.TryParse(path.Split('/')[1], out int file) && file < _files.Count)
                return _files[file];
            string auth = request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !_tokens.Contains(auth.Substring(7)))
            {
                status = 401;
                return new byte[0];
            }
            if (path == "upload")
            {
                _files.Add(body.ToArray());
                return Json(new JObject { ["url"] = $"{_prefix}files/{_files.Count - 1}/{Uri.EscapeDataString(request.QueryString["name"])}" });
            }
            JObject sent = JObject.Parse(Encoding.UTF8.GetString(body.ToArray()));
            if (path == "import")
                return Json(Import(Project((string)sent["project"]), sent));
            if (path == "query")
                return Json(Query(Project((string)sent["project_id"]), sent));
            status = 404;
            return new byte[0];
        }

        private static byte[] Json(JToken token) => Encoding.UTF8.GetBytes(token.ToString());

        private JObject Project(string id)
        {
            return (JObject)(_projects[id ?? ""] ?? (_projects[id ?? ""] = new JObject
            {
                ["definitions"] = new JArray(), ["elements"] = new JObject(), ["tables"] = new JArray(),
                ["types"] = new JArray(), ["systems"] = new JArray(), ["parents"] = new JObject()
            }));
        }

        private string NewId() => (++_lastId).ToString();

        private JObject Import(JObject project, JObject import)
        {
            JObject elements = (JObject)project["elements"];
            JObject table = (JObject)import["class_table"];
            switch ((string)import["import_type"])
            {
                case "definitions":
                    foreach (JToken definition in import["definitions"])
                    {
                        project["definitions"].Where(d => (string)d["key"] == (string)definition["key"]).ToList().ForEach(d => d.Remove());
                        ((JArray)project["definitions"]).Add(definition);
                    }
                    break;
                case "classification_table" when (string)table["action"] == "delete":
                    project["tables"].Where(t => (string)t["id"] == (string)table["id"]).ToList().ForEach(t => t.Remove());
                    break;
                case "classification_table":
                    var classes = new JArray();
                    Flatten(table["classes"], "0", classes);
                    table["id"] = NewId();
                    ((JArray)project["tables"]).Add(new JObject
                    {
                        ["id"] = table["id"], ["table_name"] = table["table_name"], ["system_id"] = table["system_id"],
                        ["table_id"] = table["table_id"], ["system_name"] = table["system_name"], ["classes"] = classes
                    });
                    break;
                case "classification":
                    JToken[] tableClasses = project["tables"].Single(t => (string)t["id"] == (string)table["id"])["classes"].ToArray();
                    foreach (JToken element in import["elements"])
                    {
                        JToken code = element["params"].First(p => (string)p["key"] == "ICI_Class_Code");
                        var ids = (JArray)tableClasses.Single(c => (string)c["code"] == (string)code["value"])["element_ids"];
                        ids.Where(id => (string)id == (string)element["id"]).ToList().ForEach(id => id.Remove());
                        if ((string)element["sync_action"] != "delete")
                        {
                            ids.Add(element["id"]);
                            SetValues(elements, element);
                        }
                        else
                            ((JObject)elements[(string)element["id"]])?.Remove("ICI_Class_Code");
                    }
                    break;
                case "system-type":
                    JObject type = (JObject)import["system_type"];
                    project["types"].Where(t => (string)t["id"] == (string)type["id"]).ToList().ForEach(t => t.Remove());
                    type["id"] = type["id"] ?? NewId();
                    type.Remove("action");
                    ((JArray)project["types"]).Add(type);
                    break;
                case "system":
                    Relate(project, (JObject)import["system"]);
                    break;
                default:
                    foreach (JToken element in import["elements"])
                        SetValues(elements, element);
                    break;
            }
            return import;
        }

        private void Flatten(JToken classes, string parentId, JArray flat)
        {
            foreach (JToken c in classes ?? new JArray())
            {
                string id = NewId();
                flat.Add(new JObject { ["id"] = id, ["parent_id"] = parentId, ["code"] = c["FullCode"], ["name"] = c["Title"], ["element_ids"] = new JArray() });
                Flatten(c["Children"], id, flat);
            }
        }

        private static void SetValues(JObject elements, JToken element)
        {
            var values = (JObject)(elements[(string)element["id"]] ?? (elements[(string)element["id"]] = new JObject()));
            foreach (JToken param in element["params"] ?? new JArray())
                values[(string)param["key"]] = param;
        }

        /// <summary>
        /// A system is created as an element named by its title; relations are kept per system
        /// type as child -> parent.
        /// </summary>
        private void Relate(JObject project, JObject system)
        {
            string type = (string)system["type"] ?? "";
            var parents = (JObject)(project["parents"][type] ?? (project["parents"][type] = new JObject()));
            switch ((string)system["action"])
            {
                case "create":
                    system["id"] = NewId();
                    ((JArray)project["systems"]).Add(system["id"]);
                    SetValues((JObject)project["elements"], new JObject
                    {
                        ["id"] = system["id"],
                        ["params"] = new JArray(Param("IDN_Product_Name", system["title"]), Param("IDP_Product_ID", "S-" + system["id"]))
                    });
                    if (system["parent"] != null) parents[(string)system["id"]] = system["parent"];
                    break;
                case "new-parent":
                    parents[(string)system["id"]] = system["parent"];
                    break;
                case "relate":
                    foreach (JToken id in system["element_ids"]) parents[(string)id] = system["id"];
                    break;
                case "unrelate":
                    foreach (JToken id in system["element_ids"].Where(id => (string)parents[(string)id] == (string)system["id"]))
                        parents.Remove((string)id);
                    break;
            }
        }

        private static JObject Param(string key, JToken value) => new JObject { ["key"] = key, ["value"] = value };

        private JToken Query(JObject project, JObject query)
        {
            switch ((string)query["query_type"])
            {
                case "definitions":
                    var keys = query["definition_keys"]?.Select(k => (string)k).ToArray();
                    return new JObject { ["definitions"] = new JArray(project["definitions"].Where(d => keys == null || keys.Contains((string)d["key"]))) };
                case "classification-systems":
                    return project["tables"];
                case "systems":
                    var parents = (JObject)project["parents"][(string)query["system_query"]?["system_type"] ?? ""] ?? new JObject();
                    return new JObject { ["systems"] = new JArray(project["systems"].Where(s => parents[(string)s] == null).Select(s => SystemNode(project, parents, (string)s))) };
                default:
                    var wanted = query["definition_keys"]?.Select(k => (string)k).ToArray();
                    IEnumerable<string> ids = query["element_ids"].Select(id => (string)id);
                    if ((bool?)query["include_elements"] == true)
                        ids = ids.SelectMany(id => new[] { id }.Concat(Descendants(project, id))).Distinct();
                    return new JObject
                    {
                        ["elements"] = new JArray(ids.Where(id => project["elements"][id] != null).Select(id => new JObject
                        {
                            ["id"] = id,
                            ["params"] = new JArray(((JObject)project["elements"][id]).Properties().Where(p => wanted == null || wanted.Contains(p.Name)).Select(p => p.Value))
                        }))
                    };
            }
        }

        private static IEnumerable<string> Descendants(JObject project, string id)
        {
            string[] children = ((JObject)project["parents"]).Properties().SelectMany(t => ((JObject)t.Value).Properties()).Where(p => (string)p.Value == id).Select(p => p.Name).ToArray();
            return children.Concat(children.SelectMany(c => Descendants(project, c)));
        }

        private static JObject SystemNode(JObject project, JObject parents, string id)
        {
            JToken values = project["elements"][id];
            return new JObject
            {
                ["id"] = id, ["code"] = values?["IDP_Product_ID"]?["value"], ["title"] = values?["IDN_Product_Name"]?["value"],
                ["elements"] = new JArray(parents.Properties().Where(p => (string)p.Value == id).Select(p => SystemNode(project, parents, p.Name)))
            };
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            using (new SyncService(args.Length > 0 ? args[0] : "http://127.0.0.1:18645/", args.Length > 1 ? args[1] : "designer@example.com", args.Length > 2 ? args[2] : "stand-in-key"))
            {
                Console.WriteLine("Stand-in sync service running; press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}

using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;

namespace Tallenex.PELVOLOR.DorroTra.ClassifierAPI
{
    /// <summary>
    /// Client of the classifier web service (JSON over HTTP). Authenticate logs in and returns a
    /// client that sends its token with every request: segments of the user, their classifiers, a
    /// classifier's tables and a table's class tree.
    /// </summary>
    public class Api
    {
        private readonly string _url;
        private readonly string _token;

        private Api(string url, string token)
        {
            _url = url.EndsWith("/") ? url : url + "/";
            _token = token;
        }

        /// <summary>
        /// url is the service's API address (ending in "/api/"). Returns null when the service
        /// refuses the email and key; other failures throw.
        /// </summary>
        public static Api Authenticate(string url, string email, string key)
        {
            var api = new Api(url, null);
            try
            {
                string body = JsonConvert.SerializeObject(new { email, key });
                string answer = api.NewClient().UploadString(api._url + "auth", body);
                return new Api(url, JsonConvert.DeserializeAnonymousType(answer, new { token = "" }).token);
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                return null;
            }
        }

        public SegmentDto[] GetClientSegments() => Get<SegmentDto[]>("segments");

        public ClassifierDto[] GetClassifiers(SegmentDto segment) => segment == null ? new ClassifierDto[0] : Get<ClassifierDto[]>("segments/" + segment.UUID + "/classifiers");

        public TableDto[] GetTables(ClassifierDto classifier) => classifier == null ? new TableDto[0] : Get<TableDto[]>("classifiers/" + classifier.Id + "/tables");

        /// <summary>The classifiers of all the user's segments.</summary>
        public ClassifierDto[] GetClassifiers() => GetClientSegments().SelectMany(GetClassifiers).ToArray();

        public TableDto[] GetTables(int classifierId) => Get<TableDto[]>("classifiers/" + classifierId + "/tables");

        /// <summary>The table's classes as a tree (ClassDto.Children).</summary>
        public ClassDto[] GetClasses(TableDto table) => table == null ? new ClassDto[0] : Get<ClassDto[]>("tables/" + table.Id + "/classes");

        private T Get<T>(string path) => JsonConvert.DeserializeObject<T>(NewClient().DownloadString(_url + path));

        private WebClient NewClient()
        {
            var client = new WebClient { Encoding = Encoding.UTF8 };
            client.Headers[HttpRequestHeader.ContentType] = "application/json";
            if (_token != null)
            {
                client.Headers[HttpRequestHeader.Authorization] = "Bearer " + _token;
            }

            return client;
        }
    }
}

using Newtonsoft.Json;
using Tallenex.PELVOLOR.DorroTra.SyncApi;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Utils
{
    /// <summary>
    /// ISerializer over Json.NET with its default settings.
    /// </summary>
    public class NewtonsoftJsonSerializer : ISerializer
    {
        public string Serialize(object data)
        {
            return JsonConvert.SerializeObject(data);
        }

        public T Deserialize<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data);
        }
    }
}

namespace Tallenex.PELVOLOR.DorroTra.SyncApi
{
  using System;
  using System.IO;
  using System.Net;
  using System.Text;
  using System.Threading.Tasks;

  using DTO.Imports;

  using Newtonsoft.Json;

  /// <summary>
  /// ICqrsInterface over HTTP with JSON: imports go to "import", queries to "query" and files to
  /// "upload" under the service's address, each with the token of the login.
  /// </summary>
  public class SyncApiClient : ICqrsInterface
  {
    private readonly string _url;
    private readonly string _token;

    public SyncApiClient(string url, string token)
    {
      _url = url.EndsWith("/") ? url : url + "/";
      _token = token;
    }

    /// <summary>
    /// Logs in at the service's address; null when the service refuses the email and key.
    /// </summary>
    public static SyncApiClient Login(string url, string email, string key)
    {
      var client = new SyncApiClient(url, null);
      try
      {
        string answer = client.NewClient().UploadString(client._url + "login", JsonConvert.SerializeObject(new { email, key }));
        return new SyncApiClient(url, JsonConvert.DeserializeAnonymousType(answer, new { token = "" }).token);
      }
      catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
      {
        return null;
      }
    }

    public string Import(ImportDto data) => NewClient().UploadString(_url + "import", JsonConvert.SerializeObject(data));

    public T Import<T>(ImportDto data) => JsonConvert.DeserializeObject<T>(Import(data));

    public ImportDto Query(QueryDto query) => Query<ImportDto>(query);

    public T Query<T>(QueryDto query) => JsonConvert.DeserializeObject<T>(NewClient().UploadString(_url + "query", JsonConvert.SerializeObject(query)));

    public Task<string> ImportAsync(ImportDto data) => Task.Run(() => Import(data));

    public Task<T> ImportAsync<T>(ImportDto data) => Task.Run(() => Import<T>(data));

    public Task<ImportDto> QueryAsync(QueryDto query) => Task.Run(() => Query(query));

    public Task<T> QueryAsync<T>(QueryDto query) => Task.Run(() => Query<T>(query));

    /// <summary>Sends the file at the path; the answer holds the address it is kept at.</summary>
    public FileUploadDto UploadFile(string file)
    {
      byte[] answer = NewClient().UploadData(_url + "upload?name=" + Uri.EscapeDataString(Path.GetFileName(file)), File.ReadAllBytes(file));
      return JsonConvert.DeserializeObject<FileUploadDto>(Encoding.UTF8.GetString(answer));
    }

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

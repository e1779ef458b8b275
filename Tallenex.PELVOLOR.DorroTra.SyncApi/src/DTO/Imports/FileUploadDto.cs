namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using Newtonsoft.Json;

  /// <summary>
  /// Result of a file upload: the address where the service stored the file.
  /// </summary>
  public class FileUploadDto
  {
    [JsonProperty("url")]
    public string url;
  }
}

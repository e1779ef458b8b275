namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings
{
  using Newtonsoft.Json;

  /// <summary>
  /// One project definition (by key, name and code) and the model parameter that fills it.
  /// </summary>
  public class ParameterMappingDto
  {
    [JsonProperty("key")]
    public string Key { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("parameter")]
    public string Parameter { get; set; }
  }
}

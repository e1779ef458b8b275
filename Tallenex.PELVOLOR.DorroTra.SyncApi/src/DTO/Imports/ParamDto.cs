namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using Newtonsoft.Json;

  /// <summary>
  /// One parameter value of an element, identified by its definition key.
  /// </summary>
  public class ParamDto
  {
    [JsonProperty("key")]
    public string Key { get; set; }

    [JsonProperty("value")]
    public string Value { get; set; }

    [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
    public string Name { get; set; }

    [JsonProperty("full_code", NullValueHandling = NullValueHandling.Ignore)]
    public string FullCode { get; set; }
  }
}

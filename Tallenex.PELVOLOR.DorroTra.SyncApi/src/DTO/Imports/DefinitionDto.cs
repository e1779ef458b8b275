namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using Newtonsoft.Json;

  /// <summary>
  /// A parameter definition of the project; "data_type" tells its kind, such as "attachment".
  /// </summary>
  public class DefinitionDto
  {
    [JsonProperty("key", NullValueHandling = NullValueHandling.Ignore)]
    public string Key { get; set; }

    [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
    public string Name { get; set; }

    [JsonProperty("code", NullValueHandling = NullValueHandling.Ignore)]
    public string Code { get; set; }

    [JsonProperty("data_type", NullValueHandling = NullValueHandling.Ignore)]
    public string DataType { get; set; }
  }
}

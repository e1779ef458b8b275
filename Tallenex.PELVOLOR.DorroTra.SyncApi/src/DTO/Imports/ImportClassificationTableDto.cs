namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using Newtonsoft.Json;

  using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;

  /// <summary>
  /// A classification table sent with an import: a new table with its class tree from the
  /// classifier service, or, by Id, the table that an action ("delete") or a classification is for.
  /// </summary>
  public class ImportClassificationTableDto
  {
    [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
    public string Id { get; set; }

    [JsonProperty("action", NullValueHandling = NullValueHandling.Ignore)]
    public string Action { get; set; }

    [JsonProperty("system_name", NullValueHandling = NullValueHandling.Ignore)]
    public string SystemName { get; set; }

    [JsonProperty("system_id")]
    public int SystemId { get; set; }

    [JsonProperty("table_name", NullValueHandling = NullValueHandling.Ignore)]
    public string TableName { get; set; }

    [JsonProperty("table_id")]
    public int TableId { get; set; }

    [JsonProperty("classes", NullValueHandling = NullValueHandling.Ignore)]
    public ClassDto[] Classes { get; set; }
  }
}

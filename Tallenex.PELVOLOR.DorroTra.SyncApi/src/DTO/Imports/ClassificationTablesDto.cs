namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using Newtonsoft.Json;

  /// <summary>
  /// A classification table of the project as the service keeps it: its own id, the classifier's
  /// system and table it came from, and its classes as a flat list.
  /// </summary>
  public class ClassificationTablesDto
  {
    [JsonProperty("id")]
    public string CassifierID { get; set; }

    [JsonProperty("table_name")]
    public string TableName { get; set; }

    [JsonProperty("system_id")]
    public int SystemId { get; set; }

    [JsonProperty("table_id")]
    public int TableId { get; set; }

    [JsonProperty("system_name")]
    public string SystemName { get; set; }

    [JsonProperty("classes")]
    public FlatClassDto[] Classes { get; set; }
  }
}

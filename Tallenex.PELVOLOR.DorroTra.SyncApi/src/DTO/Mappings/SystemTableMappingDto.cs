namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings
{
  using System.Collections.Generic;

  using Newtonsoft.Json;

  /// <summary>
  /// The class mappings of one classification table; a new one has no class mapping yet.
  /// </summary>
  public class SystemTableMappingDto
  {
    [JsonProperty("system_table_id")]
    public string SystemTableId { get; set; }

    [JsonProperty("system_id")]
    public string SystemId { get; set; }

    [JsonProperty("system_name")]
    public string SystemName { get; set; }

    [JsonProperty("system_table_name")]
    public string SystemTableName { get; set; }

    [JsonProperty("class_mappings")]
    public List<ClassMappingDto> ClassMappings { get; set; } = new List<ClassMappingDto>();
  }
}

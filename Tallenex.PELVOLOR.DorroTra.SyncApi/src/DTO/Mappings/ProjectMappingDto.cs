namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings
{
  using System.Collections.Generic;

  using Newtonsoft.Json;

  /// <summary>
  /// The parameter mappings of a project for one platform, per classification table; kept in a
  /// mapping file.
  /// </summary>
  public class ProjectMappingDto
  {
    [JsonProperty("platform")]
    public string Platform { get; set; }

    [JsonProperty("system_table_mapping")]
    public List<SystemTableMappingDto> SystemTableMapping { get; set; }
  }
}

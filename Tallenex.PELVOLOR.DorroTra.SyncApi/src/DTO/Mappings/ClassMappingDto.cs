namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings
{
  using Newtonsoft.Json;

  /// <summary>
  /// Which model parameter fills each project definition, for the elements of one class.
  /// </summary>
  public class ClassMappingDto
  {
    [JsonProperty("class_code")]
    public string ClassCode { get; set; }

    [JsonProperty("class_name")]
    public string ClassName { get; set; }

    [JsonProperty("parameter_mapping")]
    public ParameterMappingDto[] ParameterMapping { get; set; }
  }
}

namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using Newtonsoft.Json;

  /// <summary>
  /// A category under its display name and its built-in (code) name.
  /// </summary>
  public class CategoryDto
  {
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("build_in_name")]
    public string BuildInName { get; set; }
  }
}

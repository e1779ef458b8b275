namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using Newtonsoft.Json;

  /// <summary>
  /// One class of a table in a flat list: ParentId names the parent class ("0" at the top), and
  /// ElementIds the elements classified in it.
  /// </summary>
  public class FlatClassDto
  {
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("parent_id")]
    public string ParentId { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("element_ids")]
    public string[] ElementIds { get; set; } = new string[0];
  }
}

/*
 * Holds one query request in the JSON form Json.NET reads and writes. project_id, query_type and
 * include_elements set no null handling of their own, while every other selector is left out of
 * the output when null.
 */
namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using Newtonsoft.Json;

  public class QueryDto
  {
    [JsonProperty("project_id")]
    public string ProjectId;

    [JsonProperty("query_type")]
    public string QueryType;

    /// <summary>
    /// A null array is omitted, but an empty array is still written as [].
    /// </summary>
    [JsonProperty("definitions", NullValueHandling = NullValueHandling.Ignore)]
    public DefinitionDto[] Defionitions;

    [JsonProperty("definition_keys", NullValueHandling = NullValueHandling.Ignore)]
    public string[] DefionitionKeys;

    [JsonProperty("element_ids", NullValueHandling = NullValueHandling.Ignore)]
    public string[] ElementIds;

    [JsonProperty("elements", NullValueHandling = NullValueHandling.Ignore)]
    public string[] Elements;

    [JsonProperty("element_query", NullValueHandling = NullValueHandling.Ignore)]
    public ElementQuery ElementQuery;

    [JsonProperty("definition", NullValueHandling = NullValueHandling.Ignore)]
    public ElementQuery Definition;

    [JsonProperty("system_query", NullValueHandling = NullValueHandling.Ignore)]
    public SystemQuery SystemQuery { get; set; }

    [JsonProperty("classes", NullValueHandling = NullValueHandling.Ignore)]
    public Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings.ElementClassificationRecord[] Classes;

    /// <summary>
    /// A bool can't be null, so this is written even when unset, as false.
    /// </summary>
    [JsonProperty("include_elements")]
    public bool IncludeElements { get; set; }
  }
}

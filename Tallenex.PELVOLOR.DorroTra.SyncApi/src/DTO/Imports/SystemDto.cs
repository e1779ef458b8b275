/*
 * Describes one system node for JSON: its id, code, title, category, description, action, parent
 * id, relation type and linked element ids. Every member is left out of the output when null, so a
 * payload carries only the members that are set. Elements holds child nodes of the same type, so
 * one payload can carry a tree of any depth.
 */
namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using System;

  using Newtonsoft.Json;

  public class SystemDto
  {
    /// <summary>
    /// For a string the default value is null, so both settings drop the same case, and an empty
    /// string is still written.
    /// </summary>
    [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string Id { get; set; }

    [JsonProperty("code", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string Code { get; set; }

    [JsonProperty("parent", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string ParentId { get; set; }

    [JsonProperty("title", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string Title { get; set; }

    [JsonProperty("category", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string Category { get; set; }

    [JsonProperty("description", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string Description { get; set; }

    [JsonProperty("action", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string Action { get; set; }

    /// <summary>
    /// Only null counts as the default here, so an empty array is written as [].
    /// </summary>
    [JsonProperty("element_ids", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string[] ElementIds { get; set; }

    /// <summary>
    /// The JSON name "type" doesn't match the property name, so changing the attribute string
    /// changes the wire format.
    /// </summary>
    [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string ParentRelationType { get; set; }

    [JsonProperty("elements", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public SystemDto[] Elements;
  }
}

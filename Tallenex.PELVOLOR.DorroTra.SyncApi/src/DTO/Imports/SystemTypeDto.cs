/*
 * Describes a system type by name and id with an action string; like SystemDto, each member is
 * omitted from JSON when null, while an empty string is still sent.
 */
namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using System;

  using Newtonsoft.Json;

  public class SystemTypeDto
  {
    [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string Name { get; set; }

    [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string Id { get; set; }

    [JsonProperty("action", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
    public string Action { get; set; }
  }
}

/*
 * Links two elements by their ids, written as source and destination, with a type string for the
 * kind of link.
 */
namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using System;

  using Newtonsoft.Json;

  public class RelationDto
  {
    [JsonProperty("source")]
    public string SourceElementId;

    [JsonProperty("destination")]
    public string DestinationElementId;

    [JsonProperty("type")]
    public string Type;
  }
}

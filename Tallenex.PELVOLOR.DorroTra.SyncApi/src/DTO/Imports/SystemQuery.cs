/*
 * Holds the system filter of a query; system_type and system_id are each left out of the JSON when
 * null.
 */
namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using Newtonsoft.Json;

  public class SystemQuery 
  {
    [JsonProperty("system_type", NullValueHandling = NullValueHandling.Ignore)]
    public string SystemType;

    [JsonProperty("system_id", NullValueHandling = NullValueHandling.Ignore)]
    public string SystemId;
  }
}

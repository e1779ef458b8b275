/*
 * Models one element in a sync payload, with its id, source, parameters and an action string, and
 * lets callers look up a parameter by key.
 */
namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using Newtonsoft.Json;

  using System.Linq;

  public enum SyncAction
  {
    Update,
    delete
  }

  public class SyncElementDto
  {
    /// <summary>
    /// Required.Always makes deserialization throw if "id" is missing or null.
    /// </summary>
    [JsonProperty("id", Required = Required.Always)]
    public string UniqueId { get; set; }

    [JsonProperty("source", NullValueHandling = NullValueHandling.Ignore)]
    public string Source { get; set; }

    [JsonProperty("params")]
    public ParamDto[] Params;

    [JsonProperty("sync_action")]
    public string Action;

    /// <summary>
    /// Returns the first parameter whose key equals name by case-sensitive ordinal match; with no
    /// match it returns a new ParamDto that isn't added to Params, so callers never get null. A
    /// null Params throws here.
    /// </summary>
    public ParamDto this[string name]
    {
      get
      {
        ParamDto param = this.Params.FirstOrDefault(x => x.Key == name);

        if (param != null)
          return param;
        else
        {
          return new ParamDto()
          {
            Value = "???",
            Key = name
          };
        }
      }
    }
  }
}

namespace Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports
{
  using Newtonsoft.Json;

  /// <summary>
  /// Body of an import call and result of a query. "import_type" names which of the other members
  /// the service reads; members left null are not written.
  /// </summary>
  public class ImportDto
  {
    [JsonProperty("import_type", NullValueHandling = NullValueHandling.Ignore)]
    public string ImportType { get; set; }

    [JsonProperty("project", NullValueHandling = NullValueHandling.Ignore)]
    public string Project { get; set; }

    [JsonProperty("elements", NullValueHandling = NullValueHandling.Ignore)]
    public SyncElementDto[] Elements { get; set; }

    [JsonProperty("system", NullValueHandling = NullValueHandling.Ignore)]
    public SystemDto System { get; set; }

    [JsonProperty("system_type", NullValueHandling = NullValueHandling.Ignore)]
    public SystemTypeDto SystemType { get; set; }

    [JsonProperty("systems", NullValueHandling = NullValueHandling.Ignore)]
    public SystemDto[] Systems { get; set; }

    [JsonProperty("definitions", NullValueHandling = NullValueHandling.Ignore)]
    public DefinitionDto[] Definitions { get; set; }

    [JsonProperty("class_table", NullValueHandling = NullValueHandling.Ignore)]
    public ImportClassificationTableDto ClassTable { get; set; }
  }
}

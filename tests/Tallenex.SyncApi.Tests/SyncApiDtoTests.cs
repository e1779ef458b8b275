/*
 * Checks the JSON form of the sync service DTOs through Newtonsoft.Json. It covers an import's
 * property names on the wire and its round trip, the element indexer's placeholder for a missing
 * key, the refusal of an element without an id, and which unset query fields are left out.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Xunit;

public class SyncApiDtoTests
{
    [Fact]
    public void ImportWithElementsRoundTripsUnderServiceNames()
    {
        var import = new ImportDto
        {
            ImportType = "elements",
            Project = "p1",
            Elements = new[]
            {
                new SyncElementDto
                {
                    UniqueId = "e1",
                    Action = "update",
                    Params = new[] { new ParamDto { Key = "IDN_Product_Name", Name = "Product Name", FullCode = "IDN", Value = "Pump" } }
                }
            }
        };

        string json = JsonConvert.SerializeObject(import);
        var o = JObject.Parse(json);
        Assert.Equal("elements", (string)o["import_type"]);
        Assert.Equal("p1", (string)o["project"]);
        // JObject's indexer gives null only for an absent key, so the unset System is omitted
        // rather than written as null.
        Assert.Null(o["system"]);
        var e = o["elements"][0];
        // UniqueId travels as id, and Action travels as sync_action.
        Assert.Equal("e1", (string)e["id"]);
        Assert.Equal("update", (string)e["sync_action"]);
        Assert.Null(e["source"]);
        Assert.Equal("IDN", (string)e["params"][0]["full_code"]);

        var back = JsonConvert.DeserializeObject<ImportDto>(json);
        Assert.Equal("p1", back.Project);
        Assert.Equal("e1", back.Elements[0].UniqueId);
        // The indexer finds a parameter by its Key.
        Assert.Equal("Pump", back.Elements[0]["IDN_Product_Name"].Value);
        Assert.Equal("Product Name", back.Elements[0]["IDN_Product_Name"].Name);
    }

    [Fact]
    public void IndexerGivesPlaceholderForMissingKeyWithoutAddingIt()
    {
        var element = new SyncElementDto { UniqueId = "e1", Params = new[] { new ParamDto { Key = "a", Value = "1" } } };

        // Reading a missing key gives a placeholder with the value ??? and the key that was asked
        // for. Params keeps its single entry.
        var missing = element["b"];

        Assert.Equal("???", missing.Value);
        Assert.Equal("b", missing.Key);
        Assert.Single(element.Params);
    }

    [Fact]
    public void ElementWithoutIdIsRefused()
    {
        // The element has params but no id, so deserialising it throws.
        Assert.Throws<JsonSerializationException>(() =>
            JsonConvert.DeserializeObject<ImportDto>("{\"elements\":[{\"params\":[]}]}"));
    }

    [Fact]
    public void QueryDropsUnsetFiltersButKeepsProjectAndFlag()
    {
        var o = JObject.Parse(JsonConvert.SerializeObject(new QueryDto { QueryType = "definitions" }));

        // project_id is written even though it is unset, and include_elements defaults to false.
        // The unset element_ids and system_query are omitted.
        Assert.True(o.ContainsKey("project_id"));
        Assert.False((bool)o["include_elements"]);
        Assert.False(o.ContainsKey("element_ids"));
        Assert.False(o.ContainsKey("system_query"));
    }
}

using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO
{
    /// <summary>A segment of the classifiers the user's company may use.</summary>
    public class SegmentDto
    {
        public string UUID { get; set; }
        public string Title { get; set; }
    }

    public class ClassifierDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }

    public class TableDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }

    /// <summary>A class of a table, with its sub-classes and the metafields of its configuration.</summary>
    public class ClassDto
    {
        public string FullCode { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Synonims { get; set; }
        public List<ClassDto> Children { get; set; } = new List<ClassDto>();
        public List<MetafieldDto> Metafields { get; set; } = new List<MetafieldDto>();
        public string ConfigGUID { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TableMetafieldType
    {
        Text,
        Link,
        Coupling,
        Multitable
    }

    /// <summary>
    /// A metafield of a class. Value is text, a link's address, or for a coupling the JSON of the
    /// coupled class (MetafieldMapDto).
    /// </summary>
    public class MetafieldDto
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public TableMetafieldType MetafieldType { get; set; }
        public string Value { get; set; }
    }

    /// <summary>The class a coupling metafield points to, as the service writes it.</summary>
    public class MetafieldMapDto
    {
        public string full_code { get; set; }
        public string title { get; set; }
    }
}

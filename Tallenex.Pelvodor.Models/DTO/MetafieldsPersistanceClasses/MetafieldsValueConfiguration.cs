using System.Collections.Generic;

namespace Tallenex.PELVOLOR.Pelvodor.Models.DTO.MetafieldsPersistanceClasses
{
    /// <summary>The parameters chosen for the metafields of one class configuration.</summary>
    public class MetafieldsValueConfiguration
    {
        public string GUID { get; set; }
        public string ConfigurationName { get; set; }
        public bool IsDefaultConfiguration { get; set; }
        public bool WriteMetafields { get; set; }
        public List<MetafieldEntryConfiguration> Items { get; set; } = new List<MetafieldEntryConfiguration>();
    }

    /// <summary>The parameters (by GUID) chosen for one metafield.</summary>
    public class MetafieldEntryConfiguration
    {
        public string MetafielGUID { get; set; }
        public string SelectedPropertyGuid { get; set; }
        public string SelectedPropertyAdditionalGuid { get; set; }
    }
}

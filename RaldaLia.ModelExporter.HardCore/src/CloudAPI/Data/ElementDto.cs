using System.Collections.Generic;

namespace RaldaLia.ModelExporter.HardCore.CloudAPI.Data
{
    /// <summary>
    /// One element to synchronise; Category is its built-in category name.
    /// </summary>
    public class ElementDto
    {
        public string UniqueId { get; set; }
        public string Category { get; set; }
        public List<ParameterSyncDto> Parameters { get; set; }
        public SyncAction Action { get; set; }
    }
}

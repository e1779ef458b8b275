using System.Collections.Generic;
using Tallenex.PELVOLOR.Pelvodor.Models.Enums;

namespace Tallenex.PELVOLOR.Pelvodor.Models.DTO
{
    /// <summary>
    /// One autofill row: the target property (PropertyId, a parameter GUID) and its source. For a
    /// copy the source is another parameter's GUID; for a custom value it is the id of a value
    /// source (the typed value in CopyFromPropertyValue, the classifier, the table, a coordinate).
    /// </summary>
    public class AutofillAndCopyEntry
    {
        public PropertyAssignmentType AssignmentType { get; set; }
        public string PropertyId { get; set; }
        public string CopyFromPropertyId { get; set; }
        public string CopyFromPropertyValue { get; set; }
    }

    /// <summary>A saved set of autofill rows.</summary>
    public class AutofillAndCopyConfiguration
    {
        public string GUID { get; set; }
        public string ConfigurationName { get; set; }
        public bool IsDefaultConfiguration { get; set; }
        public List<AutofillAndCopyEntry> Items { get; set; } = new List<AutofillAndCopyEntry>();
    }
}

/*
 * Describes one parameter column by its name, location, group, sharing, read-only state, units and
 * data type, and gives each element's parameter through an indexer keyed by element GUID.
 */
using System.Collections.Immutable;
using System.Text.RegularExpressions;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface IParamHeader
    {
        IParameterModel this[string elementGuid] { get; }
        string Name { get; }
        string NoSpace_Name { get; }
        ParamLocation Location { get; }
        string Group { get; }
        string UniqueId { get; }
        bool IsShared { get; }
        bool IsReadOnly { get; }
        string Units { get; }
        string DataType { get; }
        string GUID { get; }
    }
}

/*
 * Holds the ordered, settable array of parameter headers for a table.
 */
using System.Collections.Immutable;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface ITableHeaders
    {
        ImmutableArray<IParamHeader> ParamHeaders { get; set; }
    }
}

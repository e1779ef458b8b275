/*
 * Holds one parameter value with its storage type, a settable Value beside a raw one, a read-only
 * flag and options.
 */
using System.Collections.Generic;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface IParameterModel
    {
        IEnumerable<dynamic> Options { get; }
        MyStorageType Type { get; }
        object Value { get; set; }
        object ValueRaw { get; }
        bool ReadOnly { get; }
    }
}

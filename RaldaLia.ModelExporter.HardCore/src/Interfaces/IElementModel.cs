using System.Collections.Generic;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// One table row: an element's parameter models, by position or by header UniqueId.
    /// </summary>
    public interface IElementModel : IReadOnlyList<IParameterModel>
    {
        string Guid { get; }
        long CategroyId { get; }
        IParameterModel this[string parameterGuid] { get; }
    }
}

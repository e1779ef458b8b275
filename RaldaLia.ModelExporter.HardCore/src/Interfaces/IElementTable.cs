using RaldaLia.ModelExporter.HardCore.Models;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// The element table: its rows, and (from ITableHeaders) its columns.
    /// </summary>
    public interface IElementTable : ITableHeaders
    {
        GenericObservableArrayModel<IElementModel> Elements { get; }
    }
}

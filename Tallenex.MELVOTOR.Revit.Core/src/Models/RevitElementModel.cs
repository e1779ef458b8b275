/*
 * Represents one element, by unique id, as a read-only list of parameter models whose columns are
 * the table headers. Each cell is produced by asking a header for this element. The category id is
 * read once, at construction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using RaldaLia.ModelExporter.HardCore.Constants;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;

namespace Tallenex.MELVOTOR.Revit.Core.Models;

public class RevitElementModel : IElementModel
{
    private Dictionary<string, IParameterModel> _cache;
    private readonly string _guid;
    private ITableHeaders _headers;

    public string Guid => _guid;
    public long CategroyId { get; private set; }

    public RevitElementModel(string guid, Document doc, ITableHeaders parameters)
    {
        _headers = parameters;
        _guid = guid;
        // The element must exist in doc and have a category, or this line throws.
        CategroyId = doc.GetElement(guid).Category.Id.IntOrLong();
        _cache = new Dictionary<string, IParameterModel>(20);
    }
    public override int GetHashCode()
    {
        return Guid.GetHashCode();
    }

    /// <summary>
    /// Equality and the hash code rest on the unique id alone, so two models of the same element
    /// are equal whatever their headers.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return obj is IElementModel s && string.Equals(Guid, s.Guid);
    }
    public IEnumerator<IParameterModel> GetEnumerator()
    {
        return new ElementParamEnumerator(Guid, _headers.ParamHeaders.GetEnumerator());
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return new ElementParamEnumerator(Guid, _headers.ParamHeaders.GetEnumerator());
    }

    public IParameterModel this[string parameterGuid]
    {
        get
        {
            var h = _headers.ParamHeaders.FirstOrDefault(x => x.UniqueId == parameterGuid);
            // An unknown parameter id yields ConstantParameterModel.Empty rather than throwing,
            // whereas the integer indexer relies on the header array's bounds.
            if (h == null) return ConstantParameterModel.Empty;
            return h[Guid];
        }
    }
    IParameterModel IReadOnlyList<IParameterModel>.this[int index] { get => _headers.ParamHeaders[index][_guid]; }
    public int Count => _headers.ParamHeaders.Length;

}

/*
 * Exposes an element itself as a read-only ElementId-typed parameter whose value, raw and
 * displayed alike, is the element's name. A null element is rejected at construction with a
 * NullReferenceException; writes are ignored and no options are offered.
 */
using Autodesk.Revit.DB;
using RaldaLia.ModelExporter.HardCore.Constants;
using RaldaLia.ModelExporter.HardCore.Interfaces;

namespace Tallenex.MELVOTOR.Revit.Core.Models;

public class ParamAsElementModel : IParameterModel
{
    private Element? _element;

    public ParamAsElementModel(Element? e)
    {
        if (e == null) throw new NullReferenceException($"{nameof(Element)} {nameof(e)} = null");
        _element = e;
    }
    public IEnumerable<object> Options => Array.Empty<object>();

    public MyStorageType Type => MyStorageType.ElementId;

    public object Value
    {
        get
        {
            if (_element == null) return ParametersConstants.EmptyValue;
            return _element.Name;
        }
        set { }
    }

    public object ValueRaw => Value;

    public bool ReadOnly => true;
}

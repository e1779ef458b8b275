/*
 * Presents a read-only ElementId parameter. From a parameter it resolves the referenced element in
 * the document of the parameter's owner, but both Value and ValueRaw return the parameter's
 * display string. A null parameter throws at construction, and writes are ignored.
 */
using Autodesk.Revit.DB;
using RaldaLia.ModelExporter.HardCore.Constants;
using RaldaLia.ModelExporter.HardCore.Interfaces;

namespace Tallenex.MELVOTOR.Revit.Core.Models;

public class ParamAsIdModel : IParameterModel
{
    private Element _element;
    private Parameter _parameter;
    public ParamAsIdModel(Parameter p)
    {
        if (p == null) throw new NullReferenceException($"{nameof(Parameter)} {nameof(p)} = null");
        _parameter = p;
        _element = p.Element.Document.GetElement(p.AsElementId());
    }
    public ParamAsIdModel(Element e)
    {
        _element = e;
    }
    public IEnumerable<object> Options => Array.Empty<object>();

    public MyStorageType Type => MyStorageType.ElementId;

    public object Value
    {
        get => _parameter.AsValueString();
        set { }
    }

    public object ValueRaw => Value;

    public bool ReadOnly => true;
}

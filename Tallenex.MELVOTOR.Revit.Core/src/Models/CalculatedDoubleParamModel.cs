/*
 * Presents a computed length, held in Revit's internal units, as a read-only Double parameter for
 * the given document. Value is the display string formatted through
 * ConvertFromApiToVisibleStringValue, ValueRaw is the number converted by MyUnit.CovertFromAPI,
 * and assignments are ignored.
 */
using RaldaLia.ModelExporter.HardCore.Constants;
using RaldaLia.ModelExporter.HardCore.Interfaces;

using Autodesk.Revit.DB;

using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.MELVOTOR.Revit.Core.Models;

public class CalculatedDoubleParamModel : IParameterModel
{
    private double _value;
    private Document _doc;

    public CalculatedDoubleParamModel(Document doc, double value)
    {
        _doc = doc;
        _value = value;
    }

    public IEnumerable<object> Options => Array.Empty<object>();

    public bool ReadOnly => true;

    public MyStorageType Type => MyStorageType.Double;

    public object Value
    {
        get => _value.ConvertFromApiToVisibleStringValue(_doc, SpecTypeId.Length);
        set { }
    }

    public object ValueRaw => MyUnit.CovertFromAPI(_doc, SpecTypeId.Length, _value);
}

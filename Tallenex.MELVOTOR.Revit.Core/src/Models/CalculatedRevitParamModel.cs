/*
 * Gives a read-only view of a Revit parameter with two readings: Value is the text Revit shows to
 * users, and ValueRaw is the stored value with doubles converted out of internal units. Writes are
 * ignored and no options are offered.
 */
using RaldaLia.ModelExporter.HardCore.Constants;
using RaldaLia.ModelExporter.HardCore.Interfaces;

using Autodesk.Revit.DB;

using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.MELVOTOR.Revit.Core.Models;

public class CalculatedRevitParamModel : IParameterModel
{
    private Parameter _p;
    private string _value;


    public CalculatedRevitParamModel(Parameter parameter)
    {
        _p = parameter;
    }

    public IEnumerable<object> Options => Array.Empty<object>();

    public MyStorageType Type => (MyStorageType)_p.StorageType;

    public object Value
    {
        get
        {
            // An empty parameter reads as string.Empty here but as ParametersConstants.EmptyValue
            // in ValueRaw.
            if (!_p.HasValue) return string.Empty;

            switch (Type)
            {
                case MyStorageType.Double:
                    return _p.AsValueString();
                case MyStorageType.String:
                    return _p.AsString();
                case MyStorageType.Integer:
                    return _p.AsValueString();
                case MyStorageType.ElementId:
                    return _p.AsValueString();
            }
            return string.Empty;
        }
        set { }
    }

    public object ValueRaw
    {
        get
        {
            if (!_p.HasValue) return ParametersConstants.EmptyValue;

            switch (Type)
            {
                case MyStorageType.Double:
                    // The parameter itself is passed to the conversion together with its
                    // internal-unit double.
                    return _p.AsDouble().ConvertFromInternalUnitsParameter(_p);
                case MyStorageType.String:
                    return _p.AsString();
                case MyStorageType.Integer:
                    return _p.AsInteger();
                case MyStorageType.ElementId:
                    // ElementId values stay as display strings in the raw reading too, while
                    // integers come back as the stored int.
                    return _p.AsValueString();

            }
            return ParametersConstants.EmptyValue;
        }
    }

    public bool ReadOnly => true;
}

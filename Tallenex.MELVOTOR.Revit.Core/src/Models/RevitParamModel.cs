using System.Globalization;

using Autodesk.Revit.DB;

using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using RaldaLia.ModelExporter.HardCore.Constants;
using RaldaLia.ModelExporter.HardCore.Interfaces;

using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.MELVOTOR.Revit.Core.Models;

/// <summary>
/// The read and write model of a stored parameter. Values are read at once; writes go through
/// the executor, so they happen where the host's API may be used.
/// </summary>
public class RevitParamModel : IParameterModel
{
    private readonly Parameter _p;
    private readonly IAsyncExecutor _exe;

    public RevitParamModel(Parameter p, IAsyncExecutor exe)
    {
        _p = p;
        _exe = exe;
    }

    public MyStorageType Type => (MyStorageType)_p.StorageType;

    public bool ReadOnly => _p.IsReadOnly;

    /// <summary>
    /// Options are offered only for the element's type parameter, as the ids of its valid types.
    /// </summary>
    public IEnumerable<object> Options => _p.Id.IntOrLong() == -1002001L
        ? _p.Element.GetValidTypes().Select(x => (object)x.IntOrLong())
        : Array.Empty<object>();

    /// <summary>
    /// Reads give the value as the host shows it (a string as it is). A write to a read-only
    /// parameter is ignored; a double takes a number in internal units or text as the host shows
    /// it.
    /// </summary>
    public object Value
    {
        get
        {
            if (!_p.HasValue) return ParametersConstants.EmptyValue;
            switch (Type)
            {
                case MyStorageType.String:
                    return _p.AsString();
                case MyStorageType.Double:
                case MyStorageType.Integer:
                case MyStorageType.ElementId:
                    return _p.AsValueString();
            }
            return ParametersConstants.EmptyValue;
        }
        set
        {
            if (ReadOnly) return;
            _exe.Run(() =>
            {
                switch (Type)
                {
                    case MyStorageType.Double:
                        return value is string text ? _p.SetValueString(text) : _p.Set(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    case MyStorageType.Integer:
                        return _p.Set(Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    case MyStorageType.String:
                        return _p.Set(Convert.ToString(value, CultureInfo.InvariantCulture));
                    case MyStorageType.ElementId:
                        return _p.Set((ElementId)value);
                }
                return false;
            });
        }
    }

    /// <summary>
    /// Doubles are converted from internal units into the unit the parameter is shown in.
    /// </summary>
    public object ValueRaw
    {
        get
        {
            if (!_p.HasValue) return ParametersConstants.EmptyValue;
            switch (Type)
            {
                case MyStorageType.Double:
                    return _p.AsDouble().ConvertFromInternalUnitsParameter(_p);
                case MyStorageType.String:
                    return _p.AsString();
                case MyStorageType.Integer:
                    return _p.AsInteger();
                case MyStorageType.ElementId:
                    return _p.AsValueString();
            }
            return ParametersConstants.EmptyValue;
        }
    }
}

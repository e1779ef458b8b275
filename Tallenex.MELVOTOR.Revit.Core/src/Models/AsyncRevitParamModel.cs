/*
 * Wraps one Revit parameter so it can be read and written through an IAsyncExecutor. Every read of
 * Value runs the parameter access inside the executor and hands back a task. Writes are dispatched
 * to the executor according to the parameter's storage type. Options supplies valid type ids for
 * one specific parameter and nothing for the rest.
 */
using Autodesk.Revit.DB;
using Tallenex.MELVOTOR.Pelvodor.Utilities.Extensions;
using Tallenex.MELVOTOR.ModelExporter.HardCore.Constants;
using Tallenex.MELVOTOR.ModelExporter.HardCore.Interfaces;

namespace Tallenex.MELVOTOR.Revit.Core.Models;

[Obsolete($"The two way binding with {nameof(Task)}<object> is tricky stuff. It would be safer for Revit.DB access, but i'm not sure how to implement it correctly")]
public class AsyncRevitParamModel(Parameter p, IAsyncExecutor exe) : IAsyncParameterModel
{
    private Parameter _p = p;
    private IAsyncExecutor _exe = exe;

    public MyStorageType Type => _p.StorageType;

    public Task<object> Value
    {
        // Double, Integer and ElementId storage yield the formatted display string from
        // AsValueString, not the raw number or id; only String storage returns the stored text. A
        // parameter without a value, or any other storage type, yields
        // ParametersConstants.EmptyValue.
        get => _exe.Run<object>(() =>
        {
            if (!_p.HasValue) return ParametersConstants.EmptyValue;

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
            return ParametersConstants.EmptyValue;
        });
        set
        {
            // Writes to read-only parameters are dropped silently, before anything reaches the
            // executor.
            if (ReadOnly) return;
            switch (Type)
            {
                case MyStorageType.Double:
                    // value.Result blocks inside the executor callback until the assigned task
                    // completes; a display string is applied as a value string, otherwise the cast
                    // must match the storage type or it throws.
                    _exe.Run(() => value.Result is string s ? _p.SetValueString(s) : _p.Set((double)value.Result));
                    break;
                case MyStorageType.Integer:
                    // Same rule as Double, except that a non-string value must cast to int.
                    _exe.Run(() => value.Result is string s ? _p.SetValueString(s) : _p.Set((int)value.Result));
                    break;
                case MyStorageType.String:
                    _exe.Run(() => _p.Set((string)value.Result));
                    break;
                case MyStorageType.ElementId:
                    _exe.Run(() => _p.Set((ElementId)value.Result));
                    break;
                // Storage types outside the four handled ones leave the parameter unchanged.
                default:
                    break;
            }
        }
    }

    public bool ReadOnly => _p.IsReadOnly;

    public IEnumerable<object> Options
    {
        get
        {
            // Only the parameter whose id is -1002001 offers choices: the element's valid type
            // ids, each passed through IntOrLong and boxed as object.
            if (_p.Id.IntOrLong() == -1002001L)
            {
                return _p.Element.GetValidTypes().Select(x => (object)x.IntOrLong());
            }

            return Array.Empty<object>();
        }
    }
}

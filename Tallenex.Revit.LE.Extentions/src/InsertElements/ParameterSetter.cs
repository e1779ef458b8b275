using System;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.InsertElements
{
    /// <summary>
    /// A class stores function which can set parameter value on particular element
    /// </summary>
    public class ParameterSetter
    {
        #region Write Family Instance Parameters

        /// <summary>
        /// Converts parameterValue from dut into internal units, then back out into the parameter's
        /// own display unit, and stores the result as internal units again. When useTransaction is
        /// false, the caller must already have an open transaction.
        /// </summary>
        public static void WriteDoubleParameterToFamilyInstance(FamilyInstance _fi, string parameterName, DisplayUnitType dut, double parameterValue, bool useTransaction = true)
        {
            if (useTransaction)
            {
                GlobalTransaction.StartTransaction();
            }

            if (_fi != null)
            {
                try
                {
                    // A missing parameter is skipped without error, and any exception from Set is
                    // only logged, so the transaction is still committed.
                    Parameter _param = _fi.get_Parameter(parameterName);
                    if (_param != null)
                    {
                        //mm
                        var val2 = MyUnit.CovertToAPI(parameterValue, dut);
                        var val3 = MyUnit.CovertFromAPI(_param.DisplayUnitType, val2);
                        //ft
                        _param.Set(MyUnit.CovertToAPI(val3, _param.DisplayUnitType));
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(ex);
                }
            }
            if (useTransaction)
            {
                GlobalTransaction.CommitTransaction();
            }
        }

        /// <summary>
        /// writes double parameter value without conversion to native
        /// parameter units - assumes value has already been convert to
        /// proper units.
        /// </summary>
        /// <param name="_fi">target family instance</param>
        /// <param name="parameterName">parameter name</param>
        /// <param name="dut">display units</param>
        /// <param name="parameterValue">parameter value</param>
        public static void WriteDoubleParameterToFamilyInstanceAsIs(FamilyInstance _fi, string parameterName, DisplayUnitType dut, double parameterValue)
        {
            // This overload always opens and commits its own transaction, so it must not be called
            // inside one the caller already started.
            GlobalTransaction.StartTransaction();

            if (_fi != null)
            {
                try
                {
                    Parameter _param = _fi.get_Parameter(parameterName);
                    if (_param != null)
                    {
                        // parameterValue is read in the parameter's own display unit; the dut
                        // argument is not used.
                        _param.Set(MyUnit.CovertToAPI(parameterValue, _param.DisplayUnitType));
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(ex);
                }
            }
            GlobalTransaction.CommitTransaction();
        }
        #endregion
    }
}

/*
 * Groups the numeric width thresholds and Revit parameter name strings as compile-time constants,
 * so every caller shares one value and one spelling of each.
 */
using System;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Calculate.KValue
{
    public class Constants
    {
        /// <summary>
        /// These are const, so their values are copied into calling code at compile time, and
        /// callers must be rebuilt to see a change.
        /// </summary>
        public const double element_width_for_both_side_counting = 0.2;
        public const double element_max_width_to_search = 0.1;

        public const string SpecificHeat_ParameterName = "Csph";

        public const string KValue_Internal_ParameterName = "ki";
        public const string KValue_External_ParameterName = "ke";
        public const string Type_Comments_ParameterName = "Type Comments";

        public const string Rsi_ParameterName = "Rsi";
        public const string Rse_ParameterName = "Rse";
        public const string UCorected_ParameterName = "Uc-Value";
    }
}

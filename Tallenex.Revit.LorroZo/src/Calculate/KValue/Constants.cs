/*
 * Holds the fixed values for the K value calculation: two element width limits and the names of
 * the parameters it uses.
 */
using Tallenex.Revit.LorroZo.BID.WallJoins.Configuration;
using Tallenex.Revit.LorroZo.BID.WallJoins.Enums;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace Tallenex.Revit.LorroZo.Calculate.KValue
{
    public class Constants
    {
        public const double element_width_for_both_side_counting = 0.2;
        public const double element_max_width_to_search = 0.1;

        /// <summary>
        /// These strings must match the model's parameter names exactly, including case and spaces.
        /// </summary>
        public const string SpecificHeat_ParameterName = "Csph";
        public const string KValue_Internal_ParameterName = "ki";
        public const string KValue_External_ParameterName = "ke";
        public const string Type_Comments_ParameterName = "Type Comments";
        public const string Rsi_ParameterName = "Rsi";
        public const string Rse_ParameterName = "Rse";
        public const string UCorected_ParameterName = "Uc-Value";
    }
}

/*
 * Builds a default rule-parameter set for four insulation-thickness parameters and keeps the
 * latest one in a static field that all callers share.
 */
using System;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Autodesk.Revit.DB;


namespace Tallenex.Revit.LE.Extentions.IFC
{
    #region -----------------------  class---------
    public class ConstantsIfc
    {
        /// <summary>
        /// Stays null until InitDefault runs, and each call replaces it with a new set built for
        /// the given document.
        /// </summary>
        public static RuleParameterSet ParameterSet = null;

        /// <summary>
        /// These names are the keys passed to AddRuleParameter, so renaming one changes the key of
        /// the parameter built from it.
        /// </summary>
        public static String PipeInsulationThickness_ParameterName = "PipeInsulationThickness";
        public static String DuctInsulationThicknessRectangular_ParameterName = "DuctInsulationThicknessRectangular";
        public static String DuctInsulationThicknessRound_ParameterName = "DuctInsulationThicknessRound";
        public static String DuctInsulationThicknessOval_ParameterName = "DuctInsulationThicknessOval";

        public static RuleParameterSet InitDefault(Document _document)
        {
            RuleParameterSet ParameterSetA = new RuleParameterSet();
            ParameterSetA.CaptionWidth = 250;
            ParameterSetA.ValueWidth = 75;

            // Pipe insulation uses the pipe-size unit type, and the three duct shapes use the
            // duct-size unit type. All other arguments are the same for the four calls.
            ParameterSetA.AddRuleParameter(_document, ConstantsIfc.PipeInsulationThickness_ParameterName, "Current Pipe Insulation Thickness", UnitType.UT_PipeSize, 0, true, false, null);
            ParameterSetA.AddRuleParameter(_document, ConstantsIfc.DuctInsulationThicknessRectangular_ParameterName, "Current Rectangular Duct Insulation Thickness", UnitType.UT_HVAC_DuctSize, 0, true, false, null);
            ParameterSetA.AddRuleParameter(_document, ConstantsIfc.DuctInsulationThicknessRound_ParameterName, "Current Round Duct Insulation Thickness", UnitType.UT_HVAC_DuctSize, 0, true, false, null);
            ParameterSetA.AddRuleParameter(_document, ConstantsIfc.DuctInsulationThicknessOval_ParameterName, "Current Oval Duct Insulation Thickness", UnitType.UT_HVAC_DuctSize, 0, true, false, null);
            // The static field is assigned only after all four parameters are added. If
            // AddRuleParameter throws, the previously cached set stays in place.
            ParameterSet = ParameterSetA;
            return ParameterSetA;
        }

        
    }
    #endregion
}

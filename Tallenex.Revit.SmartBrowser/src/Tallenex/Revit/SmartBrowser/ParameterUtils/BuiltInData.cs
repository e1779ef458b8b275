/*
 * Carries one parameter's Revit built-in parameter, parameter group, parameter type and display
 * unit type, along with display strings for group, units and type and a shared flag. The enum
 * fields default to INVALID or undefined and the strings to empty, so an unfilled instance is easy
 * to recognize.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
    public class BuiltInData
    {
        public BuiltInParameter BuiltInParam = BuiltInParameter.INVALID;
        public BuiltInParameterGroup BuiltInParamGroup = BuiltInParameterGroup.INVALID;
        /// <summary>
        /// This field has no initializer, so it takes the enum's default (zero) value rather than
        /// an explicit invalid marker like the fields around it.
        /// </summary>
        public ParameterType BuiltInParameterType;
        public DisplayUnitType DisplayUnitTypeParameter = DisplayUnitType.DUT_UNDEFINED;

        public bool isShared = false;

        public string ParameterGroup = string.Empty;
        public string ParameterUnits = string.Empty;
        public string ParameterType = string.Empty;

        public BuiltInData()
        {
        }

        public BuiltInData(BuiltInParameter builtInParam, BuiltInParameterGroup builtInParamGroup, ParameterType builtInParameterType, DisplayUnitType displayUnitTypeParameter, bool isShared, string parameterGroup, string parameterUnits, string parameterType)
        {
            this.BuiltInParam = builtInParam;
            this.BuiltInParameterType = builtInParameterType;
            this.BuiltInParamGroup = builtInParamGroup;
            this.DisplayUnitTypeParameter = displayUnitTypeParameter;
            this.isShared = isShared;
            this.ParameterGroup = parameterGroup;
            this.ParameterUnits = parameterUnits;
            this.ParameterType = parameterType;
        }
    }
}

/*
 * Builds ElementParameterFilters with an equals rule on the parameter whose id is made from the
 * given long by ElementIdWrapper.Create. One overload compares against an ElementId and the other
 * against a yes/no value.
 */
using Autodesk.Revit.DB;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public static class ParameterFilterUtils
    {
        /// <summary>
        /// Revit yes/no parameters hold integers, so true is compared as 1 and false as 0.
        /// </summary>
        public static ElementParameterFilter CreateEqualsFilter(long bic, bool value)
        {
            return new ElementParameterFilter(
                ParameterFilterRuleFactory.CreateEqualsRule(
                    ElementIdWrapper.Create(bic), 
                    GetIntFromBool(value)
                    ));
        }
        public static ElementParameterFilter CreateEqualsFilter(long bic, ElementId value)
        {
            return new ElementParameterFilter(
                ParameterFilterRuleFactory.CreateEqualsRule(
                    ElementIdWrapper.Create(bic), 
                    value
                    ));
        }
        static int GetIntFromBool(bool value)
        {
            if (value)
            {
                return 1;
            }
            return 0;
        }
    }
}

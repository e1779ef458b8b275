using Autodesk.Revit.DB;

using System;

namespace Tallenex.MELVOTOR.ElementUtils {

    public static class ParameterUtilsAc {

        /// <summary>
        /// Returns null for a null element or on any error.
        /// </summary>
        public static Parameter GetParameter(Element element, BuiltInParameter oBuiltInParameter) {
            Parameter parameter = null;
            try {
                if (element != null) {
                    parameter = element.get_Parameter(oBuiltInParameter);
                }
            } catch {
            }

            return parameter;
        }

        public static Parameter GetParameter(Element element, String parameterName) {
            return element?.LookupParameter(parameterName);
        }

        public static Parameter GetParameter_InstanceOrType(this Element element, String parameterName) {
            bool _ = false;
            return GetParameter_InstanceOrType(element, parameterName, ref _);
        }

        /// <summary>
        /// isType reports whether the value came from the element's type; it stays unchanged when
        /// nothing is found.
        /// </summary>
        public static Parameter GetParameter_InstanceOrType(Element element, String parameterName, ref bool isType) {
            try {
                Parameter parameter = GetParameter(element, parameterName);
                if (parameter != null) {
                    isType = false;
                    return parameter;
                }

                Element typeElement = ElementInfoUtils.GetObjectTypeAsElement(element);
                if (typeElement != null) {
                    parameter = GetParameter(typeElement, parameterName);
                    if (parameter != null) {
                        isType = true;
                        return parameter;
                    }
                }
            } catch {
            }

            return null;
        }

        public static ForgeTypeId GetParameterTypeForgeId(this Definition definition) {
            try {

                // Returns an empty ForgeTypeId on failure, so callers need no exception handling.
                return definition.GetDataType();
            } catch (Exception) {
            }
            return new ForgeTypeId();
        }
    }
}

/*
 * Reads and writes Revit element parameters by built-in id or by name, with an instance-then-type
 * fallback. Readers return null or a default when a parameter is missing, and several convert a
 * value by its storage type through the private AsText and GetValue helpers. The setter dispatches
 * on the runtime type of the value and refuses missing or read-only parameters.
 */
using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.MELVOTOR.ElementUtils {

    public static class ParameterUtilsAc {

        /// <summary>
        /// Null for a null element, for a parameter the element lacks, or for an exception from the
        /// lookup.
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

        public static Parameter GetParameter(this Element element, String parameterName) {
            // A null element gives null rather than an exception.
            return element?.LookupParameter(parameterName);
        }

        /// <summary>
        /// The first of the names the element has a parameter of; null when it has none.
        /// </summary>
        public static Parameter GetParameter(Element element, List<String> parameterNames) {
            // Names are tried in list order, and the search stops at the first hit; a null list
            // throws.
            return parameterNames.Select(name => GetParameter(element, name)).FirstOrDefault(p => p != null);
        }

        public static Parameter GetParameter_InstanceOrType(this Element element, String parameterName) {
            // The discarded flag lets callers skip the ref overload when they do not need to know
            // where the parameter came from.
            bool _ = false;
            return GetParameter_InstanceOrType(element, parameterName, ref _);
        }

        /// <summary>
        /// The instance wins over the type: with a parameter named "Width" on both, the instance's
        /// is returned and isType is false. isType is left untouched, and null is returned, when
        /// neither has the parameter or an exception occurs.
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

        /// <summary>
        /// The value as a double; 0 when the parameter is missing or holds no number.
        /// </summary>
        public static double GetParameterValueAsDoubleNotNullable(this Element element, BuiltInParameter builtInParameter) {
            // AsDouble is called without checking the storage type.
            return GetParameter(element, builtInParameter)?.AsDouble() ?? 0.0;
        }

        public static double GetParameterValueAsDoubleNotNullable(Element element, String parameterName) {
            return GetParameter(element, parameterName)?.AsDouble() ?? 0.0;
        }

        /// <summary>
        /// Only an integer-stored parameter is read; a missing one or any other storage type gives
        /// defaultValue.
        /// </summary>
        public static int GetParameterValueAsInteger(Element element, BuiltInParameter builtInParameter, int defaultValue) {
            Parameter parameter = GetParameter(element, builtInParameter);
            return parameter != null && parameter.StorageType == StorageType.Integer ? parameter.AsInteger() : defaultValue;
        }

        /// <summary>
        /// True only when the parameter holds 1 (a yes/no parameter set to yes).
        /// </summary>
        public static bool GetParameterValueAsBooleanNotNullable(Element element, BuiltInParameter builtInParameter) {
            // A missing parameter makes the left side null, which is not equal to 1, so the result
            // is false.
            return GetParameter(element, builtInParameter)?.AsInteger() == 1;
        }

        public static bool GetParameterValueAsBooleanNotNullable(Element element, String parameterName) {
            // Same rule by name: any value other than 1, or no parameter, gives false.
            return GetParameter(element, parameterName)?.AsInteger() == 1;
        }

        /// <summary>
        /// A text value as it is, another value as it is shown; null when the parameter is missing.
        /// </summary>
        public static string GetParameterValueString(Element element, String parameterName) {
            return AsText(GetParameter(element, parameterName));
        }

        public static string GetParameterValueString(Element element, BuiltInParameter builtInParameter) {
            return AsText(GetParameter(element, builtInParameter));
        }

        /// <summary>
        /// The boxed value follows the storage type: double, int, string or ElementId; null when
        /// the parameter is missing.
        /// </summary>
        public static object GetParameterValue(Element element, BuiltInParameter builtInParameter) {
            return GetValue(GetParameter(element, builtInParameter));
        }

        /// <summary>
        /// The value of the instance's parameter, else of its type's; null when neither has it.
        /// </summary>
        public static object GetParameterValueInstaceOrType(Element element, String parameterName) {
            return GetValue(GetParameter_InstanceOrType(element, parameterName));
        }

        /// <summary>
        /// Like GetParameterValueInstaceOrType, but 0.0 when neither the instance nor its type has
        /// the parameter.
        /// </summary>
        public static double GetParameterValueInstaceOrTypeDoubleNotNulable(Element element, String parameterName) {
            return GetParameter_InstanceOrType(element, parameterName)?.AsDouble() ?? 0.0;
        }

        /// <summary>
        /// Sets the value by its kind (a bool as 1 or 0); false when the parameter is missing,
        /// read-only or of another kind.
        /// </summary>
        public static bool SetParameterValue(Parameter parameter, object value) {
            if (parameter == null || parameter.IsReadOnly) {
                return false;
            }
            // Cases match on the runtime type of value; any other type, including null, falls
            // through to false. Each Set call returns Revit's own success flag and needs an open
            // transaction.
            switch (value) {
                case double d: return parameter.Set(d);
                case int i: return parameter.Set(i);
                case bool b: return parameter.Set(b ? 1 : 0);
                case ElementId id: return parameter.Set(id);
                case string text: return parameter.Set(text);
            }
            return false;
        }

        public static bool SetParameterValue(this Element element, String parameterName, object value) {
            // The parameter is found by name on the instance only, not on its type.
            return SetParameterValue(GetParameter(element, parameterName), value);
        }

        public static bool IsVisible(Parameter parameter) {
            // Only internal definitions carry the flag; external definitions and null give false.
            return (parameter?.Definition as InternalDefinition)?.Visible == true;
        }

        private static string AsText(Parameter parameter) {
            // The storage type decides: String uses AsString, and every other type uses
            // AsValueString.
            return parameter == null ? null : parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
        }

        private static object GetValue(Parameter parameter) {
            // A null parameter switches on null and, like StorageType.None, matches no case, so
            // null is returned.
            switch (parameter?.StorageType) {
                case StorageType.Double: return parameter.AsDouble();
                case StorageType.Integer: return parameter.AsInteger();
                case StorageType.String: return parameter.AsString();
                case StorageType.ElementId: return parameter.AsElementId();
            }
            return null;
        }

        public static ForgeTypeId GetParameterTypeForgeId(this Definition definition) {
            try {

                // Any failure to read the data type gives an empty ForgeTypeId instead of an
                // exception.
                return definition.GetDataType();
            } catch (Exception) {
            }
            return new ForgeTypeId();
        }
    }
}

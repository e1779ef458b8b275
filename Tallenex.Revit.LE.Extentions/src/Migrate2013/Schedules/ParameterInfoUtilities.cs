/*
 * Copies ParameterInfo values into DataRow cells. The column is found by the parameter's display
 * label from GetParameterInfoName, which also serves as the key for matching parameters between
 * lists. The setter turns the text value into the column's type, and for double columns it applies
 * a unit conversion when the row carries an element. The copy methods call the setter once per
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.Schedules
{
	public static class ParameterInfoUtilities
	{
		/// <summary>
		/// Starts from pi.Name and replaces it with Revit's label when BuiltinParam is set, or when
		/// ParameterId is a defined BuiltInParameter other than -1. Both branches look the label up
		/// by ParameterId. A null pi gives an empty string. If the label lookup throws, the name
		/// already set is returned.
		/// </summary>
		public static string GetParameterInfoName(ParameterInfo pi)
		{
			string parOutputLabel = "";
			try
			{
				if (pi != null)
				{
					parOutputLabel = pi.Name;
					if (pi.BuiltinParam != BuiltInParameter.INVALID)
					{
						parOutputLabel = LabelUtils.GetLabelFor((BuiltInParameter)pi.ParameterId);
					}
					else if (Enum.IsDefined(typeof(BuiltInParameter), pi.ParameterId) && pi.ParameterId != -1)
					{
						parOutputLabel = LabelUtils.GetLabelFor((BuiltInParameter)pi.ParameterId);
					}
				}
			}
			catch { }
			return parOutputLabel;
		}

		public static void SetValueByParameterInfo(ref DataRow dr, ParameterInfo pi)
		{
			if (dr != null && pi != null)
			{
				SetValueByParameterInfo(ref dr, GetParameterInfoName(pi), pi);
			}
		}

        public static void SetValueByParameterInfo(ref DataRow dr, string columnName, ParameterInfo pi)
        {
            if (dr != null && pi != null)
            {
                ElementInfoCS elementInfo = null;
                try
                {
                    // A missing column or a value of another type leaves elementInfo null, which
                    // only skips the unit conversion below.
                    elementInfo = dr["AGAElementHid"] as ElementInfoCS;
                }
                catch { }

                // Rows without this column, and columns of types other than string, double or int,
                // are left unchanged.
                if (dr.Table.Columns.Contains(columnName))
                {
                    var type = dr.Table.Columns[columnName].DataType;
                    if (type == typeof(string))
                    {
                        dr[columnName] = pi.Value;
                    }
                    else if (type == typeof(double))
                    {
                        double outValue = 0;
                        // Text that does not parse, such as an empty value, leaves the cell as it
                        // was.
                        if (double.TryParse(pi.Value, out outValue))
                        {
                            if (elementInfo != null)
                            {
                                Parameter tempRevPar = ElementInfoCS.GetParameter(elementInfo.Element, pi.BuiltinParam);
                                if (tempRevPar == null)
                                {
                                    // When the element itself lacks the parameter, its type
                                    // element is searched instead.
                                    tempRevPar = ElementInfoCS.GetParameter(ElementInfoCS.GetObjectTypeAsElement(elementInfo.Element, null), pi.BuiltinParam);
                                }
                                if (tempRevPar != null)
                                {
                                    // Passes the recorded unit and the found parameter's display
                                    // unit to the conversion and keeps its result; without a found
                                    // parameter the parsed number is stored unchanged.
                                    var converted = MyUnit.CovertBetweenValues(outValue, pi.DisplayUnitType, tempRevPar.DisplayUnitType);
                                    outValue = converted;
                                }
                            }
                            dr[columnName] = outValue;
                        }
                    }
                    else if (type == typeof(int))
                    {
                        int outValue = 0;
                        if (int.TryParse(pi.Value, out outValue))
                        {
                            dr[columnName] = outValue;
                        }
                    }
                }
            }
        }

        public static void CopyFieldsByParametersOnlyNonExistingRefactored(ref DataRow newDr2,
            List<ParameterInfo> nonExistingParameters)
        {
            if (nonExistingParameters != null)
            {
                foreach (ParameterInfo pi in nonExistingParameters) {
                    SetValueByParameterInfo(ref newDr2, pi);
                }
            }
        }

        /// <summary>
        /// Writes a parameter of paramWithoutColumns only if allExportParameters has one with the
        /// same label; the match is by label alone. Any exception ends the loop, so parameters
        /// after the failing one are not written.
        /// </summary>
        public static void CopyFieldsByParametersOnlyNonExistingRefactored(ref DataRow newDr2,
            List<ParameterInfo> paramWithoutColumns, List<ParameterInfo> allExportParameters)
        {
            try
            {
                if (paramWithoutColumns != null && allExportParameters != null)
                {
                    foreach (ParameterInfo p in paramWithoutColumns)
                    {
                        string nonExistingName = GetParameterInfoName(p);
                        ParameterInfo exc = allExportParameters.Find(x => GetParameterInfoName(x) == nonExistingName);
                        if (exc != null)
                        {
                            SetValueByParameterInfo(ref newDr2, p);
                        }
                    }
                }
            }
            catch { }
        }
	}
}

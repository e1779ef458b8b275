/*
 * Describes a formula that computes one numeric parameter of Revit elements and moves that
 * description between elements and XML. Each element keeps its own FormulaData as XML in the
 * parameter named by FormulaDataParameterName; Serialize writes that XML and Deserialize reads it.
 * Calculate loads formula definitions from a file and uses the single one that matches the target
 * parameter only to learn which parameter holds the per-element XML. It then evaluates each
 * element's own stored formula with its normative values and writes the result to the target
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.CalculateValue;
using Tallenex.Revit.LorroZo.Common.FormulaCalculator.Settings;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Common.FormulaCalculator
{
    public class FormulaData
    {
        public string ParameterName;
        public string FormulaDataParameterName;
        public string Formula;
        public List<Variable> Variables;
        public NormativeData NormativeData;

        /// <summary>
        /// Copies the two parameter names and the formula text. Variables are not copied; the clone
        /// starts with an empty list. Normative data items are copied through the NormativeDataItem
        /// copy constructor only when requested; otherwise the clone's NormativeData stays null.
        /// </summary>
        public FormulaData Clone(bool includeNormativeData)
        {
            FormulaData result = new FormulaData();
            result.ParameterName = this.ParameterName;
            result.FormulaDataParameterName = this.FormulaDataParameterName;
            result.Formula = this.Formula;
            result.Variables = new List<Variable>();

            if (includeNormativeData)
            {
                result.NormativeData = new NormativeData();
                result.NormativeData.NormativeDataItems = new List<NormativeDataItem>();

                foreach (var normativeDataitem in this.NormativeData.NormativeDataItems)
                {
                    result.NormativeData.NormativeDataItems.Add(new NormativeDataItem(normativeDataitem));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns what ElementInfoCS.SetParameterValue returns. If serializing or writing throws,
        /// it logs the error and returns false.
        /// </summary>
        public bool Serialize(Element element)
        {
            try
            {
                string xml = Serializer.SerializeXml(this);
                return ElementInfoCS.SetParameterValue(element, this.FormulaDataParameterName, xml);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Serialize(Autodesk.Revit.DB.Element element)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Returns null when the parameter value is empty or missing, when the deserialized object
        /// is not a FormulaData, and, after logging, when any exception occurs.
        /// </summary>
        public static FormulaData Deserialize(Element element, string parameterName)
        {
            try
            {
                string formulaDataString = ElementInfoCS.GetParameterValueString(element, parameterName);
                if (!String.IsNullOrEmpty(formulaDataString))
                {
                    FormulaData formulaData = Serializer.DeserializeXml(formulaDataString, typeof(FormulaData)) as FormulaData;
                    return formulaData;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Deserialize(Autodesk.Revit.DB.Element element, string parameterName)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Exceptions from reading the file are not caught here. Matching on ParameterName is exact
        /// and case-sensitive.
        /// </summary>
        public static List<FormulaData> GetFormulaData(System.Reflection.Assembly assembly, Document document, string FileName, string parameterName)
        {
            string filePath = ProgramData.GetFullPath(assembly, document, FileName);
            FormulaCalculator formulaCalculator = Serializer.DeserializeXml(typeof(FormulaCalculator), filePath) as FormulaCalculator;
            List<FormulaData> formulaData = formulaCalculator.FormulaDataList.Where(item => item.ParameterName == parameterName).ToList();
            return formulaData;
        }

        public static void Calculate(System.Reflection.Assembly assembly, Document document, string FileName, string parameterName, List<Element> elements)
        {
            List<FormulaData> formulaDataList = GetFormulaData(assembly, document, FileName, parameterName);
            // Zero matching definitions, or more than one, stop the whole run. For example, two
            // entries for the same parameter leave every element unchanged.
            if (formulaDataList.Count != 1) return;

            FormulaData formulaData0 = formulaDataList[0];
            string formulaDataParameterName = formulaData0.FormulaDataParameterName;

            foreach (Element element0 in elements)
            {
                // Elements with no stored XML, or with XML that does not deserialize to
                // FormulaData, are skipped.
                string tempFormulaDataString2 = ElementInfoCS.GetParameterValueString(element0, formulaDataParameterName);
                if (String.IsNullOrEmpty(tempFormulaDataString2)) continue;

                FormulaData formulaData = Serializer.DeserializeXml(tempFormulaDataString2, typeof(FormulaData)) as FormulaData; ;
                if (formulaData == null) continue;

                Dictionary<string, object> stringObjectDictionary = new Dictionary<string, object>();
                List<List<object>> list = new List<List<object>>();

                // Each normative item becomes a variable name with a one-value list holding its
                // value. A name repeated within one element's data makes Add throw, which ends the
                // loop for all remaining elements.
                foreach (NormativeDataItem normativeDataItem0 in formulaData.NormativeData.NormativeDataItems)
                {
                    stringObjectDictionary.Add(normativeDataItem0.Name, null);
                    List<object> list2 = new List<object>();
                    list2.Add(normativeDataItem0.Value);
                    list.Add(list2);
                }

                // The calculator reads the formula from its TextBoxParametersCalculateFormula
                // text, so that text is set before Calculate runs.
                CalculateValue.CalculateValue calculateValue = new CalculateValue.CalculateValue(stringObjectDictionary, list, StorageType.Double);
                calculateValue.TextBoxParametersCalculateFormula.Text = formulaData.Formula;
                calculateValue.Calculate();

                List<object> selectedCalculatedValues = calculateValue.SelectedCalculatedValues;
                // A value is written only when exactly one value is calculated; no value or
                // several values leave the element unchanged.
                if (selectedCalculatedValues.Count != 1) continue;
                double doubleValue = Convert.ToDouble(selectedCalculatedValues[0]);

                ElementInfoCS.SetParameterValue(element0, formulaData.ParameterName, doubleValue);
            }

        }

        /// <summary>
        /// Returns the first item whose Name equals the given name, using case-sensitive
        /// comparison, or null if none matches. A missing NormativeData or item list is caught and
        /// logged, and also gives null.
        /// </summary>
        public NormativeDataItem GetItem(string name)
        {
            try
            {
                foreach (NormativeDataItem normativeDataItem in this.NormativeData.NormativeDataItems)
                {
                    if (normativeDataItem.Name == name) return normativeDataItem;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }
    }
}

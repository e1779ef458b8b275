/*
 * Describes one formula for a target parameter, together with the name of the element parameter
 * that stores it as XML and its normative data items. Serialize and Deserialize move an instance
 * to and from that element parameter as an XML string. GetFormulaData reads a FormulaCalculator
 * XML file from the program-data path and keeps the entries for one target parameter. Calculate
 * uses that entry only to learn the storage parameter name. For each element it then reads the
 * stored copy, passes its normative items as variables to the CalculateValue form and writes the
 * single result back as a double.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.FormulaCalculator
{
    public class FormulaData
    {
        public string ParameterName;
        public string FormulaDataParameterName;
        public string Formula;
        public List<Variable> Variables;
        public NormativeData NormativeData;


        /// <summary>
        /// Copies the names and the formula, but Variables always starts empty. Normative items are
        /// copied one by one only when requested; otherwise NormativeData stays null. With the flag
        /// set, this.NormativeData and its item list must not be null.
        /// </summary>
        public FormulaData Clone(bool includeNormativeData)
        {
            FormulaData formulaData = new FormulaData();
            formulaData.ParameterName = this.ParameterName;
            formulaData.FormulaDataParameterName = this.FormulaDataParameterName;
            formulaData.Formula = this.Formula;
            formulaData.Variables = new List<Variable>();
            if (includeNormativeData)
            {
                formulaData.NormativeData = new NormativeData();
                formulaData.NormativeData.NormativeDataItems = new List<NormativeDataItem>();
                foreach (var nDI in this.NormativeData.NormativeDataItems)
                {
                    formulaData.NormativeData.NormativeDataItems.Add(new NormativeDataItem(nDI));
                }
            }
            return formulaData;
        }

        public bool Serialize(Element element)
        {
            try
            {

                string dataString = Tallenex.Revit.LE.Extentions.Utilities.Serializer.SerializeXml(this);
                // Returns whatever SetParameterValue reports; any exception is logged and yields
                // false.
                return ElementInfoCS.SetParameterValue(element, FormulaDataParameterName, dataString);
            }
            catch (Exception e)
            {
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(" Serialize(Autodesk.Revit.DB.Element element)  ", e);
            }
            return false;
        }

        /// <summary>
        /// Returns null when the parameter is empty, when the XML is not a FormulaData, or when
        /// reading throws.
        /// </summary>
        public static FormulaData Deserialize(Element element, string parameterName)
        {
            try
            {

                string dataString = ElementInfoCS.GetParameterValueString(element, parameterName);
                if (!string.IsNullOrEmpty(dataString))
                {
                    return Tallenex.Revit.LE.Extentions.Utilities.Serializer.DeserializeXml(dataString, typeof(FormulaData)) as FormulaData;
                }
            }
            catch (Exception e)
            {
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(" Deserialize(Autodesk.Revit.DB.Element element, string parameterName)  ", e);
            }
            return null;
        }

        public static List<FormulaData> GetFormulaData(Assembly assembly, Document document, string FileName, string parameterName)
        {
            string path = Tallenex.Revit.LE.Extentions.Utilities.ProgramData.GetFullPath(assembly, document, FileName);
            FormulaCalculator formulaCalculator =
                Tallenex.Revit.LE.Extentions.Utilities.Serializer.DeserializeXml(typeof(FormulaCalculator), path) as FormulaCalculator;
            // Nothing here is caught, so a failed file load surfaces to the caller.
            List<FormulaData> list = formulaCalculator.FormulaDataList.Where(item => item.ParameterName == parameterName).ToList();
            return list;
        }

        public static void Calculate(Assembly assembly, Document document, string FileName, string parameterName, List<Element> elements)
        {
            List<FormulaData> list = GetFormulaData(assembly, document, FileName, parameterName);
            // If the file has zero formulas or several formulas for the parameter, no element is
            // changed.
            if (list.Count != 1) return;//пока проверка на 1 формулу по параметру

            FormulaData formulaData = list[0];

            // The file entry supplies only the storage parameter name; the formula that is
            // evaluated is the one stored on each element.
            string formulaDataParameterName = formulaData.FormulaDataParameterName;
            foreach (Element element in elements)
            {
                string dataString = ElementInfoCS.GetParameterValueString(element, formulaDataParameterName);
                if (!string.IsNullOrEmpty(dataString))
                {
                    FormulaData data = Tallenex.Revit.LE.Extentions.Utilities.Serializer.DeserializeXml(dataString, typeof(FormulaData)) as FormulaData;
                    if (data != null)
                    {
                        Dictionary<string, object> dictionaryVariables = new Dictionary<string, object>();
                        List<List<object>> rows = new List<List<object>>();
                        // Each normative item becomes a variable with a null placeholder and a
                        // one-value row holding its value. Missing normative data gives no
                        // variables. A repeated item name makes Dictionary.Add throw, which stops
                        // the loop for all remaining elements.
                        foreach (var v in (data.NormativeData != null && data.NormativeData.NormativeDataItems != null) ? data.NormativeData.NormativeDataItems : new List<NormativeDataItem>())
                        {
                            dictionaryVariables.Add(v.Name, null);
                            List<object> ov = new List<object>();
                            ov.Add(v.Value);
                            rows.Add(ov);
                        }

                        CalculateValue.CalculateValue form = new CalculateValue.CalculateValue(dictionaryVariables, rows, StorageType.Double);
                        form.TextBoxParametersCalculateFormula.Text = data.Formula;
                        form.Calculate();
                        List<object> value = form.SelectedCalculatedValues;
                        // The result is written only when exactly one value comes back, converted
                        // to double.
                        if (value.Count == 1)
                        {
                            double d_value = System.Convert.ToDouble(value[0]);
                            ElementInfoCS.SetParameterValue(element, data.ParameterName, d_value);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns the first item whose name matches, or null when none does. A null NormativeData
        /// is caught and logged, and also gives null.
        /// </summary>
        public NormativeDataItem GetItem(string name)
        {
            try
            {
                foreach (var item in this.NormativeData.NormativeDataItems)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
            }
            catch (Exception e)
            {
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }
    }
}

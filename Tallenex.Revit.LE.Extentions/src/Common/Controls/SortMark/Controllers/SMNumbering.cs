/*
 * Numbers a list of Revit elements and writes a composed sort mark back to each one.
 * SortMarkElements loads every configured parameter into an in-memory DataTable, one row per
 * element. It adds computed key columns that join the group, number and sub-number parameter
 * values, and loads each element's previously stored keys and numbers into Last- columns. After
 * the rows are sorted, NumberTableRows numbers them within each group, then sub-numbers them
 * within each group-and-number pair, and BuildMark joins the configured mark parts. The results
 * are written to the elements together with the keys and numbers to reuse on the next run.
 */
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.ElementData;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controllers
{
    public class SMNumbering
    {
        /// <summary>
        /// Fills sortedElements with the elements in sorted row order, leaving out any element
        /// whose write-back threw an exception; the list stays empty when elements is empty.
        /// </summary>
        public static void SortMarkElements(List<Element> elements, SMConfig config, out List<Element> sortedElements)
        {
            sortedElements = new List<Element>();

            // Every parameter gathered here becomes a table column, is read for each element, and
            // later serves as an ascending sort tiebreaker.
            SMParameters elemParams = new SMParameters();

            elemParams.AddRangeIfNotContains(config.ParamsGroupBy);
            elemParams.AddRangeIfNotContains(config.ParamsNumberBy);

            if (config.EnableSubNumbering)
            {
                elemParams.AddRangeIfNotContains(config.ParamsSubNumberBy);
            }

            elemParams.AddRangeIfNotContains(config.ParamsSortBy);

            // Mark-part parameters are collected so BuildMark can read their values from the row.
            foreach (SMMarkPart markPart in config.Mark)
            {
                elemParams.AddIfNotContains(markPart.Parameter);
            }

            // The result parameters are included so the table has columns for the number,
            // sub-number and mark computed below.
            elemParams.AddIfNotContains(config.PredefinedParameters.ParameterSortMarkNumber);

            if (config.EnableSubNumbering)
            {
                elemParams.AddIfNotContains(config.PredefinedParameters.ParameterSortMarkSubNumber);
            }

            elemParams.AddIfNotContains(config.PredefinedParameters.ParameterSortMark);

            DataTable tableData = new DataTable();

            // Keeps the Element object on its row so it can be written back after sorting has
            // reordered the rows.
            tableData.Columns.Add("Element", typeof(Element));

            foreach (SMParameter param in elemParams)
            {
                tableData.Columns.Add(param.ID().Value, param.DisplaySystemType());
            }

            // Builds a DataColumn expression that joins the group-by values with '---' and shows
            // DBNull as 'NULL'; with parameters A and B, an element with A = Wall and B empty gets
            // the key 'Wall---NULL'.
            string sortMarkGroupIDSQL = "";
            foreach (SMParameter param in config.ParamsGroupBy)
            {
                if (!string.IsNullOrEmpty(sortMarkGroupIDSQL))
                {
                    sortMarkGroupIDSQL += " + '---' + ";
                }
                sortMarkGroupIDSQL += "ISNULL([" + param.ID().Value + "],'NULL')";
            }
            tableData.Columns.Add("SortMarkGroupID", typeof(string), sortMarkGroupIDSQL);

            string sortMarkNumberIDSQL = "";
            foreach (SMParameter param in config.ParamsNumberBy)
            {
                if (!string.IsNullOrEmpty(sortMarkNumberIDSQL))
                {
                    sortMarkNumberIDSQL += " + '---' + ";
                }
                sortMarkNumberIDSQL += "ISNULL([" + param.ID().Value + "],'NULL')";
            }
            tableData.Columns.Add("SortMarkNumberID", typeof(string), sortMarkNumberIDSQL);

            if (config.EnableSubNumbering)
            {
                // Sub-numbering restarts inside each distinct group-and-number pair, because its
                // group key is the main group key joined with the main number key.
                string sortMarkSubGroupIDSQL = "ISNULL([SortMarkGroupID],'NULL') + '---' + ISNULL([SortMarkNumberID],'NULL')";
                tableData.Columns.Add("SortMarkSubGroupID", typeof(string), sortMarkSubGroupIDSQL);

                string sortMarkSubNumberIDSQL = "";
                foreach (SMParameter param in config.ParamsSubNumberBy)
                {
                    if (!string.IsNullOrEmpty(sortMarkSubNumberIDSQL))
                    {
                        sortMarkSubNumberIDSQL += " + '---' + ";
                    }
                    sortMarkSubNumberIDSQL += "ISNULL([" + param.ID().Value + "],'NULL')";
                }
                tableData.Columns.Add("SortMarkSubNumberID", typeof(string), sortMarkSubNumberIDSQL);
            }

            // tableData - last values

            Dictionary<string, string> lastValuesParams = new Dictionary<string, string>();
            // Maps each current key or result column to the Last- column that holds the value
            // saved by the previous run; the same pairs are used both to load and to save.
            lastValuesParams["SortMarkGroupID"] = "Last-SortMarkGroupID";
            lastValuesParams["SortMarkNumberID"] = "Last-SortMarkNumberID";
            lastValuesParams[config.PredefinedParameters.ParameterSortMarkNumber.ID().Value] = "Last-" + config.PredefinedParameters.ParameterSortMarkNumber.ID().Value;
            if (config.EnableSubNumbering)
            {
                lastValuesParams["SortMarkSubGroupID"] = "Last-SortMarkSubGroupID";
                lastValuesParams["SortMarkSubNumberID"] = "Last-SortMarkSubNumberID";
                lastValuesParams[config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value] = "Last-" + config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value;
            }

            // The Last- columns are typed as strings because they are filled from serialized
            // element data.
            foreach (string param in lastValuesParams.Values)
            {
                tableData.Columns.Add(param, typeof(string));
            }

            List<Document> linkedDocuments = new List<Document>();

            // Linked documents are taken from the first element's document only; with no elements
            // the list stays empty.
            if (elements.Count > 0)
            {
                linkedDocuments = DocumentManager.GetLinkedDocuments(elements[0].Document);
            }            

            // data filling...

            SMParameterReader parameterReader = new SMParameterReader(elements);

            foreach (Element element in elements)
            {
                DataRow row = tableData.NewRow();

                row["Element"] = element;

                foreach (SMParameter param in elemParams)
                {

                    object value = parameterReader.GetParameterValueAsDBValue(element, param, config, linkedDocuments);
                    row[param.ID().Value] = value;
                }

                // Restores the keys and numbers saved by a previous run under a name built from
                // the category and the sort mark parameter; any Last- column with no saved item
                // stays DBNull.
                SMElementData elementData = SMElementData.Load(element, SMConfig.ElementDataParameterName);

                if (elementData != null)
                {
                    string key = SMLastSortData.GetName(config.CategoryName, config.PredefinedParameters.ParameterSortMark.InternalName);

                    if (elementData.ContainsKey(key))
                    {
                        SMLastSortData lastSortData = SMLastSortData.DeSerialize(elementData[key]);

                        if (lastSortData != null)
                        {
                            foreach (string lastKey in lastValuesParams.Values)
                            {
                                if (lastSortData.DataItems.ContainsKey(lastKey))
                                {
                                    row[lastKey] = lastSortData.DataItems.GetValue(lastKey);
                                }
                            }
                        }
                    }
                }

                tableData.Rows.Add(row);
            }

            // The configured sort parameters come first, and every other collected parameter
            // follows as an ascending tiebreaker, so rows that tie on the sort parameters still
            // get a repeatable order.
            string sortSQL = "";
            foreach (SMParameter sortParam in config.ParamsSortBy)
            {
                if (!string.IsNullOrEmpty(sortSQL))
                {
                    sortSQL += ", ";
                }
                sortSQL += sortParam.ID().Value + " ASC";
            }

            foreach (SMParameter param in elemParams)
            {
                if (!config.ParamsSortBy.Contains(param))
                {
                    if (!string.IsNullOrEmpty(sortSQL))
                    {
                        sortSQL += ", ";
                    }
                    sortSQL += param.ID().Value + " ASC";
                }
            }

            config.CorrectTableData(ref tableData, config.ParamsSortBy);

            DataView dataView = tableData.DefaultView;
            dataView.Sort = sortSQL;
            // ToTable copies the rows in view order; the numbering below depends on that order
            // because new numbers are handed out as rows are met.
            tableData = dataView.ToTable();

            // Numbers rows within each group key, giving one number per distinct number key;
            // sub-numbering then does the same inside each sub-group.
            NumberTableRows(tableData, "SortMarkGroupID", "SortMarkNumberID", config.PredefinedParameters.ParameterSortMarkNumber.ID().Value,
                config.DoNotNumberTheOnlyItemInGroup, config.NonCompactSorting, lastValuesParams["SortMarkGroupID"], lastValuesParams["SortMarkNumberID"], lastValuesParams[config.PredefinedParameters.ParameterSortMarkNumber.ID().Value]);

            if (config.EnableSubNumbering)
            {
                NumberTableRows(tableData, "SortMarkSubGroupID", "SortMarkSubNumberID", config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value,
                config.DoNotSubNumberTheOnlyItemInGroup, config.NonCompactSorting, lastValuesParams["SortMarkSubGroupID"], lastValuesParams["SortMarkSubNumberID"], lastValuesParams[config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value]);
            }

            // Sort mark generate

            foreach (DataRow row in tableData.Rows)
            {
                // The mark is built after both numbering passes, so mark parts that refer to the
                // number columns see the newly assigned values.
                string mark = BuildMark(config.Mark, row);
                row[config.PredefinedParameters.ParameterSortMark.ID().Value] = mark;
            }

            foreach (DataRow row in tableData.Rows)
            {
                // Each element is written inside its own try block, so a failure skips only that
                // element and leaves it out of sortedElements.
                try
                {
                    Element element = (Element)row["Element"];

                    SMParameterWriter.SetParameterValueFromDBValue(element, config.PredefinedParameters.ParameterSortMark, row[config.PredefinedParameters.ParameterSortMark.ID().Value]);

                    // Saves the current key or number under each Last- name; the next run loads
                    // these back for non-compact numbering.
                    SMLastSortData currentSortData = new SMLastSortData(config.CategoryName, config.PredefinedParameters.ParameterSortMark.InternalName);

                    foreach (KeyValuePair<string, string> item in lastValuesParams)
                    {
                        currentSortData.DataItems.Add(new SMLastSortDataItem(item.Value, DBValueToString(row[item.Key])));
                    }

                    SMElementData elementData = SMElementData.Load(element, SMConfig.ElementDataParameterName);

                    // Elements without stored data get a fresh container; other entries already
                    // stored on the element are kept, and only the entry under this sort data's
                    // name is set.
                    if (elementData == null)
                    {
                        elementData = new SMElementData();
                    }

                    elementData[currentSortData.GetName()] = currentSortData.Serialize();

                    elementData.Save(element, SMConfig.ElementDataParameterName);

                    sortedElements.Add(element);
                }
                catch { }
            }
        }

        /// <summary>
        /// Joins Prefix + value + Suffix for each mark part, and drops a part whose value is DBNull
        /// together with its prefix and suffix. Integer parts are shifted by StartNr - 1 and
        /// zero-padded when Spaces &gt; 0: number 3 with StartNr 1 and Spaces 3 gives '003', and
        /// number 1 with StartNr 10 gives '10'.
        /// </summary>
        private static string BuildMark(SMMark mark, DataRow row)
        {
            string result = "";

            foreach (SMMarkPart markPart in mark)
            {
                string part = DBValueToString(row[markPart.Parameter.ID().Value]);

                if (part != null)
                {
                    if (markPart.Parameter.DisplayType == SMParameter.ParameterStorageType.Integer & markPart.Letters)
                    {
                        part = NumberToLetter(Convert.ToInt32(part));
                    }

                    if (markPart.Parameter.DisplayType == SMParameter.ParameterStorageType.Integer & markPart.Spaces > 0)
                    {
                        int resultInt = DBValueToInteger(row[markPart.Parameter.ID().Value]);
                        resultInt = resultInt - 1 + markPart.StartNr;
                        part = Convert.ToString(resultInt);
                        part = part.PadLeft(markPart.Spaces, '0');
                    }
                    else if (markPart.Parameter.DisplayType == SMParameter.ParameterStorageType.Integer & !markPart.Letters)
                    {
                        int resultInt = DBValueToInteger(row[markPart.Parameter.ID().Value]);
                        resultInt = resultInt - 1 + markPart.StartNr;
                        part = Convert.ToString(resultInt);
                    }

                    result += markPart.Prefix + part + markPart.Suffix;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a 1-based number to spreadsheet-style letters by repeated base-26 division: 1
        /// gives 'A' and 26 gives 'Z', while 28 gives NumberToLetter(1) + Chr(65 + 1) = 'AB'; 0
        /// ends the recursion with an empty string.
        /// </summary>
        private static string NumberToLetter(int number)
        {
            if (number == 0)
            {
                return "";
            }
            else
            {
                return NumberToLetter((number - 1) / 26) + Strings.Chr(65 + ((number - 1) % 26));
            }
        }

        /// <summary>
        /// Writes a number into resultColumn for each row; rows with the same group key and number
        /// key share it, and it is unique within the group. With nonCompactSorting, a row whose
        /// current keys equal its stored last keys first keeps its stored number, and new keys
        /// continue after the largest kept number; otherwise numbering starts at 1. Example: keys
        /// X, Y, Z in one group with Y previously 5 gives Y 5, X 6, Z 7 in non-compact mode, and 1,
        /// 2, 3 in compact mode.
        /// </summary>
        private static void NumberTableRows(DataTable table, string groupByColumn, string numberByColumn, string resultColumn, bool doNotNumberTheOnlyItemInGroup,
            bool nonCompactSorting, string lastGroupByColumn, string lastNumberByColumn, string lastResultColumn)
        {
            // For each group key, maps each number key to its number, while maxResultDictionary
            // keeps the highest number used in each group.
            Dictionary<string, Dictionary<string, int>> resultDictionary = new Dictionary<string, Dictionary<string, int>>();
            Dictionary<string, int> maxResultDictionary = new Dictionary<string, int>();

            if (nonCompactSorting)
            {
                foreach (DataRow row in table.Rows)
                {
                    string groupConditionNew = DBValueToString(row[groupByColumn]);
                    // DBNull keys become empty strings so they can serve as dictionary keys and
                    // compare equal to each other.
                    if (groupConditionNew == null) groupConditionNew = "";
                    string groupConditionLast = DBValueToString(row[lastGroupByColumn]);
                    if (groupConditionLast == null) groupConditionLast = "";

                    string numberConditionNew = DBValueToString(row[numberByColumn]);
                    if (numberConditionNew == null) numberConditionNew = "";
                    string numberConditionLast = DBValueToString(row[lastNumberByColumn]);
                    if (numberConditionLast == null) numberConditionLast = "";

                    if (groupConditionNew == groupConditionLast & numberConditionNew == numberConditionLast)
                    {
                        if (!resultDictionary.ContainsKey(groupConditionNew))
                        {
                            resultDictionary[groupConditionNew] = new Dictionary<string, int>();
                        }

                        // Stored numbers come back as strings from the Last- column and are parsed
                        // here; a matching row with no stored number gets a new number in the next
                        // pass.
                        if (!Information.IsDBNull(row[lastResultColumn]))
                        {
                            int lastResultValue = int.Parse(row[lastResultColumn].ToString());

                            resultDictionary[groupConditionNew][numberConditionNew] = lastResultValue;

                            if (maxResultDictionary.ContainsKey(groupConditionNew))
                            {
                                if (maxResultDictionary[groupConditionNew] < lastResultValue)
                                {
                                    maxResultDictionary[groupConditionNew] = lastResultValue;
                                }
                            }
                            else
                            {
                                maxResultDictionary[groupConditionNew] = lastResultValue;
                            }
                        }
                    }
                }
            }

            foreach (DataRow row in table.Rows)
            {
                string groupCondition = DBValueToString(row[groupByColumn]);
                if (groupCondition == null) groupCondition = "";
                string numberCondition = DBValueToString(row[numberByColumn]);
                if (numberCondition == null) numberCondition = "";

                if (!maxResultDictionary.ContainsKey(groupCondition))
                {
                    maxResultDictionary[groupCondition] = 0;
                }

                if (!resultDictionary.ContainsKey(groupCondition))
                {
                    resultDictionary[groupCondition] = new Dictionary<string, int>();
                }

                // Only the first row with a given number key in a group takes the next number, so
                // later rows with that key share it.
                if (!resultDictionary[groupCondition].ContainsKey(numberCondition))
                {
                    maxResultDictionary[groupCondition]++;
                    resultDictionary[groupCondition][numberCondition] = maxResultDictionary[groupCondition];
                }
            }

            foreach (DataRow row in table.Rows)
            {
                string groupCondition = DBValueToString(row[groupByColumn]);
                if (groupCondition == null) groupCondition = "";
                string numberCondition = DBValueToString(row[numberByColumn]);
                if (numberCondition == null) numberCondition = "";

                // When requested, a group with a single distinct number key gets no number and is
                // left as DBNull, so any mark part built on this column is dropped.
                if (doNotNumberTheOnlyItemInGroup & resultDictionary[groupCondition].Count == 1)
                {
                    row[resultColumn] = DBNull.Value;
                }
                else
                {
                    int result = resultDictionary[groupCondition][numberCondition];

                    row[resultColumn] = result;
                }
            }
        }

        /// <summary>
        /// DBNull maps to null, which callers treat as an absent value.
        /// </summary>
        private static string DBValueToString(object value)
        {
            if (Information.IsDBNull(value))
            {
                return null;
            }
            else
            {
                return Convert.ToString(value);
            }            
        }

        /// <summary>
        /// DBNull counts as 0; other values go through Convert.ToInt32.
        /// </summary>
        private static int DBValueToInteger(object value)
        {
            if (Information.IsDBNull(value))
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(value);
            }
        }
    }
}

/*
 * Assigns sort-mark numbers to Revit elements. SortMarkElements loads each element's configured
 * parameter values into a DataTable and adds expression columns that join the group-by, number-by
 * and optional sub-number values into keys. It sorts the rows and calls NumberTableRows once for
 * the number and, when enabled, once for the sub-number. BuildMark then composes each row's mark
 * text from the mark parts, and the mark plus the current keys and numbers are written back to the
 * element. On the next run those stored values are read into 'Last-' columns, which lets
 * non-compact numbering keep earlier numbers for unchanged rows.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark.Config;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark.ElementData;



namespace Tallenex.Revit.LorroZo.Common.Controls.SortMark.Controllers {
    public class SMNumbering {
        public static void SortMarkElements(List<Element> elements, SMConfig config, out List<Element> sortedElements) {

            sortedElements = new List<Element>();


            // Gathers every parameter the run reads or writes into one set: the grouping,
            // numbering, sorting and mark parameters, plus the predefined number, sub-number and
            // mark outputs. The sub-number parameters are included only when sub-numbering is
            // enabled. Each parameter in this set becomes one table column below.
            SMParameters availableParameters = new SMParameters();
            availableParameters.AddRangeIfNotContains(config.ParamsGroupBy);
            availableParameters.AddRangeIfNotContains(config.ParamsNumberBy);
            if (config.EnableSubNumbering) {
                availableParameters.AddRangeIfNotContains(config.ParamsSubNumberBy);
            }
            availableParameters.AddRangeIfNotContains(config.ParamsSortBy);
            foreach (SMMarkPart markPart in config.Mark) {
                availableParameters.AddIfNotContains(markPart.Parameter);
            }
            availableParameters.AddIfNotContains(config.PredefinedParameters.ParameterSortMarkNumber);
            if (config.EnableSubNumbering) {
                availableParameters.AddIfNotContains(config.PredefinedParameters.ParameterSortMarkSubNumber);
            }
            availableParameters.AddIfNotContains(config.PredefinedParameters.ParameterSortMark);

            // create a data table for sorting
            DataTable table = new DataTable();
            // add element column
            table.Columns.Add("Element", typeof(Element));
            // add parameters data column
            foreach (SMParameter param in availableParameters) {
                // Each parameter column is named by its ID value, and that same name is used later
                // to fill, sort, number and read the column.
                table.Columns.Add(param.ID().Value, param.DisplaySystemType());
            }
            // create column for group id
            string sortMarkGroupIDcalculation = "";
            // Builds a DataColumn expression that joins the group-by values with '---' and writes
            // NULL for a missing value. For parameters A and B with values 'L1' and DBNull, a
            // row's group ID is 'L1---NULL'. Rows with equal IDs form one numbering group.
            foreach (SMParameter param in config.ParamsGroupBy) {
                if (!String.IsNullOrEmpty(sortMarkGroupIDcalculation)) {
                    sortMarkGroupIDcalculation += " + '---' + ";
                }
                sortMarkGroupIDcalculation += "ISNULL([" + param.ID().Value + "],'NULL')";
            }
            table.Columns.Add("SortMarkGroupID", typeof(string), sortMarkGroupIDcalculation);
            // create column for number id
            string sortMarkNumberIDCalculation = "";
            // Same joining for the number-by parameters: rows in one group that share this ID
            // receive the same number.
            foreach (SMParameter param in config.ParamsNumberBy) {
                if (!String.IsNullOrEmpty(sortMarkNumberIDCalculation)) {
                    sortMarkNumberIDCalculation += " + '---' + ";
                }
                sortMarkNumberIDCalculation += "ISNULL([" + param.ID().Value + "],'NULL')";
            }
            table.Columns.Add("SortMarkNumberID", typeof(string), sortMarkNumberIDCalculation);
            // create columns for sub group and sub number id
            if (config.EnableSubNumbering) {
                // The sub-numbering group is the pair of main group ID and number ID, so
                // sub-numbers restart for each distinct main number within each group.
                string sortMarkSubGroupIDcalculation = "ISNULL([SortMarkGroupID],'NULL') + '---' + ISNULL([SortMarkNumberID],'NULL')";
                table.Columns.Add("SortMarkSubGroupID", typeof(string), sortMarkSubGroupIDcalculation);
                string sortMarkSubNumberIDCalculation = "";
                foreach (SMParameter param in config.ParamsSubNumberBy) {
                    if (!String.IsNullOrEmpty(sortMarkSubNumberIDCalculation)) {
                        sortMarkSubNumberIDCalculation += " + '---' + ";
                    }
                    sortMarkSubNumberIDCalculation += "ISNULL([" + param.ID().Value + "],'NULL')";
                }
                table.Columns.Add("SortMarkSubNumberID", typeof(string), sortMarkSubNumberIDCalculation);
            }
            // create columns for 'last numbering' data
            Dictionary<string, string> lastDataColumnsNames = new Dictionary<string, string>();
            // Maps each column that is remembered between runs to its 'Last-' column. Keys are the
            // current columns; values are the columns that hold what the previous run stored on
            // the element.
            lastDataColumnsNames["SortMarkGroupID"] = "Last-SortMarkGroupID";
            lastDataColumnsNames["SortMarkNumberID"] = "Last-SortMarkNumberID";
            // The number output column is remembered as well, so non-compact numbering can hand
            // the stored number back.
            lastDataColumnsNames[config.PredefinedParameters.ParameterSortMarkNumber.ID().Value] = "Last-" + config.PredefinedParameters.ParameterSortMarkNumber.ID().Value;
            if (config.EnableSubNumbering) {
                lastDataColumnsNames["SortMarkSubGroupID"] = "Last-SortMarkSubGroupID";
                lastDataColumnsNames["SortMarkSubNumberID"] = "Last-SortMarkSubNumberID";
                lastDataColumnsNames[config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value] = "Last-" + config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value;
            }
            foreach (string lastDataColumnName in lastDataColumnsNames.Values) {
                table.Columns.Add(lastDataColumnName, typeof(string));
            }



            // look for linked documents
            List<Document> linkedDocuments = new List<Document>();
            // Linked documents are looked up once, from the first element's document, and passed
            // to every value read below; with no elements the list stays empty.
            if (elements.Count > 0) {
                linkedDocuments = DocumentManager.GetLinkedDocuments(elements[0].Document);
            }
            // add data to the rows
            SMParameterReader pReader = new SMParameterReader(elements);
            foreach (Element element in elements) {
                DataRow row = table.NewRow();

                // add element reference
                row["Element"] = element;

                // add parameters
                foreach (SMParameter param in availableParameters) {
                    // fetch value fom element
                    object dbValue = pReader.GetParameterValueAsDBValue(element, param, config, linkedDocuments);
                    // add to table
                    row[param.ID().Value] = dbValue;
                }

                // load last element data
                SMElementData data = SMElementData.Load(element, SMConfig.ElementDataParameterName);
                // An element gets DBNull in its 'Last-' columns if it has no stored data, no entry
                // for this category and mark, or an entry that deserializes to null. Such an
                // element is then numbered as a new row. Only the items present in an entry are
                // copied.
                if (data != null) {
                    // The entry key comes from the category name and the mark parameter's internal
                    // name. The SMLastSortData saved at the end is built from the same pair, so
                    // each category and mark keeps its own history on the element.
                    string lastSortDataName = SMLastSortData.GetName(config.CategoryName, config.PredefinedParameters.ParameterSortMark.InternalName);
                    if (data.ContainsKey(lastSortDataName)) {
                        SMLastSortData lastSortData = SMLastSortData.DeSerialize(data[lastSortDataName]);
                        if (lastSortData != null) {
                            foreach (string lastDataColumnName in lastDataColumnsNames.Values) {
                                if (lastSortData.DataItems.ContainsKey(lastDataColumnName)) {
                                    row[lastDataColumnName] = lastSortData.DataItems.GetValue(lastDataColumnName);
                                }
                            }
                        }
                    }
                }

                // add row to the table
                table.Rows.Add(row);
            }

            // create sorting by parameters
            string sortOrderByString = "";
            // The sort order lists the configured sort parameters first, then every other
            // collected parameter, all ascending. The extra keys break ties, and the resulting row
            // order decides the order in which NumberTableRows hands out new numbers.
            foreach (SMParameter param in config.ParamsSortBy) {
                if (!String.IsNullOrEmpty(sortOrderByString)) {
                    sortOrderByString += ", ";
                }
                sortOrderByString += param.ID().Value + " ASC";
            }
            foreach (SMParameter param in availableParameters) {
                if (!config.ParamsSortBy.Contains(param)) {
                    if (!String.IsNullOrEmpty(sortOrderByString)) {
                        sortOrderByString += ", ";
                    }
                    sortOrderByString += param.ID().Value + " ASC";
                }
            }
            // clean empty values
            config.CorrectTableData(ref table, config.ParamsSortBy);
            // create sorting by group
            DataView dataView = table.DefaultView;
            // The sort is applied through the default view and copied into a new table, so the
            // numbering passes and the save loop below walk the rows in sorted order.
            dataView.Sort = sortOrderByString;
            table = dataView.ToTable();

            // number result for 'group by' and 'number by'
            NumberTableRows(table,
                            "SortMarkGroupID",
                            "SortMarkNumberID",
                            config.PredefinedParameters.ParameterSortMarkNumber.ID().Value,
                            config.DoNotNumberTheOnlyItemInGroup,
                            config.NonCompactSorting,
                            lastDataColumnsNames["SortMarkGroupID"],
                            lastDataColumnsNames["SortMarkNumberID"],
                            lastDataColumnsNames[config.PredefinedParameters.ParameterSortMarkNumber.ID().Value]);
            // number result for 'sub group by' and 'sub number by'
            if (config.EnableSubNumbering) {
                // Sub-numbers are computed from the sub-group and sub-number ID columns. They use
                // their own single-item option and the shared non-compact setting, independent of
                // the main numbers just written.
                NumberTableRows(table,
                                "SortMarkSubGroupID",
                                "SortMarkSubNumberID",
                                config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value,
                                config.DoNotSubNumberTheOnlyItemInGroup,
                                config.NonCompactSorting,
                                lastDataColumnsNames["SortMarkSubGroupID"],
                                lastDataColumnsNames["SortMarkSubNumberID"],
                                lastDataColumnsNames[config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value]);
            }
            // calculate mark
            foreach (DataRow row in table.Rows) {
                // The mark is built only after both numbering passes, because mark parts can read
                // the number and sub-number result columns.
                string sortMark = BuildMark(config.Mark, row);
                row[config.PredefinedParameters.ParameterSortMark.ID().Value] = sortMark;
            }
            // save result
            foreach (DataRow row in table.Rows) {
                // Each row is saved on its own. If any step throws, the exception is swallowed and
                // that element is left out of sortedElements, while the remaining rows continue.
                try {
                    // get element
                    Element element = (Element)row["Element"];

                    // write sort mark
                    SMParameterWriter.SetParameterValueFromDBValue(element, config.PredefinedParameters.ParameterSortMark, row[config.PredefinedParameters.ParameterSortMark.ID().Value]);

                    // save last data
                    SMLastSortData lastSortData = new SMLastSortData(config.CategoryName, config.PredefinedParameters.ParameterSortMark.InternalName);
                    // The stored items take the 'Last-' names but hold the current row values, so
                    // on the next run they load back into the 'Last-' columns for comparison.
                    foreach (KeyValuePair<string, string> lastDataColumnName in lastDataColumnsNames) {
                        lastSortData.DataItems.Add(new SMLastSortDataItem(lastDataColumnName.Value, DBValueToString(row[lastDataColumnName.Key])));
                    }
                    // load existing data
                    SMElementData elementData = SMElementData.Load(element, SMConfig.ElementDataParameterName);
                    // Existing data is loaded first so entries under other names survive; only the
                    // entry for this category and mark is replaced.
                    if (elementData == null) {
                        elementData = new SMElementData();
                    }
                    // save last data
                    elementData[lastSortData.GetName()] = lastSortData.Serialize();
                    // save in element
                    elementData.Save(element, SMConfig.ElementDataParameterName);


                    // add to sorted elements
                    sortedElements.Add(element);
                }
                catch {

                }
            }
        }


        /// <summary>
        /// Concatenates prefix, value and suffix for each mark part in order. A part whose column
        /// holds DBNull adds nothing, not even its prefix or suffix. Integer values are shifted by
        /// StartNr - 1, so a stored 1 with StartNr 0 shows as 0.
        /// </summary>
        private static string BuildMark(SMMark mark, DataRow row) {
            string result = "";
            foreach (SMMarkPart markPart in mark) {
                // get value
                string value = DBValueToString(row[markPart.Parameter.ID().Value]);
                if (value != null) {
                    // if Integer -> make letters
                    if ((markPart.Parameter.DisplayType == SMParameter.ParameterStorageType.Integer) & markPart.Letters) {
                        value = NumberToLetter(Convert.ToInt32(value));
                    }
                    // if Integer -> add spaces
                    if ((markPart.Parameter.DisplayType == SMParameter.ParameterStorageType.Integer) & (markPart.Spaces > 0)) {
                        int intValue = DBValueToInteger(row[markPart.Parameter.ID().Value]);
                        intValue = intValue - 1 + markPart.StartNr;
                        value = Convert.ToString(intValue);
                        value = value.PadLeft(markPart.Spaces, '0');
                    }
                    // if Integer and normal display
                    else if ((markPart.Parameter.DisplayType == SMParameter.ParameterStorageType.Integer) & (!markPart.Letters)) {
                        int intValue = DBValueToInteger(row[markPart.Parameter.ID().Value]);
                        intValue = intValue - 1 + markPart.StartNr;
                        value = Convert.ToString(intValue);
                    }
                    // apply prefix and suffix
                    result += markPart.Prefix + value + markPart.Suffix;
                }
            }
            return result;
        }
        /// <summary>
        /// Converts a positive number to spreadsheet-style column letters: 1 -&gt; 'A', 26 -&gt;
        /// 'Z', 27 -&gt; 'AA'. For 28, (28 - 1) / 26 = 1 recurses to 'A' and (28 - 1) % 26 = 1
        /// gives 'B', so the result is 'AB'. The recursion ends at 0, which returns an empty
        /// string.
        /// </summary>
        private static string NumberToLetter(int number) {
            if (number == 0) {
                return "";
            }
            return NumberToLetter((number - 1) / 26) + Microsoft.VisualBasic.Strings.Chr(65 + ((number - 1) % 26));
        }


        /// <summary>
        /// Writes a number into resultColumn for each row. Within a group, each distinct number-by
        /// key gets 1, 2, 3 ... in the order the keys first appear in the sorted table, and rows
        /// sharing a key share the number. groupByDir holds the number given to each key per group,
        /// and groupByMax holds the highest number used per group. A DBNull key counts as an empty
        /// string. Example: keys X, X, Y in one group give 1, 1, 2.
        /// </summary>
        private static void NumberTableRows(DataTable table, string groupByColumn, string numberByColumn, string resultColumn, bool doNotNumberTheOnlyItemInGroup, bool nonCompactSorting, string lastGroupByColumn, string lastNumberByColumn, string lastResultColumn) {
            Dictionary<string, Dictionary<string, int>> groupByDir = new Dictionary<string, Dictionary<string, int>>();
            Dictionary<string, int> groupByMax = new Dictionary<string, int>();

            // Non Compact -> Try to get last number values.
            // Cannot just use 'last numbering' for each row,
            // because perhaps a only one row changes. Then we would have new 
            // entries in the table.
            if (nonCompactSorting) {
                // Pre-pass for non-compact numbering: a row whose group and number keys equal
                // those stored by the last run gets its stored number back, and the group's
                // maximum is raised to that number. Example: if key Y stored 5 and is unchanged
                // while X is new, Y keeps 5 and X becomes 6 in the pass below.
                foreach (DataRow row in table.Rows) {
                    string currentGroup = DBValueToString(row[groupByColumn]);
                    if (currentGroup == null) currentGroup = "";
                    string lastGroup = DBValueToString(row[lastGroupByColumn]);
                    if (lastGroup == null) lastGroup = "";

                    string currentNumber = DBValueToString(row[numberByColumn]);
                    if (currentNumber == null) currentNumber = "";
                    string lastNumber = DBValueToString(row[lastNumberByColumn]);
                    if (lastNumber == null) lastNumber = "";

                    // add last number result
                    if ((currentGroup == lastGroup) & (currentNumber == lastNumber)) {
                        if (!groupByDir.ContainsKey(currentGroup)) {
                            groupByDir[currentGroup] = new Dictionary<string, int>();
                        }
                        // A row whose keys match but which has no stored number reserves nothing;
                        // its key is numbered fresh in the next pass.
                        if (!Microsoft.VisualBasic.Information.IsDBNull(row[lastResultColumn])) {
                            int number = int.Parse(row[lastResultColumn].ToString());
                            groupByDir[currentGroup][currentNumber] = number;

                            if (groupByMax.ContainsKey(currentGroup)) {
                                if (groupByMax[currentGroup] < number) {
                                    groupByMax[currentGroup] = number;
                                }
                            }
                            else {
                                groupByMax[currentGroup] = number;
                            }

                        }
                    }
                }
            }




            // Go through table to make compact or non compact numbering
            foreach (DataRow row in table.Rows) {
                string currentGroup = DBValueToString(row[groupByColumn]);
                if (currentGroup == null) currentGroup = "";
                string currentNumber = DBValueToString(row[numberByColumn]);
                if (currentNumber == null) currentNumber = "";

                // create group
                if (!groupByMax.ContainsKey(currentGroup)) {
                    groupByMax[currentGroup] = 0;
                }
                if (!groupByDir.ContainsKey(currentGroup)) {
                    groupByDir[currentGroup] = new Dictionary<string, int>();
                }
                // add row
                if (!groupByDir[currentGroup].ContainsKey(currentNumber)) {
                    groupByMax[currentGroup]++;
                    groupByDir[currentGroup][currentNumber] = groupByMax[currentGroup];
                }
            }
            // update table
            foreach (DataRow row in table.Rows) {
                // get group names
                string currentGroup = DBValueToString(row[groupByColumn]);
                if (currentGroup == null) currentGroup = "";
                string currentNumber = DBValueToString(row[numberByColumn]);
                if (currentNumber == null) currentNumber = "";

                // When the option is set, a group whose rows all share one number key (one
                // distinct key) gets DBNull instead of a number. In non-compact mode this holds
                // even if that key carries a reused number.
                if (doNotNumberTheOnlyItemInGroup & (groupByDir[currentGroup].Count == 1)) {
                    row[resultColumn] = DBNull.Value;
                }
                else {
                    int value = groupByDir[currentGroup][currentNumber];
                    row[resultColumn] = value;
                }
            }
        }



        #region DBNull
        /// <summary>
        /// DBNull becomes null so callers can test for a missing value: BuildMark skips such parts,
        /// and NumberTableRows maps them to an empty key.
        /// </summary>
        private static string DBValueToString(object value) {
            if (Microsoft.VisualBasic.Information.IsDBNull(value)) {
                return null;
            }
            return Convert.ToString(value);
        }
        /// <summary>
        /// DBNull reads as 0; BuildMark calls this only after it has checked that the value is not
        /// DBNull.
        /// </summary>
        private static int DBValueToInteger(object value) {
            if (Microsoft.VisualBasic.Information.IsDBNull(value)) {
                return 0;
            }
            return Convert.ToInt32(value);
        }

        #endregion

    }
}

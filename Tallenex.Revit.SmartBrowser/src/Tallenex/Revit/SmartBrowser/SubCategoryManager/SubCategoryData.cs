/*
 * Loads a comma-separated sub-category table, checks its header, and exposes the result as column
 * names, parsed rows and a DataTable; it can also write edited table data back to disk. The
 * constructor runs ReadFile once and stores its outcome in goodFormat. Columns, Rows, the indexer
 * and ToDataTable all read the lists that ReadFile fills. ToDataTable adds a generated guid column
 * that exists only in memory. SaveToFile drops that column again and reuses the original header
 * line, so a file that is read and saved keeps the same header.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.SmartBrowser.SubCategoryManager
{
    /// <summary>
    /// with data from csv file
    /// </summary>
    public class SubCategoryData
    {
        #region fields
        /// <summary>
        /// Maps each header column name to its field position, and is passed into each
        /// FamilyDataRow together with that line's split values.
        /// </summary>
        private Dictionary<string, int> parameterIndex;
        /// <summary>
        /// Keyed by the raw text of each data line, not by any one field, so a lookup through the
        /// indexer must pass a whole line exactly as it was read.
        /// </summary>
        private Dictionary<string, FamilyDataRow> rowIndex;
        private List<FamilyDataRow> rows;
        private List<string> columns;
        /// <summary>
        /// The unparsed header line, kept so that SaveToFile can write it back verbatim, including
        /// the text after ## that ReadFile cuts off the column names.
        /// </summary>
        private string firstLine;
        /// <summary>
        /// ReadFile can stop at the empty-file check or the field-count check; in those cases
        /// columns is never created and Columns or ToDataTable would throw, so check this field
        /// first.
        /// </summary>
        public bool goodFormat;
        private ExternalCommandData commandData;
        #endregion

        #region constructor
        /// <summary>
        /// A missing or unreadable file makes the StreamReader throw out of this constructor
        /// instead of setting goodFormat to false.
        /// </summary>
        public SubCategoryData(ExternalCommandData commandData, string txtFileName)
        {
            this.commandData = commandData;
            goodFormat = ReadFile(txtFileName);
        }
        #endregion

        #region properties
        public string[] Columns
        {
            get { return columns.ToArray(); }
        }
        public FamilyDataRow[] Rows
        {
            get { return rows.ToArray(); }
        }

        /// <summary>
        /// Looks a row up by its full original line text; an unknown key throws
        /// KeyNotFoundException.
        /// </summary>
        public FamilyDataRow this[string key]
        {
            get { return rowIndex[key]; }
        }
        #endregion

        #region private methods

        /// <summary>
        /// with get data from csv file
        /// </summary>
        /// <param name="fileName"></param>
        private bool ReadFile(string fileName)
        {
            // These collections are created before any check, so Rows and the indexer see empty
            // data after an early return; columns is only created once the header passes the
            // field-count check.
            parameterIndex = new Dictionary<string, int>();
            rowIndex = new Dictionary<string, FamilyDataRow>();
            rows = new List<FamilyDataRow>(100);

            using (var sr = new StreamReader(fileName, Encoding.Default))
            {
                firstLine = sr.ReadLine();
                if (firstLine == null)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageNotSameType"), fileName), CurrentPackage.Package.DisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    return false;
                }

                // The header must have exactly seven comma-separated fields, or the file is
                // rejected with a structure message.
                string[] values = firstLine.Split(',');
                if (values.Length != 7)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageWrongFileStructure"), fileName), CurrentPackage.Package.DisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    return false;
                }

                columns = new List<string>(values.Length);
                bool goodFormat = true;
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i].IndexOf("##") >= 0)
                        goodFormat = true;
                    else
                    {
                        goodFormat = false;
                    }
                }

                // Each of these six names only has to appear somewhere in the header text as a
                // substring, not as a whole field.
                if (!firstLine.Contains(ParameterUtils.GlobalParameters.txtLineColor) ||
                    !firstLine.Contains(ParameterUtils.GlobalParameters.txtLineWeight) ||
                    !firstLine.Contains(ParameterUtils.GlobalParameters.txtMaterial) ||
                    !firstLine.Contains(ParameterUtils.GlobalParameters.txtSelected) ||
                    !firstLine.Contains(ParameterUtils.GlobalParameters.txtSubCategoryName) ||
                    !firstLine.Contains(ParameterUtils.GlobalParameters.txtLineWeightForCut))
                {
                    goodFormat = false;
                }

                if (goodFormat)
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Only the text before the first ## becomes the column name; for example,
                        // a field "Color##x" yields "Color". The first field's name is replaced by
                        // the category-name constant, whatever it holds.
                        string[] columnInfo = values[i].Split(new[] { "##" }, StringSplitOptions.None);
                        if (i == 0)
                            columnInfo[0] = ParameterUtils.GlobalParameters.txtCategoryName;

                        // Two fields with the same name before ## cause the whole file to be
                        // rejected, because names must be unique keys in parameterIndex.
                        if (!parameterIndex.ContainsKey(columnInfo[0]))
                            parameterIndex.Add(columnInfo[0], i);
                        else
                        {
                            string message = string.Format(Mui.Localization.GetString("messageDataFileContainsDublicatedNames"), columnInfo[0]);
                            System.Windows.Forms.MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                            return false;
                        }

                        columns.Add(columnInfo[0]);
                    }
                else
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageNotSameType"), fileName), CurrentPackage.Package.DisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    return false;
                }
                // guid is appended after the seven file columns, giving eight; it has no field in
                // the file, and ToDataTable fills it with a new Guid for each row.
                columns.Add("guid");

                string row;
                while ((row = sr.ReadLine()) != null)
                {
                    try
                    {
                        values = row.Split(',');
                        // Each data line must have exactly one field fewer than columns, because
                        // guid is not stored: with 8 columns, a line needs 7 comma-separated
                        // values. One bad line rejects the whole file, but rows already read stay
                        // in the lists.
                        if (values.Count() + 1 != columns.Count)
                        {
                            System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageWrongFileStructure"), fileName), CurrentPackage.Package.DisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            return false;
                        }

                        // rowIndex.Add throws if the same line text appeared before; the empty
                        // catch then skips that line, and because the throw comes before rows.Add,
                        // the line is left out of Rows too. Exceptions from the FamilyDataRow
                        // constructor are skipped the same way.
                        var dataRow = new FamilyDataRow(values, parameterIndex);
                        rowIndex.Add(row, dataRow);
                        rows.Add(dataRow);
                    }
                    catch
                    {
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// save file
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="fileName"></param>
        public void SaveToFile(DataTable dataTable, string fileName)
        {
            StreamWriter sw = null;
            try
            {
                // The file is overwritten, not appended to, and is written as UTF-8, with the
                // stored header line first and unchanged.
                using (sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    sw.WriteLine(firstLine);
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        string strLine = "";
                        // Columns are written in the DataTable's order, skipping any column named
                        // guid in any letter case. Values are joined with commas without quoting,
                        // so a value containing a comma adds a field, and ReadFile would then
                        // reject that line's count.
                        foreach (DataColumn column in dataTable.Columns)
                            if (!column.ColumnName.ToLower().Equals("guid"))
                            {
                                if (strLine != "") strLine += ",";
                                // Boolean cells are written as 1 or 0, and a DBNull cell is
                                // written as 0, which matches what GetAsBool reads back.
                                if (column.DataType.Equals(typeof(Boolean)))
                                {
                                    if (dr[column] != DBNull.Value)
                                    {
                                        if ((Boolean)dr[column])
                                            strLine += "1";
                                        else
                                            strLine += "0";
                                    }
                                    else
                                        strLine += "0";
                                }
                                else
                                    strLine += dr[column].ToString();
                            }
                        sw.WriteLine(strLine);
                    }
                }
            }
            catch (UnauthorizedAccessException e)
            {
                if (sw != null) sw.Dispose();
                // Only UnauthorizedAccessException is handled here with a message; any other I/O
                // error propagates to the caller.
                System.Windows.Forms.MessageBox.Show(e.Message, ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// get datatable
        /// </summary>
        /// <returns></returns>
        public DataTable ToDataTable()
        {
            // Only the column whose name matches the selected-parameter constant, ignoring case,
            // is typed bool; every other column, guid included, is typed string.
            var result = new DataTable();
            foreach (string column in columns)
            {
                if (column.ToLower().Equals(ParameterUtils.GlobalParameters.txtSelected.ToLower()))
                    result.Columns.Add(column, typeof(bool));
                else
                    result.Columns.Add(column, typeof(string));
            }

            foreach (var fromCSV in rows)
            {
                try
                {
                    // A row that throws while being filled is dropped by the empty catch, so the
                    // table can end up with fewer rows than Rows.
                    DataRow dataRow = result.NewRow();
                    // guid gets a fresh Guid on every call, so two calls give different ids for
                    // the same row; all other columns are read from the parsed row by name.
                    foreach (string column in columns)
                        if (column.ToLower().Equals(ParameterUtils.GlobalParameters.txtSelected.ToLower()))
                            dataRow[column] = GetAsBool(fromCSV[column]);
                        else if (column.ToLower().Equals("guid"))
                            dataRow[column] = Guid.NewGuid();
                        else
                            dataRow[column] = fromCSV[column];

                    result.Rows.Add(dataRow);
                }
                catch
                {

                }
            }

            return result;
        }

        //get value for selected parameter
        public bool GetAsBool(string value)
        {
            // Only "0" and "1" are recognised, and any other text, such as "true" or "yes", yields
            // false. A null value throws NullReferenceException at ToLower, and inside ToDataTable
            // that drops the row.
            if (value.ToLower().Equals("0"))
                return false;
            if (value.ToLower().Equals("1"))
                return true;
            return false;
        }
        #endregion
    }
}

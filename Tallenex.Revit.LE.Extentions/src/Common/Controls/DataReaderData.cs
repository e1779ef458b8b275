/*
 * Loads a comma-separated data file into rows keyed by header name, turns those rows into a typed
 * DataTable, and writes an edited table back to the file. Each header cell has the form name##type
 * or name##type##units, and the header line may be preceded by a tooltip line. Every constructor
 * calls ReadFile once. ReadFile fills columns, parameterIndex, the per-parameter type info and
 * rows, and its result ends up in goodFormat. ToDataTable must follow a successful read: it picks
 * column types from that info, converts unit values into the document's display units, and stores
 * the document that SaveToFile then uses to convert the values back. Dot-separated parts of the
 * file name, parsed by FileNameInfoData, can name a count of leading columns whose cells must
 * match the project information before a row is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using Autodesk.Revit.Attributes;
using System.Data;
using System.Data.SqlClient;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataReader;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public class DataReaderData
    {
        /// <summary>
        /// Maps each normalised header name to its cell position in a data line; every
        /// FamilyDataRow receives this map to look up its cells by name.
        /// </summary>
        private Dictionary<string, int> parameterIndex;
        /// <summary>
        /// Keyed by the raw text of each kept data line.
        /// </summary>
        private Dictionary<string, FamilyDataRow> rowIndex;
        /// <summary>
        /// Kept rows in file order; ToDataTable turns each into one table row.
        /// </summary>
        private List<FamilyDataRow> rows;

        /// <summary>
        /// One entry per header cell in file order, followed by one extra Guid column, so its count
        /// is one more than the cells in a data line.
        /// </summary>
        private List<ColumnInfo> columns;
        /// <summary>
        /// Stays null when the file has no tooltip line; otherwise holds one entry per header,
        /// which ReadFile checks.
        /// </summary>
        private List<string> columnToolTips ;

        public Dictionary<string, string> columnsToolTipsDictionary;

        /// <summary>
        /// The header line exactly as read; SaveToFile writes it back unchanged.
        /// </summary>
        private string firstLine;
        /// <summary>
        /// The first line of the file, which is the header line itself when the file has no tooltip
        /// line.
        /// </summary>
        private string toolTipLine;

        /// <summary>
        /// True only when ReadFile completed; false when the file name did not parse or the file
        /// was rejected.
        /// </summary>
        public bool goodFormat;

        /// <summary>
        /// Set only by the constructors that parse the file name; the project information filter
        /// and GetParametersToolTipsDictionary need it.
        /// </summary>
        public FileNameInfoData FileNameInfo = null;

        /// <summary>
        /// Used by ReadFile for project information and replaced by ToDataTable, whose document
        /// SaveToFile then uses for unit conversion.
        /// </summary>
        private Document _document = null;
        /// <summary>
        /// Type and unit info per header name; the first header with a given name decides its
        /// entry.
        /// </summary>
        private Dictionary<string, DataReaderParameterInfo> _dataReaderParameterInfo = new Dictionary<string, DataReaderParameterInfo>();
     
        public Dictionary<string, DataReaderParameterInfo> DataReaderParameterInfo
        {
            get { return _dataReaderParameterInfo; }
        }

        /// <summary>
        /// Filled by ToDataTable with every column name except Guid.
        /// </summary>
        private List<string> _controlerFields = new List<string>();

        public List<string> ControlerFields
        {
            get { return _controlerFields; }
        }

        /// <summary>
        /// Settings read from the dot-separated parts of a data file name; Init builds it, and a
        /// field left at 0, null or -1 means its part was absent.
        /// </summary>
        public class FileNameInfoData
        {
            public BuiltInCategory Category;
            public BuiltInParameterGroup ParameterGroup;
            public string CalculationParameterName;
            public string FileExtention;

            /// <summary>
            /// -1 means the name had no PN_ or SN_ part.
            /// </summary>
            public int ParameterCount = -1;
            public int SortParameterCount = -1;

            public FileNameInfoData()
            {
            }

            /// <summary>
            /// Reads the dot-separated parts from the end: extension, category, parameter group,
            /// then an optional PN_ count, SN_ count and calculation parameter name. For example
            /// Calc.SN_2.PN_3.G.C.txt, where C names a category and G a parameter group, gives
            /// ParameterCount 3, SortParameterCount 2 and the name Calc. A part without the
            /// expected prefix ends the scan and leaves the later settings unset. A part shorter
            /// than three characters, or a count that does not parse, throws, and null is returned.
            /// </summary>
            public static FileNameInfoData Init(string fileName)
            {
                try
                {
                    FileNameInfoData fileNameData = new FileNameInfoData();

                    string[] items = fileName.Split('.');

                    for (int i = items.Length - 1; i >= 0; i--)
                    {
                        if (fileNameData.FileExtention == null)
                        {
                            fileNameData.FileExtention = items[i];
                        }
                        else if ((int)fileNameData.Category == 0)
                        {
                            fileNameData.Category = (BuiltInCategory)UnitTypeEnumerator.GetCategoryId(items[i]);
                        }
                        else if ((int)fileNameData.ParameterGroup == 0)
                        {
                            fileNameData.ParameterGroup = (BuiltInParameterGroup)UnitTypeEnumerator.GetParameterGroup(items[i]);
                        }
                        else if (fileNameData.ParameterCount < 0)
                        {
                            if (items[i].Substring(0, 3) == "PN_")
                            {
                                // Only the piece after the first underscore is read, so PN_3 gives
                                // 3.
                                fileNameData.ParameterCount = Convert.ToInt32(items[i].Split('_')[1]);
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (fileNameData.SortParameterCount < 0)
                        {
                            if (items[i].Substring(0, 3) == "SN_")
                            {
                                fileNameData.SortParameterCount = Convert.ToInt32(items[i].Split('_')[1]);
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (fileNameData.CalculationParameterName == null)
                        {
                            // The calculation name ends the scan; any parts before it in the name
                            // are ignored.
                            fileNameData.CalculationParameterName = items[i];

                            break;
                        }
                        

                    }

                    return fileNameData;
                }
                catch (Exception ex)
                {

                    Utilities.DebugUtilities.WriteLine(" FileNameInfoData(string fileName)  ", ex);

                }

                return null;
            }

            

            /// <summary>
            /// Returns the full path of the first file in libraryLocation matching searchPattern
            /// whose short name starts with fileGroupPrefix and whose parsed calculation parameter
            /// name equals calculationParameterName. Both comparisons are case-sensitive, files are
            /// tried in the order Directory.GetFiles gives, and null means no match or a folder
            /// that could not be listed.
            /// </summary>
            public static string GetFileNameByCalculationParameterName(string libraryLocation, string searchPattern, string fileGroupPrefix, string calculationParameterName)
            {
                try
                {
                    string fileName = null;

                    string[] files = System.IO.Directory.GetFiles(libraryLocation, searchPattern);

                    int fileGroupPrefixLength = fileGroupPrefix.Length;


                    foreach (string file in files)
                    {
                        // A file whose name throws while being checked is skipped, and the search
                        // moves on to the next file.
                        try
                        {
                            string shortFileName = System.IO.Path.GetFileName(file);

                            // Keeps Substring below from throwing on names shorter than the
                            // prefix.
                            if (fileGroupPrefixLength > shortFileName.Length)
                            {
                                continue;
                            }


                            if (shortFileName.Substring(0, fileGroupPrefixLength) == fileGroupPrefix)
                            {
                                FileNameInfoData fileNameInfo = FileNameInfoData.Init(shortFileName);

                                if (fileNameInfo != null)
                                {
                                    if (fileNameInfo.CalculationParameterName == calculationParameterName)
                                    {
                                        fileName = file;
                                        break;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    return fileName;

                }
                catch (Exception ex)
                {
                    Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
                }

                return null;
            }
        }


        /// <summary>
        /// The file name is not parsed here, so FileNameInfo stays null and no project information
        /// filter applies.
        /// </summary>
        public DataReaderData(string txtFileName)
        {
            goodFormat = ReadFile(txtFileName);
        }

        /// <summary>
        /// With checkFileNameInfo the name must parse; otherwise goodFormat is false and the file
        /// is never opened.
        /// </summary>
        public DataReaderData(string txtFileName, bool checkFileNameInfo)
        {
            if (checkFileNameInfo)
            {
                FileNameInfo = FileNameInfoData.Init(txtFileName);

                if (FileNameInfo == null)
                {
                    goodFormat = false;
                    return;
                }
            }

            goodFormat = ReadFile(txtFileName);
        }

        /// <summary>
        /// The document is stored before reading so that ReadFile can filter rows by its project
        /// information. A name that does not parse leaves goodFormat false and nothing read.
        /// </summary>
        public DataReaderData(Document document, string txtFileName)
        {
            FileNameInfo = FileNameInfoData.Init(txtFileName);

            if (FileNameInfo == null)
            {
                goodFormat = false;
                return;
            }

            _document = document;

            goodFormat = ReadFile(txtFileName);
        }  

       
        /// <summary>
        /// Builds the column model and the rows. It shows a message box and returns false on a
        /// missing header line, a header cell without ##, a duplicate name, a tooltip count that
        /// does not match the headers, or a kept line with the wrong cell count. Whatever was read
        /// before the failure stays in the fields. Lines that throw while being split or stored are
        /// dropped without a message.
        /// </summary>
        private bool ReadFile(string fileName)
        {
            parameterIndex = new Dictionary<string, int>();
            rowIndex = new Dictionary<string, FamilyDataRow>();
           
            rows = new List<FamilyDataRow>(100);

            // The file is read with the system default encoding, while SaveToFile writes UTF-8.
            using (StreamReader streamReader = new StreamReader(fileName, System.Text.Encoding.Default))
            {
                bool hasToolTipLine = false;

                toolTipLine = streamReader.ReadLine();

                // A first line containing "##" is already the header line, so the file has no
                // tooltip line. The first line is null on an empty file and is treated the same way.
                if (toolTipLine == null || toolTipLine.Contains("##"))
                {
                    hasToolTipLine = true;
                }
                else
                {
                    // Tooltips are split on plain commas with no quoting, so a tooltip containing
                    // a comma adds an entry and fails the count check below.
                    string[] toolTip = toolTipLine.Split(',');
                    columnToolTips = new List<string>();

                    for (int i = 0; i < toolTip.Length; i++)
                    {
                        columnToolTips.Add(toolTip[i]);
                    }
                }

                if (!hasToolTipLine)
                {
                    firstLine = streamReader.ReadLine();
                }
                else
                {
                    firstLine = toolTipLine;
                }

                // Reached when the file is empty, or a tooltip line was present and nothing follows it.
                if (firstLine == null)
                {
                    System. Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageWrongFileStructure"), fileName),
                    ConfigAppDomain.GetComponentDisplayName(), 
                    System.Windows.Forms.MessageBoxButtons.OK,
                     System.Windows.Forms.MessageBoxIcon.Asterisk);

                    return false;
                }


                // Headers are also split on plain commas with no quoting.
                string[] headers = firstLine.Split(',');

                columns = new List<ColumnInfo>(headers.Length);

                bool goodHeadersFormat = true;

                for (int i = 0; i < headers.Length; i++)
                {
                    // Every header cell, including the first, must contain ##.
                    if (headers[i].IndexOf("##") < 0)
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageWrongHeader"), fileName, headers[i]), ConfigAppDomain.GetComponentDisplayName(),
                         System.Windows.Forms.MessageBoxButtons.OK,
                                                    System.Windows.Forms.MessageBoxIcon.Exclamation);
                        return false;
                    }
                }

                if (goodHeadersFormat)
                {
                    for (int i = 0; i < headers.Length; i++)
                    {
                        string headerString = headers[i];

                        // name##type splits into two parts and name##type##units into three.
                        string[] headerData = headerString.Split(new string[] { "##" }, StringSplitOptions.None);


                        if (i == 0 && headerData.Length == 1)
                        {
                            headerData[0] = DataReaderGlobalParameters.columnName_Type;
                        }
                        else
                        {
                            // Trims the name and collapses inner whitespace, so "Door  Width "
                            // becomes "Door Width".
                            headerData[0] = RemoveDubliacateSpacesFromString(headerData[0]);

                        }

                        // Duplicates are found after normalising, so "A B" and "A  B" clash and
                        // the whole read is rejected.
                        if (!parameterIndex.ContainsKey(headerData[0]))
                        {
                            parameterIndex.Add(headerData[0], i);
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show( string.Format(Localization.GetString("messageDataFileContainsDublicatedNames"),  headerData[0]), ConfigAppDomain.GetComponentDisplayName(),
                                                                                                     System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                            return false;
                        }



                      

                        if (i == 0 && headerData.Length == 1)
                        {
                            columns.Add(new ColumnInfo(headerData[0], String.Empty, String.Empty));

                            if (!_dataReaderParameterInfo.ContainsKey(headerData[0]))
                            {
                                _dataReaderParameterInfo.Add(headerData[0], new DataReaderParameterInfo(ParameterType.Text, null, null));
                            }

                           
                        }

                        // A type equal to the "other" constant, ignoring case, is recorded as
                        // Text; any other type goes through GetParameterType. A two-part header
                        // records no unit information.
                        if (headerData.Length == 2)
                        {
                            if (!_dataReaderParameterInfo.ContainsKey(headerData[0]) && headerData[1].ToLower().Equals(GlobalParametersDataReader.parameterTypeOther.ToLower()))
                            {
                                _dataReaderParameterInfo.Add(headerData[0], new DataReaderParameterInfo(ParameterType.Text, null, null));
                            }
                            else if (!_dataReaderParameterInfo.ContainsKey(headerData[0]))
                            {
                                _dataReaderParameterInfo.Add(headerData[0], new DataReaderParameterInfo(UnitTypeEnumerator.GetParameterType(headerData[1]), null, null));


                            }

                            columns.Add(new ColumnInfo(headerData[0], headerData[1], String.Empty));

                        }
                        else if (headerData.Length == 3)
                        {

                            // A three-part header also records a unit type taken from the type
                            // part and a display unit taken from the third part. A non-null
                            // display unit is what later makes ToDataTable and SaveToFile convert
                            // the column's values.
                            if (!_dataReaderParameterInfo.ContainsKey(headerData[0]) && headerData[1].ToLower().Equals(GlobalParametersDataReader.parameterTypeOther.ToLower()))
                            {
                                _dataReaderParameterInfo.Add(headerData[0], new DataReaderParameterInfo(ParameterType.Text, null, null));
                            }
                            else if (!_dataReaderParameterInfo.ContainsKey(headerData[0]))
                            {

                                _dataReaderParameterInfo.Add(headerData[0], new DataReaderParameterInfo(UnitTypeEnumerator.GetParameterType(headerData[1]), UnitTypeEnumerator.GetUnitTypeFromFormatOptionsName(headerData[1]), UnitTypeEnumerator.GetDisplayUnitType(headerData[2])));
                            }

                            columns.Add(new ColumnInfo(headerData[0], headerData[1], headerData[2]));

                        }
                    }

                    // Appended after all header columns; the tooltip check and the row cell-count
                    // check below both count this extra column.
                    columns.Add(new ColumnInfo(DataReaderGlobalParameters.columnName_Guid, "", "" ));

                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageWrongFileStructure"), fileName), ConfigAppDomain.GetComponentDisplayName(),
                     System.Windows.Forms.MessageBoxButtons.OK,
                                                System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return false;
                }


                // check projectInformationParameters

                List<string> projectInformationParameters = new List<string>();

                // The filter is built only when the file name was parsed, a document was given and
                // an SN_ count is present. Each of the first SortParameterCount columns is looked
                // up in the project information by name. If any of them has units or an empty
                // value, the whole filter is dropped and every row is kept. Example: with SN_2 and
                // project values A and B, a line starting A,B is kept and one starting A,C is
                // skipped.
                if (FileNameInfo != null)
                {
                    if (_document == null)
                    {
                        projectInformationParameters = new List<string>();
                    }
                    else if (FileNameInfo.SortParameterCount > 0)
                    {
                        for (int i = 0; i < FileNameInfo.SortParameterCount; i++)
                        {
                            ColumnInfo ci = columns[i];
                            if (!String.IsNullOrEmpty(ci.Units))
                            {
                                projectInformationParameters = new List<string>();
                                break;
                            }
                            else
                            {
                                string v = ElementInfoCS.GetParameterValueString(_document.ProjectInformation, ci.ColumnName);
                                if (String.IsNullOrEmpty(v))
                                {
                                    projectInformationParameters = new List<string>();
                                    break;
                                }
                                else
                                {
                                    projectInformationParameters.Add(v);
                                }
                             }

                        }
                    }
                }

                if (columnToolTips != null && columnToolTips.Count >0)
                {
                    // There must be one tooltip per header, that is columns minus Guid: three
                    // headers need exactly three tooltips.
                    if (columns.Count != columnToolTips.Count+1)
                    {
                        System.Windows.Forms.MessageBox.Show(Localization.GetString("messageBadToolTipsLine"), ConfigAppDomain.GetComponentDisplayName(),
                                                     System.Windows.Forms.MessageBoxButtons.OK,
                                                                System.Windows.Forms.MessageBoxIcon.Exclamation);
                        return false;
                    }
                }


                string line;
                while ((line = streamReader.ReadLine()) != null)
                {

                    // Blank lines are skipped.
                    if (!String.IsNullOrEmpty(line))
                    {
                        try
                        {
                            string[] data = line.Split(',');

                            bool isGood = true;

                            // Cells are trimmed before comparing. A line with fewer cells than the
                            // filter throws here, and the catch below drops it.
                            for (int i = 0; i < projectInformationParameters.Count; i++)
                            {
                                if (data[i].Trim() != projectInformationParameters[i].Trim())
                                {
                                    isGood = false;
                                    break;
                                }
                            }

                            // Filtered lines are skipped before the cell-count check, so a skipped
                            // line with the wrong count does not fail the read.
                            if (!isGood) continue;

                            // A kept line must have exactly one cell per header, so four headers
                            // need four cells; a mismatch aborts the whole read, not only that
                            // line.
                            if (data.Count() + 1 != columns.Count)
                            {
                                System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageFileDataCountNotSameAsHeaders"), line, fileName),
                                    ConfigAppDomain.GetComponentDisplayName(),
                                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                return false;
                            }

                            FamilyDataRow row = new FamilyDataRow(data, parameterIndex);

                            // rowIndex is filled before rows, so a repeated identical line throws
                            // on Add and is left out of both.
                            rowIndex.Add(line, row);
                            rows.Add(row);
                        }
                        catch
                        {
                        }

                    }

                }

                streamReader.Close();
            }


            return true;
        }

        /// <summary>
        /// Used on header names before they are indexed; tabs and other whitespace runs also become
        /// one space.
        /// </summary>
        public string RemoveDubliacateSpacesFromString(string phrase)
        {
            //remove leading and trailing spaces
            phrase = phrase.Trim();
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\s+");
            //single space   
            phrase = regex.Replace(phrase, @" "); 

            return phrase;
        }

        /// <summary>
        /// Overwrites the file with the original tooltip and header lines, followed by the table
        /// rows. The Guid column is left out. Booleans are written as 1 or 0, and other values are
        /// written with their invariant-culture string form, values with units converted back from
        /// the display units ToDataTable gave them to the units of their header.
        /// </summary>
        public void SaveToFile(DataTable dataTable, string fileName)
        {
            StreamWriter sw = null;

            try
            {
                sw = new StreamWriter(fileName, false, System.Text.Encoding.UTF8);

                using (sw)
                {
                    // When the file had no tooltip line, toolTipLine equals the header line, so it
                    // is written only if it differs (ignoring case) to avoid writing the header
                    // twice.
                    if (!string.IsNullOrEmpty(toolTipLine))
                    {
                        if (!toolTipLine.ToLower().Equals(firstLine.ToLower()))
                        {
                            sw.WriteLine(toolTipLine);
                        }
                    }

                    sw.WriteLine(firstLine);

                    // Columns are written in the table's order, which ToDataTable built from the
                    // header order, so the cells line up with the header written above. Values are
                    // joined with plain commas, without quoting.
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        string line = "";

                        foreach (DataColumn column in dataTable.Columns)
                        {
                            if (!column.ColumnName.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid))
                            {
                                if (line != "")
                                {
                                    line += ",";
                                }

                                // Writes 1 or 0, the only two values GetAsBool and FamilyDataRow
                                // readers recognise as true and false.
                                if (column.DataType.Equals(typeof(Boolean)))
                                {
                                    if ((bool)dataRow[column])
                                    {
                                        line += "1";
                                    }
                                    else
                                    {
                                        line += "0";

                                    }
                                }
                                else
                                {
                                    object value = dataRow[column];

                                    ColumnInfo c = columns.Find(ci => ci.ColumnName == column.ColumnName);

                                    // Only doubles whose header gave a display unit are converted.
                                    // CovertToAPI reads the value in the document's units, and
                                    // CovertFromAPI expresses it in the header's unit; for
                                    // example, 1.5 in a document showing metres is written as 1500
                                    // under a millimetre header.
                                    if (value is double && c != null && _dataReaderParameterInfo.ContainsKey(c.ColumnName) && _dataReaderParameterInfo[c.ColumnName].displayUnitType != null)
                                    {
                                        object unitTypeObject = UnitTypeEnumerator.GetDisplayUnitType(c.Units);

                                        object dispalyUnitType = UnitTypeEnumerator.GetUnitTypeFromFormatOptionsName(c.UnitTypeName);

                                        if (unitTypeObject != null && dispalyUnitType != null)
                                        {
                                            try
                                            {
                                                value = Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.CovertFromAPI((DisplayUnitType)unitTypeObject, Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.CovertToAPI((double)value, _document, (UnitType)dispalyUnitType));
                                            }
                                            catch
                                            {
                                                // ToDataTable left the value in the header's unit
                                                // when the document could not convert it.
                                            }
                                        }
                                    }

                                    // DBNull, which empty unitless double cells hold, converts to
                                    // an empty cell.
                                    line += Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                                }
                            }

                        }

                        sw.WriteLine(line);

                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only access errors are caught and shown; other IO errors reach the caller.
                if (sw != null)
                {

                    sw.Dispose();
                }




                System.Windows.Forms.MessageBox.Show(ex.Message, Localization.GetString("messageBoxCaptionError"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

            }
            
        }

        /// <summary>
        /// Returns the tooltips of the last ParameterCount tooltip columns by position. Example:
        /// five tooltip columns and PN_2 give a start of 3, so the fourth and fifth entries are
        /// returned. Without a PN_ part the count is -1, the start lies past the end, and the
        /// result is empty. With no tooltip dictionary or no parsed file name, the lookup throws
        /// after the result is created, so the error is logged and an empty dictionary comes back.
        /// </summary>
        public Dictionary<string,string> GetParametersToolTipsDictionary()
        {
            Dictionary<string, string> resolt = null;

            try
            {
                SetColumnsToolTipsDictionary();

                resolt = new Dictionary<string, string>();

                int parametersStartPosition = columnsToolTipsDictionary.Count - FileNameInfo.ParameterCount;

                int index = - 1;

                foreach (KeyValuePair<string,string> d in columnsToolTipsDictionary)
                {
                    index++;

                    if (index >= parametersStartPosition)
                    {
                        resolt.Add(d.Key, d.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetParametersToolTipsDictionary()  ", ex);
            }

            return resolt;
        }

        /// <summary>
        /// Pairs tooltip i with column i. The tooltip count was checked to equal the header count,
        /// so the trailing Guid column gets none. When the file had no tooltip line nothing is
        /// built, and any existing dictionary stays as it is.
        /// </summary>
        public void SetColumnsToolTipsDictionary()
        {
            if (columnToolTips != null && columnToolTips.Count > 0)
            {
                columnsToolTipsDictionary = new  Dictionary<string, string>();

                for (int i = 0; i < columnToolTips.Count; i++)
                {
                    columnsToolTipsDictionary.Add(columns[i].ColumnName, columnToolTips[i]);
                }
            }
        }

        /// <summary>
        /// Builds one typed table column for each entry in columns, Guid included, and one table
        /// row for each read row.
        /// </summary>
        public DataTable ToDataTable(Document doc)
        {
            DataTable dataTable = new DataTable();

            // SaveToFile converts the display-unit values back with the same document.
            _document = doc;

            // Rebuilt on each call, in header order.
            _controlerFields = new List<string>();

            SetColumnsToolTipsDictionary();

            foreach (ColumnInfo c in columns)
            {
                if (!c.ColumnName.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()))
                {
                    _controlerFields.Add(c.ColumnName);
                }

                // A column becomes double when its units name a known display unit or its type is
                // Number, else int for Integer, bool for YesNo, and string otherwise. The string
                // case covers Text and "other" columns and columns with no type info, such as the
                // appended Guid column.
                if ((!string.IsNullOrEmpty(c.Units) && UnitTypeEnumerator.GetDisplayUnitType(c.Units) != null) || 
                    (_dataReaderParameterInfo.ContainsKey(c.ColumnName) && _dataReaderParameterInfo[c.ColumnName].parameterType != null && (ParameterType)_dataReaderParameterInfo[c.ColumnName].parameterType == ParameterType.Number))
                {
                    dataTable.Columns.Add(c.ColumnName, typeof(double));
                }
                else if ((_dataReaderParameterInfo.ContainsKey(c.ColumnName) && _dataReaderParameterInfo[c.ColumnName].parameterType != null && (ParameterType)_dataReaderParameterInfo[c.ColumnName].parameterType == ParameterType.Integer))
                {
                    dataTable.Columns.Add(c.ColumnName, typeof(int));
                }
                else if ((_dataReaderParameterInfo.ContainsKey(c.ColumnName) && _dataReaderParameterInfo[c.ColumnName].parameterType != null && (ParameterType)_dataReaderParameterInfo[c.ColumnName].parameterType == ParameterType.YesNo))
                {
                    dataTable.Columns.Add(c.ColumnName, typeof(Boolean));
                }
                else
                {
                    dataTable.Columns.Add(c.ColumnName, typeof(String));
                }


            }

             // Only the first failed unit conversion in a call shows a message; later failures
             // just store 0.
             bool firstError = true;

            foreach (FamilyDataRow dr in rows)
            {
                // Any other error while filling a row leaves that row out of the table without a
                // message.
                try
                {
                    DataRow newRow = dataTable.NewRow();
                    object dispalyUnitType = null;

                    foreach (ColumnInfo c in columns)
                    {
                        dispalyUnitType = null;

                        if (c.ColumnName.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid))
                        {
                            // Each row gets a freshly generated Guid.
                            newRow[c.ColumnName] = Guid.NewGuid();
                        }
                        else if (newRow.Table.Columns[c.ColumnName].DataType.Equals(typeof(double)) && _dataReaderParameterInfo.ContainsKey(c.ColumnName) && _dataReaderParameterInfo[c.ColumnName].displayUnitType != null)
                        {
                            try
                            {
                                double v = dr.GetAsDouble(c.ColumnName);

                                object unitTypeObject = UnitTypeEnumerator.GetDisplayUnitType(c.Units);

                                dispalyUnitType = UnitTypeEnumerator.GetUnitTypeFromFormatOptionsName(c.UnitTypeName);

                                if (unitTypeObject != null && dispalyUnitType != null)
                                {
                                    // The cell, read in the header's unit, is converted to the
                                    // internal unit and then to the document's display unit. If
                                    // the document cannot convert it, the saved internal value b
                                    // is turned back into the header's unit and rounded to four
                                    // decimals. Example: 1500 under a millimetre header in a
                                    // document showing metres becomes 1.5.
                                    v = Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.CovertToAPI(v, (DisplayUnitType)unitTypeObject);

                                    double b = v;

                                    try
                                    {
                                        v = Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.CovertFromAPI(doc, (UnitType)dispalyUnitType, v, 4);
                                       
                                    }
                                    catch
                                    {
                                        v = Math.Round(Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.CovertFromAPI((DisplayUnitType)unitTypeObject, b), 4);
                                        
                                    }

                                   
                                }

                                newRow[c.ColumnName] = v;
                            }
                            catch (Exception ex)
                            {
                                if (firstError == true)
                                {
                                    if (dispalyUnitType != null)
                                    {
                                        UnitType unitType = (UnitType)dispalyUnitType;

                                        System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageApplicationDoesNotSupprotParameter"), unitType.ToString(), ex.Message), 
                                            Localization.GetString("messageBoxCaptionMessage"), 
                                            System.Windows.Forms.MessageBoxButtons.OK, 
                                            System.Windows.Forms.MessageBoxIcon.Exclamation);

                                        firstError = false;
                                    }
                                    else
                                    {
                                        System.Windows.Forms.MessageBox.Show(ex.Message, Localization.GetString("messageBoxCaptionMessage"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);

                                        firstError = false;
                                    }
                                }

                             
                                 // A failed conversion stores 0 rather than DBNull, so the row is
                                 // still added.
                                 newRow[c.ColumnName] = 0d;


                            }

                        }
                        else if (newRow.Table.Columns[c.ColumnName].DataType.Equals(typeof(double)) && (!_dataReaderParameterInfo.ContainsKey(c.ColumnName) || _dataReaderParameterInfo[c.ColumnName].displayUnitType == null))
                        {
                            // Unitless doubles keep empty cells as DBNull instead of 0.
                            newRow[c.ColumnName] = string.IsNullOrEmpty(dr[c.ColumnName]) ? (object)DBNull.Value : dr.GetAsDouble(c.ColumnName);


                        }
                        else if (newRow.Table.Columns[c.ColumnName].DataType.Equals(typeof(Boolean)))
                        {
                            newRow[c.ColumnName] = dr.GetAsBool(c.ColumnName);


                        }
                        else if (newRow.Table.Columns[c.ColumnName].DataType.Equals(typeof(int)))
                        {
                            // The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes
                            // -2.
                            newRow[c.ColumnName] = (int)dr.GetAsDouble(c.ColumnName);


                        }
                        else
                        {
                            newRow[c.ColumnName] = dr[c.ColumnName];
                        }
                    }

                    dataTable.Rows.Add(newRow);

                }
                catch
                {
                }


            }

            return dataTable;
        }

        /// <summary>
        /// Only "0" and "1" are recognised; any other text, including "true", gives false, and a
        /// null value throws on ToLower.
        /// </summary>
        public bool GetAsBool(string value)
        {
            if (value.ToLower().Equals("0"))
            {
                return false;
            }
            else if (value.ToLower().Equals("1"))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Searches for an exact, case-sensitive key match and returns null when no header used
        /// that name.
        /// </summary>
        public DataReaderParameterInfo GetParameterInfo(string name)
        {
            try
            {
                foreach (KeyValuePair<string,DataReaderParameterInfo> par in _dataReaderParameterInfo)
                {
                    if (par.Key == name)
                    {
                        return par.Value;
                    }
                }

            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
                
            }

            return null;
        }
    }
}

/*
 * Parses a tab-separated text file into a list of rows, each a dictionary from column name to a
 * typed value. The first line gives the column names and the second line gives a type word per
 * column (string, integer, double, decimal or boolean). Every later line is a data row. ReadFile
 * loads the whole file and passes the text to Read, which checks the header and the required
 * columns, builds the type map and converts each row through ReadLineToRow. A bad header or a
 * missing required column makes the whole result null, while a row lacking a value in a required
 * column is dropped on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public class MyCSV
    {

        /// <summary>
        /// Reads the specified file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="requiredColumns">The required columns.</param>
        /// <returns></returns>
        public static List<Dictionary<string, object>> ReadFile(string fileName, List<string> requiredColumns = null)
        {
            string content = null;
            // Any failure to open or read the file, such as a missing path or a locked file,
            // returns null instead of throwing. The true argument lets the reader detect the
            // encoding from a byte order mark.
            try
            {
                FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                StreamReader streamReader = new StreamReader(fileStream, true);

                content = streamReader.ReadToEnd();

                streamReader.Close();
                fileStream.Close();
            }
            catch (Exception)
            {
                return null;
            }

            // content is never null here because ReadToEnd returns a string, possibly empty.
            return Read(content, requiredColumns);
        }

        private static List<Dictionary<string, object>> Read(string fileContents, List<string> requiredColumns = null)
        {
            List<Dictionary<string, object>> retval = new List<Dictionary<string, object>>();
            // Lines split on CRLF or on LF alone.
            string[] lines = fileContents.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

            // Read header
            List<string> columnNames = ReadLineToHeader(lines[0]);
            // The header is null only when two names are equal after trimming.
            if (columnNames == null)
            {
                return null;
            }

            // Check required columns
            if (requiredColumns != null)
            {
                // Required names are matched exactly and case-sensitively against the trimmed
                // header names.
                foreach (string str in requiredColumns)
                {
                    if (!columnNames.Contains(str))
                    {
                        return null;
                    }
                }
            }
            // And set the types
            Dictionary<string, string> columnTypes = ReadLineToTypes(lines.Length > 1 ? lines[1] : string.Empty, columnNames);
            // A type cell that is empty or missing maps its column to null. ReadLineToRow then
            // matches no case for that column, so its values are all null.
            if (columnTypes == null)
            {
                return null;
            }

            // A trailing newline leaves a final empty line. That line becomes a row of nulls,
            // unless a required column rejects it.
            for (int i = 2; i <= lines.Length - 1; i++)
            {
                string line = lines[i];
                Dictionary<string, object> newRow = ReadLineToRow(line, columnNames, columnTypes, requiredColumns);
                // null here means a required column had no converted value in this row.
                if (newRow != null)
                {
                    retval.Add(newRow);
                }
            }

            return retval;
        }

        /// <summary>
        /// Splits on tabs and trims each name; any repeat, including a second empty name, rejects
        /// the whole header. Example: "A\t\t" gives A, "" and "", so it returns null, while "A\t"
        /// is accepted as A and "".
        /// </summary>
        private static List<string> ReadLineToHeader(string line)
        {
            List<string> retval = new List<string>();
            string[] lines = line.Split(new string[] { "\t" }, StringSplitOptions.None);
            for (int i = 0; i <= lines.Length - 1; i++)
            {
                string str = lines[i];
                str = str.Trim();
                if (!retval.Contains(str))
                {
                    retval.Add(str);
                }
                else
                {
                    return null;
                }
            }

            return retval;
        }
        
        /// <summary>
        /// Walks as many positions as the longer of the type line and the header. Positions past
        /// the header are keyed "Untitled" plus the index. Type words are trimmed and lowercased,
        /// so "Integer" matches the integer case. Example: header A, B with the type line "integer"
        /// gives A→"integer" and B→null.
        /// </summary>
        private static Dictionary<string, string> ReadLineToTypes(string line, List<string> columnNames)
        {
            Dictionary<string, string> retval = new Dictionary<string, string>();
            string[] lines = line.Split(new string[] { "\t" }, StringSplitOptions.None);
            for (int i = 0; i <= Math.Max(lines.Length - 1, columnNames.Count - 1); i++)
            {
                string key = null;
                if (i < columnNames.Count)
                {
                    key = columnNames[i];
                }
                else
                {
                    key = "Untitled" + i.ToString();
                }

                string value = null;
                if (i < lines.Length)
                {
                    value = lines[i].Trim().ToLower();
                }
                if (string.IsNullOrEmpty(value))
                {
                    value = null;
                }

                // Indexer assignment means a generated Untitled name that equals a real header
                // name overwrites that entry instead of throwing.
                retval[key] = value;
            }

            return retval;
        }

        /// <summary>
        /// Uses the same index walk and naming as ReadLineToTypes, so cell i of the row lines up
        /// with type i. Returns null as soon as a required column ends up with a null value;
        /// otherwise returns a dictionary with an entry for every visited column.
        /// </summary>
        private static Dictionary<string, object> ReadLineToRow(string line, List<string> columnNames, Dictionary<string, string> columnTypes, List<string> requiredColumns)
        {
            Dictionary<string, object> retval = new Dictionary<string, object>();
            string[] lines = line.Split(new string[] { "\t" }, StringSplitOptions.None);


            for (int i = 0; i <= Math.Max(lines.Length - 1, columnNames.Count - 1); i++)
            {
                string columnName = null;
                if (i < columnNames.Count)
                {
                    columnName = columnNames[i];
                }
                else
                {
                    columnName = "Untitled" + i.ToString();
                }

                string columnType = null;
                if (columnTypes.ContainsKey(columnName))
                {
                    columnType = columnTypes[columnName];
                }
                else
                {
                    // This default applies only when a data row has more cells than both the
                    // header and the type line.
                    columnType = "string";
                }

                string stringValue = null;
                if (i < lines.Length)
                {
                    // Values are trimmed but not lowercased; only the type words are lowercased.
                    stringValue = lines[i].Trim();
                }
                if (string.IsNullOrEmpty(stringValue))
                {
                    stringValue = null;
                }

                object value = null;
                // A null or unknown type matches no case and leaves the value null.
                switch (columnType)
                {
                    case "string":
                        {
                            string processedString = stringValue;
                            if (processedString != null)
                            {
                                // Removes exactly one enclosing pair of quotes: "\"ab\"" becomes
                                // ab, while a lone quote of length 1 stays as it is. Inner quotes
                                // are kept, and a tab inside quotes still splits the cell.
                                if (processedString.Length >= 2 && processedString.StartsWith("\"") && processedString.EndsWith("\""))
                                {
                                    processedString = processedString.Substring(1, processedString.Length - 2);
                                }
                            }
                            value = processedString;
                            break;
                        }
                    case "integer":
                        {
                            string prepared = PrepareNumericValue(stringValue);
                            int numValue = 0;
                            // TryParse uses the current culture and fails on null, so an empty
                            // cell or a value such as "1.5" leaves the value null.
                            if (!int.TryParse(prepared, out numValue))
                            {
                                break;
                            }
                            value = numValue;
                            break;
                        }

                    case "double":
                        {
                            string prepared = PrepareNumericValue(stringValue);
                            double numValue = 0;
                            // Example: in a culture whose decimal separator is a comma, "3.25" is
                            // rewritten to "3,25" and parses to 3.25. In a dot culture, "1,000"
                            // becomes "1.000" and parses to 1.
                            if (!double.TryParse(prepared, out numValue))
                            {
                                break;
                            }
                            value = numValue;
                            break;
                        }
                    case "decimal":
                        {
                            string prepared = PrepareNumericValue(stringValue);
                            decimal numValue = 0;
                            if (!decimal.TryParse(prepared, out numValue))
                            {
                                break;
                            }
                            value = numValue;
                            break;
                        }
                    case "boolean":
                        {
                            bool boolValue = false;
                            // Only the words true and false are accepted, in any letter case; "1"
                            // or "yes" leaves the value null.
                            if (bool.TryParse(stringValue, out boolValue))
                            {
                                value = boolValue;
                            }
                            break;
                        }
                }

                bool toSkipLine = false;
                // A required column is always in the header, as Read checked, so it is always
                // visited and checked here.
                if (requiredColumns != null && requiredColumns.Contains(columnName))
                {
                    toSkipLine = true;
                }
                if (toSkipLine && value == null)
                {
                    return null;
                }

                // Null values are stored too, so every row has a key for each header column.
                retval[columnName] = value;

            }
            return retval;
        }

        /// <summary>
        /// Maps both '.' and ',' to the current culture's decimal separator, so either form parses.
        /// Any thousands separator becomes a decimal point as well. Example: in a dot culture,
        /// "2,5" becomes "2.5".
        /// </summary>
        private static string PrepareNumericValue(string strValue)
        {
            string retval = strValue;

            if (retval != null)
            {
                string currentSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                // Each replacement is skipped when it would turn a character into itself.
                if (currentSeparator != ".")
                {
                    retval = retval.Replace(".", currentSeparator);
                }
                if (currentSeparator != ",")
                {
                    retval = retval.Replace(",", currentSeparator);
                }               
            }

            return retval;
        }
    }
}

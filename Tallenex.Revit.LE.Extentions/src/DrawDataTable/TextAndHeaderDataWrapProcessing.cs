/*
 * Builds the header list and the row text lists for a drawn table, keeping only the columns whose
 * formatting entry is not hidden. Both methods walk formatingContent by index, so position k in
 * the header and position k in every row refer to the same visible column.
 */
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.DrawDataTable
{
    class TextAndHeaderDataWrapProcessing
    {
        public static List<string> PopulateHeaderData(List<DataFormattingSettings> formatingContent)
        {
            List<string> l_headerRow = new List<string>();

            int _countFormating = formatingContent.Count;
            for (int i = 0; i < _countFormating; i++)
            {
                if (!formatingContent[i].hidden)
                {
                    string s = formatingContent[i].columnHeaderName;
                    l_headerRow.Add(s);
                }
            }
            return l_headerRow;
        }

        /// <summary>
        /// Row i of _rowData must have at least formatingContent.Count cells. For example, hidden
        /// flags [false, true, false] with the row [a, b, c] give [a, c].
        /// </summary>
        public static List<string> PopulateTextData(List<List<string>> _rowData, int i, List<DataFormattingSettings> formatingContent)
        {
            List<string> l_textRow = new List<string>();

            int _countFormating = formatingContent.Count;
            for (int j = 0; j < _countFormating; j++)
            {
                if (!formatingContent[j].hidden)
                {
                    string s = _rowData[i][j];

                    l_textRow.Add(s);
                }
            }

            return l_textRow;
        }
    }
}

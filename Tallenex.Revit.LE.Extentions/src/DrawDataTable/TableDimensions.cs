using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.DrawDataTable
{
    /// <summary>
    /// The sizes of a drawn table (in feet on paper): each column's width and the width its text
    /// wraps at, each row's height, and the fonts.
    /// </summary>
    class TableDimensions
    {
        public List<double> cellsWidthArray;
        public List<double> dimensionsWidthArray;
        public List<double> tableHeightArray;
        public FontParameters fontParameters;

        public TableDimensions(List<double> cellsWidthArray, List<double> dimensionsWidthArray, List<double> tableHeightArray, FontParameters fontParameters)
        {
            this.cellsWidthArray = cellsWidthArray;
            this.dimensionsWidthArray = dimensionsWidthArray;
            this.tableHeightArray = tableHeightArray;
            this.fontParameters = fontParameters;
        }
    }
}

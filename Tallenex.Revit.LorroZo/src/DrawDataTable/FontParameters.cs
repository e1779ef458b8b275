/*
 * Holds ten double values for a drawn data table: text, header and footer sizes, their border
 * heights and paddings, and a side padding.
 */
namespace Tallenex.Revit.LorroZo.DrawDataTable
{
    class FontParameters
    {
        public double textSize;
        public double headerSize;
        public double footerSize;
        public double headerBorderHeight;
        public double headerPadding;
        public double textBorderHeight;
        public double textPadding;
        public double footerBorderHeight;
        public double footerPadding;
        public double sidePadding;

        /// <summary>
        /// The arguments are assigned to the fields in the order they are declared. Because every
        /// parameter is a double, swapping two of them still compiles.
        /// </summary>
        public FontParameters(double textSize, double headerSize, double footerSize, double headerBorderHeight, double headerPadding, double textBorderHeight, double textPadding, double footerBorderHeight, double footerPadding, double sidePadding)
        {
            this.textSize = textSize;
            this.headerSize = headerSize;
            this.footerSize = footerSize;
            this.headerBorderHeight = headerBorderHeight;
            this.headerPadding = headerPadding;
            this.textBorderHeight = textBorderHeight;
            this.textPadding = textPadding;
            this.footerBorderHeight = footerBorderHeight;
            this.footerPadding = footerPadding;
            this.sidePadding = sidePadding;
        }
    }
}

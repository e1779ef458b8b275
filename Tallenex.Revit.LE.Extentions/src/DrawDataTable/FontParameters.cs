/*
 * Groups ten numbers that are all set at once by the constructor: sizes for body text, header and
 * footer, a border height and a padding for each of those three, and one side padding.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.DrawDataTable
{
    class FontParameters
    {
        /// <summary>
        /// These fields are public and writable, so any holder of the object can change a value
        /// after it is built.
        /// </summary>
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
        /// Every argument is a double matched by position, so two swapped values still compile and
        /// must be kept in field order.
        /// </summary>
        public FontParameters(double textSize, double headerSize, double footerSize,
            double headerBorderHeight, double headerPadding,
            double textBorderHeight, double textPadding,
            double footerBorderHeight, double footerPadding, double sidePadding)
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

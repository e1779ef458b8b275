/*
 * Carries one column's formatting choices as public mutable fields. They cover the header text,
 * whether header and body text wrap, heading orientation, alignment, whether totals are calculated
 * and their checkbox enabled, visibility, and a rounding number.
 */
namespace Tallenex.Revit.LorroZo.DrawDataTable
{
    internal class DataFormattingSettings
    {
        public bool wrapHeaderName;
        public bool wrapText;
        public string columnHeaderName;
        public string headingOrientation;
        public string alignment;
        public string alignmentText;
        public bool calculateTotal;
        public bool hidden;
        public bool calculateTotalCheckBoxEnabled;
        public int roundingNumber;
        /// <summary>
        /// Each argument is copied unchanged into the field of the same name. Nothing is validated,
        /// so any string may be null.
        /// </summary>
        public DataFormattingSettings(bool wrapHeaderName, bool wrapText, 
            string columnHeaderName, string headingOrientation, 
            string alignment, string alignmentText, bool calculateTotal, 
            bool hidden, bool calculateTotalCheckBoxEnabled, int roundingNumber)
        {
            this.wrapHeaderName = wrapHeaderName;
            this.wrapText = wrapText;

            this.columnHeaderName = columnHeaderName;
            this.headingOrientation = headingOrientation;
            this.alignment = alignment;
            this.alignmentText = alignmentText;
            this.calculateTotal = calculateTotal;
            this.hidden = hidden;
            this.calculateTotalCheckBoxEnabled = calculateTotalCheckBoxEnabled;
            this.roundingNumber = roundingNumber;
        }
    }
}

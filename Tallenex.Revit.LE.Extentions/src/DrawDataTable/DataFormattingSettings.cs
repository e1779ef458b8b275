/*
 * Holds one column's formatting choices for a drawn data table as public fields. These cover
 * header and text wrapping, header name, heading orientation, the alignment values, whether a
 * total is calculated and whether that checkbox is enabled, hidden state, and a rounding number.
 */
using System;

namespace Tallenex.Revit.LE.Extentions.DrawDataTable
{
    class DataFormattingSettings
    {
        public bool wrapHeaderName;
        public bool wrapText;
        public String columnHeaderName;
        public String headingOrientation;
        public String alignment;
        public String alignmentText;
        public bool calculateTotal;
        public bool hidden;

        public bool calculateTotalCheckBoxEnabled;
        public int roundingNumber;

        /// <summary>
        /// Copies each argument into the field of the same name without any check, so null strings
        /// and any rounding value are stored exactly as given.
        /// </summary>
        public DataFormattingSettings(bool wrapHeaderName, bool wrapText, String columnHeaderName, String headingOrientation, String alignment, String alignmentText, bool calculateTotal, bool hidden,
            bool calculateTotalCheckBoxEnabled, int roundingNumber)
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

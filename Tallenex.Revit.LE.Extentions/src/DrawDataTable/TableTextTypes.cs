using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.DrawDataTable
{
    /// <summary>
    /// The text types of a drawn table's header row, rows and footer row.
    /// </summary>
    class TableTextTypes
    {
        public TextNoteType headerType;
        public TextNoteType textType;
        public TextNoteType footerType;

        public TableTextTypes(TextNoteType headerType, TextNoteType textType, TextNoteType footerType)
        {
            this.headerType = headerType;
            this.textType = textType;
            this.footerType = footerType;
        }
    }
}

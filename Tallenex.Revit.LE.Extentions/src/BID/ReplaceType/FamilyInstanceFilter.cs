using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.BID.ReplaceType
{
    /// <summary>
    /// Lets the user pick only family instances.
    /// </summary>
    public class FamilyInstanceFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is FamilyInstance;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}

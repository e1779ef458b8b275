/*
 * Declares an empty class that has only a parameterless constructor and holds no data.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Selection;


namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Assembly
{
    public class AssemblyViewData
    {
        public AssemblyViewData()
        {

        }
        
    }
}

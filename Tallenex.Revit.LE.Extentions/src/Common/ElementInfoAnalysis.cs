/*
 * Declares a subclass of ElementInfoCS that adds no members, so it behaves exactly like its base
 * class.
 */
#region

using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;

#endregion

namespace Tallenex.Revit.LE.Extentions.Common 
{
    public class ElementInfoAnalysis : ElementInfoCS
    {
    }

}

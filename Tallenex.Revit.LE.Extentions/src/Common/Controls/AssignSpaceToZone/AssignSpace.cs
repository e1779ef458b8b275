/*
 * Declares an empty class whose only member is a parameterless constructor that does nothing.
 */
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.AssignSpaceToZone
{
  public class AssignSpace
  {
    public AssignSpace()
    { 
    
    }
  }
}

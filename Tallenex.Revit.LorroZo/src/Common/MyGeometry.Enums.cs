/*
 * Two enums nested in the partial MyGeometry class, each with Undefined as its first member, so a
 * default or unset value of either type reads as Undefined.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Analysis;
using Tallenex.Revit.UnitUtilitiesLD;
using Tallenex.Revit.LorroZo.Common.EnergySimulations;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Common
{
  public partial class MyGeometry
  {
    public enum ElementGeometryType
    {
      Undefined,
      Solid,
      Instance
    }


    public enum VectorDirection
    {
      Undefined,
      Right,
      Left
    }
  }
}

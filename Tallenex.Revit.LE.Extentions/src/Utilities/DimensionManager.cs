/*
 * Adapts Util's beam getters and setters to IDimensionManager, mapping width to GetBeamB and
 * SetBeamB and height to GetBeamH and SetBeamH. FamilySymbolUtilities uses this adapter to read
 * and write type dimensions.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.InsertBeam;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class DimensionManager : IDimensionManager
    {
        public double GetWidthAPI(Element element)
        {
            return Util.GetBeamB(element);
        }

        public double GetHeightAPI(Element element)
        {
            return Util.GetBeamH(element);
        }

        public void SetWidthAPI(Element element, double valueAPI)
        {
            Util.SetBeamB(element, valueAPI);
        }

        public void SetHeightAPI(Element element, double valueAPI)
        {
            Util.SetBeamH(element, valueAPI);
        }
    }
}

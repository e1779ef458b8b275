/*
 * Contract for reading and setting a Revit element's height and width; both setters take a double
 * named valueAPI.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public interface IDimensionManager
    {
		double GetHeightAPI(Element element);
		double GetWidthAPI(Element element);
        void SetHeightAPI(Element element, double valueAPI);
        void SetWidthAPI(Element element, double valueAPI);
    }
}

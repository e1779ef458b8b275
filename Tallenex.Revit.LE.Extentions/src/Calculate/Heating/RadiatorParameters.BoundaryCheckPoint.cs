/*
 * Finds a check point for a radiator on the finish-face boundary of the room holding a window. The
 * window overload gets the window's spatial element and its boundary curves, locates the window in
 * host coordinates, and takes the nearest boundary point at the radiator's height. The other
 * overload stops early when no schema is found.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace Tallenex.Revit.LE.Extentions.Calculate.Heating {
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;
public partial class RadiatorParameters {
        public void GetInsertedRadiatorData(SpatialElement spatialElement, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator, ref FamilyInstance wind, ref string linkedInstanceUID)
        {
            // When GetSchema(false) returns null, the call ends and every ref argument keeps its
            // passed-in value.
            Schema schema = GetSchema(false);
            if (schema == null)
            {
                return;
            }

            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
            // Finish places boundary curves on the finish faces of bounding elements rather than
            // on their cores.
            opt.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;

            SpatialElementUtilities.GetBoundaryCurveList(spatialElement, opt);
        }

        public void GetInsertedRadiatorData(Element window, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator)
        {
            ElementInfoCS wind = new ElementInfoCS(window, null, true, LinkedDocumentInformationData);
            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(wind, false);

            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
            opt.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
            List<Curve> curveLoops = SpatialElementUtilities.GetBoundaryCurveList(spatialElement, opt);

            XYZ lpWindow = null;
            lpRadiator = MyGeometry.GetLocationPointPoint(radiator);
            {
                LinkedDocumentInformation item;
                // A non-null result means the window comes from a linked model, so the link
                // instance's transform moves its point into host coordinates.
                item = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, window);
                if (item != null)
                {
                    XYZ wp = MyGeometry.GetLocationPointPoint(window);
                    lpWindow = item.instance.GetTransform().OfPoint(wp);
                }
            }
            if (lpWindow == null)
            {
                // A window in the host model uses its location point directly.
                lpWindow = MyGeometry.GetLocationPointPoint(window);
            }

            XYZ finded = null;
            MyGeometry.GetNearestCurve(curveLoops, lpWindow, ref finded);
            // For example, a boundary point of (3, 5, 0) with the radiator at Z 0.2 gives a
            // checkPoint of (3, 5, 0.2).
            checkPoint = new XYZ(finded.X, finded.Y, lpRadiator.Z);
        }

    }
}

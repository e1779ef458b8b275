/*
 * Finds the point on the room's finish-face boundary nearest a window and raises it to the
 * radiator's height, returning it with the radiator's location point. If the window comes from a
 * linked document, its position is first converted into host coordinates so it can be compared
 * with the room's boundary curves.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.MEP.Utilities;


namespace Tallenex.Revit.LorroZo.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        #region Methods        
        public void GetInsertedRadiatorData(SpatialElement spatialElement, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator, ref FamilyInstance wind, ref string linkedInstanceUID)
        {
            Schema matchingSchema = GetSchema(false);
            if (matchingSchema != null)
            {
                SpatialElementBoundaryOptions segmentBoundaryOptions = new SpatialElementBoundaryOptions();
                segmentBoundaryOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
                List<Curve> wallInnerCurveList = SpatialElementUtilities.GetBoundaryCurveList(spatialElement, segmentBoundaryOptions);                
            }
        }
        public void GetInsertedRadiatorData(Element window, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator)
        {
            ElementInfoCS windowInfo = new ElementInfoCS(window, null, true, this.LinkedDocumentInformationData);
            SpatialElement swd = ElementInfoCS.GetSpatialElement(windowInfo, false);
            SpatialElementBoundaryOptions segmentBoundaryOptions = new SpatialElementBoundaryOptions();
            // Finish places the boundary curves on the wall finish faces, which gives the room's
            // inner outline.
            segmentBoundaryOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
            List<Curve> wallInnerCurveList = SpatialElementUtilities.GetBoundaryCurveList(swd, segmentBoundaryOptions);
            XYZ windowPoint = null;
            lpRadiator = MyGeometry.GetLocationPointPoint(radiator);
            XYZ lpWindow = null;
            // If a linked-document entry exists for the window, its location goes through that
            // instance's transform. Otherwise the fallback below uses the untransformed location
            // point.
            LinkedDocumentInformation linkedDocumentInformation = DocumentManager.GetLinkedDocument(this.LinkedDocumentInformationData, window);
            if(linkedDocumentInformation != null)
            {
                lpWindow =  MyGeometry.GetLocationPointPoint(window);
                windowPoint = linkedDocumentInformation.instance.GetTransform().OfPoint(lpWindow);
            }
            if(windowPoint == null)
            {
                windowPoint = MyGeometry.GetLocationPointPoint(window);
            }
            XYZ windLocationS = null;
            // windLocationS starts as null and is read on the next line, so this call must fill it
            // through the ref argument.
            MyGeometry.GetNearestCurve(wallInnerCurveList, windowPoint, ref windLocationS);
            // X and Y come from the boundary point and Z from the radiator. For example, boundary
            // point (3, 5, 0) and radiator Z 0.4 give (3, 5, 0.4).
            checkPoint = new XYZ(windLocationS.X, windLocationS.Y, lpRadiator.Z);
        }
        #endregion

    }
}

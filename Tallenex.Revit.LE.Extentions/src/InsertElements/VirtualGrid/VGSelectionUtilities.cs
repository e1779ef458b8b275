/*
 * Asks the user for a point and finds the wall whose location curve lies nearest to it in plan,
 * searching the host document and the linked documents returned by DocumentManager. The two public
 * overloads differ only in whether they hand the picked point back. Both fall back to a default
 * prompt and show a message when no wall is found. The private search builds a cylinder solid at
 * the point in each document's own coordinates, collects the walls it intersects, and then ranks
 * those walls by their distance to the point.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    public static class VGSelectionUtilities
    {
        #region Methods (2) 

        // Public Methods (2) 

        public static Wall PickWallByPoint(UIDocument uiDoc, double elevationOfCylinder, string promtText = "")
        {
            // A blank or whitespace prompt falls back to the localized default text.
            if (string.IsNullOrWhiteSpace(promtText))
            {
                promtText = Localization.GetString("messageSelectWallByPoint");
            }
            XYZ pickedP = SelectionUtils.PromptUserToPickPoint(uiDoc, promtText);

            // Without a point no search runs and no message is shown; the caller simply gets null.
            if (pickedP != null)
            {
                Wall wall = PickWallByPoint(uiDoc.Document, elevationOfCylinder, pickedP);
                // The message only reports the miss. Null is still returned, so the caller decides
                // what happens next.
                if (wall == null)
                {
                   MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoWallFound"));
                }
                return wall;
            }
           
            return null;
        }

        public static Wall PickWallByPoint(UIDocument uiDoc, double elevationOfCylinder, out XYZ pickedP, string promtText = "")
        {
            // The out value is cleared first, so the caller sees null whenever no point was
            // picked.
            pickedP = null;
            if (string.IsNullOrWhiteSpace(promtText))
            {
                promtText = Localization.GetString("messageSelectWallByPoint");
            }
            XYZ pickedP1 = SelectionUtils.PromptUserToPickPoint(uiDoc, promtText);

            if (pickedP1 != null)
            {
                // The point is handed back even when no wall is found, so the caller can still use
                // it.
                pickedP = pickedP1;
                Wall wall = PickWallByPoint(uiDoc.Document, elevationOfCylinder, pickedP1);
                if (wall == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoWallFound"));
                }
                return wall;
            }
            return null;
        }

        #endregion Methods 

        #region Methods (1) 

        // Private Methods (1) 

        private static Wall PickWallByPoint(Document doc, double elevationOfCylinder, XYZ pickedPoint)
        {
            Wall returnedWall = null;
            try
            {
                // Linked documents come paired with their link instances. The host document is
                // added last with a null instance, so it is searched in its own coordinates.
                List<LinkedDocumentInformation> lDocInfo =
                    DocumentManager.GetLinkedDocumentsInformation(doc, DocumentManager.GetLinkedDocumentsFromLinkElements(DocumentManager.GetLinkedDocumentsInstances(doc), doc));
                lDocInfo.Add(new LinkedDocumentInformation(doc, null));

                List<Wall> rWallAll = new List<Wall>();
                Dictionary<List<Wall>, LinkedDocumentInformation> listWalls = new Dictionary<List<Wall>, LinkedDocumentInformation>();
                foreach (LinkedDocumentInformation docInfo in lDocInfo)
                {
                    // An error in one document is swallowed, so one failing link does not stop the
                    // search of the others.
                    try
                    {
                        XYZ wallIntersectionPoint = new XYZ(pickedPoint.X, pickedPoint.Y, pickedPoint.Z);
                        XYZ cylinderEndPoint = new XYZ(0,0,elevationOfCylinder);
                        try
                        {
                            if (docInfo.instance != null)
                            {
                                // For a link, the picked point and the cylinder top are mapped
                                // into the link's coordinates with the inverse instance transform,
                                // because the solid and the collector work inside the linked
                                // document.
                                wallIntersectionPoint = docInfo.instance.GetTransform().Inverse.OfPoint(wallIntersectionPoint);
                                cylinderEndPoint = docInfo.instance.GetTransform().Inverse.OfPoint(cylinderEndPoint);
                            }
                        }
                        catch { }
                        // Only the Z of the transformed end point is used, so the cylinder's
                        // height follows the link's vertical placement.
                        Solid cylinder = SolidUtilities.CreateCylinder(docInfo.document, wallIntersectionPoint, 0.1, cylinderEndPoint.Z, 3.2808398950131235, null);
                        FilteredElementCollector wallCL = new FilteredElementCollector(docInfo.document);
                        // ElementIntersectsSolidFilter keeps only the walls whose geometry meets
                        // the cylinder.
                        List<Wall> wallList = wallCL.OfCategory(BuiltInCategory.OST_Walls).WherePasses(new ElementIntersectsSolidFilter(cylinder)).Cast<Wall>().ToList();
                        rWallAll.AddRange(wallList);
                        if (wallList.Count > 0)
                        {
                            // Each non-empty wall list is stored with its document information, so
                            // the link transform is at hand during ranking.
                            listWalls.Add(wallList, docInfo);
                        }
                    }
                    catch { }
                }

                double minDist = double.MaxValue;
                Wall hostW = null;
                foreach (KeyValuePair<List<Wall>,LinkedDocumentInformation> entry in listWalls)
                {
                    foreach (Wall w in entry.Key)
                    {
                        if (w != null)
                        {
                            Curve locCL = MyGeometry.GetLocationCurveCurve(w);
                            try
                            {
                                // Curves from a link are moved back into host coordinates. For the
                                // host document the instance is null, the call throws, and the
                                // catch leaves the curve as it is.
                                locCL = locCL.get_Transformed(entry.Value.instance.GetTransform());
                            }
                            catch { }
                            if (locCL != null)
                            {
                                // The picked point is moved to the curve's start elevation, so
                                // only its plan position counts. For example, a pick at (5, 2, 12)
                                // against a curve starting at Z = 0 is measured from (5, 2, 0).
                                XYZ pp = XYZUtilities.GetPointWithZ(pickedPoint, MyGeometry.GetEndPoint(locCL, 0).Z);
                                XYZ p = MyGeometry.GetPointProjected(locCL, pp);
                                // A wall whose projection is null is skipped. On a tie the first
                                // wall found is kept, because only a strictly smaller distance
                                // replaces it.
                                if (p != null && pp.DistanceTo(p) < minDist)
                                {
                                    minDist = pp.DistanceTo(p);
                                    hostW = w;
                                }
                            }
                        }
                    }
                }
                if (hostW != null)
                {
                    returnedWall = hostW;
                }
            }
            catch { }

            // Any failure anywhere in the search gives null rather than an exception.
            return returnedWall;
        }

        #endregion Methods 
    }

}

/*
 * Lets the user pick a point and returns the wall nearest to it, searching the host document and
 * every linked document found through the document manager. The public overloads prompt for a
 * point with snapping off, then show an information message when no wall is found. The private
 * overload does the search. For each document it builds a cylinder at the point and collects the
 * walls that intersect it. It then compares each wall's location curve, in host coordinates,
 * against the picked point to pick the nearest. Any failure during the search yields null rather
 * than an exception.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Tallenex.Mui;
using Autodesk.Revit.Exceptions;


namespace Tallenex.Revit.LorroZo.InsertElements.VirtualGrid
{
	/// <summary>
	/// Stateless helpers. Every call builds its own document list and geometry, so the overloads
	/// can be called in any order.
	/// </summary>
	public static class VGSelectionUtilities
	{
        /// <summary>
        /// select wall by picking a point, at which a vertical LINE will cut the wall faces
        /// </summary>
        public static Wall PickWallByPoint(UIDocument uiDoc, double elevationOfCylinder, string promtText = "")
        {
            // A null, empty or whitespace prompt falls back to the localized default text.
            if (string.IsNullOrWhiteSpace(promtText))
                promtText = Mui.Localization.GetString("messageSelectWallByPoint");

            // A null point means the pick produced nothing. The method then returns null without
            // searching and without showing a message.
            XYZ pickedPoint = Tallenex.Revit.LorroZo.Utilities.SelectionUtils.PromptUserToPickPoint(uiDoc, promtText, ObjectSnapTypes.None);
            if (pickedPoint != null)
            {
                var wall = PickWallByPoint(uiDoc.Document, elevationOfCylinder, pickedPoint);
                // The message appears only when a point was picked but no wall was found, so a
                // pick that yields no point stays silent.
                if (wall == null)
                    Tallenex.Revit.LorroZo.Utilities.MessageBoxUtilities.ShowMessage1(Mui.Localization.GetString("messageNoWallFound"), System.Windows.Forms.MessageBoxIcon.Information);
                return wall;
            }
            return null;
        }
        /// <summary>
        /// Same as the overload above, but also hands back the picked point in host coordinates so
        /// the caller can reuse it.
        /// </summary>
        public static Wall PickWallByPoint(UIDocument uiDoc, double elevationOfCylinder, out XYZ pickedP, string promtText = "")
        {
            // Set first so the out value is null on every path where no point is obtained.
            pickedP = null;
            if (string.IsNullOrWhiteSpace(promtText))
                promtText = Mui.Localization.GetString("messageSelectWallByPoint");

            XYZ pickedPoint = Tallenex.Revit.LorroZo.Utilities.SelectionUtils.PromptUserToPickPoint(uiDoc, promtText, ObjectSnapTypes.None);
            if (pickedPoint != null)
            {
                pickedP = pickedPoint;
                var wall = PickWallByPoint(uiDoc.Document, elevationOfCylinder, pickedPoint);
                if (wall == null)
                    Tallenex.Revit.LorroZo.Utilities.MessageBoxUtilities.ShowMessage1(Mui.Localization.GetString("messageNoWallFound"), System.Windows.Forms.MessageBoxIcon.Information);
                return wall;
            }
            return null;
        }
        /// <summary>
        /// select wall by picking a point, at which a vertical LINE will cut the wall faces
        /// </summary>
        private static Wall PickWallByPoint(Document doc, double elevationOfCylinder, XYZ pickedPoint)
        {
            Wall result = null;
            try
            {
                var listLdi = Tallenex.Revit.LorroZo.Common.DocumentManager.GetLinkedDocumentsInformation(
                    doc,
                    Tallenex.Revit.LorroZo.Common.DocumentManager.GetLinkedDocumentsFromLinkElements(
                        Tallenex.Revit.LorroZo.Common.DocumentManager.GetLinkedDocumentsInstances(doc),
                        doc)
                        );
                // The host document is added with a null instance, which marks it as needing no
                // coordinate transform.
                listLdi.Add(new Tallenex.Revit.LorroZo.Common.LinkedDocumentInformation(doc, null));

                List<Wall> walls = new List<Wall>();
                // Keyed by each document's list of hits, so every wall can later be traced to the
                // link transform it needs; documents with no hits are never added.
                Dictionary<List<Wall>, Tallenex.Revit.LorroZo.Common.LinkedDocumentInformation> wallToLdi
                    = new Dictionary<List<Wall>, Tallenex.Revit.LorroZo.Common.LinkedDocumentInformation>();
                foreach (var ldi in listLdi)
                {
                    try
                    {
                        // A fresh copy per document, because the link transform below must not
                        // affect the next document's point.
                        XYZ pickedP = new XYZ(pickedPoint.X, pickedPoint.Y, pickedPoint.Z);
                        XYZ elevationP = new XYZ(0, 0, elevationOfCylinder);

                        try
                        {
                            if (ldi.instance != null)
                            {
                                // Moves both points into the link's own coordinates. For a link
                                // shifted up by 3 and an elevation of 10, the elevation point's Z
                                // becomes 7. If this fails, the host coordinates are kept.
                                pickedP = ldi.instance.GetTransform().Inverse.OfPoint(pickedP);
                                elevationP = ldi.instance.GetTransform().Inverse.OfPoint(elevationP);
                            }
                        }
                        catch { }

                        // The cylinder is built in the document being searched, so the
                        // intersection filter below compares it with that document's walls in
                        // their own coordinates.
                        Solid solid = Tallenex.Revit.LorroZo.Utilities.SolidUtilities.CreateCylinder(ldi.document, pickedP,
                            0.1,
                            elevationP.Z,
                            3.2808398950131235,
                            null, true, 0d);

                        FilteredElementCollector collector = new FilteredElementCollector(ldi.document);
                        collector.OfCategory(BuiltInCategory.OST_Walls).OfClass(typeof(Wall));
                        collector.WherePasses(new ElementIntersectsSolidFilter(solid));

                        List<Wall> w2 = collector.Cast<Wall>().ToList();
                        walls.AddRange(w2);
                        // A failure in one document is swallowed, so the remaining documents are
                        // still searched.
                        if (w2.Count > 0)
                            wallToLdi.Add(w2, ldi);
                    }
                    catch { }
                }
                // Only a distance strictly smaller than the best so far replaces it, so on a tie
                // the first wall reached is kept.
                double minDist = double.MaxValue;
                Wall selectedWall = null;
                foreach (var pair in wallToLdi)
                {
                    foreach (var w in pair.Key)
                    {
                        if (w != null)
                        {
                            Curve wallLine = Tallenex.Revit.LorroZo.Common.MyGeometry.GetLocationCurveCurve(w);
                            // For the host the instance is null, so this throws, the exception is
                            // swallowed, and the curve stays as it is. For a link it brings the
                            // curve into host coordinates, where the picked point lies.
                            try { wallLine = wallLine.get_Transformed(pair.Value.instance.GetTransform()); }
                            catch { }
                            if (wallLine != null)
                            {
                                // The picked point is moved to the height of the curve's start
                                // before the distance is measured.
                                var pickedPointWithZ = Tallenex.Revit.LorroZo.Utilities.XYZUtilities.GetPointWithZ(pickedPoint, Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint(wallLine, 0).Z);
                                var projectedPoint = Tallenex.Revit.LorroZo.Common.MyGeometry.GetPointProjected(wallLine, pickedPointWithZ);
                                if (projectedPoint != null)
                                {
                                    if (pickedPointWithZ.DistanceTo(projectedPoint) < minDist)
                                    {
                                        minDist = pickedPointWithZ.DistanceTo(projectedPoint);
                                        selectedWall = w;
                                    }
                                }
                            }
                        }
                    }
                }
                if (selectedWall != null)
                    result = selectedWall;
            }
            catch { }
            // Returns null if nothing intersected or any step outside the per-document loop
            // failed. A returned wall may belong to a linked document.
            return result;
        }
    }
}

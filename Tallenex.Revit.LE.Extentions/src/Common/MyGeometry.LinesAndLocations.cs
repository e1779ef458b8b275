/*
 * Geometry helpers for Revit elements: they intersect lines and curves, read location points,
 * location curves and bounding boxes, measure angles and verticality, test which side of a
 * direction a point lies on, and draw model lines along face edges or along a family instance's
 * orientation vectors. Every method is static and no state is kept between calls. Methods call one
 * another; for example, the rotation routine chains GetLocationCurveCurve,
 * GetHorizontalLineFromStartPoint, GetVectorOfCurve and GetFamilyInstanceCrossProduct. Most
 * comparisons use a fixed tolerance of 0.001 on distances, coordinate differences or angles. Many
 * methods catch exceptions, pass them to Utilities.DebugUtilities and return null, false, 0 or
 * TriState.UseDefault instead of throwing.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic;
namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class MyGeometry
    {
        /// <summary>
        /// Get Intersection Point of two lines
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ LineLineIntersection(Autodesk.Revit.DB.Line l1,Autodesk.Revit.DB.Line l2)
        {
            // Passes the points GetEndPoint returns for indices 0 and 1 of each line to the point
            // overload. The crossing found there belongs to the infinite lines and is not limited
            // to the segments.
            return LineLineIntersection(GetEndPoint(l1, 0),
                                        GetEndPoint(l1, 1),
                                        GetEndPoint(l2, 0),
                                        GetEndPoint(l2, 1));
        }
        /// <summary>
        /// Get Intersection Point of the line x1-x2 with the line x3-x4
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="x2"></param>
        /// <param name="x3"></param>
        /// <param name="x4"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ LineLineIntersection(Autodesk.Revit.DB.XYZ x1, Autodesk.Revit.DB.XYZ x2, Autodesk.Revit.DB.XYZ x3, Autodesk.Revit.DB.XYZ x4)
        {
            Autodesk.Revit.DB.XYZ v12 = x2 - x1;
            Autodesk.Revit.DB.XYZ v34 = x4 - x3;
            Autodesk.Revit.DB.XYZ v31 = x3 - x1;
            // This is the scalar triple product, which is zero when the four points are coplanar.
            // The value is rounded to two decimals before it is compared, so 0.034 rounds to 0.03
            // and passes, while 0.036 rounds to 0.04 and returns null.
            double numerator = v31.DotProduct(v12.CrossProduct(v34));
            if (Math.Round(Math.Abs(numerator),2) > .03) return null;

            // Solving x1 + a*v12 onto the second line gives a = ((v31×v34)·(v12×v34)) /
            // |v12×v34|², and this is the numerator of that fraction.
            double numerator2 = v31.CrossProduct(v34).DotProduct(v12.CrossProduct(v34));

            // Parallel or collinear direction vectors make v12×v34 zero, so this squared length is
            // zero and the next check returns null.
            double denominator = Math.Pow(v12.CrossProduct(v34).GetLength(), 2);

            // Can't see how this can happen for non-zero input vectors
            if (Math.Abs(denominator) < .001) return null;

            // a is the parameter along x1→x2: 0 gives x1, 1 gives x2, and values outside that
            // range fall beyond the segment.
            double a = numerator2 / denominator;
            // For example, x1 (0,0,0), x2 (2,0,0), x3 (1,-1,0) and x4 (1,1,0) give v12×v34 =
            // (0,0,4), numerator2 = 8 and denominator 16. So a = 0.5 and the point is (1,0,0).
            Autodesk.Revit.DB.XYZ coord = x1 + v12 * (a);

            return coord;
        }

        /// <summary>
        /// Get Intersection Point 
        /// </summary>
        /// <param name="oLine1"></param>
        /// <param name="oLine2"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ GetLinesIntersectionPoint(Autodesk.Revit.DB.Line oLine1, Autodesk.Revit.DB.Line oLine2)
        {
            IntersectionResultArray results = null;
            Autodesk.Revit.DB.XYZ intersectionPoint = null;
            // The SetComparisonResult returned by Intersect is ignored here; only the out array is
            // read.
            oLine1.Intersect(oLine2, out results);
            // The out array can stay null when no intersection is reported, so this guard keeps
            // the loop from iterating over null.
            if (results != null)
            {
                // check if the results is empty (no intersections)
                foreach (IntersectionResult result in results)
                {
                    if (result.XYZPoint != null)
                    {
                        // Only the first result that carries a point is kept; any later results
                        // are ignored.
                        intersectionPoint = result.XYZPoint;
                        break;
                    }
                }
            }
            return intersectionPoint;
        }

        /// <summary>
        /// Works like GetLinesIntersectionPoint but accepts any Curve. A line that crosses an arc
        /// twice therefore yields only the crossing that comes first in the result array.
        /// </summary>
        public static Autodesk.Revit.DB.XYZ GetCurvesIntersectionPoint(Autodesk.Revit.DB.Curve oLine1, Autodesk.Revit.DB.Curve oLine2)
        {
            IntersectionResultArray results = null;
            Autodesk.Revit.DB.XYZ intersectionPoint = null;
            oLine1.Intersect(oLine2, out results);
            if (results != null)
            {
                // check if the results is empty (no intersections)
                foreach (IntersectionResult result in results)
                {
                    if (result.XYZPoint != null)
                    {
                        intersectionPoint = result.XYZPoint;
                        break;
                    }
                }
            }
            return intersectionPoint;
        }

        public static Autodesk.Revit.DB.SetComparisonResult GetCurvesIntersectionSetComparisonResult(Autodesk.Revit.DB.Curve oLine1, Autodesk.Revit.DB.Curve oLine2)
        {
            IntersectionResultArray results = null;
           
            // Only the relation value is returned, such as Overlap, Disjoint, Subset or Equal; the
            // intersection points in results are discarded.
            return oLine1.Intersect(oLine2, out results);
        }

        public static XYZ GetBoundingBoxMidPoint(BoundingBoxXYZ oBoundingBoxXYZ)
        {
            try
            {
                if (oBoundingBoxXYZ == null) return null;
                // The centre is the average of the Min and Max corners; for example, Min (0,0,0)
                // and Max (4,2,6) give (2,1,3). The box's Transform is not applied, so the point
                // is in the box's own coordinates.
                return (oBoundingBoxXYZ.Min + oBoundingBoxXYZ.Max) / 2.0;
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetBoundingBoxMidPoint(BoundingBoxXYZ oBoundingBoxXYZ)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Get No View Specific BoundingBoxXYZ
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static BoundingBoxXYZ GetBoundingBox(Element element)
        {
            try
            {
                // Passing null instead of a view asks for the model bounding box rather than one
                // tied to a view. A null element throws, and the catch turns that into a null
                // result.
                return element.get_BoundingBox(null);
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetBoundingBox( Element  element)  ", ex);
            }
            return null;
        }
        public static Autodesk.Revit.DB.Curve GetLocationCurveCurve(Element element)
        {
            // Each check guards against null, so a missing element, a missing location, or a
            // location that is not a curve (for example, a point-based family) returns null.
            if (element != null
                && element.Location != null
                && element.Location is LocationCurve)
            {
                LocationCurve oLocationCurve = element.Location as LocationCurve;
                if (oLocationCurve.Curve != null)
                {
                    return oLocationCurve.Curve;
                }
            }
            return null;
        }
        public static LocationCurve GetLocationCurve(Element element)
        {
            // Unlike GetLocationCurveCurve, there is no element null check here and no catch, so a
            // null element throws NullReferenceException to the caller.
            if (element.Location != null
                && element.Location is LocationCurve)
            {
                return element.Location as LocationCurve;
            }
            return null;
        }
        public static XYZ GetLocationPointPoint(Element element, List<LinkedDocumentInformation> linkedDocumentInformation)
        {
            // The untransformed point is read first. It remains the result when no link list is
            // given, when no matching link is found, or when the transform step throws.
            XYZ revitElementLocationPointPoint = GetLocationPointPoint(element);
            try
            {
                if (linkedDocumentInformation != null)
                {
                    // vai aos links procurar o elemento para thicknes
                    LinkedDocumentInformation oLinkedDocumentInformation = DocumentManager.GetLinkedDocument(linkedDocumentInformation, element);
                    if (oLinkedDocumentInformation != null)
                    {
                        Transform oTransformCurrent = oLinkedDocumentInformation.instance.GetTransform();    // sera a matrix da transformacao origem do link

                        // The link instance's transform maps coordinates from the linked document
                        // into the host, so the returned point is in host coordinates. If the base
                        // point is null, this call throws and the catch leaves the result as null.
                        revitElementLocationPointPoint = oTransformCurrent.OfPoint(revitElementLocationPointPoint);
                    }
                }

            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return revitElementLocationPointPoint;
        }
        public static XYZ GetLocationPointPoint(Element element)
        {
            try
            {
                // A null element throws at this line, and the empty catch turns that into null.
                // Elements whose location is a curve also fall through and return null.
                if (element.Location == null) return null;
                if (element.Location is LocationPoint)
                {
                    LocationPoint lgLocationPoint = element.Location as LocationPoint;

                    return lgLocationPoint.Point;
                }
            }
            catch (Exception)
            {

            }

            return null;
        }
        public static LocationPoint GetLocationPoint(Element element)
        {
            try
            {
                if (element.Location == null)return null;
                if (element.Location is LocationPoint)
                {
                    LocationPoint lgLocationPoint = element.Location as LocationPoint;

                    // The LocationPoint object itself is returned rather than its Point, so
                    // callers can reach members such as Rotation.
                    return lgLocationPoint;
                }
            }
            catch (Exception)
            {
                
            }
            
            return null;
        }
        public static double GetAngleWithHorizontalPlain(Element element)
        {
            // Only straight location lines are measured. Arcs, point-based elements and elements
            // without a location return 0, which is the same value a horizontal line gives.
            Line oLine = GetLocationCurveCurve(element) as Line;
            if (oLine != null)
            {
                return GetAngleWithHorizontalPlain(oLine);

            }

            return 0;
        }

        /// <summary>
        /// 0 a 90º
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static double GetAngleWithHorizontalPlain(Line line)
        {
            // The result is in radians, from 0 for a horizontal line to π/2 for a vertical one.
            // For example, ends (0,0,0) and (3,0,4) give the upward direction (0.6,0,0.8) and the
            // flat direction (1,0,0), so the angle is acos(0.6) ≈ 0.927 (about 53°). A null line
            // or an exception returns 0.
            try
            {
                if (line != null)
                {
                    Autodesk.Revit.DB.XYZ end0 = GetEndPoint(line, 0);
                    Autodesk.Revit.DB.XYZ end1 = GetEndPoint(line, 1);
                    

                    //Compute the plane we will project to.
                    if (Math.Abs(end0.Z - end1.Z) < 0.001) return 0;
                    Autodesk.Revit.DB.XYZ elementVector;
                    Autodesk.Revit.DB.XYZ plainBaseVector;
                    Autodesk.Revit.DB.XYZ endRecalculated;
                    // The vector always runs from the lower end to the higher end, so its angle to
                    // its own horizontal projection stays within π/2 whichever way the line was
                    // drawn.
                    if (end0.Z < end1.Z)
                    {
                        elementVector = (end1 - end0).Normalize();
                        // Both ends are flattened to Z = 0, and their difference gives the line's
                        // horizontal direction.
                        plainBaseVector = new Autodesk.Revit.DB.XYZ(end0.X,end0.Y,0);
                        endRecalculated = new Autodesk.Revit.DB.XYZ(end1.X, end1.Y, 0);

                    }
                    else
                    {
                        elementVector = (end0 - end1).Normalize();
                        plainBaseVector = new Autodesk.Revit.DB.XYZ(end1.X, end1.Y, 0);
                        endRecalculated = new Autodesk.Revit.DB.XYZ(end0.X, end0.Y, 0);
                    }
                    // Ends above the same XY spot mean the line is vertical. Its projection would
                    // have zero length and could not be normalised, so π/2 is returned directly.
                    if (Math.Abs(endRecalculated.DistanceTo(plainBaseVector)) < 0.001) return Math.PI/2;
                    Autodesk.Revit.DB.XYZ directionOrientation = (endRecalculated - plainBaseVector).Normalize();

                    return elementVector.AngleTo(directionOrientation);
                    
                    
                    
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetAngleWithHorizontalPlain(Autodesk.Revit.DB.Element element) ", ex);
            }

            return 0;
        }
        public static List<XYZ> GetPointsOfFaceEadges(Face face)
        {
            // Collects the tessellation points of every edge in every loop, in loop, edge and
            // tessellation order, keeping only one copy of points that coincide.
            List<XYZ> result = new List<XYZ>();
            foreach (EdgeArray aEdgeArray in face.EdgeLoops)
            {
                foreach (Edge edge in aEdgeArray)
                {
                    IList<XYZ> list = edge.Tessellate();
                    foreach (XYZ p in list)
                    {
                        // Each point is scanned against every point kept so far, so the cost grows
                        // with the square of the point count. A point within 0.001 of a kept point
                        // is dropped, so a corner shared by two edges appears once.
                        var duplicates = from existing in result
                                         let distance = existing.DistanceTo(p)
                                         where distance < 0.001
                                         select new { distance, existing };
                        if (duplicates.Count() == 0)
                        {
                            result.Add(p);
                        }
                    }
                }
            }
            return result;
        }
        public static List<ModelLine> DrawFaceEadges(Document oDocument, Face face, bool drawOriginNormal = false, double originNormalDistance = 1)
        {
            List<ModelLine> result = new List<ModelLine>();
            foreach (EdgeArray aEdgeArray in face.EdgeLoops)
            {
                foreach (Edge edge in aEdgeArray)
                {

                    // Consecutive tessellation points become segments, one model line per pair (i,
                    // i+1), so n points give n-1 lines. A straight edge tessellates to its two
                    // ends and gives one line.
                    List<XYZ> list = edge.Tessellate().ToList();
                    int firstI = 0, secondI = 1;
                    while (firstI < list.Count - 1
                        && secondI < list.Count)
                    {
                        ModelLine oModelLine = DrawLine(oDocument, list[firstI], list[secondI]);
                        result.Add(oModelLine);
                        firstI++; secondI++;
                    }
                    
                }
            }
            // Non-planar faces fail the cast below, so no normal marker is drawn for them and no
            // error is reported.
            if (drawOriginNormal)
            {
                PlanarFace oPlanarFace = face as PlanarFace;
                if (oPlanarFace != null)
                {
                    XYZ origin = oPlanarFace.Origin;
                    // The marker's tip is the face origin plus the normal scaled by
                    // originNormalDistance, which is 1 by default.
                    XYZ origin2 = origin + oPlanarFace.Normal * originNormalDistance;
                    ModelLine oModelLine = DrawLine(oDocument, origin, origin2);
                    result.Add(oModelLine);
                }
            }
            return result;
        }
        public static Autodesk.Revit.DB.XYZ GetVectorOfCurve(Autodesk.Revit.DB.Curve curve)
        {
            try
            {
                // Only lines and arcs are handled; any other curve type returns null. For an arc,
                // the result is the chord direction from end 0 to end 1, not a tangent.
                if (curve is Line || curve is Arc)
                {
                    Autodesk.Revit.DB.XYZ p1 = GetEndPoint(curve, 0);
                    Autodesk.Revit.DB.XYZ p2 = GetEndPoint(curve, 1);

                    //Compute the plane we will project to.
                    Autodesk.Revit.DB.XYZ dirCurve = (p2 - p1).Normalize();

                    return dirCurve;
                }

            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetVectorOfCurve(Autodesk.Revit.DB.Curve curve)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Angle between two vectors, null if it can't be computed
        /// </summary>
        /// <param name="vector1"></param>
        /// <param name="vector2"></param>
        /// <returns></returns>
        public static double? GetAngleNullable(Autodesk.Revit.DB.XYZ vector1, Autodesk.Revit.DB.XYZ vector2)
        {
            try
            {

                // AngleTo gives an unsigned angle from 0 to π. An exception, such as a null
                // vector1, is logged and reported as null.
                return vector1.AngleTo(vector2);

            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetAngle(XYZ vector1, XYZ vector2)  ", ex);
            }

            return null;
        }


        /// <summary>
        /// Copies the lines into an index-keyed dictionary, then looks for the first line with an
        /// end that touches no other line's end and rebuilds it as a bound line starting from that
        /// free end. The value returned is lineList itself, or null when anything throws, including
        /// a null lineList.
        /// </summary>
        public static List<Autodesk.Revit.DB.Line> GetContinuosContourLines(Autodesk.Revit.ApplicationServices.Application app,List<Autodesk.Revit.DB.Line> lineList)
        {
            try
            {
                // aumento estes linhas pontos para puder maped o ponto inicial logo de inicio
                Dictionary<int, Autodesk.Revit.DB.Line> allLineDictionary = new Dictionary<int, Autodesk.Revit.DB.Line>();
                for (int cLineIndex = 0; cLineIndex < lineList.Count; cLineIndex++)
                {
                    allLineDictionary.Add(cLineIndex, lineList[cLineIndex]);
                }
                if (allLineDictionary == null) return null;
                Dictionary<int, Autodesk.Revit.DB.Line> orderedLineDictionary = new Dictionary<int, Autodesk.Revit.DB.Line>();
                int firstKeyValue = -1;

                // Each candidate line is compared with all the others, and the search stops at the
                // first line that has a free end. In a closed loop every end touches another line,
                // so nothing is added.
                foreach (KeyValuePair<int, Autodesk.Revit.DB.Line> aKeyValuePair1 in allLineDictionary)
                {

                    // vamos ver se a ponto inicial do linha que estamos a avaliar é igual a algum ponto extremidade de outra linha
                    // basta qye seja igual a um ponto que fica a Continua-se na primeira volta do dicionario,
                    // se ao fim dessa volta nao encontramos linhas que Continuem esse é considerado o ponto inicial de qualquer linha que esteja depois no dicionario 
                    Boolean isBeginPointEqualToAnyEndPoint = false, isEndtPointEqualToAnyBeginPoint = false;
                    Autodesk.Revit.DB.Line mainLine = aKeyValuePair1.Value;

                    Autodesk.Revit.DB.XYZ firstPoint = GetEndPoint(mainLine, 0);
                    Autodesk.Revit.DB.XYZ lastPoint = GetEndPoint(mainLine, 1);

                    foreach (KeyValuePair<int, Autodesk.Revit.DB.Line> aKeyValuePair2 in allLineDictionary)
                    {
                        if (aKeyValuePair1.Key == aKeyValuePair2.Key) continue; // nao vale a pena avaliar deuterminadas combinacoes
                        Autodesk.Revit.DB.Line dicLine = aKeyValuePair2.Value;
                        Autodesk.Revit.DB.XYZ dicFirstPoint = GetEndPoint(dicLine, 0);
                        Autodesk.Revit.DB.XYZ dicLastPoint = GetEndPoint(dicLine, 1);

                        double firstToFirstDistance = dicFirstPoint.DistanceTo(firstPoint);
                        double firstToLastDistance = dicLastPoint.DistanceTo(firstPoint);

                        // An end counts as touching when it lies within 0.001 of either end of the
                        // other line, whatever direction that line runs.
                        if (firstToFirstDistance > 0.001 && firstToLastDistance > 0.001) { }
                        else isBeginPointEqualToAnyEndPoint = true;

                        double lastToFirstDistance = dicFirstPoint.DistanceTo(lastPoint);
                        double lastToLastDistance = dicLastPoint.DistanceTo(lastPoint);

                        if (lastToFirstDistance > 0.001 && lastToLastDistance > 0.001) { }
                        else isEndtPointEqualToAnyBeginPoint = true;
                    }



                    // vamos tentar definir nova linha inicial pelo primeira vez que apanhar um caso True
                    if (!isBeginPointEqualToAnyEndPoint)
                    {
                        // The start point is free, so the rebuilt line keeps its original
                        // direction and begins at that start.
                        firstKeyValue = aKeyValuePair1.Key;
                        Autodesk.Revit.DB.Line boundLine = NewLine(app.Create, firstPoint, lastPoint, true);
                        orderedLineDictionary.Add(firstKeyValue, boundLine);
                        break;
                    }
                    else if (!isEndtPointEqualToAnyBeginPoint)
                    {
                        // Only the end point is free, so the line is rebuilt reversed and begins
                        // at that free end.
                        firstKeyValue = aKeyValuePair1.Key;
                        Autodesk.Revit.DB.Line  boundLine = NewLine(app.Create, lastPoint, firstPoint, true);
                        orderedLineDictionary.Add(firstKeyValue, boundLine);
                        break;
                    }
                }

                if (lineList == null) return null;
                if (allLineDictionary.Count != lineList.Count) return null;

                return lineList;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// check if the point is the left side of the direction 
        /// </summary>
        /// <param name="app"></param>
        /// <param name="fromPoint"></param>
        /// <param name="lookDirection"></param>
        /// <param name="planeNormal"></param>
        /// <param name="testPoint"></param>
        /// <returns></returns>
        public static TriState isOnTheLeft(Autodesk.Revit.ApplicationServices.Application app,Autodesk.Revit.DB.XYZ fromPoint, Autodesk.Revit.DB.XYZ lookDirection,Autodesk.Revit.DB.XYZ planeNormal, Autodesk.Revit.DB.XYZ testPoint)
        {
            // planeNormal serves as the reference direction in the angle test below. All three
            // vectors are normalised, so only their directions matter.
            Autodesk.Revit.DB.XYZ v1RightDirection = planeNormal.Normalize();
            Autodesk.Revit.DB.XYZ v2LookDirection = lookDirection.Normalize();
            Autodesk.Revit.DB.XYZ v4TestPointDirection = (testPoint - fromPoint).Normalize();

            // This is an unbounded line through fromPoint along the look direction; app is used
            // only to create it.
            Autodesk.Revit.DB.Line mLineFromPoint = NewLineUnbound(app.Create, fromPoint, v2LookDirection);

            double distanceResult = mLineFromPoint.Distance(testPoint);

            // Points within 0.001 of the look line are neither left nor right, so
            // TriState.UseDefault is returned.
            if (distanceResult < 0.001)
            {
                return TriState.UseDefault;
            }
            else
            {
                // The angle runs from the test direction to planeNormal, measured counterclockwise
                // about the reversed look direction, and falls in [0, 2π). For example, with
                // fromPoint at the origin, look (1,0,0) and planeNormal (0,0,1), test point
                // (0,1,0) gives 3π/2 and so True, while (0,-1,0) gives π/2 and so False.
                double WTFangleResult = v4TestPointDirection.AngleOnPlaneTo(v1RightDirection, v2LookDirection*-1);
                if (WTFangleResult < Math.PI)
                {
                    return TriState.False;
                }
                else return TriState.True;
            }
        }


    
        /// <summary>
        /// Verifies if the Vectors is horizontal (vertical in Z)
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static bool IsHorizontal(Autodesk.Revit.DB.Curve curve)
        {
            Autodesk.Revit.DB.XYZ pc1 = GetEndPoint(curve, 0);
            Autodesk.Revit.DB.XYZ pc2 = GetEndPoint(curve, 1);
            // Only the Z values of the two ends are compared. An arc whose ends share a height
            // counts as horizontal even if it rises between them.
            if (Math.Abs(pc1.Z - pc2.Z) < 0.001) return true;
            return false;
        }

        /// <summary>
        /// Verifies if the Vectors is Vertical (vertical in Z)
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static bool IsVertical(Autodesk.Revit.DB.XYZ vector)
        {
            // AngleTo returns a value from 0 to π, so angles within 0.001 radians of either 0
            // (pointing up) or π (pointing down) count as vertical.
            double angle = Autodesk.Revit.DB.XYZ.BasisZ.AngleTo(vector);
            //Angulo 0 ou 180 significa vetor perpendicular em z
            if (Math.Abs(angle) < 0.001 || Math.Abs(Math.PI - angle) < 0.001) return true;
            return false;
        }


        /// <summary>
        /// verifica se o ponto xyz esta dentro do spaco ou room
        /// </summary>
        /// <param name="spatialElement"></param>
        /// <param name="xyz"></param>
        /// <returns></returns>
        public static bool IsPointInSpatialElement(SpatialElement spatialElement, Autodesk.Revit.DB.XYZ xyz)
        {
            try
            {
                // Spaces are tested first, then rooms. Any other spatial element, such as an area,
                // returns false, as does any exception.
                Autodesk.Revit.DB.Mechanical.Space oSpace = spatialElement as Autodesk.Revit.DB.Mechanical.Space;
                if (oSpace != null)
                {
                    return oSpace.IsPointInSpace(xyz);
                    
                }

                Autodesk.Revit.DB.Architecture.Room oRoom = spatialElement as Autodesk.Revit.DB.Architecture.Room;
                if (oRoom != null)
                {
                    return oRoom.IsPointInRoom(xyz);
                }
            }catch(Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return false;
        }
        public static void DrawFamilyInstanceVectors(FamilyInstance familyInstance, bool drawCrossProduct)
        {
            try
            {
                // Lines are drawn in the instance's own document.
                // RotateFamilyInstanceAlongLocationLine, by contrast, acts on the active document.
                Document oDocument = familyInstance.Document;
                Autodesk.Revit.DB.XYZ origin = GetLocationPointPoint(familyInstance);
                Autodesk.Revit.DB.XYZ facoient = familyInstance.FacingOrientation;
                // Facing is drawn 2 long, hand 10 and the cross product 20, so the three lines can
                // be told apart by length. An instance without a point location leaves origin
                // null, and the vector addition then throws into the catch.
                Autodesk.Revit.DB.XYZ endFacingOrientation = origin + facoient * 2;
                DrawLine(oDocument, origin, endFacingOrientation);

                Autodesk.Revit.DB.XYZ hand = familyInstance.HandOrientation;
                Autodesk.Revit.DB.XYZ endHandOrientation = origin + hand * 10;
                DrawLine(oDocument, origin, endHandOrientation);

                if (drawCrossProduct)
                {
                    Autodesk.Revit.DB.XYZ CrossProduct = familyInstance.FacingOrientation.CrossProduct(familyInstance.HandOrientation);
                    Autodesk.Revit.DB.XYZ endCrossProduct = origin + CrossProduct * 20;
                    DrawLine(oDocument, origin, endCrossProduct);
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" DrawFamilyInstanceVectors(Autodesk.Revit.DB.Document oDocument, FamilyInstance fi, bool drawCrossProduct)  ", ex);
            }
        }
        public static Autodesk.Revit.DB.XYZ GetFamilyInstanceCrossProduct(FamilyInstance familyInstance)
        {
            try
            {
                // The order is facing × hand, and swapping the operands would flip the result.
                // When facing and hand are orthogonal unit vectors, this is the instance's third
                // axis.
                Autodesk.Revit.DB.XYZ CrossProduct = familyInstance.FacingOrientation.CrossProduct(familyInstance.HandOrientation);
                return CrossProduct;
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetFamilyInstanceCrossProduct(FamilyInstance familyInstance)  ", ex);
            }
            return null;
        }

        public static Line GetHorizontalLineFromStartPoint(Autodesk.Revit.UI.ExternalCommandData commandData ,Line line)
        {
            Autodesk.Revit.DB.XYZ startPoint = GetEndPoint(line, 0);
            Autodesk.Revit.DB.XYZ finalPoint = GetEndPoint(line, 1);
            // The start keeps all three coordinates, and the end takes the start's Z, so the line
            // is flattened to the start's height. For example, (0,0,1) to (3,4,5) becomes (0,0,1)
            // to (3,4,1). A vertical input collapses both points onto one spot.
            Autodesk.Revit.DB.XYZ startPointHorizontal = new Autodesk.Revit.DB.XYZ(startPoint.X,startPoint.Y,startPoint.Z);
            Autodesk.Revit.DB.XYZ finalPointHorizontal = new Autodesk.Revit.DB.XYZ(finalPoint.X, finalPoint.Y, startPoint.Z);
            Line lineHorizontal = NewLineBound(commandData.Application.Application.Create, startPointHorizontal, finalPointHorizontal);

            return lineHorizontal;
        }
        public static void RotateFamilyInstanceAlongLocationLine(Autodesk.Revit.UI.ExternalCommandData commandData, Element relatedElement, FamilyInstance familyInstance)
        {
            try
            {
                // Only a straight location line of relatedElement is used; for anything else
                // nothing is rotated.
                Line relatedElementLine = GetLocationCurveCurve(relatedElement) as Line;
                if (relatedElementLine != null)
                {
                    Autodesk.Revit.DB.XYZ FamilyInstanceLocationPointPoint = GetLocationPointPoint(familyInstance);

                    // The line is flattened before its direction is taken, so the rotation depends
                    // only on the line's direction in plan.
                    Line lineHorizontal = GetHorizontalLineFromStartPoint(commandData, relatedElementLine);
                    Autodesk.Revit.DB.XYZ lineVector = GetVectorOfCurve(lineHorizontal);
                    Autodesk.Revit.DB.XYZ FamilyInstanceCrossProduct = GetFamilyInstanceCrossProduct(familyInstance);

                    // The angle, in [0, 2π), runs from the line direction to the facing
                    // orientation, measured counterclockwise about the instance's facing × hand
                    // axis.
                    double angleResult = lineVector.AngleOnPlaneTo(familyInstance.FacingOrientation, FamilyInstanceCrossProduct);

                    try
                    {
                        // Angles below 0.001 are skipped, so an instance that is already aligned
                        // is not rotated.
                        if (Math.Abs(angleResult) > 0.001)
                        {
                            // Rotating about the negated axis by the same angle turns the facing
                            // back onto the line direction. The axis passes through the instance's
                            // location point. The rotation is applied in the active document, and
                            // the inner catch hides any failure it raises.
                            Line axis = NewLineUnbound(commandData.Application.Application.Create, FamilyInstanceLocationPointPoint, FamilyInstanceCrossProduct*-1);
                            Utilities.ElementTransformUtilities.RotateElement(commandData.Application.ActiveUIDocument.Document, familyInstance.Id, axis, angleResult, true);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
        /// <summary>
        /// Devolve o vector rodado pelo angulo alfa em Z
        /// </summary>
        /// <param name="vector"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ RotateVectorAroundZ(Autodesk.Revit.DB.XYZ vector, double angle)
        {
            // Only the horizontal part is rotated. It is flattened and normalised first, then
            // scaled back to its original horizontal length, and the original Z is restored.
            Autodesk.Revit.DB.XYZ v1 = new Autodesk.Revit.DB.XYZ(vector.X, vector.Y, 0);
            v1 = v1.Normalize();
            // This is the standard XY rotation: a positive angle turns +X toward +Y, so (1,0)
            // rotated by π/2 gives (0,1).
            Autodesk.Revit.DB.XYZ v2 = new Autodesk.Revit.DB.XYZ((v1.X * Math.Cos(angle) - v1.Y * Math.Sin(angle)),( v1.Y * Math.Cos(angle) + v1.X * Math.Sin(angle)), v1.Y);

            /*rotation is clockwise, so use negative angle to rotate
            counterclockwise.
            Ax'  =  Ax*cos(ang) - Ay*sin(ang)
            Ay'  =  Ay*cos(ang) + Ax*sin(ang)
            Az'  =  Az*/ 
            
            double xyLength = Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
            // For example, (1,0,1) rotated by π/2 becomes (0,1,1) before normalising and is
            // returned as about (0,0.707,0.707). The result is normalised, so the input vector's
            // length is not kept.
            Autodesk.Revit.DB.XYZ v3 = new Autodesk.Revit.DB.XYZ(v2.X * xyLength, v2.Y * xyLength, vector.Z);

            return v3.Normalize();
        }
        /// <summary>
        /// retorna a linha vertcial, null se der merda, False se nao for vertical
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static TriState IsLineVertical(Autodesk.Revit.DB.Line line)
        {
            try
            {
                Autodesk.Revit.DB.XYZ p1 = GetEndPoint(line, 0);
                Autodesk.Revit.DB.XYZ p2 = GetEndPoint(line, 1);

                // The line counts as vertical when both ends share X and Y within 0.001. Any
                // exception leads to TriState.UseDefault rather than False.
                if (Math.Abs(p1.X - p2.X) < 0.001 && Math.Abs(p1.Y - p2.Y) < 0.001)
                {
                    return TriState.True;
                }

                return TriState.False;
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" IsLineVertical(Autodesk.Revit.DB.Line line)  ", ex);
            }

            return TriState.UseDefault;
        }

        public static bool AreLinesEqual(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
        {
            try
            {
                Autodesk.Revit.DB.XYZ p1 = GetEndPoint(line1, 0);
                Autodesk.Revit.DB.XYZ p2 = GetEndPoint(line1, 1);

                // Both ends of line1 must lie within 0.001 of their projected points on line2, and
                // each end of line2 must coincide with one of those projected points. Lines that
                // run in opposite directions still count as equal.
                Autodesk.Revit.DB.XYZ projectedPoint1 = GetPointProjected(line2, p1);
                Autodesk.Revit.DB.XYZ projectedPoint2 = GetPointProjected(line2, p2);

                if (p1.DistanceTo(projectedPoint1) < 0.001
                    && p2.DistanceTo(projectedPoint2) < 0.001)
                {
                    if (GetEndPoint(line2, 0).DistanceTo(projectedPoint1) < 0.001
                        || GetEndPoint(line2, 0).DistanceTo(projectedPoint2) < 0.001)
                    {
                        if (GetEndPoint(line2, 1).DistanceTo(projectedPoint1) < 0.001
                            || GetEndPoint(line2, 1).DistanceTo(projectedPoint2) < 0.001)
                        {
                            return true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" AreLinesEqual(Line line1, Line line2)  ", ex);
            }

            return false;
        }

        public static bool ArePointsOnOneLine(Document document, Autodesk.Revit.DB.XYZ[] points)
        {
            try
            {
                // Fewer than two points, including an empty array, return false.
                if(points.Length < 2) { return  false; }
                Autodesk.Revit.DB.XYZ direction = GetVector(points[0], points[1]);
                // This is an unbounded line through the first two points; every point, including
                // those two, must lie within 0.001 of it. document is used only for its creation
                // object.
                Autodesk.Revit.DB.Line line = NewLineUnbound(document.Application.Create,points[0],direction);
                foreach(var point in points)
                {
                    if(!IsPointOnCurve(line, point)) { return  false; }
                }
                return true;
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ArePointsOnOneLine(Document document, XYZ[] points)  ", ex);
            }

            return false;
        }

        public static bool IsPointOnCurve(Autodesk.Revit.DB.Curve curve,Autodesk.Revit.DB.XYZ point)
        {
            try
            {
                Autodesk.Revit.DB.XYZ curvePoint = GetPointProjected(curve, point);
                // A point counts as on the curve when the point GetPointProjected returns for it
                // lies within 0.001. Exceptions are logged and give false.
                if (curvePoint.DistanceTo(point) < 0.001)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return false;
        }
    }
}

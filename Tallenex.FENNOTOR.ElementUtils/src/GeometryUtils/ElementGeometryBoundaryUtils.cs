/*
 * Finds extreme points of Revit element geometry along given directions, and recovers boundary
 * curves by test-deleting an element. Most methods first turn an element's edges into curves, or
 * those curves into points, then sort them with a direction comparer and take the first or last
 * entry. The opposite extreme comes from sorting again with a negated vector. Many methods swallow
 * exceptions and return null, empty lists or unassigned outs. The ones without a try block throw
 * on empty input, because First() finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.MELVOTOR.CollectionExtensions;
using Tallenex.MELVOTOR.Geometry;
using Tallenex.MELVOTOR.Geometry.Comparers;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.FENNOTOR.ElementUtils.GeometryUtils
{
    public static class ElementGeometryBoundaryUtils
    {

        /// <summary>
        /// Only the endpoints of the first and last curves in the curve sort are candidates, so at
        /// most four points reach the point sort. An element with no edges makes First() throw, and
        /// the catch turns that into a null result.
        /// </summary>
        public static XYZ GetMostDistantPointOfElement(Element element, XYZ vector)
        {
            try
            {
                List<Curve> edgeCurves = element.GetEdgesAsCurves();
                edgeCurves.Sort(new CurveByDirectionComparer(vector, false));
                List<XYZ> pointsOfCurves = new List<XYZ>
                {
                    edgeCurves.First().GetEndPoint(0),
                    edgeCurves.First().GetEndPoint(1),
                    edgeCurves.Last().GetEndPoint(0),
                    edgeCurves.Last().GetEndPoint(1)
                };
                pointsOfCurves.Sort(new XYZ_ByDirectionComparer(vector));
                return pointsOfCurves.First();
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Both outs stay null when the element has no edges or the lookup fails.
        /// </summary>
        public static void GetMostDistantPointsOfElement(Element element, XYZ vector, out XYZ firstPoint, out XYZ lastPoint)
        {
            firstPoint = null;
            lastPoint = null;
            try
            {
                List<Curve> edgeCurves = element.GetEdgesAsCurves();

                if (!CollectionUtils.IsNullOrEmptyIList(edgeCurves))
                {
                    GetMostDistantPointsOfCurves(element.Document, edgeCurves, vector, ref firstPoint, ref lastPoint);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The caller's edgeCurves list is sorted in place, so its order changes after the call.
        /// Both ref values are reset to null first. If an exception is thrown after firstPoint is
        /// set, lastPoint stays null.
        /// </summary>
        public static void GetMostDistantPointsOfCurves(Document doc, List<Curve> edgeCurves, XYZ vector, ref XYZ firstPoint, ref XYZ lastPoint)
        {
            firstPoint = null;
            lastPoint = null;
            try
            {
                var curveComparer = new CurveByDirectionComparer(vector, false);

                edgeCurves.Sort(curveComparer);
                List<XYZ> pointsOfCurves = new List<XYZ>
                {
                    edgeCurves.First().GetEndPoint(0),
                    edgeCurves.First().GetEndPoint(1),
                    edgeCurves.Last().GetEndPoint(0),
                    edgeCurves.Last().GetEndPoint(1)
                };
                XYZ_ByDirectionComparer pointComparer = new XYZ_ByDirectionComparer(vector);
                pointsOfCurves.Sort(pointComparer);
                firstPoint = pointsOfCurves.First();

                // Sorting again with the negated vector makes the point at the opposite end come
                // first, so lastPoint is the extreme in the reverse direction.
                pointComparer = new XYZ_ByDirectionComparer(vector.Negate());
                pointsOfCurves.Sort(pointComparer);
                lastPoint = pointsOfCurves.First();
            }
            catch
            {
            }
        }

        /// <summary>
        /// There is no try block: an empty list makes First() throw. Both ends come from one sort.
        /// With a single distinct point, firstPoint and lastPoint are the same point, and duplicate
        /// points are removed before sorting.
        /// </summary>
        public static void GetMostDistantPointsInDirection(List<XYZ> points, XYZ direction, ref XYZ firstPoint, ref XYZ lastPoint)
        {
            List<XYZ> distinctPoints = points.GetDistinctPoints();
            XYZ_ByDirectionComparer pointDirectionComparer = new XYZ_ByDirectionComparer(direction);
            distinctPoints.Sort(pointDirectionComparer);
            firstPoint=distinctPoints.First();
            lastPoint = distinctPoints.LastOrDefault();
        }
        
        /// <summary>
        /// Unlike the single-vector overload, every endpoint of every edge is a candidate here, not
        /// only those of the extreme curves.
        /// </summary>
        public static void GetMostDistantPointsOfElement(Element element, XYZ mainVector, XYZ secondaryVector, XYZ thirdVector, out XYZ firstPoint, out XYZ lastPoint)
        {
            firstPoint = null;
            lastPoint = null;
            try
            {
                List<Curve> edgeCurves = element.GetEdgesAsCurves();
                XYZ_ByTripleDirectionComparer byTripleDirectionComparer = new XYZ_ByTripleDirectionComparer(mainVector, secondaryVector, thirdVector);
                List<XYZ> pointsOfCurves = new List<XYZ>();
                edgeCurves.ForEach(x =>
                {
                    pointsOfCurves.Add(x.GetEndPoint(0));
                    pointsOfCurves.Add(x.GetEndPoint(1));
                });
                pointsOfCurves.Sort(byTripleDirectionComparer);
                firstPoint = pointsOfCurves.First();

                // Only mainVector is negated for the second sort. The secondary and third vectors
                // are passed in the same way both times.
                byTripleDirectionComparer = new XYZ_ByTripleDirectionComparer(mainVector.Negate(),secondaryVector,thirdVector);
                pointsOfCurves.Sort(byTripleDirectionComparer);
                lastPoint = pointsOfCurves.First();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Because out parameters refer to the caller's variables, corners assigned by
        /// GetMostDistantPoints before an exception keep their values. The rest stay null.
        /// </summary>
        public static void GetMostDistantPointsOfElement(Element element, XYZ leftVector, XYZ frontVector, XYZ topVector, out XYZ bottomLeft, out XYZ bottomRight, out XYZ topLeft,
            out XYZ topRight)
        {
            bottomLeft = null;
            bottomRight = null;
            topLeft = null;
            topRight = null;
            try
            {
                List<Curve> edgeCurves = element.GetEdgesAsCurves();
                List<XYZ> pointsOfCurves = new List<XYZ>();
                edgeCurves.ForEach(x =>
                {
                    pointsOfCurves.Add(x.GetEndPoint(0));
                    pointsOfCurves.Add(x.GetEndPoint(1));
                });

                GetMostDistantPoints(pointsOfCurves, leftVector, frontVector, topVector, out bottomLeft, out bottomRight, out topLeft, out topRight);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sorts the caller's points list in place four times and throws on an empty list. Each
        /// corner comes from one sort that negates leftVector, topVector or both. frontVector is
        /// never negated, so it is passed in the same way to all four comparers.
        /// </summary>
        public static void GetMostDistantPoints(List<XYZ> points, XYZ leftVector, XYZ frontVector, XYZ topVector, out XYZ bottomLeft, out XYZ bottomRight, out XYZ topLeft,
            out XYZ topRight)
        {
            //find bl point
            XYZ_ByTripleDirectionComparer byTripleDirectionComparer = new XYZ_ByTripleDirectionComparer(leftVector, frontVector, topVector);
            points.Sort(byTripleDirectionComparer);
            bottomLeft = points.First();
            //find br point
            byTripleDirectionComparer = new XYZ_ByTripleDirectionComparer(leftVector.Negate(),frontVector,topVector);
            points.Sort(byTripleDirectionComparer);
            bottomRight = points.First();
            //find tl point
            byTripleDirectionComparer = new XYZ_ByTripleDirectionComparer(leftVector,frontVector,topVector.Negate());
            points.Sort(byTripleDirectionComparer);
            topLeft = points.First();
            //find tr point
            byTripleDirectionComparer = new XYZ_ByTripleDirectionComparer(leftVector.Negate(),frontVector,topVector.Negate());
            points.Sort(byTripleDirectionComparer);
            topRight = points.First();
        }

        /// <summary>
        /// Deleting inside a SubTransaction that is then rolled back yields the ids Revit would
        /// delete together with elem, without keeping the deletion. Revit only lets a
        /// SubTransaction start inside an open Transaction. Otherwise Start throws, the catch runs,
        /// and an empty list is returned.
        /// </summary>
        public static List<Curve> GetBoundaryCurvesByDeletingElement(Element elem)
        {
            List<Curve> boundaryCurves = new List<Curve>();
            try
            {
                ICollection<ElementId> deletedIds = null;
                using (SubTransaction subTrans1 = new SubTransaction(elem.Document))
                {
                    subTrans1.Start();

                    deletedIds = elem.Document.DeleteElement(elem.Id);

                    subTrans1.RollBack();
                }

                // The ids are read after the rollback, so GetElement can resolve them to the
                // restored elements again.
                if (deletedIds != null && deletedIds.Count > 0)
                {
                    foreach (ElementId id in deletedIds)
                    {
                        try
                        {
                            Element elemdeleted = elem.Document.GetElement(id);
                            if (elemdeleted != null)
                            {
                                // Of the elements deleted along with elem, only ModelLine curves
                                // are kept. Each lookup has its own try, so one failing id does
                                // not stop the rest.
                                if (elemdeleted is ModelLine) boundaryCurves.Add((elemdeleted as ModelLine).GeometryCurve);
                            }

                        }
                        catch { }
                    }

                    if (!CollectionUtils.IsNullOrEmptyIList(boundaryCurves))
                    {
                        // Drops each curve for which GetConnectedCurvesOnEndsOfCurve finds nothing
                        // within a tolerance of 0.0001. Isolated lines do not reach the returned
                        // boundary.
                        boundaryCurves.RemoveAll(x => CollectionUtils.IsNullOrEmptyIList(boundaryCurves.GetConnectedCurvesOnEndsOfCurve(x, 0.0001)));
                    }
                }

            }
            catch
            {
            }

            return boundaryCurves;
        }

        /// <summary>
        /// Delegates with extractHiddenSolid left false, and turns any exception into null.
        /// </summary>
        public static XYZ GetFirstPointByDirection(List<FamilyInstance> elements, XYZ dir)
        {
            try
            {
                return GetFirstPointByDirection(elements.Cast<Element>().ToList(), dir);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// No try block here, so exceptions reach the caller. A null or empty list, or elements
        /// that yield no points, give null.
        /// </summary>
        public static XYZ GetFirstPointByDirection(List<Element> elements, XYZ dir, bool extractHiddenSolid = false)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(elements))
            {
                List<XYZ> points = new List<XYZ>();
                foreach (Element ele in elements)
                {
                    List<Curve> edgeCurves = ele.GetEdgesAsCurves();

                    // The element is read a second time, with IncludeNonVisibleObjects, only when
                    // hidden geometry was requested and the default read gave no edges.
                    if (extractHiddenSolid && CollectionUtils.IsNullOrEmptyIList(edgeCurves))
                    {
                        Options opt=new Options();
                        opt.IncludeNonVisibleObjects = true;
                        edgeCurves = ele.GetEdgesAsCurves(opt);
                    }

                    if (!CollectionUtils.IsNullOrEmptyIList(edgeCurves))
                    {
                        List<XYZ> pointsOfCurves=edgeCurves.GetPointsOfCurves(true);
                        if (!CollectionUtils.IsNullOrEmptyIList(pointsOfCurves))
                        {
                            points.AddRange(pointsOfCurves);
                        }
                    }
                }

                if (!CollectionUtils.IsNullOrEmptyIList(points))
                {
                    // Points shared by several elements or edges are merged before the sort.
                    points = points.GetDistinctPoints();
                    XYZ_ByDirectionComparer comparer=new XYZ_ByDirectionComparer(dir);
                    points.Sort(comparer);
                    return points.First();
                }
            }

            return null;
        }

        /// <summary>
        /// The fields of the new MostDistantPointsInView are passed as out arguments in the order
        /// Left, Right, Bottom, Top, matching the parameter order of the overload below. Fields
        /// that overload never assigns stay null.
        /// </summary>
        public static MostDistantPointsInView GetFourMostDistantPointsDirections<T>(List<T> elements, XYZ bottomToTop, XYZ leftToRight) where T:Element
        {
            MostDistantPointsInView mostDistantPointsInView=new MostDistantPointsInView();
            GetFourMostDistantPointsDirections<T>(elements, bottomToTop, leftToRight, out mostDistantPointsInView.Left,
                out mostDistantPointsInView.Right, out mostDistantPointsInView.Bottom, out mostDistantPointsInView.Top);

            return mostDistantPointsInView;
        }
        /// <summary>
        /// Points from all elements are pooled, so the four results are extremes of the whole set
        /// rather than of one element. Any failure leaves the outs set so far and leaves the others
        /// null.
        /// </summary>
        public static void GetFourMostDistantPointsDirections<T>(List<T> elements, XYZ bottomToTop, XYZ leftToRight,out XYZ left, out XYZ right, out XYZ bottom, out XYZ top) where T:Element
        {
            left=null;
            right=null;
            bottom=null;
            top = null;

            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(elements))
                {
                    List<XYZ> points=new List<XYZ>();
                    foreach (T ele in elements)
                    {
                        List<Curve> edgeCurves = ele.GetEdgesAsCurves();

                        if (!CollectionUtils.IsNullOrEmptyIList(edgeCurves))
                        {
                            List<XYZ> pointsOfCurves=edgeCurves.GetPointsOfCurves(true);
                            if (!CollectionUtils.IsNullOrEmptyIList(pointsOfCurves))
                            {
                                points.AddRange(pointsOfCurves);
                            }
                        }
                    }

                    if (!CollectionUtils.IsNullOrEmptyIList(points))
                    {
                        points = points.GetDistinctPoints();
                        XYZ_ByDirectionComparer comparer=new XYZ_ByDirectionComparer(leftToRight);
                        points.Sort(comparer);
                        left = points.First();
                        // After the distinct-point step the list cannot be empty, so LastOrDefault
                        // returns a real point here.
                        right = points.LastOrDefault();

                        comparer=new XYZ_ByDirectionComparer(bottomToTop);
                        points.Sort(comparer);
                        bottom = points.First();
                        top = points.LastOrDefault();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The parameter order here is leftToRight, then bottomToTop, the reverse of
        /// GetFourMostDistantPointsDirections. Swapping the arguments swaps the axes. There is no
        /// try block: an empty points list makes First() throw.
        /// </summary>
        public static MostDistantPointsInView GetMostDistantPoints(List<XYZ> points, XYZ leftToRight, XYZ bottomToTop)
        {
            MostDistantPointsInView mostDistantPointsInView=new MostDistantPointsInView();
            // The local reference is switched to the distinct-point list, and the two sorts then
            // run on that list.
            points = points.GetDistinctPoints();
            XYZ_ByDirectionComparer comparer=new XYZ_ByDirectionComparer(leftToRight);
            points.Sort(comparer);
            mostDistantPointsInView.Left = points.First();
            mostDistantPointsInView.Right = points.LastOrDefault();

            comparer=new XYZ_ByDirectionComparer(bottomToTop);
            points.Sort(comparer);
            mostDistantPointsInView.Bottom = points.First();
            mostDistantPointsInView.Top = points.LastOrDefault();

            return mostDistantPointsInView;
        }

        /// <summary>
        /// Concatenates each element's points without removing duplicates, so a corner shared by
        /// several edges or elements appears more than once. A null list gives an empty result.
        /// </summary>
        public static List<XYZ> GetAllPointsInGeometry<T>(List<T> elements)where T:Element
        {
            List<XYZ> points = new List<XYZ>();

            if (elements != null)
            {
                foreach (T e in elements)
                {
                    points.AddRange(GetAllPointsInGeometry(e));
                }
            }

            return points;
        }
        /// <summary>
        /// A null element gives an empty list. Otherwise it returns the points of the element's
        /// edge curves, taken with false passed to GetPointsOfCurves, unlike the true used by the
        /// extreme-point searches.
        /// </summary>
        public static List<XYZ> GetAllPointsInGeometry(Element element)
        {
            List<XYZ> points = new List<XYZ>();

            if (element != null)
            {
                points=element.GetEdgesAsCurves().GetPointsOfCurves(false);
            }

            return points;
        }
        public static List<XYZ> GetAllPointsInGeometryIncludeMesh(Element element)
        {
            List<XYZ> points = new List<XYZ>();

            if (element != null)
            {
                points=element.GetEdgesAsCurves().GetPointsOfCurves(false);

                // Each mesh vertex is mapped through the Transform paired with its mesh, so mesh
                // points end up in the same coordinates as the edge points they join.
                points.AddRange(element.GetMeshAndTransforms(true).SelectMany(mt => mt.Item2.Vertices.Select(p => mt.Item1.OfPoint(p))));
            }

            return points;
        }
        public static List<XYZ> GetAllPointsInGeometry(Face face)
        {
            List<XYZ> points = new List<XYZ>();

            if (face!=null)
            {
                points=face.GetEdgesAsCurves().GetPointsOfCurves(false);
            }

            return points;
        }
        /// <summary>
        /// Returns 0 when either extreme point is missing, for example when the element has no
        /// edges. Callers cannot tell a failed lookup from a zero-size element.
        /// </summary>
        public static double GetElementDimensionFromGeometry(Element element, XYZ direction)
        {
            XYZ mostLeftPt, mostRightPt;

            GetMostDistantPointsOfElement(element, direction, out mostLeftPt, out mostRightPt);

            if (mostLeftPt != null && mostRightPt != null)
            {
                return mostLeftPt.GetDistance(mostRightPt, direction);
            }

            return 0;
        }
    }

    /// <summary>
    /// Holds the four extreme points of a point set in a view. Each field stays null until a method
    /// assigns it.
    /// </summary>
    public class MostDistantPointsInView
    {
        public XYZ Bottom;
        public XYZ Top;
        public XYZ Left;
        public XYZ Right;
    }
}

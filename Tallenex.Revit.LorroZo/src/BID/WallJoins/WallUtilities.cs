/*
 * Static helpers for Revit walls. They look up a wall by id or unique id and tell which end of its
 * location line a point is nearest. They move one end of a straight wall along its own axis,
 * extend or unbound line curves, collect side faces and planes, and switch wall joins on or off
 * per end. End indexes use Revit's convention of 0 for the start and 1 for the end of the location
 * curve, and the WallEndType overloads pass the enum's numeric value as that index. The geometry
 * methods change a wall only by assigning a new curve to its LocationCurve, so they need an open
 * Revit transaction.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.BID.WallJoins.Enums;

namespace Tallenex.Revit.LorroZo.BID.WallJoins
{
    public static class WallUtilities
    {

        /// <summary>
        /// Returns null both when the id resolves to no element and when the element is not a Wall,
        /// so callers cannot tell these two cases apart.
        /// </summary>
        public static Wall GetWall(ElementId wallId, Document doc)
        {
            Element e = ElementInfoCS.GetElement(doc, wallId);
            if (e != null && e is Wall)
            {
                return e as Wall;
            }
            return null;
        }

        /// <summary>
        /// Same lookup, but by unique-id string instead of ElementId, with the same null result for
        /// a missing or non-wall element.
        /// </summary>
        public static Wall GetWall(string wallUID, Document doc)
        {
            Element e = ElementInfoCS.GetElement(doc, wallUID);
            if (e != null && e is Wall)
            {
                return e as Wall;
            }
            return null;
        }

        /// <summary>
        /// Resolves the id against the active UI document's Document; a null commandData gives null
        /// instead of throwing.
        /// </summary>
        public static Wall GetWall(ElementId wallId, ExternalCommandData commandData)
        {
            if (commandData != null)
            {
                return GetWall(wallId, commandData.Application.ActiveUIDocument.Document);
            }
            return null;
        }

        /// <summary>
        /// Compares the point's distance to both ends of the location curve. A strictly nearer end
        /// 1 gives End, and a tie or a nearer end 0 gives Start. For a line from (0,0,0) to
        /// (10,0,0), a click at (6,0,0) is 6 from the start and 4 from the end, so the result is
        /// End.
        /// </summary>
        public static WallEndType  GetWallEndFromClickedPoint(Wall wall, XYZ point)
        {
            Curve c = MyGeometry.GetLocationCurveCurve(wall);
            double dist1 = MyGeometry.GetEndPoint(c, 0).DistanceTo(point);
            double dist2 = MyGeometry.GetEndPoint(c, 1).DistanceTo(point);
            if (dist2 < dist1)
            {
                return WallEndType.End;
            }
            else
            {
                return WallEndType.Start;
            }         
        }

        /// <summary>
        /// Pulls end wallEnd (0 or 1) of a straight wall toward the other end by the given distance
        /// and returns the new end point. For a line (0,0,0)–(10,0,0) with wallEnd 1 and distance
        /// 2, the unit vector from end 1 to end 0 is (-1,0,0), so the new end is (8,0,0) and the
        /// curve becomes (0,0,0)–(8,0,0). Non-line curves are left unchanged and null is returned;
        /// a missing location curve also gives null.
        /// </summary>
        public static XYZ MakeWallShorter
            (
            Wall wall
            , int wallEnd
            , double distanceToShorthenInFeet
            , Document doc
            )
        {
            LocationCurve lc = MyGeometry.GetLocationCurve(wall);
            if (lc != null)
            {
                // Maps 0 to 1 and 1 to 0 to get the end that stays fixed.
                int otherEnd = Math.Abs(wallEnd - 1);
                XYZ otherEndPoint = null;
                XYZ newEndPoint = null;
                if (lc.Curve is Line)
                {
                    Line l = lc.Curve as Line;
                    otherEndPoint = MyGeometry.GetEndPoint(l, otherEnd).Subtract(MyGeometry.GetEndPoint(l, wallEnd)).Normalize();
                    newEndPoint = MyGeometry.GetEndPoint(l, wallEnd) + otherEndPoint * distanceToShorthenInFeet;
                    // Only the moved end is replaced; the other end point is copied from the old
                    // line, so the wall keeps its fixed end.
                    if (wallEnd == 0)
                    {
                        lc.Curve = MyGeometry.NewLineBound
                            (
                            doc.Application.Create
                            , newEndPoint
                            , MyGeometry.GetEndPoint(l, 1)
                            );
                    }
                    else if (wallEnd == 1)
                    {
                        lc.Curve = MyGeometry.NewLineBound
                            (
                            doc.Application.Create
                            , MyGeometry.GetEndPoint(l, 0)
                            , newEndPoint
                            );
                    }
                }
                return newEndPoint;
            }
            return null;
        }

        /// <summary>
        /// Mirror of MakeWallShorter: the end moves away from the other end by negating the inward
        /// direction. With the same line (0,0,0)–(10,0,0), wallEnd 1 and distance 2, the new end is
        /// (12,0,0). Returns null for a missing location curve and for non-line curves, which are
        /// left unchanged.
        /// </summary>
        public static XYZ MakeWallLonger
           (
           Wall wall
           , int wallEnd
           , double distanceToLenthenInFeet
           , Document doc
           )
        {
            LocationCurve lc = MyGeometry.GetLocationCurve(wall);
            if (lc != null)
            {
                int otherEnd = Math.Abs(wallEnd - 1);
                XYZ otherEndPoint = null;
                XYZ newEndPoint = null;
                if (lc.Curve is Line)
                {
                    Line l = lc.Curve as Line;
                    otherEndPoint = MyGeometry.GetEndPoint(l, otherEnd).Subtract(MyGeometry.GetEndPoint(l, wallEnd)).Normalize();
                    newEndPoint =
                        MyGeometry.GetEndPoint(l, wallEnd)
                        + otherEndPoint.Negate() * distanceToLenthenInFeet;
                    if (wallEnd == 0)
                    {
                        lc.Curve = MyGeometry.NewLineBound
                            (
                            doc.Application.Create
                            , newEndPoint
                            , MyGeometry.GetEndPoint(l, 1)
                            );
                    }
                    else if (wallEnd == 1)
                    {
                        lc.Curve = MyGeometry.NewLineBound
                            (
                            doc.Application.Create
                            , MyGeometry.GetEndPoint(l, 0)
                            , newEndPoint
                            );
                    }
                }
                return newEndPoint;
            }
            return null;
        }




        /// <summary>
        /// Reads end 0 or 1 of the wall's location curve, or returns null when the wall has no
        /// location curve.
        /// </summary>
        public static XYZ GetWallEndPoint(Wall w, int endPoint)
        {
            LocationCurve lc = MyGeometry.GetLocationCurve(w);
            if (lc != null)
            {               
                return MyGeometry.GetEndPoint(lc.Curve, endPoint);
            }
            return null;
        }

        /// <summary>
        /// Builds a Plane from the normal and origin of each planar side face. The first planar
        /// face goes to sidePlane0 and every later one overwrites sidePlane1. Because GetWallFaces
        /// lists interior faces first, sidePlane0 is an interior face whenever the interior side
        /// has a planar one. Both outputs stay null with no planar face, and sidePlane1 stays null
        /// with only one.
        /// </summary>
        public static void GetWallSideFacesPlanes(Wall wall
            , out Plane sidePlane0
            , out Plane sidePlane1
            )
        {
            sidePlane0 = null;
            sidePlane1 = null;
            List<Face> wallFaces = GetWallFaces(wall);
            foreach (Face f in wallFaces)
            {
                if (f is PlanarFace)
                {
                    PlanarFace pf = f as PlanarFace;
                    Plane pl = new Plane(pf.Normal, pf.Origin);
                    if (sidePlane0 == null)
                    {
                        sidePlane0 = pl;
                    }
                    else
                    {
                        sidePlane1 = pl;
                    }
                }
            }
        }

        /// <summary>
        /// Interior side faces are collected before exterior ones, and GetWallSideFacesPlanes
        /// depends on this order.
        /// </summary>
        public static List<Face> GetWallFaces(Wall wall)
        {
            List<Face> faces = new List<Face>();
            IList<Reference> sideFacesRefs
                = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Interior);

            GetFaces(wall, ref faces, sideFacesRefs);

            sideFacesRefs
                = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior);

            GetFaces(wall, ref faces, sideFacesRefs);

            return faces;
        }
        
        /// <summary>
        /// Appends to faces the geometry that each reference resolves to on this wall. Null lists,
        /// null references and geometry that is not a Face are skipped.
        /// </summary>
        static void GetFaces(Wall wall, ref List<Face> faces, IList<Reference> facesRefs)
        {
            if (facesRefs != null)
            {
                foreach (Reference fr in facesRefs)
                {
                    if (fr != null)
                    {
                        GeometryObject go = wall.GetGeometryObjectFromReference(fr);
                        if (go is Face)
                        {
                            faces.Add(go as Face);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only lines are converted, through MyGeometry.MakeLineUnbound; arcs and other curves come
        /// back as the same object.
        /// </summary>
        public static Curve MakeCurveUnbound(Curve curve, Document doc)
        {
            if (curve is Line)
            {
                Line l = curve as Line;
                Autodesk.Revit.ApplicationServices.Application app 
                    = doc.Application;
                Line l2 = MyGeometry.MakeLineUnbound(ref app, l);
                return l2;
            }
            return curve;        
        }

        public static Curve LengthenCurve
            (
            Curve curve
            , Document doc
            )
        {
            double addToZeroEnd = 1000.0;
            double addToOneEnd = 1000.0;
            if (curve is Line)
            {
                Line l = curve as Line;
                // Direction points from end 0 to end 1, so end 0 is moved against it and end 1
                // along it, and the ends move away from each other.
                XYZ endPointZero = MyGeometry.GetEndPoint(l, 0) + l.Direction.Negate() * addToZeroEnd;
                XYZ endPointOne = MyGeometry.GetEndPoint(l, 1) + l.Direction * addToOneEnd;
                Line l2 = MyGeometry.NewLineBound
                    (doc.Application.Create
                            , endPointZero
                            , endPointOne
                            );
                return l2;

            }
            return curve;       
        }

        /// <summary>
        /// Only Start and End are accepted, so the per-end join methods below reach Revit only with
        /// these two values and silently ignore any other.
        /// </summary>
        internal static bool IsWallEndValid(WallEndType wallEndType)
        {
            if (wallEndType == WallEndType.Start || wallEndType == WallEndType.End)
            {
                return true;
            }
            return false;     
        }

        public static void DisallowWallJoinAtEnd(Wall wall, WallEndType endType)
        {
            if (IsWallEndValid(endType))
            {
                WallUtils.DisallowWallJoinAtEnd(wall, (int)endType);
            }
        }

        public static void AllowWallJoinAtEnd(Wall wall, WallEndType endType)
        {
            if (IsWallEndValid(endType))
            {
                WallUtils.AllowWallJoinAtEnd(wall, (int)endType);
            }        
        }

        /// <summary>
        /// Разрешить соединения стен типа Join
        /// </summary>
        public static void AllowWallJoins(Wall wall)
        {
            // Any exception is swallowed; if setting end 0 throws, end 1 is not attempted.
            try
            {
                WallUtils.AllowWallJoinAtEnd(wall, 0);
                WallUtils.AllowWallJoinAtEnd(wall, 1);
            }
            catch
            {
            }
        }

        public static void DisAllowWallJoins(Wall wall)
        {
            // As in AllowWallJoins, a failure on end 0 skips end 1 and nothing is reported.
            try
            {
                WallUtils.DisallowWallJoinAtEnd(wall, 0);
                WallUtils.DisallowWallJoinAtEnd(wall, 1);
            }
            catch
            {
            }           
        }

        /// <summary>
        /// There is no exception handling here: a failure on one wall stops the loop, and walls
        /// already processed keep their joins disallowed.
        /// </summary>
        internal static void DisallowWallJoinsToWalls(List<Wall> selectedWalls)
        {
            foreach (Wall w in selectedWalls)
            {
                WallUtils.DisallowWallJoinAtEnd(w, 0);
                WallUtils.DisallowWallJoinAtEnd(w, 1);
            }
        }




        /// <summary>
        /// Returns null when Revit gives no reference list or when anything throws, and an empty
        /// list when side faces exist but none is planar. Unlike GetWallFaces, it accepts any
        /// HostObject and a single shell layer.
        /// </summary>
        public static List<PlanarFace> GetWallSidePlanarFaces(HostObject ho, ShellLayerType shellLayerType)
        {
            List<PlanarFace> result = null;
            try
            {
                IList<Reference> sideFacesRefs
                            = HostObjectUtils.GetSideFaces(ho, shellLayerType);

                if (sideFacesRefs != null)
                {
                    result = new List<PlanarFace>();
                    foreach (Reference fr in sideFacesRefs)
                    {
                        GeometryObject go = ho.GetGeometryObjectFromReference(fr);
                        if (go is PlanarFace)
                        {
                            result.Add(go as PlanarFace);
                        }
                    }
                }
            }
            catch
            { 
                result = null; 
            }

            return result;
        }



    }
}

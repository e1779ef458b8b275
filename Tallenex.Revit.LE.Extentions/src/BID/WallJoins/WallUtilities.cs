/*
 * Static helpers for walls in a Revit document. They fetch a wall by id or unique id, move one end
 * of a straight wall's location line, read side faces, stretch lines and switch automatic joins
 * per end. End index 0 is the start of the location curve and 1 its end, and the WallEndType
 * overloads cast their value to that index. Setting LocationCurve.Curve or join permission changes
 * the model, so those calls need an open transaction. Only straight location lines are reshaped;
 * other curves pass through unchanged.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Common;


namespace Tallenex.Revit.LE.Extentions.BID.WallJoins
{
    public static class WallUtilities
    {
        /// <summary>
        /// Null when the lookup gives nothing or the element is not a Wall.
        /// </summary>
        public static Wall GetWall(ElementId wallId, Document doc)
        {
            Element element = ElementInfoCS.GetElement(doc, wallId);
            if (element != null && element is Wall)
            {
                return (element as Wall);
            }
            return null;
        }

        public static Wall GetWall(string wallUID, Document doc)
        {
            Element element = ElementInfoCS.GetElement(doc, wallUID);
            if (element != null && element is Wall)
            {
                return (element as Wall);
            }
            return null;
        }


        /// <summary>
        /// Resolves the id in the active document of the running command; null commandData gives
        /// null.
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
        /// Picks the curve end nearer to the point; a tie, as for a click at the midpoint, counts
        /// as Start.
        /// </summary>
        public static WallEndType GetWallEndFromClickedPoint(Wall wall, XYZ point)
        {
            Curve curve = MyGeometry.GetLocationCurveCurve(wall);
            double distanceStart = MyGeometry.GetEndPoint(curve,0).DistanceTo(point);
            double distanceEnd = MyGeometry.GetEndPoint(curve,1).DistanceTo(point);

            if (distanceEnd < distanceStart)
            {
                return WallEndType.End;
            }
            return WallEndType.Start;
        }


        //------------------------------------------------------------

        public static XYZ MakeWallShorter(Wall wall, int wallEnd, double distanceToShorthenInFeet, Document doc)
        {
            LocationCurve locationCurve = MyGeometry.GetLocationCurve(wall);
            if (locationCurve != null)
            {
                // Index of the opposite end: 0 gives 1 and 1 gives 0.
                int endPointIndex = Math.Abs(wallEnd - 1);

                XYZ vectorToMove = null;
                XYZ newPoint = null;

                if (locationCurve.Curve is Line)
                {
                    Line line = (locationCurve.Curve as Line);

                    // Unit vector from the moving end toward the fixed end, so adding it pulls the
                    // end inward.
                    vectorToMove = MyGeometry.GetEndPoint(line, endPointIndex).Subtract(
                        MyGeometry.GetEndPoint(line, wallEnd)).Normalize();

                    // Example: line (0,0,0)-(10,0,0), wallEnd 0, distance 2 gives vector (1,0,0),
                    // new point (2,0,0) and new line (2,0,0)-(10,0,0).
                    newPoint = MyGeometry.GetEndPoint(line, wallEnd) + (vectorToMove * distanceToShorthenInFeet);

                    // The bound line is rebuilt with the moved point and the other end kept;
                    // assigning it moves the wall in the model.
                    if (wallEnd == 0)
                    {
                        locationCurve.Curve = MyGeometry.NewLineBound(doc.Application.Create, newPoint, MyGeometry.GetEndPoint(line, 1));
                    }
                    else if (wallEnd == 1)
                    {
                        locationCurve.Curve = MyGeometry.NewLineBound(doc.Application.Create, MyGeometry.GetEndPoint(line, 0), newPoint);
                    }

                }

                // Null when the location curve is not a Line, and the wall is then left as it was.
                return newPoint;
            }

            return null;
        }

        public static XYZ MakeWallLonger(Wall wall, int wallEnd, double distanceToLenthenInFeet, Document doc)
        {
            LocationCurve locationCurve = MyGeometry.GetLocationCurve(wall);
            if (locationCurve != null)
            {
                int endPointIndex = Math.Abs(wallEnd - 1);

                XYZ vectorToMove = null;
                XYZ newPoint = null;

                if (locationCurve.Curve is Line)
                {
                    Line line = (locationCurve.Curve as Line);

                    vectorToMove = MyGeometry.GetEndPoint(line, endPointIndex).Subtract(
                        MyGeometry.GetEndPoint(line, wallEnd)).Normalize();

                    // Negating the inward vector pushes the end outward. Example: line
                    // (0,0,0)-(10,0,0), wallEnd 1, distance 3 gives vector (-1,0,0), negated
                    // (1,0,0), new point (13,0,0).
                    newPoint = MyGeometry.GetEndPoint(line, wallEnd) + (vectorToMove.Negate() * distanceToLenthenInFeet);

                    if (wallEnd == 0)
                    {
                        locationCurve.Curve = MyGeometry.NewLineBound(doc.Application.Create, newPoint, MyGeometry.GetEndPoint(line, 1));
                    }
                    else if (wallEnd == 1)
                    {
                        locationCurve.Curve = MyGeometry.NewLineBound(doc.Application.Create, MyGeometry.GetEndPoint(line, 0), newPoint);
                    }

                }

                return newPoint;
            }

            return null;
        }

        /// <summary>
        /// endPoint follows the same 0/1 convention; null when the wall has no location curve.
        /// </summary>
        public static XYZ GetWallEndPoint(Wall w, int endPoint)
        {
            LocationCurve wallLocation = MyGeometry.GetLocationCurve(w);
            if (wallLocation != null)
            {
                return MyGeometry.GetEndPoint(wallLocation.Curve, endPoint);
            }
            return null;
        }
        
        /// <summary>
        /// Planes come from the planar faces of GetWallFaces in order. The first becomes sidePlane0
        /// and each later one overwrites sidePlane1, so with more than two faces the last one wins.
        /// With no planar face both stay null, and with one, sidePlane1 stays null.
        /// </summary>
        public static void GetWallSideFacesPlanes(Wall wall,
            out Plane sidePlane0,out Plane sidePlane1)
        {
            sidePlane0 = null;
            sidePlane1 = null;

            List<Face> faces = GetWallFaces(wall);

            foreach (Face face in faces)
            {
                if (face is PlanarFace)
                {
                    PlanarFace pf = (face as PlanarFace);
                    Plane plane = new Plane(pf.Normal,pf.Origin);
                    if (sidePlane0 == null)                    
                    {
                        sidePlane0 = plane;
                    }
                    else
                    {
                        sidePlane1 = plane;
                    }
                }
            }
        }

        /// <summary>
        /// returns a list of wall side faces, exterior and interior
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static List<Face> GetWallFaces(Wall wall)
        {
            // Exterior faces are collected before interior ones, which makes an exterior planar
            // face sidePlane0 in GetWallSideFacesPlanes.
            List<Face> faces = new List<Face>(); 
            IList<Reference> structRefs = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior);
            GetFaces(wall, ref faces, structRefs);
            structRefs = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Interior);
            GetFaces(wall, ref faces, structRefs);

            return faces;
        }

        /// <summary>
        /// Appends to the caller's list, skipping null references and geometry that is not a Face.
        /// </summary>
        private static void GetFaces(Wall wall, ref List<Face> faces,
            IList<Reference> facesRefs)
        {
            if (facesRefs != null)
            {
                foreach (Reference r in facesRefs)
                {
                    if (r != null)
                    {
                        GeometryObject obj = wall.GetGeometryObjectFromReference(r);

                        if (obj is Face)
                        {
                            faces.Add(obj as Face);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only lines are made unbound; arcs and other curves come back unchanged.
        /// </summary>
        public static Curve MakeCurveUnbound(Curve curve, Document doc)
        {
            if (curve is Line)
            {
                Line line = (curve as Line);
                Autodesk.Revit.ApplicationServices.Application app = doc.Application;
                return MyGeometry.MakeLineUnbound(ref app, line);
            }
            return curve;
        }

        public static Curve LengthenCurve(Curve curve, Document doc)
        {
            // Revit internal lengths are feet, so each end is extended by 1000 ft.
            double lengthenFromStart = 1000.0;
            double lengthenFromEnd = 1000.0;
            if (curve is Line)
            {
                Line line = (curve as Line);
                // Example: line (0,0,0)-(10,0,0) becomes (-1000,0,0)-(1010,0,0).
                XYZ newPoint1 = MyGeometry.GetEndPoint(line,0) + (line.Direction.Negate() * lengthenFromStart);
                XYZ newPoint2 = MyGeometry.GetEndPoint(line,1) + (line.Direction * lengthenFromEnd);

                return MyGeometry.NewLineBound(doc.Application.Create, newPoint1, newPoint2);
            }
            return curve;
        }




        // wall join operations//
        internal static bool IsWallEndValid(WallEndType wallEndType)
        {
            // only wall Start or End are valid
            if (wallEndType == WallEndType.Start || wallEndType == WallEndType.End)
                return true;
            return false;
        }

        public static void DisallowWallJoinAtEnd(Wall wall, WallEndType endType)
        {
            // Invalid end values are ignored silently; valid ones are cast to int and passed as
            // the end index.
            if (IsWallEndValid(endType))
                WallUtils.DisallowWallJoinAtEnd(wall, (int)endType);
        }

        public static void AllowWallJoinAtEnd(Wall wall, WallEndType endType)
        {
            if (IsWallEndValid(endType))
                WallUtils.AllowWallJoinAtEnd(wall, (int)endType);
        }

        public static void AllowWallJoins(Wall wall)
        {
            // Start is handled before end; an exception from the first call is swallowed and skips
            // the second.
            try
            {
                WallUtils.AllowWallJoinAtEnd(wall, 0);
                WallUtils.AllowWallJoinAtEnd(wall, 1);
            }
            catch { }
        }

        public static void DisAllowWallJoins(Wall wall)
        {
            try
            {
                WallUtils.DisallowWallJoinAtEnd(wall, 0);
                WallUtils.DisallowWallJoinAtEnd(wall, 1);
            }
            catch { }
        }

        /// <summary>
        /// With no try here, an exception on one wall stops the loop and propagates, and earlier
        /// walls keep their change.
        /// </summary>
        internal static void DisallowWallJoinsToWalls(List<Wall> selectedWalls)
        {
            foreach (Wall item in selectedWalls)
            {
                WallUtils.DisallowWallJoinAtEnd(item, 0);
                WallUtils.DisallowWallJoinAtEnd(item, 1);
            }
        }

        /// <summary>
        /// Null when the side-face lookup gives null or anything throws; an empty list when there
        /// are side faces but none is planar.
        /// </summary>
        public static List<PlanarFace> GetWallSidePlanarFaces(HostObject ho, ShellLayerType shellLayerType)
        {
            List<PlanarFace> sideFaces = null;
            try
            {
                IList<Reference> sideFacesRefs = HostObjectUtils.GetSideFaces(ho, shellLayerType);
                if (sideFacesRefs != null)
                {
                    sideFaces = new List<PlanarFace>();
                    foreach (Reference r in sideFacesRefs)
                    {
                        GeometryObject obj = ho.GetGeometryObjectFromReference(r);
                        if (obj is PlanarFace)
                        {
                            sideFaces.Add(obj as PlanarFace);
                        }
                    }
                }
            }
            catch { sideFaces = null; }
            
            return sideFaces;
        }
    }
}

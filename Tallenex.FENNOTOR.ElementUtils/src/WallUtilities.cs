/*
 * Helpers for Revit walls. They create walls, look walls up by id or unique id, shorten or
 * lengthen a wall's location curve at one end, and read end points. They collect side faces and
 * planes, and control joins at wall ends. They also offset the location curve by half the wall
 * type width to the exterior or interior side, for straight and arced walls. Planes and
 * cylindrical faces are built from those offset curves. Many methods catch every exception and
 * return null, so callers must check results; methods that change the model need an open
 * transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.FENNOTOR.ElementUtils.WallUtils;
using Tallenex.MELVOTOR.Geometry;
using Tallenex.FENNOTOR.Pelvodor.Utilities;

namespace Tallenex.FENNOTOR.ElementUtils {
	public class WallUtilities {
		/// <summary>
		/// Returns the wall's Orientation as is; a null wall or any exception gives null.
		/// </summary>
		public static XYZ GetRealWallOrientation(Wall wall)
		{			
			try {
				if (wall != null) {
					var isFlipped = wall.Flipped;
					return wall.Orientation;
				};
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// Every NewWall overload returns null on any exception from Wall.Create, including one
		/// from a null type or level; the failure is not reported further.
		/// </summary>
		public static Wall NewWall(Document document, CurveArray curveArray, WallType wallType, Level level, bool structural, XYZ normal) {
			Wall wall = null;
			try {
				wall = Wall.Create(document, curveArray.ConvertToList(), wallType.Id, level.Id, structural, normal);
			} catch (Exception ex) {
				// ignorer
			}
			return wall;
		}

		public static Wall NewWall(Document document, List<Curve> curves, WallType wallType, Level level, bool structural, XYZ normal) {
			Wall wall = null;
			try {
				wall = Wall.Create(document, curves, wallType.Id, level.Id, structural, normal);
			} catch (Exception ex) {
				// ignorer
			}
			return wall;
		}

		public static Wall NewWall(Document document, Curve curve, WallType wallType, Level level, double height, double offset, bool flip, bool structural) {
			Wall wall = null;
			try {
				wall = Wall.Create(document, curve, wallType.Id, level.Id, height, offset, flip, structural);
			} catch (Exception ex) {
				// ignorer
			}
			return wall;
		}

		/// <summary>
		/// Works on a copy of the location curve, so the wall is unchanged. Example: base offset 2
		/// ft moves a curve at z=0 to z=2.
		/// </summary>
		public static Curve GetLocationCurveByBaseOffset(Wall wall) {
			Curve curve = wall.GetLocationCurveCurveAsCopy();
			if (curve != null) {
				var baseOffset = wall.GetParameterValueAsDoubleNotNullable(BuiltInParameter.WALL_BASE_OFFSET);			
				curve = curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * baseOffset));
				return curve;
			}
			return null;
		}

		/// <summary>
		/// Null when the id matches no element or the element is not a Wall.
		/// </summary>
		public static Wall GetWall(ElementId wallId, Document doc) {
			var el = CollectorUtils.GetElement(doc, wallId);
			if (el != null && el is Wall) {
				return el as Wall;
			}
			return null;
		}

		public static Wall GetWall(string wallUID, Document doc) {
			var el = CollectorUtils.GetElement(doc, wallUID);
			if (el != null && el is Wall) {
				return el as Wall;
			}
			return null;
		}

		public static Wall GetWall(ElementId wallId, UIApplication uiApp) {
			if (uiApp != null) {
				return GetWall(wallId, uiApp.ActiveUIDocument.Document);
			}
			return null;
		}

		/// <summary>
		/// Picks the location-curve end nearer the point. Example: start 3 ft away, end 5 ft away,
		/// gives Start; equal distances also give Start.
		/// </summary>
		public static WallEndType GetWallEndFromClickedPoint(Wall wall, XYZ point) {
			var locationCurve = wall.GetLocationCurveCurve();
			var distStart = CurveUtils.GetEndPoint(locationCurve, 0).DistanceTo(point);
			var distEnd = CurveUtils.GetEndPoint(locationCurve, 1).DistanceTo(point);
			if (distEnd < distStart) {
				return WallEndType.End;
			}
			else {
				return WallEndType.Start;
			}
		}

		/// <summary>
		/// wallEnd 0 trims the start and 1 trims the end, by passing negative extensions to
		/// LenthenCurve. A zero distance returns null without touching the wall. Example: a 10 ft
		/// wall, wallEnd 1, distance 2 ends up 8 ft long, and the new end point is returned.
		/// </summary>
		public static XYZ MakeWallShorter(Wall wall, int wallEnd, double distanceToShorthenInFeet) {
			if (!DoubleUtilities.IsDoublesEqual(distanceToShorthenInFeet, 0)) {
				LocationCurve lca = wall.GetLocationCurve();
				if (lca != null) {
					var currentCurve = lca.Curve.Clone();
					var removeAtStart = wallEnd == 0 ? distanceToShorthenInFeet : 0;
					var removeAtEnd = wallEnd == 1 ? distanceToShorthenInFeet : 0;
					currentCurve = CurveUtils.LenthenCurve(currentCurve, -removeAtStart, -removeAtEnd);

					// Assigning the clone back to LocationCurve is what changes the wall in the
					// model.
					lca.Curve = currentCurve;
					return CurveUtils.GetEndPoint(currentCurve, wallEnd);
				}
			}
			return null;
		}
		
		/// <summary>
		/// Mirror of MakeWallShorter with positive extensions; there is no zero check, so the curve
		/// is reassigned even for a zero distance.
		/// </summary>
		public static XYZ MakeWallLonger(Wall wall, int wallEnd, double distanceToLenthenInFeet) {
			LocationCurve lca = wall.GetLocationCurve();
			if (lca != null) {
				var currentCurve = lca.Curve.Clone();
				var addAtStart = wallEnd == 0 ? distanceToLenthenInFeet : 0;
				var addAtEnd = wallEnd == 1 ? distanceToLenthenInFeet : 0;
				currentCurve = CurveUtils.LenthenCurve(currentCurve, addAtStart, addAtEnd);

				lca.Curve = currentCurve;
				return CurveUtils.GetEndPoint(currentCurve, wallEnd);
			}
			return null;
		}

		public static XYZ GetWallEndPoint(Wall w, int endPoint) {
			LocationCurve lca = w.GetLocationCurve();
			if (lca != null) {
				return CurveUtils.GetEndPoint(lca.Curve, endPoint);
			}
			return null;
		}

		/// <summary>
		/// The first planar face becomes sidePlane0 and each later one overwrites sidePlane1, so
		/// with more than two planar faces the last one wins. Non-planar faces are ignored, and
		/// both outputs stay null if there are none.
		/// </summary>
		public static void GetWallSideFacesPlanes(Wall wall, out Plane sidePlane0, out Plane sidePlane1) {
			sidePlane0 = null;
			sidePlane1 = null;
			var faces = GetWallFaces(wall);
			foreach (var face in faces) {
				if (face is PlanarFace) {
					var pf = face as PlanarFace;
					var pl = PlaneUtils.NewPlane(pf.FaceNormal, pf.Origin);
					if (sidePlane0 == null) {
						sidePlane0 = pl;
					}
					else {
						sidePlane1 = pl;
					}
				}
			}
		}

		/// <summary>
		/// Faces from the Exterior references are added before the Interior ones, and
		/// GetWallSideFacesPlanes relies on that order.
		/// </summary>
		public static List<Face> GetWallFaces(Wall wall) {
			var faces = new List<Face>();

			var interiorfacesRefs = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior);
			GetFaces(wall, ref faces, interiorfacesRefs);
			
			var extirotfacesRefs = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Interior);
			GetFaces(wall, ref faces, extirotfacesRefs);
			return faces;
		}

		/// <summary>
		/// Null references and references that do not resolve to a Face are skipped.
		/// </summary>
		public static void GetFaces(Wall wall, ref List<Face> faces, IList<Reference> facesRefs) {
			if (facesRefs != null) {
				foreach (var facesRef in facesRefs) {
					if (facesRef != null) {
						var stableRef = wall.GetGeometryObjectFromReference(facesRef);
						if (stableRef is Face) {
							faces.Add(stableRef as Face);
						}
					}
				}
			}
		}

		/// <summary>
		/// Only lines are made unbound; other curves are returned as the same instance.
		/// </summary>
		public static Curve MakeCurveUnbound(Curve curve, Document doc) {
			if (curve is Line) {
				var line = curve as Line;
				var app = doc.Application;
				return line.MakeLineUnbound();
			}
			return curve;
		}
		
		/// <summary>
		/// Only lines are extended, by 1000 ft at each end; other curve types come back unchanged.
		/// </summary>
		public static Curve LengthenCurve(Curve curve, Document doc) {
			double dst = 1000;
			double dend = 1000;

			if (curve is Line) {
				var line = curve as Line;
				// The start point moves against the direction and the end point moves along it.
				// With a 10 ft line this gives p1 at -1000 and p2 at 10+1000 along the line.
				var p1 = CurveUtils.GetEndPoint(line, 0) + line.Direction.Negate().Multiply(dst);
				var p2 = CurveUtils.GetEndPoint(line, 1) + line.Direction.Multiply(dend);
				return LineUtils.NewLineBound(p1, p2);
			}
			return curve;
		}

		/// <summary>
		/// Only Base and End pass, so the join methods below do nothing for any other end value.
		/// </summary>
		public static bool IsWallEndValid(WallEndType wallEndType) {
			return wallEndType == WallEndType.Base || wallEndType == WallEndType.End;
		}

		public static void AllowWallJoinAtEnd(Wall wall, WallEndType endType, bool allow) {
			if (IsWallEndValid(endType)) {
				if (allow) {
					// The enum value is cast straight to the int end index Revit expects.
					Autodesk.Revit.DB.WallUtils.AllowWallJoinAtEnd(wall, (int)endType);
				}
				else {
					Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(wall, (int)endType);
				}
			}
		}

		public static void DisallowWallJoinAtEnd(Wall wall, WallEndType endType) {
			if (IsWallEndValid(endType)) {
				Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(wall, (int)endType);
			}
		}

		public static void AllowWallJoinAtEnd(Wall wall, WallEndType endType) {
			if (IsWallEndValid(endType)) {
				Autodesk.Revit.DB.WallUtils.AllowWallJoinAtEnd(wall, (int)endType);
			}
		}

		/// <summary>
		/// Both ends are in one try, so if end 0 throws, end 1 is not processed.
		/// </summary>
		public static void AllowWallJoins(Wall wall) {
			try {
				Autodesk.Revit.DB.WallUtils.AllowWallJoinAtEnd(wall, 0);
				Autodesk.Revit.DB.WallUtils.AllowWallJoinAtEnd(wall, 1);
			}
			catch {				
			}
		}
		
		public static void DisAllowWallJoins(Wall wall) {
			try {
				Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(wall, 0);
				Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(wall, 1);
			}
			catch {
			}
		}

		/// <summary>
		/// There is no try here, so one failing wall stops the loop and the exception reaches the
		/// caller.
		/// </summary>
		public static void DisallowWallJoinsToWalls(List<Wall> selectedWalls) {
			foreach (var w in selectedWalls) {
				Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(w, 0);
				Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd(w, 1);
			}
		}

		/// <summary>
		/// Null when the side-face lookup returns null or throws; an empty list when the side has
		/// no planar faces.
		/// </summary>
		public static List<PlanarFace> GetWallSidePlanarFaces(Autodesk.Revit.DB.HostObject ho, ShellLayerType shellLayerType) {
			List<PlanarFace> ifacelist = null;
			try {
				var iface = HostObjectUtils.GetSideFaces(ho, shellLayerType);
				if (iface != null) {
					ifacelist = new List<PlanarFace>();
					foreach (Reference r in iface) {
						GeometryObject gf = ho.GetGeometryObjectFromReference(r);
						if (gf is PlanarFace) {
							ifacelist.Add(gf as PlanarFace);
						}
					}
				}
			}
			catch {
				ifacelist = null;
			}
			return ifacelist;
		}

		/// <summary>
		/// A straight wall's curve is shifted along the host normal by half the wall type width
		/// (0.8 ft wide gives 0.4 ft). For an arc the offset direction is the cross product of
		/// normal and curve vector. The offset arc is then trimmed to the wall's end planes.
		/// </summary>
		public static Curve GetWallExteriorLocationCurve(Wall ho) {
			try {
				Curve curve = ho.GetLocationCurveCurveAsCopy();
				if (curve is Line) {
					curve = curve.CreateTransformed(
					Transform.CreateTranslation(HostObjectUtilities.GetHostObjectNormal(ho).Multiply(ho.WallType.Width / 2)));
				}
				else {
					var xVal = VectorUtils.GetVectorOfCurve(curve);
					var yVal = VectorUtils.GetCrossProduct(HostObjectUtilities.GetHostObjectNormal(ho), xVal).Normalize();
					curve = curve.CreateOffset(ho.WallType.Width / 2, yVal);

					return GetArcInWallSideBounds(ho, curve);
				}
				return curve;
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// Same as the exterior version with the normal negated, which moves the curve to the other
		/// face.
		/// </summary>
		public static Curve GetWallInteriorLocationCurve(Wall ho) {
			try {
				Curve curve = ho.GetLocationCurveCurveAsCopy();
				if (curve is Line) {
					curve = curve.CreateTransformed(
					Transform.CreateTranslation(HostObjectUtilities.GetHostObjectNormal(ho).Negate().Multiply(ho.WallType.Width / 2)));
				}
				else {
					var xVal = VectorUtils.GetVectorOfCurve(curve);
					var yVal = VectorUtils.GetCrossProduct(HostObjectUtilities.GetHostObjectNormal(ho).Negate(), xVal).Normalize();
					curve = curve.CreateOffset(ho.WallType.Width / 2, yVal);


					return GetArcInWallSideBounds(ho, curve);


				}
				return curve;
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// Makes the offset curve unbound and finds where it crosses the planes perpendicular to
		/// the wall's location arc at its two end points. It then builds an arc through those
		/// crossings and the offset curve's midpoint. The location curve is cast to Arc, so it is
		/// meant for arced walls only.
		/// </summary>
		public static Curve GetArcInWallSideBounds(Wall ho, Curve curve) {
			if (ho != null) {
				if (curve != null) {
					var wallCurve = ho.GetLocationCurveCurveAsCopy();
					var interiorLocation = wallCurve as Arc;
					var p0Start = CurveUtils.GetEndPoint(wallCurve, 0);
					var p0End = CurveUtils.GetEndPoint(wallCurve, 1);
					var startPlane = interiorLocation.GetPerpendicularPlaneOnArcInPoint(p0Start, false);
					var endPlane = interiorLocation.GetPerpendicularPlaneOnArcInPoint(p0End, false);
					var clonedCurve = curve.Clone();
					clonedCurve.MakeUnbound();
					var intersectionPoint0 = IntersectionUtils.CurvePlaneIntersection(clonedCurve, startPlane, false);
					var intersectionPoint1 = IntersectionUtils.CurvePlaneIntersection(clonedCurve, endPlane, false);

					return CurveUtils.NewArc(intersectionPoint0, intersectionPoint1, curve.GetMiddlePointOfCurve());
				}
			}
			return null;
		}

		/// <summary>
		/// Builds the cylindrical face from the exterior offset arc; any failure yields null.
		/// </summary>
		public static CylindricalFace GetWallExteriorCylindricalFacePlane(Wall ho) {
			try {
				return HostObjectUtilities.GetCylindricalFaceOnArc(GetWallExteriorLocationCurve(ho) as Arc);
			}
			catch {				
			}
			return null;
		}

		public static CylindricalFace GetWallInteriorCylindricalFacePlane(Wall ho) {
			try {
				return HostObjectUtilities.GetCylindricalFaceOnArc(GetWallInteriorLocationCurve(ho) as Arc);
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// The plane passes through the exterior curve's midpoint with the host normal. The
		/// interior version below uses the negated normal.
		/// </summary>
		public static Plane GetStraightWallExteriorPlane(Wall ho) {
			try {
				var curve = GetWallExteriorLocationCurve(ho);
				return PlaneUtils.NewPlane(HostObjectUtilities.GetHostObjectNormal(ho), curve.GetMiddlePointOfCurve());
			}
			catch {
			}
			return null;
		}

		public static Plane GetStraightWallInteriorPlane(Wall ho) {
			try {
				var curve = GetWallInteriorLocationCurve(ho);
				return PlaneUtils.NewPlane(HostObjectUtilities.GetHostObjectNormal(ho).Negate(), curve.GetMiddlePointOfCurve());
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// Extends the exterior arc at both ends until it stops 0.002 ft short of a full circle.
		/// Example: a full circle of 62.832 and an arc of 15.708 give an extension of 47.122. Half
		/// of that, 23.561, goes on each end, so the arc becomes 62.830.
		/// </summary>
		public static CylindricalFace GetWallExteriorCylindricalFaceAlmostUnboundPlane(Wall ho) {
			try {
				var curve = GetWallExteriorLocationCurve(ho);
				var clonedCurveForLenght = curve.Clone();
				clonedCurveForLenght.MakeUnbound();
				var lenght = clonedCurveForLenght.ApproximateLength - curve.ApproximateLength - 0.002;
				return HostObjectUtilities.GetCylindricalFaceOnArc((curve.Clone().LenthenCurveArc(lenght / 2, lenght / 2) as Arc));
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// Same near-closed extension applied to the interior offset arc.
		/// </summary>
		public static CylindricalFace GetWallInteriorCylindricalFaceAlmostUnboundPlane(Wall ho) {
			try {
				var curve = GetWallInteriorLocationCurve(ho);
				var clonedCurveForLenght = curve.Clone();
				clonedCurveForLenght.MakeUnbound();
				var lenght = clonedCurveForLenght.ApproximateLength - curve.ApproximateLength - 0.002;
				return HostObjectUtilities.GetCylindricalFaceOnArc((curve.Clone().LenthenCurveArc(lenght / 2, lenght / 2) as Arc));
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// End 0 results come before end 1; a wall joined at both ends appears twice.
		/// </summary>
		public static IEnumerable<Autodesk.Revit.DB.HostObject> GetJoinedWallsToEnds(Autodesk.Revit.DB.HostObject wall) {
			return GetJoinedWallsAtEnd(wall, 0).Concat(GetJoinedWallsAtEnd(wall, 1));
		}

		/// <summary>
		/// Collects the elements Revit reports at join index end, leaving out the wall itself; a
		/// wall without a LocationCurve gives an empty list.
		/// </summary>
		private static List<Autodesk.Revit.DB.HostObject> GetJoinedWallsAtEnd(Autodesk.Revit.DB.HostObject wall, int end) {
			List<Autodesk.Revit.DB.HostObject> joinedWalls = new List<Autodesk.Revit.DB.HostObject>();
			if (wall != null) {
				LocationCurve lc = wall.GetLocationCurve();
				if (lc != null) {
					foreach (var wallEl in lc.get_ElementsAtJoin(end)) {
						var joinedWall = wallEl as Autodesk.Revit.DB.HostObject;
						if (wallEl != null && wallEl.Id != wall.Id) {
							joinedWalls.Add(joinedWall);
						}
					}
				}
			}
			return joinedWalls;
		}
	}
}

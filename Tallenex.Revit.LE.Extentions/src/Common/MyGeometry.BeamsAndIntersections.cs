/*
 * Geometry helpers for Revit elements: vector and curve tests, curve-to-curve and
 * curve-to-solid-face intersections, a beam's location line moved onto its cross-section, and one
 * centroid per element. The FindIntersectionsMethod overloads fill in defaults and pass the call
 * on until one overload walks the element's solids, including those inside geometry instances, and
 * collects every overlap point. GetLocationCurveCurveRecalculated moves a framing element's
 * endpoints through RecalculateBeamPoint, which builds its axes with
 * GetVectorsOfElementCrossSection. Most methods catch their own exceptions, log through
 * DebugUtilities and return null, false or 0.0. No mutable state is shared: these static methods
 * only read the constants below.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Mui;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common
{
	public partial class MyGeometry
	{
		/// <summary>
		/// Raw BuiltInParameter ids read by RecalculateBeamPoint. This one is read as a double and
		/// negated before it is used as the angle in the cos/sin offset terms.
		/// </summary>
		private const BuiltInParameter BeamCrossSectionRotationParameter = (BuiltInParameter)(-1001586);

		/// <summary>
		/// Read as a double. It is added to the vertical offset only in the zJustification == 3
		/// branch of RecalculateBeamPoint.
		/// </summary>
		private const BuiltInParameter BeamZOffsetParameter = (BuiltInParameter)(-1001574);

		/// <summary>
		/// Read as an integer with a default of 0. The values 0, 1 and 3 each select a
		/// heightFraction branch in RecalculateBeamPoint, and any other value falls to 0.0.
		/// </summary>
		private const BuiltInParameter BeamZJustificationParameter = (BuiltInParameter)(-1013413);

		/// <summary>
		/// Read as an integer with a default of 0. The value 0 gives widthFraction 0.0, 2 gives
		/// 0.5, and any other value gives -0.5.
		/// </summary>
		private const BuiltInParameter BeamYJustificationParameter = (BuiltInParameter)(-1013414);

		public static Line GetLocationCurveCurveAsLineUnbound(Element element)
		{
			try
			{
				Line line = MyGeometry.GetLocationCurveCurve(element) as Line;
				if (line != null)
				{
					// Cloning first keeps MakeUnbound from changing the line held by the element's
					// location. Non-line curves such as arcs fail the cast and end at the null
					// return.
					Line line3 = line.Clone() as Line;
					line3.MakeUnbound();
					return line3;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetLocationCurveCurveAsLineUnbound(Element element)  ", ex);
			}
			return null;
		}

		public static XYZ GetRealWallOrientation(Wall wall)
		{
			try
			{
				if (wall != null)
				{
					// Both branches return the same Orientation vector. Null comes back only for a
					// null wall or when reading the property throws.
					if (wall.Flipped)
					{
						return wall.Orientation;
					}
					else
					{
						return wall.Orientation;
					}
				}
			}
			catch
			{
			}
			return null;
		}

		public static bool IsLinesPerpendicular(Line line, Curve wallLc)
		{
			try
			{
				double dotProduct = MyGeometry.GetVectorOfCurve(line).DotProduct(MyGeometry.GetVectorOfCurve(wallLc));
				// A dot product near zero, within the tolerance of IsDoublesEqual, means the two
				// direction vectors are at right angles. Any throw, such as from a null curve,
				// reports false.
				if (DoubleUtilities.IsDoublesEqual(dotProduct, 0.0))
				{
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

		public static bool IsVectorsPerpendicular(XYZ vec1, XYZ vec2)
		{
			try
			{
				// A null vector throws here, and the empty catch turns that into false.
				double dotProduct = vec1.DotProduct(vec2);
				if (DoubleUtilities.IsDoublesEqual(dotProduct, 0.0))
				{
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

		public static bool IsCurvesIntersectingInAnyWay(Curve curve, Curve curve1)
		{
			try
			{
				IntersectionResultArray intersectionResultArray;
				SetComparisonResult setComparisonResult = curve.Intersect(curve1, out intersectionResultArray);
				// All three conditions must hold: the result array exists, the comparison is one
				// of the four overlapping kinds, and the array holds at least one entry. Disjoint
				// curves, or an Overlap with no results, give false.
				if (intersectionResultArray != null && (setComparisonResult == SetComparisonResult.Overlap || setComparisonResult == SetComparisonResult.Subset || setComparisonResult == SetComparisonResult.Superset || setComparisonResult == SetComparisonResult.Equal) && intersectionResultArray.GetEnumerator().MoveNext())
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetIntersectPoints(Curve curve, Curve curve1)  ", ex);
			}
			return false;
		}

		public static bool IsCurvesIntersectingInSubsetOrEqual(Curve curve, Curve curve1)
		{
			try
			{
				IntersectionResultArray intersectionResultArray;
				SetComparisonResult setComparisonResult = curve.Intersect(curve1, out intersectionResultArray);
				// Unlike IsCurvesIntersectingInAnyWay, a plain Overlap is not enough here. Only
				// cases where one curve lies on the other, or both coincide, count.
				if (intersectionResultArray != null && (setComparisonResult == SetComparisonResult.Subset || setComparisonResult == SetComparisonResult.Superset || setComparisonResult == SetComparisonResult.Equal) && intersectionResultArray.GetEnumerator().MoveNext())
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetIntersectPoints(Curve curve, Curve curve1)  ", ex);
			}
			return false;
		}

		public static List<XYZ> GetIntersectPointsReal(Curve curve, Curve curve1)
		{
			try
			{
				List<XYZ> list = new List<XYZ>();
				IntersectionResultArray intersectionResultArray;
				SetComparisonResult setComparisonResult = curve.Intersect(curve1, out intersectionResultArray);
				// Only a plain Overlap gives points, so coincident or contained curves give an
				// empty list rather than null. Null is kept for the exception path.
				if (intersectionResultArray != null && setComparisonResult == SetComparisonResult.Overlap)
				{
					foreach (IntersectionResult intersectionResult in intersectionResultArray)
					{
						if (intersectionResult.XYZPoint != null)
						{
							list.Add(intersectionResult.XYZPoint);
						}
					}
				}
				return list;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetIntersectPoints(Curve curve, Curve curve1)  ", ex);
			}
			return null;
		}

		public static bool IsPointCloserToPlaneThen(Plane plane, XYZ p0, XYZ p1)
		{
			try
			{
				if (plane != null && p0 != null && p1 != null)
				{
					XYZ projected0 = MyGeometry.PointProjectionOnPlane(plane, p0);
					XYZ projected1 = MyGeometry.PointProjectionOnPlane(plane, p1);
					double distance0 = p0.DistanceTo(projected0);
					double distance1 = p1.DistanceTo(projected1);
					// Each point's distance is measured to its own projection on the plane. For
					// example, p0 at distance 1 and p1 at distance 3 give true, and equal
					// distances also give true.
					if (distance0 < distance1 || DoubleUtilities.IsDoublesEqual(distance0, distance1))
					{
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" bool IsPointCloserToPlaneThen(Plane plane, XYZ p0, XYZ p1)  ", ex);
			}
			return false;
		}

		public static XYZ Get2DVector(XYZ p0, XYZ p1)
		{
			try
			{
				if (p0 != null && p1 != null)
				{
					// Both points are passed through GetXYZWithZ with 0.0 before GetVector, so any
					// difference in Z is left out of the result.
					return MyGeometry.GetVector(MyGeometry.GetXYZWithZ(p0, 0.0), MyGeometry.GetXYZWithZ(p1, 0.0));
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("  XYZ Get2DVector(XYZ p0, XYZ p1)  ", ex);
			}
			return null;
		}

		public static XYZ Get2DVector(Curve curve)
		{
			try
			{
				if (curve != null)
				{
					// The direction runs from the curve's start point (index 0) to its end point
					// (index 1), whatever the shape of the curve in between.
					return MyGeometry.Get2DVector(MyGeometry.GetEndPoint(curve, 0), MyGeometry.GetEndPoint(curve, 1));
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("  XYZ Get2DVector(XYZ p0, XYZ p1)  ", ex);
			}
			return null;
		}

		public static double Get2DDistance(XYZ p0, XYZ p1)
		{
			try
			{
				if (p0 != null && p1 != null)
				{
					return MyGeometry.GetXYZWithZ(p0, 0.0).DistanceTo(MyGeometry.GetXYZWithZ(p1, 0.0));
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("  double Get2DDistance(XYZ p0, XYZ p1)  ", ex);
			}
			return 0.0;
		}

		public static List<Curve> GetContinuosLinesFromCurveList(Autodesk.Revit.ApplicationServices.Application application, List<Curve> curveList)
		{
			// Curves are first broken into lines, then grouped by ProceedLinesData. Only the first
			// group returned by GetLinesContinuos is passed back.
			List<Line> linesTessellated = MyGeometry.GetLinesTessellated(application, curveList);
			MyGeometry.ProceedLinesData proceedLinesData = new MyGeometry.ProceedLinesData(application, linesTessellated);
			List<List<Curve>> linesContinuos = proceedLinesData.GetLinesContinuos();
			return linesContinuos[0];
		}

		public static bool IsVectorsEqual(XYZ vector1, XYZ vector2)
		{
			try
			{
				// Each component is compared on its own against an absolute 0.001. For example,
				// (1,0,0) and (1.0005,0,0) count as equal, while (1,0,0) and (1.002,0,0) do not.
				if (Math.Abs(vector1.X - vector2.X) < 0.001 && Math.Abs(vector1.Y - vector2.Y) < 0.001 && Math.Abs(vector1.Z - vector2.Z) < 0.001)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" IsVectorsEqual(XYZ vector1, XYZ vector2)  ", ex);
			}
			return false;
		}

		public static bool IsCollinearVectors(XYZ vector1, XYZ vector2, double tolerance = 0.001)
		{
			try
			{
				double angle = vector1.AngleTo(vector2);
				// AngleTo gives 0 to π radians, so both same-direction vectors (angle near 0) and
				// opposite vectors (angle near π) count as collinear within the tolerance in
				// radians.
				if (Math.Abs(angle) < tolerance || Math.Abs(Math.PI - angle) < tolerance)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("  IsCollinearVectors(XYZ vector1, XYZ vector2, double tolerance = 0.001)  ", ex);
			}
			return false;
		}

		public static XYZ GetBoundingBoxUpperLeftPoint(Element element, View view)
		{
			try
			{
				BoundingBoxXYZ boundingBox = element.get_BoundingBox(view);
				// The point mixes the box corners: X and Z come from Min and Y comes from Max. A
				// null box for that view throws, and the catch returns null.
				return new XYZ(boundingBox.Min.X, boundingBox.Max.Y, boundingBox.Min.Z);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("  GetBoundingBoxUpperLeftPoint(Element element, View  view)  ", ex);
			}
			return null;
		}

		public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ExternalCommandData _commandData)
		{
			List<Face> list = new List<Face>();
			return MyGeometry.FindIntersectionsMethod(oCurve, oElement, ref list, _commandData);
		}

		public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement)
		{
			List<Face> list = new List<Face>();
			// The Application is taken from the element's document, for callers that have no
			// ExternalCommandData.
			return MyGeometry.FindIntersectionsMethod(oCurve, oElement, ref list, oElement.Document.Application);
		}

		public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<Face> oFaces, ExternalCommandData _commandData)
		{
			return MyGeometry.FindIntersectionsMethod(oCurve, oElement, ref oFaces, _commandData.Application.Application);
		}

		public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<Face> oFaces)
		{
			Autodesk.Revit.ApplicationServices.Application application = oElement.Document.Application;
			return MyGeometry.FindIntersectionsMethod(oCurve, oElement, ref oFaces, application);
		}

		public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<Face> oFaces, ExternalCommandData _commandData, Options opt)
		{
			List<PointAndElement> list = null;
			// The two overloads below do the actual work. Here the Options passed in are used,
			// _commandData is not read, and a null point list is created by the callee.
			return MyGeometry.FindIntersectionsMethod(oCurve, oElement, ref oFaces, opt, ref list);
		}

		public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<PointAndElement> pointAndElementList)
		{
			List<Face> list = null;
			Options options = new Options();
			// Default Options are used, and the faces list is created inside the callee, which
			// only fills it for its own use.
			return MyGeometry.FindIntersectionsMethod(oCurve, oElement, ref list, options, ref pointAndElementList);
		}

		public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<Face> oFaces, Options opt, ref List<PointAndElement> pointAndElementList)
		{
			if (pointAndElementList == null)
			{
				pointAndElementList = new List<PointAndElement>();
			}
			if (oFaces == null)
			{
				oFaces = new List<Face>();
			}
			List<XYZ> list = new List<XYZ>();
			// Whatever list the caller passed, oFaces ends up a new list holding only this call's
			// faces. pointAndElementList, in contrast, is appended to, so a caller can gather hits
			// from many elements in one list.
			oFaces = new List<Face>();
			GeometryElement geometryElement = oElement.get_Geometry(opt);
			if (geometryElement != null)
			{
				using (IEnumerator<GeometryObject> enumerator = geometryElement.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GeometryObject geometryObject = enumerator.Current;
						if (geometryObject != null && geometryObject is Solid)
						{
							Solid solid = geometryObject as Solid;
							if (solid != null && solid.Faces != null)
							{
								FaceArrayIterator faceArrayIterator = solid.Faces.ForwardIterator();
								while (faceArrayIterator.MoveNext())
								{
									if (faceArrayIterator.Current is Face)
									{
										Face face = (Face)faceArrayIterator.Current;
										IntersectionResultArray intersectionResultArray = null;
										SetComparisonResult setComparisonResult = face.Intersect(oCurve, out intersectionResultArray);
										// Only Overlap results give points. Each point is added to
										// all three outputs together, so list[i] matches
										// oFaces[i], and a face that the curve crosses twice
										// appears twice.
										if (setComparisonResult == SetComparisonResult.Overlap)
										{
											IEnumerator enumerator2 = intersectionResultArray.GetEnumerator();
											while (enumerator2.MoveNext())
											{
												if (enumerator2.Current is IntersectionResult)
												{
													IntersectionResult intersectionResult = (IntersectionResult)enumerator2.Current;
													if (intersectionResult.XYZPoint != null)
													{
														XYZ xyzpoint = intersectionResult.XYZPoint;
														list.Add(xyzpoint);
														oFaces.Add(face);
														pointAndElementList.Add(new PointAndElement(xyzpoint, oElement, face));
													}
												}
											}
										}
									}
								}
							}
						}
						if (geometryObject != null && geometryObject is GeometryInstance)
						{
							GeometryInstance geometryInstance = geometryObject as GeometryInstance;
							// GetInstanceGeometry returns the family geometry already placed in
							// model coordinates, so its points can be compared with the top-level
							// solid hits directly.
							GeometryElement instanceGeometry = geometryInstance.GetInstanceGeometry();
							if (instanceGeometry != null)
							{
								using (IEnumerator<GeometryObject> enumerator3 = instanceGeometry.GetEnumerator())
								{
									while (enumerator3.MoveNext())
									{
										GeometryObject geometryObject2 = enumerator3.Current;
										if (geometryObject2 != null && geometryObject2 is Solid)
										{
											Solid solid2 = geometryObject2 as Solid;
											if (solid2 != null && solid2.Faces != null)
											{
												FaceArrayIterator faceArrayIterator2 = solid2.Faces.ForwardIterator();
												while (faceArrayIterator2.MoveNext())
												{
													if (faceArrayIterator2.Current is Face)
													{
														Face face2 = (Face)faceArrayIterator2.Current;
														IntersectionResultArray intersectionResultArray2 = null;
														SetComparisonResult setComparisonResult2 = face2.Intersect(oCurve, out intersectionResultArray2);
														// The same test as for top-level solids. Points from
														// instance solids go after any top-level points, in
														// the order the enumerator gives them.
														if (setComparisonResult2 == SetComparisonResult.Overlap)
														{
															IEnumerator enumerator4 = intersectionResultArray2.GetEnumerator();
															while (enumerator4.MoveNext())
															{
																if (enumerator4.Current is IntersectionResult)
																{
																	IntersectionResult intersectionResult2 = (IntersectionResult)enumerator4.Current;
																	if (intersectionResult2.XYZPoint != null)
																	{
																		XYZ xyzpoint2 = intersectionResult2.XYZPoint;
																		list.Add(xyzpoint2);
																		oFaces.Add(face2);
																		pointAndElementList.Add(new PointAndElement(xyzpoint2, oElement, face2));
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return list;
		}

		public static XYZ GetVectorOfCurveByXY(Curve curve)
		{
			try
			{
				// Any curve other than a Line or an Arc returns null. For an arc, the vector is
				// the chord direction from start point to end point.
				if (curve is Line || curve is Arc)
				{
					XYZ endPoint = MyGeometry.GetEndPoint(curve, 0);
					XYZ endPoint2 = MyGeometry.GetEndPoint(curve, 1);
					XYZ xyz = (endPoint2 - endPoint).Normalize();
					// The sign of the vector is chosen so that X increases; when the X values
					// differ by less than 0.001, it is chosen so that Y increases. For example,
					// start (5,0,0) and end (1,0,0) give (1,0,0).
					if (Math.Abs(endPoint.X - endPoint2.X) >= 0.001)
					{
						if (endPoint.X <= endPoint2.X)
						{
							return xyz;
						}
						return (endPoint - endPoint2).Normalize();
					}
					else
					{
						if (endPoint.Y <= endPoint2.Y)
						{
							return xyz;
						}
						return (endPoint - endPoint2).Normalize();
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetVectorOfCurve(Autodesk.Revit.DB.Curve curve)  ", ex);
			}
			return null;
		}

		public static void GetVectorsOfElementCrossSection(Element element, out XYZ vectorX, out XYZ vectorY)
		{
			XYZ xyz = null;
			vectorY = null;
			vectorX = xyz;
			try
			{
				XYZ vectorOfElementLocationLine = MyGeometry.GetVectorOfElementLocationLine(element);
				// A vertical location line leaves both outputs null, which RecalculateBeamPoint
				// takes as a signal to return the point unchanged.
				if (MyGeometry.IsVertical(vectorOfElementLocationLine))
				{
					return;
				}
				vectorX = vectorOfElementLocationLine.CrossProduct(XYZ.BasisZ);
				// For a direction of (1,0,0), vectorX = (1,0,0)×Z = (0,-1,0), and vectorY =
				// vectorX×direction = (0,0,1). The result is a sideways axis and an upward axis
				// across the section.
				vectorY = vectorX.CrossProduct(vectorOfElementLocationLine);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetVectorsOfElementCrossSection(Element element, out XYZ vectorX, out XYZ vectorY)  ", ex);
			}
		}

		public static Curve GetLocationCurveCurveRecalculated(Element element)
		{
			try
			{
				if (element.Category == null)
				{
					return null;
				}
				else
				{
					Curve locationCurveCurve = MyGeometry.GetLocationCurveCurve(element);
					// Elements outside the structural framing category keep their location curve
					// as it is. Framing elements get a new straight line between both moved
					// endpoints, so a curved beam comes back as a chord.
					if (element.Category.Id.IntegerValue != GlobalConstantsCategories.StructuralFraming)
					{
						return locationCurveCurve;
					}
					else
					{
						XYZ point = MyGeometry.RecalculateBeamPoint(element, MyGeometry.GetEndPoint(locationCurveCurve, 0));
						XYZ point2 = MyGeometry.RecalculateBeamPoint(element, MyGeometry.GetEndPoint(locationCurveCurve, 1));
						return MyGeometry.NewLineBound(element.Document.Application.Create, point, point2);
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetLocationCurveCurveRecalculated(Element element)  ", ex);
			}
			return null;
		}

		public static XYZ RecalculateBeamPoint(Element element, XYZ point)
		{
			try
			{
				XYZ vectorX = null;
				XYZ vectorY = null;
				MyGeometry.GetVectorsOfElementCrossSection(element, out vectorX, out vectorY);
				if (vectorX == null || vectorY == null)
				{
					// The point is returned unchanged when no cross-section axes exist (a vertical
					// element), or when either dimension is below 0.001. Null is returned only on
					// an exception.
					return point;
				}
				double beamH = ElementInfoCS.GetBeamH(element);
				double beamB = ElementInfoCS.GetBeamB(element);
				if (beamH < 0.001 || beamB < 0.001)
				{
					return point;
				}
				double widthFraction = 0.0;
				double heightFraction = 0.0;
				double rotation = ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, BeamCrossSectionRotationParameter) * -1.0;
				double zOffset = ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, BeamZOffsetParameter);
				int zJustification = ElementInfoCS.GetParameterValueAsInteger(element, BeamZJustificationParameter, 0);
				int yJustification = ElementInfoCS.GetParameterValueAsInteger(element, BeamYJustificationParameter, 0);
				// In this branch the vertical shift is -beamH plus the offset parameter, and no
				// fraction is used. For example, beamH = 2 and zOffset = 0.5 give -1.5 along
				// vectorY when the rotation is 0.
				if (zJustification == 3)
				{
					if (yJustification == 0)
					{
						widthFraction = 0.0;
					}
					else if (yJustification == 2)
					{
						widthFraction = 0.5;
					}
					else
					{
						widthFraction = -0.5;
					}
					// This is the (width, height) shift rotated by the angle. With a rotation of
					// 0, offsetX is beamB·widthFraction and offsetY is the vertical term.
					double offsetX = beamB * widthFraction * Math.Cos(rotation) + (-beamH + zOffset) * Math.Sin(rotation);
					double offsetY = (-beamH + zOffset) * Math.Cos(rotation) - beamB * widthFraction * Math.Sin(rotation);
					XYZ shiftedPoint = point + vectorX * offsetX;
					XYZ p = shiftedPoint + vectorY * offsetY;
					return p;
				}
				else
				{
					// heightFraction picks how far down the section the point moves: -0.5 for 1,
					// -1.0 for 0, and 0.0 for any other value. widthFraction follows the same
					// mapping from yJustification in every branch.
					if (zJustification == 1)
					{
						heightFraction = -0.5;
						if (yJustification == 0)
						{
							widthFraction = 0.0;
						}
						else if (yJustification == 2)
						{
							widthFraction = 0.5;
						}
						else
						{
							widthFraction = -0.5;
						}
					}
					else if (zJustification == 0)
					{
						heightFraction = -1.0;
						if (yJustification == 0)
						{
							widthFraction = 0.0;
						}
						else if (yJustification == 2)
						{
							widthFraction = 0.5;
						}
						else
						{
							widthFraction = -0.5;
						}
					}
					else
					{
						heightFraction = 0.0;
						if (yJustification == 0)
						{
							widthFraction = 0.0;
						}
						else if (yJustification == 2)
						{
							widthFraction = 0.5;
						}
						else
						{
							widthFraction = -0.5;
						}
					}
					// For example, beamH = 2, beamB = 1, zJustification 0 (fraction -1) and
					// yJustification 2 (fraction 0.5), with a rotation of 0, give offsetX = 0.5
					// and offsetY = -2. The point moves 0.5 along vectorX and 2 along -vectorY.
					double offsetX = beamB * widthFraction * Math.Cos(rotation) + beamH * heightFraction * Math.Sin(rotation);
					double offsetY = beamH * heightFraction * Math.Cos(rotation) - beamB * widthFraction * Math.Sin(rotation);
					XYZ shiftedPoint = point + vectorX * offsetX;
					XYZ p = shiftedPoint + vectorY * offsetY;
					return p;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" RecalculateBeamPoint(Element element, XYZ point)  ", ex);
			}
			return null;
		}

		public static Dictionary<Element, XYZ> GetLocationPointForGravityCenter(List<Element> elements, ref string logMessage)
		{
			Dictionary<Element, XYZ> result;
			try
			{
				Dictionary<Element, XYZ> centroids = new Dictionary<Element, XYZ>();
				foreach (Element element in elements)
				{
					List<Solid> solids = MyGeometry.GetSolids(element);
					List<Solid> validSolids = new List<Solid>();
					// A null solid list is treated as empty here, but it is checked again below so
					// that it can be logged with its own message.
					foreach (Solid solid in solids ?? new List<Solid>())
					{
						try
						{
							// Only solids with positive area and volume and at least one edge
							// count. A throw while checking a solid drops just that solid.
							if (solid != null && solid.SurfaceArea > 0.0 && solid.Volume > 0.0 && solid.Edges != null)
							{
								if (solid.Edges.Size > 0)
								{
									validSolids.Add(solid);
								}
							}
						}
						catch
						{
						}
					}
					// A centroid is stored only when exactly one valid solid remains. The first
					// entry for an element wins, and later duplicates are skipped.
					if (validSolids != null && validSolids.Count == 1)
					{
						try
						{
							XYZ centroid = validSolids[0].ComputeCentroid();
							if (centroid != null)
							{
								if (!centroids.ContainsKey(element))
								{
									centroids.Add(element, centroid);
								}
							}
							else
							{
								// Log entries are appended as " - " plus a localized message
								// filled with the element id and name, ending with ";\n".
								logMessage = string.Concat(new string[]
								{
									logMessage,
									" - ",
									string.Format(Localization.GetString("messageGravityCenterNotCalculated"), element.Id.IntegerValue.ToString(), element.Name),
									";\n"
								});
							}
							continue;
						}
						catch (Exception ex)
						{
							logMessage = string.Concat(new string[]
							{
								logMessage,
								" - ",
								string.Format(Localization.GetString("messageErrorWhileCalculatingGravityCenter"), element.Id.IntegerValue.ToString(), element.Name, ex.Message),
								";\n"
							});
							continue;
						}
					}
					// When the solid list is null, the without-solids message is logged. Any other
					// count of valid solids, zero included, reaches the solid-count message below.
					if (solids == null)
					{
						logMessage = string.Concat(new string[]
						{
							logMessage,
							" - ",
							string.Format(Localization.GetString("messageElementWithoutSolids"), element.Id.IntegerValue.ToString(), element.Name),
							";\n"
						});
						continue;
					}
					logMessage = string.Concat(new string[]
					{
						logMessage,
						" - ",
						string.Format(Localization.GetString("messageElementSolidCountToBig"), element.Id.IntegerValue.ToString(), element.Name),
						";\n"
					});
				}
				result = centroids;
			}
			catch (Exception ex2)
			{
				// Any other failure shows a message box and returns null instead of a partial
				// dictionary, so this method must run where UI is allowed.
				System.Windows.Forms.MessageBox.Show(ex2.Message, ConfigAppDomain.GetComponentName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				result = null;
			}
			return result;
		}

		public static XYZ GetEndPoint(Curve curve, int index)
		{
			XYZ result;
			try
			{
				// Index 0 is the start point and index 1 the end point. A null curve or a bad
				// index gives null rather than throwing, which the callers above check for.
				result = curve.get_EndPoint(index);
			}
			catch
			{
				result = null;
			}
			return result;
		}
	}
}

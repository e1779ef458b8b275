/*
 * Geometry helpers for Revit elements, written as static methods on a partial class. They pick an
 * end of a curtain wall's location line from the wall's facing, draw area boundary lines, and
 * collect the points where a curve crosses the faces of elements, spatial elements or solids. They
 * also rotate a family instance to line up with a related element and test whether a point
 * projects inside a bound line. Most methods log caught exceptions through DebugUtilities and
 * return null or 0, so callers must check results. Most build on shared helpers of the class such
 * as GetEndPoint, GetLocationCurveCurve, NewLineUnbound and GetPointProjected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common 
{
    public partial class MyGeometry
    {
		/// <summary>
		/// Returns the index of the location-curve end that counts as the wall's left end (0 for
		/// start, 1 for end) and writes that point into leftPoint. If anything throws, it returns 0
		/// and leaves leftPoint as the caller passed it.
		/// </summary>
		public static int GetLeftPointOfLocationLineOfCurtainWallByItsOrientation(Wall wall, ref XYZ leftPoint)
		{
			try
			{
				// cv stays null when the wall has no LocationCurve; any exception that follows is
				// caught below and gives 0.
				Curve cv = null;
				if (wall.Location is LocationCurve)
				{
					cv = (wall.Location as LocationCurve).Curve;
				}
				XYZ middleP = (GetEndPoint(cv, 0) + GetEndPoint(cv, 1)) / 2;
				// Z × Orientation gives (-oy, ox, 0), a horizontal vector along the wall. Example:
				// Orientation (0,1,0) gives (-1,0,0).
				XYZ orientation = XYZ.BasisZ.CrossProduct(wall.Orientation);
				// Direction from the start to the midpoint, which for a straight wall is the
				// direction the curve runs.
				XYZ dirLocation = (middleP - GetEndPoint(cv, 0)).Normalize();
				// Continuing the example, a line from (0,0,0) to (10,0,0) has dirLocation (1,0,0),
				// equal to -orientation, so an unflipped wall gets index 0 and point (0,0,0). A
				// flipped wall reverses the choice.
				if (!wall.Flipped)
				{
					// IsAlmostEqualTo compares within a tolerance, so any direction that is not
					// close to -orientation, including perpendicular ones, takes the else branch.
					if (dirLocation.IsAlmostEqualTo(-orientation))
					{
						leftPoint = GetEndPoint(cv, 0);
						return 0;
					}
					else
					{
						leftPoint = GetEndPoint(cv, 1);
						return 1;
					}
				}
				else
				{
					if (dirLocation.IsAlmostEqualTo(-orientation))
					{
						leftPoint = GetEndPoint(cv, 1);
						return 1;
					}
					else
					{
						leftPoint = GetEndPoint(cv, 0);
						return 0;
					}
				}
			}
			catch
			{
				return 0;
			}
		}

        /// <summary>
        /// Draws oCurve as an area boundary line in oAreaView, on a sketch plane spanned by the X
        /// and Y axes through the curve's start, which is a horizontal plane at that point's
        /// elevation. Like any Revit document change, this needs an open transaction. Failures are
        /// logged and give null.
        /// </summary>
        public static ModelCurve DrawAreaBoundaryCurve(Document doc, Curve oCurve, ViewPlan oAreaView)
        {
            try
            {

				Autodesk.Revit.Creation.Document oAutodeskRevitCreationDocument = doc.Create;
				Autodesk.Revit.Creation.Application fam_create_app = doc.Application.Create;
				// The plane's origin comes from the curve's start point, so the sketch plane sits
				// at the curve's own height.
				Autodesk.Revit.DB.Plane plane = fam_create_app.NewPlane(new XYZ(1, 0, 0), new XYZ(0, 1, 0), GetEndPoint(oCurve, 0));
				Autodesk.Revit.DB.SketchPlane sketchPlane = oAutodeskRevitCreationDocument.NewSketchPlane(plane);
				ModelCurve oModelCurve = oAutodeskRevitCreationDocument.NewAreaBoundaryLine(sketchPlane, oCurve, oAreaView);
				return oModelCurve;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        
		/// <summary>
		/// Takes the location curves of both elements and hands them to the curve overload. Any
		/// exception is logged and gives null.
		/// </summary>
		public static XYZ GetCurvesIntersectionPoint(Element element1, Element element2)
		{
			try
			{
				Curve curveElement1 = GetLocationCurveCurve(element1);
				Curve curveElement2 = GetLocationCurveCurve(element2);
				XYZ point = GetCurvesIntersectionPoint(curveElement1, curveElement2);
				return point;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
			return null;
		}
		/// <summary>
		/// Equivalent round diameter of a w × h rectangle, 1.3·(w·h)^0.625/(w+h)^0.25, in the units
		/// of the inputs. Example: w=2, h=1 gives 1.3·1.5422/1.3161 ≈ 1.523. If the formula throws,
		/// the larger side is returned instead.
		/// </summary>
		public static double GetEquivalentDiameterRec(double w, double h)
		{
			double result = 0;
			try
			{
				result = 1.3 * (Math.Pow(w * h, 0.625) / Math.Pow(w + h, 0.25));
			}
			catch
			{
				if (w > h)
				{
					return w;
				}
				return h;
			}
			return result;
		}
		public static XYZ GetBoundingBoxMidPoint(Element element)
		{
			try
			{
				// Passing null as the view asks for the element's model bounding box rather than
				// one for a particular view.
				BoundingBoxXYZ boundingbox = element.get_BoundingBox(null);

				XYZ point = GetBoundingBoxMidPoint(boundingbox);
				return point;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("  GetBoundingBoxMidPoint(Element element) ", ex);
			}
			return null;
		}
		/// <summary>
		/// Midpoint as the average of the two endpoints. A null line or any exception gives null.
		/// </summary>
		public static XYZ GetPointLineMiddle(Line line)
		{
			try
			{
				if (line == null) return null;

				XYZ pS = GetEndPoint(line, 0);
				XYZ pE = GetEndPoint(line, 1);

				XYZ mP = (pE + pS) / 2;

				return mP;
			}
			catch (Exception)
			{
			}


			return null;
		}

		/// <summary>
		/// Collects every point where oCurve crosses a face of the element's solids. It searches
		/// solids at the top level and solids directly inside geometry instances, but not instances
		/// nested deeper. oFaces is appended to, not cleared (it is created only when null), and
		/// gets one entry per point, so points[i] came from oFaces[i] among the entries added by
		/// this call. A face hit twice appears twice. Exceptions are not caught.
		/// </summary>
		public static List<XYZ> GetIntersections(Curve oCurve, Element oElement, ref List<Face> oFaces)
		{
			List<XYZ> points = new List<XYZ>();

			if (oFaces == null) oFaces = new List<Face>();


			// ComputeReferences makes the returned faces carry references, and Fine detail level
			// asks for the most detailed geometry.
			Autodesk.Revit.DB.Options oGeometryOptions = oElement.Document.Application.Create.NewGeometryOptions();

			oGeometryOptions.ComputeReferences = true;
			oGeometryOptions.DetailLevel = ViewDetailLevel.Fine;


			GeometryElement oGeometryElement = oElement.get_Geometry(oGeometryOptions);

			if (oGeometryElement != null && oGeometryElement != null)
			{
				foreach (GeometryObject oGO in oGeometryElement)
				{
					if (oGO != null && oGO is Autodesk.Revit.DB.Solid)
					{
						Autodesk.Revit.DB.Solid oSOLID = oGO as Autodesk.Revit.DB.Solid;
						if (oSOLID != null && oSOLID.Faces != null)
						{
							FaceArrayIterator oFaceIterator = oSOLID.Faces.ForwardIterator();
							while (oFaceIterator.MoveNext())
							{
								if (oFaceIterator.Current is Autodesk.Revit.DB.Face)
								{
									Autodesk.Revit.DB.Face oFACE = (Autodesk.Revit.DB.Face)oFaceIterator.Current;

									IntersectionResultArray oResultArray = null;

									SetComparisonResult result = oFACE.Intersect(oCurve, out oResultArray);

									// Only Overlap results are read. Any other comparison result
									// adds nothing for that face.
									if (result == SetComparisonResult.Overlap)
									{
										System.Collections.IEnumerator oEnumerator = oResultArray.GetEnumerator();

										while (oEnumerator.MoveNext())
										{
											if (oEnumerator.Current is IntersectionResult)
											{
												IntersectionResult oItem = (IntersectionResult)oEnumerator.Current;

												if (oItem.XYZPoint != null)
												{
													XYZ intersection = oItem.XYZPoint;

													points.Add(intersection);
													oFaces.Add(oFACE);
												}
											}
										}
									}
								}
							}
						}
					}


					// GetInstanceGeometry returns the instance's symbol geometry already placed in
					// model coordinates, so these points are comparable with the ones from
					// top-level solids.
					if (oGO != null && oGO is GeometryInstance)
					{
						GeometryInstance oGI = oGO as GeometryInstance;

						GeometryElement oGE = oGI.GetInstanceGeometry();

						if (oGE != null)
						{
							foreach (GeometryObject oGOOO in oGE)
							{
								if (oGOOO != null && oGOOO is Autodesk.Revit.DB.Solid)
								{
									Autodesk.Revit.DB.Solid oSOLID = oGOOO as Autodesk.Revit.DB.Solid;
									if (oSOLID != null && oSOLID.Faces != null)
									{
										FaceArrayIterator oFaceIterator = oSOLID.Faces.ForwardIterator();
										while (oFaceIterator.MoveNext())
										{
											if (oFaceIterator.Current is Autodesk.Revit.DB.Face)
											{
												Autodesk.Revit.DB.Face oFACE = (Autodesk.Revit.DB.Face)oFaceIterator.Current;

												IntersectionResultArray oResultArray = null;

												SetComparisonResult result = oFACE.Intersect(oCurve, out oResultArray);

												if (result == SetComparisonResult.Overlap)
												{
													System.Collections.IEnumerator oEnumerator = oResultArray.GetEnumerator();

													while (oEnumerator.MoveNext())
													{
														if (oEnumerator.Current is IntersectionResult)
														{
															IntersectionResult oItem = (IntersectionResult)oEnumerator.Current;

															if (oItem.XYZPoint != null)
															{
																XYZ intersection = oItem.XYZPoint;

																points.Add(intersection);
																oFaces.Add(oFACE);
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

			return points;
		}

		/// <summary>
		/// Turns familyInstance about a vertical-style axis through its location point so that its
		/// main connector direction, or else its facing orientation, lines up with the horizontal
		/// direction of relatedElement's location line. Nothing happens when that location curve is
		/// not a Line. Errors are logged, and the rotation step fails quietly.
		/// </summary>
		public static void RotateFamilyInstanceAlongConnectors(
			ExternalCommandData commandData, Element relatedElement, FamilyInstance familyInstance)
		{
			try
			{
				Autodesk.Revit.DB.Line relatedElementLine = GetLocationCurveCurve(relatedElement) as Autodesk.Revit.DB.Line;

				if (relatedElementLine != null)
				{
					XYZ familyInstancePoint = GetLocationPointPoint(familyInstance);
					Line horizontalRelatedElementLine = GetHorizontalLineFromStartPoint(commandData, relatedElementLine);
					XYZ relevantDirection = GetVectorOfCurve(horizontalRelatedElementLine);
					// familyCrossProduct is the normal of the plane in which the angle is
					// measured, and its negation is the rotation axis.
					XYZ familyCrossProduct = GetFamilyInstanceCrossProduct(familyInstance);


					double angle = 0;
					bool flagClax = false;
					try
					{
						List<List<Connector>> connectorsCollinear = MEPSystemUtilities.GetConnectorsCollinear(familyInstance);

						// Orders the collinear connector groups by size, largest first. OrderBy is
						// stable, so equal-sized groups keep their original order. FirstOrDefault
						// then gives null when there are no groups.
						var q = from item in connectorsCollinear
						        select new { item, item.Count } into y
						        orderby y.Count descending
						        select y.item into conn
						        select conn;


						var conns = q.FirstOrDefault();


						if (conns != null && conns.Count > 0)
						{
							flagClax = true;
							// AngleOnPlaneTo measures counterclockwise about familyCrossProduct,
							// from the target direction to the first connector's Z axis.
							angle = relevantDirection.AngleOnPlaneTo(conns[0].CoordinateSystem.BasisZ, familyCrossProduct);
						}
					}
					catch
					{

					}
					// Fallback when no connector group was found or the connector lookup threw:
					// the instance's facing orientation is measured instead.
					if (!flagClax)
					{
						angle = relevantDirection.AngleOnPlaneTo(familyInstance.FacingOrientation, familyCrossProduct);
					}
					try
					{
						// Angles of 0.001 rad (about 0.057°) or less are treated as already
						// aligned, and no rotation happens.
						if (Math.Abs(angle) > 0.001)
						{
							// The axis points along -familyCrossProduct. Rotating by the measured
							// angle about that reversed normal turns the connector or facing
							// direction back onto relevantDirection.
							Line axis = NewLineUnbound(
								commandData.Application.Application.Create,
								familyInstancePoint, familyCrossProduct * -1);

							ElementTransformUtilities.RotateElement(
								commandData.Application.ActiveUIDocument.Document,
								familyInstance.Id,
								axis,
								angle,
								true);
						}
					}
					catch
					{

					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("  RotateFamilyInstanceAlongConnectors  ", ex);
			}
		}
		/// <summary>
		/// Returns true when the point's projection onto boundLine is as close to the point as its
		/// projection onto the infinite line through the same start and direction, within 1e-6. An
		/// unbound input line gives false, as does a null from either projection.
		/// </summary>
		public static bool IsPointInBoundLimits(Autodesk.Revit.ApplicationServices.Application application,
			XYZ point,
			Autodesk.Revit.DB.Line boundLine)
		{
			if ((boundLine.IsBound == false))
			{
				return false;
			}

			XYZ lineDirection = (GetEndPoint(boundLine, 1) - GetEndPoint(boundLine, 0)).Normalize();
			Line unboundLine = NewLineUnbound(application.Create, GetEndPoint(boundLine, 0), lineDirection);

			XYZ boundProjectedPoint = GetPointProjected(boundLine, point);

			if ((boundProjectedPoint != null))
			{
				XYZ unboundProjectedPoint = GetPointProjected(unboundLine, point);

				if ((unboundProjectedPoint != null))
				{
					double boundPointsDistance = boundProjectedPoint.DistanceTo(point);
					double unboundPointsDistance = unboundProjectedPoint.DistanceTo(point);
					// Example: both distances 3 give t = 1e-6 > 0, so true. A bound distance of 5
					// against an unbound distance of 3 gives t ≈ -2, so false.
					double t = unboundPointsDistance - boundPointsDistance + 0.000001;

					if ((t > 0))
					{
						return true;
					}
				}
			}

			return false;
		}
		/// <summary>
		/// The cast throws for anything that is not a FamilyInstance. That exception is logged and
		/// the method returns null.
		/// </summary>
		public static XYZ GetFacingOrientation(Element element)
		{
			try
			{
				return ((FamilyInstance) element).FacingOrientation;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" XYZ GetFacingOrientation(Element element)  ", ex);
			}
			return null;
		}
		/// <summary>
		/// Same pattern as GetFacingOrientation: non-FamilyInstance elements are logged and give
		/// null.
		/// </summary>
		public static XYZ GetHandOrientation(Element element)
		{
			try
			{
				return ((FamilyInstance) element).HandOrientation;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" XYZ GetHandOrientation(Element element)  ", ex);
			}
			return null;
		}
		/// <summary>
		/// Intersects oCurve with the faces returned by GetClosedShellFaces for the spatial
		/// element. oFaces is always replaced with a new list, filled in step with the points. A
		/// failing face or result is skipped so the rest are still checked. An outer failure
		/// returns null and leaves oFaces as an empty list.
		/// </summary>
		public static List<XYZ> FindIntersectionsMethod4SpatialElement
			(Curve oCurve,
			 SpatialElement oElement, ref List<Face> oFaces)
		{
			try
			{
				oFaces = new List<Face>();
				List<XYZ> points = new List<XYZ>();

				List<Face> selectFaces = oElement.GetClosedShellFaces();
				foreach (Face oFACE in selectFaces)
				{
					try
					{

						IntersectionResultArray oResultArray = null;

						SetComparisonResult result
							= oFACE.Intersect(oCurve, out oResultArray);

						if (result == SetComparisonResult.Overlap)
						{
							System.Collections.IEnumerator oEnumerator = oResultArray.GetEnumerator();

							while (oEnumerator.MoveNext())
							{
								try
								{

									if (oEnumerator.Current is IntersectionResult)
									{
										IntersectionResult oItem = (IntersectionResult)oEnumerator.Current;

										if (oItem.XYZPoint != null)
										{
											XYZ intersection = oItem.XYZPoint;

											points.Add(intersection);
											oFaces.Add(oFACE);
										}
									}

								}
								catch
								{

								}

							}
						}

					}
					catch
					{

					}
				}

				return points;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
			return null;
		}
		/// <summary>
		/// Same search as GetIntersections, with two differences: oFaces is reset to a new list
		/// first, and the geometry options come from the supplied application. Exceptions propagate
		/// to the caller.
		/// </summary>
		public static List<XYZ> FindIntersectionsMethod
			(Curve oCurve,
			 Element oElement, ref List<Face> oFaces, Autodesk.Revit.ApplicationServices.Application application)
		{
			List<XYZ> points = new List<XYZ>();
			oFaces = new List<Face>();
			Autodesk.Revit.DB.Options oGeometryOptions = application.Create.NewGeometryOptions();
			oGeometryOptions.ComputeReferences = true;
			oGeometryOptions.DetailLevel = ViewDetailLevel.Fine;
			GeometryElement oGeometryElement = oElement.get_Geometry(oGeometryOptions);
			if (oGeometryElement != null && oGeometryElement != null)
			{
				foreach (GeometryObject oGO in oGeometryElement)
				{
					if (oGO != null && oGO is Autodesk.Revit.DB.Solid)
					{
						Autodesk.Revit.DB.Solid oSOLID = oGO as Autodesk.Revit.DB.Solid;
						if (oSOLID != null && oSOLID.Faces != null)
						{
							FaceArrayIterator oFaceIterator = oSOLID.Faces.ForwardIterator();
							while (oFaceIterator.MoveNext())
							{
								if (oFaceIterator.Current is Autodesk.Revit.DB.Face)
								{
									Autodesk.Revit.DB.Face oFACE = (Autodesk.Revit.DB.Face)oFaceIterator.Current;

									IntersectionResultArray oResultArray = null;

									SetComparisonResult result = oFACE.Intersect(oCurve, out oResultArray);

									if (result == SetComparisonResult.Overlap)
									{
										System.Collections.IEnumerator oEnumerator = oResultArray.GetEnumerator();

										while (oEnumerator.MoveNext())
										{
											if (oEnumerator.Current is IntersectionResult)
											{
												IntersectionResult oItem = (IntersectionResult)oEnumerator.Current;

												if (oItem.XYZPoint != null)
												{
													XYZ intersection = oItem.XYZPoint;

													points.Add(intersection);
													oFaces.Add(oFACE);
												}
											}
										}
									}
								}
							}
						}
					}

					 
					if (oGO != null && oGO is GeometryInstance)
					{
						GeometryInstance oGI = oGO as GeometryInstance;

						GeometryElement oGE = oGI.GetInstanceGeometry();

						if (oGE != null)
						{
							foreach (GeometryObject oGOOO in oGE)
							{
								if (oGOOO != null && oGOOO is Autodesk.Revit.DB.Solid)
								{
									Autodesk.Revit.DB.Solid oSOLID = oGOOO as Autodesk.Revit.DB.Solid;
									if (oSOLID != null && oSOLID.Faces != null)
									{
										FaceArrayIterator oFaceIterator = oSOLID.Faces.ForwardIterator();
										while (oFaceIterator.MoveNext())
										{
											if (oFaceIterator.Current is Autodesk.Revit.DB.Face)
											{
												Autodesk.Revit.DB.Face oFACE = (Autodesk.Revit.DB.Face)oFaceIterator.Current;

												IntersectionResultArray oResultArray = null;

												SetComparisonResult result = oFACE.Intersect(oCurve, out oResultArray);

												if (result == SetComparisonResult.Overlap)
												{
													System.Collections.IEnumerator oEnumerator = oResultArray.GetEnumerator();

													while (oEnumerator.MoveNext())
													{
														if (oEnumerator.Current is IntersectionResult)
														{
															IntersectionResult oItem = (IntersectionResult)oEnumerator.Current;

															if (oItem.XYZPoint != null)
															{
																XYZ intersection = oItem.XYZPoint;

																points.Add(intersection);
																oFaces.Add(oFACE);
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

			return points;
		}
		/// <summary>
		/// Intersects oCurve with every face of one solid. A null solid, or one without faces,
		/// gives an empty list. oFaces is reset and kept parallel to the returned points.
		/// </summary>
		public static List<XYZ> FindIntersectionsMethod(
			 Autodesk.Revit.DB.Curve oCurve,
			 Autodesk.Revit.DB.Solid oSolid, ref List<Face> oFaces,
			Autodesk.Revit.ApplicationServices.Application application)
		{
			List<XYZ> points = new List<XYZ>();
			oFaces = new List<Face>();
			Autodesk.Revit.DB.Options oGeometryOptions = application.Create.NewGeometryOptions();
			oGeometryOptions.ComputeReferences = true;
			oGeometryOptions.DetailLevel = ViewDetailLevel.Fine;
			if (oSolid != null && oSolid.Faces != null)
			{
				FaceArrayIterator oFaceIterator = oSolid.Faces.ForwardIterator();
				while (oFaceIterator.MoveNext())
				{
					if (oFaceIterator.Current is Autodesk.Revit.DB.Face)
					{
						Autodesk.Revit.DB.Face oFACE = (Autodesk.Revit.DB.Face)oFaceIterator.Current;

						IntersectionResultArray oResultArray = null;

						SetComparisonResult result = oFACE.Intersect(oCurve, out oResultArray);

						if (result == SetComparisonResult.Overlap)
						{
							System.Collections.IEnumerator oEnumerator = oResultArray.GetEnumerator();

							while (oEnumerator.MoveNext())
							{
								if (oEnumerator.Current is IntersectionResult)
								{
									IntersectionResult oItem = (IntersectionResult)oEnumerator.Current;

									if (oItem.XYZPoint != null)
									{
										XYZ intersection = oItem.XYZPoint;

										points.Add(intersection);
										oFaces.Add(oFACE);
									}
								}
							}
						}
					}
				}
			}
			return points;
		}
		/// <summary>
		/// Returns a new bound line with the same endpoints as the element's straight location
		/// line, shifted up by h. With h at 0 the copy matches the original. It gives null when
		/// there is no location, the location is not curve-based, the curve is not a Line, or
		/// anything throws.
		/// </summary>
		public static Autodesk.Revit.DB.Line GetLocationCurveLine(Autodesk.Revit.ApplicationServices.Application oApplication, Element oBeam)
		{
			try
			{
				if (oBeam.Location == null)
				{
					return null;
				}
				Location oLocationCurve = oBeam.Location;
				if (!(oLocationCurve is LocationCurve))
				{
					return null;
				}
				LocationCurve oCurve = oLocationCurve as LocationCurve;
				if (!(oCurve.Curve is Autodesk.Revit.DB.Line))
				{
					return null;
				}
				Autodesk.Revit.DB.Line oLine = oCurve.Curve as Autodesk.Revit.DB.Line;
				XYZ pS = GetEndPoint(oLine, 0);
				XYZ pE = GetEndPoint(oLine, 1);
				double h = 0;
				Autodesk.Revit.DB.Line oReturnLine = NewLineBound(oApplication.Create,
				new XYZ(pS.X, pS.Y, pS.Z + h),
				new XYZ(pE.X, pE.Y, pE.Z + h));
				return oReturnLine;
			}
			catch (Exception)
			{

			}
			return null;

		}
		/// <summary>
		/// Writes the comparison result into oSetComparisonResult and returns the first
		/// intersection point that is not null. It gives null when the result array is null or
		/// holds no point.
		/// </summary>
		public static XYZ GetLinesIntersectionPoint(Line oLine1, Line oLine2, ref SetComparisonResult oSetComparisonResult)
		{
			IntersectionResultArray oIRA = null;
			XYZ ccc = null;
			oSetComparisonResult = oLine1.Intersect(oLine2, out oIRA);
			if (oIRA != null)
			{
				foreach (IntersectionResult oIR in oIRA)
				{
					if (oIR.XYZPoint != null)
					{
						return oIR.XYZPoint;
					}
				}
			}
			return ccc;
		}
		/// <summary>
		/// Returns the transform of the first geometry instance at the top level of the element's
		/// geometry. It gives null when there is none, and exceptions propagate.
		/// </summary>
		public static Autodesk.Revit.DB.Transform GetInstanceTransform(Element oElement)
		{
			Options oGeometryOptions = oElement.Document.Application.Create.NewGeometryOptions();
			oGeometryOptions.ComputeReferences = true;
			oGeometryOptions.DetailLevel = ViewDetailLevel.Fine;

			GeometryElement oGeometryElement = oElement.get_Geometry(oGeometryOptions);

			if (oGeometryElement != null && oGeometryElement != null)
			{
				foreach (GeometryObject oGO in oGeometryElement)
				{
					if (oGO != null && oGO is GeometryInstance)
					{
						GeometryInstance oGI = oGO as GeometryInstance;

						if (oGI != null && oGI.Transform != null)
						{
							return oGI.Transform;
						}
					}
				}
			}

			return null;
		}
    }

}

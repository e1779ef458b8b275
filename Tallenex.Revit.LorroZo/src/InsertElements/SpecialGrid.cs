/*
 * Builds floors and places grid-like family instances inside Revit rooms and spaces. CreateFloors
 * makes a floor from a spatial element's boundary, first trying to merge consecutive collinear
 * straight segments into single edges. GetCeilingOrDefault finds an insertion height. It uses the
 * lower point where a vertical line through the element's centre hits a ceiling matched to it, and
 * otherwise a default offset that GetElevationInSpace turns into a height clamped to the element.
 * PlaceOnCoords walks a grid of points and passes each one to an insertion manager according to
 * the family's hosting behaviour. The lookup and parameter helpers find the grid family type and
 * initialise its counts.
 */
namespace Tallenex.Revit.LorroZo.InsertElements {
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.Architecture;
	using Autodesk.Revit.DB.Mechanical;

	using Tallenex.Revit.LorroZo.Calculate.Polygons;
	using Tallenex.Revit.LorroZo.Common;
	using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid;
	using Tallenex.Revit.LorroZo.Selection;
	using Tallenex.Revit.LorroZo.Utilities;

	public class SpecialGrid {
		/// <summary>
		/// Default insertion offsets used by GetCeilingOrDefault when no ceiling is hit. The metric
		/// value is used only when the document's display unit system is metric, and
		/// GetElevationInSpace measures either one up from the element's base.
		/// </summary>
		public static double gridInsertOffsetMETRIC = 8.202099737525;
		public static double gridInsertOffsetIMPERIAL = 9;

		/// <summary>
		/// These parameter names are looked up by string on the grid family instance, so they must
		/// match the family's parameter names exactly for InitalizeGrid and the count setters to
		/// find them.
		/// </summary>
		public static string GridWidthParameter = "Width";
		public static string GridLengthParameter = "Length";
		public static string GridOffsetParameter = "Offset";
		public static string GridPredefinedNumberParameter = "Use Predefined Number";
		public static string GridXCountName = "Number X";
		public static string GridYCountName = "Number Y";

		/// <summary>
		/// Returns the new floor, or null if any step throws, because the whole body sits in a
		/// catch that discards the exception.
		/// </summary>
		public static Floor CreateFloors(SpatialElement spatialElement, double elevation) {
			Floor floor = null;

			try {
				CurveArray curveArray = PolygonXYZManager.GetBoundryCurveArray(spatialElement);

				CurveArray rectangularCurveArr = new CurveArray();
				// The boolean result is not used here; the joined curves replace the boundary
				// whenever there are at least four of them, so a joined L-shape with six edges is
				// also used.
				IsCurveArrayRectangleAndJoinSegments(ref curveArray, spatialElement.Document, out rectangularCurveArr);

				if (rectangularCurveArr != null && rectangularCurveArr.Size >= 4) {
					curveArray = rectangularCurveArr;
				}

				Level level = ElementInfoCS.GetLevel(spatialElement);
				FilteredElementCollector elementCollector = new FilteredElementCollector(spatialElement.Document);
				// Takes the first non-foundation floor type in collector order; First throws when
				// there is none, and the outer catch turns that into a null return.
				FloorType gf = elementCollector
				               .OfClass(typeof (FloorType))
				               .Cast<FloorType>()
				               .First(x => !x.IsFoundationSlab);

				floor = spatialElement.Document.Create.NewFloor(curveArray, gf, level, false);

				// The value read from one built-in parameter is written, plus elevation, into
				// another, so the requested elevation is added to that value rather than replacing
				// it.
				double tmp = floor.get_Parameter((BuiltInParameter)(-1001900)).AsDouble();
				floor.get_Parameter((BuiltInParameter)(-1001951)).Set(tmp + elevation);

				floor.get_Parameter((BuiltInParameter)(-1001007)).Set(0);
			} catch {}

			return floor;
		}

		/// <summary>
		/// Merges consecutive straight lines that meet end to start and point the same way,
		/// appending the merged edges to rectangularCurveArr. Returns true only when exactly four
		/// edges result; an exception yields false, keeping whatever was appended so far.
		/// </summary>
		private static bool IsCurveArrayRectangleAndJoinSegments(ref CurveArray posssibleCurveArray, Document doc, out CurveArray rectangularCurveArr) {
			rectangularCurveArr = new CurveArray();

			try {
				// A null array or fewer than three curves leaves the output empty.
				if (posssibleCurveArray != null && posssibleCurveArray.Size > 2) {
					//Reset
					List<Line> listLines = new List<Line>();

					foreach (Autodesk.Revit.DB.Curve curve in posssibleCurveArray) {
						if (curve != null) {
							Line line = null;
							try {
								// The cast throws for arcs and other non-line curves; these are
								// skipped, which then makes the count check below fail.
								line = (Line)curve;
							} catch {}

							if (line != null) {
								listLines.Add(line);
							}
						}
					}

					// With fewer than four straight lines, or with any non-line curve, nothing is
					// appended, so the output stays empty and the caller keeps the original boundary.
					if (listLines.Count >= 4 && listLines.Count == posssibleCurveArray.Size) {
						// Each group returned by GetLinesContinuos is walked in order and merged
						// on its own, so a merge never joins curves from two groups.
						MyGeometry.ProceedLinesData proceedLinesData = new MyGeometry.ProceedLinesData(doc.Application, listLines);
						List<List<Autodesk.Revit.DB.Curve>> listCurves = proceedLinesData.GetLinesContinuos();

						foreach (List<Autodesk.Revit.DB.Curve> continousCurves in listCurves) {
							Autodesk.Revit.DB.Curve previousCurve = null;

							foreach (Autodesk.Revit.DB.Curve curve in continousCurves) {
								if (previousCurve == null) {
									// First element
									previousCurve = curve;
								} else {
									// Next elements
									if (MyGeometry.GetEndPoint(previousCurve, 1).IsAlmostEqualTo(
											MyGeometry.GetEndPoint(curve, 0))) {
										// Both a shared endpoint and equal direction vectors are
										// needed to merge. For example, (0,0)-(1,0) followed by
										// (1,0)-(2,0) becomes (0,0)-(2,0), while a following
										// (1,0)-(1,1) turns a corner and starts a new edge.
										XYZ endVectorToStart = curve.GetVectorOfCurve();
										XYZ endVectorToEnd = previousCurve.GetVectorOfCurve();

										if (endVectorToStart != null && endVectorToEnd != null && endVectorToStart.IsAlmostEqualTo(endVectorToEnd)) {
											// The joined line runs from the current run's start to
											// this curve's end and becomes the run, so several
											// collinear pieces in a row collapse into one edge.
											Line joinLine = MyGeometry.NewLine(doc.Application.Create,
											                        MyGeometry.GetEndPoint(previousCurve, 0),
											                        MyGeometry.GetEndPoint(curve, 1),
											                        true);
											previousCurve = joinLine;
										} else {
											// A change of direction closes the run; it is
											// appended, and this curve starts the next run.
											rectangularCurveArr.Append(previousCurve);
											previousCurve = curve;
										}
									} else {
										// A gap between the endpoints also closes the run.
										rectangularCurveArr.Append(previousCurve);
										previousCurve = curve;
									}
								}
							}

							// Appends the last open run of each group. The run is never compared
							// with the group's first curve, so a straight edge split at the
							// group's starting point stays as two curves.
							if (previousCurve != null) {
								rectangularCurveArr.Append(previousCurve);
							}
						}
					}
				}

				// A rectangle whose sides were split into collinear pieces merges back to four
				// edges and gives true; an L-shape gives six edges and false.
				if (rectangularCurveArr.Size == 4) {
					return true;
				}
			} catch { }

			return false;
		}

		/// <summary>
		/// Only the Z of the result matters. On a ceiling hit the actual intersection point is
		/// returned; on the fallback path X and Y stay zero.
		/// </summary>
		public static XYZ GetCeilingOrDefault(Autodesk.Revit.DB.Document doc, SpatialElement spatialElements) {
			// A ceiling counts as inside the element only when GetAllElementsInSpatialElements
			// finds that the Space the ceiling reports is this element; only the first match is
			// tested.
			List<Element> ceilings = GetAllElementsInSpatialElements(new List<Autodesk.Revit.DB.SpatialElement>
			                                                         {
			                                                         	spatialElements
			                                                         }, new List <int> {(int) BuiltInCategory.OST_Ceilings});

			if (ceilings.Count > 0) {
				Element ceiling = ceilings[0];

				List<Face> faces = null;

				// The test line is vertical and unbounded through the bounding-box midpoint. With
				// two hits the lower one wins, for example Z 9.2 rather than 9.5.
				XYZ poinIntersection = spatialElements.get_BoundingBox(null).GetBoundingBoxMidPoint();
				Line line = MyGeometry.NewLineUnbound(doc.Application.Create, poinIntersection, XYZ.BasisZ);

				List<XYZ> pointIterseccions = line.FindIntersectionsMethod(ceiling, ref faces, doc.Application);

				// Any other number of hits, including zero or one, falls through to the default
				// height.
				if (pointIterseccions.Count == 2) {
					XYZ pointResult = pointIterseccions[0];
					if (pointIterseccions[1].Z < pointIterseccions[0].Z) {
						pointResult = pointIterseccions[1];
					}

					return pointResult;
				}
			}

			// Starts from the imperial offset and switches to the metric one only when the unit
			// system reads as metric; a failure while reading it keeps the imperial value.
			XYZ result = new XYZ(0, 0, gridInsertOffsetIMPERIAL);
			try {
				if (doc.DisplayUnitSystem == DisplayUnit.METRIC) {
					result = new XYZ(0, 0, gridInsertOffsetMETRIC);
				}
			} catch {}

			try {
				// Turns the offset into an absolute height inside the element; if that throws, the
				// bare offset is returned.
				result = SpecialGrid.GetElevationInSpace(spatialElements, result);
			} catch {}

			return result;
		}

		/// <summary>
		/// Return insert elevation inside SpatialElement
		/// </summary>
		/// <param name="spatialElements"></param>
		/// <param name="defaultResult">defauls result point
		/// Y and X always stay zero
		/// Z value is reloativ to bounding box of Spatial element
		/// </param>
		/// <returns>Reletive center point to different spatialElements</returns>
		public static XYZ GetElevationInSpace(SpatialElement spatialElements, XYZ defaultResult) {
			// A null element or a missing bounding box returns defaultResult unchanged.
			if (spatialElements != null) {
				// Test if SpatialElement is room, if is room use its height
				BoundingBoxXYZ bounding = spatialElements.get_BoundingBox(null);
				if (bounding != null) {
					bool insertOffset = true;
					// For a room with a positive bounded height, the offset is measured from the
					// location point and capped at that point's Z plus the height. For example,
					// location Z 0, height 8 and offset 9 give RoundTruncate(8), while offset 6
					// gives 6.
					if (spatialElements is Room) {
						Room room = spatialElements as Room;
						double roomHeigthBase = RoomUtilities.CalculateRoomHeigth(room);

						double roomHeigth = 0;

						double tmp = room.GetBoundedSpatialElementHeight();
						roomHeigth = tmp;
						XYZ locationPointRoom = room.GetLocationPointPoint();
						if (roomHeigth != -1 && roomHeigth > 0) {
							if (locationPointRoom.Z + defaultResult.Z > locationPointRoom.Z + roomHeigth) {
								defaultResult = new XYZ(0, 0, DoubleUtilities.RoundTruncate(locationPointRoom.Z + roomHeigth));
							} else {
								defaultResult = new XYZ(0, 0, locationPointRoom.Z + defaultResult.Z);
							}

							insertOffset = false;
						}
					}

					// Spaces, other spatial elements and rooms without a positive height measure
					// from the bounding-box bottom, capped at its top. With Min.Z 10, Max.Z 18 and
					// offset 9 the result is RoundTruncate(18); with offset 5 it is 15.
					if (insertOffset) {
						// Calcilate offset from level
						if (bounding.Min.Z + defaultResult.Z > bounding.Max.Z) {
							defaultResult = new XYZ(0, 0, DoubleUtilities.RoundTruncate(bounding.Max.Z));
						} else {
							defaultResult = new XYZ(0, 0, bounding.Min.Z + defaultResult.Z);
						}
					}
				}
			}

			return defaultResult;
		}

		/// <summary>
		/// Inserts elements for each non-null entry of coords through insertManager and returns
		/// everything the manager added. Grid indices are passed one-based, so coords[0,0] is
		/// reported as position (1,1).
		/// </summary>
		public static List<InsertedElement> PlaceOnCoords(VirtualGrid.IElementInsertion insertManager, Document doc, XYZ[,] coords, FamilySymbol fs, SpatialElement spatialElement, Level l = null) {
			List<InsertedElement> result = new List<InsertedElement>();

			Outline outline = null;
			// When the element's bounding box is available, it bounds floor, ceiling and roof
			// placement and sets the ceiling search height for face-based families.
			if (spatialElement != null) {
				BoundingBoxXYZ bounding = spatialElement.get_BoundingBox(null);
				if (bounding != null) {
					outline = bounding.GetOutline();
				}
			}

			FamilyHostingBehavior hostBehavior = fs.GetFamilyHostingBehavior();

			for (int x = 0; x < coords.GetLength(0); x++) {
				for (int y = 0; y < coords.GetLength(1); y++) {
					if (coords[x, y] != null) {
						// Hosted cases receive this point, one unit below the grid point, together
						// with the grid point itself; the unhosted case resets to the grid point.
						XYZ insertPoint = new XYZ(coords[x, y].X, coords[x, y].Y, coords[x, y].Z-1);

						if (insertPoint != null) {
							// The host-specific calls add the elements they create to this list,
							// and the list is appended to the result after the switch.
							List<InsertedElement> addelements = new List<InsertedElement>();
							bool elementInserted = true;
							
							// Hosting behaviours without a case add nothing for the point.
							switch (hostBehavior) {
								case FamilyHostingBehavior.None:
									Level levelHost = null;
									if (spatialElement != null) {
										levelHost = spatialElement.GetLevel();
									}
									insertPoint = new XYZ(coords[x, y].X, coords[x, y].Y, coords[x, y].Z);
									InsertedElement addelement = insertManager.AddNoneSingle(doc, insertPoint, fs, x + 1, y + 1,levelHost);
									if (addelement != null) {
										addelements.Add(addelement);
									}
									break;
								case FamilyHostingBehavior.Wall:
									// Wall-hosted families are placed only in wall mode, on the
									// manager's Host cast to Wall; otherwise nothing is added for
									// the point.
									if (insertManager.WallBased) {
										insertManager.AddWallSingle(doc, fs, addelements, elementInserted, doc, coords[x, y], insertPoint, x + 1, y + 1, insertManager.Host as Wall, spatialElement.GetBoundingBoxMidPoint(), l, null);
									}

									break;
								case FamilyHostingBehavior.Floor:
									insertManager.AddFloorSingle(doc, fs, addelements, elementInserted, doc, coords[x, y], insertPoint, x + 1, y + 1, l, outline);
									break;
								case FamilyHostingBehavior.Ceiling:
									insertManager.AddCeilingSingle(doc, fs, addelements, elementInserted, doc, coords[x, y], insertPoint, x + 1, y + 1, l, outline);
									break;
								case FamilyHostingBehavior.Roof:
									insertManager.AddRoofSingle(doc, fs, addelements, elementInserted, doc, coords[x, y], insertPoint, x + 1, y + 1, l, outline);
									break;
								case FamilyHostingBehavior.Face:
									// Outside wall mode, the ceiling collector is built from the
									// lowered point with a height reaching one unit above the
									// element's top, or 2 without a bounding box. For example, top
									// 12 and a lowered Z of 8 give 5.
									if (!insertManager.WallBased) {
										double height = 2;
										if (outline != null) {
											height = outline.MaximumPoint.Z - insertPoint.Z;
											height = height + 1;
										}

										FilteredElementCollector collector = doc.GetFilteredElementCollectorByPoint(insertPoint, height);
										collector = collector.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();

										insertManager.AddFaceSingle(doc, fs, addelements, elementInserted, doc, coords[x, y], insertPoint, x + 1, y + 1, l, collector);
									} else {
										// Can be inserted only on wall!
										XYZ centerSpecial = spatialElement.GetBoundingBoxMidPoint();
										insertManager.AddWallSingle(doc, fs, addelements, elementInserted, doc, coords[x, y], insertPoint, x + 1, y + 1, insertManager.Host as Wall, centerSpecial, l, null);
									}

									break;
							}

							result.AddRange(addelements);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Return all elements by category in spatialElement
		/// </summary>
		/// <param name="spatialElements">Spatial elements as CHILDREN will not work</param>
		/// <param name="categoryIds">Element category to be searched in spatialElement</param>
		/// <returns></returns>
		public static List<Autodesk.Revit.DB.Element> GetAllElementsInSpatialElements(List<Autodesk.Revit.DB.SpatialElement> spatialElements, ICollection<int> categoryIds) {
			// Candidates come from a collector around each element's bounding box and are kept
			// only when the Space they report has the element's UniqueId.
			ElementFilter filter = GetCategorysFilter(categoryIds);

			List<Autodesk.Revit.DB.Element> allElements = new List<Autodesk.Revit.DB.Element>();
			foreach(SpatialElement spatialElement in spatialElements) {
				string uniqueId = spatialElement.UniqueId;

				FilteredElementCollector collector = spatialElement.GetFilteredElementCollectorByBoundingBoxXYZ(false);

				if (collector != null) {
					collector.WhereElementIsNotElementType().WherePasses(filter);
					foreach (Autodesk.Revit.DB.Element element in collector) {
						if (element != null) {
							Space space = element.GetSpace();
							if (space != null && space.UniqueId == uniqueId) {
								allElements.Add(element);
							}
						}
					}
				}
			}

			return allElements;
		}

		/// <summary>
		/// Joins the per-category filters with a logical OR, so an element passes if it belongs to
		/// any of the given categories.
		/// </summary>
		public static ElementFilter GetCategorysFilter(ICollection<int> categoryIds) {
			List<ElementFilter> filterList = ElementFilterUtilities.GetCategoryFilter(categoryIds);

			LogicalOrFilter Filter = new LogicalOrFilter(filterList);
			return Filter;
		}

		/// <summary>
		/// Returns the first generic model type, in collector order, whose family name matches
		/// exactly, or null when none does.
		/// </summary>
		public static Element GetSpecialGridFamilySymbol(Document doc, string familyName) {
			var collector = new FilteredElementCollector(doc);
			IList<Element> elements = collector.OfCategory(BuiltInCategory.OST_GenericModel).WherePasses(new ElementIsElementTypeFilter()).ToElements();

			foreach (var element in elements) {
				if (element is FamilySymbol) {
					FamilySymbol famySymb = element as FamilySymbol;
					if (famySymb != null && famySymb.Family.Name == familyName) {
						return element;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// When several types match, the first in collector order wins, whatever the order of
		/// familyNames.
		/// </summary>
		public static Element GetSpecialGridFamilySymbol(Document doc, List<string> familyNames) {
			var collector = new FilteredElementCollector(doc);
			IList<Element> elements = collector.OfCategory(BuiltInCategory.OST_GenericModel).WherePasses(new ElementIsElementTypeFilter()).ToElements();

			foreach (var element in elements) {
				if (element is FamilySymbol) {
					FamilySymbol famySymb = element as FamilySymbol;
					if (famySymb != null && familyNames.Contains(famySymb.Family.Name)) {
						return element;
					}
				}
			}

			return null;
		}
		
		/// <summary>
		/// Runs inside GlobalTransaction. Offset must be written before it is copied so that
		/// Diffuser Elevation matches it; when setOffset is false, the existing Offset is copied.
		/// It then switches the grid to predefined counts and sets both counts to 2.
		/// </summary>
		public static void InitalizeGrid(FamilyInstance specialGrid, bool setOffset = true) {
			GlobalTransaction.StartTransaction();

			if (setOffset) {
				ParameterSetter.WriteDoubleParameterToFamilyInstance(specialGrid, GridOffsetParameter, DisplayUnitType.DUT_DECIMAL_FEET, 0, false);
			}

			ParameterSetter.WriteDoubleParameterToFamilyInstance(specialGrid, @"Diffuser Elevation", DisplayUnitType.DUT_DECIMAL_FEET, specialGrid.get_Parameter(GridOffsetParameter).AsDouble(), false);

			specialGrid.get_Parameter(GridPredefinedNumberParameter).Set(1);
			//Set X
			SpecialGrid.SetXItemCount(specialGrid, 2);
			//Set Y
			SpecialGrid.SetYItemCount(specialGrid, 2);
			
			GlobalTransaction.CommitTransaction();
		}

		/// <summary>
		/// Any failure, such as a missing count parameter, is ignored and leaves the count
		/// unchanged.
		/// </summary>
		internal static void SetXItemCount(FamilyInstance specialGrid, int XItemsCount) {
			try {
				specialGrid.get_Parameter(GridXCountName).Set(XItemsCount);
			} catch {}
		}

		/// <summary>
		/// Behaves the same as SetXItemCount for the Y count.
		/// </summary>
		internal static void SetYItemCount(FamilyInstance specialGrid, int YItemsCount) {
			try {
				specialGrid.get_Parameter(GridYCountName).Set(YItemsCount);
			} catch {}
		}
	}
}

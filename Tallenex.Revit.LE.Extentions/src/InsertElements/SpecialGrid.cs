/*
 * Helpers for placing grid families inside spatial elements. CreateFloors builds a non-structural
 * floor from a space boundary, first joining collinear boundary lines so that a rectangular room
 * yields four edges. GetCeilingOrDefault finds an insertion height: the lower hit of a vertical
 * line through the room's center with a ceiling in that room, or else a default offset that
 * GetElevationInSpace limits to the room height. PlaceOnCoords walks a two-dimensional coordinate
 * grid and hands each point to the insert manager according to the family's hosting behavior.
 * Other members collect elements of given categories in spaces, find Generic Model types by family
 * name and reset grid parameters inside the global transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using System.Collections;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Calculate.Polygons;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;

namespace Tallenex.Revit.LE.Extentions.InsertElements
{
    public class SpecialGrid
    {
        /// <summary>
        /// Default insertion offset above the space base, in internal length units (feet). The
        /// metric value applies when the document displays metric units and the imperial one
        /// otherwise, and GetElevationInSpace clamps either one to the room height.
        /// </summary>
        public static double gridInsertOffsetMETRIC = 8.202099737525;
        public static double gridInsertOffsetIMPERIAL = 9d;

        /// <summary>
        /// Parameter names looked up by name on grid instances. InitalizeGrid zeroes Offset and
        /// copies it into Diffuser Elevation.
        /// </summary>
        public static string GridWidthParameter = "Width";
        public static string GridLengthParameter = "Length";
        public static string GridOffsetParameter = "Offset";

        /// <summary>
        /// InitalizeGrid sets Use Predefined Number to 1 and both counts to 2 together.
        /// </summary>
        public static string GridPredefinedNumberParameter = "Use Predefined Number";
        public static string GridXCountName = "Number X";
        public static string GridYCountName = "Number Y";



        /// <summary>
        /// Creates a floor on the spatial element's level and sets its height offset to its own
        /// thickness plus elevation. For example, thickness 1 and elevation 9 give an offset of 10.
        /// If any step throws, the result is null, or the floor if it was already created, with its
        /// later parameters left unset.
        /// </summary>
        public static Floor CreateFloors(SpatialElement spatialElement, double elevation)
        {
            Floor floor = null;

            try
            {
                CurveArray shapePolygon = PolygonXYZManager.GetBoundryCurveArray(spatialElement);


                CurveArray rectangularCurveArr = new CurveArray();
                // The joined outline replaces the raw boundary only when it has at least four
                // segments, so any other outcome keeps the original curves.
                IsCurveArrayRectangleAndJoinSegments(ref shapePolygon, spatialElement.Document, out rectangularCurveArr);
                if (rectangularCurveArr != null && rectangularCurveArr.Size >= 4)
                {
                    shapePolygon = rectangularCurveArr;
                }

                var level = ElementInfoCS.GetLevel(spatialElement);
                var collector = new FilteredElementCollector(spatialElement.Document);
                // Uses the first floor type that is not a foundation slab. First throws when no
                // such type exists, and the catch then returns null.
                var floorType = collector.OfClass(typeof(FloorType)).Cast<FloorType>().First(x => !x.IsFoundationSlab);

                floor = spatialElement.Document.Create.NewFloor(shapePolygon, floorType, level, false);

                // Worked example: thickness 0.5 and elevation 8 set a height offset of 8.5.
                var floorOffset = floor.get_Parameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM).AsDouble();
                floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).Set(floorOffset + elevation);

                floor.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL).Set(0);
            }
            catch
            {

            }

            return floor;


        }


        /// <summary>
        /// Joins consecutive collinear lines of each continuous chain and writes the result to
        /// rectangularCurveArr. Returns true only when exactly four segments remain. With any
        /// non-line curve nothing is joined, so the output stays empty.
        /// </summary>
        private static bool IsCurveArrayRectangleAndJoinSegments(ref CurveArray posssibleCurveArray, Document doc,
            out CurveArray rectangularCurveArr)
        {
            // Assigned first so the out parameter always has a value, even when the input is
            // rejected.
            rectangularCurveArr = new CurveArray();

            try
            {

                // At least three curves are required before any joining is tried.
                if (posssibleCurveArray != null && posssibleCurveArray.Size > 2)
                {
                    var ccs = new List<Line>();
                    foreach (Curve curve in posssibleCurveArray)
                    {
                        if (curve != null)
                        {
                            Line lc = null;
                            try
                            {
                                // A direct cast throws for arcs and other non-line curves. The
                                // catch leaves lc null, and the count check below then rejects the
                                // whole array.
                                lc = (Line)curve;
                            }
                            catch { }
                            if (lc != null)
                            {
                                ccs.Add(lc);
                            }
                        }
                    }

                    // Every curve must be a line, and there must be at least four of them.
                    if (ccs.Count >= 4 && ccs.Count == posssibleCurveArray.Size)
                    {
                        var flrPrL = new MyGeometry.ProceedLinesData(doc.Application, ccs);
                        // Groups the lines into continuous chains. Each chain is merged on its
                        // own, and all merged segments go into one output array.
                        var continuosLinesAsListOfList = flrPrL.GetLinesContinuos();

                        foreach (var conLines in continuosLinesAsListOfList)
                        {
                            Curve lastLineCurve = null;
                            foreach (var line in conLines.ToList())
                            {
                                if (lastLineCurve == null)
                                {
                                    lastLineCurve = line;
                                    continue;
                                }

                                // Merging needs the previous segment's end to meet this segment's
                                // start and their GetVectorOfCurve vectors to be almost equal. For
                                // example, (0,0)-(5,0) followed by (5,0)-(10,0) becomes
                                // (0,0)-(10,0).
                                if (MyGeometry.GetEndPoint(lastLineCurve, 1).IsAlmostEqualTo(MyGeometry.GetEndPoint(line, 0)))
                                {


                                    var vector1 = MyGeometry.GetVectorOfCurve(line);
                                    var vector2 = MyGeometry.GetVectorOfCurve(lastLineCurve);
                                    if (vector1 != null && vector2 != null && vector1.IsAlmostEqualTo(vector2))
                                    {

                                        // The fused line runs from the start of the accumulated
                                        // segment to the end of the current one, and becomes the
                                        // segment compared with the next line.
                                        var newLineFused = MyGeometry.NewLine((Autodesk.Revit.Creation.Application)doc.Application.Create,
                                            MyGeometry.GetEndPoint(lastLineCurve, 0),
                                            MyGeometry.GetEndPoint(line, 1), true);
                                        lastLineCurve = newLineFused;
                                    }
                                    else
                                    {
                                        // A change of direction ends the run: the accumulated
                                        // segment is emitted and this line starts a new run.
                                        rectangularCurveArr.Append(lastLineCurve);
                                        lastLineCurve = line;
                                    }
                                }
                                else
                                {
                                    // A gap between endpoints also ends the run without merging.
                                    rectangularCurveArr.Append(lastLineCurve);
                                    lastLineCurve = line;
                                }



                            }

                            // Emits the chain's final run, which the loop never appends itself.
                            if (lastLineCurve != null)
                            {
                                rectangularCurveArr.Append(lastLineCurve);
                            }
                        }
                    }
                }

                // Succeeds only with exactly four merged segments. For example, a rectangle with
                // both long sides split in two gives six lines in and four out. The caller ignores
                // this result and checks the array size instead.
                if (rectangularCurveArr.Size == 4)
                {
                    return true;
                }
            }
            catch { }

            return false;

        }

        /// <summary>
        /// Returns a point whose Z is the insertion height. In the ceiling case X and Y come from
        /// the hit point, and in the default case they are zero.
        /// </summary>
        public static XYZ GetCeilingOrDefault(Document doc, SpatialElement spatialElements)
        {
            var ceilingCatIds = new List<int>();
            ceilingCatIds.Add((int)BuiltInCategory.OST_Ceilings);


            // Only ceilings whose own space resolves to this spatial element are gathered, and
            // only the first of them is tested.
            List<Element> allCeilingElements =
                SpecialGrid.GetAllElementsInSpatialElements(new List<SpatialElement> { spatialElements }, ceilingCatIds);


            if (allCeilingElements.Count > 0)
            {
                var actualCeiling = allCeilingElements[0];
                List<Face> resultFaces = null;

                //get the center point of the bounding box of the room
                XYZ point = MyGeometry.GetBoundingBoxMidPoint(spatialElements.get_BoundingBox(null));

                //create a vertical line up from the point towards infinity (as long as we need)
                Line newLine = MyGeometry.NewLineUnbound(
                    doc.Application.Create, point, XYZ.BasisZ);

                // The ceiling height is used only when exactly two intersections come back. Any
                // other count falls through to the default offset.
                List<XYZ> intersections = MyGeometry.FindIntersectionsMethod(newLine, actualCeiling,
                                                                             ref resultFaces, doc.Application);
                if (intersections.Count == 2)
                {
                    var ceilingPoint = intersections[0];
                    // Picks the lower of the two hits. For example, hits at Z 10.5 and 10.0 give
                    // 10.0.
                    if (intersections[1].Z < intersections[0].Z)
                    {
                        ceilingPoint = intersections[1];
                        return ceilingPoint;
                    }
                    else
                    {
                        return ceilingPoint;
                    }
                }
            }

            // Starts from the imperial offset and keeps it if reading DisplayUnitSystem throws.
            var offset = new XYZ(0, 0, gridInsertOffsetIMPERIAL);
            try
            {
                if (doc.DisplayUnitSystem == DisplayUnit.METRIC)
                {
                    offset = new XYZ(0, 0, gridInsertOffsetMETRIC);
                }
            }
            catch { }

            try
            {
                // Turns the relative offset into an absolute height inside the space. If that
                // throws, the relative offset is returned as it is.
                offset = GetElevationInSpace(spatialElements, offset);
            }
            catch { }


            return offset;


        }

        /// <summary>
        /// Converts defaultResult.Z, an offset above the space base, into an absolute Z that is
        /// clamped to the top of the space. Only the Z component is set. A null element or bounding
        /// box returns the input unchanged, so the value stays relative.
        /// </summary>
        public static XYZ GetElevationInSpace(SpatialElement spatialElements, XYZ defaultResult)
        {
            if (spatialElements != null)
            {
                var bb = spatialElements.get_BoundingBox(null);
                if (bb != null)
                {
                    bool elevationNotSet = true;
                    if (spatialElements is Autodesk.Revit.DB.Architecture.Room)
                    {
                        var rm = spatialElements as Autodesk.Revit.DB.Architecture.Room;
                        var heigth = Tallenex.Revit.LE.Extentions.Utilities.RoomUtilities.CalculateRoomHeigth(rm);
                        heigth = SpatialElementUtilitiesExt.GetBoundedSpatialElementHeight(rm);
                        XYZ atLevelPoint = MyGeometry.GetLocationPointPoint(rm);

                        // A height of -1 or 0 counts as unusable, and the bounding-box branch
                        // below is used instead.
                        if (heigth != -1 && heigth > 0)
                        {
                            // Measures from the room location point. With base 0 and height 8, an
                            // offset of 9 gives RoundTruncate(8), while an offset of 5 gives 5.
                            if ((atLevelPoint.Z + defaultResult.Z) > atLevelPoint.Z + heigth)
                            {
                                defaultResult = new XYZ(0, 0, DoubleUtilities.RoundTruncate(atLevelPoint.Z + heigth));
                            }
                            else
                            {
                                defaultResult = new XYZ(0, 0, atLevelPoint.Z + defaultResult.Z);
                            }

                            elevationNotSet = false;
                        }

                    }

                    if (elevationNotSet)
                    {
                        // Clamps against the bounding box. With Min.Z 0 and Max.Z 7.5, an offset
                        // of 9 gives RoundTruncate(7.5), while an offset of 6 gives 6.
                        if ((bb.Min.Z + defaultResult.Z > bb.Max.Z))
                        {
                            defaultResult = new XYZ(0, 0, DoubleUtilities.RoundTruncate(bb.Max.Z));
                        }
                        else
                        {
                            defaultResult = new XYZ(0, 0, bb.Min.Z + defaultResult.Z);
                        }
                    }

                }
            }



            return defaultResult;
        }


        /// <summary>
        /// Places one instance of fs at each non-null grid coordinate and returns everything the
        /// insert manager added. Row and column are passed 1-based as i+1 and j+1. Hosting
        /// behaviors not listed in the switch add nothing.
        /// </summary>
        public static List<VirtualGrid.InsertedElement> PlaceOnCoords(IElementInsertion insertManager, Document doc, XYZ[,] coords,
            FamilySymbol fs, SpatialElement spatialElement, Level l = null)
        {
            var list = new List<VirtualGrid.InsertedElement>();

            // The spatial element's bounding box, as an Outline, is passed to floor, ceiling and
            // roof placement and sets the ceiling search distance for face-hosted families.
            Outline sprinklerBoundingBox = null;
            if (spatialElement != null)
            {
                var boundingBoxSprinkler = spatialElement.get_BoundingBox(null);
                if (boundingBoxSprinkler != null)
                {
                    sprinklerBoundingBox = FilteredElementCollectorUtilities.GetOutline(boundingBoxSprinkler);
                }
            }

            var famHostingBehav = ElementInfoCS.GetFamilyHostingBehavior(fs);

            for (int i = 0; i < coords.GetLength(0); i++)
            {
                for (int j = 0; j < coords.GetLength(1); j++)
                {
                    if (coords[i, j] != null)
                    {
                        // p0 lies one unit below the grid point. Hosted placements receive both
                        // the grid point and p0, while non-hosted ones reset p0 to the exact
                        // point.
                        XYZ p0 = new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z - 1);

                        if (p0 != null)
                        {


                            var tmpList = new List<VirtualGrid.InsertedElement>();
                            bool runTimeCheck = true;
                            switch (famHostingBehav)
                            {
                                // Non-hosted families go exactly at the grid point, on the spatial
                                // element's level when there is one. A null return adds nothing.
                                case Autodesk.Revit.DB.FamilyHostingBehavior.None:
                                    Level lc = null;
                                    if (spatialElement != null)
                                    {
                                        lc = ElementInfoCS.GetLevel(spatialElement);
                                    }


                                    p0 = new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z);

                                    var nonHostElement = insertManager.AddNoneSingle(doc, p0, fs,
                                                      (i + 1), (j + 1), lc);
                                    if (nonHostElement != null)
                                    {
                                        tmpList.Add(nonHostElement);
                                    }


                                    break;
                                case Autodesk.Revit.DB.FamilyHostingBehavior.Wall:
                                    // Wall-hosted families are placed only when the manager is
                                    // wall based. Its Host is cast to Wall, and the midpoint of
                                    // the spatial element's bounding box is the target point.
                                    if (insertManager.WallBased)
                                    {
                                        var targetPointCteneteWall = MyGeometry.GetBoundingBoxMidPoint(spatialElement);
                                        insertManager.AddWallSingle(doc, fs, tmpList, runTimeCheck, doc,
                                            coords[i, j],
                                            p0, (i + 1), (j + 1), insertManager.Host as Wall, targetPointCteneteWall, l, null);
                                    }
                                    break;
                                case Autodesk.Revit.DB.FamilyHostingBehavior.Floor:
                                    insertManager.AddFloorSingle(doc, fs, tmpList, runTimeCheck, doc,
                                        coords[i, j],
                                        p0, (i + 1), (j + 1), l, sprinklerBoundingBox);
                                    break;
                                case Autodesk.Revit.DB.FamilyHostingBehavior.Ceiling:
                                    insertManager.AddCeilingSingle(doc, fs, tmpList, runTimeCheck, doc,
                                        coords[i, j],
                                        p0, (i + 1), (j + 1), l, sprinklerBoundingBox);
                                    break;
                                case Autodesk.Revit.DB.FamilyHostingBehavior.Roof:
                                    insertManager.AddRoofSingle(doc, fs, tmpList, runTimeCheck, doc,
                                        coords[i, j],
                                        p0, (i + 1), (j + 1), l, sprinklerBoundingBox);
                                    break;
                                case Autodesk.Revit.DB.FamilyHostingBehavior.Face:
                                    if (!insertManager.WallBased)
                                    {
                                        // Search distance for ceilings around p0 is 2 by default,
                                        // or the height from p0 to the top of the space box plus
                                        // 1. For example, a top at 10 and p0.Z at 8 give 3.
                                        var lcDistanceFilter = 2.00;
                                        if (sprinklerBoundingBox != null)
                                        {
                                            lcDistanceFilter = sprinklerBoundingBox.MaximumPoint.Z - p0.Z;
                                            lcDistanceFilter = lcDistanceFilter + 1;
                                        }

                                        var fcFiltered = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(doc, p0, lcDistanceFilter);

                                        // Only ceiling instances are offered as candidate hosts
                                        // for the face.
                                        fcFiltered = fcFiltered.OfCategory(BuiltInCategory.OST_Ceilings)
                                                 .WhereElementIsNotElementType();

                                        insertManager.AddFaceSingle(doc, fs, tmpList, runTimeCheck, doc,
                                        coords[i, j],
                                        p0, (i + 1), (j + 1), l, fcFiltered);
                                    }
                                    else
                                    {
                                        // A wall-based manager places face-hosted families the
                                        // same way as wall-hosted ones.
                                        var targetPointCteneteWall = MyGeometry.GetBoundingBoxMidPoint(spatialElement);
                                        insertManager.AddWallSingle(doc, fs, tmpList, runTimeCheck, doc,
                                       coords[i, j],
                                       p0, (i + 1), (j + 1), insertManager.Host as Wall, targetPointCteneteWall, l, null);
                                    }


                                    break;
                                default:
                                    break;
                            }


                            list.AddRange(tmpList);
                        }
                    }
                }
            }


            return list;

        }



        /// <summary>
        /// Returns instances of the given categories whose own space has the same UniqueId as one
        /// of the input spaces. The bounding-box collector supplies candidates, and the space check
        /// drops those that only overlap the box.
        /// </summary>
        public static List<Element> GetAllElementsInSpatialElements(List<SpatialElement> spatialElements, ICollection<int> categoryIds)
        {
            var spccFilter = GetCategorysFilter(categoryIds);

            var allSelectedElements = new List<Element>();

            foreach (var space in spatialElements)
            {
                var spaceId = space.UniqueId;
                FilteredElementCollector fects =
                FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(space, false);
                if (fects != null)
                {
                    // These calls narrow the collector itself, so the loop below sees only
                    // instances in the requested categories.
                    fects.WhereElementIsNotElementType().WherePasses(spccFilter);

                    foreach (var elect in fects)
                    {
                        if (elect != null)
                        {
                            // Elements whose space cannot be resolved are skipped.
                            var elemLocSpace = ElementInfoCS.GetSpace(elect, null);
                            if (elemLocSpace != null)
                            {
                                if (elemLocSpace.UniqueId == spaceId)
                                {
                                    allSelectedElements.Add(elect);
                                }
                            }
                        }
                    }
                }
            }


            return allSelectedElements;
        }

        /// <summary>
        /// Combines the per-category filters with OR, so an element passes when it belongs to any
        /// listed category.
        /// </summary>
        public static ElementFilter GetCategorysFilter(ICollection<int> categoryIds)
        {
            List<ElementFilter> categoryFilters = Tallenex.Revit.LE.Extentions.Utilities.ElementFilterUtilities.GetCategoryFilter(categoryIds);
            return new LogicalOrFilter(categoryFilters);
        }

        /// <summary>
        /// Returns the first Generic Model type whose family name matches exactly, or null. When a
        /// family has several types, collector order decides which one is returned.
        /// </summary>
        public static Element GetSpecialGridFamilySymbol(Document doc, string familyName)
        {
            var familyCollector = new FilteredElementCollector(doc);
            var allFamilySymbols = familyCollector.OfCategory(BuiltInCategory.OST_GenericModel)
                .WherePasses(new ElementIsElementTypeFilter())
                .ToElements();
            foreach (var element in allFamilySymbols)
            {
                if (element is FamilySymbol)
                {
                    var symbol = element as FamilySymbol;
                    if (symbol != null && symbol.Family.Name == familyName)
                    {
                        return element;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Accepts any of several family names. The first match in collector order wins, not the
        /// first name in the list.
        /// </summary>
        public static Element GetSpecialGridFamilySymbol(Document doc, List<string> familyNames)
        {
            var familyCollector = new FilteredElementCollector(doc);
            var allFamilySymbols = familyCollector.OfCategory(BuiltInCategory.OST_GenericModel)
                .WherePasses(new ElementIsElementTypeFilter())
                .ToElements();
            foreach (var element in allFamilySymbols)
            {
                if (element is FamilySymbol)
                {
                    var symbol = element as FamilySymbol;
                    if (symbol != null && familyNames.Contains(symbol.Family.Name))
                    {
                        return element;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Opens and commits its own global transaction, so callers must not already have one open
        /// through it. Resets the grid to predefined numbering with a 2 by 2 item count.
        /// </summary>
        public static void InitalizeGrid(FamilyInstance specialGrid, bool setOffset = true)
        {
            GlobalTransaction.StartTransaction();
            if (setOffset)
            {
                ParameterSetter.WriteDoubleParameterToFamilyInstance(specialGrid, GridOffsetParameter,
                      DisplayUnitType.DUT_DECIMAL_FEET, 0, false);
            }

            // Reads Offset after the optional write, so with setOffset true Diffuser Elevation
            // becomes 0, and otherwise it copies the current Offset.
            ParameterSetter.WriteDoubleParameterToFamilyInstance(specialGrid, "Diffuser Elevation",
                      DisplayUnitType.DUT_DECIMAL_FEET, specialGrid.get_Parameter(GridOffsetParameter).AsDouble(), false);

            specialGrid.get_Parameter(GridPredefinedNumberParameter).Set(1);
            SetXItemCount(specialGrid, 2);
            SetYItemCount(specialGrid, 2);

            GlobalTransaction.CommitTransaction();

        }

        /// <summary>
        /// A missing parameter or a failed Set is silently ignored, leaving the count unchanged.
        /// </summary>
        internal static void SetXItemCount(FamilyInstance specialGrid, int XItemsCount)
        {
            try
            {

                specialGrid.get_Parameter(GridXCountName).Set(XItemsCount);
            }
            catch { }
        }

        /// <summary>
        /// Same as SetXItemCount, for the Number Y parameter.
        /// </summary>
        internal static void SetYItemCount(FamilyInstance specialGrid, int YItemsCount)
        {
            try
            {
                specialGrid.get_Parameter(GridYCountName).Set(YItemsCount);
            }
            catch { }
        }
    }
}

/*
 * Finds elements that lie inside rooms or MEP spaces, tests whether a point lies in one
 * (optionally with a small tolerance), reads boundary curves and checks whether a spatial element
 * has boundaries. The element searches start from a bounding-box collector of the spatial element
 * and narrow it by class and category. The instance searches, and the third method when
 * searchOnlyForInstance is set, then keep only elements whose own related spatial element from
 * ElementInfoCS.GetSpatialElement has the same UniqueId, so box overlap alone is not enough. Point
 * tests delegate to Revit's IsPointInSpace and IsPointInRoom, and on a miss the tolerant path
 * retries with nudged points.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Autodesk.Revit.DB.Mechanical;

namespace Tallenex.Revit.LE.Extentions.MEP.Utilities
    {
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state and can be made in any
    /// order.
    /// </summary>
    public class SpatialElementUtilities
        {
        /// <summary>
        /// Filters all Family Instance Elements in BoundingBoxXYZ of spatial element
        /// </summary>
        /// <param name="foundSpatialElements">Spatial elements to search in</param>
        /// <param name="categoryIds">Category ids of the family instances</param>
        /// <returns>Family instances located in the spatial elements</returns>
        public static List<FamilyInstance> GetAllFamilyInstancesInSpatialElements(List<SpatialElement> foundSpatialElements, ICollection<Int32> categoryIds)
            {
            // The category filter is built once and reused for every spatial element in the list.
            ElementFilter filter = FilteredElementCollectorUtilities.GetCategoriesFilter(categoryIds);
            List<FamilyInstance> foundFamilyInstances = new List<FamilyInstance>();
            foreach (SpatialElement spatialElement in foundSpatialElements)
                {
                string spatialElementUniqueId = spatialElement.UniqueId;
                // The bounding box is coarse and can catch instances that belong to a neighbouring
                // room or space; the UniqueId comparison below removes those.
                FilteredElementCollector familyinstances = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement, false);
                if (familyinstances != null)
                    {
                    // Collector filter methods narrow this collector itself, so the returned value
                    // need not be kept.
                    familyinstances.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(filter);
                    foreach (Element element in familyinstances)
                        {
                        FamilyInstance familyInstance = element as FamilyInstance;
                        if (familyInstance != null)
                            {
                            SpatialElement relatedSpatialElement = ElementInfoCS.GetSpatialElement(familyInstance, false);
                            // An instance is kept only for the spatial element it is related to;
                            // if the same spatial element appears twice in the input list, its
                            // instances are added twice.
                            if (relatedSpatialElement != null && relatedSpatialElement.UniqueId == spatialElementUniqueId)
                                foundFamilyInstances.Add(familyInstance);
                            }
                        }
                    }
                }
            // An empty input list, or spatial elements with no collector, give an empty list.
            return foundFamilyInstances;
            }

        /// <summary>
        /// Filters all Family Instance Elements in BoundingBoxXYZ of spatial element
        /// </summary>
        /// <param name="elementData">Inserted elements with their related spatial elements</param>
        /// <param name="familyFilter">Only instances of the same family</param>
        /// <param name="typeFilter">Only instances of the same type</param>
        /// <returns>Family instances located in the spatial elements</returns>
        public static List<FamilyInstance> GetAllFamilyInstancesInSpatialElements(InsertedElementData elementData, bool familyFilter, bool typeFilter)
            {
            List<FamilyInstance> foundFamilyInstances = new List<FamilyInstance>();
            // Each item is searched on its own; results from all items are appended to one list
            // with no duplicate removal.
            foreach (InsertedElementDataItem mepSpaceItem in elementData.Items)
                {
                List<Int32> categories2 = new List<Int32>();
                // The search is limited to the category of the inserted element, so the inserted
                // element and its Category must be present.
                categories2.Add(mepSpaceItem.InsertedElement.Category.Id.IntegerValue); ;
                ElementFilter filter = FilteredElementCollectorUtilities.GetCategoriesFilter(categories2);
                SpatialElement root = mepSpaceItem.RelatedElement as SpatialElement;
                // rootFi is null when the inserted element is not a FamilyInstance; it is read
                // only when familyFilter or typeFilter is set.
                FamilyInstance rootFi = mepSpaceItem.InsertedElement as FamilyInstance;
                if (root != null)
                    {
                    // Items whose related element is not a SpatialElement are skipped without
                    // error.
                    string spacemepspaceUniqueId = root.UniqueId;
                    FilteredElementCollector familyinstances = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(root, false);
                    if (familyinstances != null)
                        {
                        familyinstances.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(filter);
                        foreach (Element element in familyinstances)
                            {
                            FamilyInstance familyInstance = element as FamilyInstance;
                            if (familyInstance != null)
                                {
                                SpatialElement relatedSpatialElement = ElementInfoCS.GetSpatialElement(familyInstance, false);
                                // The inserted instance itself can appear in the results when its
                                // related spatial element is this one.
                                if (relatedSpatialElement != null && relatedSpatialElement.UniqueId == spacemepspaceUniqueId)
                                    {
                                    // The three checks are independent, not else-if; with both
                                    // flags set, an instance of the same type also belongs to the
                                    // same family and is added twice.
                                    if (!familyFilter & !typeFilter)
                                        foundFamilyInstances.Add(familyInstance);
                                    if (familyFilter && familyInstance.Symbol.Family.UniqueId == rootFi.Symbol.Family.UniqueId)
                                        foundFamilyInstances.Add(familyInstance);
                                    if (typeFilter && familyInstance.Symbol.UniqueId == rootFi.Symbol.UniqueId)
                                        foundFamilyInstances.Add(familyInstance);
                                    }
                                }
                            }
                        }
                    }
                }
            return foundFamilyInstances;
            }

        /// <summary>
        /// GetAllElementsInSpatialElements
        /// </summary>
        public static List<Element> GetAllElementsInSpatialElements(SpatialElement spatialElement, ICollection<Int32> categoryIds, bool searchOnlyForInstance = false)
            {
            // Unlike the overloads above, this method searches one spatial element and can return
            // any element class.
            ElementFilter filter = FilteredElementCollectorUtilities.GetCategoriesFilter(categoryIds);

            List<Element> foundElements = new List<Element>();

            string spatialElementUniqueId = spatialElement.UniqueId;

            // As in the overloads above, no collector means nothing is found.
            FilteredElementCollector familyinstances = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement, false);
            if (familyinstances == null)
                return foundElements;

            // Without searchOnlyForInstance, elements of the given categories are returned on
            // bounding-box overlap alone, with no related-spatial-element check.
            if (searchOnlyForInstance)
                familyinstances.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(filter);
            else
                familyinstances.WhereElementIsNotElementType().WherePasses(filter);
            foreach (Element element in familyinstances)
                {
                if (element != null)
                    {
                    // In instance mode only FamilyInstance elements pass; otherwise every non-null
                    // element reaches the category check.
                    if (!searchOnlyForInstance || element is FamilyInstance)
                        {
                        if (searchOnlyForInstance)
                            {
                            // An exception from looking up the related spatial element skips only
                            // that element, so one failing element does not end the search.
                            try
                                {
                                SpatialElement relatedSpatialElement = ElementInfoCS.GetSpatialElement(element, false);
                                // Elements with no related spatial element, or a different one,
                                // are left out.
                                if (relatedSpatialElement != null && relatedSpatialElement.Id != null && !string.IsNullOrEmpty(relatedSpatialElement.UniqueId) && relatedSpatialElement.UniqueId.Equals(spatialElementUniqueId))
                                    foundElements.Add(element);
                                }
                            catch
                                {
                                continue;
                                }
                            }
                        else
                            {
                            try
                                {
                                // Elements without a category are dropped, and any exception here
                                // drops the element silently.
                                if (element != null && element.Category != null && element.Category.Id != null)
                                    foundElements.Add(element);
                                }
                            catch
                                { }
                            }
                        }
                    }
                }
            return foundElements;
            }

        /// <summary>
        /// GetBoundaryCurveList
        /// </summary>
        public static List<Curve> GetBoundaryCurveList(SpatialElement spatialElement, SpatialElementBoundaryOptions options)
            {
            // Rooms and spaces use their own helpers; any other spatial element type returns null.
            List<Curve> ret = null;

            try
                {
                if (spatialElement is Room)
                    ret = RoomUtilities.GetBoundaryCurveList(spatialElement as Room, options);
                else if (spatialElement is Space)
                    ret = SpaceUtilities.GetBoundaryCurveList(spatialElement as Space, options);
                else
                    return null;
                }
            catch (Exception ex)
                {
                // Exceptions are logged and turned into a null result, so callers must handle null
                // as well as an empty list.
                DebugUtilities.WriteLine(" GetBoundaryCurveList(SpatialElement spatialElement, SpatialElementBoundaryOptions options)  ",ex);
                return null;
                }

            return ret;
            }


        /// <summary>
        /// IsPointInSpatialElement
        /// </summary>
        public static Boolean IsPointInSpatialElement(SpatialElement spatialElement, XYZ point,Boolean useTolerance=false)
            {
            // A null spatial element, or one that is neither a Space nor a Room, always gives
            // false.
            if (spatialElement != null)
                {
                if (spatialElement is Space)
                    {
                    if (!useTolerance)
                        return (spatialElement as Space).IsPointInSpace(point);
                    else
                        {
                        // The exact Revit test runs first, so the tolerance probes cost time only
                        // for points that miss.
                        if ((spatialElement as Space).IsPointInSpace(point))
                            return true;
                        // 0.005 is in Revit internal length units (feet), about 1.5 mm, and
                        // overrides the helper's 0.001 default.
                        return IsPointInSpaceWithTolerance(spatialElement as Space, point, 0.005);
                        }
                    }
                else if (spatialElement is Room)
                    {
                    if (!useTolerance)
                        return (spatialElement as Room).IsPointInRoom(point);
                    else
                        {
                        if ((spatialElement as Room).IsPointInRoom(point))
                            return true;
                        // Same two-step order as for spaces: exact test, then probes with
                        // tolerance 0.005.
                        return IsPointInRoomWithTolerance(spatialElement as Room, point, 0.005);
                        }
                    }
                }

            return false;
            }

        #region = private Section: GeometryUtil variables =
        //
        // Helper functions that are similar to Revit API functions, but with a tolerance added to the input parameters when comparing the point.
        //

        /// <summary>
        /// IsPointInSpaceWithTolerance
        /// </summary>
        private static Boolean IsPointInSpaceWithTolerance(Space space, XYZ point, Double tolerance = 0.001)
            {
            // Probes up to fourteen offset points in turn, ±Z, ±Y, ±X, then four diagonal
            // directions each way, and returns true at the first point found inside; false only
            // when all fourteen miss.
            Boolean bInSpace = false;

            // Axis offsets move the point exactly by tolerance; with 0.005 a point at z = 3.000 is
            // tested at 3.005 and then 2.995.
            bInSpace = space.IsPointInSpace(point + XYZ.BasisZ * tolerance);
            if (bInSpace)
                return bInSpace;

            bInSpace = space.IsPointInSpace(point + -XYZ.BasisZ * tolerance);
            if (bInSpace)
                return bInSpace;

            bInSpace = space.IsPointInSpace(point + XYZ.BasisY * tolerance);
            if (bInSpace)
                return bInSpace;

            bInSpace = space.IsPointInSpace(point + -XYZ.BasisY * tolerance);
            if (bInSpace)
                return bInSpace;

            bInSpace = space.IsPointInSpace(point + XYZ.BasisX * tolerance);
            if (bInSpace)
                return bInSpace;

            bInSpace = space.IsPointInSpace(point + -XYZ.BasisX * tolerance);
            if (bInSpace)
                return bInSpace;

            // The diagonal vectors are not normalised, so (1,1,0) times 0.005 moves the point
            // about 0.0071, √2 times the tolerance.
            bInSpace = space.IsPointInSpace(point + new XYZ(1, 1, 0) * tolerance);
            if (bInSpace)
                return bInSpace;

            bInSpace = space.IsPointInSpace(point + new XYZ(1, 1, 0) * -tolerance);
            if (bInSpace)
                return bInSpace;

            bInSpace = space.IsPointInSpace(point + new XYZ(-1, 1, 0) * tolerance);
            if (bInSpace)
                return bInSpace;

            bInSpace = space.IsPointInSpace(point + new XYZ(-1, 1, 0) * -tolerance);
            if (bInSpace)
                return bInSpace;

            // (-1,-1,-1) times 0.005 moves the point about 0.0087, √3 times the tolerance, and
            // these last four probes also shift z.
            bInSpace = space.IsPointInSpace(point + new XYZ(-1, -1, -1) * tolerance);
            if (bInSpace)
                return bInSpace;

            bInSpace = space.IsPointInSpace(point + new XYZ(-1, -1, -1) * -tolerance);
            if (bInSpace)
                return bInSpace;

            bInSpace = space.IsPointInSpace(point + new XYZ(-1, -1, 1) * tolerance);
            if (bInSpace)
                return bInSpace;

            bInSpace = space.IsPointInSpace(point + new XYZ(-1, -1, 1) * -tolerance);
            if (bInSpace)
                return bInSpace;

            // Reached only when every probe failed, so bInSpace is false here.
            return bInSpace;
            }

        /// <summary>
        /// IsPointInRoomWithTolerance
        /// </summary>
        private static Boolean IsPointInRoomWithTolerance(Room room, XYZ point, Double tolerance = 0.001)
            {
            // Room counterpart of the space probe, using the same fourteen offsets in the same
            // order with IsPointInRoom.
            Boolean bInRoom = false;

            bInRoom = room.IsPointInRoom(point + XYZ.BasisZ * tolerance);
            if (bInRoom)
                return bInRoom;

            bInRoom = room.IsPointInRoom(point + -XYZ.BasisZ * tolerance);
            if (bInRoom)
                return bInRoom;

            bInRoom = room.IsPointInRoom(point + XYZ.BasisY * tolerance);
            if (bInRoom)
                return bInRoom;

            bInRoom = room.IsPointInRoom(point + -XYZ.BasisY * tolerance);
            if (bInRoom)
                return bInRoom;

            bInRoom = room.IsPointInRoom(point + XYZ.BasisX * tolerance);
            if (bInRoom)
                return bInRoom;

            bInRoom = room.IsPointInRoom(point + -XYZ.BasisX * tolerance);
            if (bInRoom)
                return bInRoom;

            // As for spaces, diagonal offsets are longer than tolerance: √2 times it for the
            // (±1,1,0) pairs.
            bInRoom = room.IsPointInRoom(point + new XYZ(1, 1, 0) * tolerance);
            if (bInRoom)
                return bInRoom;

            bInRoom = room.IsPointInRoom(point + new XYZ(1, 1, 0) * -tolerance);
            if (bInRoom)
                return bInRoom;

            bInRoom = room.IsPointInRoom(point + new XYZ(-1, 1, 0) * tolerance);
            if (bInRoom)
                return bInRoom;

            bInRoom = room.IsPointInRoom(point + new XYZ(-1, 1, 0) * -tolerance);
            if (bInRoom)
                return bInRoom;

            // These last four probes use √3 times tolerance and include a vertical component.
            bInRoom = room.IsPointInRoom(point + new XYZ(-1, -1, -1) * tolerance);
            if (bInRoom)
                return bInRoom;

            bInRoom = room.IsPointInRoom(point + new XYZ(-1, -1, -1) * -tolerance);
            if (bInRoom)
                return bInRoom;

            bInRoom = room.IsPointInRoom(point + new XYZ(-1, -1, 1) * tolerance);
            if (bInRoom)
                return bInRoom;

            bInRoom = room.IsPointInRoom(point + new XYZ(-1, -1, 1) * -tolerance);
            if (bInRoom)
                return bInRoom;

            // Reached only when all fourteen probes missed, so false is returned.
            return bInRoom;
            }
        #endregion

        /// <summary>
        /// SpatialElementHasBounds
        /// </summary>
        public static Boolean SpatialElementHasBounds(SpatialElement spatialElement)
            {
            if (spatialElement != null)
                {
                // Default boundary options are used, so the result does not depend on any caller
                // settings.
                SpatialElementBoundaryOptions spatialElementBoundaryOptions = new SpatialElementBoundaryOptions();

                // A spatial element that is not placed or not enclosed yields no boundary loops
                // here.
                IList<IList<BoundarySegment>> boundarySegmentListList = spatialElement.GetBoundarySegments(spatialElementBoundaryOptions);

                // Any non-empty outer list counts as bounded, even if its loops hold no segments.
                if (boundarySegmentListList != null && boundarySegmentListList.Count > 0)
                    return true;
                }
            // A null spatial element is treated as having no bounds.
            return false;
            }
        }
    }

using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.MEP.Utilities
{
    /// <summary>
    /// Utility class to Spatial Elements: Rooms/Spaces/Areas.
    /// Area elements don't have a real geometry, therefore the method can be used for new created areas.
    /// </summary>
    public class SpatialElementUtilities
    {
        /// <summary>
        /// Helper to find family instance for provided Spatial Element
        /// </summary>
        /// <param name="foundSpatialElements">Spatial Elements list</param>
        /// <param name="categoryIds">IDs of the searced categories</param>
        /// <returns>List of Family Instances that are intersects the base Spatial Element /Room/Space/Area</returns>
        /// This is a generic method to serach for Family Instances that are present withing the provided spatial elements
        /// It is useful to analyze existing from original Revit Model
        /// If you need to analyze linked Revit Model you need to change code.
        public static List<FamilyInstance> GetAllFamilyInstancesInSpatialElements(List<SpatialElement> foundSpatialElements, ICollection<int> categoryIds)
        {
            // Generate ElementFilter based on provided categories ids
            ElementFilter categoriesFilter = FilteredElementCollectorUtilities.GetCategoriesFilter(categoryIds);

            // Output list
            List<FamilyInstance> familyInstancesIds = new List<FamilyInstance>();

            // Loop for provided Spatial Elements List
            foreach (SpatialElement spatialElement in foundSpatialElements)
            {
                // Take the string for the provided Spatial Element
                string spatialElementUniqueId = spatialElement.UniqueId;

                // Creaate FilteredElementCollector.
                FilteredElementCollector? fec = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement, false);

                // A null collector means no search area could be built for this spatial element,
                // so it adds nothing and the loop moves on.
                if (fec != null)
                {
                    // Apply provided Element Filter (categories)
                     fec.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(categoriesFilter);

                    // Take every Element from collector list.
                    foreach (Element element in fec)
                    {
                        // If Family Instance.
                        if (element is FamilyInstance fi)
                        {
                            // Try to take owner Spatial Element from provided family instacne
                            SpatialElement? SpatialElementOfFamilyInstance = ElementInfoCS.GetSpatialElement(fi);

                            // If spatial element registered
                            if (SpatialElementOfFamilyInstance != null)
                            {
                                // Check
                                if (SpatialElementOfFamilyInstance.UniqueId == spatialElementUniqueId)
                                {
                                    // The bounding-box collector also returns instances in
                                    // neighbouring elements, so only those whose own spatial
                                    // element has the same UniqueId are kept.
                                    familyInstancesIds.Add(fi);
                                }
                            }
                        }
                    }
                }
            }

            return familyInstancesIds;
        }






        // Versions:
        //// 1 2022.08.17 - Base impementation.
        //// 2 2023.10.07 - Rework.

        /// <summary>
        /// Find Family Instances belong to Spatial Elements from input ElementData object.
        /// Provideds filtering for Family Instance of the same family or the same type.
        /// Optimized for Many To Many relation.
        /// </summary>
        /// <param name="elementData">Object with intefrated elements and filtering options</param>
        /// <param name="familyFilter">True - filter only same family</param>
        /// <param name="typeFilter">True - filter only same type</param>
        /// <returns>Founded Family inscances</returns>
        public static List<FamilyInstance> GetAllFamilyInstancesInSpatialElements(InsertedElementData elementData, bool familyFilter, bool typeFilter)
        {
            // Output list
            List<FamilyInstance> familyInstancesIds = new List<FamilyInstance>();

            // Loop for every item in input collection
            foreach (InsertedElementDataItem item in elementData.Items)
            {
                // 2. Generate ElementFilter based on provided categories ids
                List<int> targetCategories = new List<int>();
                // Only the category of the inserted element is searched, so each item gets its own
                // category filter.
                targetCategories.Add(item.InsertedElement.Category.Id.IntegerValue);
                ElementFilter categoriesFilter = FilteredElementCollectorUtilities.GetCategoriesFilter(targetCategories);

                // Get SpatialElement - owner for the Family Instance.
                SpatialElement? foundSpatialElement = item.RelatedElement as SpatialElement;

                // Get family instance
                FamilyInstance? startFamilyInstance = item.InsertedElement as FamilyInstance;

                // If we load Spatial Elements correctly.
                if (foundSpatialElement != null)
                {
                    // Take the string for the provided Spatial Element
                    string spatialElementUniqueId = foundSpatialElement.UniqueId;

                    // Creaate FilteredElementCollector.
                    FilteredElementCollector? fec = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(foundSpatialElement, false);

                    // Items whose RelatedElement is not a SpatialElement, or whose collector is
                    // null, add nothing.
                    if (fec != null)
                    {
                        // Apply provided Element Filter (categories)
                        fec.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(categoriesFilter);

                        // Take every Element from collector list.
                        foreach (Element element in fec)
                        {
                            // If Family Instance.
                            if (element is FamilyInstance fi)
                            {
                                // Try to take owner Spatial Element from provided family instacne
                                SpatialElement? SpatialElementOfFamilyInstance = ElementInfoCS.GetSpatialElement(fi);

                                // If spatial element registered
                                if (SpatialElementOfFamilyInstance != null)
                                {
                                    // Check - That input Family Instance and Spatial Element from this family instance belong to the currently analyzed spatial elemend
                                    if (SpatialElementOfFamilyInstance.UniqueId == spatialElementUniqueId)
                                    {
                                        // Select all
                                        if ((!familyFilter) && (!typeFilter))
                                        {
                                            // With both flags false every instance in the spatial
                                            // element is taken, including the starting instance
                                            // itself.
                                            familyInstancesIds.Add(fi);
                                        }

                                        // Filter all for same family
                                        if (familyFilter)
                                        {
                                            // This check reads startFamilyInstance.Symbol, so it
                                            // relies on InsertedElement being a FamilyInstance
                                            // whenever familyFilter or typeFilter is set.
                                            if (fi.Symbol.Family.UniqueId == startFamilyInstance.Symbol.Family.UniqueId)
                                            {
                                                familyInstancesIds.Add(fi);
                                            }
                                        }

                                        // Filter all fot the same type.
                                        if (typeFilter)
                                        {
                                            // The family and type checks are independent: with
                                            // both flags set, an instance of the same type also
                                            // matches its family and is added twice. Results from
                                            // several items are also not merged, so an instance
                                            // can appear once per item.
                                            if (fi.Symbol.UniqueId == startFamilyInstance.Symbol.UniqueId)
                                            {
                                                familyInstancesIds.Add(fi);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The list keeps collector order per item, in the order of elementData.Items.
            return familyInstancesIds;
        }







        // Helper to find Element for provided Spatial Element (Space, Area ot Room)
        // 1. The additional flag to get only instance - not elements
        // 2. Code is simlar to code in IFC Tab:
        // UnitPaveUtilities :>> executeGetAllPaveInFloor
        // SpaceUtilities :>> executeGetSpacesFromFinishingFloor
        /// <summary>
        /// Helper to find all elements in Spatial Elements (Space, Area ot Room)
        /// </summary>
        /// <param name="spatialElement">Spatial elemnt</param>
        /// <param name="categoryIds">Provided categories</param>
        /// <param name="searchOnlyForInstance">Flag to find includes Instance</param>
        public static List<Element> GetAllElementsInSpatialElements(SpatialElement spatialElement, ICollection<int> categoryIds, bool searchOnlyForInstance = false)
        {
            // Generate ElementFilter based on provided categories ids
            ElementFilter categoriesFilter = FilteredElementCollectorUtilities.GetCategoriesFilter(categoryIds);

            // Output list
            List<Element> elements = new List<Element>();

            // Take the string for the provided Spatial Element
            string spatialElementUniqueId = spatialElement.UniqueId;

            // Creaate FilteredElementCollector.
            FilteredElementCollector? fec = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement, false);

            // No search area could be built for this spatial element, so nothing is found.
            if (fec == null)
            {
                return elements;
            }

            // Apply provided Element Filter (categories)
            if (searchOnlyForInstance)
            {
                // Only FamilyInstance objects reach the loop here, which the check below relies
                // on.
                fec.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(categoriesFilter);
            }
            else // search for Instance and Type
            {
                // Without the instance flag every non-type element in the bounding box and
                // categories is kept, with no ownership check, so elements of neighbouring rooms
                // can be included.
                fec.WhereElementIsNotElementType().WherePasses(categoriesFilter);
            }




            // Take every Element from collector list.
            foreach (Element element in fec)
            {
                if (element != null)
                {

                    // With searchOnlyForInstance false this condition is always true; with it true
                    // only family instances pass.
                    if ( (!searchOnlyForInstance) || (element is FamilyInstance familyInstance) )
                    {

                        // If only Instance 
                        if (searchOnlyForInstance)
                        {
                            // Try to get Sapatial element
                            try
                            {
                                // Exceptions from the ownership lookup are swallowed, so that
                                // element is just skipped.
                                SpatialElement? SpatialElementOfEdlement = ElementInfoCS.GetSpatialElement(element);

                                // If spatial element registered
                                if (SpatialElementOfEdlement != null)
                                {
                                    // Ownership is decided by matching UniqueId; an empty UniqueId
                                    // never matches.
                                    if ((SpatialElementOfEdlement.Id != null) && (!string.IsNullOrEmpty(SpatialElementOfEdlement.UniqueId)) && (SpatialElementOfEdlement.UniqueId.Equals(spatialElementUniqueId)))
                                    {
                                        elements.Add(element);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        else // Simply take all elements in Spatial Element
                        {
                            try
                            {
                                // Elements without a category are left out; any exception just
                                // skips the element.
                                if ((element != null) && (element.Category != null) && (element.Category.Id != null))
                                {
                                    elements.Add(element);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

            return elements;
        }




        // Finds the boundary curves of a space or a room.
        public static List<Curve> GetBoundaryCurveList(SpatialElement spatialElement, SpatialElementBoundaryOptions options)
        {
            try
            {
                // Only rooms and spaces are handled; any other spatial element, including an area,
                // returns null.
                if (spatialElement is Room)
                {
                    return RoomUtilities.GetBoundaryCurveList(spatialElement as Room, options);
                }
                else
                {
                    if (spatialElement is Space)
                    {
                        return SpaceUtilities.GetBoundaryCurveList(spatialElement as Space, options);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and the method returns null, so callers must check for null
                // as well as for an empty list.
                DebugUtilities.WriteLine(" GetBoundaryCurveList(SpatialElement spatialElement, SpatialElementBoundaryOptions options)  ", ex);
            }

            return null;
        }




        // 2024.08.05. Adding Offset.

        // Impoved version with dugonal
        public static bool IsPointInSpatialElement(SpatialElement spatialElement, XYZ point, bool useTolerance = false)
        {
            // A null spatial element, or one that is neither a Space nor a Room, always gives
            // false.
            if (spatialElement != null)
            {
                Space sp = spatialElement as Space;
                if (sp != null)
                {
                    // Without tolerance only the exact point is tested.
                    if (!useTolerance)
                    {
                        return sp.IsPointInSpace(point);
                    }

                    // The exact point is tried first; the shifted probes run only when it fails.
                    if (sp.IsPointInSpace(point))
                    {
                        return true;
                    }

                    // Using offset
                    return IsPointInSpaceWithTolerance(sp, point, 0.005);
                }

                Room ro = spatialElement as Room;
                if (ro != null)
                {
                    if (!useTolerance)
                    {
                        return ro.IsPointInRoom(point);
                    }

                    if (ro.IsPointInRoom(point))
                    {
                        return true;
                    }

                    // Using offset
                    return IsPointInRoomWithTolerance(ro, point, 0.005);
                }
            }

            return false;
        }

        /// <summary>
        /// Tests the point moved by tolerance in 14 directions and returns true on the first hit:
        /// plus and minus along Z, Y and X, then two horizontal diagonals and two 3D diagonals,
        /// each both ways. Diagonal offsets are not normalised, so with tolerance 0.005 the (1,1,0)
        /// probe moves about 0.0071 and the (-1,-1,-1) probe about 0.0087.
        /// </summary>
        private static bool IsPointInSpaceWithTolerance(Autodesk.Revit.DB.Mechanical.Space space, XYZ point, double tolerance = 0.001)
        {
            bool result = false;

            result = space.IsPointInSpace(point + XYZ.BasisZ * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + XYZ.BasisZ.Negate() * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + XYZ.BasisY * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + XYZ.BasisY.Negate() * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + XYZ.BasisX * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + XYZ.BasisX.Negate() * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + new XYZ(1, 1, 0) * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + new XYZ(1, 1, 0).Negate() * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + new XYZ(-1, 1, 0) * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + new XYZ(-1, 1, 0).Negate() * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + new XYZ(-1, -1, -1) * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + new XYZ(-1, -1, -1).Negate() * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + new XYZ(-1, -1, 1) * tolerance);
            if (result) { return result; }

            result = space.IsPointInSpace(point + new XYZ(-1, -1, 1).Negate() * tolerance);
            if (result) { return result; }

            return result;
        }

        /// <summary>
        /// Same 14-probe order and step sizes as the space version, using IsPointInRoom.
        /// </summary>
        private static bool IsPointInRoomWithTolerance(Autodesk.Revit.DB.Architecture.Room room, XYZ point, double tolerance = 0.001)
        {
            bool result = false;

            result = room.IsPointInRoom(point + XYZ.BasisZ * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + XYZ.BasisZ.Negate() * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + XYZ.BasisY * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + XYZ.BasisY.Negate() * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + XYZ.BasisX * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + XYZ.BasisX.Negate() * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + new XYZ(1, 1, 0) * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + new XYZ(1, 1, 0).Negate() * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + new XYZ(-1, 1, 0) * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + new XYZ(-1, 1, 0).Negate() * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + new XYZ(-1, -1, -1) * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + new XYZ(-1, -1, -1).Negate() * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + new XYZ(-1, -1, 1) * tolerance);
            if (result) { return result; }

            result = room.IsPointInRoom(point + new XYZ(-1, -1, 1).Negate() * tolerance);
            if (result) { return result; }

            return result;
        }

        /// <summary>
        /// Collects info about SpatialElement. In some cases, Spatial Element can created by Lines, Element for Legend, etc. 
        /// </summary>
        /// <param name="spatialElement">Spatial Element to check</param>
        /// <returns>True if bounds assigned</returns>
        public static bool SpatialElementHasBounds(SpatialElement spatialElement)
        {
            // Null gives false. Bounds count as present when GetBoundarySegments with default
            // options returns at least one loop; such elements can be unplaced, for example.
            if (spatialElement != null)
            {
                List<XYZ> foundPoints = new List<XYZ>();

                SpatialElementBoundaryOptions bo = new SpatialElementBoundaryOptions();

                IList<IList<BoundarySegment>> boundaryOfferlap = spatialElement.GetBoundarySegments(bo);

                if ((boundaryOfferlap != null) && (boundaryOfferlap.Count > 0))
                {
                    return true;
                }
            }
            return false;
        }

    }
}

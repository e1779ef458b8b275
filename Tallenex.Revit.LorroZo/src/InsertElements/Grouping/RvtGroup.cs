/*
 * Finds, builds and resizes groups of family instances that are linked through Revit extensible
 * storage. Virtual-grid elements carry a GroupID in the VGrid schema, and legacy elements carry a
 * GroupName in the schema returned by GetSchema. Lookups work in one of two ways: they scan open
 * documents for elements inside a space's bounding box, or they scan one document for curve-driven
 * generic models tied to a space; either way they then match the stored identifier.
 * UpdateGroupElementsXYAuto is the main write path: it compares the wanted count with the current
 * elements, adds or deletes instances against a 2D coordinate grid, copies type, parameters and
 * entities from a reference instance, stamps the group fields and persists the element ids per
 * group. Grid indices stored on elements are one-based, while the coordinate array is zero-based.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Binding;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Schemas;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LorroZo.InsertElements.Grouping
{
    /// <summary>
    /// Every member is static. The only shared values are two sentinel strings that callers compare
    /// against: "--INVALID--" for a missing GroupID and invalidGroup for a missing GroupName.
    /// </summary>
    public class RvtGroup
    {

        /// <summary>
        /// GetGroupElementsVG - selects all elements with specified GroupID, regardless is it grid or wall sytle
        /// </summary>
        /// <param name="spatialElement"></param>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetGroupElementsVG(SpatialElement spatialElement, string groupID)
        {
            // The list stays empty when the VGrid schema is not registered, when the space is
            // null, or when the space has no bounding box.
            List<FamilyInstance> resultGroupElements = new List<FamilyInstance>();

            Schema schema = VirtualGrid.Schemas.VGridSchema.GetSchema();


            if (schema == null)
            {
                return resultGroupElements;
            }
            if (spatialElement != null)
            {
                var bbox = spatialElement.get_BoundingBox(null);

                if (bbox != null)
                {
                    // The space box is grown by one unit below and above, so elements lying on its
                    // bottom or top plane still intersect. For example, a space spanning Z 0 to 10
                    // is searched from -1 to 11; X and Y are unchanged.
                    var bboxOutline = new Outline(new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z - 1), new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Max.Z + 1));
                    var bbfilter = new BoundingBoxIntersectsFilter(bboxOutline);

                    // Only this lookup sets a tolerance on the filter; GetGroupElements builds the
                    // same outline but keeps the filter's default.
                    bbfilter.Tolerance = 0.1;
                    // Each document returned here is searched with the same outline filter, and
                    // matches are appended in document order.
                    var allDocuments = DocumentManager.GetAllDocuments(spatialElement.Document);

                    //go thru all open docs
                    foreach (var doc in allDocuments)
                    {
                        FilteredElementCollector collector = new FilteredElementCollector(doc);

                        // Element types and view-specific elements are excluded, so only model
                        // instances are tested against the schema.
                        IList<Element> elements = collector.WherePasses(bbfilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (var ele in elements)
                        {
                            if (ele != null)
                            {
                                // GetEntity yields an invalid entity, not null, when the element
                                // holds no data for the schema; the IsValid check filters those
                                // out.
                                var ent = ele.GetEntity(schema);
                                if (ent.IsValid())
                                {
                                    // The comparison is an exact, case-sensitive string match
                                    // against the requested identifier.
                                    string groupName = ent.Get<string>(schema.GetField("GroupID"));
                                    if (groupName == groupID)
                                    {
                                        resultGroupElements.Add(ele as FamilyInstance);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return resultGroupElements;
        }

        /// <summary>
        /// MakeGroupSubcomponents - Updates the Extensible Storage of components in group from space bind style
        /// </summary>
        /// <param name="insertedElements"></param>
        /// <param name="groupName"></param>
        /// <param name="gridInfo"></param>
        /// <param name="spatialElement"></param>
        public static void MakeGroupSubcomponents(List<InsertedElement> insertedElements, string groupName, VirtualGridInfo gridInfo,
            SpatialElement spatialElement, GroupToGroupBinding binding, LockedGroupExtendInfo extendInfo)
        {
            //method to make group subcomponents - a list of virtual elements that change the GroupName parameter
            foreach (var item in insertedElements)
            {
                // Entries without an instance are skipped instead of being stamped.
                if (item.Fi == null)
                    continue;
                // Every element receives the same group name and grid info, plus its own one-based
                // X and Y index. The grid info is serialized to XML once per element inside the
                // loop.
                item.Fi.SetSchemaFieldsSubComponents(groupName, item.XIndex, item.YIndex, Serializer.SerializeXml(gridInfo), spatialElement, binding, extendInfo);
            }
        }

        /// <summary>
        /// MakeGroupXY - Updates the Extensible Storage of components in group, virtual group and legacy style
        /// </summary>
        /// <param name="duplicatedElements"></param>
        /// <param name="spatialElement"></param>
        /// <param name="groupName"></param>
        public static void MakeGroupXY(List<InsertedElement> duplicatedElements, SpatialElement spatialElement, string xParameterName, GroupToGroupBinding binding, string groupName = "", IVirtualGridManager vgManager = null)
        {

            // A blank name means a new group. One fresh GUID is generated here and shared by every
            // element, so all of them end up with the same identifier.
            if (string.IsNullOrWhiteSpace(groupName))
            {
                groupName = Guid.NewGuid().ToString();
            }

            foreach (var duplicatedElement in duplicatedElements)
            {

                // Each call writes the element's grid position, binding, space and group name into
                // its storage, with an empty or supplied parameter name.
                duplicatedElement.Fi.SetSchemaFieldsXY(xParameterName, duplicatedElement.XIndex, duplicatedElement.YIndex, binding, spatialElement, groupName, vgManager);

            }
        }


        /// <summary>
        /// IsElementBelongingToAnyGroup - checks if specified element belongs to any group
        /// </summary>
        /// <param name="el"></param>
        /// <returns></returns>
        public static bool IsElementBelongingToAnyGroup(Element el)
        {
            // The VGrid GroupID is checked first; the legacy GroupName is consulted only when no
            // GroupID is found.
            if (RvtGroup.GetGroupID(el) != "--INVALID--")
            {
                return true;
            }
            if (RvtGroup.GetGroup(el) != RvtGroup.invalidGroup)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// GetGroupID - gets the GroupID parameter of the specified element
        /// </summary>
        /// <param name="groupElement"></param>
        /// <returns></returns>
        public static string GetGroupID(Element groupElement)
        {
            // This sentinel is returned on every failure path: the schema is not registered, the
            // element has no entity, or the field read throws.
            string groupID = "--INVALID--";

            Schema schema = VirtualGrid.Schemas.VGridSchema.GetSchema();

            if (schema == null)
            {
                return groupID;
            }

            Entity ent = groupElement.GetEntity(schema);
            if (ent.IsValid())
            {
                try
                {
                    // The field is read by name. Any exception from the read is swallowed and the
                    // sentinel is kept.
                    groupID = ent.Get<string>("GroupID");
                }
                catch (Exception)
                {
                }
            }

            return groupID;
        }

        /// <summary>
        /// Sentinel for a missing legacy GroupName. It differs from the GroupID sentinel
        /// "--INVALID--", so each result must be compared with its own sentinel.
        /// </summary>
        public const string invalidGroup = "-INVALID_GROUP-";

        /// <summary>
        /// GetGroup - gets the group of the specified element
        /// </summary>
        /// <param name="el"></param>
        /// <returns></returns>
        public static string GetGroup(Element el)
        {
            // Uses the legacy group schema from GetSchema, not the VGrid schema that GetGroupID
            // reads.
            Schema schema = GetSchema();
            if ((schema != null))
            {
                Entity ent = el.GetEntity(schema);
                if (ent.IsValid())
                {
                    // The stored value is returned unchanged; invalidGroup comes back only when
                    // the schema or entity is missing.
                    string groupName = ent.Get<string>(schema.GetField("GroupName"));
                    return groupName;
                }
            }

            return RvtGroup.invalidGroup;

        }

        /// <summary>
        /// GetUniqueGroupsFromElements - Gets the unique group names from specified group (if nested groups exist)
        /// </summary>
        /// <param name="vgSubcomponents"></param>
        /// <returns></returns>
        public static List<string> GetUniqueGroupsFromElements(List<FamilyInstance> vgSubcomponents)
        {
            // First-seen order is kept and duplicates are removed. For example, elements with
            // GroupIDs A, B, A plus one with only a legacy name C give [A, B, C]; elements with
            // neither identifier add nothing.
            List<string> res = new List<string>();
            if (vgSubcomponents != null)
            {
                //go thru all vg subcomponents
                foreach (FamilyInstance vg in vgSubcomponents)
                {
                    //virtual groups store their id as GroupID, legacy groups store it as GroupName
                    var groupID = RvtGroup.GetGroupID(vg);
                    if (groupID != "--INVALID--")
                    {
                        //if current group ID has not been added
                        if (!res.Any(x => x == groupID))
                        {
                            //add virtual group
                            res.Add(groupID);
                        }
                    }
                    else
                    {
                        groupID = RvtGroup.GetGroup(vg);
                        if (RvtGroup.GetGroup(vg) != RvtGroup.invalidGroup)
                        {
                            //if current group ID has not been added
                            if (!res.Any(x => x == groupID))
                            {
                                //add legacy group
                                res.Add(groupID);

                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// UpdateGroupElementsXYAuto - adds or removes elements to fit all of the given coords
        /// </summary>
        /// <param name="insertManager"></param>
        /// <param name="fi"></param>
        /// <param name="groupElements"></param>
        /// <param name="nrOfItems"></param>
        /// <param name="coords"></param>
        /// <param name="doc"></param>
        /// <param name="bindsToGroup"></param>
        /// <param name="l"></param>
        /// <param name="ungroupElements"></param>
        /// <param name="createHiddenGroup"></param>
        /// <param name="diffusers"></param>
        public static List<InsertedElement> UpdateGroupElementsXYAuto(IElementInsertion insertManager, ref FamilyInstance fi, List<InsertedElement> groupElements, int nrOfItems, XYZ[,] coords,
            Document doc, string bindsToGroup, Level l = null, bool ungroupElements = false, bool createHiddenGroup = true, bool diffusers = false,
            IVirtualGridManager vgManager = null, bool createVGGroup = false)
        {
            // Holds the current element count. The diff below decides whether to add, delete or
            // only refresh: nrOfItems 6 with 4 current elements gives diff 2 and two additions,
            // while 3 with 4 gives one deletion.
            int currentNrOfItemsToDelete = groupElements.Count;

            int addElementCounter = 0;
            int deleteElementCounter = 0;

            var diff = nrOfItems - currentNrOfItemsToDelete;

            if (diff > 0)
            {
                addElementCounter = diff;
            }
            else if (diff < 0)
            {
                // Math.Abs turns a negative difference into a positive delete count, so diff -2
                // requests two deletions.
                deleteElementCounter = System.Math.Abs(diff);
            }

            // Whichever branch runs, the reference instance fi then pushes its type and parameters
            // onto every group element. When the count is unchanged, that is the only work done.
            if (diff == 0)
            {
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                RvtGroup.UpdateGroupParametersXY(fi, groupElements);
            }
            else if (addElementCounter != 0)
            {
                // fi and groupElements are passed by ref because adding can also delete instances
                // and change which one is the reference. The type and parameter updates must run
                // afterwards so the new instances are included.
                RvtGroup.AddElementsToGroupXY(insertManager, ref fi, addElementCounter, ref groupElements, coords, doc, l);
                RvtGroup.UpdateFamilySymbolIfNeededXY(fi, groupElements);
                RvtGroup.UpdateGroupParametersXY(fi, groupElements);
            }
            else if (deleteElementCounter != 0)
            {
                // Deletion may move fi to another instance when fi itself sits in a removed slot,
                // so the updates below read from the surviving reference.
                RvtGroup.RemoveElementsFromGroupXYAuto(ref fi, deleteElementCounter, ref groupElements, coords);
                RvtGroup.UpdateFamilySymbolIfNeededXY(fi, groupElements);
                RvtGroup.UpdateGroupParametersXY(fi, groupElements);
            }

            // grName carries over into the VG branch below: if reading the first element's GroupID
            // throws there, the value set here is kept.
            string grName = "";
            // The hidden legacy group is written only while elements stay grouped. It reuses the
            // first element's existing GroupName so a resize keeps the same group, and an empty
            // name makes MakeGroupXY create a new GUID.
            if (ungroupElements == false && createHiddenGroup == true)
            {
                GroupToGroupBinding bnd = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, bindsToGroup);

                try
                {
                    // Indexing an empty list throws; the catch then leaves grName empty, which
                    // leads MakeGroupXY to generate a new name.
                    grName = RvtGroup.GetGroup(groupElements[0].Fi);
                    if (grName == RvtGroup.invalidGroup)
                    {
                        grName = "";
                    }
                }
                catch (Exception)
                {
                }

                // An empty parameter name is passed, and the space comes from the reference
                // instance rather than from each stamped element.
                RvtGroup.MakeGroupXY(groupElements, fi.GetSpatialElement(false), "", bnd, grName, vgManager);
            }

            if (createVGGroup == true)
            {
                // The VG branch uses the opposite binding direction and the first element's
                // GroupID, generating a GUID when none exists. Nothing is written without a
                // vgManager, because its GridInfo and ExtendedInfo are required.
                GroupToGroupBinding bnd = new GroupToGroupBinding(GroupToGroupBindingType.PlaceHolderToObject, bindsToGroup);

                try
                {
                    grName = RvtGroup.GetGroupID(groupElements[0].Fi);
                    if (grName == "--INVALID--")
                    {
                        grName = Guid.NewGuid().ToString();
                    }
                }
                catch (Exception)
                {
                }

                if (vgManager != null)
                {
                    // The same grid info and extend info from vgManager go onto every element, and
                    // each element keeps its own indices.
                    RvtGroup.MakeGroupSubcomponents(groupElements, grName, vgManager.GridInfo, fi.GetSpatialElement(false), bnd, vgManager.ExtendedInfo);
                }
            }

            //save the group ids
            if (diffusers == false)
            {
                // The key is read from the first element only after the group writes above have
                // run. Regular groups are keyed by GroupID, and diffusers by their legacy
                // GroupName, before the id list is serialized.
                var storage = GroupProjectInfoPersistence.Init(doc, true);
                storage.SetGroupIds(RvtGroup.GetGroupID(groupElements[0].Fi), InsertedElement.ToElementIds(groupElements));
                storage.Serialize(false);
            }
            else
            {
                var storage = GroupProjectInfoPersistence.Init(doc, true);
                storage.SetGroupIds(RvtGroup.GetGroup(groupElements[0].Fi), InsertedElement.ToElementIds(groupElements));
                storage.Serialize(false);
            }


            return groupElements;
        }

        /// <summary>
        /// RemoveElementsFromGroupXYAuto
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="elementsToDelete"></param>
        /// <param name="groupElements"></param>
        /// <param name="coords"></param>
        private static void RemoveElementsFromGroupXYAuto(ref FamilyInstance fi, int elementsToDelete, ref List<InsertedElement> groupElements, XYZ[,] coords)
        {
            int deletedElements = 0;
            // These are the rows and columns of the target grid. Because element indices are
            // one-based, an element at XIndex 3 reads coords[2, ...] and lies outside a grid with
            // 2 rows.
            int rows = coords.GetLength(0);
            int columns = coords.GetLength(1);

            // Walks backwards so that RemoveAt never shifts an element that has not been visited
            // yet. It returns as soon as elementsToDelete instances are gone.
            for (int nElem = groupElements.Count - 1; nElem >= 0; nElem -= 1)
            {
                var element = groupElements[nElem];

                //only when indexes are set
                if (element != null && element.XIndex != -1 && element.YIndex != -1)
                {
                    // First case: the element's slot lies beyond the new grid dimensions.
                    if (element.XIndex > rows || element.YIndex > columns)
                    {
                        // fi is the reference instance handed back to the caller, so it is never
                        // deleted. If fi sits in this slot, it moves to element 0, or to element 1
                        // when fi already is element 0.
                        if (fi.Id == groupElements[nElem].Fi.Id && groupElements.Count > 0)
                        {
                            if (groupElements[0].Fi.Id != fi.Id)
                            {
                                fi = groupElements[0].Fi;
                            }
                            else if (groupElements.Count > 1)
                            {
                                fi = groupElements[1].Fi;
                            }
                        }
                        // After that move, deletion is skipped only when no other instance could
                        // take over fi's role; for example, a one-element group keeps its last
                        // instance.
                        if (fi.Id != groupElements[nElem].Fi.Id)
                        {
                            // The instance is deleted from its own document, and its list entry is
                            // removed at once so groupElements keeps matching the model.
                            groupElements[nElem].Fi.Document.DeleteElement(groupElements[nElem].Fi);
                            groupElements.RemoveAt(nElem);

                            if (++deletedElements == elementsToDelete)
                            {
                                return;
                            }

                            continue;
                        }

                    }
                    else if (coords[element.XIndex - 1, element.YIndex - 1] == null)   //if grid is empty in that spot
                    {
                        //update variables
                        if (fi.Id == groupElements[nElem].Fi.Id && groupElements.Count > 0)
                        {
                            if (groupElements[0].Fi.Id != fi.Id)
                            {
                                fi = groupElements[0].Fi;
                            }
                            else if (groupElements.Count > 1)
                            {
                                fi = groupElements[1].Fi;
                            }
                        }
                        // Same rule for a slot inside the grid whose coordinate is null: the
                        // instance is removed unless it must stay as the reference.
                        if (fi.Id != groupElements[nElem].Fi.Id)
                        {
                            groupElements[nElem].Fi.Document.DeleteElement(groupElements[nElem].Fi);
                            groupElements.RemoveAt(nElem);

                            if (++deletedElements == elementsToDelete)
                            {
                                return;
                            }
                        }

                    }
                }
            }
            // A second pass over the remaining elements runs only when the first pass did not
            // reach elementsToDelete. Any exception ends this pass and is logged rather than
            // rethrown.
            try
            {
                for (int nElem = groupElements.Count - 1; nElem >= 0; nElem -= 1)
                {
                    var element = groupElements[nElem];

                    //only when indexes are set
                    if (element != null && element.XIndex != -1 && element.YIndex != -1)
                    {
                        if (element.XIndex <= rows || element.YIndex <= columns)
                        {
                            // Instances other than fi whose one-based cell has no coordinate are
                            // deleted; fi is never moved or removed in this pass.
                            if (fi.Id != groupElements[nElem].Fi.Id && coords[element.XIndex - 1, element.YIndex - 1] == null)
                            {
                                groupElements[nElem].Fi.Document.DeleteElement(groupElements[nElem].Fi);
                                groupElements.RemoveAt(nElem);

                                if (++deletedElements == elementsToDelete)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine("private static void RemoveElementsFromGroupXYAuto(FamilyInstance fi, int elementsToDelete, ref List<InsertedElement> groupElements, XYZ[,] coords)",
                    ex);
            }

        }

        /// <summary>
        /// AddElementsToGroupXY
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="elementsToAdd"></param>
        /// <param name="groupElements"></param>
        /// <param name="coords"></param>
        /// <param name="doc"></param>
        /// <param name="l"></param>
        private static void AddElementsToGroupXY(IElementInsertion insertManager, ref FamilyInstance fi, int elementsToAdd, ref List<InsertedElement> groupElements, XYZ[,] coords, Document doc, Level l = null)
        {
            // The space found from fi supplies the outline used for floor, ceiling, roof and face
            // placement, and the level for unhosted placement. Both stay null when fi has no space
            // or the space has no box.
            var spatialElement = fi.GetSpatialElement(false);

            Outline spatialElementOutline = null;
            if (spatialElement != null)
            {
                var bbox = spatialElement.get_BoundingBox(null);
                if (bbox != null)
                {
                    spatialElementOutline = FilteredElementCollectorUtilities.GetOutline(bbox);
                }
            }

            // The hosting behaviour of the reference type selects the insertion routine for every
            // new instance, so all additions use the same host kind.
            var hostingBehavior = fi.Symbol.GetFamilyHostingBehavior();

            int addedElements = 0;

            // Every cell of coords is visited. A cell with no element at its one-based index gets
            // a new instance if it has a coordinate, while a cell that has an element but no
            // coordinate loses that element.
            for (int row = 0; row < coords.GetLength(0); row++)
            {
                for (int column = 0; column < coords.GetLength(1); column++) //go thru all coords
                {
                    // Occupancy is decided by stored indices, not by geometry: an element with
                    // XIndex 2 and YIndex 3 fills coords[1, 2].
                    if (!groupElements.Any(x => x.XIndex == row + 1 && x.YIndex == column + 1))
                    {
                        if (coords[row, column] != null) //if coords are not occupied already
                        {
                            //add element
                            List<InsertedElement> newItem = new List<InsertedElement>();
                            // This probe point sits one unit below the target. It is passed to the
                            // hosted insertion routines and serves as the base of the ceiling
                            // search.
                            XYZ pointToCheckLevel = new XYZ(coords[row, column].X, coords[row, column].Y, coords[row, column].Z - 1);
                            switch (hostingBehavior)
                            {
                                case FamilyHostingBehavior.None:
                                    // Unhosted instances take the space's level instead of the l
                                    // argument and are placed exactly at the grid coordinate.
                                    Level lnone = null;
                                    if (spatialElement != null)
                                    {
                                        lnone = spatialElement.GetLevel();
                                    }
                                    var newPoiintnone = new XYZ(coords[row, column].X, coords[row, column].Y, coords[row, column].Z + 0);
                                    // The routine returns the new instance or null, and only a
                                    // non-null result is added to the group.
                                    var item = insertManager.AddNoneSingle(doc, newPoiintnone, fi.Symbol, (row + 1), (column + 1), lnone);

                                    if (item != null)
                                    {
                                        newItem.Add(item);
                                    }

                                    break;
                                case FamilyHostingBehavior.Wall:
                                    // Wall-hosted types are placed only when the insert manager
                                    // works in wall mode, using its Host as the wall together with
                                    // the midpoint of the space's bounding box. Otherwise the cell
                                    // stays empty.
                                    if (insertManager.WallBased)
                                    {
                                        var pointInWall = MyGeometry.GetBoundingBoxMidPoint(spatialElement);

                                        insertManager.AddWallSingle(doc, fi.Symbol,
                                            newItem,
                                            true,
                                            doc,
                                            coords[row, column],
                                            pointToCheckLevel,
                                            row + 1,
                                            column + 1,
                                            insertManager.Host as Wall,
                                            pointInWall, l);
                                    }

                                    break;
                                // Floor, ceiling and roof placement share one call shape: the
                                // target point, the probe point, one-based row and column, the
                                // level and the space outline.
                                case FamilyHostingBehavior.Floor:

                                    insertManager.AddFloorSingle(doc, fi.Symbol,
                                        newItem,
                                        true,
                                        doc,
                                        coords[row, column],
                                        pointToCheckLevel,
                                        row + 1,
                                        column + 1, l, spatialElementOutline);

                                    break;
                                case FamilyHostingBehavior.Ceiling:

                                    insertManager.AddCeilingSingle(doc, fi.Symbol,
                                        newItem,
                                        true,
                                        doc,
                                        coords[row, column],
                                        pointToCheckLevel,
                                        row + 1,
                                        column + 1, l, spatialElementOutline);

                                    break;
                                case FamilyHostingBehavior.Roof:

                                    insertManager.AddRoofSingle(doc, fi.Symbol,
                                        newItem,
                                        true,
                                        doc,
                                        coords[row, column],
                                        pointToCheckLevel,
                                        row + 1,
                                        column + 1, l, spatialElementOutline);

                                    break;
                                case FamilyHostingBehavior.Face:
                                    // Face-based types go onto ceilings found around the probe
                                    // point, unless the manager is in wall mode; in that case they
                                    // are placed like wall-hosted types.
                                    if (!insertManager.WallBased)
                                    {

                                        // Sets the search height above the probe point. It is 2
                                        // when there is no space outline; otherwise it reaches one
                                        // unit above the space top, so an outline top of 12 and a
                                        // probe Z of 9 give 4.
                                        double height = 2;

                                        //if location is inside space
                                        if (spatialElementOutline != null)
                                        {
                                            height = spatialElementOutline.MaximumPoint.Z - pointToCheckLevel.Z;
                                            height = height + 1;
                                        }

                                        // Ceilings within that height of the probe point are
                                        // collected, restricted to non-type elements, and handed
                                        // to the face insertion routine.
                                        var dividerSelector =
                                            FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(doc, pointToCheckLevel,
                                            height);

                                        dividerSelector = dividerSelector.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
                                        insertManager.AddFaceSingle(doc, fi.Symbol,
                                            newItem,
                                            true,
                                            doc, coords[row, column],
                                            pointToCheckLevel,
                                            row + 1,
                                            column + 1, l, dividerSelector);
                                    }
                                    else
                                    {
                                        var pointInWall = MyGeometry.GetBoundingBoxMidPoint(spatialElement);

                                        insertManager.AddWallSingle(doc, fi.Symbol,
                                            newItem,
                                            true,
                                            doc,
                                            coords[row, column],
                                            pointToCheckLevel,
                                            row + 1,
                                            column + 1,
                                            insertManager.Host as Wall,
                                            pointInWall, l);
                                    }

                                    break;
                                default:
                                    break;
                            }

                            // newItem may hold zero or more instances after a routine runs, so the
                            // real count is accumulated and compared with elementsToAdd after the
                            // loop.
                            addedElements += newItem.Count;
                            groupElements.AddRange(newItem);
                        }
                    }
                    else if (coords[row, column] == null) //if one is added but is outside of array bounds
                    {
                        // Removes the element stored for a cell that now has no coordinate; any
                        // error while finding or deleting it is swallowed and the loop continues.
                        try //delete old one, where xyz exceeds the new array bounds
                        {
                            FamilyInstance deletedItem = groupElements.Find(x => x.XIndex == row + 1 && x.YIndex == column + 1).Fi;
                            int removeIndex = -1;
                            //remove family instance
                            for (int nElem = groupElements.Count - 1; nElem >= 0; nElem -= 1)
                            {
                                // The element is matched by id to get its list position for
                                // RemoveAt.
                                if (groupElements[nElem].Fi.Id == deletedItem.Id) //if its the same item
                                {
                                    removeIndex = nElem;
                                    break;
                                }
                            }
                            if (removeIndex != -1)
                            {
                                //update variables
                                if (deletedItem.Id == fi.Id)
                                {
                                    // When the deleted instance is fi, fi moves to element 0, or
                                    // to element 1 when the deleted entry was element 0.
                                    if (removeIndex != 0)
                                    {
                                        fi = groupElements[0].Fi;
                                    }
                                    else if (groupElements.Count > 1)
                                    {
                                        fi = groupElements[1].Fi;
                                    }
                                }

                                // Deletion goes through the doc argument here, whereas
                                // RemoveElementsFromGroupXYAuto deletes through each instance's
                                // own document.
                                doc.DeleteElement(deletedItem);
                                groupElements.RemoveAt(removeIndex);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
            }
            // Runs when more instances were created than requested. Elements whose indices exceed
            // the grid dimensions are deleted while walking backwards, and fi first moves to the
            // previous element, or to element 1 when it is element 0.
            if (addedElements > elementsToAdd)
            {
                int rows = coords.GetLength(0);
                int columns = coords.GetLength(1);

                for (int nElem = groupElements.Count - 1; nElem >= 0; nElem -= 1)
                {
                    //only when indexes are set
                    if (groupElements[nElem].XIndex > rows || groupElements[nElem].YIndex > columns)
                    {
                        //update variables
                        if (groupElements[nElem].Fi.Id == fi.Id)
                        {
                            if (nElem != 0)
                            {
                                fi = groupElements[nElem - 1].Fi;
                            }
                            else if (groupElements.Count > 1)
                            {
                                fi = groupElements[1].Fi;
                            }
                        }

                        doc.DeleteElement(groupElements[nElem].Fi);
                        groupElements.RemoveAt(nElem);
                    }

                }
            }
        }


        /// <summary>
        /// UpdateFamilySymbolIfNeededXY
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="groupElements"></param>
        public static void UpdateFamilySymbolIfNeededXY(FamilyInstance fi, IEnumerable<InsertedElement> groupElements)
        {
            // Each instance whose type differs from fi's is switched in its own transaction. A
            // failed ChangeTypeId is ignored and the transaction is still committed, so one
            // failure does not stop the remaining elements.
            foreach (InsertedElement groupElement in groupElements)
            {
                if (groupElement.Fi.Symbol.Id != fi.Symbol.Id)
                {
                    GlobalTransaction.StartTransaction();
                    try
                    {
                        groupElement.Fi.ChangeTypeId(fi.Symbol.Id);
                    }
                    catch
                    {
                    }

                    GlobalTransaction.CommitTransaction();
                }
            }
        }


        /// <summary>
        /// UpdateFamilySymbolIfNeeded
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="groupElements"></param>
        public static void UpdateFamilySymbolIfNeeded(FamilyInstance fi, List<FamilyInstance> groupElements)
        {
            // Same per-element transaction and ignored failures as UpdateFamilySymbolIfNeededXY,
            // but over a plain list of instances.
            foreach (FamilyInstance groupElement in groupElements)
            {
                if (groupElement.Symbol.Id != fi.Symbol.Id)
                {
                    GlobalTransaction.StartTransaction();
                    try
                    {
                        groupElement.ChangeTypeId(fi.Symbol.Id);
                    }
                    catch
                    {
                    }

                    GlobalTransaction.CommitTransaction();
                }
            }
        }


        /// <summary>
        /// UpdateGroupParametersXY
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="groupElements"></param>
        public static void UpdateGroupParametersXY(FamilyInstance fi, List<InsertedElement> groupElements)
        {
            //save parameter to be copied
            var paramList = fi.SaveParameters();

            // Parameter values captured once from fi are restored onto every element, including fi
            // itself if it is in the list.
            foreach (InsertedElement groupElement in groupElements)
            {
                groupElement.Fi.RestoreParameters(paramList);
            }

            try
            {
                // All extensible storage entities of fi are then copied to the group. Any failure
                // here is ignored, which can leave parameters copied but entities not.
                var ents = EntityUtilities.GetAllEntities(fi);
                EntityUtilities.SetEntities(InsertedElement.ToFamilyInstances(groupElements), ents);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// UpdateGroupParameters
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="groupElements"></param>
        public static void UpdateGroupParameters(FamilyInstance fi, List<FamilyInstance> groupElements)
        {
            //save parameter to be copied
            var paramList = fi.SaveParameters();

            // Only parameters are copied; unlike UpdateGroupParametersXY, no entities are
            // transferred.
            foreach (FamilyInstance groupElement in groupElements)
            {
                groupElement.RestoreParameters(paramList);
            }
        }


        /// <summary>
        /// GetGroupElementsXY
        /// </summary>
        /// <param name="groupElements"></param>
        /// <returns></returns>
        public static List<InsertedElement> GetGroupElementsXY(List<FamilyInstance> groupElements)
        {
            List<InsertedElement> newGroupElements = new List<InsertedElement>();

            int x;
            int y = -1;
            // Instances without a stored X and Y index are dropped, so the result can be shorter
            // than the input.
            foreach (FamilyInstance element in groupElements)
            {
                if (RvtGroup.GetXYIndex(element, out x, out y))
                {
                    //create new inserted element
                    newGroupElements.Add(new InsertedElement(element, MyGeometry.GetLocationPointPoint(element), x, y));
                }
            }
            return newGroupElements;
        }

        /// <summary>
        /// Same as GetGroupElementsXY, except that the indices are read from the VGrid schema
        /// through GetXYIndex_VG.
        /// </summary>
        public static List<InsertedElement> GetGroupElementsXY_VGGrid(List<FamilyInstance> groupElements)
        {
            List<InsertedElement> newGroupElements = new List<InsertedElement>();

            int x;
            int y = -1;
            foreach (FamilyInstance element in groupElements)
            {
                if (RvtGroup.GetXYIndex_VG(element, out x, out y))
                {
                    //create new inserted element
                    newGroupElements.Add(new InsertedElement(element, MyGeometry.GetLocationPointPoint(element), x, y));
                }
            }
            return newGroupElements;
        }

        /// <summary>
        /// Returns the schema for extensible storage of groups
        /// </summary>
        /// <returns></returns>
        public static Schema GetSchema()
        {
            // The legacy group schema is looked up by a fixed GUID;
            // GetGroupElementsFromExtensibleStorageUsingSpace uses the same GUID directly.
            var schemas = MySchema.GetSchema(new Guid("AC2D1A6E-012E-487D-A751-B81D63F92ADC"));

            return schemas;
        }

        /// <summary>
        /// GetXYIndex
        /// </summary>
        /// <param name="groupFi"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        internal static bool GetXYIndex(FamilyInstance groupFi, out int x, out int y)
        {
            // Both outputs are -1 on every failure path, matching the -1 that marks unset indices.
            x = -1;
            y = -1;
            try
            {
                // Reads the legacy group schema; GetXYIndex_VG reads the VGrid schema instead.
                var schema = RvtGroup.GetSchema();

                if (schema != null)
                {
                    var ent = groupFi.GetEntity(schema);

                    if (ent != null && ent.IsValid())
                    {
                        // The indices live inside an XML-serialized MepSchemaSubclass stored in
                        // the TypeName field. A parse failure or any other exception lands in the
                        // catch and returns false.
                        string serializedObject = ent.Get<string>("TypeName");

                        MepSchemaSubclass subClass = Serializer.DeserializeXml(serializedObject, typeof(MepSchemaSubclass)) as MepSchemaSubclass;

                        if (subClass != null)
                        {

                            // Both indices must be set; a pair with only one index set counts as
                            // having no position.
                            if (subClass.XIndex != -1 && subClass.YIndex != -1)
                            {
                                x = subClass.XIndex;
                                y = subClass.YIndex;

                                return true;
                            }
                        }
                    }
                }
            }
            catch { }

            return false;
        }


        internal static bool GetXYIndex_VG(FamilyInstance groupFi, out int x, out int y)
        {
            x = -1;
            y = -1;
            try
            {
                var schema = Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Schemas.VGridSchema.GetSchema();

                if (schema != null)
                {
                    var ent = groupFi.GetEntity(schema);

                    if (ent != null && ent.IsValid())
                    {
                        // Here the serialized object is read from the ElementInfo field of the
                        // VGrid schema, then checked the same way.
                        string serializedObject = ent.Get<string>("ElementInfo");

                        MepSchemaSubclass subClass = Serializer.DeserializeXml(serializedObject, typeof(MepSchemaSubclass)) as MepSchemaSubclass;

                        if (subClass != null)
                        {

                            if (subClass.XIndex != -1 && subClass.YIndex != -1)
                            {
                                x = subClass.XIndex;
                                y = subClass.YIndex;

                                return true;
                            }
                        }
                    }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Most powerful and accurate method to find a group attached to space
        /// Query all curve driven Generic Model family instances
        /// </summary>
        /// <param name="spatialElement"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetGroupElementsSubComp(SpatialElement spatialElement, ISelectionFilter additionalFilter = null)
        {
            List<FamilyInstance> resultGroupElements = new List<FamilyInstance>();

            Schema schema = VGridSchema.GetSchema();

            if (schema == null)
            {
                return resultGroupElements;
            }

            //create a filter of Generic Model, Curve Driven Family Instance
            List<ElementFilter> filters = new List<ElementFilter>();

            // Only curve-driven Generic Model family instances are candidates; the three filters
            // are combined with AND.
            filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
            filters.Add(new ElementIsCurveDrivenFilter(true));
            filters.Add(new ElementClassFilter(typeof(FamilyInstance)));

            LogicalAndFilter categoryElementFilter = new LogicalAndFilter(filters);



            // Unlike the box-based lookups, this scans only the space's own document, and the
            // whole document rather than the area around the space.
            FilteredElementCollector coll = new FilteredElementCollector(spatialElement.Document);

            var filteredElements = coll.WherePasses(categoryElementFilter).ToElements();

            if (filteredElements.Count > 0)
            {
                foreach (Element ele in filteredElements)
                {
                    if (ele != null)
                    {
                        var ent = ele.GetEntity(schema);

                        if (ent.IsValid())
                        {
                            try
                            {
                                // Membership requires the stored SpaceInfo string to equal the
                                // space's UniqueId. A read that throws simply skips the element.
                                string spaceName = ent.Get<string>("SpaceInfo");

                                if (spaceName == spatialElement.UniqueId)
                                {
                                    // The optional selection filter is applied only after the
                                    // space match succeeds.
                                    if (additionalFilter != null)
                                    {
                                        if (additionalFilter.AllowElement(ele))
                                        {
                                            resultGroupElements.Add(ele as FamilyInstance);
                                        }
                                    }
                                    else
                                    {
                                        resultGroupElements.Add(ele as FamilyInstance);
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }

            }


            return resultGroupElements;
        }

        /// <summary>
        /// GetGroupElements
        /// </summary>
        /// <param name="spatialElement"></param>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetGroupElements(SpatialElement spatialElement, string groupID)
        {
            List<FamilyInstance> resultGroupElements = new List<FamilyInstance>();
            // Legacy counterpart of GetGroupElementsVG: the same expanded box over all returned
            // documents, but matched on the GroupingSchema's GroupName field and with no tolerance
            // set.
            Schema schema = VirtualGrid.Schemas.GroupingSchema.GetSchema();
            if (schema == null)
            {
                return resultGroupElements;
            }
            if (spatialElement != null)
            {
                var bbox = spatialElement.get_BoundingBox(null);

                if (bbox != null)
                {
                    var bboxOutline = new Outline(new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z - 1), new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Max.Z + 1));
                    var bbfilter = new BoundingBoxIntersectsFilter(bboxOutline);
                    var allDocuments = DocumentManager.GetAllDocuments(spatialElement.Document);

                    //go thru all open docs
                    foreach (var doc in allDocuments)
                    {

                        FilteredElementCollector collector = new FilteredElementCollector(doc);

                        IList<Element> elements = collector.WherePasses(bbfilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (var ele in elements)
                        {
                            if (ele != null)
                            {
                                var ent = ele.GetEntity(schema);
                                if (ent.IsValid())
                                {
                                    string groupName = ent.Get<string>(schema.GetField("GroupName"));
                                    if (groupName == groupID)
                                    {
                                        resultGroupElements.Add(ele as FamilyInstance);
                                    }
                                }
                            }
                        }
                    }
                }
            }


            return resultGroupElements;
        }


        /// <summary>
        /// GetGroupElementsFromExtensibleStorageUsingSpace
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="categoryFilter"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetGroupElementsFromExtensibleStorageUsingSpace(FamilyInstance fi, List<ElementFilter> categoryFilter)
        {
            List<FamilyInstance> resultGroupElements = new List<FamilyInstance>();

            Schema schema = null;
            // This default is kept only when fi has neither group field. The schema then stays
            // null and the method returns an empty list.
            string groupID = "*/*--//-*--**/754921";
            RvtGroup.GetGroup(fi);
            // A legacy GroupName takes precedence over a VGrid GroupID, and the schema searched
            // below is the one matching the identifier chosen.
            if (RvtGroup.GetGroup(fi) != RvtGroup.invalidGroup)
            {
                groupID = RvtGroup.GetGroup(fi);
                schema = MySchema.GetSchema(new Guid("AC2D1A6E-012E-487D-A751-B81D63F92ADC"));
            }
            else if (RvtGroup.GetGroupID(fi) != "--INVALID--")
            {
                groupID = RvtGroup.GetGroupID(fi);
                schema = Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Schemas.VGridSchema.GetSchema();
            }


            if (schema == null)
            {
                return resultGroupElements;
            }

            // The space is taken from fi, and its box limits the search in every returned
            // document.
            var space = fi.GetSpatialElement(false);

            if (space != null)
            {
                var bbox = space.get_BoundingBox(null);

                if (bbox != null)
                {
                    // Only the top of the box is raised by one unit; the bottom stays at the
                    // space's minimum, whereas the other box lookups lower it as well.
                    var bboxOutline = new Outline(bbox.Min, new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Max.Z + 1));
                    var bbfilter = new BoundingBoxIntersectsFilter(bboxOutline);


                    var allDocuments = DocumentManager.GetAllDocuments(fi.Document);

                    //go thru all open docs
                    foreach (var doc in allDocuments)
                    {

                        // The caller's category filters are OR-ed together and then AND-ed with
                        // the box filter. They do not depend on doc but are rebuilt for each
                        // document.
                        LogicalOrFilter orFilter = new LogicalOrFilter(categoryFilter);

                        LogicalAndFilter andFilter = new LogicalAndFilter(orFilter, bbfilter);

                        FilteredElementCollector collector = new FilteredElementCollector(doc);

                        IList<Element> elements = collector.WherePasses(andFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (var ele in elements)
                        {
                            if (ele != null)
                            {
                                var ent = ele.GetEntity(schema);
                                if (ent.IsValid())
                                {
                                    // An element matches on GroupName first. When that differs,
                                    // the GroupID field is tried, and a failure in that read just
                                    // leaves the element out.
                                    string groupName = ent.Get<string>(schema.GetField("GroupName"));
                                    if (groupName == groupID)
                                    {
                                        resultGroupElements.Add(ele as FamilyInstance);
                                    }
                                    else
                                    {
                                        //try get id
                                        try
                                        {
                                            groupName = ent.Get<string>(schema.GetField("GroupID"));
                                            if (groupName == groupID)
                                            {
                                                resultGroupElements.Add(ele as FamilyInstance);
                                            }
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            return resultGroupElements;
        }

        /// <summary>
        /// Sorts through group elements and places them in dictionary with groupname as key and List element with all
        /// component of that key
        /// </summary>
        /// <param name="groupElements"></param>
        /// <param name="additionalFilter"></param>
        /// <returns></returns>
        public static Dictionary<string, List<FamilyInstance>> SortToGroups(List<FamilyInstance> groupElements, ISelectionFilter additionalFilter = null)
        {
            // Keys are VGrid GroupIDs, so every element without one lands under "--INVALID--". The
            // schema is checked only so that an unregistered schema returns an empty dictionary.
            Dictionary<string, List<FamilyInstance>> dict = new Dictionary<string, List<FamilyInstance>>();
            List<List<FamilyInstance>> dictList = new List<List<FamilyInstance>>();

            Schema schema = VirtualGrid.Schemas.VGridSchema.GetSchema();

            if (schema == null)
            {
                return dict;
            }

            if (groupElements.Count > 0)
            {
                foreach (FamilyInstance fi in groupElements)
                {
                    if (fi != null)
                    {
                        string key = RvtGroup.GetGroupID(fi);

                        // The key is created before the optional filter runs, so a group whose
                        // elements are all rejected still appears with an empty list.
                        if (!dict.ContainsKey(key))
                        {
                            dict.Add(key, new List<FamilyInstance>());
                        }

                        if (additionalFilter != null)
                        {
                            if (additionalFilter.AllowElement(fi))
                            {
                                dict[key].Add(fi);
                            }
                        }
                        else
                        {
                            dict[key].Add(fi);
                        }

                    }
                }
            }

            return dict;
        }
    }
}

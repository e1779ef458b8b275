/*
 * Keeps sets of family instances laid out on a two-dimensional virtual grid together as groups,
 * using two extensible-storage schemas. The Virtual Grid schema holds a GroupID, SpaceInfo and an
 * ElementInfo XML with grid indices, and the grouping schema from GetSchema holds a GroupName and
 * a TypeName XML with the same kind of indices. Lookups find members either by reading these
 * fields on given elements or by collecting elements whose bounding boxes meet a room or space and
 * matching a stored group key. UpdateGroupElementsXYAuto is the main write path: it adds or
 * removes members to match the required slot count, copies type, parameters and entities from the
 * selected instance to every member, then writes group fields and records member ids with
 * GroupProjectInfoPersistence. Grid indices are 1-based, so slot (x, y) maps to coords[x - 1, y -
 * 1], and -1 means no index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;

using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Schemas;
using Autodesk.Revit.UI.Selection;


namespace Tallenex.Revit.LE.Extentions.InsertElements.Grouping
{
    /// <summary>
    /// All members are static; the group state lives in the schema entities on the elements, not in
    /// this class.
    /// </summary>
    public class RvtGroup
    {
        /// <summary>
        /// Value GetGroup returns when no grouping-schema name can be read; it differs from the
        /// "--INVALID--" value that GetGroupID returns, so each caller compares a lookup with its
        /// own value.
        /// </summary>
        public const string invalidGroup = "-INVALID_GROUP-";

        /// <summary>
        /// Gets elements for the given group ID. Only elements made by Virtual Grid are returned.
        /// </summary>
        /// <param name="spatialElement"></param>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetGroupElementsVG(SpatialElement spatialElement, string groupID)
        {
            // Stays empty when the Virtual Grid schema is not registered, or when spatialElement
            // or its bounding box is null.
            List<FamilyInstance> vgSubcomponents = new List<FamilyInstance>();
            Schema vgSchema = VGridSchema.GetSchema();
            if (vgSchema == null)
            {
                return vgSubcomponents;
            }

            if (spatialElement != null)
            {
                BoundingBoxXYZ bbox = spatialElement.get_BoundingBox(null);
                if (bbox != null)
                {
                    // The search box is the room or space bounding box widened by one unit (a
                    // foot, in internal units) below and above, so members resting on the floor or
                    // at the ceiling still intersect it; e.g. box Z from 0 to 10 becomes -1 to 11.
                    Outline outline = new Outline(
                        new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z - 1),
                        new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Max.Z + 1));

                    BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                    // The extra tolerance is set only in this search; GetGroupElements keeps the
                    // filter default.
                    bbfilter.Tolerance = 0.1;

                    // Every document DocumentManager returns for the room's document is searched,
                    // not only the room's own one.
                    List<Document> documents = DocumentManager.GetAllDocuments(spatialElement.Document);
                    foreach (var doc in documents)
                    {
                        var fec = new FilteredElementCollector(doc);

                        // No category or class filter is applied, so the Virtual Grid entity alone
                        // decides membership.
                        var nonTypeFamilyInstances = fec.WherePasses(bbfilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (var el in nonTypeFamilyInstances)
                        {
                            if (el != null)
                            {
                                Entity e = el.GetEntity(vgSchema);
                                // An element without a Virtual Grid entity gives an invalid Entity
                                // and is skipped; the stored GroupID is then matched by exact
                                // string equality.
                                if (e.IsValid())
                                {
                                    string eGroupId = e.Get<string>(vgSchema.GetField("GroupID"));
                                    if (eGroupId == groupID)
                                    {
                                        vgSubcomponents.Add(el as FamilyInstance);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return vgSubcomponents;
        }

        #region NEW XY
        /// <summary>
        /// Writes the Virtual Grid fields on each inserted element that has an instance, giving all
        /// of them the same group name, grid info, spatial element, binding and extend info while
        /// each keeps its own X and Y index.
        /// </summary>
        public static void MakeGroupSubcomponents(List<InsertedElement> insertedElements, string groupName, VirtualGridInfo gridInfo, SpatialElement spatialElement,
            VirtualGrid.Binding.GroupToGroupBinding binding, LockedGroupExtendInfo extendInfo)
        {
            foreach (var item in insertedElements)
            {
                if (item.Fi == null)
                    continue;
                // The grid info is serialized to XML again for each element, and the same string
                // ends up on each.
                VGridSchema.SetSchemaFieldsSubComponents(item.Fi, groupName, item.XIndex, item.YIndex, Serializer.SerializeXml(gridInfo), spatialElement, binding, extendInfo);
            }
        }

        /// <summary>
        /// Writes grouping-schema fields on each element; unlike MakeGroupSubcomponents it does not
        /// skip items whose Fi is null.
        /// </summary>
        public static void MakeGroupXY(List<InsertedElement> duplicatedElements, SpatialElement spatialElement, string xParameterName,
             VirtualGrid.Binding.GroupToGroupBinding binding, string groupName = "", IVirtualGridManager vgManager = null)
        {
            // A blank name is replaced by one new GUID before the loop, so all elements of this
            // call share it; e.g. three elements with groupName "" all get the same GUID string.
            if (String.IsNullOrWhiteSpace(groupName))
            {
                Guid guid = Guid.NewGuid();
                groupName = guid.ToString();
            }

            foreach (var item in duplicatedElements)
            {
                GroupingSchema.SetSchemaFieldsXY(item.Fi, xParameterName, item.XIndex, item.YIndex, binding, spatialElement, groupName, vgManager);
            }
        }
        #endregion

        /// <summary>
        /// True when the element carries a readable Virtual Grid GroupID or, failing that, a
        /// grouping-schema GroupName; the second lookup goes through GetGroup, which catches no
        /// exceptions.
        /// </summary>
        public static bool IsElementBelongingToAnyGroup(Element el)
        {
            if (GetGroupID(el) != "--INVALID--")
            {
                return true;
            }

            if (GetGroup(el) != RvtGroup.invalidGroup)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the group GUI id. If this method fails, we get INVALID, which means that either this element does not belong to an group, or
        /// we got schema violation.
        /// </summary>
        /// <param name="groupElement"></param>
        /// <returns></returns>
        public static string GetGroupID(Element groupElement)
        {
            // No-group value compared literally by IsElementBelongingToAnyGroup,
            // GetUniqueGroupsFromElements, UpdateGroupElementsXYAuto and
            // GetGroupElementsFromExtensibleStorageUsingSpace, so changing it means changing those
            // checks too.
            string id = "--INVALID--";
            Schema schema = VGridSchema.GetSchema();
            if (schema == null)
            {
                return id;
            }
            Entity e0 = groupElement.GetEntity(schema);
            if (e0.IsValid())
            {
                // The field is read by name; if the read throws, the exception is swallowed and
                // the no-group value is returned.
                try
                {
                    //We can throw an exception
                    id = e0.Get<string>("GroupID");
                }
                catch { }    //nothing to do

            }
            return id;
        }

        public static string GetGroup(Element el)
        {
            // Reads GroupName from the schema found by GetSchema; unlike GetGroupID, no exception
            // is caught here, so any failure of the read reaches the caller, and
            // UpdateGroupElementsXYAuto wraps its call in try.
            Schema schema = GetSchema();
            if (schema != null)
            {
                Entity e = el.GetEntity(schema);
                if (e.IsValid())
                {
                    return e.Get<string>(schema.GetField("GroupName"));
                }
            }

            return invalidGroup;
        }

        /// <summary>
        /// Collects one key per group in first-seen order: the Virtual Grid GroupID when present,
        /// otherwise the grouping-schema GroupName; elements with neither add nothing, and a null
        /// list gives an empty result. Example: A with GroupID "g1", B with only GroupName "n1", C
        /// with GroupID "g1" yields ["g1", "n1"].
        /// </summary>
        public static List<string> GetUniqueGroupsFromElements(List<FamilyInstance> vgSubcomponents)
        {
            List<string> groups = new List<string>();
            if (vgSubcomponents != null)
            {
                foreach (var fi in vgSubcomponents)
                {
                    string groupID = GetGroupID(fi);
                    if (groupID != "--INVALID--")
                    {
                        // Duplicates are found by a linear scan of the result list, so the cost
                        // grows with elements times distinct groups.
                        if (!groups.Any(x => x == groupID))
                        {
                            groups.Add(groupID);
                        }
                    }
                    else
                    {
                        // The name read here is what gets added; the GetGroup call on the next
                        // line only decides whether it is the no-group value.
                        groupID = GetGroup(fi);
                        if (GetGroup(fi) != invalidGroup)
                        {
                            if (!groups.Any(x => x == groupID))
                            {
                                groups.Add(groupID);
                            }
                        }
                    }
                }
            }
            return groups;
        }
        /// <summary>
        /// Updates group of given element (e.g. family instance).
        /// </summary>
        /// <param name="insertManager">a manager for insertion. This parameter could probably be removed.</param>
        /// <param name="fi">added object iwll be updated to family symbol form this family instance</param>
        /// <param name="groupElements">A list of group elements. This list is passed by reference and be updated.</param>
        /// <param name="nrOfItems">Nr of empty spaces</param>
        /// <param name="coords">2D virtual element array, that simulates nr of virtual items for the group</param>
        /// <param name="doc">Revit document</param>
        /// <param name="bindsToGroup">represents a group or instance that this group is binding to (e.g. room or space).</param>
        /// <param name="l">The level we ar workin on</param>
        /// <param name="ungroupElements">Should we ungroup elements</param>
        /// <param name="createHiddenGroup">Wheter to create hidden group</param>
        /// <param name="diffusers">Tells whether we are working on diffuser elements</param>
        /// <param name="createVGGroup"></param>
        /// <returns></returns>
        public static List<InsertedElement> UpdateGroupElementsXYAuto(IElementInsertion insertManager, ref FamilyInstance fi, List<InsertedElement> groupElements,
            int nrOfItems, XYZ[,] coords, Document doc, string bindsToGroup, Level l = null, bool ungroupElements = false, bool createHiddenGroup = true, bool diffusers = false,
            IVirtualGridManager vgManager = null, bool createVGGroup = false)
        {
            int nrOfElements = groupElements.Count; //how many elements do we already have
            int elementsToAdd = 0;                  //if we are short with family instances
            int elementsToDelete = 0;               //if there are too many family instances in a group
            // Example: nrOfItems 6 with 4 members gives delta 2 and elementsToAdd 2; with 8
            // members delta is -2 and elementsToDelete 2.
            int deltaElements = nrOfItems - nrOfElements;  //what is the difference between what needs to be and what already is

            if (deltaElements > 0)
            {
                elementsToAdd = deltaElements;
            }
            else if (deltaElements < 0)
            {
                elementsToDelete = Math.Abs(deltaElements);
            }

            // In every branch type and parameters are copied from fi after the count change, so
            // new members also get fi's values and entities, and fi may by then be another member
            // if the old one was deleted.
            if (deltaElements == 0)
            {
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                UpdateGroupParametersXY(fi, groupElements);
            }
            else if (elementsToAdd != 0)
            {
                // fi and groupElements go by ref: the list gains and loses members, and fi is
                // moved off a deleted element so the copies below still have a live source.
                AddElementsToGroupXY(insertManager, ref fi, elementsToAdd, ref groupElements, coords, doc, l);
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                UpdateGroupParametersXY(fi, groupElements);
            }
            else if (elementsToDelete != 0)
            {
                RemoveElementsFromGroupXYAuto(ref fi, elementsToDelete, ref groupElements, coords);
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                UpdateGroupParametersXY(fi, groupElements);
            }

            // Stays empty if the group name cannot be read or is the no-group value, in which
            // case MakeGroupXY makes up a new GUID name.
            string groupName = "";
            // Members are tagged in the grouping schema with an ObjectToPalceHolder binding to
            // bindsToGroup; the first member's existing name is reused, so running this again on
            // an existing group keeps its name.
            if (!ungroupElements && createHiddenGroup)
            {
                VirtualGrid.Binding.GroupToGroupBinding lGroupBinding = new VirtualGrid.Binding.GroupToGroupBinding(
                                                        VirtualGrid.Binding.GroupToGroupBindingType.ObjectToPalceHolder, bindsToGroup);
                try
                {
                    // An empty list or a failing GetGroup read throws here; the catch then leaves
                    // groupName empty and MakeGroupXY picks a new GUID.
                    groupName = GetGroup(groupElements[0].Fi);
                    if (groupName == RvtGroup.invalidGroup)
                    {
                        groupName = "";
                    }
                }
                catch { }
                // The room or space of fi is stored with the members, and the X parameter name is
                // passed empty.
                RvtGroup.MakeGroupXY(groupElements, ElementInfoCS.GetSpatialElement(fi, false), "", lGroupBinding, groupName, vgManager);
            }

            if (createVGGroup)
            {
                // Virtual Grid tagging uses the PlaceHolderToObject direction, the reverse of the
                // hidden-group binding above.
                VirtualGrid.Binding.GroupToGroupBinding lGroupBinding = new VirtualGrid.Binding.GroupToGroupBinding(
                                                        VirtualGrid.Binding.GroupToGroupBindingType.PlaceHolderToObject, bindsToGroup);
                try
                {
                    // This reads the Virtual Grid GroupID rather than the grouping-schema name,
                    // and it replaces the name read above. The no-group value gets a new GUID.
                    groupName = RvtGroup.GetGroupID(groupElements[0].Fi);
                    if (groupName == "--INVALID--")
                    {
                        groupName = Guid.NewGuid().ToString();
                    }
                }
                catch { }

                // Without a manager there is no grid info or extend info to store, so no Virtual
                // Grid fields are written even when createVGGroup is true.
                if (vgManager != null)
                {
                    RvtGroup.MakeGroupSubcomponents(groupElements, groupName, vgManager.GridInfo, ElementInfoCS.GetSpatialElement(fi, false), lGroupBinding, vgManager.ExtendedInfo);
                }
                
            }

            // Member ids are stored project-wide under a key: the Virtual Grid GroupID of the
            // first member, or its grouping-schema GroupName for diffusers. These reads come after
            // the tagging above, so a name or ID written in this call is already visible; without
            // one the key is that lookup's no-group value.
            if (!diffusers)
            {
                GroupProjectInfoPersistence gp = GroupProjectInfoPersistence.Init(doc, true);

                // The ids are those of all members as they stand after additions and removals.
                gp.SetGroupIds(RvtGroup.GetGroupID(groupElements[0].Fi), InsertedElement.ToElementIds(groupElements));
                gp.Serialize(false);
            }
            else
            {
                GroupProjectInfoPersistence gp = GroupProjectInfoPersistence.Init(doc, true);
                gp.SetGroupIds(RvtGroup.GetGroup(groupElements[0].Fi), InsertedElement.ToElementIds(groupElements));
                gp.Serialize(false);
            }
            return groupElements;
        }


        /// <summary>
        /// Removes elements from a group if empty spaces on the selected host are less then in a group
        /// </summary>
        /// <param name="fi">Selected object</param>
        /// <param name="elementsToDelete">Way to many empty spaces</param>
        /// <param name="groupElements">IN/OUT: List of elements where group items are stored</param>
        /// <param name="coords">2D virtual element array, that simulates nr of virtual items for the group</param>
        private static void RemoveElementsFromGroupXYAuto(ref FamilyInstance fi, int elementsToDelete, ref List<InsertedElement> groupElements, XYZ[,] coords)
        {
            // Counts deletions across both passes; either pass stops once the count reaches
            // elementsToDelete.
            int elementsDeleted = 0;
            // Indices are 1-based, so an index equal to a dimension's length is still inside the
            // grid.
            int xCFlength = coords.GetLength(0);
            int yCFlength = coords.GetLength(1);

            //NEW IMPLEMENTATION
            for (int i = groupElements.Count - 1; i >= 0; i--)
            {
                // The list is walked from the end so RemoveAt(i) shifts only entries already
                // visited.
                var item = groupElements[i];
                if (item != null)
                {
                    // Entries with index -1 have no grid position and are never removed by either
                    // pass.
                    if (item.XIndex != -1 && item.YIndex != -1)
                    {
                        // First case: the slot lies beyond the current grid, e.g. XIndex 4 when
                        // coords has length 3 in its first dimension.
                        if (item.XIndex > xCFlength || item.YIndex > yCFlength)
                        {
                            // When the candidate is the selected instance, fi moves to member 0,
                            // or to member 1 when fi is member 0; with a single member fi stays
                            // put.
                            if (fi.Id == groupElements[i].Fi.Id && groupElements.Count > 0)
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

                            // The selected instance is never deleted here; when fi could not be
                            // moved the element is kept and the walk goes on.
                            if (fi.Id != groupElements[i].Fi.Id)
                            {
                                // The element is deleted from its own document and its entry
                                // removed, keeping the list in step with the model; returning at
                                // the target leaves further surplus in place.
                                ElementInfoCS.DeleteElement(groupElements[i].Fi.Document, groupElements[i].Fi);
                                groupElements.RemoveAt(i);
                                if (++elementsDeleted == elementsToDelete)
                                    return;
                            }
                        }
                        else if (coords[item.XIndex - 1, item.YIndex - 1] == null)
                        {
                            // Second case: the slot lies inside the grid but its virtual point is
                            // null, so no item belongs there; the same reassignment and deletion
                            // rules apply.
                            if (fi.Id == groupElements[i].Fi.Id && groupElements.Count > 0)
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

                            if (fi.Id != groupElements[i].Fi.Id)
                            {
                                ElementInfoCS.DeleteElement(groupElements[i].Fi.Document, groupElements[i].Fi);
                                groupElements.RemoveAt(i);
                                if (++elementsDeleted == elementsToDelete)
                                    return;
                            }
                        }
                    }
                }
            }

            //OLD IMPLEMENTATION
            try
            {
                // Runs only when the first pass fell short of elementsToDelete and continues its
                // count; it deletes non-selected members whose virtual point is null, and any
                // exception, such as an index outside coords, ends the pass and goes to the debug
                // log.
                for (int i = groupElements.Count - 1; i >= 0; i--)
                {
                    var item = groupElements[i];
                    if (item != null)
                    {
                        if (item.XIndex != -1 && item.YIndex != -1)
                        {
                            if (item.XIndex <= xCFlength || item.YIndex <= yCFlength)
                            {
                                if (fi.Id != groupElements[i].Fi.Id && coords[item.XIndex - 1, item.YIndex - 1] == null)
                                {
                                    ElementInfoCS.DeleteElement(groupElements[i].Fi.Document, groupElements[i].Fi);
                                    groupElements.RemoveAt(i);

                                    if (++elementsDeleted == elementsToDelete)
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("private static void RemoveElementsFromGroupXYAuto(FamilyInstance fi, int elementsToDelete, ref List<InsertedElement> groupElements, XYZ[,] coords)", ex);
            }
        }



        /// <summary>
        /// Adds elements to the group, if there are more empty spaces on the host object then group includes
        /// </summary>
        /// <param name="insertManager">a manager for insertion. This parameter could probably be removed.</param>
        /// <param name="fi">added object will be updated to family symbol form this family instance</param>
        /// <param name="elementsToAdd">Nr of elements to add</param>
        /// <param name="groupElements">IN/OUT: List of elements where group items are stored</param>
        /// <param name="coords">2D virtual element array, that simulates nr of virtual items for the group</param>
        /// <param name="doc">Revit document</param>
        /// <param name="l">The level we ar workin on</param>
        private static void AddElementsToGroupXY(IElementInsertion insertManager, ref FamilyInstance fi, int elementsToAdd, ref List<InsertedElement> groupElements, XYZ[,] coords,
            Document doc, Level l = null)
        {
            // The room or space of fi gives the outline for floor, ceiling and roof insertion, the
            // level for level-based families and the midpoint for wall insertion; when it or its
            // box is null the outline stays null.
            var spatialElement = ElementInfoCS.GetSpatialElement(fi, false);
            Outline spatialElBBoxOutline = null;
            if (spatialElement != null)
            {

                var bbox = spatialElement.get_BoundingBox(null);
                if (bbox != null)
                { // Generate a BBoxOutline with the BBoxes maximum and minimum values
                    spatialElBBoxOutline = FilteredElementCollectorUtilities.GetOutline(bbox);


                }
            }
            
            
            // The hosting behavior of fi's type picks the insertion call used for every new
            // element.
            FamilyHostingBehavior fhb = ElementInfoCS.GetFamilyHostingBehavior(fi.Symbol);

            // Counts elements actually created; compared with elementsToAdd only after the whole
            // scan.
            int alreadyAdded = 0;

            // Scan all virtual points, but only those that are not already taken away

            for (int i = 0; i < coords.GetLength(0); i++)
            {
                // Every cell is visited and cell [i, j] is slot (i + 1, j + 1); the scan does not
                // stop at elementsToAdd, so each free slot with a virtual point is filled and any
                // surplus is trimmed at the end.
                for (int j = 0; j < coords.GetLength(1); j++)
                {
                    // A slot is free when no member has that index pair.
                    if (!groupElements.Any(x => x.XIndex == (i + 1) && x.YIndex == (j + 1)))
                    {
                        if (coords[i, j] != null)
                        {
                            List<InsertedElement> duplicatedElement = new List<InsertedElement>();
                            // The default insert point lies one unit below the virtual point; the
                            // level-based case resets it to the exact point, and hosted calls get
                            // both the virtual point and this lowered one.
                            var point = new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z - 1);
                            // Hosting behaviors without a case leave duplicatedElement empty, so
                            // nothing is added for that slot.
                            switch (fhb)
                            {
                                case Autodesk.Revit.DB.FamilyHostingBehavior.Generic:    // Based on Level

                                    // The level comes from the room or space, or stays null
                                    // without one; the l argument is not used on this path.
                                    Level level = null;
                                    if (spatialElement != null)
                                    {
                                        level = ElementInfoCS.GetLevel(spatialElement);
                                    }
                                    point = new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z);
                                   
                                    // A null result adds nothing to the list or the count.
                                    InsertedElement ie = insertManager.AddNoneSingle(doc, point, fi.Symbol, i + 1, j + 1, level);
                                    if (ie != null)
                                    {
                                        duplicatedElement.Add(ie);
                                    }
                                    break;

                                case Autodesk.Revit.DB.FamilyHostingBehavior.Wall:
                                    // Only a wall-based insertion manager places anything here;
                                    // otherwise the slot stays empty in this call.
                                    if (insertManager.WallBased)
                                    {  // Re-Host if it was wall based, else (if face-based), still work on the wall.
                                        // The room midpoint is passed with the manager's host cast
                                        // to Wall, which yields null for a host that is not a
                                        // Wall.
                                        XYZ elementMidPoint = MyGeometry.GetBoundingBoxMidPoint(spatialElement);
                                        insertManager.AddWallSingle(doc, fi.Symbol, duplicatedElement,
                                            true, doc, coords[i, j], point, i + 1, j + 1, insertManager.Host as Wall, elementMidPoint, l);
                                    }
                                    break;
                                case Autodesk.Revit.DB.FamilyHostingBehavior.Floor:


                                    // Floor, ceiling and roof insertion receive the room or space
                                    // outline, which is null when there is no room or bounding
                                    // box.
                                    insertManager.AddFloorSingle(doc, fi.Symbol, duplicatedElement, true, doc, coords[i, j], point, i + 1, j + 1, l, spatialElBBoxOutline);

                                    break;
                                case Autodesk.Revit.DB.FamilyHostingBehavior.Ceiling:
                                    insertManager.AddCeilingSingle(doc, fi.Symbol, duplicatedElement, true, doc, coords[i, j], point, i + 1, j + 1, l, spatialElBBoxOutline);

                                    break;

                                case Autodesk.Revit.DB.FamilyHostingBehavior.RoofSoffit:

                                    insertManager.AddRoofSingle(doc, fi.Symbol, duplicatedElement, true, doc, coords[i, j], point, i + 1, j + 1, l, spatialElBBoxOutline);

                                    break;
                                case Autodesk.Revit.DB.FamilyHostingBehavior.Face:

                                    // Face-based families on a non-wall manager are hosted on
                                    // ceilings found near the point; otherwise the wall path is
                                    // used.
                                    if (!insertManager.WallBased)
                                    {


                                        // The search reaches from the lowered point to one unit
                                        // above the room box top; e.g. point Z 8 and box top 10
                                        // give 10 - 8 + 1 = 3, and without a box 2.0 is used.
                                        double tolerance = 2.0d;
                                        if (spatialElBBoxOutline != null)
                                        {
                                            tolerance = spatialElBBoxOutline.MaximumPoint.Z - point.Z;
                                            tolerance = tolerance + 1;
                                        }

                                        FilteredElementCollector fec = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(doc, point, tolerance);

                                        // Only ceiling instances are offered as hosts.
                                        fec = fec.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
                                        insertManager.AddFaceSingle(doc, fi.Symbol, duplicatedElement, true, doc, coords[i, j], point, i + 1, j + 1, l, fec);
                                    }
                                    else
                                    {

                                        XYZ elementMidPoint = MyGeometry.GetBoundingBoxMidPoint(spatialElement);
                                        insertManager.AddWallSingle(doc, fi.Symbol, duplicatedElement,
                                            true, doc, coords[i, j], point, i + 1, j + 1, insertManager.Host as Wall, elementMidPoint, l);

                                    }

                                    break;
                            }

                            // An insertion call may add zero or more elements; all are counted and
                            // appended, and their indices mark the slot as taken for later checks.
                            alreadyAdded += duplicatedElement.Count;
                            groupElements.AddRange(duplicatedElement);
                        }
                    }
                    else if (coords[i, j] == null)
                    {
                        // A member on a slot whose virtual point is now null is deleted; fi moves
                        // to member 0, or member 1 when fi is member 0, and any exception is
                        // swallowed.
                        try // to really place it down
                        {
                            FamilyInstance fi2 = groupElements.Find(x => x.XIndex == (i + 1) && x.YIndex == (j + 1)).Fi;
                            int foundItemIndex = -1;
                            // The entry is found from the end by element id, so with duplicate
                            // entries the last one is removed.
                            for (int k = groupElements.Count - 1; k >= 0; k--)
                            {
                                if (groupElements[k].Fi.Id == fi2.Id)
                                {
                                    foundItemIndex = k;
                                    break;
                                }
                            }

                            if (foundItemIndex != -1)
                            {
                                if (fi2.Id == fi.Id)
                                {
                                    if (foundItemIndex != 0)
                                    {
                                        fi = groupElements[0].Fi;
                                    }
                                    else if (groupElements.Count > 1)
                                    {
                                        fi = groupElements[1].Fi;
                                    }
                                }

                                ElementInfoCS.DeleteElement(doc, fi2);
                                groupElements.RemoveAt(foundItemIndex);
                            }
                        }
                        catch { }
                    }
                }
            }

            // Trim when more were created than requested: members whose index exceeds a grid
            // dimension are deleted, walking from the end. Example: 2 requested and 3 free slots
            // filled gives alreadyAdded 3; then any member with XIndex above coords.GetLength(0)
            // or YIndex above GetLength(1) is removed, while slots inside the grid stay even if
            // over count.
            if (alreadyAdded > elementsToAdd)
            {
                int xCFlength = coords.GetLength(0);
                int yCFlength = coords.GetLength(1);
                for (int i = groupElements.Count - 1; i >= 0; i--)
                {
                    if (groupElements[i].XIndex > xCFlength || groupElements[i].YIndex > yCFlength)
                    {
                        // Here fi moves to the previous member, or to member 1 when fi is member
                        // 0, and the old element is deleted afterwards in every case.
                        if (groupElements[i].Fi.Id == fi.Id)
                        {
                            if (i != 0)
                            {
                                fi = groupElements[i-1].Fi;
                            }
                            else if (groupElements.Count > 1)
                            {
                                fi = groupElements[1].Fi;
                            }
                        }
                        ElementInfoCS.DeleteElement(doc, groupElements[i].Fi);
                        groupElements.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Sets selected item as group symbol, if it is not already set as group symbol
        /// </summary>
        /// <param name="fi">Selected object</param>
        /// <param name="groupElements">IN/OUT: List of elements where group items are stored</param>
        public static void UpdateFamilySymbolIfNeededXY(FamilyInstance fi, IEnumerable<InsertedElement> groupElements)
        {
            // Each member whose type differs from fi's gets its own global transaction; a failed
            // ChangeTypeId is swallowed and the transaction still committed, so one failing member
            // does not stop the rest, and matching members open no transaction.
            foreach (var item in groupElements)
            {
                if (item.Fi.Symbol.Id != fi.Symbol.Id)
                {
                    GlobalTransaction.StartTransaction();
                    try { item.Fi.ChangeTypeId(fi.Symbol.Id); }
                    catch { }
                    GlobalTransaction.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Sets selected item as group symbol, if it is not already set as group symbol
        /// </summary>
        /// <param name="fi">Selected object</param>
        /// <param name="groupElements">IN/OUT: List of elements where group items are stored</param>
        public static void UpdateFamilySymbolIfNeeded(FamilyInstance fi, List<FamilyInstance> groupElements)
        {
            // Same rule for a plain list of instances.
            foreach (var item in groupElements)
            {


                if (item.Symbol.Id != fi.Symbol.Id)
                {
                    GlobalTransaction.StartTransaction();

                    try { item.ChangeTypeId(fi.Symbol.Id); }
                    catch { }
                    GlobalTransaction.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Updates parameters of all group elements with selected, host family instance.
        /// </summary>
        /// <param name="fi">Selected object</param>
        /// <param name="groupElements">IN/OUT: List of elements where group items are stored</param>
        public static void UpdateGroupParametersXY(FamilyInstance fi, List<InsertedElement> groupElements)
        {
            // The parameter values of fi are captured once and applied to every member, fi itself
            // included when it is in the list.
            var parameters = Parameters.SaveParameters(fi);

            foreach (var item in groupElements)
            {
                Parameters.RestoreParameters(item.Fi, parameters);
            }

            // Copy all entities
            try
            {
                // Every schema entity of fi is then copied to all members; a failure is swallowed
                // and the parameter copy stays. In UpdateGroupElementsXYAuto this runs before
                // MakeGroupXY and MakeGroupSubcomponents, which write each member's own indices
                // and group fields afterwards.
                var entities = EntityUtilities.GetAllEntities(fi);
                EntityUtilities.SetEntities(InsertedElement.ToFamilyInstances(groupElements), entities);
            }
            catch { }
        }

        /// <summary>
        /// Updates parameters of all group elements with selected, host family instance.
        /// </summary>
        /// <param name="fi">Selected object</param>
        /// <param name="groupElements">IN/OUT: List of elements where group items are stored</param>
        public static void UpdateGroupParameters(FamilyInstance fi, List<FamilyInstance> groupElements)
        {
            // Parameters only; entities are not copied here, unlike UpdateGroupParametersXY.
            var parameters = Parameters.SaveParameters(fi);

            foreach (var item in groupElements)
            {
                Parameters.RestoreParameters(item, parameters);
            }
        }

        /// <summary>
        /// Gets group elements from family name. Virtual Grid subcomponents are ignored. XY.
        /// </summary>
        /// <param name="groupElements"></param>
        /// <returns></returns>
        public static List<InsertedElement> GetGroupElementsXY(List<FamilyInstance> groupElements)
        {
            // Instances without both indices in the grouping-schema TypeName are left out, so the
            // result can be shorter than the input; each kept one carries its location point.
            List<InsertedElement> elementLocations = new List<InsertedElement>();
            int x;
            int y = -1;
            foreach (FamilyInstance fi in groupElements)
            {
                if (GetXYIndex(fi, out x, out y))
                {
                    elementLocations.Add(new InsertedElement(
                       fi,
                       MyGeometry.GetLocationPointPoint(fi),
                       x,
                       y
                   ));
                }
            }
            return elementLocations;
        }


        /// <summary>
        /// Gets group elements from Virtual Grid subcomponents. Uses schema fields. XY.
        /// </summary>
        /// <param name="groupElements"></param>
        /// <returns></returns>
        public static List<InsertedElement> GetGroupElementsXY_VGGrid(List<FamilyInstance> groupElements)
        {
            // Indices come from the Virtual Grid ElementInfo field instead, so this and
            // GetGroupElementsXY can return different subsets of the same input.
            List<InsertedElement> elementLocations = new List<InsertedElement>();
            int x;
            int y = -1;
            foreach (FamilyInstance fi in groupElements)
            {

                if (GetXYIndex_VG(fi, out x, out y))
                {
                    elementLocations.Add(
                            new InsertedElement(fi, MyGeometry.GetLocationPointPoint(fi), x, y));
                }
            }
            return elementLocations;
        }

        public static Schema GetSchema()
        {
            // The schema is looked up by a fixed GUID, the same one
            // GetGroupElementsFromExtensibleStorageUsingSpace passes directly.
            return MySchema.GetSchema(new Guid("AC2D1A6E-012E-487D-A751-B81D63F92ADC"));
        }

        #region XY values
        internal static bool GetXYIndex(FamilyInstance groupFi, out int x, out int y)
        {
            // Both outputs stay -1 unless the method returns true.
            x = -1;
            y = -1;

            try
            {
                Schema schema = RvtGroup.GetSchema();
                if (schema != null)
                {
                    Entity lEntity = groupFi.GetEntity(schema);
                    if (lEntity != null)
                    {
                        if (lEntity.IsValid())
                        {
                            // TypeName holds XML of a MepSchemaSubclass; a failed read or
                            // deserialization is swallowed and gives false.
                            string schemaValue = lEntity.Get<string>("TypeName");
                            var retval = Serializer.DeserializeXml(schemaValue, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                            if (retval != null)
                            {
                                // Both indices must be set; a single -1 is enough for false.
                                if (retval.XIndex != -1 && retval.YIndex != -1)
                                {
                                    x = retval.XIndex;
                                    y = retval.YIndex;
                                    return true;
                                }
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
                Schema schema = VGridSchema.GetSchema();
                if (schema != null)
                {
                    Entity lEntity = groupFi.GetEntity(schema);
                    if (lEntity != null)
                    {
                        if (lEntity.IsValid())
                        {
                            // ElementInfo holds the same kind of MepSchemaSubclass XML as TypeName
                            // in the grouping schema.
                            string schemaValue = lEntity.Get<string>("ElementInfo");
                            var retval = Serializer.DeserializeXml(schemaValue, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                            if (retval != null)
                            {
                                if (retval.XIndex != -1 && retval.YIndex != -1)
                                {
                                    x = retval.XIndex;
                                    y = retval.YIndex;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return false;
        }
        #endregion


        #region Old functions!


        /// <summary>
        /// Finds Virtual Grid members by room or space rather than by group: curve-driven
        /// generic-model family instances in the spatial element's own document whose SpaceInfo
        /// equals its UniqueId; only that document is searched, unlike GetGroupElementsVG.
        /// </summary>
        public static List<FamilyInstance> GetGroupElementsSubComp(SpatialElement spatialElement, ISelectionFilter additionalFilter = null)
        {
            List<FamilyInstance> vgSubcomponents = new List<FamilyInstance>();
            Schema vgSchema = VGridSchema.GetSchema();
            if (vgSchema == null)
            {
                return vgSubcomponents;
            }
            // All three filters must pass for an element to be collected.
            List<ElementFilter> filters = new List<ElementFilter>();
            filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
            filters.Add(new ElementIsCurveDrivenFilter(true));          // We need this one, curve driven family
            filters.Add(new ElementClassFilter(typeof(FamilyInstance)));    //We need only family instances
            LogicalAndFilter lFilter = new LogicalAndFilter(filters);

            FilteredElementCollector fec = new FilteredElementCollector(spatialElement.Document);


            var genericCurveDriven = fec.WherePasses(lFilter).ToElements();

            if (genericCurveDriven.Count > 0)
            {
                foreach (var item in genericCurveDriven)
                {
                    if (item != null)
                    {
                        Entity entity = item.GetEntity(vgSchema);
                        if (entity.IsValid())
                        {
                            try
                            {
                                string spaceInfoString = entity.Get<string>("SpaceInfo");
                                // A failing SpaceInfo read throws inside the try and the element
                                // is just skipped.
                                if (spaceInfoString == spatialElement.UniqueId)
                                {
                                    // additionalFilter, when given, can still reject a matching
                                    // element.
                                    if (additionalFilter != null)
                                    {
                                        if (additionalFilter.AllowElement(item))
                                        {
                                            vgSubcomponents.Add(item as FamilyInstance);
                                        }
                                    }
                                    else
                                    {
                                        vgSubcomponents.Add(item as FamilyInstance);
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }
            }

            return vgSubcomponents;
        }

        /// <summary>
        /// Same box search as GetGroupElementsVG but against the schema from GroupingSchema; an
        /// element matches when its GroupName or, failing that, its GroupID equals groupID, and no
        /// extra tolerance is set.
        /// </summary>
        public static List<FamilyInstance> GetGroupElements(SpatialElement spatialElement, string groupID)
        {
            List<FamilyInstance> vgSubcomponents = new List<FamilyInstance>();
            Schema gSchema = GroupingSchema.GetSchema();
            if (gSchema == null)
            {
                return vgSubcomponents;
            }

            if (spatialElement != null)
            {
                BoundingBoxXYZ bbox = spatialElement.get_BoundingBox(null);
                if (bbox != null)
                {
                    Outline outline = new Outline(
                        new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z - 1),
                        new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Max.Z + 1));

                    BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);

                    List<Document> documents = DocumentManager.GetAllDocuments(spatialElement.Document);
                    foreach (var doc in documents)
                    {
                        var fec = new FilteredElementCollector(doc);
                        var genericCurveDriven = fec.WherePasses(bbfilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (var el in genericCurveDriven)
                        {
                            if (el != null)
                            {
                                Entity e = el.GetEntity(gSchema);
                                if (e.IsValid())
                                {
                                    string eGroupName = e.Get<string>(gSchema.GetField("GroupName"));
                                    if (eGroupName == groupID)
                                    {
                                        vgSubcomponents.Add(el as FamilyInstance);
                                    }
                                    else
                                    {
                                        // The GroupID read sits in a try so a throwing read just
                                        // leaves the element out.
                                        try
                                        {
                                            eGroupName = e.Get<string>(gSchema.GetField("GroupID"));    //Alternative way
                                            if (eGroupName == groupID)
                                            {
                                                vgSubcomponents.Add(el as FamilyInstance);
                                            }
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return vgSubcomponents;
        }

        /// <summary>
        /// Finds the other members of fi's group inside its room or space; the key and schema come
        /// from fi, grouping-schema GroupName first and Virtual Grid GroupID second, the reverse of
        /// the order in GetUniqueGroupsFromElements.
        /// </summary>
        public static List<FamilyInstance> GetGroupElementsFromExtensibleStorageUsingSpace(FamilyInstance fi, List<ElementFilter> categoryFilter)
        {
            List<FamilyInstance> groupInstances = new List<FamilyInstance>();

            Schema gSchema = null;

            // Placeholder key; when neither lookup succeeds gSchema stays null and the method
            // returns before the key is ever compared.
            string nameOfGroup = "*/*--//-*--**/754921#$#@%^%$&%^^&##$*&**$%@#%@#@#%$#$";
            if (GetGroup(fi) != RvtGroup.invalidGroup)
            {
                nameOfGroup = GetGroup(fi);
                gSchema = MySchema.GetSchema(new Guid("AC2D1A6E-012E-487D-A751-B81D63F92ADC"));
            }
            else if (GetGroupID(fi) != "--INVALID--")
            {
                nameOfGroup = GetGroupID(fi);
                gSchema = VGridSchema.GetSchema();
            }

            // An ungrouped fi, or one whose schema is not registered, gives an empty list.
            if (gSchema == null)
            {
                return groupInstances;
            }
            SpatialElement space = ElementInfoCS.GetSpatialElement(fi, false);


            if (space != null)
            {
                BoundingBoxXYZ bbox = space.get_BoundingBox(null);
                if (bbox != null)
                {
                    // Only the top of the box is raised by one unit; the bottom stays at the box
                    // minimum, unlike the other box searches.
                    Outline outline = new Outline(
                        bbox.Min,
                        new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Max.Z + 1));

                    BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);

                    List<Document> documents = DocumentManager.GetAllDocuments(fi.Document); //This must be added because we can insert group in MEP Elements
                    foreach (var doc in documents)
                    {
                        // An element must match one of the given category filters and intersect
                        // the box; the combined filter is rebuilt for each document.
                        LogicalOrFilter logicalOrFilter = new LogicalOrFilter(categoryFilter);
                        LogicalAndFilter andFilter = new LogicalAndFilter(logicalOrFilter, bbfilter);

                        var fec = new FilteredElementCollector(doc);
                        var myEls = fec.WherePasses(andFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                        foreach (var el in myEls)
                        {
                            if (el != null)
                            {
                                Entity e = el.GetEntity(gSchema);
                                if (e.IsValid())
                                {
                                    // GroupName is compared first, with GroupID as a second chance
                                    // inside a try, for whichever schema was chosen above.
                                    string eGroupName = e.Get<string>(gSchema.GetField("GroupName"));
                                    if (eGroupName == nameOfGroup)
                                    {
                                        groupInstances.Add(el as FamilyInstance);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            eGroupName = e.Get<string>(gSchema.GetField("GroupID"));    //Alternative way
                                            if (eGroupName == nameOfGroup)
                                            {
                                                groupInstances.Add(el as FamilyInstance);
                                            }
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return groupInstances;
        }

        /// <summary>
        /// Buckets instances by Virtual Grid GroupID; instances with no readable ID share the
        /// "--INVALID--" bucket and null entries are skipped, and a missing schema or empty list
        /// gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, List<FamilyInstance>> SortToGroups(List<FamilyInstance> groupElements, ISelectionFilter additionalFilter = null)
        {
            Dictionary<string, List<FamilyInstance>> groups = new Dictionary<string, List<FamilyInstance>>();

            Schema vgSchema = VGridSchema.GetSchema();
            if (vgSchema == null)
            {
                return groups;
            }

            if (groupElements.Count > 0)
            {
                foreach (FamilyInstance fi in groupElements)
                {
                    if (fi != null)
                    {
                        string groupId = GetGroupID(fi);
                        // The key is added before additionalFilter is checked, so a group whose
                        // members are all rejected still appears with an empty list.
                        if (!groups.ContainsKey(groupId))
                            groups.Add(groupId, new List<FamilyInstance>());
                        if (additionalFilter != null)
                        {
                            if (additionalFilter.AllowElement(fi))
                            {
                                groups[groupId].Add(fi);
                            }
                        }
                        else
                        {
                            groups[groupId].Add(fi);
                        }
                    }
                }
            }
            return groups;
        }

        #endregion
    }
}

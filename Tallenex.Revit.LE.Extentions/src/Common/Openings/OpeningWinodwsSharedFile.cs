/*
 * Places opening family instances in host-document walls for windows that come either from linked
 * documents or from the current document, and works out which wall/window pairs still need one.
 * InsertOpening does all its work in one Transaction. It builds a search outline from the window's
 * bounding box, moved into host coordinates by each link instance when link data is given, and
 * collects the walls and windows that intersect it. For each qualifying wall it picks or creates a
 * FamilySymbol of the measured size, places an instance in a SubTransaction, and stores an
 * OpeningInfo in OpeningsProjectInfoPersistence before serializing.
 * FindNewNeededOpeningsInCurrentDoc runs the same wall search without changing the model and
 * returns unplaced OpeningInfo records carrying fresh GUIDs. In both methods a null
 * LinkedDocumentInformationData selects the current-document path, and "-1" is stored where a link
 * instance UniqueId would go.
 */
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    public class OpeningWinodwsSharedFile
    {
        /// <summary>
        /// Returns the last instance created over all link entries and walls, or null if none was
        /// made. The ref openingInfo ends up pointing at the record of the last placed opening.
        /// lastSymbol is only handed to CreateNewType by reference. Exceptions are logged rather
        /// than thrown, and the transaction is committed either way, so instances made before a
        /// failure remain in the model.
        /// </summary>
        public static FamilyInstance InsertOpening(Document currentDocument, List<LinkedDocumentInformation> LinkedDocumentInformationData, FamilySymbol openingFs, Forms.NewTypeNaming ntn, ref string lastSymbol, OpeningsProjectInfoPersistence openingsPersistance, Element linkedWindow, ref OpeningInfo openingInfo)
        {
            // Shared across every link entry and wall loop. It is only reassigned when
            // NewFamilyInstance succeeds, which is what the previousFi comparisons rely on.
            FamilyInstance openingFi = null;
            // Keeps the caller's reference so later code can tell whether openingInfo has already
            // been replaced. After the first replacement, ReferenceEquals is false and
            // RemoveOpeningInfo is not called again.
            OpeningInfo callerOpeningInfo = openingInfo;
            // One transaction spans every wall. Start and Commit sit outside the try, so a failure
            // inside still ends in a commit of whatever was created.
            Transaction tr = new Transaction(currentDocument, "Insert Opening");
            tr.Start();
            try
            {
                //get bounding box of linked window
                BoundingBoxXYZ linkedWindowBBox = linkedWindow.get_BoundingBox(null);
                // With no bounding box, nothing is searched or serialized; the empty transaction
                // is committed and null is returned.
                if (linkedWindowBBox != null)
                {
                    //transform window location point
                    if (LinkedDocumentInformationData != null)
                    {
                        // The loop below runs once per returned entry, so a window whose link is
                        // placed several times is handled for each placement. An empty list
                        // searches no walls, but Serialize still runs.
                        List<LinkedDocumentInformation> linkedDocumentInformations = DocumentManager.GetLinkedDocumentEPP(LinkedDocumentInformationData, linkedWindow);

                        foreach (LinkedDocumentInformation linkedDocumentInformation in linkedDocumentInformations)
                        {
                            //get the point location of the window and transform it to host document
                            XYZ originalLocationPoint = MyGeometry.GetLocationPointPoint(linkedWindow);
                            // The link instance's transform maps the window point from link
                            // coordinates into host coordinates. Its X and Y are later replaced by
                            // the projection onto each wall, while its Z is kept.
                            var originalLocationPointTransformed = linkedDocumentInformation.instance.GetTransform().OfPoint(originalLocationPoint);

                            //create new bounding box transformed to host document
                            //transform bbox
                            XYZ minCorner = linkedDocumentInformation.instance.GetTransform().OfPoint(linkedWindowBBox.Min);
                            // Transforming the two corners separately can swap them on an axis.
                            // For example, a 180° rotation maps Min (0,0) and Max (1,1) to (0,0)
                            // and (-1,-1), so FixBBoxMinMax must reorder them before an Outline is
                            // built from them.
                            XYZ maxCorner = linkedDocumentInformation.instance.GetTransform().OfPoint(linkedWindowBBox.Max);
                            //fix min max
                            BoundingBoxUtilities.FixBBoxMinMax(ref minCorner, ref maxCorner);
                            //get facing orientation
                            var facingOrientation = (linkedWindow as FamilyInstance).FacingOrientation;
                            Outline linkedWindowBBoxOutlineTransformed = new Outline(minCorner, maxCorner);
                            // The outline is widened using the negated facing vector and the link
                            // instance. The same widened outline then drives both the wall and the
                            // window searches.
                            BoundingBoxUtilities.ExpandBBoxTwoTimes(ref linkedWindowBBoxOutlineTransformed, facingOrientation.Negate(), linkedDocumentInformation.instance);

                            // Matches elements whose bounding box intersects the outline. The one
                            // filter is reused for the wall and window collectors.
                            BoundingBoxIntersectsFilter bboxFilter = new BoundingBoxIntersectsFilter(linkedWindowBBoxOutlineTransformed);

                            //collect walls from current doc that intersect that bbox
                            var walls = new FilteredElementCollector(currentDocument);
                            // WhereElementIsNotElementType drops wall types, and OfType<Wall>
                            // drops any wall-category element that is not a Wall.
                            IList<Wall> wallsCollected = walls.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(bboxFilter).OfType<Wall>().ToList();

                            //collect windows from current doc that intersect that bbox
                            var generics = new FilteredElementCollector(currentDocument);
                            // Host windows near the linked window. Each wall passes this list to
                            // CheckIfExistsGoodOpening to decide whether an opening is already
                            // there.
                            IList<Element> genericCollected = generics.OfCategory(BuiltInCategory.OST_Windows).WherePasses(bboxFilter).ToList();

                            // Width and height stay 1 unless GetDimensions overwrites them. These
                            // values choose or create the opening type and are later converted and
                            // written to the instance.
                            double widthFromFa = 1;
                            double heigthFromFa = 1;

                            // Dimensions are read in the linked window's own document, not in the
                            // host document.
                            CommonOpening.GetDimensions(linkedWindow, ref widthFromFa, ref heigthFromFa, linkedWindow.Document);

                            bool hasDimsFromBIParams = CommonOpening.HasValidBuiltinWidthAndHeigthParameters(linkedWindow);
                            //foreach wall, len > 0, height,

                            wallsCollected = CommonOpening.GetValidWallsForLinkedWindow(wallsCollected, linkedDocumentInformation.instance, linkedWindow);

                            // Each wall that passes IsWallValid and has no existing good opening
                            // can receive its own instance, so one window may produce several
                            // openings.
                            foreach (Wall wall in wallsCollected)
                            {
                                if (CommonOpening.IsWallValid(wall))
                                {   //is there already an opening in this wall !!!     
                                    if (!CommonOpening.CheckIfExistsGoodOpening(linkedWindow, wall, genericCollected))
                                    {
                                        //find associated familysymbol
                                        FamilySymbol fs = null;
                                        //find new family symbol for measured dims
                                        if (!CommonOpening.IsDimensionsTypeParam(openingFs))//dims are static, only one type in generic
                                        {
                                            // There are three ways to pick the type. Use openingFs
                                            // as is when its size is not a type parameter. Also
                                            // use it when its size already equals the window's.
                                            // Otherwise search its family for a type with the
                                            // measured width and height.
                                            fs = openingFs;
                                        }
                                        else if (CommonOpening.IsDimensionsEqual(openingFs, linkedWindow))//dims are type, but generic hosted has same
                                        {
                                            fs = openingFs;
                                        }
                                        else
                                        {
                                            // A null result here leads to a new type being created
                                            // just below.
                                            fs = CommonOpening.FindFamilySymbolInFamily(openingFs.Family, widthFromFa, heigthFromFa, currentDocument);
                                        }
                                        //create new family symbol for measured dims
                                        if (fs == null)
                                        {
                                            // CreateNewType fills fs by reference, naming the type
                                            // through ntn and lastSymbol. If fs is still null
                                            // afterwards, this wall gets no opening.
                                            CommonOpening.CreateNewType(currentDocument, openingFs, ntn, ref lastSymbol, linkedWindow, widthFromFa, heigthFromFa, ref fs);
                                        }
                                        //create opening if family symbol was found/created
                                        if (fs != null)
                                        {
                                            // The wall's location curve is used to project the
                                            // window point into the wall's line. For example, a
                                            // window at (5,3,2) and a wall running along the X
                                            // axis at y=0 give (5,0,2).
                                            LocationCurve Lcurve = MyGeometry.GetLocationCurve(wall);
                                            IntersectionResult result = Lcurve.Curve.Project(originalLocationPointTransformed);
                                            // When there is no projection result, this wall is
                                            // skipped.
                                            if (result != null && result.XYZPoint != null)
                                            {
                                                XYZ xyzLocation = new XYZ(result.XYZPoint.X, result.XYZPoint.Y, originalLocationPointTransformed.Z);
                                                try
                                                {
                                                    // The creation step is grouped in its own
                                                    // SubTransaction, which is committed even when
                                                    // creation threw, since those exceptions are
                                                    // swallowed inside.
                                                    SubTransaction subTransInsertOpening = new SubTransaction(currentDocument);
                                                    subTransInsertOpening.Start();
                                                    // If NewFamilyInstance throws, openingFi keeps the
                                                    // previous wall's instance. The check after the
                                                    // commit uses previousFi to tell that nothing new
                                                    // was made here.
                                                    FamilyInstance previousFi = openingFi;
                                                    try
                                                    {
                                                        // The instance is hosted by the wall on the wall's
                                                        // level at the projected point, as non-structural.
                                                        openingFi = currentDocument.Create.NewFamilyInstance(xyzLocation, fs, wall, wall.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                                                        try
                                                        {
                                                            // A zero-vector move is followed by resetting the
                                                            // location point to the projected point. Because
                                                            // this has its own try, failing here does not undo
                                                            // the created instance.
                                                            ElementTransformUtilities.MoveElement(openingFi, XYZ.Zero, true);
                                                            (openingFi.Location as LocationPoint).Point = xyzLocation;
                                                        }
                                                        catch
                                                        { }
                                                    }
                                                    catch
                                                    { }
                                                    subTransInsertOpening.Commit();

                                                    // Post-processing and record keeping happen only for
                                                    // an instance created on this wall.
                                                    if (openingFi != null && openingFi != previousFi)
                                                    {
                                                        //transform curve + flipping
                                                        try
                                                        {
                                                            // Regenerate runs before the flips so the placed
                                                            // instance is current. The two flipFacing calls
                                                            // toggle facing and then restore it, and
                                                            // FlipFacingIfNeeded then decides orientation
                                                            // against the wall.
                                                            ElementTransformUtilities.MoveElement(openingFi, XYZ.Zero, true);
                                                            currentDocument.Regenerate();
                                                            openingFi.flipFacing();
                                                            openingFi.flipFacing();
                                                            CommonOpening.FlipFacingIfNeeded(openingFi, wall);
                                                        }
                                                        catch
                                                        { }

                                                        // Converts the measured sizes to API internal length
                                                        // units. The parameter writes that follow are
                                                        // outside any inner try. If one throws, the outer
                                                        // catch skips storing this wall's record, but the
                                                        // instance stays.
                                                        double width = MyUnit.CovertToAPI(widthFromFa, currentDocument, UnitType.UT_Length);
                                                        double Height = MyUnit.CovertToAPI(heigthFromFa, currentDocument, UnitType.UT_Length);

                                                        //set height and width
                                                        ElementInfoCS.SetParameterValue(openingFi, BuiltInParameter.FAMILY_HEIGHT_PARAM, Height);
                                                        ElementInfoCS.SetParameterValue(openingFi, BuiltInParameter.FAMILY_WIDTH_PARAM, width);

                                                        try
                                                        {
                                                            // Another zero-vector move, this time after width
                                                            // and height have been set.
                                                            ElementTransformUtilities.MoveElement(openingFi, XYZ.Zero, true);
                                                        }
                                                        catch
                                                        { }

                                                        // The caller's old record is removed before the
                                                        // first new one is stored; records of earlier walls
                                                        // stay. Storage is keyed by the new instance's
                                                        // UniqueId.
                                                        if (object.ReferenceEquals(openingInfo, callerOpeningInfo))
                                                            openingsPersistance.RemoveOpeningInfo(openingInfo);
                                                        // The new record holds the opening, window, link
                                                        // instance and wall UniqueIds and the element id.
                                                        // newOpeningUID is copied from the record it
                                                        // replaces, so the caller's value passes down to
                                                        // every later record.
                                                        openingInfo = new OpeningInfo(openingFi.UniqueId, linkedWindow.UniqueId, linkedDocumentInformation.instance.UniqueId, wall.UniqueId, openingInfo.newOpeningUID, openingFi.Id.IntegerValue, true);
                                                        // The record is filled from the placed instance,
                                                        // then stored under that instance's UniqueId.
                                                        openingInfo.FillOpeningInfo(openingFi);
                                                        openingsPersistance.SetOpeningInfo(openingFi.UniqueId, openingInfo);
                                                    }
                                                }
                                                catch
                                                { }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        // Runs once after all link entries. It sits inside the try, so an
                        // exception earlier leaves the new records unserialized.
                        openingsPersistance.Serialize(false);
                    }
                    else
                    {
                        //there isnt any linked doc information, so there are no loaded linked docs
                        //get locationpoint
                        XYZ originalLocationPoint = MyGeometry.GetLocationPointPoint(linkedWindow);
                        // The window lives in the current document, so its point and box are used
                        // without a transform.
                        XYZ transformedLocationPoint = originalLocationPoint;

                        // No FixBBoxMinMax call here, because the corners are not transformed and
                        // keep their order.
                        XYZ minCorner = linkedWindowBBox.Min;
                        XYZ maxCorner = linkedWindowBBox.Max;
                        //get facing orientation
                        var facingOrientation = (linkedWindow as FamilyInstance).FacingOrientation;
                        Outline linkedWindowBBoxOutlineTransformed = new Outline(minCorner, maxCorner);
                        // null takes the place of a link instance, since there is no link here.
                        BoundingBoxUtilities.ExpandBBoxTwoTimes(ref linkedWindowBBoxOutlineTransformed, facingOrientation.Negate(), null);

                        BoundingBoxIntersectsFilter bboxFilter = new BoundingBoxIntersectsFilter(linkedWindowBBoxOutlineTransformed);

                        //collect walls from current doc that intersect that bbox
                        var walls = new FilteredElementCollector(currentDocument);
                        IList<Wall> wallsCollected = walls.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(bboxFilter).OfType<Wall>().ToList();
                        // The wall check uses the local-window variant instead of
                        // GetValidWallsForLinkedWindow.
                        wallsCollected = CommonOpening.GetValidWallsForLocalWindow(wallsCollected, linkedWindow);

                        //collect windows from current doc that intersect that bbox
                        var generics = new FilteredElementCollector(currentDocument);
                        IList<Element> genericCollected = generics.OfCategory(BuiltInCategory.OST_Windows).WherePasses(bboxFilter).ToList();

                        //direction of window
                        XYZ midPoint = MyGeometry.GetBoundingBoxMidPoint(linkedWindowBBox);
                        Line lineWindow = MyGeometry.NewLineUnbound(currentDocument.Application.Create, midPoint, facingOrientation);

                        double widthFromFa = 1;
                        double heigthFromFa = 1;
                        CommonOpening.GetDimensions(linkedWindow, ref widthFromFa, ref heigthFromFa, linkedWindow.Document);

                        //foreach wall, len > 0, height, 
                        foreach (Wall wall in wallsCollected)
                        {
                            if (CommonOpening.IsWallValid(wall))
                            {
                                //is there already an opening in this wall !!!     
                                if (!CommonOpening.CheckIfExistsGoodOpening(linkedWindow, wall, genericCollected))
                                {
                                    //find associated familysymbol
                                    FamilySymbol fs = null;
                                    // Same type choice as the linked branch: openingFs, a matching
                                    // type in its family, or a newly created type.
                                    if (!CommonOpening.IsDimensionsTypeParam(openingFs))
                                    {
                                        fs = openingFs;
                                    }
                                    else if (CommonOpening.IsDimensionsEqual(openingFs, linkedWindow))
                                    {
                                        fs = openingFs;
                                    }
                                    else
                                    {
                                        fs = CommonOpening.FindFamilySymbolInFamily(openingFs.Family, widthFromFa, heigthFromFa, currentDocument);
                                    }
                                    //create new family symbol for measured dims
                                    if (fs == null)
                                    {
                                        CommonOpening.CreateNewType(currentDocument, openingFs, ntn, ref lastSymbol, linkedWindow, widthFromFa, heigthFromFa, ref fs);
                                    }

                                    //create opening
                                    if (fs != null)
                                    {
                                        LocationCurve Lcurve = MyGeometry.GetLocationCurve(wall);
                                        // Projects the untransformed window point onto the wall
                                        // curve. Z again comes from the window point.
                                        IntersectionResult result = Lcurve.Curve.Project(transformedLocationPoint);
                                        if (result != null && result.XYZPoint != null)
                                        {
                                            XYZ xyzLocation = new XYZ(result.XYZPoint.X, result.XYZPoint.Y, transformedLocationPoint.Z);
                                            try
                                            {
                                                SubTransaction subTransInsertOpening = new SubTransaction(currentDocument);
                                                subTransInsertOpening.Start();
                                                // As in the linked branch, previousFi is what shows
                                                // whether this wall produced a new instance.
                                                FamilyInstance previousFi = openingFi;
                                                try
                                                {
                                                    openingFi = currentDocument.Create.NewFamilyInstance(xyzLocation, fs, wall, wall.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                                                    try
                                                    {
                                                        ElementTransformUtilities.MoveElement(openingFi, XYZ.Zero, true);
                                                        (openingFi.Location as LocationPoint).Point = xyzLocation;
                                                    }
                                                    catch
                                                    { }
                                                }
                                                catch
                                                { }
                                                subTransInsertOpening.Commit();

                                                // Orientation, size and record updates run only for
                                                // an instance created on this wall.
                                                if (openingFi != null && openingFi != previousFi)
                                                {
                                                    //transform curve + flipping
                                                    try
                                                    {
                                                        ElementTransformUtilities.MoveElement(openingFi, XYZ.Zero, true);
                                                        currentDocument.Regenerate();
                                                        openingFi.flipFacing();
                                                        openingFi.flipFacing();
                                                        CommonOpening.FlipFacingIfNeeded(openingFi, wall);
                                                    }
                                                    catch
                                                    { }

                                                    // Measured sizes are converted to internal length
                                                    // units before being written to the built-in height
                                                    // and width parameters.
                                                    double width = MyUnit.CovertToAPI(widthFromFa, currentDocument, UnitType.UT_Length);
                                                    double Height = MyUnit.CovertToAPI(heigthFromFa, currentDocument, UnitType.UT_Length);

                                                    //set height and width
                                                    ElementInfoCS.SetParameterValue(openingFi, BuiltInParameter.FAMILY_HEIGHT_PARAM, Height);
                                                    ElementInfoCS.SetParameterValue(openingFi, BuiltInParameter.FAMILY_WIDTH_PARAM, width);

                                                    try
                                                    {
                                                        ElementTransformUtilities.MoveElement(openingFi, XYZ.Zero, true);
                                                    }
                                                    catch
                                                    { }

                                                    // Only the caller's original record is removed; the
                                                    // records written for earlier walls are kept.
                                                    if (object.ReferenceEquals(openingInfo, callerOpeningInfo))
                                                        openingsPersistance.RemoveOpeningInfo(openingInfo);
                                                    // "-1" is stored in the slot that the linked branch
                                                    // fills with the link instance UniqueId.
                                                    openingInfo = new OpeningInfo(openingFi.UniqueId, linkedWindow.UniqueId, "-1", wall.UniqueId, openingInfo.newOpeningUID, openingFi.Id.IntegerValue, true);
                                                    openingInfo.FillOpeningInfo(openingFi);
                                                    openingsPersistance.SetOpeningInfo(openingFi.UniqueId, openingInfo);
                                                }
                                            }
                                            catch
                                            { }
                                        }
                                    }
                                }
                            }
                        }
                        // Persists the records written for this window's walls.
                        openingsPersistance.Serialize(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and stops processing the remaining walls. The commit below
                // still keeps anything already placed.
                DebugUtilities.WriteLine(ex);
            }
            // Committed whether or not an exception was logged.
            tr.Commit();
            return openingFi;
        }

        /// <summary>
        /// Changes no elements; it only reads the model and builds OpeningInfo records. Each record
        /// uses a new GUID string as both opening and newOpening UID, and an element id of -1.
        /// existingOpenings is queried inside a silent try, so a null list means no records are
        /// added for the walls it would have covered.
        /// </summary>
        public static List<OpeningInfo> FindNewNeededOpeningsInCurrentDoc(List<OpeningInfo> existingOpenings, Document currentDocument, List<LinkedDocumentInformation> LinkedDocumentInformationData, List<Element> allLinkedWindows)
        {
            List<OpeningInfo> newNeededOpenings = new List<OpeningInfo>();
            // The linked path runs when link data is present; the current-document path runs when
            // it is null.
            if (LinkedDocumentInformationData != null)
            {
                //foreach linked window,
                foreach (Element linkedWindow in allLinkedWindows)
                {
                    // A failure on one window is logged, and the loop moves on to the next window.
                    try
                    {
                        //get bounding box of linked window
                        BoundingBoxXYZ linkedWindowBBox = linkedWindow.get_BoundingBox(null);
                        //transform window location point
                        if (linkedWindowBBox != null)
                        {
                            // Called again for each window that has a bounding box, before its
                            // walls are searched.
                            OpeningsProjectInfoPersistence.Init(currentDocument, true);
                            List<LinkedDocumentInformation> linkedDocumentInformations = DocumentManager.GetLinkedDocumentEPP(LinkedDocumentInformationData, linkedWindow);
                            //transform them with linked instance
                            //for each linked instance

                            foreach (LinkedDocumentInformation linkedDocumentInformation in linkedDocumentInformations)
                            {
                                //get the point location of the window and transform it to host document
                                XYZ originalLocationPoint = MyGeometry.GetLocationPointPoint(linkedWindow);
                                var originalLocationPointTransformed = linkedDocumentInformation.instance.GetTransform().OfPoint(originalLocationPoint);

                                //create new bounding box transformed to host document
                                //transform bbox
                                XYZ minCorner = linkedDocumentInformation.instance.GetTransform().OfPoint(linkedWindowBBox.Min);
                                // Transformed corners can swap on rotated links, for example under
                                // a 180° turn. FixBBoxMinMax restores min/max order before the
                                // Outline is built.
                                XYZ maxCorner = linkedDocumentInformation.instance.GetTransform().OfPoint(linkedWindowBBox.Max);
                                //fix min max
                                BoundingBoxUtilities.FixBBoxMinMax(ref minCorner, ref maxCorner);
                                //get facing orientation
                                var facingOrientation = (linkedWindow as FamilyInstance).FacingOrientation;
                                Outline linkedWindowBBoxOutlineTransformed = new Outline(minCorner, maxCorner);
                                // Door-category elements keep the unexpanded outline; only other
                                // categories are widened. The current-document branch below widens
                                // unconditionally.
                                if (linkedWindow.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Doors)
                                {
                                    BoundingBoxUtilities.ExpandBBoxTwoTimes(ref linkedWindowBBoxOutlineTransformed, facingOrientation.Negate(), linkedDocumentInformation.instance);
                                }

                                BoundingBoxIntersectsFilter bboxFilter = new BoundingBoxIntersectsFilter(linkedWindowBBoxOutlineTransformed);

                                //collect walls from current doc that intersect that bbox
                                var walls = new FilteredElementCollector(currentDocument);
                                IList<Wall> wallsCollected = walls.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(bboxFilter).OfType<Wall>().ToList();

                                wallsCollected = CommonOpening.GetValidWallsForLinkedWindow(wallsCollected, linkedDocumentInformation.instance, linkedWindow);

                                //collect windows from current doc that intersect that bbox
                                var generics = new FilteredElementCollector(currentDocument);
                                // Existing host windows near the element. A wall with a good
                                // opening among them is skipped.
                                IList<Element> genericCollected = generics.OfCategory(BuiltInCategory.OST_Windows).WherePasses(bboxFilter).ToList();

                                double widthFromFa = 1;
                                double heigthFromFa = 1;

                                CommonOpening.GetDimensions(linkedWindow, ref widthFromFa, ref heigthFromFa, linkedWindow.Document);

                                //foreach wall, len > 0, height, 
                                foreach (Wall wall in wallsCollected)
                                {
                                    if (CommonOpening.IsWallValid(wall))
                                    {
                                        //is there already an opening in this wall !!!     
                                        if (!CommonOpening.CheckIfExistsGoodOpening(linkedWindow, wall, genericCollected))
                                        {
                                            // The projection serves only as a gate here: a wall
                                            // without one is skipped, and the projected point is
                                            // not stored.
                                            LocationCurve Lcurve = MyGeometry.GetLocationCurve(wall);
                                            IntersectionResult result = Lcurve.Curve.Project(originalLocationPointTransformed);
                                            if (result != null && result.XYZPoint != null)
                                            {
                                                try
                                                {
                                                    //wall is good, width and height also
                                                    bool newOpeningNeeded = true;
                                                    //find if exists old
                                                    if (existingOpenings.Any(x => x.formOpeningFromUID == linkedWindow.UniqueId))
                                                    {
                                                        // A match needs the same window, link instance and
                                                        // wall. The opening counts as existing only if a
                                                        // matching record's opening still resolves to an
                                                        // element in the current document. For example, with
                                                        // two matches where the first element was deleted
                                                        // and the second exists, no new opening is needed.
                                                        List<OpeningInfo> openingsWithSameUID = existingOpenings.FindAll(x => x.formOpeningFromUID == linkedWindow.UniqueId && x.linkedInstancesUID == linkedDocumentInformation.instance.UniqueId && x.openingCutsUID == wall.UniqueId);
                                                        foreach (OpeningInfo openingInfo in openingsWithSameUID)
                                                        {
                                                            Element alreadyExistOpening = ElementInfoCS.GetElement(currentDocument, openingInfo.openingUID);
                                                            if (alreadyExistOpening != null)
                                                            {
                                                                newOpeningNeeded = false;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else
                                                        newOpeningNeeded = true;

                                                    if (newOpeningNeeded)
                                                    {
                                                        // The GUID stands for an opening not yet placed,
                                                        // which is why the element id is -1.
                                                        Guid id = Guid.NewGuid();
                                                        string idString = id.ToString();
                                                        bool hasDimsFromBIParams = CommonOpening.HasValidBuiltinWidthAndHeigthParameters(linkedWindow);
                                                        // One record is added per qualifying wall and per
                                                        // link placement, so a single window can yield
                                                        // several records.
                                                        newNeededOpenings.Add(new OpeningInfo(idString, linkedWindow.UniqueId, linkedDocumentInformation.instance.UniqueId, wall.UniqueId, idString, -1, hasDimsFromBIParams));
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugUtilities.WriteLine(ex);
                    }
                }
            }
            else
            {
                //there isnt any linked doc information, so there are no loaded linked docs
                //get locationpoint
                //get bounding box of linked window

                //foreach linked window,
                foreach (Element linkedWindow in allLinkedWindows)
                {
                    try
                    {
                        //get bounding box of linked window
                        BoundingBoxXYZ linkedWindowBBox = linkedWindow.get_BoundingBox(null);
                        if (linkedWindowBBox != null)
                        {
                            // Same per-window Init call as in the linked branch.
                            OpeningsProjectInfoPersistence.Init(currentDocument, true);
                            XYZ originalLocationPoint = MyGeometry.GetLocationPointPoint(linkedWindow);
                            // Local windows are already in host coordinates, so the point is used
                            // unchanged.
                            XYZ transformedLocationPoint = originalLocationPoint;

                            XYZ minCorner = linkedWindowBBox.Min;
                            XYZ maxCorner = linkedWindowBBox.Max;
                            //get facing orientation
                            var facingOrientation = (linkedWindow as FamilyInstance).FacingOrientation;
                            Outline linkedWindowBBoxOutlineTransformed = new Outline(minCorner, maxCorner);
                            // No door check here, so every local element gets the widened outline.
                            BoundingBoxUtilities.ExpandBBoxTwoTimes(ref linkedWindowBBoxOutlineTransformed, facingOrientation.Negate(), null);

                            BoundingBoxIntersectsFilter bboxFilter = new BoundingBoxIntersectsFilter(linkedWindowBBoxOutlineTransformed);

                            //collect walls from current doc that intersect that bbox
                            var walls = new FilteredElementCollector(currentDocument);
                            IList<Wall> wallsCollected = walls.OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().WherePasses(bboxFilter).OfType<Wall>().ToList();
                            // The local-window wall check replaces the linked one.
                            wallsCollected = CommonOpening.GetValidWallsForLocalWindow(wallsCollected, linkedWindow);

                            //collect windows from current doc that intersect that bbox
                            var generics = new FilteredElementCollector(currentDocument);
                            IList<Element> genericCollected = generics.OfCategory(BuiltInCategory.OST_Windows).WherePasses(bboxFilter).ToList();

                            //direction of window
                            XYZ midPoint = MyGeometry.GetBoundingBoxMidPoint(linkedWindowBBox);
                            // An unbounded line through the box midpoint along the facing
                            // direction. Below, it drops walls that the line does not cross.
                            Line lineWindow = MyGeometry.NewLineUnbound(currentDocument.Application.Create, midPoint, facingOrientation);

                            double widthFromFa = 1;
                            double heigthFromFa = 1;

                            CommonOpening.GetDimensions(linkedWindow, ref widthFromFa, ref heigthFromFa, linkedWindow.Document);

                            //foreach wall, len > 0, height, 
                            foreach (Wall wall in wallsCollected)
                            {
                                if (CommonOpening.IsWallValid(wall))
                                {
                                    //wall was not intersected by line, dont use it
                                    if (midPoint != null)
                                    {
                                        // A wall with no intersection points with the window line
                                        // is skipped before the opening check. Only this local
                                        // branch applies the extra test.
                                        List<XYZ> intersectionPoints = MyGeometry.FindIntersectionsMethod(lineWindow, wall);
                                        if (intersectionPoints.Count == 0)
                                            continue;
                                    }

                                    //is there already an opening in this wall !!!     
                                    if (!CommonOpening.CheckIfExistsGoodOpening(linkedWindow, wall, genericCollected))
                                    {
                                        LocationCurve Lcurve = MyGeometry.GetLocationCurve(wall);
                                        IntersectionResult result = Lcurve.Curve.Project(transformedLocationPoint);
                                        if (result != null && result.XYZPoint != null)
                                        {
                                            try
                                            {
                                                //wall is good, width and height also
                                                bool newOpeningNeeded = true;
                                                //find if exists old
                                                if (existingOpenings.Any(x => x.formOpeningFromUID == linkedWindow.UniqueId))
                                                {
                                                    // Unlike the linked branch, the match uses only the
                                                    // window and the wall, with no link instance.
                                                    List<OpeningInfo> openingsWithSameUID = existingOpenings.FindAll(x => x.formOpeningFromUID == linkedWindow.UniqueId && x.openingCutsUID == wall.UniqueId);
                                                    foreach (OpeningInfo openingInfo in openingsWithSameUID)
                                                    {
                                                        Element alreadyExistOpening = ElementInfoCS.GetElement(currentDocument, openingInfo.openingUID);
                                                        if (alreadyExistOpening != null)
                                                        {
                                                            newOpeningNeeded = false;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                    newOpeningNeeded = true;

                                                if (newOpeningNeeded)
                                                {
                                                    Guid id = Guid.NewGuid();
                                                    string idString = id.ToString();
                                                    bool hasDimsFromBIParams = CommonOpening.HasValidBuiltinWidthAndHeigthParameters(linkedWindow);

                                                    // "-1" goes in the link-instance slot, as
                                                    // InsertOpening does for local windows.
                                                    newNeededOpenings.Add(new OpeningInfo(idString, linkedWindow.UniqueId, "-1", wall.UniqueId, idString, -1, hasDimsFromBIParams));
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs and carries on with the next window.
                        DebugUtilities.WriteLine(ex);
                    }
                }
            }
            //return new openings, with new unique ids
            return newNeededOpenings;
        }
    }
}

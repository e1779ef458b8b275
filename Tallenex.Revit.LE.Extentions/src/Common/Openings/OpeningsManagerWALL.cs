/*
 * Keeps the wall openings in step with the windows and doors they are cut for.
 * CollectInitailDataComareWithReal joins the stored records in OpeningsPersistance with the
 * windows found now, producing browser rows and change types. The three Proccess methods then act
 * on a list of records: they make openings anew, accept their present state, or restore the
 * recorded state. The Agree and Undo paths edit existing openings in one transaction and pass the
 * missing ones to ProccessOpeningsAndAddNew. That method deletes and inserts openings, then
 * rebuilds the browser's grid with the same collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    /// <summary>
    /// The openings of the walls of this model made for the windows and doors of the linked models
    /// (of this model when none is given): compares the recorded openings with the windows and the
    /// openings as they are now, and creates, accepts or undoes the changes found.
    /// </summary>
    public class OpeningsManagerWALL
    {
        private readonly Document _document;

        public OpeningsProjectInfoPersistence OpeningsPersistance;

        public OpeningsManagerWALL(Document document)
        {
            _document = document;
            // The stored records are read here once; Refresh reads them again after changes.
            OpeningsPersistance = OpeningsProjectInfoPersistence.Init(document, true);
        }

        /// <summary>
        /// The openings' grid: a row per recorded opening (its element, else a virtual row of its
        /// window) and per opening still needed (a virtual row of the window), with its change, and
        /// a hidden row per wall they cut. allOpenings gets the records, elementRelations pairs each
        /// opening's row with its wall's row, aditionalInfo gives each opening's row its record and
        /// change.
        /// </summary>
        public List<Tuple<ElementInfoCS, DataRow>> CollectInitailDataComareWithReal(List<LinkedDocumentInformation> linkedDocumentInformationData,
            out List<OpeningInfo> allOpenings, out DataTable elementRelations, out DataTable aditionalInfo)
        {
            // Pairs of ElementID and JoinsToElementID link each opening's row to the row of the
            // wall it cuts.
            elementRelations = new DataTable();
            elementRelations.Columns.Add("ElementID");
            elementRelations.Columns.Add("JoinsToElementID");
            aditionalInfo = new DataTable();
            aditionalInfo.Columns.Add(ElementsToDataTable.UniqueIdColumn);
            aditionalInfo.Columns.Add("ElementID");
            aditionalInfo.Columns.Add("OpeningInfo", typeof(OpeningInfo));
            aditionalInfo.Columns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName, typeof(object));
            aditionalInfo.Columns.Add(GlobalConstantsBid.VIRTUAL_ROW, typeof(bool));
            // Serves only as a template: rows are made with NewRow and handed out in the tuples,
            // and are never added to this table.
            DataTable rows = new DataTable();
            rows.Columns.Add(ElementsToDataTable.UniqueIdColumn);
            rows.Columns.Add(GlobalConstantsBid.VIRTUAL_ROW, typeof(bool));
            rows.Columns.Add(GlobalConstantsBid.AGARowVisible_ParameterName, typeof(bool));
            rows.Columns.Add("OpeningCutsUID");
            rows.Columns.Add("PelreLiaHasWHParam", typeof(bool));
            rows.Columns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName, typeof(object));
            List<Tuple<ElementInfoCS, DataRow>> tuples = new List<Tuple<ElementInfoCS, DataRow>>();

            // With no linked documents, the records of windows in this model are read; otherwise
            // the records for the listed links are read.
            List<OpeningInfo> recorded = linkedDocumentInformationData == null ? OpeningsPersistance.GetAllOpeningInfoWithLocalWindow()
                : OpeningsPersistance.GetAllOpeningInfo(linkedDocumentInformationData);
            // Unique ids of every recorded opening, so that recorded openings are never taken for
            // windows, even when they are in a window or door category.
            HashSet<string> openingUids = new HashSet<string>(OpeningsPersistance.GetAllOpeningInfo().Select(o => o.openingUID));
            IEnumerable<Document> documents = linkedDocumentInformationData == null ? new[] { _document }
                : linkedDocumentInformationData.Where(l => l.document != null).Select(l => l.document).Distinct();
            // The window and door family instances of each source document, checked for openings
            // they still need.
            List<Element> windows = documents.SelectMany(d => new FilteredElementCollector(d).OfClass(typeof(FamilyInstance)).Cast<Element>())
                .Where(e => e.Category != null && (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                    && !openingUids.Contains(e.UniqueId)).ToList();
            List<OpeningInfo> needed = OpeningWinodwsSharedFile.FindNewNeededOpeningsInCurrentDoc(recorded, _document, linkedDocumentInformationData, windows);
            allOpenings = recorded.Concat(needed).ToList();

            foreach (OpeningInfo openingInfo in allOpenings)
            {
                OpeningsPersistance.GetElements(openingInfo, out Element wall, out Element window, out Element opening, out Instance instance);
                // A recorded opening gone with its window still there is listed again as needed.
                if (opening == null && (window == null || recorded.Contains(openingInfo)))
                    continue;
                // A virtual row stands for an opening still to be made, so its id is the record's
                // id, since no element exists yet.
                ElementChangeType change = opening == null ? ElementChangeType.CreateNew : GetChange(openingInfo, opening, window, wall, instance);
                string uid = opening == null ? openingInfo.openingUID : opening.UniqueId;
                DataRow row = rows.NewRow();
                row[ElementsToDataTable.UniqueIdColumn] = uid;
                row[GlobalConstantsBid.VIRTUAL_ROW] = opening == null;
                row[GlobalConstantsBid.AGARowVisible_ParameterName] = true;
                row["OpeningCutsUID"] = openingInfo.openingCutsUID;
                row["PelreLiaHasWHParam"] = openingInfo.HasWHParam;
                row[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = change;
                // A virtual row shows its window's element; an existing opening shows itself.
                tuples.Add(Tuple.Create(new ElementInfoCS(opening ?? window, true), row));
                aditionalInfo.Rows.Add(uid, uid, openingInfo, change, opening == null);
                if (wall != null)
                {
                    elementRelations.Rows.Add(uid, wall.UniqueId);
                    // A wall gets only one hidden row, however many openings cut it. For example,
                    // openings A and B in wall W give relations (A,W) and (B,W) and a single W
                    // row.
                    if (!tuples.Any(t => t.Item2[ElementsToDataTable.UniqueIdColumn].ToString() == wall.UniqueId))
                    {
                        DataRow wallRow = rows.NewRow();
                        wallRow[ElementsToDataTable.UniqueIdColumn] = wall.UniqueId;
                        wallRow[GlobalConstantsBid.VIRTUAL_ROW] = false;
                        wallRow[GlobalConstantsBid.AGARowVisible_ParameterName] = false;
                        wallRow["PelreLiaHasWHParam"] = true;
                        tuples.Add(Tuple.Create(new ElementInfoCS(wall, true), wallRow));
                    }
                }
            }
            return tuples;
        }

        /// <summary>
        /// Makes the openings as the windows need them: a missing one is inserted (of the type
        /// given), one whose window is gone is deleted, a changed one is made again. Returns how
        /// many could not be inserted for want of the window's built-in width and height.
        /// </summary>
        public int ProccessOpeningsAndAddNew(Document document, List<OpeningInfo> openings, List<LinkedDocumentInformation> linkedDocumentInformationData, FamilySymbol wallOpeningType, ElementBrowserModify2 elementBrowser)
        {
            // Counts openings skipped for lack of built-in width and height; this count is
            // returned to the caller.
            int notAdded = 0;
            // The naming and lastSymbol are shared across the loop. Once a naming is given, the
            // form is not shown again, and each new type's suffix follows the previous one.
            NewTypeNaming naming = null;
            string lastSymbol = null;
            foreach (OpeningInfo openingInfo in openings)
            {
                OpeningsPersistance.GetElements(openingInfo, out Element window, out Element opening, out Instance instance);
                // An opening whose window exists and which GetChange finds unchanged is left as it
                // is.
                if (opening != null && window != null && GetChange(openingInfo, opening, window, ElementInfoCS.GetElement(_document, openingInfo.openingCutsUID), instance) == ElementChangeType.None)
                    continue;
                // The type is read before Delete, so a remade opening keeps its own family type;
                // new openings take wallOpeningType.
                FamilySymbol type = opening is FamilyInstance ? ((FamilyInstance)opening).Symbol : wallOpeningType;
                // A changed opening, or one whose window is gone, is deleted together with its
                // record. It is made again below only when its window remains.
                if (opening != null)
                    Delete(openingInfo, opening);
                if (window == null || type == null)
                    continue;
                // Only openings that never existed are counted here; a just-deleted opening
                // without the parameters still goes on to InsertOpening.
                if (!openingInfo.HasWHParam && opening == null)
                {
                    notAdded++;
                    continue;
                }
                // The naming form is shown only when the window's size has no type of its own in
                // the family.
                if (naming == null && NeedsNewType(type, window))
                    naming = new OpeningsTypeNamingController().ShowForm(type);
                OpeningInfo inserted = openingInfo;
                OpeningWinodwsSharedFile.InsertOpening(_document, linkedDocumentInformationData, type, naming, ref lastSymbol, OpeningsPersistance, window, ref inserted);
            }
            // The grid is rebuilt even when nothing changed.
            Refresh(elementBrowser, linkedDocumentInformationData);
            return notAdded;
        }

        /// <summary>
        /// Accepts the openings as they are now: their records take their present state (a record
        /// whose window is gone is dropped); missing ones are inserted.
        /// </summary>
        public void ProccessOpeningsAndAddNewAgree(Document document, List<OpeningInfo> openings, List<LinkedDocumentInformation> linkedDocumentInformationData, FamilySymbol wallOpeningType, ElementBrowserModify2 elementBrowser)
        {
            ProccessRecorded(openings, linkedDocumentInformationData, wallOpeningType, elementBrowser, (openingInfo, opening, window) =>
            {
                // A record whose window is gone is dropped, while the opening itself stays.
                if (window == null)
                    OpeningsPersistance.RemoveOpeningInfo(openingInfo);
                else
                {
                    // The record is refilled from the opening as it is now and stored under its
                    // opening uid.
                    openingInfo.FillOpeningInfo(opening);
                    OpeningsPersistance.SetOpeningInfo(openingInfo.openingUID, openingInfo);
                }
            });
        }

        /// <summary>
        /// Puts the openings back as recorded (place, size, type); missing ones are inserted.
        /// </summary>
        public void ProccessOpeningsAndAddNewUndo(Document document, List<OpeningInfo> openings, List<LinkedDocumentInformation> linkedDocumentInformationData, FamilySymbol wallOpeningType, ElementBrowserModify2 elementBrowser)
        {
            ProccessRecorded(openings, linkedDocumentInformationData, wallOpeningType, elementBrowser, (openingInfo, opening, window) =>
            {
                ExtendedOpeningInfo recorded = openingInfo.extendedInfo;
                // Records without extended info leave the opening untouched.
                if (recorded == null)
                    return;
                // With a TypeID of 0 the type is kept; otherwise the opening takes the recorded
                // type when it differs.
                if (recorded.TypeID != 0 && opening.GetTypeId().IntegerValue != recorded.TypeID)
                    opening.ChangeTypeId(new ElementId(recorded.TypeID));
                ElementInfoCS.SetParameterValue(opening, BuiltInParameter.FAMILY_WIDTH_PARAM, recorded.Width);
                ElementInfoCS.SetParameterValue(opening, BuiltInParameter.FAMILY_HEIGHT_PARAM, recorded.Heigth);
                // Only point-based openings are moved back.
                if (recorded.Position != null && opening.Location is LocationPoint)
                    ((LocationPoint)opening.Location).Point = recorded.Position.GetXYZ();
            });
        }

        private void ProccessRecorded(List<OpeningInfo> openings, List<LinkedDocumentInformation> linkedDocumentInformationData, FamilySymbol wallOpeningType, ElementBrowserModify2 elementBrowser, Action<OpeningInfo, Element, Element> change)
        {
            List<OpeningInfo> missing = new List<OpeningInfo>();
            // The Agree and Undo edits and the saving of the records share this one transaction.
            Transaction transaction = new Transaction(_document, "Openings");
            transaction.Start();
            foreach (OpeningInfo openingInfo in openings)
            {
                OpeningsPersistance.GetElements(openingInfo, out Element window, out Element opening, out Instance instance);
                if (opening == null)
                    missing.Add(openingInfo);
                else
                    change(openingInfo, opening, window);
            }
            // The records are saved inside the transaction, before it is committed.
            OpeningsPersistance.Serialize(false);
            transaction.Commit();
            // This runs after the commit because Delete starts its own transaction, and Revit
            // cannot start one while another is open. Missing openings have no element, so each is
            // inserted when its window exists.
            ProccessOpeningsAndAddNew(_document, missing, linkedDocumentInformationData, wallOpeningType, elementBrowser);
        }

        /// <summary>
        /// How the opening differs: from its record (changed by hand), else from what its window
        /// needs now (the window changed or is gone).
        /// </summary>
        private ElementChangeType GetChange(OpeningInfo openingInfo, Element opening, Element window, Element wall, Instance instance)
        {
            // The checks run in order and the first difference found wins: size and then position
            // against the record, then the host, then a missing window, then size and position
            // against the window.
            double width = 0, height = 0;
            CommonOpening.GetDimensionsApiUnits(opening, ref width, ref height, _document);
            XYZ place = MyGeometry.GetLocationPointPoint(opening);
            ExtendedOpeningInfo recorded = openingInfo.extendedInfo;
            if (recorded != null)
            {
                // A difference from the record means the opening itself was changed since it was
                // recorded.
                if (!DoubleUtilities.IsDoublesEqual(width, recorded.Width) || !DoubleUtilities.IsDoublesEqual(height, recorded.Heigth))
                    return ElementChangeType.ChangeDimension;
                if (recorded.Position != null && place != null && !place.IsAlmostEqualTo(recorded.Position.GetXYZ()))
                    return ElementChangeType.ChangePosition;
            }
            FamilyInstance hosted = opening as FamilyInstance;
            // The host must be the wall that the record says the opening cuts.
            if (hosted != null && hosted.Host != null && hosted.Host.UniqueId != openingInfo.openingCutsUID)
                return ElementChangeType.ChangeHost;
            if (window == null)
                return ElementChangeType.Delete;
            double windowWidth = 0, windowHeight = 0;
            CommonOpening.GetDimensionsApiUnits(window, ref windowWidth, ref windowHeight, window.Document);
            if (!DoubleUtilities.IsDoublesEqual(width, windowWidth) || !DoubleUtilities.IsDoublesEqual(height, windowHeight))
                return ElementChangeType.ChangeDimension;
            XYZ windowPlace = MyGeometry.GetLocationPointPoint(window);
            if (windowPlace != null && place != null)
            {
                // A linked window's point is moved into this model's coordinates by the link
                // instance's transform.
                if (instance != null)
                    windowPlace = instance.GetTransform().OfPoint(windowPlace);
                // The needed point is the window's point projected onto the wall's location curve,
                // keeping the window's height. For example, a window at (10, 5, 3) by a wall along
                // the X axis at Z 0 gives (10, 0, 3). Without a wall or its curve, the window's
                // own point is used.
                IntersectionResult projected = wall == null ? null : MyGeometry.GetLocationCurve(wall)?.Curve.Project(windowPlace);
                XYZ needed = projected == null ? windowPlace : new XYZ(projected.XYZPoint.X, projected.XYZPoint.Y, windowPlace.Z);
                if (!place.IsAlmostEqualTo(needed))
                    return ElementChangeType.ChangePosition;
            }
            return ElementChangeType.None;
        }

        private void Delete(OpeningInfo openingInfo, Element opening)
        {
            // Deleting the element and removing and saving its record happen in one transaction.
            Transaction transaction = new Transaction(_document, "Delete Opening");
            transaction.Start();
            List<string> deleted = new List<string>();
            OpeningsPersistance.DeleteElement(opening, ref deleted);
            OpeningsPersistance.RemoveOpeningInfo(openingInfo);
            OpeningsPersistance.Serialize(false);
            transaction.Commit();
        }

        /// <summary>
        /// Whether inserting the opening for the window makes a new type of the opening family
        /// (as InsertOpening decides it).
        /// </summary>
        private bool NeedsNewType(FamilySymbol type, Element window)
        {
            // GetDimensions converts to the document's length unit, which is what
            // FindFamilySymbolInFamily expects.
            double width = 1, height = 1;
            CommonOpening.GetDimensions(window, ref width, ref height, window.Document);
            // A new type is needed only when size is a type property, the given type's size
            // differs from the window's, and no other type of the family has that size.
            return CommonOpening.IsDimensionsTypeParam(type) && !CommonOpening.IsDimensionsEqual(type, window)
                && CommonOpening.FindFamilySymbolInFamily(type.Family, width, height, _document) == null;
        }

        /// <summary>
        /// Gives the browser's grid the openings as they are now.
        /// </summary>
        private void Refresh(ElementBrowserModify2 elementBrowser, List<LinkedDocumentInformation> linkedDocumentInformationData)
        {
            // Without a browser there is nothing to rebuild.
            if (elementBrowser == null)
                return;
            // The records are read again, because the processing above changed them.
            OpeningsPersistance = OpeningsProjectInfoPersistence.Init(_document, true);
            List<Tuple<ElementInfoCS, DataRow>> tuples = CollectInitailDataComareWithReal(linkedDocumentInformationData, out List<OpeningInfo> allOpenings, out DataTable elementRelations, out DataTable aditionalInfo);
            string unit = "";
            elementBrowser.InitOpenings2(elementBrowser.commandData, elementBrowser._allDocuments, elementBrowser._allElements, elementBrowser.selectedElements, null, tuples, ref unit,
                linkedDocumentInformationData, allOpenings, elementRelations, aditionalInfo);
        }
    }
}

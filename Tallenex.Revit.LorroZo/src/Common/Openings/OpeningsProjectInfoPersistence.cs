/*
 * Keeps per-opening and per-cut-out records for a Revit project as XML strings in rows of a
 * DataTable inherited from ProjectInfoPersistence, keyed by a UID in the base code column. Init or
 * InitIfExists must run first. They bind the table to the schema values declared here, add the
 * OpeningInfo and CutOut columns if they are missing, and gather information about the host's
 * linked Revit documents. The Set methods add or update a row by UID, and the Remove methods
 * delete the first matching row. The Get methods scan every row, deserialize the relevant column
 * and skip rows that are blank or fail to deserialize. GetElements resolves a record's UIDs to
 * elements, taking the window from a linked document when one matches.
 */
namespace Tallenex.Revit.LorroZo.Common.Openings
{
    using System;

    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;

    using System.Windows;

    using System.Windows.Controls;
    using System.Xml;


    using Tallenex.Revit.LorroZo.Utilities;
    using Tallenex.Revit.LorroZo.Common.Persistence;





    using Tallenex.Revit.LorroZo.Common.Openings.Serialization;

    /// <summary>
    /// Uses the base class's _dataTable, _document, InitData, GetDataView and GetDataTableMain. One
    /// instance wraps the records of one document.
    /// </summary>
    public class OpeningsProjectInfoPersistence : ProjectInfoPersistence
    {

        /// <summary>
        /// Filled by Init from the host's link instances, and read by GetElements to find the
        /// document that holds a window. It stays null on an instance built by Init's fallback
        /// path.
        /// </summary>
        public List<LinkedDocumentInformation> LinkedDocumentInformationData;
        /// <summary>
        /// Schema name, field name, documentation text and GUID are passed together to both
        /// InitData and GetOrCreateSchema, so Init and InitIfExists must keep using the same four
        /// values.
        /// </summary>
        public static string GroupProjectInfoPersistence_SchemaName = "OpeningsProjectInfoDataSchema";
        public static string GroupProjectInfoPersistence_FieldName = "OpeningInfoDataField";
        public static string GroupProjectInfoPersistence_Documentation = "Schema for Openings and accosiated Element Support";
        public static string GroupProjectInfoPersistence_GUID = "72729F59-0282-48AE-9B29-3E5B56D9BE06";

        /// <summary>
        /// Names of the two columns Init appends to the shared table. Opening rows fill OpeningInfo
        /// and cut-out rows fill CutOut, both with XML text.
        /// </summary>
        private static string _openings_FieldName = "OpeningInfo";
        private static string _cutOut_FieldName = "CutOut";

        /// <summary>
        /// initNewOnFailure decides whether a load that throws yields an empty instance or null.
        /// </summary>
        public static OpeningsProjectInfoPersistence Init(Document document, Boolean initNewOnFailure)
        {
            try
            {
                OpeningsProjectInfoPersistence persistence = new OpeningsProjectInfoPersistence();
                persistence.InitData(document, GroupProjectInfoPersistence_SchemaName, new Guid(GroupProjectInfoPersistence_GUID), GroupProjectInfoPersistence_FieldName, GroupProjectInfoPersistence_Documentation);


                // The column adds are guarded, so a table that already has these columns keeps its
                // data.
                if (!persistence._dataTable.Columns.Contains(_openings_FieldName))
                {
                    persistence._dataTable.Columns.Add(_openings_FieldName, typeof(String));
                }

                if (!persistence._dataTable.Columns.Contains(_cutOut_FieldName))
                {
                    persistence._dataTable.Columns.Add(_cutOut_FieldName, typeof(String));
                }


                // Collects link instances placed in the host (class Instance in the Revit links
                // category), which DocumentManager turns into linked-document information.
                FilteredElementCollector collector = new FilteredElementCollector(document);
                IList<Element> instanceElements = collector
                    .OfCategory(BuiltInCategory.OST_RvtLinks)
                    .OfClass(typeof(Autodesk.Revit.DB.Instance))
                    .ToElements();

                persistence.LinkedDocumentInformationData = DocumentManager.GetLinkedDocumentsInformation(document, DocumentManager.GetLinkedDocumentsFromLinkElements(instanceElements, document));

                return persistence;
            }
            catch (Exception exception)
            {
                // The failure is only logged; control falls through to the fallback below.
                Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" aaaa  ", exception);

            }


            // if its not created yet
            if (initNewOnFailure)
            {
                // Neither InitData nor the column setup has run on this instance, and
                // LinkedDocumentInformationData stays null.
                return new OpeningsProjectInfoPersistence();
            }

            return null;


        }

        /// <summary>
        /// Loads only when the project information element already holds a non-blank value in the
        /// schema field. A document without opening data therefore gets null rather than a newly
        /// set-up store.
        /// </summary>
        public static OpeningsProjectInfoPersistence InitIfExists(Document document)
        {
            try
            {
                // If schema not created => openings data not initialized
                Schema schema = ProjectInfoSchema.GetOrCreateSchema(GroupProjectInfoPersistence_SchemaName, new Guid(GroupProjectInfoPersistence_GUID), GroupProjectInfoPersistence_FieldName, GroupProjectInfoPersistence_Documentation);

                if (schema != null && !String.IsNullOrWhiteSpace(MySchema.GetEntityValueString(schema, document.ProjectInformation, GroupProjectInfoPersistence_FieldName)))
                {
                    return OpeningsProjectInfoPersistence.Init(document, false);
                }
            }
            catch (Exception exception)
            {
                Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" aaaa  ", exception);
            }
            return null;
        }
        /// <summary>
        /// Upserts the opening's XML by UID. With no table, no view, or more than one matching row,
        /// it returns without changing anything.
        /// </summary>
        public void SetOpeningInfo(string openingUID, Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo openingInfo)
        {
            // if its not created yet
            if (_dataTable == null)
            {
                return;
            }

            DataView dataView = GetDataView(openingUID);
            // No dataview => something is broken
            if (dataView == null)
            {
                return;
            }

            // If Element not in DataTable 
            if (dataView.Count == 0)
            {
                // The row is filled by position: the UID first, an empty string second, the XML
                // third. This order must match the table's columns; SetCutOut uses the same layout
                // with the XML one slot later.
                this._dataTable.Rows.Add(new object[] { 
                    openingUID, 
                    "", 
                    Tallenex.Revit.LorroZo.Utilities.Serializer.SerializeXml(openingInfo)
                    }
                    );
                return;
            }

            // If Element already exists -> change values
            if (dataView.Count == 1)
            {
                // Only the OpeningInfo column is rewritten; the row's other columns keep their
                // values.
                dataView[0][_openings_FieldName] = Serializer.SerializeXml(openingInfo);
                return;
            }

        }


        /// <summary>
        /// Linear scan of the code column. The first row with the UID ends the search, and the
        /// method returns null if that row's OpeningInfo is blank or fails to deserialize.
        /// </summary>
        public Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo GetOpeningInfo(string openingUID)
        {

            DataTable dataTable = this.GetDataTableMain();


            foreach (DataRow row in dataTable.Rows)
            {
                if (row[Tallenex.Revit.LorroZo.Common.Persistence.ProjectInfoPersistence.Code_FieldName].ToString() == openingUID)
                {
                    Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo openingInfo = null;

                    try
                    {
                        if (!String.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                        {
                            openingInfo =
                                Tallenex.Revit.LorroZo.Utilities.Serializer.DeserializeXml(row[_openings_FieldName].ToString(), typeof(Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo))
                                                               as Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo;
                        }
                    }
                    catch { }
                    return openingInfo;
                }

            }

            return null;
        }


        /// <summary>
        /// Searches by the numeric openingID stored inside the XML, so rows are deserialized one by
        /// one until a match is found. A record holding -1 never matches, even when the argument is
        /// -1.
        /// </summary>
        public Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo GetOpeningInfo(int openingID)
        {

            DataTable dataTable = this.GetDataTableMain();
            if (dataTable != null)
            {

                try
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo openingInfo = null;

                        try
                        {
                            if (!String.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                            {
                                openingInfo =
                                    Tallenex.Revit.LorroZo.Utilities.Serializer.DeserializeXml(row[_openings_FieldName].ToString(), typeof(Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo))
                                    as Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo;
                            }
                        }
                        catch { }

                        if (openingInfo != null && openingInfo.openingID != -1 && openingInfo.openingID == openingID)
                        {
                            return openingInfo;
                        }
                    }
                }
                catch { }

            }

            return null;
        }

        /// <summary>
        /// Returns every row whose OpeningInfo deserializes; cut-out rows leave that column empty
        /// and are skipped. An empty list, never null, is returned when there is no table.
        /// </summary>
        public List<Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo> GetAllOpeningInfo()
        {

            DataTable dataTable = this.GetDataTableMain();
            List<Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo> openingInfos = new List<OpeningInfo>();
            if (dataTable != null)
            {
                try
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo openingInfo = null;

                        try
                        {
                            if (!String.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                            {
                                openingInfo =

                                    Tallenex.Revit.LorroZo.Utilities.Serializer.DeserializeXml(row[_openings_FieldName].ToString(), typeof(Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo))
                                    as Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo;
                            }
                        }
                        catch { }
                        if (openingInfo != null)
                        {
                            openingInfos.Add(openingInfo);
                        }
                    }
                }
                catch { }
            }
            return openingInfos;
        }


        /// <summary>
        /// The argument, not the field of the same name, is the filter. An exception outside
        /// deserialization is caught by the outer try, which ends the scan and returns the openings
        /// gathered so far.
        /// </summary>
        public List<Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo> GetAllOpeningInfo(List<LinkedDocumentInformation> LinkedDocumentInformationData)
        {
            DataTable dataTable = this.GetDataTableMain();

            List<OpeningInfo> openingInfos = new List<OpeningInfo>();

            if (dataTable != null)
            {
                try
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo openingInfo = null;

                        try
                        {
                            if (!String.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                            {
                                openingInfo = Tallenex.Revit.LorroZo.Utilities.Serializer.DeserializeXml(
                                    row[_openings_FieldName].ToString(), typeof(Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo))
                                    as Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo;


                            }
                        }
                        catch { }

                        if (openingInfo != null)
                        {
                            // Keeps an opening whose linkedInstancesUID equals a listed link
                            // instance's UniqueId, compared case-insensitively through ToUpper.
                            // Null entries and entries without an instance are ignored.
                            if (LinkedDocumentInformationData.Any(x => (x != null && x.instance != null && x.instance.UniqueId.ToUpper() == openingInfo.linkedInstancesUID.ToUpper())))
                            {
                                openingInfos.Add(openingInfo);
                            }
                        }
                    }
                }
                catch { }
            }
            return openingInfos;
        }

        /// <summary>
        /// Same filter as the link overload, but formOpeningFromUID is compared with the UniqueIds
        /// of the given elements.
        /// </summary>
        public List<Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo> GetAllOpeningInfo(List<Autodesk.Revit.DB.Element> elements)
        {
            DataTable dataTable = this.GetDataTableMain();

            List<OpeningInfo> openingInfos = new List<OpeningInfo>();

            if (dataTable != null)
            {
                try
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo openingInfo = null;

                        try
                        {
                            if (!String.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                            {
                                openingInfo = Tallenex.Revit.LorroZo.Utilities.Serializer.DeserializeXml(
                                    row[_openings_FieldName].ToString(), typeof(Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo))
                                    as Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo;


                            }
                        }
                        catch { }

                        if (openingInfo != null)
                        {
                            if (elements.Any(x => (x != null && x.UniqueId.ToUpper() == openingInfo.formOpeningFromUID.ToUpper())))
                            {
                                openingInfos.Add(openingInfo);
                            }
                        }
                    }
                }
                catch { }
            }
            return openingInfos;
        }
        public List<Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo> GetAllOpeningInfoWithLocalWindow()
        {

            DataTable dataTable = this.GetDataTableMain();
            List<Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo> openingInfos = new List<OpeningInfo>();
            if (dataTable != null)
            {
                try
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo openingInfo = null;

                        try
                        {
                            if (!String.IsNullOrWhiteSpace(row[_openings_FieldName].ToString()))
                            {
                                openingInfo = Tallenex.Revit.LorroZo.Utilities.Serializer.DeserializeXml(
                                    row[_openings_FieldName].ToString(),
                                    typeof(Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo)
                                    ) as Tallenex.Revit.LorroZo.Common.Openings.OpeningInfo;
                            }
                        }
                        catch { }
                        // Selects records whose linkedInstancesUID is the literal "-1" rather than
                        // a link instance UID.
                        if (openingInfo != null && !String.IsNullOrWhiteSpace(openingInfo.linkedInstancesUID) && openingInfo.linkedInstancesUID == "-1")
                        {
                            openingInfos.Add(openingInfo);
                        }
                    }
                }
                catch { }
            }
            return openingInfos;
        }

        /// <summary>
        /// The opening and the link instance are looked up in the host document. The window is
        /// looked up in the linked document found for that instance, or in the host if none is
        /// found. A null openingInfo sets every output to null.
        /// </summary>
        public void GetElements(OpeningInfo openingInfo, out Element window, out Element opening, out Autodesk.Revit.DB.Instance instance)
        {
            if (openingInfo != null)
            {
                // Out parameters must be assigned on every path, so window gets an initial null.
                window = null;
                opening = ElementInfoCS.GetElement(this._document, openingInfo.openingUID);
                instance = ElementInfoCS.GetElement(this._document, openingInfo.linkedInstancesUID) as Instance;

                Document document = this._document;

                String uid = null;
                if (instance != null)
                {
                    uid = instance.UniqueId;

                }

                // uid stays null when no instance was found. The host document is then kept unless
                // GetLinkedDocument still returns a match.
                LinkedDocumentInformation linkedDocumentInfo =
                    DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, uid);

                if (linkedDocumentInfo != null)
                {
                    document = linkedDocumentInfo.document;
                }

                window = ElementInfoCS.GetElement(document, openingInfo.formOpeningFromUID);

            }
            else
            {
                window = null;
                opening = null;
                instance = null;

            }
        }

        /// <summary>
        /// Same resolution as the three-output overload, plus the wall from openingCutsUID, which
        /// is always looked up in the host document.
        /// </summary>
        public void GetElements(OpeningInfo openingInfo, out Element wall, out Element window, out Element opening, out Autodesk.Revit.DB.Instance instance)
        {
            if (openingInfo != null)
            {
                wall = null;
                window = null;
                opening = ElementInfoCS.GetElement(this._document, openingInfo.openingUID);
                instance = ElementInfoCS.GetElement(this._document, openingInfo.linkedInstancesUID) as Instance;

                Document document = this._document;

                String uid = null;
                if (instance != null)
                {
                    uid = instance.UniqueId;

                }

                LinkedDocumentInformation linkedDocumentInfo =
                    DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, uid);

                if (linkedDocumentInfo != null)
                {
                    document = linkedDocumentInfo.document;
                }

                window = ElementInfoCS.GetElement(document, openingInfo.formOpeningFromUID);
                wall = ElementInfoCS.GetElement(this._document, openingInfo.openingCutsUID);
            }
            else
            {
                window = null;
                opening = null;
                instance = null;
                wall = null;
            }
        }




        /// <summary>
        /// UniqueId is read before deletion because a deleted element can no longer be queried. If
        /// deletion throws, the failure is logged and the UID is not recorded.
        /// </summary>
        public void DeleteElement(Element opening, ref List<string> deletedUids)
        {
            try
            {
                string UID = opening.UniqueId;

                ElementInfoCS.DeleteElement(opening);
                deletedUids.Add(UID);
            }
            catch (Exception exception)
            {
                Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" aaaa  ", exception);
            }
        }

        /// <summary>
        /// Removes the first row whose code equals the opening's UID; a row that throws during the
        /// check is skipped.
        /// </summary>
        internal void RemoveOpeningInfo(OpeningInfo openingInfo)
        {
            DataTable dataTable = this.GetDataTableMain();
            if (dataTable != null)
            {

                foreach (DataRow row in dataTable.Rows)
                {
                    try
                    {


                        if (row[Tallenex.Revit.LorroZo.Common.Persistence.ProjectInfoPersistence.Code_FieldName].ToString() == openingInfo.openingUID)
                        {
                            // The break is needed: removing from DataTable.Rows inside a foreach
                            // invalidates the enumerator, and the next step would throw.
                            dataTable.Rows.Remove(row);
                            break;

                        }
                    }
                    catch { }
                }
            }
        }

        #region Cut Outs

        /// <summary>
        /// The returned container's list is never null. Each row's CutOut column is tried, and rows
        /// without a usable value, such as opening rows, are skipped.
        /// </summary>
        public Tallenex.Revit.LorroZo.Common.Openings.Serialization.PelreLia_CutOuts GetCutOuts()
        {

            DataTable dataTable = this.GetDataTableMain();

            Tallenex.Revit.LorroZo.Common.Openings.Serialization.PelreLia_CutOuts cutOits = new Tallenex.Revit.LorroZo.Common.Openings.Serialization.PelreLia_CutOuts();
            cutOits.CutOuts = new List<PelreLia_CutOut>();

            if (dataTable != null)
            {

                foreach (DataRow row in dataTable.Rows)
                {
                    try
                    {

                        Tallenex.Revit.LorroZo.Common.Openings.Serialization.PelreLia_CutOut cut = null;

                        try
                        {
                            cut =
                                Tallenex.Revit.LorroZo.Utilities.Serializer.DeserializeXml(row[_cutOut_FieldName].ToString(), typeof(Tallenex.Revit.LorroZo.Common.Openings.Serialization.PelreLia_CutOut))
                                as Tallenex.Revit.LorroZo.Common.Openings.Serialization.PelreLia_CutOut;
                        }
                        catch { }
                        if (cut != null)
                        {
                            // Loaded cut-outs are marked unchanged, so changedInSession reflects
                            // only edits made after this load.
                            cut.changedInSession = false;
                            cutOits.CutOuts.Add(cut);
                        }
                    }
                    catch { }
                }

            }


            return cutOits;

        }

        /// <summary>
        /// Same upsert pattern as SetOpeningInfo, keyed by the cut-out UID, except that any
        /// exception is swallowed.
        /// </summary>
        public void SetCutOut(string cutOutUID, Tallenex.Revit.LorroZo.Common.Openings.Serialization.PelreLia_CutOut cut)
        {
            try
            {
                // if its not created yet
                if (_dataTable == null)
                {
                    return;
                }

                DataView dataView = GetDataView(cutOutUID);
                // No dataview => something is broken
                if (dataView == null)
                {
                    return;
                }

                // If Element not in DataTable 
                if (dataView.Count == 0)
                {



                    // null fills the OpeningInfo slot, so the XML lands in the fourth position,
                    // where the CutOut column sits.
                    this._dataTable.Rows.Add(new object[] { 
                    cutOutUID, 
                    "", 
                    null, 
                    Tallenex.Revit.LorroZo.Utilities.Serializer.SerializeXml(cut)
                    }
                        );


                    return;
                }

                // If Element already exists -> change values
                if (dataView.Count == 1)
                {
                    // Only the CutOut column is rewritten, leaving any opening XML in the same row
                    // untouched.
                    dataView[0][_cutOut_FieldName] = Tallenex.Revit.LorroZo.Utilities.Serializer.SerializeXml(cut);
                    return;
                }


            }
            catch { }
        }

        /// <summary>
        /// Matches on cut.UID and removes the first matching row. The break again stops enumeration
        /// of the modified collection.
        /// </summary>
        internal void RemoveCutOut(PelreLia_CutOut cut)
        {
            DataTable dataTable = this.GetDataTableMain();
            if (dataTable != null)
            {

                foreach (DataRow row in dataTable.Rows)
                {


                    if (row[Tallenex.Revit.LorroZo.Common.Persistence.ProjectInfoPersistence.Code_FieldName].ToString() == cut.UID)
                    {
                        try
                        {
                            dataTable.Rows.Remove(row);
                            break;
                        }
                        catch { }

                    }

                }
            }
        }
        #endregion
    }


}

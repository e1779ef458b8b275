/*
 * Keeps opening and cut-out records as XML strings in rows of the table inherited from
 * ProjectInfoPersistence, tied to an extensible-storage schema on project information. Init or
 * InitIfExists must run first: they load the table, append the OpeningInfo and CutOut columns when
 * missing, and gather the document's Revit link information. Readers deserialize a column per row
 * and skip blank or unparsable rows. Writers add or update the row whose code matches a UID, and
 * removers drop the first such row. GetElements maps a stored OpeningInfo back to elements and
 * looks for the source window in a linked document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Tallenex.Revit.LE.Extentions.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common.Openings.Serialization;
using Tallenex.Revit.LE.Extentions.Common.Persistence;

namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    public class OpeningsProjectInfoPersistence : ProjectInfoPersistence
    {
        /// <summary>
        /// These four values identify the schema and its field on the project information element,
        /// and both Init and InitIfExists pass them. If any of them changes, data written under the
        /// old values is no longer read.
        /// </summary>
        public static string GroupProjectInfoPersistence_SchemaName = "OpeningsProjectInfoDataSchema";

        public static string GroupProjectInfoPersistence_FieldName = "OpeningInfoDataField";

        public static string GroupProjectInfoPersistence_Documentation = "Schema for Openings and accosiated Element Support";

        public static string GroupProjectInfoPersistence_GUID = "72729F59-0282-48AE-9B29-3E5B56D9BE06";

        /// <summary>
        /// These are the column names appended to the inherited table; a row keeps its opening and
        /// its cut-out in separate columns as XML.
        /// </summary>
        private static string _openings_FieldName = "OpeningInfo";

        private static string _cutOut_FieldName = "CutOut";

        /// <summary>
        /// Init fills this from the document's link instances, and GetElements uses it to find the
        /// linked document that holds a source window.
        /// </summary>
        public List<LinkedDocumentInformation> LinkedDocumentInformationData;

        /// <summary>
        /// Builds and loads an instance: InitData reads the stored table, the two XML columns are
        /// added if missing, and link information is gathered. Any exception is logged, and then
        /// initNewOnFailure picks between a new instance on which InitData has not run and null.
        /// </summary>
        public static OpeningsProjectInfoPersistence Init(Autodesk.Revit.DB.Document document, bool initNewOnFailure)
        {
            try
            {
                OpeningsProjectInfoPersistence projectInfoPersistence = new OpeningsProjectInfoPersistence();
                projectInfoPersistence.InitData(document, GroupProjectInfoPersistence_SchemaName, new System.Guid(GroupProjectInfoPersistence_GUID), GroupProjectInfoPersistence_FieldName, GroupProjectInfoPersistence_Documentation);

                // The column is checked first because data saved earlier may already contain it,
                // and adding a duplicate column name to a DataTable throws.
                if (!projectInfoPersistence._dataTable.Columns.Contains(_openings_FieldName))
                {
                    projectInfoPersistence._dataTable.Columns.Add(_openings_FieldName, typeof(string));
                }
                if (!projectInfoPersistence._dataTable.Columns.Contains(_cutOut_FieldName))
                {
                    projectInfoPersistence._dataTable.Columns.Add(_cutOut_FieldName, typeof(string));
                }

                // Collects the host document's link instances (Revit link category, Instance
                // class) so that their documents can be matched against stored UIDs later.
                FilteredElementCollector linkElementCollector = new FilteredElementCollector(document);
                var links=linkElementCollector.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(Instance)).ToElements();

                projectInfoPersistence.LinkedDocumentInformationData = DocumentManager.GetLinkedDocumentsInformation(document, DocumentManager.GetLinkedDocumentsFromLinkElements(links.ToList(), document));


                return projectInfoPersistence;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            if (initNewOnFailure)
            {
                return new OpeningsProjectInfoPersistence();
            }

            return null;
        }

        /// <summary>
        /// Hides the base InitIfExists. It loads only when the schema field on ProjectInformation
        /// already holds a non-blank string, so a project with nothing saved yields null;
        /// GetOrCreateSchema may still create the schema. Because Init runs with initNewOnFailure
        /// false, a failed load also gives null.
        /// </summary>
        public new static OpeningsProjectInfoPersistence InitIfExists(Autodesk.Revit.DB.Document document)
        {
            try
            {
                Schema schema = Tallenex.Revit.LE.Extentions.Common.Persistence.ProjectInfoSchema.GetOrCreateSchema(GroupProjectInfoPersistence_SchemaName, new System.Guid(GroupProjectInfoPersistence_GUID), GroupProjectInfoPersistence_FieldName, GroupProjectInfoPersistence_Documentation);
                if (schema != null && !string.IsNullOrWhiteSpace(Common.MySchema.GetEntityValueString(schema, document.ProjectInformation, GroupProjectInfoPersistence_FieldName)))
                {
                    return Init(document, false);
                }
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Writes the opening XML into the rows that GetDataView returns for openingUID. With zero
        /// rows a new row is added, with one row it is updated in place, and with more than one the
        /// table is left unchanged.
        /// </summary>
        public void SetOpeningInfo(string openingUID, OpeningInfo openingInfo)
        {
            if (_dataTable == null)
            {
                return;
            }

            System.Data.DataView dataView = GetDataView(openingUID);

            if (dataView == null)
            {
                return;
            }

            if (dataView.Count == 0)
            {
                // Values are matched to columns by position, so this depends on the column order
                // set by InitData and then by the OpeningInfo and CutOut columns that Init
                // appends; the cut-out column gets no value.
                _dataTable.Rows.Add(openingUID, "", Utilities.Serializer.SerializeXml(openingInfo));
            }
            else if (dataView.Count == 1)
            {
                dataView[0][_openings_FieldName] = Utilities.Serializer.SerializeXml(openingInfo);
            }
        }


        /// <summary>
        /// Matches the code column against openingUID exactly, so case matters. The search stops at
        /// the first matching row: if that row's opening column is blank or fails to deserialize,
        /// the result is null even when a later row has the same code.
        /// </summary>
        public OpeningInfo GetOpeningInfo(string openingUID)
        {
            DataTable dataTable = GetDataTableMain();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                 if (dataRow[Code_FieldName].ToString() == openingUID)
                {
                    OpeningInfo openingInfo = null;

                    try
                    {
                        if (!string.IsNullOrWhiteSpace(dataRow[_openings_FieldName].ToString()))
                        {
                            openingInfo = Utilities.Serializer.DeserializeXml(dataRow[_openings_FieldName].ToString(), typeof (OpeningInfo)) as OpeningInfo;
                        }
                    }
                    catch
                    {
                    }

                    return openingInfo;
                }
            }

            return null;
        }


        /// <summary>
        /// Deserializes rows in order and returns the first opening whose openingID equals the
        /// argument. Rows with blank or invalid XML are skipped, as are openings whose openingID is
        /// -1. Any other exception ends the scan and gives null.
        /// </summary>
        public OpeningInfo GetOpeningInfo(int openingID)
        {

            DataTable dataTable = GetDataTableMain();

            if (dataTable != null)
            {
                try
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        OpeningInfo openingInfo = null;

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(dataRow[_openings_FieldName].ToString()))
                            {
                                openingInfo = Utilities.Serializer.DeserializeXml(dataRow[_openings_FieldName].ToString(), typeof(OpeningInfo)) as OpeningInfo;
                            }
                        }
                        catch
                        {
                        }
                        if (openingInfo != null)
                        {
                            if (openingInfo.openingID != -1)
                            {
                                if (openingInfo.openingID == openingID)
                                {
                                    return openingInfo;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return null;
        }
        /// <summary>
        /// Keeps every row that yields an OpeningInfo, and drops rows that hold only a cut-out or
        /// bad XML. The method never returns null; an unexpected exception ends the scan and
        /// returns the openings gathered up to that point.
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfo()
        {

            DataTable dataTable = GetDataTableMain();
            List<OpeningInfo> openingInfos = new List<OpeningInfo>();

            if (dataTable != null)
            {
                try
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        OpeningInfo openingInfo = null;

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(dataRow[_openings_FieldName].ToString()))
                            {
                                openingInfo = Utilities.Serializer.DeserializeXml(dataRow[_openings_FieldName].ToString(), typeof(OpeningInfo)) as OpeningInfo;
                            }
                        }
                        catch
                        {
                        }
                        if (openingInfo != null)
                        {
                            openingInfos.Add(openingInfo);
                        }
                    }
                }
                catch
                {
                }
            }

            return openingInfos;
        }

        /// <summary>
        /// Keeps openings whose linked instance is one of the given link entries. The parameter
        /// shadows the field of the same name, so the field is not used here. A null list throws at
        /// the first opening with a linkedInstancesUID, and the outer catch then ends the scan
        /// early.
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfo(List<LinkedDocumentInformation> LinkedDocumentInformationData)
        {

            DataTable dataTable = GetDataTableMain();
            List<OpeningInfo> openingInfos = new List<OpeningInfo>();

            if (dataTable != null)
            {
                try
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        OpeningInfo openingInfo = null;

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(dataRow[_openings_FieldName].ToString()))
                            {
                                openingInfo = Utilities.Serializer.DeserializeXml(dataRow[_openings_FieldName].ToString(), typeof(OpeningInfo)) as OpeningInfo;
                            }
                        }
                        catch
                        {
                        }
                        if (openingInfo != null)
                        {
                            // The comparison ignores case on both sides. An opening whose
                            // linkedInstancesUID is null is skipped and the scan goes on.
                            if (openingInfo.linkedInstancesUID != null && LinkedDocumentInformationData.Any(x => x != null && x.instance != null && x.instance.UniqueId.ToUpper() == openingInfo.linkedInstancesUID.ToUpper()))
                            {
                                openingInfos.Add(openingInfo);
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return openingInfos;
        }


        /// <summary>
        /// Keeps openings whose formOpeningFromUID equals the UniqueId of one of the given
        /// elements, compared case-insensitively through ToUpper. Null entries in the list are
        /// skipped, as are openings with no formOpeningFromUID.
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfo(List<Element> elements)
        {

            DataTable dataTable = GetDataTableMain();
            List<OpeningInfo> openingInfos = new List<OpeningInfo>();

            if (dataTable != null)
            {
                try
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        OpeningInfo openingInfo = null;

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(dataRow[_openings_FieldName].ToString()))
                            {
                                openingInfo = Utilities.Serializer.DeserializeXml(dataRow[_openings_FieldName].ToString(), typeof(OpeningInfo)) as OpeningInfo;
                            }
                        }
                        catch
                        {
                        }
                        if (openingInfo != null)
                        {
                            if (openingInfo.formOpeningFromUID != null && elements.Any(x => x!=null && x.UniqueId.ToUpper() == openingInfo.formOpeningFromUID.ToUpper()))
                            {
                                openingInfos.Add(openingInfo);
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return openingInfos;
        }

        /// <summary>
        /// Returns only openings whose linkedInstancesUID is exactly the string "-1"; blank values
        /// are rejected before that comparison.
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfoWithLocalWindow()
        {

            DataTable dataTable = GetDataTableMain();
            List<OpeningInfo> openingInfos = new List<OpeningInfo>();

            if (dataTable != null)
            {
                try
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        OpeningInfo openingInfo = null;

                        try
                        {
                            if (!string.IsNullOrWhiteSpace(dataRow[_openings_FieldName].ToString()))
                            {
                                openingInfo = Utilities.Serializer.DeserializeXml(dataRow[_openings_FieldName].ToString(), typeof(OpeningInfo)) as OpeningInfo;
                            }
                        }
                        catch
                        {
                        }
                        if (openingInfo != null)
                        {
                            if (!string.IsNullOrWhiteSpace(openingInfo.linkedInstancesUID))
                            {
                                if (openingInfo.linkedInstancesUID=="-1")
                                {
                                    openingInfos.Add(openingInfo);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return openingInfos;
        }

        /// <summary>
        /// Resolves a stored opening into elements. The opening and the link instance are looked up
        /// in the host document, and the instance's UniqueId selects a linked document from
        /// LinkedDocumentInformationData. The source window is searched for in that document, or in
        /// the host document when no linked document is found. A null openingInfo sets all three
        /// outputs to null.
        /// </summary>
        public void GetElements(OpeningInfo openingInfo, out Element window, out Element opening, out Instance instance)
        {
            if (openingInfo!=null)
            {
                window = null;
                opening = ElementInfoCS.GetElement(_document, openingInfo.openingUID);
                instance = ElementInfoCS.GetElement(_document, openingInfo.linkedInstancesUID) as Instance;
                Document document = _document;
                string id = null;
                if (instance != null)
                {
                    id = instance.UniqueId;
                }
                LinkedDocumentInformation linkedDocumentInformation = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData,  id);
                if (linkedDocumentInformation != null)
                {
                    document = linkedDocumentInformation.document;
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
        /// Works like the three-output overload and also returns the element named by
        /// openingCutsUID, which is always looked up in the host document, even when the window
        /// comes from a linked one.
        /// </summary>
        public void GetElements(OpeningInfo openingInfo,out Element wall, out Element window, out Element opening, out Instance instance)
        {
            if (openingInfo != null)
            {
                wall = null;
                window = null;
                opening = ElementInfoCS.GetElement(_document, openingInfo.openingUID);
                instance = ElementInfoCS.GetElement(_document, openingInfo.linkedInstancesUID) as Instance;
                Document document = _document;
                string id = null;
                if (instance != null)
                {
                    id = instance.UniqueId;
                }
                LinkedDocumentInformation linkedDocumentInformation = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, id);
                if (linkedDocumentInformation != null)
                {
                    document = linkedDocumentInformation.document;
                }
                window = ElementInfoCS.GetElement(document, openingInfo.formOpeningFromUID);
                wall = ElementInfoCS.GetElement(_document, openingInfo.openingCutsUID);
            }
            else
            {
                window = null;
                opening = null;
                instance = null;
                wall= null;
            }
        }


        /// <summary>
        /// Deletes the element and records its UniqueId in deletedUids. The id is read before
        /// deletion because a deleted element can no longer be queried. If deletion throws, the
        /// exception is logged and the id is not added.
        /// </summary>
        public void DeleteElement(Element opening, ref List<string> deletedUids)
        {
            try
            {
                // удаляю сам проём
                string uid = opening.UniqueId;
                ElementInfoCS.DeleteElement(opening);
                deletedUids.Add(uid);
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

        }

        /// <summary>
        /// Removes the first row whose code equals openingInfo.openingUID. Breaking right after
        /// Remove keeps the foreach from moving on over the changed row collection. An exception on
        /// a row is swallowed and the scan continues.
        /// </summary>
        internal void RemoveOpeningInfo(OpeningInfo openingInfo)
        {
            DataTable dataTable = GetDataTableMain();

            if (dataTable != null)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    try
                    {
                        if (dataRow[Code_FieldName].ToString() == openingInfo.openingUID)
                        {
                            dataTable.Rows.Remove(dataRow);
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
            }

        }

        /// <summary>
        /// Deserializes every row's CutOut column into one container whose list is never null. Rows
        /// holding only an opening or bad XML are skipped. Each loaded cut has changedInSession
        /// reset to false, so it starts the session marked unchanged.
        /// </summary>
        public PelreLia_CutOuts GetCutOuts()
        {
            DataTable dataTable = GetDataTableMain();
            PelreLia_CutOuts pelreLia_CutOuts = new PelreLia_CutOuts();
            pelreLia_CutOuts.CutOuts = new List<PelreLia_CutOut>();

            if (dataTable != null)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    try
                    {
                        PelreLia_CutOut cut = null;
                        try
                        {
                            cut = Utilities.Serializer.DeserializeXml(dataRow[_cutOut_FieldName].ToString(), typeof(PelreLia_CutOut)) as PelreLia_CutOut;
                        }
                        catch
                        {
                        }
                        if (cut != null)
                        {
                            // The flag is cleared here so that a cut read from storage does not
                            // count as changed until the session modifies it.
                            cut.changedInSession = false;
                            pelreLia_CutOuts.CutOuts.Add(cut);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return pelreLia_CutOuts;
        }

        /// <summary>
        /// Does for cut-outs what SetOpeningInfo does for openings. With zero matching rows it adds
        /// one whose opening column is null, with one row it updates that row, with more rows it
        /// does nothing, and any exception is swallowed.
        /// </summary>
        public void SetCutOut(string cutOutUID, PelreLia_CutOut cut)
        {

            try
            {
                if (_dataTable == null)
                {
                    return;
                }

                System.Data.DataView dataView = GetDataView(cutOutUID);

                if (dataView == null)
                {
                    return;
                }

                if (dataView.Count == 0)
                {
                    _dataTable.Rows.Add(cutOutUID, "", null, Utilities.Serializer.SerializeXml(cut));
                }
                else if (dataView.Count == 1)
                {
                    dataView[0][_cutOut_FieldName] = Utilities.Serializer.SerializeXml(cut);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Removes the first row whose code equals cut.UID; the break after Remove stops the
        /// enumeration over the changed collection, and a row that fails to be removed is left in
        /// place while the scan goes on.
        /// </summary>
        internal void RemoveCutOut(PelreLia_CutOut cut)
        {
            DataTable dataTable = GetDataTableMain();

            if (dataTable != null)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    if (dataRow[Code_FieldName].ToString() == cut.UID)
                    {
                        try
                        {
                            dataTable.Rows.Remove(dataRow);
                            break;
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

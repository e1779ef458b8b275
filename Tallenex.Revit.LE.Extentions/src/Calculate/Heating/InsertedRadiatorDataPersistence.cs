/*
 * Stores, for each placed radiator, the window it was inserted at and, when that window is in a
 * linked model, the link instance holding it, as rows in the table kept by the
 * ProjectInfoPersistence base. Init loads that table and adds the LinkedElement column.
 * AddInsertedRadiatorData writes rows, and GetData resolves them back to elements, looking in the
 * linked document when a row names a link instance. CorrectRadiatorsPositions goes over the rows
 * and records radiators that no longer resolve. It moves each other radiator in plan onto the room
 * boundary point nearest its window, unless the radiator is size-locked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Persistence;
using System.Windows.Forms;
using System.Data;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Calculate.Heating
{
    public class InsertedRadiatorDataPersistence : ProjectInfoPersistence
    {
        /// <summary>
        /// Column holding the window's UniqueId. Init adds it when the loaded table lacks it, and
        /// GetData reads the window back from it.
        /// </summary>
        static protected string _linkedElement_FieldName = "LinkedElement";
        /// <summary>
        /// Linked models used to find a window's link instance, transform and document. Init fills
        /// it; an instance returned by the failure path leaves it null.
        /// </summary>
        public List<LinkedDocumentInformation> LinkedDocumentInformationData = null;
        /// <summary>
        /// Any exception is logged. initNewOnFailure then chooses between null and a bare instance
        /// that never went through InitData and has no link list.
        /// </summary>
        public static InsertedRadiatorDataPersistence Init(Document document, List<LinkedDocumentInformation> linkedDocumentInformationData, bool initNewOnFailure)
        {
            try
            {
                InsertedRadiatorDataPersistence result = new InsertedRadiatorDataPersistence();
                result.InitData(document, RadiatorParameters.InsertedRadiatorData1_SchemaName,
                    new Guid(RadiatorParameters.InsertedRadiatorData1_GUID),
                    RadiatorParameters.InsertedRadiatorData1_FieldName,
                    RadiatorParameters.InsertedRadiatorData1_Documentation

                    );
                // A loaded table may lack this column. Adding it keeps the three-value rows
                // written by AddInsertedRadiatorData aligned with the columns.
                if (!result._dataTable.Columns.Contains(_linkedElement_FieldName))
                {
                    result._dataTable.Columns.Add(_linkedElement_FieldName);
                }

                result.LinkedDocumentInformationData = linkedDocumentInformationData;

                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Init(Document document, List<LinkedDocumentInformation> linkedDocumentInformationData, bool initNewOnFailure)  ", ex);
            }

            if (initNewOnFailure)
            {
                return new InsertedRadiatorDataPersistence();
            }
            return null;

        }

        public void AddInsertedRadiatorData(Element radiator, Element window, bool serialize = false, string ruleParametersSet_Serialized = null)
        {
            DataRow dr = null;
            AddInsertedRadiatorData(ref dr, radiator, window, serialize, ruleParametersSet_Serialized);
        }
        /// <summary>
        /// Adds the radiator's UniqueId, the link instance's UniqueId (null for a window in this
        /// document) and the window's UniqueId. They are positional, so the table's column order
        /// must match how GetData reads Code, Value and LinkedElement. If the radiator already has
        /// a row, nothing is added and dataRow keeps its incoming value, so a radiator stays tied
        /// to its first window.
        /// </summary>
        public virtual void AddInsertedRadiatorData(ref DataRow dataRow, Element radiator, Element window, bool serialize = false, string ruleParametersSet_Serialized = null)
        {
            try
            {
                if (_dataTable == null)
                    return;

                string hostUniqueId = null;
                LinkedDocumentInformation linkedDoc = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, window);
                if (linkedDoc != null && linkedDoc.instance != null)
                    hostUniqueId = linkedDoc.instance.UniqueId;
                DataView dataView = GetDataView(radiator.UniqueId);
                if (dataView == null) return;
                if (dataView.Count == 0)
                    dataRow = _dataTable.Rows.Add(radiator.UniqueId, hostUniqueId, window.UniqueId);
                // Runs whenever requested, even when the radiator already had a row and nothing
                // changed.
                if (serialize)
                    Serialize(false);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
        /// <summary>
        /// The radiator and link instance are looked up in this document. If the instance resolves,
        /// its UniqueId selects the linked document and the window is looked up there; otherwise
        /// the window is looked up in this document.
        /// </summary>
        public void GetData(DataRow dr, out Element radiator, out Instance instance, out Element window)
        {
            radiator = ElementInfoCS.GetElement(_document, dr[ProjectInfoPersistence.Code_FieldName].ToString());
            instance = ElementInfoCS.GetElement(_document, dr[ProjectInfoPersistence.Value_FieldName].ToString()) as Instance;

            Document hostDoc = _document;
            string hostUniqueId = null;
            if (instance != null)
                hostUniqueId = instance.UniqueId;
            LinkedDocumentInformation linkedDoc = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, hostUniqueId);
            if (linkedDoc != null)
                hostDoc = linkedDoc.document;
            window = ElementInfoCS.GetElement(hostDoc, dr[_linkedElement_FieldName].ToString());
        }
        /// <summary>
        /// Works only when exactly one row matches the radiator's UniqueId. With none or several,
        /// instance and window stay null.
        /// </summary>
        public void GetData(Element radiator, out Instance instance, out Element window)
        {
            instance = null;
            window = null;
            DataView dataView = GetDataView(radiator.UniqueId);
            if (dataView.Count == 1)
            {
                DataRow dr = dataView[0].Row;
                radiator = ElementInfoCS.GetElement(_document, dr[ProjectInfoPersistence.Code_FieldName].ToString());
                instance = ElementInfoCS.GetElement(_document, dr[ProjectInfoPersistence.Value_FieldName].ToString()) as Instance;

                Document hostDoc = _document;
                string hostUniqueId = null;
                if (instance != null)
                    hostUniqueId = instance.UniqueId;
                LinkedDocumentInformation linkedDoc = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, hostUniqueId);
                if (linkedDoc != null)
                    hostDoc = linkedDoc.document;
                window = ElementInfoCS.GetElement(hostDoc, dr[_linkedElement_FieldName].ToString());
            }
        }

        /// <summary>
        /// Removes each row whose radiator or window no longer resolves. Removing from Rows inside
        /// foreach would break the enumeration, so every removal ends the pass, and the do-while
        /// rescans until a pass removes nothing. A row whose lookup throws is kept.
        /// </summary>
        protected static void ClearData(InsertedRadiatorDataPersistence2 result)
        {
            try
            {
                bool removed;
                do
                {
                    removed = false;
                    foreach (DataRow dr in result._dataTable.Rows)
                    {
                        try
                        {
                            Element radiator = null;
                            Instance instance = null;
                            Element window = null;
                            result.GetData(dr, out radiator, out instance, out window);
                            if (radiator == null || window == null)
                            {
                                result._dataTable.Rows.Remove(dr);
                                removed = true;
                                break;
                            }

                        }
                        catch { }
                    }
                }
                while (removed);
            }
            catch
            {
            }
        }
        /// <summary>
        /// If the radiator is missing, only its stored UniqueId goes into deletedUids. A radiator
        /// whose window is gone goes to DeleteElement. Otherwise the radiator is moved, unless
        /// SizeLock is true.
        /// </summary>
        public virtual void CorrectRadiatorsPositions(DataRow dr, ref List<String> deletedUids)
        {
            try
            {
                Element radiator = null;
                Instance instance = null;
                Element window = null;
                GetData(dr, out radiator, out instance, out window);
                if (window == null || radiator == null)
                {
                    if (radiator == null)
                    {
                        deletedUids.Add(dr[ProjectInfoPersistence.Code_FieldName].ToString());
                    }
                    else
                        DeleteElement(radiator, ref deletedUids);
                }
                else
                {
                    XYZ checkPoint = null;
                    XYZ lpRadiator = null;
                    GetInsertedRadiatorData(window, radiator, ref checkPoint, ref lpRadiator);
                    if (lpRadiator != null)
                    {
                        if (ElementInfoCS.GetParameterValueAsBooleanNotNullable(radiator, RadiatorParameters.SizeLock_ParameterName))
                        {
                            return;
                        }
                        // Example: lpRadiator (2.0, 3.0, 0.5) and checkPoint (2.0, 3.4, 0.5) give
                        // a depth of 0.4, which is above 0.001, so the radiator moves by (0, 0.4,
                        // 0). checkPoint carries the radiator's own Z, so the move has no vertical
                        // part.
                        double depth = checkPoint.DistanceTo(lpRadiator);
                        if (depth > 0.001)
                        {
                            XYZ offset = checkPoint - lpRadiator;
                            ElementTransformUtilities.MoveElement(radiator, offset, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CorrectRadiatorsPositions(DataRow dr, ref List<string> deletedUids)  ", ex);
            }
        }
        public void GetInsertedRadiatorData(Element window, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator)
        {
            SpatialElement spatialElement;
            XYZ wallOrientation;
            GetInsertedRadiatorData(window, radiator, ref checkPoint, ref lpRadiator, out spatialElement, out wallOrientation);
        }
        /// <summary>
        /// Matches the window's location to the nearest curve of its room boundary, taken at the
        /// finish face, then sets that point to the radiator's height. After an exception
        /// checkPoint keeps the caller's value, and the other outputs keep whatever was set before
        /// the failure.
        /// </summary>
        public void GetInsertedRadiatorData(Element window, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator, out SpatialElement spatialElement, out XYZ wallOrientation)
        {
            spatialElement = null;
            wallOrientation = null;
            try
            {
                ElementInfoCS ei_window = new ElementInfoCS(window, null, true, LinkedDocumentInformationData);
                Wall wall = ei_window.HostElement as Wall;
                // A window with no wall host is treated as nested, and its wall comes from its
                // parent family instance's host.
                if (wall == null)
                {
                    FamilyInstance fiWin = ei_window.Element as FamilyInstance;
                    if (fiWin != null)
                    {
                        wall = (fiWin.SuperComponent as FamilyInstance).Host as Wall;
                    }
                }
                spatialElement = ElementInfoCS.GetSpatialElement(ei_window, false);
                SpatialElementBoundaryOptions boundaryOptions = new SpatialElementBoundaryOptions();
                boundaryOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish; ;
                List<Curve> roomBoundaryCurves = Tallenex.Revit.LE.Extentions.MEP.Utilities.SpatialElementUtilities.GetBoundaryCurveList(spatialElement, boundaryOptions);

                XYZ winPoint = null;
                lpRadiator = MyGeometry.GetLocationPointPoint(radiator); //точкка локации радиатора
                LinkedDocumentInformation linkedDoc = DocumentManager.GetLinkedDocument(LinkedDocumentInformationData, window); //получаем трансформацию окна

                if (linkedDoc != null)
                {
                    XYZ winPointTemp = MyGeometry.GetLocationPointPoint(window);
                    // The window point is mapped through the link instance into this document's
                    // coordinates, so it lines up with the untransformed radiator point.
                    winPoint = linkedDoc.instance.GetTransform().OfPoint(winPointTemp); //точкка локации окна
                    if (wall != null)
                    {
                        wallOrientation = linkedDoc.instance.GetTransform().OfVector(wall.Orientation); ; //ориентация окна
                    }
                } //если без трансформации
                if (winPoint == null)
                {
                    winPoint = MyGeometry.GetLocationPointPoint(window); //точкка локации окна
                }
                // Falls back to the wall's own orientation. With no wall found, the exception is
                // swallowed and wallOrientation stays null.
                if (wallOrientation == null)
                {
                    try
                    {
                        wallOrientation = wall.Orientation;
                    }
                    catch { }
                }
                XYZ debug = null;
                // The point GetNearestCurve returns through debug becomes the radiator's target
                // position in plan.
                MyGeometry.GetNearestCurve(roomBoundaryCurves, winPoint, ref debug);
                checkPoint = new XYZ(debug.X, debug.Y, lpRadiator.Z);   //точка на плоскости стены
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

        }
        /// <summary>
        /// Each row method logs its own failures, so one bad row does not stop the loop. UniqueIds
        /// collected for missing or deleted radiators go to RefreshSerialization, and the document
        /// is regenerated after all moves.
        /// </summary>
        public virtual void CorrectRadiatorsPositions()
        {
            try
            {
                List<String> deletedUids = new List<String>();
                DataTable dt = GetDataTableMain();
                foreach (DataRow dr in dt.Rows)
                {
                    CorrectRadiatorsPositions(dr, ref deletedUids);
                }
                if (deletedUids.Count > 0)
                {
                    RefreshSerialization(deletedUids);
                }
                DocumentManager.RegenerateDocument(_document);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

        }
    }
}

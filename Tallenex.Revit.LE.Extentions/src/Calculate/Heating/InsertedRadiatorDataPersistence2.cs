/*
 * Extends the inserted-radiator persistence with a per-radiator rule parameter set stored as XML.
 * Init loads the stored table, adds any missing columns, and builds an in-memory copy of the main
 * table. In that copy each row's XML is deserialized and its power parameter name, extension and
 * minimal width are read in advance. CorrectRadiatorsPositions walks the copy, records each
 * radiator's room on its row and moves radiators to their target point. GetPower_ParameterName
 * then looks rooms up by number in the copy, so it finds a room only after positions have been
 * corrected at least once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Persistence;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;

namespace Tallenex.Revit.LE.Extentions.Calculate.Heating
{
    public class InsertedRadiatorDataPersistence2 : InsertedRadiatorDataPersistence
    {
        /// <summary>
        /// Column in the stored table that holds the rule parameter set as serialized XML.
        /// </summary>
        protected static string _rss_FieldName = "RuleParameterSet";

        /// <summary>
        /// Column that exists only in _extendetData and holds the deserialized RuleParameterSet
        /// object for the row.
        /// </summary>
        protected static string _rss_Object_FieldName = "RuleParameterSet_Object";

        protected static string PowerParameter_FieldName = "PowerParameter";

        /// <summary>
        /// This column and SpatialElement are filled only by CorrectRadiatorsPositions, not when
        /// the table is loaded.
        /// </summary>
        protected static string SpatialElementNumber_FieldName = "SpatialElementNumber";

        protected static string SpatialElement_FieldName = "SpatialElement";

        protected static string SEExtension_FieldName = "SEExtension";

        protected static string MinimalWidth_FieldName = "MinimalWidth";

        /// <summary>
        /// Copy of the main table with the derived columns added; it stays null unless
        /// InitExtendetData gets past the copy, and then the methods below throw inside their try
        /// and only log.
        /// </summary>
        private System.Data.DataTable _extendetData;

        /// <summary>
        /// Returns a loaded instance, or, when loading fails, a fresh empty instance or null as
        /// chosen by initNewOnFailure.
        /// </summary>
        public static InsertedRadiatorDataPersistence2 Init(Autodesk.Revit.DB.Document document, List<LinkedDocumentInformation> linkedDocumentInformationData, bool initNewOnFailure)
        {
            try
            {
                InsertedRadiatorDataPersistence2 irdp = new InsertedRadiatorDataPersistence2();
                irdp.LinkedDocumentInformationData = linkedDocumentInformationData;
                irdp.InitData(document, RadiatorParameters.InsertedRadiatorData2_SchemaName, new Guid(RadiatorParameters.InsertedRadiatorData2_GUID), RadiatorParameters.InsertedRadiatorData2_FieldName, RadiatorParameters.InsertedRadiatorData2_Documentation);

                // The presence of the linked-element column decides the path: if it is missing,
                // the columns are added; if it is present, the base data is cleared before the
                // extended table is built.
                if (!irdp._dataTable.Columns.Contains(_linkedElement_FieldName))
                {
                    irdp._dataTable.Columns.Add(_linkedElement_FieldName);

                    if (!irdp._dataTable.Columns.Contains(_rss_FieldName))
                    {
                        irdp._dataTable.Columns.Add(_rss_FieldName);
                        irdp.InitExtendetData();
                    }
                    else
                    {
                        // The stored data has a rule set column but no linked-element column, so
                        // the table is dropped and the result of Serialize(true) is used instead
                        // of returning this instance.
                        irdp._dataTable = null;
                        irdp.Serialize(true);

                        if (initNewOnFailure)
                        {
                            return new InsertedRadiatorDataPersistence2();
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    InsertedRadiatorDataPersistence.ClearData(irdp);
                    irdp.InitExtendetData();
                }

                return irdp;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Init(Document document, List<LinkedDocumentInformation> linkedDocumentInformationData, bool initNewOnFailure)  ", ex);
            }

            if (initNewOnFailure)
            {
                return new InsertedRadiatorDataPersistence2();
            }
            else
            {
                return null;
            }
        }

        private bool InitExtendetData()
        {
            try
            {
                // Copies the main table of _dataSet, so rows added to the stored table later do
                // not show up in _extendetData.
                _extendetData = _dataSet.Tables[ProjectInfoPersistence.Main_TableName].Copy();

                _extendetData.Columns.Add(_rss_Object_FieldName, typeof(RuleParameterSet));
                _extendetData.Columns.Add(PowerParameter_FieldName);
                _extendetData.Columns.Add(SpatialElementNumber_FieldName);
                _extendetData.Columns.Add(SpatialElement_FieldName, typeof(SpatialElement));
                _extendetData.Columns.Add(SEExtension_FieldName,typeof(double));
                _extendetData.Columns.Add(MinimalWidth_FieldName, typeof(double));
                
                // A row whose XML cannot be read is skipped silently and keeps DBNull in every
                // derived column.
                foreach (DataRow dr in _extendetData.Rows)
                {
                    try
	                {
                        RuleParameterSet rps = Serializer.DeserializeXml(dr[_rss_FieldName].ToString(), typeof(RuleParameterSet)) as RuleParameterSet;
                        dr[_rss_Object_FieldName] = rps;
                        
                        dr[PowerParameter_FieldName] = rps.GetValueString(PowerParameter_FieldName);

                        double seExtension = rps.GetValueDouble(SEExtension_FieldName, 0);
                        // The extension is converted to internal length units, then doubled and
                        // negated; a value that converts to 0.25 is stored as -0.5.
                        dr[SEExtension_FieldName] = MyUnit.CovertToAPI(seExtension, _document, Autodesk.Revit.DB.UnitType.UT_Length) * 2 * -1;

                        // Defaults to 1.5 when the set has no value, and unlike the extension it
                        // is stored without unit conversion.
                        double minimalWidth = rps.GetValueDouble(MinimalWidth_FieldName, 1.5);
                        dr[MinimalWidth_FieldName] = minimalWidth;
                    }
	                catch 
	                {
	                }
                }
                

                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return false;
        }

        public override void AddInsertedRadiatorData(ref DataRow dataRow, Element radiator, Element window, bool serialize = false, string ruleParametersSet_Serialized = null)
        {
            base.AddInsertedRadiatorData(ref dataRow, radiator, window, serialize, ruleParametersSet_Serialized);

            // Only rows that were given serialized XML get it; other rows keep whatever the base
            // call left in the column.
            if (ruleParametersSet_Serialized != null && dataRow != null)
            {
                dataRow[_rss_FieldName] = ruleParametersSet_Serialized;
            }
        }

        public override void CorrectRadiatorsPositions()
        {
            try
            {

                List<String> deletedUids = new List<String>();

                // Walks the extended copy, so rows whose rule set failed to deserialize are still
                // processed, with no offset applied.
                DataTable dtRad = _extendetData;

                foreach (DataRow dr in dtRad.Rows)
                {
                    CorrectRadiatorsPositions(dr, ref deletedUids);
                }

                // Rows are collected during the loop and the serialization is refreshed once
                // afterward, rather than the table being changed while it is being enumerated.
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

        public override void CorrectRadiatorsPositions(DataRow dr, ref List<string> deletedUids)
        {
            try
            {
                Element radiator = null;
                Instance window = null;
                Element linkedElement = null;

                this.GetData(dr, out radiator, out window, out linkedElement);


                // A missing radiator only has its code recorded, while a radiator that is no
                // longer linked is handed to DeleteElement.
                if (linkedElement == null || radiator == null)
                {
                    if (radiator == null)
                    {
                        deletedUids.Add(dr[ProjectInfoPersistence.Code_FieldName].ToString());
                    }
                    else
                    {
                        DeleteElement(radiator, ref deletedUids);
                    }
                }
                else
                {

                    XYZ heatingPoint = null;

                    XYZ originussPoint = null;

                    SpatialElement se = null;

                    XYZ p1 = null;

                    GetInsertedRadiatorData(linkedElement, radiator, ref heatingPoint, ref originussPoint, out se, out p1);
                    // If no spatial element was found, se.Number throws; the catch below logs the
                    // error and the row is left without a room.
                    dr[SpatialElement_FieldName] = se;
                    dr[SpatialElementNumber_FieldName] = se.Number;

                    RuleParameterSet rps = dr[_rss_Object_FieldName] as RuleParameterSet;
                    // The offset is read in document units and ignored when it is 0.001 or smaller
                    // in magnitude.
                    double offset = rps != null ? rps.GetValueDouble("Offset", 0) : 0;
                    if (Math.Abs(offset) > 0.001)
                    {
                        double offset_inInternalUnits = MyUnit.CovertToAPI(offset, this._document, Autodesk.Revit.DB.UnitType.UT_Length);

                        // The radiator's target point is shifted by the offset along the vector
                        // that GetVector2SpaceElement returns for the spatial element and p1.
                        XYZ v1 = MyGeometry.GetVector2SpaceElement(se, heatingPoint, p1);

                        heatingPoint = heatingPoint + (v1 * offset_inInternalUnits);
                    }

                    // A radiator with the size-lock parameter set is never moved, and neither is
                    // one with no current origin point.
                    if (originussPoint != null && !ElementInfoCS.GetParameterValueAsBooleanNotNullable(radiator, RadiatorParameters.SizeLock_ParameterName))
                    {
                        double distance = heatingPoint.DistanceTo(originussPoint);
                        // Moves under 0.001 internal units are skipped, so radiators already in
                        // place are not touched.
                        if (distance > 0.001)
                        {
                            XYZ v = heatingPoint - originussPoint;
                            ElementTransformUtilities.MoveElement(radiator, v, true);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Returns the power parameter name for a room and, through the ref arguments, the
        /// extension and minimal width of the first matching row.
        /// </summary>
        public string GetPower_ParameterName(string roomNumber, ref double seExtention, ref double minimalWidth)
        {
            try
            {
                // The room number is passed through SqlEncode before it goes into the filter
                // string.
                DataView dv = new DataView(this._extendetData, SpatialElementNumber_FieldName + "='" + DataSetUtilities.SqlEncode(roomNumber) + "'", "", DataViewRowState.CurrentRows);
                // Reduces the matching rows to distinct (room number, power parameter) pairs.
                DataTable dtGroup = dv.ToTable(true, new string[] { SpatialElementNumber_FieldName, PowerParameter_FieldName });
                // Zero matches, or radiators in one room with different power parameters, give
                // more than or fewer than one pair, and the method returns null.
                if (dtGroup.Rows.Count == 1)
                {

                    try
                    {
                        // If the value is DBNull the cast throws, and the caller's value is left
                        // as it was.
                        seExtention = (double)dv[0][SEExtension_FieldName];
                    }
                    catch
                    {
                    }

                    try
                    {
                        minimalWidth = (double)dv[0][MinimalWidth_FieldName];
                    }
                    catch
                    {
                    }

                    return dtGroup.Rows[0][PowerParameter_FieldName].ToString();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }


    }


}

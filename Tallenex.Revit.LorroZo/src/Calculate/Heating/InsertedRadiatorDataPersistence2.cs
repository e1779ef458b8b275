/*
 * Extends the inserted-radiator persistence with a serialized rule parameter set per radiator row,
 * and uses it to align radiators and look up room power settings. Init loads the stored table and
 * upgrades a table that lacks the linked-element column. For current data it builds _extendetData,
 * an in-memory copy of the main table with columns for the deserialized rule set and values read
 * from it. CorrectRadiatorsPositions walks that copy, moves each radiator onto its computed point
 * and writes the room and room number into the row. GetPower_ParameterName filters on that number,
 * so it finds rooms only after positions have been corrected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.Revit.UnitUtilitiesLD;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Persistence;
using Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Calculate.Heating
{
    public class InsertedRadiatorDataPersistence2 : InsertedRadiatorDataPersistence
    {
        #region Members
        /// <summary>
        /// Working copy of the main table with extra computed columns; filled by InitExtendetData
        /// and never written back by this class.
        /// </summary>
        private DataTable _extendetData;

        /// <summary>
        /// Column holding the rule parameter set as XML text; the _Object column holds the same set
        /// deserialized.
        /// </summary>
        protected static string _rss_FieldName = "RuleParameterSet";
        protected static string _rss_Object_FieldName = "RuleParameterSet_Object";

        /// <summary>
        /// These names serve as column names in _extendetData. PowerParameter, SEExtension and
        /// MinimalWidth are also the keys looked up in the rule parameter set.
        /// </summary>
        protected static string PowerParameter_FieldName = "PowerParameter";
        protected static string SpatialElementNumber_FieldName = "SpatialElementNumber";
        protected static string SpatialElement_FieldName = "SpatialElement";
        protected static string SEExtension_FieldName = "SEExtension";
        protected static string MinimalWidth_FieldName = "MinimalWidth";
        #endregion

        #region Constructors
        /// <summary>
        /// Returns null, or an empty instance when initNewOnFailure is set, whenever loading throws
        /// or the stored data are in the old format.
        /// </summary>
        public static new InsertedRadiatorDataPersistence2 Init(Document document, List<LinkedDocumentInformation> linkedDocumentInformationData, bool initNewOnFailure)
        {
            try
            {
                InsertedRadiatorDataPersistence2 irdp = new InsertedRadiatorDataPersistence2();
                irdp.LinkedDocumentInformationData = linkedDocumentInformationData;

                irdp.InitData(document, RadiatorParameters.InsertedRadiatorData2_SchemaName,
                                                      new Guid(RadiatorParameters.InsertedRadiatorData2_GUID),
                                                      RadiatorParameters.InsertedRadiatorData2_FieldName,
                                                      RadiatorParameters.InsertedRadiatorData2_Documentation);

                // A table without the linked-element column gets that column added. If it also
                // lacks the rule set column, both are added and the instance is returned without
                // building _extendetData.
                if (!irdp._dataTable.Columns.Contains(InsertedRadiatorDataPersistence._linkedElement_FieldName))
                {
                    irdp._dataTable.Columns.Add(InsertedRadiatorDataPersistence._linkedElement_FieldName);

                    if (!irdp._dataTable.Columns.Contains(_rss_FieldName))
                    {
                        irdp._dataTable.Columns.Add(_rss_FieldName);
                        return irdp;
                    }
                    else
                    {  // Old and Unknown format
                        // A table with the rule set column but no linked-element column is
                        // discarded and re-serialized. Control then falls through to the failure
                        // return below.
                        irdp._dataTable = null;
                        irdp.Serialize(true);
                    }
                }
                else
                {
                    // Current format: the base class clears the data, then the extended table is
                    // built.
                    InsertedRadiatorDataPersistence.ClearData(irdp);

                    irdp.InitExtendetData();
                    return irdp;
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Init(Document document, List<LinkedDocumentInformation> linkedDocumentInformationData, bool initNewOnFailure)  " , ex);
            }
            if (initNewOnFailure)
                return new InsertedRadiatorDataPersistence2();

            return null;
        }
        #endregion

        #region Business methods
        private bool InitExtendetData()
        {
            try
            {

                // Copy keeps the added columns out of the table held in _dataSet. If that table is
                // missing, this throws and the method returns false.
                _extendetData = _dataSet.Tables[ProjectInfoPersistence.Main_TableName].Copy();

                _extendetData.Columns.Add(_rss_Object_FieldName, typeof(RuleParameterSet));
                _extendetData.Columns.Add(PowerParameter_FieldName);
                _extendetData.Columns.Add(SpatialElementNumber_FieldName);
                _extendetData.Columns.Add(SpatialElement_FieldName, typeof(Autodesk.Revit.DB.SpatialElement));
                _extendetData.Columns.Add(SEExtension_FieldName, typeof(double));
                _extendetData.Columns.Add(MinimalWidth_FieldName, typeof(double));

                // A row whose XML cannot be deserialized or read is skipped and keeps DBNull in
                // the added columns. It neither stops the loop nor changes the result.
                foreach (DataRow row in _extendetData.Rows)
                    try
                    {
                        RuleParameterSet rps = Utilities.Serializer.DeserializeXml(row[_rss_FieldName].ToString(), typeof(RuleParameterSet)) as RuleParameterSet;
                        row[_rss_Object_FieldName] = rps;
                        row[PowerParameter_FieldName] = rps.GetValueString(PowerParameter_FieldName);

                        double seExtention = rps.GetValueDouble(SEExtension_FieldName, 0);
                        // Stored converted by MyUnit.CovertToAPI, then doubled and negated: a
                        // converted value of 0.25 is stored as -0.5.
                        row[SEExtension_FieldName] = MyUnit.CovertToAPI(seExtention, _document, UnitType.UT_Length) * 2 * -1;

                        // Stored without unit conversion, and 1.5 when the set has no value.
                        double minimalWidth = rps.GetValueDouble(MinimalWidth_FieldName, 1.5);
                        row[MinimalWidth_FieldName] = minimalWidth;
                    }
                    catch
                    {
                        
                    }

                    return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  "  , ex);
            }
            return false;
        }

        public override void AddInsertedRadiatorData(ref DataRow dataRow, Element radiator, Element window, bool serialize = false, string ruleParametersSet_Serialized = null)
        {
            base.AddInsertedRadiatorData(ref dataRow, radiator, window, serialize, ruleParametersSet_Serialized);

            // The XML is written only when a serialized set was given and dataRow is non-null
            // after the base call.
            if (ruleParametersSet_Serialized != null && dataRow != null)
            {
                dataRow[_rss_FieldName] = ruleParametersSet_Serialized;
            }
        }

        public override void CorrectRadiatorsPositions()
        {
            try
            {
                List<string> deletedUids = new List<string>();

                // Iterates _extendetData, which has rows only after Init took the current-format
                // path.
                DataTable table = _extendetData;
                foreach (DataRow row in table.Rows)
                    CorrectRadiatorsPositions(row, ref deletedUids);

                // Serialization is refreshed only when some row recorded a deleted uid; the
                // document is regenerated either way.
                if (deletedUids.Count > 0)
                    RefreshSerialization(deletedUids);

                DocumentManager.RegenerateDocument(_document);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  "  , ex);
            }
        }

        /// <summary>
        /// выравнивание батарей
        /// </summary>
        public override void CorrectRadiatorsPositions(DataRow dr, ref List<string> deletedUids)
        {
            try
            {
                Element radiator, window;
                Instance element;
                GetData(dr, out radiator, out element, out window);

                // A missing radiator records the row's code as deleted. A radiator without its
                // window is passed to DeleteElement together with the list.
                if (window == null || radiator == null)
                {
                    if (radiator == null)
                        deletedUids.Add(dr[ProjectInfoPersistence.Code_FieldName].ToString());
                    else
                        DeleteElement(radiator, ref deletedUids);
                    return;
                }

                XYZ point = null, windowOrientation; SpatialElement linkedSpatialElement; XYZ peakPoint = null;

                GetInsertedRadiatorData(window, radiator, ref point, ref peakPoint, out linkedSpatialElement, out windowOrientation);

                // GetPower_ParameterName later filters on the room number stored here. It is
                // written even when the radiator turns out to be size-locked below.
                dr[SpatialElement_FieldName] = linkedSpatialElement;
                dr[SpatialElementNumber_FieldName] = linkedSpatialElement.Number;

                RuleParameterSet rps = dr[_rss_Object_FieldName] as RuleParameterSet;

                // Reads Offset from the rule set, default 0, and ignores values within 0.001 of
                // zero. Otherwise the offset is converted with CovertToAPI, and the point is
                // shifted that far along the vector MyGeometry.GetVector2SpaceElement gives for
                // the room, point and window orientation.
                double offset = rps != null ? rps.GetValueDouble("Offset",0) : 0;
                if (Math.Abs(offset) > 0.001)
                {
                    double feetOffset = MyUnit.CovertToAPI(offset, _document, UnitType.UT_Length);
                    XYZ vector = MyGeometry.GetVector2SpaceElement(linkedSpatialElement, point, windowOrientation);
                    point = point + vector * feetOffset;
                }

                if (peakPoint != null)
                {
                    // A radiator whose SizeLock parameter is true is left where it is.
                    if (ElementInfoCS.GetParameterValueAsBooleanNotNullable(radiator, RadiatorParameters.SizeLock_ParameterName))
                        return;

                    // The radiator moves by point minus peakPoint when the two are more than 0.001
                    // apart. For example, point (10,0,3) and peak (9.5,0,3) move it by (0.5,0,0).
                    double dist = point.DistanceTo(peakPoint);
                    if (dist > 0.001)
                    {
                        XYZ newPoint = point - peakPoint;
                        ElementTransformUtilities.MoveElement(radiator, newPoint, true);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  "  , ex);
            }
        }

        public string GetPower_ParameterName(string roomNumber, ref double seExtention, ref double minimalWidth)
        {
            try
            {
                // Selects rows whose room number equals roomNumber, passed through
                // DataSetUtilities.SqlEncode before it goes into the quoted filter. ToTable(true,
                // …) then keeps only distinct number and power pairs.
                DataView dv = new DataView(_extendetData, SpatialElementNumber_FieldName + "='" + DataSetUtilities.SqlEncode(roomNumber) + "'", "", DataViewRowState.CurrentRows);
                DataTable dt = dv.ToTable(true, SpatialElementNumber_FieldName, PowerParameter_FieldName);
                // Exactly one pair means every matching row has the same power parameter, as when
                // two rows for room 101 both hold P. No rows, or differing power values, return
                // null.
                if (dt.Rows.Count == 1)
                {
                    try
                    {
                        // These values come from the first matching row. A DBNull or another type
                        // makes the cast throw, which leaves the caller's ref value unchanged.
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

                    return dt.Rows[0][PowerParameter_FieldName].ToString();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  "  , ex);
            }
            return null;
        }
		#endregion
	}
}

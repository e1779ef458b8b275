/*
 * Keeps a record per group id in the project-information storage handled by
 * ProjectInfoPersistence, extending its table with a list of element ids and a reference plane id.
 * Init runs the base InitData with this class's schema name, GUID, field name and documentation,
 * then adds the two columns when they are missing. SetGroupIds adds or updates rows found through
 * GetDataView. GetGroupIds and GetAllGroups read the rows of GetDataTableMain, keyed by the text
 * in Code_FieldName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Tallenex.Revit.LorroZo.Common.Persistence;
using Tallenex.Revit.LorroZo.Common.Elements;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Data;

namespace Tallenex.Revit.LorroZo.InsertElements.Grouping
{
    public class GroupProjectInfoPersistence : ProjectInfoPersistence
    {
        #region Main Data
        /// <summary>
        /// These four values are handed to InitData on each Init; the GUID string is parsed there,
        /// so it must stay a valid GUID.
        /// </summary>
        public static string GroupProjectInfoPersistence_SchemaName = "GroupProjectInfoDataSchema";
        public static string GroupProjectInfoPersistence_FieldName = "GroupIDsDataField";
        public static string GroupProjectInfoPersistence_Documentation = "Schema for Hidden Group Support";
        public static string GroupProjectInfoPersistence_GUID = "AF034C16-D0FF-469A-9837-2F8B89F47C1C";
        #endregion

        #region Private
        private static string _groupIds_FieldName = "GroupIds";
        private static string _groupReferencePlaneId_FieldName = "GroupReferencePlaneId";
        #endregion

        #region Constructor
        #endregion
        public GroupProjectInfoPersistence()
        {

        }

        #region Functions
        /// <summary>
        /// On an exception the error is logged. With initNewOnFailure a bare instance is returned
        /// that has not gone through InitData; otherwise the result is null.
        /// </summary>
        public static GroupProjectInfoPersistence Init(Document document, bool initNewOnFailure)
        {
            try
            {
                GroupProjectInfoPersistence p = new GroupProjectInfoPersistence();
                p.InitData(document, GroupProjectInfoPersistence_SchemaName, new Guid(GroupProjectInfoPersistence_GUID), GroupProjectInfoPersistence_FieldName, GroupProjectInfoPersistence_Documentation);

                // Columns are added only when absent, so a table whose stored layout already has
                // them keeps their types and positions.
                if (!p._dataTable.Columns.Contains(_groupIds_FieldName))
                {
                    p._dataTable.Columns.Add(_groupIds_FieldName, typeof(List<int>));
                }
                if (!p._dataTable.Columns.Contains(_groupReferencePlaneId_FieldName))
                {
                    p._dataTable.Columns.Add(_groupReferencePlaneId_FieldName, typeof(int));
                }
                return p;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            if (initNewOnFailure)
                return new GroupProjectInfoPersistence();
            return null;
        }

        /// <summary>
        /// Does nothing when there is no table or no view. With no row for groupID a new row is
        /// added, with exactly one row its id list is replaced, and with two or more rows nothing
        /// changes.
        /// </summary>
        public void SetGroupIds(String groupID, List<int> groupElementIds)
        {
            if (_dataTable == null)
                return;
            DataView dv = this.GetDataView(groupID);
            if (dv == null)
                return;

            if (dv.Count == 0)
            {
                // The values are positional: the group id and an empty string fill the first two
                // columns and the list goes to the third, so this depends on the table's column
                // order.
                _dataTable.Rows.Add(groupID, "", groupElementIds);
            }
            else if (dv.Count == 1)
            {
                dv[0][_groupIds_FieldName] = groupElementIds;
            }
        }
        /// <summary>
        /// Follows the same add-or-update rule as the overload above. A new row also gets
        /// referencePlaneId in the fourth position, while an existing single row gets only its id
        /// list replaced.
        /// </summary>
        public void SetGroupIds(String groupID, List<int> groupElementIds, int referencePlaneId)
        {
            if (_dataTable == null)
                return;
            DataView dv = this.GetDataView(groupID);
            if (dv == null)
                return;

            if (dv.Count == 0)
            {
                _dataTable.Rows.Add(groupID, "", groupElementIds, referencePlaneId);
            }
            else if (dv.Count == 1)
            {
                dv[0][_groupIds_FieldName] = groupElementIds;
            }
        }

        /// <summary>
        /// Returns the id list of the first row whose code text equals groupID. A row without a
        /// list gives null, as do no match and any exception.
        /// </summary>
        public List<int> GetGroupIds(string groupID)
        {
            try
            {
                DataTable dt = GetDataTableMain();

                foreach (DataRow dr in dt.Rows)
                {
                    if (dr[Code_FieldName].ToString() == groupID)
                    {
                        List<int> groupElementIds = dr[_groupIds_FieldName] as List<int>;
                        return groupElementIds;
                    }
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Maps each row's code to its id list and reference plane id, skipping rows without a
        /// list; a missing or non-int plane value falls back to -1. A duplicate code makes
        /// Dictionary.Add throw, and the outer catch then returns the entries gathered so far.
        /// </summary>
        public Dictionary<String, Tuple<List<int>, int>> GetAllGroups()
        {
            Dictionary<String, Tuple<List<int>, int>> d = new Dictionary<String, Tuple<List<int>, int>>();
            try
            {
                DataTable dt = GetDataTableMain();

                foreach (DataRow dr in dt.Rows)
                {
                    List<int> groupElementIds = dr[_groupIds_FieldName] as List<int>;
                    if (groupElementIds != null)
                    {
                        int referencePlaneId = -1;
                        try
                        {
                            referencePlaneId = (int)dr[_groupReferencePlaneId_FieldName];
                        }
                        catch { }
                        d.Add(dr[Code_FieldName].ToString(), new Tuple<List<int>, int>(groupElementIds, referencePlaneId));
                    }
                }
            }
            catch
            {
            }
            return d;
        }
        #endregion
    }
}

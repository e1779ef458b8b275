/*
 * Stores, for each group code, a list of element ids and a reference plane id in a DataTable that
 * the ProjectInfoPersistence base loads under a fixed schema name, field name and GUID. Init
 * creates the object and loads the data through InitData. It then adds the GroupIds and
 * GroupReferencePlaneId columns when the loaded table lacks them. The SetGroupIds overloads add a
 * row for an unknown code or update the single matching row. GetGroupIds and GetAllGroups read the
 * rows back, giving -1 when a row has no usable reference plane id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Persistence;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.InsertElements.ByCategory;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.InsertElements.Grouping
{
    public class GroupProjectInfoPersistence : ProjectInfoPersistence
    {
        /// <summary>
        /// These four values are passed to InitData in Init as the schema name, GUID, field name
        /// and documentation text.
        /// </summary>
        public static string GroupProjectInfoPersistence_SchemaName = @"GroupProjectInfoDataSchema";
        public static string GroupProjectInfoPersistence_FieldName = @"GroupIDsDataField";
        public static string GroupProjectInfoPersistence_Documentation = @"Schema for Hidden Group Support";
        public static string GroupProjectInfoPersistence_GUID = "AF034C16-D0FF-469A-9837-2F8B89F47C1C";

        /// <summary>
        /// Names of the two columns this class adds to the base table; every read and write below
        /// goes through them.
        /// </summary>
        static string _groupIds_FieldName = "GroupIds";
        static string _groupReferencePlaneId_FieldName = "GroupReferencePlaneId";

        /// <summary>
        /// Initializes the class and sets the members data from loaded persistence data.
        /// 
        /// on an error, returns a new empty persistence object if initNewOnFailure is true, otherwise null
        /// </summary>
        public static GroupProjectInfoPersistence Init(Document document, bool initNewOnFailure)
        {
            try
            {
                // The columns are added after loading, so data saved before a column existed still
                // gets that column, with empty cells in the old rows.
                GroupProjectInfoPersistence groupProjectInfoPersistence = new GroupProjectInfoPersistence();
                groupProjectInfoPersistence.InitData(document, GroupProjectInfoPersistence_SchemaName,
                    new Guid(GroupProjectInfoPersistence_GUID), GroupProjectInfoPersistence_FieldName,
                    GroupProjectInfoPersistence_Documentation);

                // add to datatable the column for the list of element ids 
                if (!groupProjectInfoPersistence._dataTable.Columns.Contains(_groupIds_FieldName))
                {
                    groupProjectInfoPersistence._dataTable.Columns.Add(_groupIds_FieldName, typeof(List<int>));
                }
                // add to datatable the column for the reference plane id
                if (!groupProjectInfoPersistence._dataTable.Columns.Contains(_groupReferencePlaneId_FieldName))
                {
                    groupProjectInfoPersistence._dataTable.Columns.Add(_groupReferencePlaneId_FieldName, typeof(int));
                }
                return groupProjectInfoPersistence;
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            // The fallback object skips InitData and the column setup; SetGroupIds returns quietly
            // if its table is null.
            if (initNewOnFailure)
                return new GroupProjectInfoPersistence();

            return null;
        }


     

        // saves elementIDs into a given data row
        public void SetGroupIds(string groupID, List<int> groupElementIds)
        {
            if (_dataTable == null)
                return;
            // Acts on the rows GetDataView returns for groupID: none adds a row, exactly one is
            // updated, and two or more are left untouched.
            DataView dataView = GetDataView(groupID);
            if (dataView == null)
                return;

            if (dataView.Count == 0)
            {
                // Row values go by column position, so this relies on the code column being first
                // and GroupIds third; the cells past the array take their defaults, including the
                // reference plane cell.
                _dataTable.Rows.Add(new Object[] { groupID, "", groupElementIds });
                return;
            }
            else if (dataView.Count == 1)
            {
                dataView[0][_groupIds_FieldName] = groupElementIds;
            }

        }
        // saves elementIDs and reference plane Id into a given data row
        public void SetGroupIds(string groupID, List<int> groupElementIds, int referencePlaneId)
        {
            if (_dataTable == null)
                return;
            DataView dataView = GetDataView(groupID);
            if (dataView == null)
                return;

            if (dataView.Count == 0)
            {
                // Same positional layout, with the reference plane id as the fourth value.
                _dataTable.Rows.Add(new Object[] { groupID, "", groupElementIds, referencePlaneId });
                return;
            }
            else if (dataView.Count == 1)
            {
                dataView[0][_groupIds_FieldName] = groupElementIds;
                dataView[0][_groupReferencePlaneId_FieldName] = referencePlaneId;
            }
        }

        public List<int> GetGroupIds(string groupID)
        {
            try
            {
                DataTable dataTable = GetDataTableMain();
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // Compares the code cell as a string and returns the first match; null comes
                    // back when no row matches, the cell is not a List<int>, or reading the table
                    // throws.
                    if (dataRow[ProjectInfoPersistence.Code_FieldName].ToString() == groupID)
                    {
                        return dataRow[_groupIds_FieldName] as List<int>;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        public Dictionary<string, Tuple<List<int>, int>> GetAllGroups()
        {
            Dictionary<string, Tuple<List<int>, int>> retVal = new Dictionary<string, Tuple<List<int>, int>>();
            try
            {
                DataTable dataTable = GetDataTableMain();
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // Rows with no List<int> in the GroupIds column are left out of the result.
                    List<int> groupIds = dataRow[_groupIds_FieldName] as List<int>;
                    if (groupIds != null)
                    {
                        int groupReferencePlaneId = -1;
                        try
                        {
                            // A DBNull or non-int cell fails this cast, and the group is returned
                            // with -1; a row written by the three-value SetGroupIds overload is
                            // one such case.
                            groupReferencePlaneId = (int)dataRow[_groupReferencePlaneId_FieldName];
                        }
                        catch
                        {
                        }
                        // Two rows with the same code make Add throw; the outer catch then returns
                        // only the groups collected before that row.
                        retVal.Add(dataRow[ProjectInfoPersistence.Code_FieldName].ToString(), new Tuple<List<int>, int>(groupIds, groupReferencePlaneId));
                    }
                }
            }
            catch
            {
            }
            return retVal;
        }
    }
}

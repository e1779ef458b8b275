/*
 * Holds element attribute values, 24 string properties and two integer category ids, and turns the
 * filled string properties into a row-filter expression joined with AND. An instance can be filled
 * by reflection from a DataRow whose column names match property names. GetRowFilter drives
 * FormFieldRowFilterPart and GetFieldValueForDb, which append parts to a builder field shared for
 * the length of one call and cleared after it. Equals compares the string properties and
 * HostCategoryId, and GetHashCode hashes the filter text plus HostCategoryId, so equal instances
 * get equal hashes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.ElementsFilter
{
    /// <summary>
    /// Contein information about element to form filter string for table
    /// </summary>
    public class ElementFilterInfo : IEquatable<ElementFilterInfo>, ICloneable
    {
        /// <summary>
        /// Both ids start at int.MinValue. Neither id enters the row filter or IsEmpty, and only
        /// HostCategoryId takes part in Equals and the hash.
        /// </summary>
        private int _HostCategoryId = int.MinValue;
        private int _CategoryId = int.MinValue;

        /// <summary>
        /// Scratch builder shared by GetRowFilter and FormFieldRowFilterPart. It is null between
        /// calls; the first appended part creates it.
        /// </summary>
        private StringBuilder _rowFilterSB = null;
        private string _Phase;
        private string _Level;
        private string _Department;
        private string _RoomName;
        private string _Category;
        private string _Family;
        private string _ObjectType;
        private string _RoomNumber;
        private string _SpaceName;
        private string _SpaceNumber;
        private string _ElementId;
        private string _ZoneName;
        private string _Functionality;
        private string _SystemType;
        private string _SystemName;
        private string _LevelSection;
        private string _HostId;
        private string _HostType;
        private string _HostFamily;
        private string _HostMark;
        private string _Mark;
        private string _Document;
        private string _BID_Phase;
        private string _BID_Keynote;


        public ElementFilterInfo()
        {
        }

        /// <summary>
        /// Constructor for ElementData in wich properties order is mathcing for Database table
        /// </summary>
        /// <param name="row"></param>
        public ElementFilterInfo(DataRow row)
        {
            // Copies each cell whose column name exactly matches a public property name,
            // case-sensitively, so a column named "ID" does not fill Id. A DBNull cell becomes
            // string.Empty. Other cells are assigned as they are, so the column's data type must
            // fit the property's type or SetValue throws.
            PropertyInfo[] propertyInfos = this.GetType().GetProperties();           
            IEnumerable<string> propertyNames = propertyInfos.Select(p => p.Name);
            foreach (DataColumn column in row.Table.Columns)
            {
                if (propertyNames.Contains(column.ColumnName))
                {
                    this.GetType().GetProperty(column.ColumnName).SetValue(this, 
                        (!(row[column.ColumnName] is DBNull)) ? row[column.ColumnName] : string.Empty,
                        null);
                }
            }
        }

        public string Document
        {
            get { return _Document; }
            set { _Document = value; }
        }

        public int HostCategoryId
        {
            get { return _HostCategoryId; }
            set { _HostCategoryId = value; }
        }
        public int CategoryId
        {
            get { return _CategoryId; }
            set { _CategoryId = value; }
        }

        public string Phase
        {
            get { return _Phase; }
            set { _Phase = value; }
        }

        public string Level
        {
            get { return _Level; }
            set { _Level = value; }
        }

        public string Department
        {
            get { return _Department; }
            set { _Department = value; }
        }

        public string RoomName
        {
            get { return _RoomName; }
            set { _RoomName = value; }
        }

        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }

        public string Family
        {
            get { return _Family; }
            set { _Family = value; }
        }

        /// <summary>
        /// _ObjectType backs the property named Type, and reflection matching and filter text use
        /// that property name.
        /// </summary>
        public string Type
        {
            get { return _ObjectType; }
            set { _ObjectType = value; }
        }

        public string RoomNumber
        {
            get { return _RoomNumber; }
            set { _RoomNumber = value; }
        }

        public string SpaceName
        {
            get { return _SpaceName; }
            set { _SpaceName = value; }
        }

        public string SpaceNumber
        {
            get { return _SpaceNumber; }
            set { _SpaceNumber = value; }
        }
      

        public string Functionality
        {
            get { return _Functionality; }
            set { _Functionality = value; }
        }

        public string HostType
        {
            get { return _HostType; }
            set { _HostType = value; }
        }

        public string HostFamily
        {
            get { return _HostFamily; }
            set { _HostFamily = value; }
        }

        public string Mark
        {
            get { return _Mark; }
            set { _Mark = value; }
        }


        public string SystemType
        {
            get { return _SystemType; }
            set { _SystemType = value; }
        }


        public string SystemName
        {
            get { return _SystemName; }
            set { _SystemName = value; }
        }


        public string LevelSection
        {
            get { return _LevelSection; }
            set { _LevelSection = value; }
        }


        public string HostID
        {
            get { return _HostId; }
            set { _HostId = value; }
        }


        public string HostMark
        {
            get { return _HostMark; }
            set { _HostMark = value; }
        }

        public string Id
        {
            get { return _ElementId; }
            set { _ElementId = value; }
        }


        public string ZoneName
        {
            get { return _ZoneName; }
            set { _ZoneName = value; }
        }

        public string BID_Keynote
        {
            get { return _BID_Keynote; }
            set { _BID_Keynote = value; }
        }

        public string BID_Phase
        {
            get { return _BID_Phase; }
            set { _BID_Phase = value; }
        }

        #region Interface implementation

        public object IClonable_Clone()
        {
            // Both ICloneable entry points end in the typed Clone.
            return this.Clone();
        }

        object ICloneable.Clone()
        {
            return IClonable_Clone();
        }

        #endregion

        /// <summary>
        /// CategoryId is copied along with the other values, so a clone hashes the same as the
        /// source.
        /// </summary>
        public ElementFilterInfo Clone()
        {
            // A fresh instance is built with all 24 string properties and both ids copied, and its
            // filter builder starts null.
            ElementFilterInfo info = new ElementFilterInfo();
            info.Category = this.Category;
            info.Department = this.Department;
            info.Type = this.Type;
            info.Level = this.Level;
            info.Phase = this.Phase;
            info.RoomName = this.RoomName;
            info.Family = this.Family;
            info.RoomNumber = this.RoomNumber;
            info.SpaceName = this.SpaceName;
            info.Id = this.Id;
            info.ZoneName = this.ZoneName;
            info.SpaceNumber = this.SpaceNumber;
            info.Functionality = this.Functionality;
            info.HostFamily = this.HostFamily;
            info.HostType = this.HostType;
            info.Document = this.Document;

            info.HostCategoryId = this.HostCategoryId;
            info.CategoryId = this.CategoryId;
            info.Mark = this.Mark;
            info.SystemType = this.SystemType;
            info.SystemName = this.SystemName;
            info.LevelSection = this.LevelSection;
            info.HostID = this.HostID;
            info.HostMark = this.HostMark;
            info.BID_Keynote = this.BID_Keynote;
            info.BID_Phase = this.BID_Phase;  

            return info;
        }
        /// <summary>
        /// Check filter is empty 
        /// </summary>
        /// <returns>true - if no one parameter has value</returns>
        public bool IsEmpty()
        {
            // Tests all 24 string properties with IsNullOrEmpty, so an empty string counts as
            // unset here, although GetRowFilter turns it into a condition. The two integer ids are
            // not checked.
            if (string.IsNullOrEmpty(this.Phase) && string.IsNullOrEmpty(this.Level) && string.IsNullOrEmpty(this.Department) && string.IsNullOrEmpty(this.RoomName) &&
                string.IsNullOrEmpty(this.Category) && string.IsNullOrEmpty(this.Type) && string.IsNullOrEmpty(this.Family) && string.IsNullOrEmpty(this.SpaceName) &&
                string.IsNullOrEmpty(this.RoomNumber) && string.IsNullOrEmpty(this.Id) && string.IsNullOrEmpty(this.ZoneName) && string.IsNullOrEmpty(this.SpaceNumber) &&
                string.IsNullOrEmpty(this.Functionality) && string.IsNullOrEmpty(this.HostType) && string.IsNullOrEmpty(this.HostFamily) && string.IsNullOrEmpty(this.Document) &&
                string.IsNullOrEmpty(this.Mark) && string.IsNullOrEmpty(this.SystemType) && string.IsNullOrEmpty(this.SystemName) && string.IsNullOrEmpty(this.LevelSection) &&
                string.IsNullOrEmpty(this.HostID) && string.IsNullOrEmpty(this.HostFamily) && string.IsNullOrEmpty(this.HostType) && string.IsNullOrEmpty(this.HostMark) &&
                string.IsNullOrEmpty(this.BID_Keynote) && string.IsNullOrEmpty(this.BID_Phase))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// hash code for string RowFilter + for HostCategoryId
        /// </summary>
        /// <returns>RowFilter hashcode</returns>
        public override int GetHashCode()
        {
            // The hash combines the filter text built with no table, so every filled string
            // property counts, plus HostCategoryId. Example: filter "Level = 'L1'" with
            // HostCategoryId 5 hashes the text "Level = 'L1'5".
            string rowFilter = this.GetRowFilter();
            // Example: a new instance has empty filter text and HostCategoryId int.MinValue, so it
            // hashes the text "-2147483648". CategoryId is not used, just as Equals does not
            // compare it.
            int s = this.HostCategoryId;
            return ( rowFilter + s.ToString()).GetHashCode();
        }


        public override bool Equals(object obj)
        {
            // as yields null for null or any other type, so those compare unequal without reaching
            // the typed overload.
            ElementFilterInfo toCompare = obj as ElementFilterInfo;
            if (toCompare != null)
            {
                return Equals(toCompare);
            }
            return false;
        }

        public bool Equals(ElementFilterInfo other)
        {
            // String == is ordinal and case-sensitive. All 24 string properties plus
            // HostCategoryId must match, while CategoryId is ignored, so two instances differing
            // only in CategoryId are equal.
            if (Phase == other.Phase && Level == other.Level && Department == other.Department && RoomName == other.RoomName && 
                Category == other.Category && Type == other.Type && Family == other.Family && SpaceName == other.SpaceName &&
                RoomNumber == other.RoomNumber && Id == other.Id && ZoneName == other.ZoneName && SpaceNumber == other.SpaceNumber &&
                Functionality == other.Functionality && HostType == other.HostType && HostFamily == other.HostFamily && Document == other.Document &&
                BID_Keynote == other.BID_Keynote && BID_Phase == other.BID_Phase && Mark == other.Mark && SystemType == other.SystemType && SystemName == other.SystemName &&
                LevelSection == other.LevelSection && HostID == other.HostID && HostCategoryId == other.HostCategoryId && HostFamily == other.HostFamily &&
                HostType == other.HostType && HostMark == other.HostMark)
                {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region Methods

        /// <summary>
        /// Get rowfilter 
        /// </summary>
        /// <returns>if no one filled empty string</returns>
        [Obsolete("User overload with DataTable - to get a valid rowfilter")]
        public string GetRowFilter()
        {
            DataTable tableToFilter =null;
            // A null table makes every string property eligible, not only those with a matching
            // column.
            return GetRowFilter(tableToFilter);
        }

        /// <summary>
        /// Get rowfilter by properties of ElementFilterInfo 
        /// Get rowfilter of parameter that matches the column name of table
        /// </summary>
        /// <returns>conditions of the filled string properties joined with AND; if no one filled empty string</returns>
        public string GetRowFilter(DataTable tableToFilter)
        {
            // Only string-typed public properties are used. The order of the AND parts follows the
            // order GetProperties returns.
            PropertyInfo[] properties = this.GetType().GetProperties();
            foreach (PropertyInfo info in properties)
            {
                if (object.ReferenceEquals(info.PropertyType, typeof(string)))
                {
                    // With a table, properties with no column of the same name are skipped, so the
                    // filter names only columns the table has.
                    if (tableToFilter == null || tableToFilter.Columns.Contains(info.Name))
                    {
                        FormFieldRowFilterPart(info.GetValue(this, null) as string, info.Name);
                    }
                }

            }
            string retval;
            if (_rowFilterSB != null)
            {
                retval = _rowFilterSB.ToString();
            }
            else
            {
                retval = string.Empty;
            }
            // Clearing the builder makes each call independent; without it, the next call would
            // append to this result.
            _rowFilterSB = null;
            return retval;
        }

        private void FormFieldRowFilterPart(string fieldValue, string fieldName)
        {
            // A null value adds nothing; any other value, including an empty string, adds one
            // condition.
            object dbValueToFilter = GetFieldValueForDb(fieldValue);

            if (dbValueToFilter != null)
            {
                // The first part creates the builder, so no leading AND appears. Example: Level
                // and Phase filled give "part1 AND part2".
                if (_rowFilterSB == null)
                {
                    _rowFilterSB = new StringBuilder();
                }
                else
                {
                    _rowFilterSB.Append(" AND ");
                }

                _rowFilterSB.Append(DataSetUtilities.GetString4RowFilter(fieldName, dbValueToFilter));
            }
        }

        private static object GetFieldValueForDb(string fieldValue)
        {
            object dbValueToFilter = null;

            if (fieldValue != null)
            {
                // A value equal to GlobalConstants.emptyDataString is passed on as DBNull.Value
                // rather than as text.
                if (fieldValue.Equals(GlobalConstants.emptyDataString))
                {
                    dbValueToFilter = DBNull.Value;
                }
                else
                {
                    dbValueToFilter = fieldValue;
                }
            }

            return dbValueToFilter; 
        }

       #endregion

    }
}

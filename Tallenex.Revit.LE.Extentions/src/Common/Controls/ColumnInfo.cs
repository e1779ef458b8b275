using System;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// информация о колонках
    /// </summary>
    public class ColumnInfo
    {
        /// <summary>
        /// имя
        /// </summary>
        public String ColumnName;
        /// <summary>
        /// тип
        /// </summary>
        public string UnitTypeName;
        /// <summary>
        /// ед изм
        /// </summary>
        public String Units;
        /// <summary>
        /// ctor
        /// </summary>
        public ColumnInfo()
        {
        }
        /// <summary>
        /// ctor
        /// </summary>
        public ColumnInfo(String columnName, String unitTypeName, String units)
        {
            // Values are stored as given, with no checks.
            this.ColumnName = columnName;
            this.UnitTypeName = unitTypeName;
            this.Units = units;
        }
    }
}

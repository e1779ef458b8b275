/*
 * Holds shared string keys and names, plus one list of integer ids, as public static fields. None
 * of them is readonly, so any code can reassign a field at runtime, and every later reader sees
 * the new value.
 */
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions
{
    public class GlobalConstantsBid
    {
        #region Fields

        /// <summary>
        /// These two fields hold the same text but are separate fields, so reassigning one leaves
        /// the other unchanged.
        /// </summary>
        public static string BidBrowserField_AGAElementHid = "AGAElementHid";

        public static string AGAElementHid_ParameterName = "AGAElementHid";

        public static string AGAElementHIDParameters_ParameterName = "AGAElementHIDParameters";

        public static string AGAElementHID_All_Parameters_ParameterName = "AGAElementHIDAllParameters";

        public static string FamilyHostingBehavior_ParameterName = "FamilyHostingBehavior";

        public static string Global_Normatives = "Normatives";

        public static string AGARowVisible_ParameterName = "AGARowVisible";

        public static string VIRTUAL_ROW = "IS_VIRTUAL_ROW";

        public static string Display_ColumnName = "Display";
        public static string FullPath_ColumnName = "FullPath";
        public static string Name_ColumnName = "Name";
        public static string Value_ColumnName = "Value";
        public static string HostID = "HostID";
        public static string Default_Global = "Default";
        /// <summary>
        /// The trailing dot is part of the value, so text appended to it needs no separator of its
        /// own.
        /// </summary>
        public static string InsertElementsSelectedFields_Global = "AppConfig.InsertElementsSelectedFields.";
        public static string ParameterName_RangePipe = "Range Pipe";
        public static string InsertElementsSelectedForm_Global = "AppConfig.InsertElementsSelectedForm.";

        /// <summary>
        /// The list is created once and shared by every reader, so adding or removing ids changes
        /// it for all callers; the ids are kept exactly as given.
        /// </summary>
        public static List<int> ScheduleNoFiltersparameters = new List<int> { -1002051, -1002052, -1002050 };
        #endregion


    }
}

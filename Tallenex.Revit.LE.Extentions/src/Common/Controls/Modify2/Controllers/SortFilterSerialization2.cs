/*
 * Holds saved sort columns and two lists of key/value row filters, and tests one element against
 * the filters. CheckElement reads only RowFilter, while Sort and RowFilterGrid are carried as
 * data.
 */
using System;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.Serializations;
using Tallenex.Revit.LE.Extentions.Utilities;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    public class SortFilterSerialization2 
    {
        #region --------------------  Fields   ---------------------
        public List<String> Sort;
        public List<KeyValue> RowFilter;
        public List<KeyValue> RowFilterGrid;
        #endregion

        #region --------------------   Constructors   -------------------
        public SortFilterSerialization2() { }
        
        #endregion


        #region -----------------   Methods       ---------------------
        
        /// <summary>
        /// Returns true when every RowFilter pair's key gives, through
        /// ElementInfoCS.GetValueString, a string equal to the pair's value. The comparison is
        /// exact and case-sensitive, and an empty RowFilter gives true.
        /// </summary>
        public bool CheckElement(ElementInfoCS elementInfoA)
        {
            try
            {
                foreach (KeyValue rowPair in this.RowFilter)
                {
                    String valA = ElementInfoCS.GetValueString(elementInfoA, rowPair.Key, null);
                    if (valA != rowPair.Value) return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null RowFilter, is logged and counts as a
                // failed match.
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }
        #endregion
    }
}

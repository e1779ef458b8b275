/*
 * Holds a list of configuration fields with the name of a key field, and finds a field by its
 * exact name.
 */
using System;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters
{
    public class RuleParameterConfigurationFields
    {
        #region --------------------  Fields   ---------------------
        public List<RuleParameterConfigurationField> Fields;

        public String KeyFieldName;
        #endregion

        #region  -----------------   Method       ---------------------

        /// <summary>
        /// Returns the first field whose Name equals fieldName, compared case-sensitively, or null
        /// when none matches. A null Fields list throws inside the try, is logged, and also gives
        /// null, so callers cannot tell the two cases apart.
        /// </summary>
        public RuleParameterConfigurationField GetField( String fieldName)
        {
            try
            {
                foreach (RuleParameterConfigurationField field in Fields)
                {
                    if (field.Name == fieldName)
                    {
                        return field;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        #endregion
    }
}

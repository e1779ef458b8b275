/*
 * Carries a field name, a value of any type and an optional caption together, set field by field
 * or through the constructor, where caption defaults to null.
 */
using System;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public class BidBrowserTreeViewTag
    {
        public string FieldName;

        public Object FieldValue = null;

        public String Caption = null;

        public BidBrowserTreeViewTag() { }

        public BidBrowserTreeViewTag(
            string fieldName,
            object fieldValue,
            string caption = null)
        {
            this.FieldName = fieldName;
            this.FieldValue = fieldValue;
            this.Caption = caption;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    // The small functions the other pieces pass to filters and queries, with the delegates
    // that cache them, and the members the pieces name without declaring.
    public partial class ElementBrowserModify2
    {
        /// <summary>
        /// The hidden column holding each row's element.
        /// </summary>
        private string uniqueColumnName = ElementsToDataTable.ElementColumn;

        /// <summary>
        /// The parameter of the element that a column tagged with another element's data stands
        /// for (the parameter named as that element); null for an untagged column.
        /// </summary>
        private Parameter GetElementForColumn(ElementInfoCS columnElement, Element element, Document document)
        {
            if (columnElement == null || columnElement.Element == null || element == null)
                return null;
            return ElementInfoCS.GetParameter(element, columnElement.Element.Name);
        }

        private Func<DataGridViewCell, bool> isCellVisibleFilter;
        private Func<DataGridViewCell, DataGridViewRow> owningRowSelector;
        private Func<DataGridViewColumn, KeyValuePair<string, object>> columnNameAndHeaderSelector;

        /// <summary>
        /// A row shows when its element is among the selected elements.
        /// </summary>
        private bool IsRowOfSelectedElement(object row)
        {
            return selectedElements.Contains(((DataRow)row)[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS);
        }

        private bool IsCellVisible(DataGridViewCell cell)
        {
            return cell.Visible;
        }

        private DataGridViewRow GetOwningRow(DataGridViewCell cell)
        {
            return cell.OwningRow;
        }

        private KeyValuePair<string, object> GetColumnNameAndHeader(DataGridViewColumn column)
        {
            return new KeyValuePair<string, object>(column.Name, column.HeaderText);
        }


        /// <summary>
        /// The browser's control of the name (at any depth), or null.
        /// </summary>
        public Control GetControlByName(string name)
        {
            return Utilities.FormsUtilities.GetControlByName(this, name);
        }
    }
}

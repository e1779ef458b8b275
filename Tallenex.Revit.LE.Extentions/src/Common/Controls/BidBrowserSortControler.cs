/*
 * Builds the filter description for a WinForms grid that the grid's sort and filter state is based
 * on. GetFilter lists each visible column as a field, using its name and header text, under a
 * fixed serialization file name. It also lists the distinct column names of the currently selected
 * cells as the selected fields. GetFilter reads the grid passed to the second constructor, so that
 * constructor must be used before the method is called.
 */
#region Namespaces

using System.Collections.Generic;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;

#endregion

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public class BidBrowserSortControler : ElementInfoControler
    {
        #region Private Fields

        private DataGridView _dataGridView;

        #endregion

        #region Constructors and Destructors

        public BidBrowserSortControler()
        {
        }

        public BidBrowserSortControler(DataGridView dataGridView)
        {
            _dataGridView = dataGridView;
        }

        #endregion

        #region Public Methods

        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = new ElementFilter();
            filter.Fields = new List<Field>();
            filter.SerializationName = "_BidBrowserSortControler.xml";
            foreach (DataGridViewColumn dataGridViewColumn in _dataGridView.Columns)
            {
                if (dataGridViewColumn.Visible)
                {
                    var field = new Field();
                    field.Name = dataGridViewColumn.Name;
                    field.Caption = dataGridViewColumn.HeaderText;
                    filter.Fields.Add(field);
                }
            }

            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();
            filterSelected.Groups = new List<string>();
            // Several selected cells can share one column, so the Contains check keeps each column
            // name once, in the order it is first met. For example, three selected cells in column
            // "Cost" give one entry. Groups is created but stays empty.
            foreach (DataGridViewCell dataGridViewCell in _dataGridView.SelectedCells)
            {
                if (!filterSelected.Fields.Contains(dataGridViewCell.OwningColumn.Name))
                {
                    filterSelected.Fields.Add(dataGridViewCell.OwningColumn.Name);
                }
            }
        }

        #endregion
    }
}

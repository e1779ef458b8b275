/*
 * Selects rows or cells of a WPF DataGrid by index and reads the selected cells back as
 * header-and-value pairs. Each public marking call runs its work through the grid's Dispatcher
 * with Invoke at Loaded priority, so it can be called from a non-UI thread, such as a timer
 * callback, and returns once the selection is made. Row marking switches the grid to full-row
 * selection, while cell marking switches to cell selection and adds to the cells already selected.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Tools
{
    public class GridItemMarker : IItemMarker
    {
        private DataGrid _grid;

        public GridItemMarker(DataGrid grid)
        {
            _grid = grid;
        }

        public void MarkRow(int rowIndex)
        {
            _grid.Dispatcher.Invoke(DispatcherPriority.Loaded, (Action)(() =>
            {
                MarkGridRow(rowIndex);
            }));
        }

        public void MarkCell(int rowIndex, int collIndex)
        {
            _grid.Dispatcher.Invoke(DispatcherPriority.Loaded, (Action)(() =>
            {
                MarkGridRow(rowIndex, collIndex);
            }));
        }

        public void ClearAll()
        {
            _grid.Dispatcher.Invoke(DispatcherPriority.Loaded, (Action)(() =>
            {
                _grid.SelectedCells.Clear();
            }));
        }

        public Tuple<IParamHeader, string>[] GetMarkedCells()
        {
            var result = new Tuple<IParamHeader, string>[_grid.SelectedCells.Count];
            for (int i = 0; i < result.Length; i++)
            {
                var currentCell = _grid.SelectedCells[i];
                var paramHeader = (IParamHeader)currentCell.Column.Header;
                var elementModel = (IElementModel)currentCell.Item;
                // Each selected cell's column header must be an IParamHeader and its row item an
                // IElementModel, or the casts throw; the value is looked up by the header's
                // UniqueId and turned into text.
                result[i] = new Tuple<IParamHeader, string>(paramHeader, elementModel[paramHeader.UniqueId].Value.ToString());
            }
            return result;
        }

        private void MarkGridRow(int rowIndex)
        {
            _grid.Focus();
            _grid.SelectionUnit = DataGridSelectionUnit.FullRow;
            // Scrolling comes first so the row is brought into view; a rowIndex outside Items
            // makes the indexer throw.
            _grid.ScrollIntoView(_grid.Items[rowIndex]);
            _grid.SelectedIndex = rowIndex;
        }

        private void MarkGridRow(int rowIndex, int collIndex)
        {
            _grid.Focus();
            _grid.SelectionUnit = DataGridSelectionUnit.Cell;
            _grid.ScrollIntoView(_grid.Items[rowIndex]);
            DataGridCellInfo cell = new DataGridCellInfo(_grid.Items[rowIndex], _grid.Columns[collIndex]);
            _grid.SelectedCells.Add(cell);
        }

        public void MarkCells(IEnumerable<Tuple<int, int>> cellPoints)
        {
            _grid.Dispatcher.Invoke(DispatcherPriority.Loaded, (Action)(() =>
            {
                _grid.Focus();

                // Cells are added to the current selection, so earlier marks stay until ClearAll;
                // an empty sequence only focuses the grid.
                foreach (var cellRef in cellPoints)
                {
                    _grid.SelectionUnit = DataGridSelectionUnit.Cell;
                    _grid.ScrollIntoView(_grid.Items[cellRef.Item1]);
                    DataGridCellInfo cell = new DataGridCellInfo(_grid.Items[cellRef.Item1], _grid.Columns[cellRef.Item2]);
                    _grid.SelectedCells.Add(cell);
                }
            }));
        }
    }
}

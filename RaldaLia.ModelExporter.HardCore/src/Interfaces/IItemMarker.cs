/*
 * Marks table rows or single cells by index, clears all marks, and returns each marked cell as a
 * parameter header paired with a string.
 */
using System;
using System.Collections.Generic;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface IItemMarker
    {
        void MarkRow(int rowIndex);

        void MarkCell(int rowIndex, int collumnIndex);

        void MarkCells(IEnumerable<Tuple<int, int>> cellPoints);

        void ClearAll();

        Tuple<IParamHeader, string>[] GetMarkedCells();
    }
}

/*
 * Checks the element table that Model builds: its parameter columns, formula columns evaluated per
 * element guid, and the filter command that narrows m.Elements to the rows whose cells match the
 * marked ones. Marker hands the filter a fixed set of marked cells, which the tests replace
 * between runs. Each filter run works on the rows left by the run before it.
 */
using System;
using System.Linq;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using RaldaLia.ModelExporter.HardCore.PluginCommands;
using Xunit;

namespace Tallenex.ModelExporter.Tests
{
    /// <summary>
    /// The element table: parameter and formula columns, and filtering rows by marked cells.
    /// </summary>
    public class TableTests
    {
        /// <summary>
        /// GetMarkedCells returns whatever Cells holds at the moment; the mark and clear calls have
        /// no effect.
        /// </summary>
        private class Marker : IItemMarker
        {
            /// <summary>
            /// Column and cell-text pairs, set directly by each test.
            /// </summary>
            public Tuple<IParamHeader, string>[] Cells;
            public void MarkRow(int rowIndex) { }
            public void MarkCell(int rowIndex, int collumnIndex) { }
            public void MarkCells(System.Collections.Generic.IEnumerable<Tuple<int, int>> cellPoints) { }
            public void ClearAll() { }
            public Tuple<IParamHeader, string>[] GetMarkedCells() => Cells;
        }

        [Fact]
        public void Table_HasTheElementsParameterColumns_AndAFormulaColumnComputedPerRow()
        {
            Model m = new Model();

            Assert.Equal(ParamLocation.Instance, m.Column("Width").Location);
            Assert.Equal(new object[] { "W1", "W2", "W3" }, m.Values("Mark"));
            Assert.Equal(new object[] { "1.5", "2", "2.5" }, m.Values("Width"));
            Assert.Equal(new object[] { 3.0, 4.0, 5.0 }, m.Values("Double width"));
            // The formula is evaluated for one element guid. Guids[1] is W2, whose Width is "2",
            // so Width*3 gives 6.0.
            Assert.Equal(6.0, new FormulaParamHeader("Triple width", "Width*3", m.ParamHeaders)[m.Guids[1]].Value);
        }

        [Fact]
        public void Formula_RejectsBadSyntax_AndShowsATextOrUnknownVariableAsAMessageInTheCell()
        {
            Model m = new Model();
            IParamHeader[] columns = m.ParamHeaders.ToArray();

            // An unbalanced expression fails when the column is constructed, before any row is
            // evaluated.
            Assert.Throws<ArgumentException>(() => new FormulaParamHeader("Bad", "width*(", columns));
            // Evaluation errors do not throw; they become the cell's value. Mark is text, so the
            // message mentions format, and an unknown variable yields a message that names it.
            Assert.Contains("format", (string)new FormulaParamHeader("Text", "mark*2", columns)[m.Guids[0]].Value);
            Assert.Contains("height", (string)new FormulaParamHeader("Unknown", "height*2", columns)[m.Guids[0]].Value);
        }

        [Fact]
        public void FilterBySelectedData_KeepsOrDropsTheRowsWhoseCellsMatchTheMarkedOnes_IgnoringCase()
        {
            Model m = new Model();
            Marker marker = new Marker { Cells = new[] { Tuple.Create(m.Column("Mark"), "w2"), Tuple.Create(m.Column("Double width"), "5") } };

            // Including keeps a row that matches any marked cell. "w2" matches W2 despite the
            // case, and Double width 5 matches W3, so only W1 is dropped.
            new FilterElementsBySelectedData(m.Elements, marker, m.Exe, FilterType.Including).Execute(null);
            Assert.Equal(new object[] { "W2", "W3" }, m.Values("Mark"));

            marker.Cells = new[] { Tuple.Create(m.Column("Mark"), "W2") };
            // Excluding removes the rows that match, and it acts on the rows left by the run
            // above. With W2 dropped, only W3 remains.
            new FilterElementsBySelectedData(m.Elements, marker, m.Exe, FilterType.Excluding).Execute(null);
            Assert.Equal(new object[] { "W3" }, m.Values("Mark"));
        }
    }
}

/*
 * Finds the Revit elements, category and parameter name for a value-copy operation from the
 * current selection of a DataGridView whose rows carry element ids. Utils maps a grid row back to
 * its element, first from a hidden object cell and then from the "Id" cell.
 * CopyValueGetDataFromDataGrid tests four selection shapes in a fixed order: one cell, one row,
 * one column, then several rows. The first shape that matches decides the result. Any of the three
 * ref outputs may be overwritten, and any exception yields false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark;

namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2MenuCommands
{
    public static class Utils
    {
        /// <summary>
        /// Returns the row's element, or null when neither the hidden cell nor the id lookup yields
        /// one. Exceptions from both attempts are swallowed, so callers only need to test for null.
        /// </summary>
        public static Autodesk.Revit.DB.Element GetElementFromDataGridRow(System.Windows.Forms.DataGridView dg, System.Windows.Forms.DataGridViewRow row, Autodesk.Revit.DB.Document doc)
        {
            Autodesk.Revit.DB.Element result = null;
            try
            {
                // The hidden cell may hold a raw Element or an ElementInfoCS wrapper. Any other
                // value leaves result null and falls through to the id lookup.
                object oe = row.Cells["AGAElementHid"].Value;
                if (oe is Autodesk.Revit.DB.Element) {
                    result = oe as Autodesk.Revit.DB.Element;
                } else if (oe is ElementInfoCS) {
                    result = (oe as ElementInfoCS).Element;
                }
                
            } catch (Exception) { }
            if (result == null)
            {
                try
                {
                    // The "Id" cell must hold a boxed int, because unboxing with (int) fails on
                    // any other numeric type. That failure is caught, and null is returned.
                    Autodesk.Revit.DB.ElementId id = new Autodesk.Revit.DB.ElementId((int)row.Cells["Id"].Value);
                    result = ElementInfoCS.GetElement(doc, id);
                }
                catch (Exception) { }
            }
            return result;
        }
    }
    /// <summary>
    /// Класс, реализующий копирование значений 
    /// </summary>
    public class CopyValue
    {
        /// <summary>
        /// Метод определения данных - категории и параметра, по которому будет осуществляться обработка данных
        /// </summary>
        /// <param name="category">Категория</param>
        /// <param name="parameterName">Название параметра</param>
        /// <param name="elements">Элементы для копирования</param>
        /// <param name="dg">Таблица с данными</param>
        /// <param name="doc">Документ ревита</param>
        /// <returns>True - в случае успешного получения данных, False- в случае ошибки</returns>
        public static bool CopyValueGetDataFromDataGrid(ref Autodesk.Revit.DB.Category category, ref string parameterName,
            ref List<Autodesk.Revit.DB.Element> elements, ref DataGridView dg, Autodesk.Revit.DB.Document doc) 
        {
            try
            {
                bool result;
                // Single-cell case, where the clicked column names the parameter. For example, one
                // cell in column "Mark" with a writable "Mark" parameter gives elements = [that
                // element], parameterName "Mark", and true.
                if (dg.SelectedCells.Count == 1)
                {
                     result = false;
                    Autodesk.Revit.DB.Element element = null;
                    elements = new List<Autodesk.Revit.DB.Element>();
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    element = ElementInfoCS.GetElement(doc,
                        (System.Int32)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    if (element.Category != null) { category = element.Category; }
                    if (element != null) {
                        Autodesk.Revit.DB.Parameter p = element.get_Parameter(parameterName);
                        // A writable parameter keeps the column name and leaves result false. A
                        // read-only one still adds the element but sets result, which later swaps
                        // the name for the getter's output.
                        if (p != null) { 
                            if (!p.IsReadOnly)
                            {
                                category = element.Category;
                                elements.Add(element);
                            }
                            else
                            {
                                elements.Add(element);
                                result = true;
                            }
                        }
                    }
                    if (category != null)
                    {
                        // An empty list means no element with a parameter of the column's name was
                        // found, which is handled like the read-only case.
                        if (elements.Count == 0) { result = true; }
                        if (result)
                        {
                            // Replaces the column name with whatever the getter returns for this
                            // category, using the fixed arguments shown.
                            parameterName = Common.Controls.SortMark.InstaceTextParametersGetter.
                                GetAllVisibleNotReadOnlyParameters(doc, category, "BID",
                                    Autodesk.Revit.DB.ParameterType.Text, "");
                            return true;
                        }
                        return true;
                    }
                    else { return false; }
                }
                // Whole-row case, reached only when the single-cell case did not match. No column
                // is chosen, so elements stays empty and the name always comes from the getter.
                if (dg.SelectedRows.Count == 1 || Utilities.DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    Autodesk.Revit.DB.Element element = null;
                    elements = new List<Autodesk.Revit.DB.Element>();
                    element = ElementInfoCS.GetElement(doc,
                              (System.Int32)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    if (element.Category != null) { category = element.Category; }
                    if (category != null)
                    {
                        parameterName = Common.Controls.SortMark.InstaceTextParametersGetter.
                            GetAllVisibleNotReadOnlyParameters(doc, category, "BID",
                            Autodesk.Revit.DB.ParameterType.Text, "");
                        return true;
                    }
                    else { return false; }
                }
                // Single-column case over several rows. Each row's element is checked against the
                // column's parameter as in the single-cell case, and one read-only hit sets result
                // for the whole set.
                if (Utilities.DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells)) { 
                    Autodesk.Revit.DB.Element element = null;
                    result = false;
                    elements = new List<Autodesk.Revit.DB.Element>();
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    List<DataGridViewRow> rows = Utilities.DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in rows) {
                        element = ElementInfoCS.GetElement( doc,(Int32)row.Cells["Id"].Value);
                        if (element.Category != null) {
                            if (category == null) { category = element.Category; } else {
                                // Mixed categories end the method at once with false, leaving
                                // elements and category partly filled.
                                if (category.Id != element.Category.Id) {
                                    return false;
                                }
                            }                            
                        }
                        if (element != null)
                        {
                            Autodesk.Revit.DB.Parameter p = element.get_Parameter(parameterName);
                            if (p != null)
                            {
                                if (!p.IsReadOnly)
                                {
                                    category = element.Category;
                                    elements.Add(element);
                                }
                                else
                                {
                                    elements.Add(element);
                                    result = true;
                                }
                            }
                        }            
                    }
                    if (category != null)
                    {
                        // For example, three rows in column "Mark", two writable and one
                        // read-only, give three elements, result true, and a parameterName from
                        // the getter instead of "Mark".
                        if (elements.Count == 0) { result = true; }
                        if (result)
                        {
                            parameterName = Common.Controls.SortMark.InstaceTextParametersGetter.
                                GetAllVisibleNotReadOnlyParameters(doc, category, "BID",
                                    Autodesk.Revit.DB.ParameterType.Text, "");
                            return true;
                        }
                        return true;
                    }
                    else { return false; }
                }
                // Remaining case: several rows, or cells spread over rows and columns. Every
                // element with a category is collected whatever its parameters, and the name comes
                // from the getter.
                if (dg.SelectedRows.Count > 1 || !(Utilities.DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells) ) )
                {
                    Autodesk.Revit.DB.Element element = null;
                    elements = new List<Autodesk.Revit.DB.Element>();
                    List<DataGridViewRow> rows = Utilities.DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in rows)
                    {
                        element = ElementInfoCS.GetElement(doc,(Int32)row.Cells["Id"].Value);

                        // Elements without a category are skipped here, both from the list and
                        // from the category check.
                        if (element.Category != null)
                        {
                            elements.Add(element);

                            if (category == null) { category = element.Category; }
                            else
                            {
                                if (category.Id != element.Category.Id)
                                { return false; }
                            }
                        }
                    }
                    if (category != null)
                    {
                        parameterName = Common.Controls.SortMark.InstaceTextParametersGetter.
                            GetAllVisibleNotReadOnlyParameters(doc, category, "BID",
                            Autodesk.Revit.DB.ParameterType.Text, "");
                        return true;
                    }
                    else { return false; }
                }
            }
            catch { return false; }
            // Reached only if no selection shape matched.
            return false;
        }
        public CopyValue() { }
    }
}

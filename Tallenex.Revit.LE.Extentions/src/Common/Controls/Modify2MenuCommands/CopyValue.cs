/*
 * Reads the current selection of an element grid and turns it into the inputs for copying a value:
 * a category, a list of elements and a parameter name. The selection is tested against four cases
 * in order: a single cell, one whole row or cells on one row, cells in one column, and several
 * rows or cells over several rows. Each case resolves elements through the grid's Id column. When
 * the clicked column can't be written directly, parameterName is replaced by the result of
 * GetAllVisibleNotReadOnlyParameters for the category. The method returns true when the outputs
 * can be used, and false on mixed categories, a missing category, or an exception that reaches the
 * outer catch.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Autodesk.Revit.ApplicationServices;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    public class CopyValue
    {
        /// <summary>
        /// category is only ever overwritten and never cleared, so a value passed in survives when
        /// no element supplies one, and it takes part in the category comparisons. elements is
        /// replaced by a new list in each branch that runs.
        /// </summary>
        public static bool CopyValueGetDataFromDataGrid(ref Autodesk.Revit.DB.Category category, 
            ref string parameterName, 
            ref List<Element> elements, 
            ref DataGridView dg, Autodesk.Revit.DB.Document doc)
        {
            // Any exception that escapes the branches ends in false. One example is an Id cell
            // whose value doesn't unbox to int.
            try
            { 
                //zaznaczony jest Jeden Rzad i jedna komorkW
                if (dg.SelectedCells.Count == 1)
                {
                    // showAllMode switches the result from the clicked column's name to the list
                    // of all writable text parameters of the category.
                    bool showAllMode = false;
                    Element element = null;
                    elements = new List<Element>();
                    // The clicked column's Name is taken as the parameter name. It is replaced
                    // later if showAllMode ends up set.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // The row's Id cell is unboxed to int and resolved to an element in doc.
                    element = ElementInfoCS.GetElement(doc, (int)
                        dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    if (element.Category != null) category = element.Category;

                    #region READ SELECTED ONE CELL
                    // A missing parameter leaves elements empty. A read-only parameter, or a
                    // lookup that throws, still keeps the element but turns on showAllMode.
                    try
                    {
                        if (element != null)
                        {
                            // Pobranie Parametru o takiej samej nazwie. Właściwy.
                            if (element.get_Parameter(parameterName) != null)
                            {
                                // The parameter is writable, so this element is the single target
                                // and parameterName stays the column name.
                                if (!element.get_Parameter(parameterName).IsReadOnly)
                                {
                                    category = element.Category;

                                    elements.Add(element);
                                }
                                else
                                {
                                    elements.Add(element);
                                    showAllMode = true;
                                }

                            }
                        }
                    }
                    catch
                    {
                        elements.Add(element);
                        showAllMode = true;
                    }

                    #endregion

                    // GetAllParameters
                    if (category != null)
                    {
                        // An empty list means the column is not a parameter of this element, so
                        // the element is kept and the full list is used instead.
                        if (elements.Count == 0)
                        {
                            elements.Add(element);
                            showAllMode = true;
                        }

                        // Example: clicking a read-only cell returns true, with that one element
                        // in the list and parameterName set to the full writable parameter list.
                        if (showAllMode)
                        {
                            parameterName = Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.
                            GetAllVisibleNotReadOnlyParameters(doc, category, "BID",
                                ParameterType.Text, "");
                            return true;
                        }
                        else return true;
                    }
                    else return false;
                }

                //Zaznaczone jest Jeden wybrany Row Cały Cały
                if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    // For a whole-row selection, only the row of the first selected cell is used.
                    // The parameter name always comes from the full-list lookup, because no single
                    // column is meant.
                    Element element = null;
                    elements = new List<Element>();
                    element = ElementInfoCS.GetElement(doc, (int)
                        dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    if (element.Category != null) category = element.Category;
                    elements.Add(element);

                    // Without a category no parameter list can be built, so this branch fails.
                    if (category != null)
                    {
                        // GetAllParameters
                        parameterName =
                            Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.
                            GetAllVisibleNotReadOnlyParameters(doc, category, "BID", ParameterType.Text, "");
                        return true;
                    }
                    else return false;
                }

                // Zaznaczony jest Jeden Cały Kolumn
                if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    // For a column selection, every selected row with a category must share one
                    // category. The first mismatch makes the whole call return false.
                    Element element = null;
                    bool showAllMode = false;

                    elements = new List<Element>();

                    // All selected cells are in one column here, so the first cell's column name
                    // stands for all of them.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    List<DataGridViewRow> selectedRows =
                        DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        element = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (element.Category != null)
                        {
                            // The first categorized element fixes the category, unless one came in
                            // by ref. Example: selecting a wall row and then a door row returns
                            // false at the door.
                            if (category == null)
                                category = element.Category;
                            else if (category.Id !=
                                element.Category.Id)
                            {
                                return false;
                            }
                        }

                        try
                        {
                            if (element != null)
                            {
                                // Pobranie Parametru o takiej samej nazwie. Właściwy.
                                if (element.get_Parameter(parameterName) != null)
                                {
                                    if (!element.get_Parameter(parameterName).IsReadOnly)
                                    {
                                        // Elements that lack the column parameter are skipped
                                        // entirely and are not added to the list.
                                        category = element.Category;

                                        elements.Add(element);
                                    }
                                    else
                                    {
                                        elements.Add(element);
                                        // A single read-only element among writable ones is enough
                                        // to switch the whole selection to the full parameter
                                        // list.
                                        showAllMode = true;
                                    }

                                }
                            }
                        }
                        catch
                        {
                            elements.Add(element);
                            showAllMode = true;
                        }
                    }
                    if (category != null)
                    {
                        // If no selected element has the column as a parameter, elements stays
                        // empty, but the call still returns true with the full parameter list.
                        if (elements.Count == 0)
                            showAllMode = true;

                        if (showAllMode)
                        {
                            // GetAllParameters
                            parameterName =
                                Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID", ParameterType.Text, "");
                            return true;
                        }
                        else return true;
                    }
                    else return false;
                }

                // Zaznaczone są wiecej niż jeden wiersz lub komórki w różnych wierszach
                if (dg.SelectedRows.Count > 1 || !
                    DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    // When several rows are selected, or cells span several rows, elements without
                    // a category are left out of the list. The parameter name is always the full
                    // writable list.
                    Element element = null;
                    elements = new List<Element>();
                    List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        element = ElementInfoCS.GetElement(doc, 
                            (int)row.Cells["Id"].Value);
                        if (element.Category != null)
                        {
                            elements.Add(element);
                            if (category == null)
                                category = element.Category;
                            else if (category.Id !=
                                element.Category.Id)
                            {
                                return false;
                            }
                        }
                    }

                    if (category != null)
                    {
                        // GetAllParameters
                        parameterName =
                            Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.
                            GetAllVisibleNotReadOnlyParameters(doc, category, "BID", ParameterType.Text, "");
                        return true;
                    }
                    else return false;

                }

            }
            catch
            {
                return false;
            }
            return false;

        }


        
    }
}

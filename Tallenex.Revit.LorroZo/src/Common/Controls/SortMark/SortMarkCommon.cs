/*
 * Helpers for the sort-mark feature of a Revit add-in. They find a category from the current
 * selection and list its elements, and they create the sort-mark text shared parameter bound to
 * suitable categories. They also work out, from a WinForms DataGridView selection, which category,
 * parameter and elements an edit applies to. The grid needs an "Id" column holding integer element
 * ids and columns named after element parameters. All members are static and keep no shared state.
 * The grid method resolves ids through ElementInfoCS, and in some cases it takes a replacement
 * parameter name from InstaceTextParametersGetter.
 */
namespace Tallenex.Revit.LorroZo.Common.Controls.SortMark
{
    using System;

    using System.Collections.Generic;

    using System.Collections;
    using System.Windows.Forms;

    using Autodesk.Revit.UI;
    using Autodesk.Revit.DB;

    using Tallenex.Revit.LorroZo.Common.Controls.SortMark.Config;

    /// <summary>
    /// Stateless container; every member is static, so no instance is ever needed.
    /// </summary>
    public class SortMarkCommon
    {
        /// <summary>
        /// Returns category of the last selected element that has a category
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static Category GetCategoryFromSelectedElement(Autodesk.Revit.UI.UIDocument doc)
        {
            // Starts as null, so an empty selection, or one where no element has a category,
            // returns null.
            Category cat = null;
            // Enumerates the selection without generics and casts each item with as Element. Each
            // element with a category overwrites cat, so the one enumerated last wins.
            IEnumerator iter = doc.Selection.Elements.GetEnumerator();
            while (iter.MoveNext())
            {
                Element element = iter.Current as Element;
                if (element.Category != null)
                {
                    cat = element.Category;
                }
            }
            return cat;
        }

        /// <summary>
        /// Returns only instances of the category's id; element types are excluded by
        /// WhereElementIsNotElementType, and the collector result is returned through an as-cast to
        /// List&lt;Element&gt;.
        /// </summary>
        public static List<Element> GetElementsByCategory(Autodesk.Revit.DB.Document doc, Category category)
        {

            FilteredElementCollector fec = new FilteredElementCollector(doc);
            List<Element> elementList = fec.OfCategoryId(category.Id).WhereElementIsNotElementType().ToElements() as List<Element>;

            return elementList;
        }

        /// <summary>
        /// Same query as the Category overload, but keyed directly by a BuiltInCategory value, so
        /// no Category object is needed.
        /// </summary>
        public static List<Element> GetElementsByCategory(Autodesk.Revit.DB.Document doc, BuiltInCategory category)
        {
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            List<Element> elementList = fec.OfCategory(category).WhereElementIsNotElementType().ToElements() as List<Element>;

            return elementList;
        }
        /// <summary>
        /// Creates SortMark shared parameter and binds it to all categories that allow bound parameters
        /// </summary>
        /// <param name="config"></param>
        /// <param name="app"></param>
        public static void CreateSharedParameters(SMConfig config, Autodesk.Revit.UI.UIApplication app)
        {
            // Categories come from the active document's settings, so this needs an active UI
            // document.
            Categories categories = app.ActiveUIDocument.Document.Settings.Categories;
            CategorySet CatSet = new Autodesk.Revit.DB.CategorySet();

            // Walks every BuiltInCategory enum value. get_Item throws for some values and the
            // catch skips those, so the set ends up holding the document's categories that allow
            // bound parameters.
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
            {
                try
                {
                    Category cat = categories.get_Item(bic);
                    if (cat != null && cat.AllowsBoundParameters)
                    {
                        CatSet.Insert(cat);
                    }
                }
                catch
                {
                    continue;
                }
            }

            // Only one definition is registered, keyed by its own name: a text parameter bound to
            // the collected category set, with BuiltInParameterGroup.INVALID as its group.
            System.Collections.Generic.Dictionary<string, Tallenex.Revit.LorroZo.Utilities.SharedParameters.Definition> parms = new System.Collections.Generic.Dictionary<string, Tallenex.Revit.LorroZo.Utilities.SharedParameters.Definition>();
            parms[SMConfig.ElementDataParameterName] = new Tallenex.Revit.LorroZo.Utilities.SharedParameters.Definition(SMConfig.ElementDataParameterName, ParameterType.Text, CatSet, BuiltInParameterGroup.INVALID, false, false);

            // Creation and binding are left to the shared-parameter utility, using the named
            // shared-parameter file and the sort-mark group from SortMarkGlobalParameters.
            Tallenex.Revit.LorroZo.Utilities.SharedParameters.CreateSharedParametersNew(
                app.ActiveUIDocument.Document, "T4R_SharedParameters.txt", SortMarkGlobalParameters.SortMarkSharedParameterGroup,
                parms, false, true, false);

        }


        /// <summary>
        /// Gets Category, parameter and elements from datagrid and returns as out variables
        /// </summary>
        /// <param name="category"></param>
        /// <param name="parameterName"></param>
        /// <param name="elements"></param>
        /// <param name="dg"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static bool SortMarkGetDataFromDataGrid(ref Category category, ref String parameterName, ref List<Element> elements, ref System.Windows.Forms.DataGridView dg, Autodesk.Revit.DB.Document doc)
        {
            // Whenever enableEdit or hasMixed ends up true, parameterName is replaced by
            // GetTextParameter's result. category is a ref argument, so a category passed in by
            // the caller is the starting value, and later elements are compared against it.
            bool enableEdit = false;
            // Any exception ends the method with false. This includes a grid without an "Id"
            // column, or an id cell that does not unbox to int.
            try
            {
                // The branches are tried in order: one cell; one row, or cells on one row; cells
                // in one column; then any other multi-row selection. A selection that matches none
                // of them returns false.
                if (dg.SelectedCells.Count == 1)
                {
                    enableEdit = false;
                    Element el = null;
                    elements = new List<Element>();

                    // The column's Name, not its header text, is used as the parameter name.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // Example: one cell in column Mark, on a row whose Id cell holds 1234, gives
                    // parameterName Mark and element 1234.
                    el = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);

                    if (el.Category != null)
                    {
                        category = el.Category;
                    }


                    StorageType st = StorageType.None;

                    if (el != null)
                    {

                        // If the element has no parameter with this name, nothing is added and
                        // enableEdit stays false. The method then still returns true with the
                        // column name and an empty element list, provided a category was found.
                        Parameter p = el.get_Parameter(parameterName);
                        if (p != null)
                        {
                            // A parameter stored as anything other than a string, such as a
                            // Double, forces the replacement name. A String parameter keeps the
                            // column name.
                            if (p.StorageType != StorageType.String)
                            {
                                enableEdit = true;
                            }
                            if (st == StorageType.None)
                            {
                                st = p.StorageType;
                            }
                            if (p.StorageType != st)
                            {
                                enableEdit = true;
                            }


                            // The element is added whether or not the parameter is writable; a
                            // read-only one also forces the replacement name.
                            if (p != null && !p.IsReadOnly)
                            {
                                category = el.Category;
                                elements.Add(el);
                            }
                            else
                            {
                                elements.Add(el);
                                enableEdit = true;
                            }

                        }
                    }

                    // Both outcomes return true; they differ only in whether parameterName was
                    // swapped for GetTextParameter's result.
                    if (category != null)
                    {
                        if (enableEdit)
                        {
                            parameterName = Tallenex.Revit.LorroZo.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(
                                                                                          doc,
                                                                                          category,
                                                                                          SortMarkGlobalParameters.SortMarkSharedParameterGroup,
                                                                                          null,
                                                                                          StorageType.String,
                                                                                          4);
                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else if (dg.SelectedRows.Count == 1 || ((Tallenex.Revit.LorroZo.Utilities.DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))))
                {

                    // A row selection never uses the clicked column, so parameterName always comes
                    // from GetTextParameter. elements is left as a new empty list in this branch.
                    Element el = null;

                    elements = new List<Element>();

                    // Only the first selected cell's row is read; the same-row check above makes
                    // that row stand for the whole selection.
                    el = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);

                    if (el.Category != null)
                    {
                        category = el.Category;
                    }

                    if (category != null)
                    {
                        parameterName = Tallenex.Revit.LorroZo.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(
                                                                                                      doc,
                                                                                                      category,
                                                                                                      SortMarkGlobalParameters.SortMarkSharedParameterGroup,
                                                                                                      null,
                                                                                                      StorageType.String,
                                                                                                      4);
                        return true;
                    }
                    return false;
                }
                else if (Tallenex.Revit.LorroZo.Utilities.DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    Element el = null;
                    // hasMixed plays the part enableEdit plays in the single-cell branch, but it
                    // collects over every selected row.
                    bool hasMixed = false;
                    elements = new List<Element>();

                    // All selected cells share one column, so the first cell's column name stands
                    // for the whole selection.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // GetSelectedRows turns the cell selection into rows, and each row's Id cell
                    // is resolved to an element.
                    List<DataGridViewRow> rows = Tallenex.Revit.LorroZo.Utilities.DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in rows)
                    {
                        el = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (el.Category != null)
                        {
                            // The first element with a category fixes it. A later element whose
                            // category id differs aborts with false, leaving elements partly
                            // filled.
                            if (category == null)
                            {
                                category = el.Category;
                            }
                            else
                            {
                                if (category.Id != el.Category.Id)
                                {
                                    return false;
                                }
                            }
                        }

                        StorageType st = StorageType.None;
                        if (el != null)
                        {
                            Parameter p = el.get_Parameter(parameterName);
                            if (p != null)
                            {
                                if (p.StorageType != StorageType.String)
                                {
                                    hasMixed = true;
                                }
                                if (st == StorageType.None)
                                {
                                    st = p.StorageType;
                                }
                                if (p.StorageType != st)
                                {
                                    hasMixed = true;
                                }

                                // Every element that has the parameter is added. One that is
                                // read-only or not string-typed sets hasMixed, which switches the
                                // whole result to the replacement name. Elements lacking the
                                // parameter are skipped.
                                if (p != null && !p.IsReadOnly)
                                {
                                    category = el.Category;
                                    elements.Add(el);
                                }
                                else
                                {
                                    elements.Add(el);
                                    hasMixed = true;
                                }
                            }
                        }
                    }
                    // Returns true once any row has supplied a category, even if no element was
                    // added.
                    if (category != null)
                    {
                        if (hasMixed)
                        {
                            parameterName = Tallenex.Revit.LorroZo.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(
                                                                                                          doc,
                                                                                                          category,
                                                                                                          SortMarkGlobalParameters.SortMarkSharedParameterGroup,
                                                                                                          null,
                                                                                                          StorageType.String,
                                                                                                          4);
                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else if (dg.SelectedRows.Count > 1 || (!(Tallenex.Revit.LorroZo.Utilities.DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))))
                {

                    // Selection spanning several rows and columns: only the category matters here,
                    // so parameterName is always replaced.
                    Element el = null;

                    elements = new List<Element>();

                    List<DataGridViewRow> rows = Tallenex.Revit.LorroZo.Utilities.DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in rows)
                    {
                        el = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        // Elements without a category are left out of the list, whereas the column
                        // branch still adds them when they have the parameter.
                        if (el.Category != null)
                        {
                            elements.Add(el);
                            if (category == null)
                            {
                                category = el.Category;
                            }
                            else
                            {
                                if (category.Id != el.Category.Id)
                                {
                                    // Rows from mixed categories cannot share one parameter, so
                                    // the whole selection is rejected.
                                    return false;
                                }
                            }
                        }
                    }
                    if (category != null)
                    {
                        parameterName = Tallenex.Revit.LorroZo.Common.Controls.SortMark.InstaceTextParametersGetter.GetTextParameter(
                                                                                                      doc,
                                                                                                      category,
                                                                                                      SortMarkGlobalParameters.SortMarkSharedParameterGroup,
                                                                                                      null,
                                                                                                      StorageType.String,
                                                                                                      4);
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch { return false; }

        }

    }
}

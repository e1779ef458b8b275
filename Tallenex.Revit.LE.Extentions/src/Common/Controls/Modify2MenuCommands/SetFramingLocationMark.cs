using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    public class SetFramingLocationMark
    {
        private bool CheckSetFramingLocationMark(List<Element> elems)
        {
            foreach (var e in elems)
            {
                // Checks by parameter name, so each element needs all three mark parameters to
                // pass.
                var p1 = e.get_Parameter("Location Mark");
                var p2 = e.get_Parameter("Start Location Mark");
                var p3 = e.get_Parameter("End Location Mark");

                if (p1 == null || p2 == null || p3 == null) return false; // not all parameters
            }
            return true;
        }

        public static bool SetSetFramingLocationMarkMenu(List<Element> elements, ExternalCommandData commandData)
        {
            var counter = 0;

            foreach (var e in elements)
            {
                // Any element from a document other than the active one disables the menu.
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, e.Document))
                    return false;

                if (e.Category == null) return false;

                // The two built-in category ids the comment names as walls and framing; the menu
                // is offered only if every element is in one of them.
                if (e.Category.Id.IntegerValue == -2001320 || e.Category.Id.IntegerValue == -2000011) //walls or framing
                    counter++;
            }
            // An empty list gives false, since counter must be more than zero.
            if (counter == elements.Count && counter != 0) return true;

            return false;
        }

        public static bool SetFramingLocationMarkGetDataFromDataGrid(ref Category category,
            ref string parameterName, ref List<Element> elements,
            ref DataGridView dg,
            Document doc)
        {
            try
            {
                // Order matters: a single cell is handled first, then one row, then one column,
                // then rows across columns; each branch returns.
                if (dg.SelectedCells.Count == 1) // if only one cell selected
                {
                    //initialization of the helper options
                    var setParameterNameAsBid = false;
                    Element elem = null;
                    elements = new List<Element>();

                    //set name of the parameter from the name of the selected column
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    //getting element by ID from the row selected
                    elem = ElementInfoCS.GetElement(doc,
                        (int) dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);

                    //category of the element from the row selected
                    if (elem.Category != null)
                        category = elem.Category;

                    //storage type checkup
                    var stor = StorageType.None;
                    if (elem != null)
                    {
                        //get parameter of an element and check if not null
                        var pr = elem.get_Parameter(parameterName);
                        if (pr != null)
                        {
                            //check if parameter storage is text
                            if (pr.StorageType != StorageType.String)
                                setParameterNameAsBid = true;

                            //set storage type to a first one then check if storage types equal
                            if (stor == StorageType.None)
                                stor = pr.StorageType;

                            //check if parameter storage type equals a text parameter storage type
                            if (pr.StorageType != stor)
                                setParameterNameAsBid = true;

                            //check if the parameter is not readonly
                            if (!pr.IsReadOnly)
                            {
                                category = elem.Category;
                                elements.Add(elem);
                            }
                                //else return parameter name as BID
                            else
                            {
                                // A read-only parameter still adds the element, but the target
                                // switches to the "BID" parameter.
                                elements.Add(elem);
                                setParameterNameAsBid = true;
                            }
                        }
                    }
                    if (category != null)
                    {
                        // No usable parameter was found on the element, so the element is kept
                        // and the "BID" parameter of the category is used.
                        if (elements.Count == 0)
                        {
                            elements.Add(elem);
                            setParameterNameAsBid = true;
                        }

                        if (setParameterNameAsBid)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                            return true;
                        }
                        return true;
                    }
                    return false;
                }

                // A whole row or cells of one row always target the "BID" parameter rather than a
                // column.
                if (dg.SelectedRows.Count == 1 ||
                    DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells)) // if only one row selected
                {
                    //initialization of the helper options
                    Element elem = null;
                    elements = new List<Element>();

                    //getting element by ID from the row selected
                    elem = ElementInfoCS.GetElement(doc,
                        (int) dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);

                    //category of the element from the row selected
                    if (elem.Category != null)
                    {
                        elements.Add(elem);
                        category = elem.Category;
                    }
                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        return true;
                    }
                    return false;
                }

                if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells)) // if cells of one column selected
                {
                    //initialization of the helper options
                    Element elem = null;
                    var setParameterNameAsBid = false;
                    elements = new List<Element>();

                    //set name of the parameter from the name of the selected column
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    //get selected rows
                    var rows = DataGridViewUtilities.GetSelectedRows(dg);

                    //we need to check if selected rows have one category
                    foreach (var row in rows)
                    {
                        //getting element by ID from the row selected
                        elem = ElementInfoCS.GetElement(doc, (int) row.Cells["Id"].Value);

                        if (elem.Category != null)
                        {
                            //category of the element from the row selected
                            if (category == null)
                                category = elem.Category;
                            else
                            {
                                // Elements from more than one category make the call fail, since
                                // one parameter name is returned for all of them.
                                if (category.Id != elem.Category.Id)
                                {
                                    return false;
                                }
                            }
                        }
                        var stor = StorageType.None;
                        if (elem != null)
                        {
                            //get parameter of an element and check if not null
                            var pr = elem.get_Parameter(parameterName);
                            if (pr != null)
                            {
                                if (pr.StorageType != StorageType.String)
                                    setParameterNameAsBid = true;

                                //set storage type to a first one then check if storage types equal
                                if (stor == StorageType.None)
                                    stor = pr.StorageType;

                                //check if parameter storage type equals a text parameter storage type
                                if (pr.StorageType != stor)
                                    setParameterNameAsBid = true;

                                //check if the parameter is not readonly
                                if (!pr.IsReadOnly)
                                {
                                    // Only elements that have the column parameter are added;
                                    // others are skipped silently.
                                    category = elem.Category;
                                    elements.Add(elem);
                                }
                                    //else return parameter name as BID
                                else
                                {
                                    elements.Add(elem);
                                    setParameterNameAsBid = true;
                                }
                            }
                        }
                    }
                    if (category != null)
                    {
                        if (elements.Count == 0)
                            setParameterNameAsBid = true;

                        if (setParameterNameAsBid)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                            return true;
                        }
                        return true;
                    }

                    return false;
                }
                // Rows across several columns always use "BID"; rows whose element has no category
                // are left out of elements.
                if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    //initialization of the helper options
                    Element elem = null;
                    elements = new List<Element>();

                    //getting selected rows
                    var rows = DataGridViewUtilities.GetSelectedRows(dg);

                    //we need to check if selected rows have one category
                    foreach (var row in rows)
                    {
                        //getting element by ID from the row selected
                        elem = ElementInfoCS.GetElement(doc, (int) row.Cells["Id"].Value);

                        if (elem.Category != null)
                        {
                            elements.Add(elem);
                            //category of the element from the row selected
                            if (category == null)
                                category = elem.Category;
                            else
                            {
                                if (category.Id != elem.Category.Id)
                                {
                                    return false;
                                }
                            }
                        }
                    }

                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        return true;
                    }
                    return false;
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

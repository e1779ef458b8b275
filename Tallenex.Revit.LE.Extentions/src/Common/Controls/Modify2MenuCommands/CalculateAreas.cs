/*
 * Decides whether the area-calculation menu applies to a selection, and reads a data grid
 * selection into Revit elements, their shared category and a parameter name. The two menu checks
 * walk a list of elements. They accept it only when it is non-empty and every element is in the
 * active UI document and falls in an accepted category. The grid reader takes one of four paths by
 * the shape of the selection: a single cell, one row, one column, or several rows. It reports
 * results through its ref arguments, and on its fallback paths the parameter name is replaced by
 * an area parameter looked up for the category and the current component name.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    public class CalculateAreas
    {
		/// <summary>
		/// Returns true only when every wrapped element is in the active UI document and is a
		/// window, door or generic model. An element outside the active document or with no
		/// category ends the check at once with false. Example: three windows count 3, which equals
		/// the list size, so the result is true; two windows and a wall count 2 of 3, so it is
		/// false.
		/// </summary>
		public static bool SetCalculateAreasMenu2(List<ElementInfoCS> elements, ExternalCommandData commandData)
		{
			int i = 0;
			foreach (ElementInfoCS e in elements)
			{
				if (!DocumentManager.IsActiveUIDocument(commandData.Application, e.Element.Document))
				{
					return false;
				}
				if (e.Element.Category == null) return false;
				if (e.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows ||
					 e.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ||
					 e.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
				{
					i++;
				}
			}
			// The non-zero test makes an empty list return false, since a count of 0 would
			// otherwise equal Count.
			if (i == elements.Count && i != 0) return true;
			return false;
		}
				
		/// <summary>
		/// Same check as SetCalculateAreasMenu2, applied to bare elements, but only windows and
		/// doors are counted, so a generic model makes the result false.
		/// </summary>
		public static bool SetCalculateAreasMenu(List<Element> elements, ExternalCommandData commandData)
		{
			int i = 0;
			foreach (Element e in elements)
			{
				if (!DocumentManager.IsActiveUIDocument(commandData.Application, e.Document))
				{
					return false;
				}
				if (e.Category == null) return false;
				if (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows ||
					 e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
				{
					i++;
				}
			}
			if (i == elements.Count && i != 0) return true;
			return false;
		}

        /// <summary>
        /// Fills category, parameterName and elements from the grid selection and returns true when
        /// a category is found. The category argument keeps its incoming value unless an element
        /// replaces it. A non-null category from the caller can therefore satisfy the category
        /// checks, and in the column and multi-row paths it is the category the first element must
        /// match. Any exception returns false, leaving the ref arguments as far as they had been
        /// set.
        /// </summary>
        public static bool CalculateAreasGetDataFromDataGrid(ref Category category, ref string parameterName,
            ref List<Element> elements, ref DataGridView dg, Document doc)
        {
            // Component name passed to the area parameter lookup on every path that replaces
            // parameterName.
            string componentName = ConfigAppDomain.GetComponentName();
            try
            {

                // Single-cell path: the clicked column's name is the candidate parameter, and that
                // row's element is the only element.
                if (dg.SelectedCells.Count == 1)
                {
                    bool needReadOnly = false;

                    Element element = null;
                    elements = new List<Element>();

                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    DataGridViewRow rowInfo = dg.Rows[dg.SelectedCells[0].RowIndex];
                    element = Utils.GetElementFromDataGridRow(dg, rowInfo, doc); 

                    if (element == null) return false;

                    if (element.Category != null)
                    {
                        category = element.Category;
                    }

                    StorageType st = StorageType.None;
                    if (element != null)
                    {
                        Parameter param = element.get_Parameter(parameterName);
                        if (param != null)
                        {
                            // A parameter that is not an area type, or that is read-only, sets the
                            // flag that replaces the column name with the looked-up area
                            // parameter.
                            if (param.Definition.ParameterType !=
                                ParameterType.Area)
                            {
                                needReadOnly = true;
                            }
                            if (st == StorageType.None) st = param.StorageType;
                            if (param.StorageType != st)
                            {
                                needReadOnly = true;
                            }

                            // Both branches add the element, so a found parameter always puts the
                            // element in the list; only the flag differs.
                            if (!param.IsReadOnly)
                            {
                                category = element.Category;
                                elements.Add(element);
                            }
                            else
                            {
                                elements.Add(element);
                                needReadOnly = true;
                            }
                        }
                    }

                    // When the parameter was not found, the list is still empty, so the element is
                    // added and the flag set, which makes the lookup replace parameterName.
                    if (category != null)
                    {
                        if (elements.Count == 0)
                        {
                            elements.Add(element);
                            needReadOnly = true;
                        }

                        if (needReadOnly)
                        {

                            // Replaces the column name with an area parameter name found for the
                            // category; the method returns true whether or not this runs.
                            parameterName = Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(doc,
                                                                                category, componentName,
                                                                                ParameterType.Area);

                            return true;
                        }

                        return true;
                    }
                    return false;
                }
                else
                {
                    // Whole-row path: one selected row, or several cells all on one row. No single
                    // column names a parameter here, so the area lookup always supplies the name.
                    if (dg.SelectedRows.Count == 1 ||
                        Utilities.DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                    {
                        Element element = null;
                        elements = new List<Element>();
                        DataGridViewRow rowInfo = dg.Rows[dg.SelectedCells[0].RowIndex];
                        element = Utils.GetElementFromDataGridRow(dg, rowInfo, doc);

                        if (element == null) return false;
 
                        if (element.Category != null)
                        {
                            category = element.Category;
                        }

                        if (category != null)
                        {
                            elements.Add(element);
                            parameterName = Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(doc,
                                                                                category, componentName,
                                                                                ParameterType.Area);
                            return true;
                        }
                        return false;

                    }
                    else if (Utilities.DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                    {
                        // Column path: cells in one column across several rows. The column name is
                        // the candidate parameter, and every row's element must share one
                        // category.
                        Element element = null;
                        bool needReadOnly = false;
                        elements = new List<Element>();
                        parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                        List<DataGridViewRow> rows = Utilities.DataGridViewUtilities.GetSelectedRows(dg);
                        foreach (DataGridViewRow rowInfo in rows)
                        {
                            element = Utils.GetElementFromDataGridRow(dg, rowInfo, doc);
                            if (element != null)
                            {
                                if (element.Category != null)
                                {
                                    if (category == null)
                                    {
                                        category = element.Category;
                                    }
                                    else if (category.Id != element.Category.Id)
                                    {
                                        // A row whose element has a different category from the
                                        // first ends the whole call with false.
                                        return false;
                                    }
                                }
                                StorageType st = StorageType.None;
                                if (element != null)
                                {
                                    Parameter param = element.get_Parameter(parameterName);
                                    if (param != null)
                                    {

                                        if (param.Definition.ParameterType !=
                                            ParameterType.Area)
                                        {
                                            needReadOnly = true;
                                        }
                                        if (st == StorageType.None) st = param.StorageType;
                                        if (param.StorageType != st)
                                        {
                                            needReadOnly = true;
                                        }

                                        // Elements are added whether or not the parameter is
                                        // writable; a read-only parameter only sets the flag. Rows
                                        // whose element lacks the parameter are left out of the
                                        // list.
                                        if (!param.IsReadOnly)
                                        {
                                            category = element.Category;
                                            elements.Add(element);
                                        }
                                        else
                                        {
                                            elements.Add(element);
                                            needReadOnly = true;
                                        }
                                    }
                                }

                            }
                        }

                        if (category != null)
                        {
                            // No row had the parameter, so the lookup is forced. In this path the
                            // element list stays empty.
                            if (elements.Count == 0)
                            {
                                needReadOnly = true;
                            }

                            if (needReadOnly)
                            {

                                parameterName = Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(doc,
                                                                                    category, componentName,
                                                                                ParameterType.Area);
                                return true;
                            }

                            return true;
                        }
                        return false;
                    }
                    else if (dg.SelectedRows.Count > 1 || !Utilities.DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                    {
                        // Multi-row path: collects each row's element that has a category and
                        // requires all categories to match. The parameter name always comes from
                        // the area lookup.
                        Element element = null;
                        elements = new List<Element>();

                        List<DataGridViewRow> rows = Utilities.DataGridViewUtilities.GetSelectedRows(dg);
                        foreach (DataGridViewRow rowInfo in rows)
                        {
                            element = Utils.GetElementFromDataGridRow(dg, rowInfo, doc);
                            if (element != null)
                            {
                                if (element.Category != null)
                                {
                                    elements.Add(element);

                                    if (category == null)
                                    {
                                        category = element.Category;
                                    }
                                    else if (category.Id != element.Category.Id)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }

                        // If every element lacks a category, category stays as passed in, so a
                        // null incoming category returns false here.
                        if (category != null)
                        {
                            parameterName = Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(doc,
                                                       category, componentName,
                                 ParameterType.Area);

                            return true;
                        }
                        return false;
                    }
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

/*
 * Gathers the Revit inputs that a sort-mark operation needs. It can take a category from the
 * current selection, list all instance elements of a category, and create one shared text
 * parameter bound to every bindable category. It can also read a category, a parameter name and an
 * element list from a data grid selection. SortMarkGetDataFromDataGrid tests the selection shapes
 * in a fixed order (one cell, one row, one column, then several rows), and the first shape that
 * matches decides the result. If the chosen column's parameter can't be written as text, the name
 * is replaced by the category's SortMark text parameter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Definition = Tallenex.Revit.LE.Extentions.Utilities.SharedParameters.Definition;


using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark
{
    public class SortMarkCommon
    {

       /// <summary>
       /// Every selected element that has a category overwrites cat, so the result is the category
       /// of the last such element, or null if none of the selected elements has one.
       /// </summary>
       public static Category GetCategoryFromSelectedElement(UIDocument doc)
        {
            Category cat = null;
            foreach (Element element in doc.Selection.Elements)
            {
                if (element.Category != null)
                {
                    cat = element.Category;
                    
                }
            }

            return cat;
        }
        public static List<Element> GetElementsByCategory(Document doc, Category category)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // ToElements returns an IList, and the as-cast gives null whenever that list is not
            // actually a List<Element>.
            return collector.OfCategoryId(category.Id).WhereElementIsNotElementType().ToElements() as List <Element>;
        }

        /// <summary>
        /// Runs the same instance-only query, filtered by a built-in category value instead of a
        /// Category object.
        /// </summary>
        public static List<Element> GetElementsByCategory(Document doc, BuiltInCategory category)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            return collector.OfCategory(category).WhereElementIsNotElementType().ToElements() as List<Element>;
        }


		
		public static void CreateSharedParameters( SMConfig config, UIApplication app)
		{
			// one text parameter, bound to every category that allows bound parameters
			Categories cats = app.ActiveUIDocument.Document.Settings.Categories;
			CategorySet catSet = new CategorySet();
			foreach( BuiltInCategory bic in Enum.GetValues( typeof( BuiltInCategory)))
			{
				// A lookup that throws is caught, and that category is left out of the set; the
				// same happens to any category that is null or doesn't allow bound parameters.
				try
				{
					Category cat = cats[ bic];
					if( cat != null && cat.AllowsBoundParameters)
						catSet.Insert( cat);
				}
				catch { }
			}
			
			Dictionary<string, Definition> parameters = new Dictionary<string, Definition>();
			parameters[ SMConfig.ElementDataParameterName] = new Definition( SMConfig.ElementDataParameterName, ParameterType.Text, catSet, BuiltInParameterGroup.INVALID, false, false);
			// The dictionary holds a single definition, keyed by the same name it defines, and it
			// goes to the shared-parameter helper together with the sort-mark group.
			Tallenex.Revit.LE.Extentions.Utilities.SharedParameters.CreateSharedParametersNew(app.ActiveUIDocument.Document, "VELRIVIA_SharedParameters.txt", SortMarkGlobalParameters.SortMarkSharedParameterGroup, parameters, false);
		}

		
        /// <summary>
        /// Returns true when the selection yields a category and fills elements and parameterName
        /// along the way; any exception makes it return false. category is only overwritten when an
        /// element has a category, so a non-null category passed in by the caller can carry through
        /// and still produce true.
        /// </summary>
        public static bool SortMarkGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
        {

            try
            {
                // Single cell: the column name is the candidate parameter, and the Id cell of that
                // row identifies the element.
                if (dg.SelectedCells.Count == 1)
                {
                    bool paramFound = false;
					Element el = null;
                    elements = new List<Element>();

                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // The Id cell must hold a boxed int, because any other value makes the cast
                    // throw and the outer catch returns false.
                    el = ElementInfoCS.GetElement( doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells[ "Id"].Value);
                    

                    if (el.Category != null)
                    {

                        category = el.Category;
                    }

					StorageType targetST = 0;
					if( el != null)
					{
						Parameter param = el.get_Parameter(parameterName);
						if( param != null)
						{
							// A non-string parameter sets paramFound. For example, a selected cell
							// in a column whose parameter stores a double ends with parameterName
							// replaced by GetTextParameter(doc, category, "SortMark").
							if( param.StorageType != StorageType.String)
								paramFound = true;
							
							if( targetST == 0)
								targetST = param.StorageType;
							
							if( param.StorageType != targetST)
								paramFound = true;
							
							// The element is added whether or not the parameter is read-only;
							// read-only only sets paramFound, which changes the parameter name.
							if( !param.IsReadOnly)
							{
								category = el.Category;
								elements.Add( el);
							}
							else
							{
								elements.Add( el);
								paramFound = true;
							}
						}
					}

                    // When a category is known the result is true either way; paramFound only
                    // decides whether parameterName is swapped.
                    if (category != null)
                    {
                        if (paramFound)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark");
                            return true;
                        }
                        return true;
                    }
                    return false;
                }

                // One row, or several cells on one row: no column is chosen, so the name always
                // comes from GetTextParameter, and this branch adds no element, leaving elements
                // empty.
                if (dg.SelectedRows.Count == 1 || Tallenex.Revit.LE.Extentions.Utilities.DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    Element el = null;
                    elements = new List<Element>();

                    el = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);


                    if (el.Category != null)
                    {

                        category = el.Category;
                    }

                    if (category != null)
                    {

                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark");
                            return true;

                    }
                    return false;

                }

                // Several cells in one column: every selected row must have the same category. For
                // example, rows in Walls, Walls and Doors return false at the third row, leaving
                // the first two elements already added.
                if (Tallenex.Revit.LE.Extentions.Utilities.DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {

                    Element el = null;
                    bool paramFound = false;
                    elements = new List<Element>();
                    List<DataGridViewRow> rows;

                    //add category
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    rows = Tallenex.Revit.LE.Extentions.Utilities.DataGridViewUtilities.GetSelectedRows(dg);
                        
                    foreach (DataGridViewRow r in rows)
                    {
                        // Only elements that have the column's parameter are added to the list;
                        // rows without it add nothing.
                        el = ElementInfoCS.GetElement(doc, (int)r.Cells["Id"].Value);


                        if (el.Category != null)
                        {
                            if (category == null)
                                category = el.Category;
                            else if (category.Id != el.Category.Id)
                                return false;
                        }

                        //add elements
                        StorageType targetST = 0;
                        if (el != null)
                        {
                            Parameter param = el.get_Parameter(parameterName);
                            if (param != null)
                            {
                                if (param.StorageType != StorageType.String)
                                    paramFound = true;

                                if (targetST == 0)
                                    targetST = param.StorageType;

                                if (param.StorageType != targetST)
                                    paramFound = true;

                                if (!param.IsReadOnly)
                                {
                                    category = el.Category;
                                    elements.Add(el);
                                }
                                else
                                {
                                    elements.Add(el);
                                    paramFound = true;
                                }

                            }
                        }



                    }
                    if (category != null)
                    {
                        if (paramFound)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark");
                            return true;
                        }
                        return true;
                    }
                    return false;

                }

                // Any other multi-row selection: each element that has a category is collected,
                // mixed categories give false, and the name again comes from GetTextParameter.
                if (dg.SelectedRows.Count > 1 || !Tallenex.Revit.LE.Extentions.Utilities.DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {

                    Element el = null;
                    elements = new List<Element>();

                    List<DataGridViewRow> rows = Tallenex.Revit.LE.Extentions.Utilities.DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow r in rows)
                    {
                        el = ElementInfoCS.GetElement(doc, (int)r.Cells["Id"].Value);


                        if (el.Category != null)
                        {
                            elements.Add(el);
                            if (category == null)
                                category = el.Category;
                            else if (category.Id != el.Category.Id)
                                return false;
                        }


                    }
                    if (category != null)
                    {

                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark");
                            return true;
                    }
                    return false;

                }


            }
            catch { return false; }

            // Reached only when no selection shape above matched.
            return false;
        }
    }
}

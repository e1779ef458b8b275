/*
 * Reads a WinForms DataGridView selection into a list of Revit elements, one category and a
 * parameter name, and copies each element's host Mark into that parameter. The grid readers share
 * one pattern. They sort the selection into one cell, one row, cells of one column, or rows
 * scattered across columns, and map each row to an element with Utils.GetElementFromDataGridRow.
 * They then enforce a single category and report whether the clicked column's parameter is usable.
 * Results come back through ref and out arguments, which a caller passes to CopyHostElementMark.
 * SetCopyHostElementMarkMenu checks that every element is in the active document and has a host.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Tallenex.Revit.LE.Extentions.Utilities;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
  /// <summary>
  /// Holds no state: every method is static and hands results back through return values and ref or
  /// out arguments.
  /// </summary>
  public class CopyHostElementMarkCommand
  {
    /// <summary>
    /// Copies the host's Mark (BuiltInParameter.ALL_MODEL_MARK, read as a string) into the
    /// parameter named parameterName on each element. Elements that lack that parameter, or whose
    /// host Mark is null or empty, are left unchanged. Returns true if at least one element was
    /// written; an empty list gives false.
    /// </summary>
    public static bool CopyHostElementMark(string parameterName,
      List<Element> elements)
    {
      bool isAppliedToAnyParameter = false;
      foreach (Element oElement in elements)
      {
        // An exception for one element, such as a failed host lookup or Set, is swallowed so the
        // remaining elements are still processed. Parameter.Set changes the model, so Revit
        // requires the caller to have a transaction open; without one each write throws and is
        // swallowed here.
        try
        {
          string oHostTypeTextParameterValue = null;
          Parameter oParaBlockDescription = oElement.get_Parameter(parameterName);
          if (oParaBlockDescription != null)
          {
            // The host is looked up only when the element has the parameter; otherwise
            // oHostTypeTextParameterValue stays null and the write below is skipped.
            ElementInfoCS oElementInfoCS =  ElementInfoCS.GetHostData(oElement);
            oHostTypeTextParameterValue = ElementInfoCS.GetParameterValueString(oElementInfoCS.HostElement, BuiltInParameter.ALL_MODEL_MARK);
          }
          if (!string.IsNullOrEmpty(oHostTypeTextParameterValue))
          {
            oParaBlockDescription.Set(oHostTypeTextParameterValue);
            isAppliedToAnyParameter = true;
          }
        }
        catch (Exception)
        {
        }
      }
      if (isAppliedToAnyParameter)
        return true;
      else
        return false;
    }
    /// <summary>
    /// Reads the grid selection into elements, category and parameterName. elements is always
    /// replaced with a new list, but category is not reset, so a value passed in takes part in the
    /// single-category checks. When the clicked column's parameter can't be used, parameterName is
    /// swapped for InstaceTextParametersGetter.GetTextParameter(doc, category, "BID"). Returns
    /// false on mixed categories, no category, an unmatched selection or any exception.
    /// </summary>
    public static bool CopyHostElementMarkGetDataFromDataGrid(ref Category category, 
      ref string parameterName, 
      ref List<Element> elements, ref DataGridView dg, Document doc)
    {
      try
      {
        Boolean chooseNewParameter = false;
        Element oElement = null;
        elements = new List<Element>();

        // The branches are tested in order: one cell, then one row, then cells in one column, then
        // any other multi-row selection. A single cell would also pass the row and column tests,
        // so it must be checked first.
        if (dg.SelectedCells.Count == 1)
        {
          //force parameter name by selected cell
          parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
          // The row of the only selected cell decides the element. NewMethod adds it only when it
          // has the column's parameter, and raises chooseNewParameter when that parameter is not a
          // string or is read-only.
          DataGridViewRow selectedDataGridViewRow = dg.Rows[dg.SelectedCells[0].RowIndex];
          oElement = Utils.GetElementFromDataGridRow(dg, selectedDataGridViewRow, doc);
          NewMethod(ref category, parameterName, elements, ref chooseNewParameter, oElement);

          if (category != null)
          {
            // No element was collected when the cell's element lacks that parameter; it is kept
            // all the same, and a text parameter of the category is looked up instead.
            if (elements.Count == 0)
            {
              elements.Add(oElement);
              chooseNewParameter = true;
            }

            // Both outcomes return true; the flag only decides whether the column name is kept or
            // swapped for the category's text parameter.
            if (chooseNewParameter)
            {
              parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
              return true;
            }
            else
            {
              // here we have opportunity too select - allow edit or no, we left it editable
              return true;
            }
          }
          else
          {
            // No category could be found, neither from the element nor from the caller, so no
            // replacement parameter can be looked up.
            return false;
          }
        }
        else if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
        {
          //force parameter name to bid

          DataGridViewRow selectedRow = dg.Rows[dg.SelectedCells[0].RowIndex];

          // A whole row, or several cells of one row, names no single column, so parameterName is
          // always swapped for the category's text parameter. A null oElement throws on the
          // Category access below and ends in the catch's false.
          oElement = Utils.GetElementFromDataGridRow(dg, selectedRow, doc);

          //проверяем категории у выбранных елементов
          if (oElement.Category != null)
          {
            // An element without a category is not collected. category then stays as passed in,
            // and a non-null incoming value still lets this branch return true with an empty list.
            elements.Add(oElement);
            category = oElement.Category;
          }

          if (category != null)
          {
            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
            
            return true;
          }
          else
          {
            return false;
          }
        }
        else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
        {
          // The column names the parameter for every selected row. Rows whose element lacks it are
          // skipped; rows with a non-string or read-only parameter are still collected but force
          // the swap to the text parameter.
          parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
          List<DataGridViewRow> selectedRowsOnColumn = DataGridViewUtilities.GetSelectedRows(dg);
          foreach (DataGridViewRow oRow in selectedRowsOnColumn)
          {
            // new StorageType() is the enum default, StorageType.None, so the check below adopts
            // this row's storage type.
            StorageType storageType = new StorageType();
            oElement = Utils.GetElementFromDataGridRow(dg, oRow, doc);
            //проверяем категории у выбранных елементов
            if (oElement.Category != null)
            {
              if (category == null)
              {
                category = oElement.Category;
              }
              else if ((category.Id != (oElement.Category.Id)))
              {
                // An element of a second category ends the whole selection with false. Elements
                // with no category bypass this comparison.
                return false;
              }
            }

            if (oElement != null)
            {
              Parameter oPara = oElement.get_Parameter(parameterName);

              if (oPara != null)
              {
                if (oPara.StorageType != StorageType.String)
                  chooseNewParameter = true;

                if (storageType == StorageType.None)
                  storageType = oPara.StorageType;

                if (oPara.StorageType != storageType)
                {
                  chooseNewParameter = true;
                }

                if (!oPara.IsReadOnly)
                {

                  //проверяем категории у выбранных елементов
                  category = oElement.Category;

                  elements.Add(oElement);
                }
                else
                {
                  elements.Add(oElement);
                  chooseNewParameter = true;
                }
              }
            }
          }

          if (category != null)
          {
            // An empty list means no selected row had the column's parameter. The swap to the text
            // parameter still happens as long as some category was found.
            if (elements.Count == 0)
            {
              chooseNewParameter = true;
            }

            if (chooseNewParameter)
            {
              parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
              return true;
            }
            else
            {
              //here we left it editable
              return true;
            }
          }
          else
          {
            return false;
          }
        }
        else if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
        {
          // For rows scattered across columns, each element with a category is collected. All of
          // them must share one category, and the parameter is always that category's text
          // parameter.
          List<DataGridViewRow> selectedRowsOnColumn = DataGridViewUtilities.GetSelectedRows(dg);
          foreach (DataGridViewRow oRow in selectedRowsOnColumn)
          {
            oElement = Utils.GetElementFromDataGridRow(dg, oRow, doc);
            //проверяем категории у выбранных елементов
            if (oElement.Category != null)
            {
              elements.Add(oElement);
              if (category == null)
              {
                category = oElement.Category;
              }
              else if ((category.Id != (oElement.Category.Id)))
              {
                return false;
              }
            }
          }

          if (category != null)
          {
            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
            
            return true;
          }
          else
          {
            return false;
          }
        }
        // Reached only when none of the four selection tests holds.
        return false;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Follows the same selection rules as CopyHostElementMarkGetDataFromDataGrid but never
    /// resolves a replacement parameter itself. It only reports through chooseNewParameter that the
    /// column's parameter is missing, read-only or not stored as neededStorageType, and
    /// parameterName stays the column name or the value passed in. Categories are compared by
    /// Id.IntegerValue. The catch also assigns chooseNewParameter because an out argument must be
    /// set on every path that returns.
    /// </summary>
    public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool chooseNewParameter, 
      ref Category category, 
      ref string parameterName, 
      ref List<Element> elements, ref DataGridView dg,
      Document doc, StorageType neededStorageType)
    {
      try
      {
         chooseNewParameter = false;
        Element oElement = null;
        Parameter oPara = null;
        elements = new List<Element>();

        // A single cell keeps its element even when the parameter is unusable; only the flag
        // changes.
        if (dg.SelectedCells.Count == 1)
        {
          //force parameter name by selected cell
          parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
          DataGridViewRow selectedDataGridViewRow = dg.Rows[dg.SelectedCells[0].RowIndex];
          oElement = Utils.GetElementFromDataGridRow(dg, selectedDataGridViewRow, doc);
          if (oElement != null)
          {
            oPara = oElement.get_Parameter(parameterName);
            elements.Add(oElement);
            if (!IsParameterValid(oPara, neededStorageType))
            {
              category = oElement.Category;
              chooseNewParameter = true;
            }
              // Worked cases: with a valid parameter and an element without a category, the
              // incoming category is kept. With an invalid parameter, category was already
              // overwritten above, possibly with null.
              if (oElement.Category != null)
              {
                category = oElement.Category;
              }
              
            
            return true;
          }
          else
          {
            return false;
          }
        }
        else if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
        {
          DataGridViewRow selectedRow = dg.Rows[dg.SelectedCells[0].RowIndex];

          oElement = Utils.GetElementFromDataGridRow(dg, selectedRow, doc);

          //проверяем категории у выбранных елементов
          if (oElement != null)
          {
            
              // A row selection takes category straight from the element, which may be null, and
              // always asks for a new parameter, since no column was picked.
              category = oElement.Category;

            elements.Add(oElement);
            chooseNewParameter = true;

            return true;
          }
          else
          {
            return false;
          }
        }
        else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
        {
          parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
          List<DataGridViewRow> selectedRowsOnColumn = DataGridViewUtilities.GetSelectedRows(dg);
          foreach (DataGridViewRow oRow in selectedRowsOnColumn)
          {
            // Every non-null element is collected whether or not its parameter is valid; one
            // unusable parameter only raises the flag.
            oElement = Utils.GetElementFromDataGridRow(dg, oRow, doc);
            //проверяем категории у выбранных елементов
            if (oElement != null)
            {
              oPara = oElement.get_Parameter(parameterName);
              elements.Add(oElement);

              // The first element sets category, and an element with a null Category leaves it
              // null for a later row to fill. An incoming non-null category is compared from the
              // first row on. A later element without a Category throws on Category.Id, and the
              // catch returns false.
              if (category == null)
              {
                category = oElement.Category;
              }
              else if ((category.Id.IntegerValue != (oElement.Category.Id.IntegerValue)))
              {
                return false;
              }

              if (!IsParameterValid(oPara, neededStorageType))
              {
                chooseNewParameter = true;
              }
            }
          }


          // Success needs only one collected element; category may still be null.
          if (elements.Count == 0)
          {
            return false;
          }
          else
          {
            return true;
          }


        }
        else if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
        {
          // Scattered rows are collected under the same category rule, and chooseNewParameter is
          // always raised because no single column applies.
          List<DataGridViewRow> selectedRowsOnColumn = DataGridViewUtilities.GetSelectedRows(dg);
          foreach (DataGridViewRow oRow in selectedRowsOnColumn)
          {
            oElement = Utils.GetElementFromDataGridRow(dg, oRow, doc);
            //проверяем категории у выбранных елементов
            if (oElement != null)
            {
              if (category == null)
              {
                category = oElement.Category;
              }
              else if ((category.Id.IntegerValue != (oElement.Category.Id.IntegerValue)))
              {
                return false;
              }
              elements.Add(oElement);
            }
          }

          if (elements.Count != 0)
          {
            chooseNewParameter = true;
            return true;
          }
          else
          {
            return false;
          }
        }
        return false;
      }
      catch
      {
        chooseNewParameter = false;
        return false;
      }
    }

    /// <summary>
    /// Matches the StorageType overload except that parameters are compared by
    /// Definition.ParameterType. checkForSingleCategory can also switch off the category
    /// comparisons; category then holds the first non-null category met, and elements of other
    /// categories are collected too.
    /// </summary>
    public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool chooseNewParameter,

    ref Category category,
    ref string parameterName,
    ref List<Element> elements, ref DataGridView dg,
    Document doc, ParameterType neededParameterType, bool checkForSingleCategory = true)
    {
      try
      {
        chooseNewParameter = false;
        Element oElement = null;
        Parameter oPara = null;
        elements = new List<Element>();

        if (dg.SelectedCells.Count == 1)
        {
          //force parameter name by selected cell
          parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
          DataGridViewRow selectedDataGridViewRow = dg.Rows[dg.SelectedCells[0].RowIndex];
          oElement = Utils.GetElementFromDataGridRow(dg, selectedDataGridViewRow, doc);
          if (oElement != null)
          {
            oPara = oElement.get_Parameter(parameterName);
            elements.Add(oElement);
            if (!IsParameterValid(oPara, neededParameterType))
            {
              category = oElement.Category;
              chooseNewParameter = true;
            }
            if (oElement.Category != null)
            {
              category = oElement.Category;
            }


            return true;
          }
          else
          {
            return false;
          }
        }
        else if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
        {
          DataGridViewRow selectedRow = dg.Rows[dg.SelectedCells[0].RowIndex];

          oElement = Utils.GetElementFromDataGridRow(dg, selectedRow, doc);

          //проверяем категории у выбранных елементов
          if (oElement != null)
          {

            category = oElement.Category;

            elements.Add(oElement);
            chooseNewParameter = true;

            return true;
          }
          else
          {
            return false;
          }
        }
        else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
        {
          parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
          List<DataGridViewRow> selectedRowsOnColumn = DataGridViewUtilities.GetSelectedRows(dg);
          foreach (DataGridViewRow oRow in selectedRowsOnColumn)
          {
            oElement = Utils.GetElementFromDataGridRow(dg, oRow, doc);
            //проверяем категории у выбранных елементов
            if (oElement != null)
            {
              oPara = oElement.get_Parameter(parameterName);
              elements.Add(oElement);

              // With checkForSingleCategory false, the else-if condition short-circuits before
              // reading Category.Id, so an element without a category no longer throws.
              if (category == null)
              {
                category = oElement.Category;
              }
              else if (checkForSingleCategory && ((category.Id.IntegerValue != (oElement.Category.Id.IntegerValue))))
              {
                return false;
              }

              if (!IsParameterValid(oPara, neededParameterType))
              {
                chooseNewParameter = true;
              }
            }
          }


          if (elements.Count == 0)
          {
            return false;
          }
          else
          {
            return true;
          }


        }
        else if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
        {
          List<DataGridViewRow> selectedRowsOnColumn = DataGridViewUtilities.GetSelectedRows(dg);
          foreach (DataGridViewRow oRow in selectedRowsOnColumn)
          {
            oElement = Utils.GetElementFromDataGridRow(dg, oRow, doc);
            //проверяем категории у выбранных елементов
            if (oElement != null)
            {
              if (category == null)
              {
                category = oElement.Category;
              }
              else if (checkForSingleCategory && ((category.Id.IntegerValue != (oElement.Category.Id.IntegerValue))))
              {
                return false;
              }
              elements.Add(oElement);
            }
          }

          // Any collected element means success, and the caller must pick a parameter because no
          // column was chosen.
          if (elements.Count != 0)
          {
            chooseNewParameter = true;
            return true;
          }
          else
          {
            return false;
          }
        }
        return false;
      }
      catch
      {
        chooseNewParameter = false;
        return false;
      }
    }

    /// <summary>
    /// Here a parameter is valid only if it exists and is writable; its type is not checked. In the
    /// one-column branch, rows whose element lacks the column's parameter are skipped entirely, so
    /// they neither count toward success nor take part in the category check.
    /// </summary>
    public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool chooseNewParameter,

    ref Category category,
    ref string parameterName,
    ref List<Element> elements, ref DataGridView dg,
    Document doc, bool checkForSingleCategory = true)
    {
      try
      {
        chooseNewParameter = false;
        Element oElement = null;
        Parameter oPara = null;
        elements = new List<Element>();

        if (dg.SelectedCells.Count == 1)
        {
          //force parameter name by selected cell
          parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
          DataGridViewRow selectedDataGridViewRow = dg.Rows[dg.SelectedCells[0].RowIndex];
          oElement = Utils.GetElementFromDataGridRow(dg, selectedDataGridViewRow, doc);
          if (oElement != null)
          {
            oPara = oElement.get_Parameter(parameterName);
            elements.Add(oElement);
            if (!IsParameterValid(oPara))
            {
              category = oElement.Category;
              chooseNewParameter = true;
            }
            if (oElement.Category != null)
            {
              category = oElement.Category;
            }


            return true;
          }
          else
          {
            return false;
          }
        }
        else if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
        {
          DataGridViewRow selectedRow = dg.Rows[dg.SelectedCells[0].RowIndex];

          oElement = Utils.GetElementFromDataGridRow(dg, selectedRow, doc);

          //проверяем категории у выбранных елементов
          if (oElement != null)
          {

            category = oElement.Category;

            elements.Add(oElement);
            chooseNewParameter = true;

            return true;
          }
          else
          {
            return false;
          }
        }
        else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
        {
          parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
          List<DataGridViewRow> selectedRowsOnColumn = DataGridViewUtilities.GetSelectedRows(dg);
          foreach (DataGridViewRow oRow in selectedRowsOnColumn)
          {
            oElement = Utils.GetElementFromDataGridRow(dg, oRow, doc);
            //проверяем категории у выбранных елементов
            if (oElement != null)
            {
              oPara = oElement.get_Parameter(parameterName);
              // Only elements that actually have the column's parameter enter the list, so an
              // all-missing column returns false below.
              if (oPara != null)
              {
                elements.Add(oElement);

                if (category == null)
                {
                  category = oElement.Category;
                }
                else if (checkForSingleCategory && ((category.Id.IntegerValue != (oElement.Category.Id.IntegerValue))))
                {
                  return false;
                }

                if (!IsParameterValid(oPara))
                {
                  chooseNewParameter = true;
                }
              }
            }
          }


          if (elements.Count == 0)
          {
            return false;
          }
          else
          {
            return true;
          }


        }
        else if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
        {
          List<DataGridViewRow> selectedRowsOnColumn = DataGridViewUtilities.GetSelectedRows(dg);
          foreach (DataGridViewRow oRow in selectedRowsOnColumn)
          {
            oElement = Utils.GetElementFromDataGridRow(dg, oRow, doc);
            //проверяем категории у выбранных елементов
            if (oElement != null)
            {
              if (category == null)
              {
                category = oElement.Category;
              }
              else if (checkForSingleCategory && ((category.Id.IntegerValue != (oElement.Category.Id.IntegerValue))))
              {
                return false;
              }
              elements.Add(oElement);
            }
          }

          // Scattered rows always need a chosen parameter, as in the other overloads.
          if (elements.Count != 0)
          {
            chooseNewParameter = true;
            return true;
          }
          else
          {
            return false;
          }
        }
        return false;
      }
      catch
      {
        chooseNewParameter = false;
        return false;
      }
    }

    /// <summary>
    /// Treats category as an input filter passed by value. In the column and scattered-row
    /// branches, elements outside it are skipped and the selection does not fail; for a single cell
    /// or row, a mismatch returns false. Validity compares Definition.ParameterType and
    /// writability. category.Id is read for every element with a category, so a null category
    /// throws there, and the catch gives false.
    /// </summary>
    public static bool CopyHostElementMarkGetDataFromDataGridREFACTOREDaa(out bool chooseNewParameter,

    Category category,
    ref string parameterName,
    ref List<Element> elements, ref DataGridView dg,
    Document doc, ParameterType neededParameterType, bool checkForSingleCategory = true)
    {
      try
      {
        chooseNewParameter = false;
        Element oElement = null;
        Parameter oPara = null;
        elements = new List<Element>();

        if (dg.SelectedCells.Count == 1)
        {
          //force parameter name by selected cell
          parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
          DataGridViewRow selectedDataGridViewRow = dg.Rows[dg.SelectedCells[0].RowIndex];
          oElement = Utils.GetElementFromDataGridRow(dg, selectedDataGridViewRow, doc);
          // Example: if category is Doors and the selected cell's row is a wall, the method
          // returns false with elements empty and chooseNewParameter false.
          if ((oElement != null) && (oElement.Category != null) && (oElement.Category.Id == category.Id))
          {
            oPara = oElement.get_Parameter(parameterName);
            elements.Add(oElement);
            if (!IsParameterValid(oPara, neededParameterType))
            {
              chooseNewParameter = true;
            }


            return true;
          }
          else
          {
            return false;
          }
        }
        else if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
        {
          DataGridViewRow selectedRow = dg.Rows[dg.SelectedCells[0].RowIndex];

          oElement = Utils.GetElementFromDataGridRow(dg, selectedRow, doc);

          //проверяем категории у выбранных елементов
          if ((oElement != null) && (oElement.Category != null) && (oElement.Category.Id == category.Id))
          {

            // A row selection always raises the flag, since no column names the parameter.
            elements.Add(oElement);
            chooseNewParameter = true;

            return true;
          }
          else
          {
            return false;
          }
        }
        else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
        {
          parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
          List<DataGridViewRow> selectedRowsOnColumn = DataGridViewUtilities.GetSelectedRows(dg);
          // Rows of other categories are ignored. The branch succeeds if any row matched, and the
          // flag is raised by any matching row whose parameter is unusable.
          foreach (DataGridViewRow oRow in selectedRowsOnColumn)
          {
            oElement = Utils.GetElementFromDataGridRow(dg, oRow, doc);
            //проверяем категории у выбранных елементов
            if ((oElement != null) && (oElement.Category != null) && (oElement.Category.Id == category.Id))
            {
              oPara = oElement.get_Parameter(parameterName);
              elements.Add(oElement);

              if (!IsParameterValid(oPara, neededParameterType))
              {
                chooseNewParameter = true;
              }
            }
          }


          if (elements.Count == 0)
          {
            return false;
          }
          else
          {
            return true;
          }


        }
        else if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
        {
          List<DataGridViewRow> selectedRowsOnColumn = DataGridViewUtilities.GetSelectedRows(dg);
          foreach (DataGridViewRow oRow in selectedRowsOnColumn)
          {
            oElement = Utils.GetElementFromDataGridRow(dg, oRow, doc);
            //проверяем категории у выбранных елементов
            if ((oElement != null) && (oElement.Category != null) && (oElement.Category.Id == category.Id))
            {
              // Only category membership is checked here; parameters are left to the caller
              // because chooseNewParameter is always raised.
              elements.Add(oElement);
            }
          }

          if (elements.Count != 0)
          {
            chooseNewParameter = true;
            return true;
          }
          else
          {
            return false;
          }
        }
        return false;
      }
      catch
      {
        chooseNewParameter = false;
        return false;
      }
    }
    /// <summary>
    /// Collects the single-cell element for CopyHostElementMarkGetDataFromDataGrid. It takes
    /// category from the element, then adds the element once only if it has parameterName, raising
    /// chooseNewParameter when that parameter is not a string or is read-only. If the parameter is
    /// missing, elements stays empty, which the caller treats as needing a new parameter.
    /// </summary>
    private static void NewMethod(ref Category category, string parameterName, List<Element> elements, ref bool chooseNewParameter, Element oElement)
    {
      //проверяем категории у выбранных елементов
      if (oElement.Category != null)
      {
        category = oElement.Category;
      }

      // The default StorageType is None, so the following check adopts the parameter's own storage
      // type.
      StorageType storageType = new StorageType();
      if (oElement != null)
      {
        Parameter oPara = oElement.get_Parameter(parameterName);

        if (oPara != null)
        {
          if (oPara.StorageType != StorageType.String)
            chooseNewParameter = true;

          if (storageType == StorageType.None)
            storageType = oPara.StorageType;

          if (oPara.StorageType != storageType)
          {
            elements.Add(oElement);
            chooseNewParameter = true;
          }

          if (!oPara.IsReadOnly)
          {

            //проверяем категории у выбранных елементов
            category = oElement.Category;

            elements.Add(oElement);
          }
          else
          {
            elements.Add(oElement);
            chooseNewParameter = true;
          }
        }
      }
    }
    /// <summary>
    /// True only for an existing, writable parameter whose storage type equals needeStorageType.
    /// For example, a read-only String parameter checked against String gives false.
    /// </summary>
    private static bool IsParameterValid(Parameter oParameter, StorageType needeStorageType)
    {

      if (oParameter != null)
      {

        if (oParameter.StorageType != needeStorageType)
          return false;

        if (!oParameter.IsReadOnly)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
      return false;
    }
    /// <summary>
    /// Applies the same test but compares the definition's ParameterType instead of the storage
    /// type.
    /// </summary>
    private static bool IsParameterValid(Parameter oParameter, ParameterType needeParameterType)
    {

      if (oParameter != null)
      {

        if (oParameter.Definition.ParameterType != needeParameterType)
          return false;

        if (!oParameter.IsReadOnly)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
      return false;
    }
    /// <summary>
    /// Checks existence and writability only.
    /// </summary>
    private static bool IsParameterValid(Parameter oParameter)
    {

      if (oParameter != null)
      {
        if (!oParameter.IsReadOnly)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
      return false;
    }
    /// <summary>
    /// Checks each element before copying. It must belong to the active UI document, as judged by
    /// DocumentManager.IsActiveUIDocument, and ElementInfoCS.GetHostData must return data with a
    /// HostID. The first failing element returns false; an empty list returns true.
    /// </summary>
    public static bool SetCopyHostElementMarkMenu(List<Element> elements, ExternalCommandData commandData)
    {

      foreach (Element oElement in elements)
      {
        //Check document
        if (!DocumentManager.IsActiveUIDocument(commandData.Application,
          oElement.Document))
        {
          return false;
        }
        else
        {
          ElementInfoCS oElementInfo = ElementInfoCS.GetHostData(oElement);
          if (oElementInfo == null) return false;

          // Missing host data or a null HostID rejects the whole list, not just this element.
          if (oElementInfo.HostID == null) return false;
        }
      }
      return true;
    }
  }
}

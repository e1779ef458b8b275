/*
 * Turns a grid selection or an element list into door and window swing marks written back into a
 * Revit text parameter. SwingDirectionGetDataFromDataGrid maps the selected grid cells to a
 * category, a target parameter name and the affected elements, and SetSetSwingDirectionMenu checks
 * that a list holds only doors or windows from the active document. The main Write overload loads
 * an SDConfig for that category and parameter, shows the settings dialog, saves the config and
 * then fans out to the per-element Write or WriteFlip. Those per-element methods ask
 * SwingDirectionAnalizer for the mark text. FormProgressThread is shared state across these steps:
 * it is finished before the modal dialog and restarted after it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls.SwingDirection.Forms;
using Microsoft.VisualBasic;
using Tallenex.Revit.LE.Extentions.Common.Controls.SwingDirection.Config;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SwingDirection
{
    public class SwingDirection
    {
        /// <summary>
        /// Picks one of four selection shapes in order: a single cell, one row, one column, then
        /// several rows or scattered cells. Every branch that returns true has fed only doors or
        /// windows through its category check, and any exception, including a grid "Id" value that
        /// does not unbox to int, makes the method return false. On success, category,
        /// parameterName and elements are overwritten through their ref arguments.
        /// </summary>
        public static bool SwingDirectionGetDataFromDataGrid(ref Autodesk.Revit.DB.Category category,
                                                             ref string parameterName,
                                                             ref List<Autodesk.Revit.DB.Element> elements,
                                                             ref DataGridView dg,
                                                             Autodesk.Revit.DB.Document doc)
        {
            try
            {
                if (dg.SelectedCells.Count == 1)
                {
                    // Click on any (single) cell
                    bool isBelowValue = false;
                    Autodesk.Revit.DB.Element externalElement = null;
                    StorageType firstOneStorageType = StorageType.None;
                    elements = new List<Autodesk.Revit.DB.Element>();
                    // The target parameter is first taken from the Name of the clicked cell's
                    // column; it is replaced below if that column cannot hold a text mark.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // Each grid row stores the Revit element id as an int in its "Id" column, and
                    // that value is the only link back to the model element.
                    externalElement = ElementInfoCS.GetElement(doc, (int)(dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));
                    if (externalElement.Category != null)
                    {
                        category = externalElement.Category;
                    }
                    // Any category other than doors or windows ends the method with false, so the
                    // caller gets nothing to write.
                    if (externalElement.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Doors) && externalElement.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Windows))
                    {
                        return false;
                    }
                    if (externalElement != null)
                    {
                        Autodesk.Revit.DB.Parameter externalParameter = externalElement.get_Parameter(parameterName);
                        if (externalParameter != null)
                        {
                            // A parameter that is not string-typed cannot receive the text mark,
                            // so the flag is raised, and the parameter name is later swapped for
                            // one from InstaceTextParametersGetter.
                            if (externalParameter.StorageType != StorageType.String)
                            {
                                isBelowValue = true;
                            }
                            if (firstOneStorageType == StorageType.None)
                            {
                                firstOneStorageType = externalParameter.StorageType;
                            }
                            if (externalParameter.StorageType != firstOneStorageType)
                            {
                                isBelowValue = true;
                            }
                            if (externalParameter.IsReadOnly == false)
                            {
                                category = externalElement.Category;
                                elements.Add(externalElement);
                            }
                            else
                            {
                                // A read-only parameter still keeps the element in the list, but
                                // the flag forces the fallback parameter name, because the clicked
                                // column cannot be written.
                                elements.Add(externalElement);
                                isBelowValue = true;
                            }
                        }
                    }
                    if (category != null)
                    {
                        if (isBelowValue == true)
                        {
                            // The fallback name comes from
                            // InstaceTextParametersGetter.GetTextParameter for the element's
                            // category; the literal and numeric arguments are passed exactly as
                            // shown.
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID", null, 0, 0);
                            return true;
                        }

                        // When no flag was raised, the clicked column's name stays as the target
                        // parameter.
                        return true;
                    }

                    return false;
                }
                else if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    // Click on one Row

                    Autodesk.Revit.DB.Element element = null;
                    elements = new List<Autodesk.Revit.DB.Element>();
                    // For a whole-row selection the column is irrelevant: only the first selected
                    // cell's row is used, and the parameter name always comes from the fallback
                    // lookup.
                    element = ElementInfoCS.GetElement(doc, (int)(dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));
                    if (element.Category != null)
                    {
                        category = element.Category;
                    }
                    if (element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Doors) && element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Windows))
                    {
                        return false;
                    }
                    if (category != null)
                    {
                        elements.Add(element);
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID", null, 0, 0);
                        return true;
                    }

                    return false;
                }
                else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    // Click on one Column

                    Autodesk.Revit.DB.Element element = null;
                    bool isBelow = false;
                    elements = new List<Autodesk.Revit.DB.Element>();
                    // Every selected cell lies in one column, so that column's name is the
                    // candidate parameter for all of the rows collected next.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    List<DataGridViewRow> rows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in rows)
                    {
                        element = ElementInfoCS.GetElement(doc, (int)(row.Cells["Id"].Value));
                        if (element.Category != null)
                        {
                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else
                            {
                                // The first element fixes the category, and any later element of
                                // another category rejects the whole selection. For example, a
                                // door followed by a window returns false.
                                if (category.Id != element.Category.Id)
                                {
                                    return false;
                                }
                            }
                        }
                        if (element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Doors) && element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Windows))
                        {
                            return false;
                        }
                        StorageType firstOneStorageType = StorageType.None;
                        if (element != null)
                        {
                            // An element that lacks the parameter is not added to the list, yet
                            // the method can still return true for the remaining elements.
                            Autodesk.Revit.DB.Parameter externalParameter = element.get_Parameter(parameterName);
                            if (externalParameter != null)
                            {
                                if (externalParameter.StorageType != StorageType.String)
                                {
                                    // One flagged element, whether non-string or read-only,
                                    // switches the whole selection to the fallback parameter name
                                    // after the loop.
                                    isBelow = true;
                                }
                                if (firstOneStorageType == StorageType.None)
                                {
                                    firstOneStorageType = externalParameter.StorageType;
                                }
                                if (externalParameter.StorageType != firstOneStorageType)
                                {
                                    isBelow = true;
                                }
                                if (externalParameter.IsReadOnly == false)
                                {
                                    category = element.Category;
                                    elements.Add(element);
                                }
                                else
                                {
                                    elements.Add(element);
                                    isBelow = true;
                                }
                            }
                        }
                    }
                    if (category != null)
                    {
                        if (isBelow == true)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID", null, 0, 0);
                            return true;
                        }

                        return true;
                    }

                    return false;
                }
                // Reached only when none of the earlier shapes matched, as with several rows or
                // cells spread over rows and columns. Every element with a category is collected,
                // and the parameter name always comes from the fallback lookup.
                if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    Autodesk.Revit.DB.Element element = null;
                    elements = new List<Autodesk.Revit.DB.Element>();
                    List<DataGridViewRow> rows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in rows)
                    {
                        element = ElementInfoCS.GetElement(doc, (int)(row.Cells["Id"].Value));
                        if (element.Category != null)
                        {
                            elements.Add(element);
                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else
                            {
                                // Mixed categories reject the selection even though earlier
                                // elements were already added to the list.
                                if (category.Id != element.Category.Id)
                                {
                                    return false;
                                }
                            }
                        }
                        if (element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Doors) && element.Category.Id.IntegerValue != Convert.ToInt32(BuiltInCategory.OST_Windows))
                        {
                            return false;
                        }
                    }
                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID", null, 0, 0);
                        return true;
                    }

                    return false;
                }
            }
            catch
            {
                return false;
            }

            // Reached only when no branch condition held, so nothing was resolved.
            return false;
        }

        /// <summary>
        ///     Checks that all elements are doors or windows of the active document
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="commandData"></param>
        /// <returns></returns>
        public static bool SetSetSwingDirectionMenu(List<Autodesk.Revit.DB.Element> elements, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            // Any element from a document other than the active one, or without a category,
            // returns false at once. Other non-door, non-window elements only leave the count
            // short. For example, two doors and a wall give 2 against 3 and return false, and an
            // empty list gives 0 and returns false.
            int countCorrectElements = 0;
            foreach (Autodesk.Revit.DB.Element element in elements)
            {
                // Validate if active doc
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                {
                    return false;
                }
                // System null exception
                if (element.Category == null)
                {
                    return false;
                }
                // Validate category
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows | element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    countCorrectElements++;
                }
            }
            if (countCorrectElements == elements.Count && countCorrectElements != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        ///     Sort Mark Write
        ///     Call by Revit command
        /// </summary>
        /// <param name="document"></param>
        /// <param name="category"></param>
        /// <param name="parameterName"></param>
        /// <param name="elements"></param>
        /// <param name="labelMarkLeft"></param>
        /// <param name="labelMarkRight"></param>
        public static bool Write(Autodesk.Revit.DB.Document document,
                                 Autodesk.Revit.DB.Category category,
                                 string parameterName,
                                 ref List<Autodesk.Revit.DB.Element> elements,
                                 string labelMarkLeft = null,
                                 string labelMarkRight = null,
                                 bool writeHandFlip = false,
                                 string formCaption = null,
                                 bool setFormLocationByMouse = false,
                                 bool openTransaction = false)
        {
            // Progress Bar
            FormProgressThread.Finish();
            // The progress window is finished before it is started, so a window left open by
            // earlier work does not stay alongside the new one.
            FormProgressThread.Start(ConfigAppDomain.GetComponentDisplayName());
            FormProgressThread.ProgressStatus(Localization.GetString("messageReadingProject"));

            // Load elements
            bool isSelectionNotMade = false;
            // A missing or empty selection means the whole category is processed. Through the ref
            // parameter the caller's list becomes that full set, and the dialog is told that no
            // selection was made.
            if (elements == null || elements.Count == 0)
            {
                elements = SortMarkCommon.GetElementsByCategory(document, category);
                isSelectionNotMade = true;
            }
            if (elements.Count == 0)
            {
                Interaction.MsgBox("Elements not found.", MsgBoxStyle.OkOnly);
                return false;
            }

            // Get config
            SDConfig config = SDConfig.Load(category.Name, parameterName);

            // Get is not in group
            bool isNotInGroup = !(category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors);

            // Form
            FormProgressThread.Finish();
            // The config is passed by ref, so the choices made in the dialog are what is saved and
            // used for writing below.
            Forms.FormSDConfig form = new FormSDConfig(ref config, isSelectionNotMade, elements.Count, isNotInGroup);
            if (string.IsNullOrEmpty(labelMarkLeft) == false)
            {
                form.LabelMarkLeft.Text = labelMarkLeft;
            }
            if (string.IsNullOrEmpty(labelMarkRight) == false)
            {
                form.LabelMarkRight.Text = labelMarkRight;
            }
            if (string.IsNullOrEmpty(formCaption) == false)
            {
                form.Text = formCaption;
            }
            form.SetFormLocationByMouse = setFormLocationByMouse;
            form.ShowDialog();
            // If the dialog is cancelled, the method returns before the config is saved or any
            // element is touched.
            if (form.DialogResult != DialogResult.OK)
                return false;
            form.Close();
            FormProgressThread.Start(ConfigAppDomain.GetComponentDisplayName());

            // Save config
            config.Save();

            // Start transaction
            Transaction transaction = null;
            // A transaction is opened here only when asked for and a caption exists, because the
            // caption is used as its name. Otherwise transaction stays null and is passed as null
            // to Commit and RollBack.
            if (openTransaction == true && string.IsNullOrEmpty(formCaption) == false)
            {
                transaction = TransactionUtilities.Start(document, formCaption);
            }

            // Write marks
            try
            {
                FormProgressThread.ProgressStatus(Localization.GetString("messgeUpdatingProject"));
                // writeHandFlip chooses the text source: GetFlip through WriteFlip, or GetMark
                // through Write, over the same element list and config.
                if (writeHandFlip == true)
                {
                    WriteFlip(elements, config);
                }
                else
                {
                    Write(elements, config);
                }
                TransactionUtilities.Commit(transaction);
            }
            catch
            {
                // Any exception during writing rolls back the transaction opened here, closes the
                // progress window and reports false.
                TransactionUtilities.RollBack(transaction);
                FormProgressThread.Finish();
                return false;
            }

            FormProgressThread.Finish();

            return true;
        }

        /// <summary>
        /// Sort Mark Write
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="config"></param>
        public static void Write(List<Autodesk.Revit.DB.Element> elements, SDConfig config)
        {
            // The progress total equals the element count, and each element advances it by one
            // before it is written. For example, 40 doors give 40 steps.
            FormProgressThread.ProgressInit(elements.Count);
            foreach (Autodesk.Revit.DB.Element element in elements)
            {
                FormProgressThread.ProgressNext();
                Write(element, config);
            }
        }

        /// <summary>
        /// Hand Flip Sort Mark Write
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="config"></param>
        public static void WriteFlip(List<Autodesk.Revit.DB.Element> elements, SDConfig config)
        {
            // Same progress pattern as Write, but each element is passed to the per-element
            // WriteFlip.
            FormProgressThread.ProgressInit(elements.Count);
            foreach (Autodesk.Revit.DB.Element element in elements)
            {
                FormProgressThread.ProgressNext();
                WriteFlip(element, config);
            }
        }

        /// <summary>
        /// Sort Mark
        /// </summary>
        /// <param name="element"></param>
        /// <param name="config"></param>
        public static void Write(Autodesk.Revit.DB.Element element, SDConfig config)
        {
            // Only a writable, string-typed parameter named by the config receives the mark;
            // elements without one are skipped silently.
            Autodesk.Revit.DB.Parameter parameter = element.get_Parameter(config.ParameterName);
            if (parameter != null && parameter.IsReadOnly == false && parameter.StorageType == StorageType.String)
            {
                // The element is cast with as, so a non-FamilyInstance reaches GetMark as null.
                string mark = SwingDirectionAnalizer.GetMark(element as Autodesk.Revit.DB.FamilyInstance, config);
                parameter.Set(mark);
            }
        }

        /// <summary>
        /// Hand Flip Sort Mark
        /// </summary>
        /// <param name="element"></param>
        /// <param name="config"></param>
        public static void WriteFlip(Autodesk.Revit.DB.Element element, SDConfig config)
        {
            // Same guard as the per-element Write: a missing, read-only or non-string parameter
            // leaves the element unchanged.
            Autodesk.Revit.DB.Parameter parameter = element.get_Parameter(config.ParameterName);
            if (parameter != null && parameter.IsReadOnly == false && parameter.StorageType == StorageType.String)
            {
                // The text comes from GetFlip instead of GetMark; as in Write, a
                // non-FamilyInstance is passed as null.
                string mark = SwingDirectionAnalizer.GetFlip(element as Autodesk.Revit.DB.FamilyInstance, config);
                parameter.Set(mark);
            }
        }
    }
}

/*
 * Reads door and window swing-direction data from a DataGridView selection and writes computed
 * marks into an element text parameter. SwingDirectionGetDataFromDataGrid turns the grid selection
 * into a category, a parameter name and an element list. SetSetSwingDirectionMenu checks that the
 * elements are doors or windows in the active document. The document-level Write gathers elements
 * when none are given, loads SDConfig, shows FormSDConfig, saves the config, and then writes
 * through the list and per-element Write or WriteFlip overloads. Progress is shown through
 * FormProgressThread, which is closed around the modal dialog and reopened for writing.
 */
using System;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common.Controls.SortMark;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common.Controls.SwingDirection.Controllers;
using Tallenex.Revit.LorroZo.Common.Controls.SwingDirection.Config;
using Tallenex.Revit.LorroZo.Common.Controls.SwingDirection.Forms;
using Microsoft.VisualBasic;
using Tallenex.Revit.LorroZo.Forms;
using Tallenex.Revit.LorroZo.Common.Serializations;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace Tallenex.Revit.LorroZo.Common.Controls.SwingDirection
{
    public class SwingDirection
    {
        /// <summary>
        /// Returns true when the selection names a usable door or window category, with category,
        /// parameterName and elements filled in through ref. Four selection shapes are handled in
        /// order: a single cell, one row, cells in one column, and several rows.
        /// </summary>
        public static bool SwingDirectionGetDataFromDataGrid(ref Category category, ref string parameterName, ref System.Collections.Generic.List<Element> elements, ref DataGridView dg, Document doc)
        {
            try
            {
                // With exactly one selected cell, that cell's column name is taken as the
                // parameter name.
                if (dg.SelectedCells.Count == 1)
                {
                    bool flagIsDifferents = false;
                    Element element = null;
                    elements = new System.Collections.Generic.List<Element>();

                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // The element is found through the row's "Id" cell. A value that is not a
                    // boxed int throws, and the outer catch turns that into false.
                    element = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    if (element.Category != null)
                    {
                        category = element.Category;
                    }
                    // Only doors and windows continue; any other category returns false.
                    if (element.Category.Id.IntegerValue != System.Convert.ToInt32(BuiltInCategory.OST_Doors) && element.Category.Id.IntegerValue != System.Convert.ToInt32(BuiltInCategory.OST_Windows))
                    {
                        return false;
                    }

                    StorageType st = new StorageType();
                    if (element != null)
                    {
                        Parameter p = element.get_Parameter(parameterName);
                        if (p != null)
                        {
                            // Weryfikacja czy parametry są tego samego typu w przypadku wielu selected cells.
                            if (p.StorageType != StorageType.String)
                            {
                                // A parameter that does not store a string marks the selection, so
                                // a text parameter is chosen instead of the column's own
                                // parameter.
                                flagIsDifferents = true;
                            }

                            if (st == StorageType.None)
                            {
                                st = p.StorageType;
                            }
                            
                            if (p.StorageType != st)
                            {
                                flagIsDifferents = true;
                            }

                            // Read-only parameters still add the element, but set the flag so the
                            // name is replaced.
                            if (p.IsReadOnly == false)
                            {
                                category = element.Category;
                                elements.Add(element);
                            }
                            else
                            {
                                elements.Add(element);
                                flagIsDifferents = true;
                            }
                        }
                    }
                    if (category != null)
                    {
                        if (flagIsDifferents == true)
                        {
                            // For example, a click in an Integer column replaces parameterName
                            // with the text parameter returned by GetTextParameter for this
                            // category.
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID", null, 0, 0);
                            return true;
                        }

                        // Both branches return true; they differ only in whether parameterName was
                        // replaced. When the element lacks the column parameter, elements stays
                        // empty and the method still returns true.
                        return true;
                    }

                    return false;
                }
                else if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    // For a whole row, or several cells on one row, the first selected cell's row
                    // gives the single element, and the parameter always comes from
                    // GetTextParameter.
                    Element element = null;
                    elements = new System.Collections.Generic.List<Element>();

                    element = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    if (element.Category != null)
                    {
                        category = element.Category;
                    }
                    if (element.Category.Id.IntegerValue != System.Convert.ToInt32(BuiltInCategory.OST_Doors) && element.Category.Id.IntegerValue != System.Convert.ToInt32(BuiltInCategory.OST_Windows))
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
                    // For cells in one column across several rows, every element must share the
                    // first element's category and be a door or window. A door row together with a
                    // window row therefore returns false.
                    Element element = null;
                    bool flagIsDifferents = false;
                    elements = new System.Collections.Generic.List<Element>();

                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    // Elements are gathered per selected row rather than per cell, via
                    // GetSelectedRows.
                    System.Collections.Generic.List<DataGridViewRow> rowCol = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in rowCol)
                    {
                        element = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        // Spawdzanie czy w zaznaczeniu istnieje wiele typów elementów ma inne kategorie
                        if (element.Category != null)
                        {
                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else
                            {
                                if (category.Id != element.Category.Id)
                                {
                                    return false;
                                }
                            }

                        }

                        if (element.Category.Id.IntegerValue != System.Convert.ToInt32(BuiltInCategory.OST_Doors) && element.Category.Id.IntegerValue != System.Convert.ToInt32(BuiltInCategory.OST_Windows))
                        {
                            return false;
                        }

                        // st is created again for every row, so the storage-type comparison covers
                        // one element at a time.
                        StorageType st = new StorageType();
                        if (element != null)
                        {
                            Parameter p = element.get_Parameter(parameterName);
                            if (p != null)
                            {
                                // Weryfikacja czy parametry są tego samego typu w przypadku wielu selected cells.
                                if (p.StorageType != StorageType.String)
                                {
                                    flagIsDifferents = true;
                                }

                                if (st == StorageType.None)
                                {
                                    st = p.StorageType;
                                }

                                if (p.StorageType != st)
                                {
                                    flagIsDifferents = true;
                                }

                                // The same rules apply as in the single-cell case: any non-string
                                // or read-only parameter on any row switches the name to the text
                                // parameter.
                                if (p.IsReadOnly == false)
                                {
                                    category = element.Category;
                                    elements.Add(element);
                                }
                                else
                                {
                                    elements.Add(element);
                                    flagIsDifferents = true;
                                }
                            }
                        }
                    }
                    if (category != null)
                    {
                        if (flagIsDifferents == true)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID", null, 0, 0);
                            return true;
                        }

                        return true;
                    }

                    return false;
                }
                else if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    // For the remaining multi-row selections, only elements with a category are
                    // added, and the parameter name always comes from GetTextParameter.
                    Element element = null;
                    elements = new System.Collections.Generic.List<Element>();
                    System.Collections.Generic.List<DataGridViewRow> rowCol = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in rowCol)
                    {
                        element = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (element.Category != null)
                        {
                            elements.Add(element);
                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else
                            {
                                if (category.Id != element.Category.Id)
                                {
                                    return false;
                                }
                            }
                        }

                        if (element.Category.Id.IntegerValue != System.Convert.ToInt32(BuiltInCategory.OST_Doors) && element.Category.Id.IntegerValue != System.Convert.ToInt32(BuiltInCategory.OST_Windows))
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
                else
                {
                    // A selection that matches none of the shapes above gives false.
                    return false;
                }
            }
            catch
            {
                // On any exception the method returns false, but category, parameterName and
                // elements may already have been changed through ref.
                return false;
            }
        }

        /// <summary>
        /// Returns true only for a non-empty list in which every element belongs to the active UI
        /// document and is a window or a door. For example, [door, window] counts 2 of 2 and gives
        /// true, while an empty list gives false.
        /// </summary>
        public static bool SetSetSwingDirectionMenu(System.Collections.Generic.List<Element> elements, ExternalCommandData commandData)
        {
            // Sprawdzanie czy wszystkie wybrane elementy z listy należą do projektu aktualnego dokumentu.
            int countOfElementsModified = 0;
            foreach (var element in elements)
            {
                // Elements from another document, such as a linked one, reject the whole list.
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                {
                    return false;
                }

                if (element.Category == null)
                {
                    return false;
                }

                // The non-short-circuit | evaluates both comparisons, which gives the same result
                // as || here.
                if (element.Category.Id.IntegerValue == System.Convert.ToInt32(Autodesk.Revit.DB.BuiltInCategory.OST_Windows) | element.Category.Id.IntegerValue == System.Convert.ToInt32(Autodesk.Revit.DB.BuiltInCategory.OST_Doors))
                {
                    countOfElementsModified++;
                }

            }

            if (countOfElementsModified == elements.Count && countOfElementsModified != 0)
            {
                return true;
            }

            return false;
        }

        public static bool Write(Autodesk.Revit.DB.Document document, Category category, string parameterName, ref System.Collections.Generic.List<Element> elements, string labelMarkLeft = null, string labelMarkRight = null, bool writeHandFlip = false, string formCaption = null, bool setFormLocationByMouse = false, bool openTransaction = false)
        {
            // Any progress window left open is finished before a new one starts.
            FormProgressThread.Finish();
            FormProgressThread.Start(ConfigAppDomain.GetComponentDisplayName());
            FormProgressThread.ProgressStatus(Mui.Localization.GetString("messageReadingProject"));

            bool openTransactionThis = false;

            // pobranie elementów nie była przekazana w argumencie
            if (elements == null || elements.Count == 0)
            {
                // When no elements were passed, every element of the category is collected.
                // Because the list is passed by ref, the caller sees it, and openTransactionThis
                // is handed on to the form.
                elements = SortMark.SortMarkCommon.GetElementsByCategory(document, category);
                openTransactionThis = true;
            }

            if (elements.Count == 0)
            {
                Interaction.MsgBox("Elements not found.", MsgBoxStyle.OkOnly, null);
                return false;
            }

            // załadowanie konfiguracji - otwarcie modalnego okna i ustawienie
            SDConfig config = SDConfig.Load(category.Name, parameterName);

            // Wyśeitlenie formularza
            bool isCurtainWall;
            // isCurtainWall is false only for doors; every other category, windows included, sets
            // it to true.
            if (category.Id.IntegerValue == System.Convert.ToInt32(Autodesk.Revit.DB.BuiltInCategory.OST_Doors))
            {
                isCurtainWall = false;
            }
            else
            {
                isCurtainWall = true;
            }

            FormProgressThread.Finish();
            // config is passed by ref, so the form may replace the instance that is saved
            // afterwards.
            FormSDConfig frmSortConfig = new FormSDConfig(ref config, openTransactionThis, elements.Count, isCurtainWall);

            // nadanie formularzowi odpowiedniego tekstu
            if (!string.IsNullOrEmpty(labelMarkLeft))
            {
                frmSortConfig.LabelMarkLeft.Text = labelMarkLeft;
            }
            if (!string.IsNullOrEmpty(labelMarkRight))
            {
                frmSortConfig.LabelMarkRight.Text = labelMarkRight;
            }

            // nadanie formularzowi odpowiemiego napisu tytułowego
            if (!string.IsNullOrEmpty(formCaption))
            {
                frmSortConfig.Text = formCaption;
            }

            // When set, the dialog is placed near the mouse cursor.
            frmSortConfig.SetFormLocationByMouse = setFormLocationByMouse; // by pokazać okno w pobliżu kursora myszki

            frmSortConfig.ShowDialog();

            // Any dialog result other than OK returns false before the config is saved or any
            // parameter is written.
            if (frmSortConfig.DialogResult != DialogResult.OK)
            {
                return false;
            }
            frmSortConfig.Close();

            // The progress window is restarted for the write phase.
            FormProgressThread.Start(ConfigAppDomain.GetComponentDisplayName());

            // Zapisanie zmienionej konfiguracji
            config.Save();

            // Zmiana wartości
            Transaction t = null;
            // A transaction is started here only when openTransaction is true and formCaption is
            // non-empty; otherwise t stays null and the writes run within whatever transaction the
            // caller has open.
            if (openTransaction == true && !string.IsNullOrEmpty(formCaption))
            {
                t = TransactionUtilities.Start(document, formCaption);
            }
            try
            {
                FormProgressThread.ProgressStatus(Tallenex.Mui.Localization.GetString("messgeUpdatingProject"));
                // writeHandFlip decides whether each element receives the GetFlip value or the
                // GetMark value.
                if (writeHandFlip)
                {
                    WriteFlip(elements, config);
                }
                else
                {
                    Write(elements, config);
                }
                TransactionUtilities.Commit(t);
            }
            catch
            {
                // When writing throws, the change is rolled back, yet the method still reaches the
                // return true below.
                TransactionUtilities.RollBack(t);
            }

            FormProgressThread.Finish();

            return true;
        }
        public static void Write(System.Collections.Generic.List<Element> elements, SDConfig config)
        {
            // The progress total equals the element count, and it advances once before each
            // element is written.
            FormProgressThread.ProgressInit(elements.Count);
            foreach (Element element in elements)
            {
                FormProgressThread.ProgressNext();
                Write(element, config);
            }
        }
        public static void WriteFlip(System.Collections.Generic.List<Element> elements, SDConfig config)
        {
            FormProgressThread.ProgressInit(elements.Count);
            foreach (Element element in elements)
            {
                FormProgressThread.ProgressNext();
                WriteFlip(element, config);
            }

        }

        public static void Write(Element element, SDConfig config)
        {
            // Pobranie parametru z przekazanego elementu
            Parameter p = element.get_Parameter(config.ParameterName);
            // Only writable string parameters are set; elements that lack the parameter, or whose
            // parameter is read-only or not a string, are skipped without notice. The element is
            // passed to the analyser as a FamilyInstance through an `as` cast.
            if (p != null) { if (p.IsReadOnly == false && p.StorageType == StorageType.String) {
                    string mk = SwingDirectionAnalizer.GetMark(element as Autodesk.Revit.DB.FamilyInstance, config);

                    p.Set(mk); } }
        }
        public static void WriteFlip(Element element, SDConfig config)
        {
            // Pobranie parametru z przekazanego elementu
            Parameter p = element.get_Parameter(config.ParameterName);
            // Follows the same rules as the mark writer, but stores the flip value from
            // SwingDirectionAnalizer.GetFlip.
            if (p != null) { if (p.IsReadOnly == false && p.StorageType == StorageType.String) {
                    string mk = SwingDirectionAnalizer.GetFlip(element as Autodesk.Revit.DB.FamilyInstance, config);

                    p.Set(mk); } }
        }
    }
}

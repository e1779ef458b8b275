/*
 * Reads, selects and reloads the Revit elements shown in bidBrowser's DataGridView, and writes
 * calculated values back into their parameters. Each grid row carries its ElementInfoCS wrapper in
 * the hidden column ZALTEZAElementHid, so the selected-row, all-row and row-lookup methods all
 * read that cell. The calculate-value handler gathers the values of candidate parameters across
 * the target elements and shows the CalculateValue dialog. It then writes the chosen results into
 * one parameter per element and refreshes that column. RefreshAllData rebuilds allParameters,
 * commonParameters, groupingParameters and _dataTable from _allElements and passes them to
 * bidBrowser.Init, optionally after ExtractNewElementsForUpdate has collected the elements again
 * from every document in _allDocuments.
 */
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3;
using Tallenex.Revit.LE.Extentions.CalculateValue;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands;
using Autodesk.Revit.DB.IFC;
namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3
{
    public partial class ElementBrowser3 : UserControl
    {

        /// <summary>
        /// Fills one parameter on a set of elements from a value computed over their other
        /// parameters. The target parameter and elements come from the grid selection. The handler
        /// returns without changes when no parameter name results, and any exception raised while
        /// collecting or writing is shown in a message box.
        /// </summary>
        private void miCalculateValue_Click_NEW(object sender, EventArgs e)
        {
            string myParameterName = null;
            List<Element> elementsForCalcValue = null;
            // dataGridView is passed as an out argument below, so the call overwrites this
            // starting value.
            DataGridView dataGridView = this.bidBrowser.DataGridView;

            var isMulti = false;
            Category categoryToParameterSelection = null;

            // The call fills every out value from the grid's current state; the trailing true is
            // passed through as it is. When the call returns false, the handler does nothing.
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isMulti, out categoryToParameterSelection, out myParameterName, out elementsForCalcValue, out dataGridView, this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document, true)
               )
            {
                // When isMulti is set, the parameter name from the call is replaced by one the
                // user picks from the visible, not read-only text parameters of
                // categoryToParameterSelection.
                if (isMulti)
                {
                    var selectText = LanguageManager.language.GetString("globalCaptionSelectWhereToCopy");

                    myParameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(
                        this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document
                        , categoryToParameterSelection
                        , String.Empty
                        , ParameterType.Text
                        , selectText);
                }
                // A cancelled picker or a blank name ends the handler before any parameter is read
                // or written.
                if (string.IsNullOrWhiteSpace(myParameterName))
                {
                    return;
                }
                // this part is needed for fixing multiselect in grid view

                if (elementsForCalcValue.Count == 1)
                {
                    // A single element is widened to every element of its category, so a one-row
                    // selection applies the calculation to the whole category. This reads
                    // categoryToParameterSelection, so that value must be set whenever exactly one
                    // element comes back.
                    elementsForCalcValue = this.GetAllElementsAsElementsForCategory((int)categoryToParameterSelection.Id.IntegerValue);
                }

                if (elementsForCalcValue != null)
                    try
                    {
                        // First() throws on an empty list, and the catch at the end turns that
                        // into the message box.
                        Autodesk.Revit.DB.Element firstElement = elementsForCalcValue.First();
                        // Only the first element decides whether the dialog appears and which
                        // StorageType the candidate parameters must have; the other elements are
                        // not checked at this point.
                        Parameter firstParameter = firstElement.GetParameter(myParameterName);
                        Parameter parameter = firstElement.GetParameter(myParameterName);
                        Element elementType = firstElement.Type();
                        if (elementType != null)
                        {
                            try
                            {
                                Parameter typeParameter = ElementInfoCS.GetParameter(elementType, myParameterName);
                                if (typeParameter != null)
                                {
                                    var any1 = typeParameter.StorageType;
                                    var any2 = ElementInfoCS.GetParameter(elementType, myParameterName).StorageType;
                                }
                            }
                            catch { }
                        }
                        // If the first element has no parameter of that name, the handler ends
                        // without a dialog.
                        if (firstParameter != null)
                        {
                            // values is a matrix with one inner list per candidate parameter and
                            // one entry per element, in the order of elementsForCalcValue. For
                            // example, 3 candidate parameters and 5 elements give 3 lists of 5
                            // entries.
                            List<List<object>> values = new List<List<object>>();
                            List<KeyValuePair<string, object>> valuesAsDict = new List<KeyValuePair<string, object>>();
                            if (categoryToParameterSelection != null)
                            {
                                // Candidates are visible instance parameters filtered by the
                                // target's StorageType. They come from the chosen category or,
                                // when none was chosen, from the first element's category.
                                valuesAsDict = InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document, categoryToParameterSelection, parameter.StorageType, false);
                            }
                            else
                            {
                                valuesAsDict = InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document, firstElement.Category, parameter.StorageType, false);
                            }
                            object obj = null;
                            for (int i = 0; i <= valuesAsDict.Count - 1; i++)
                            {
                                List<object> list = new List<object>();
                                foreach (Element element in elementsForCalcValue)
                                {
                                    obj = null;
                                    // A parameter that is missing on the instance is looked up on
                                    // the element's type, so type parameters also supply values.
                                    Parameter myParameter = element.GetParameter(valuesAsDict[i].Key);
                                    if (myParameter == null)
                                    {
                                        Element objToTypeElement = element.Type();
                                        myParameter = objToTypeElement.GetParameter(valuesAsDict[i].Key);
                                    }
                                    if (myParameter != null)
                                    {
                                        // Doubles are read as display strings in display units;
                                        // every other storage type is read through
                                        // GetValueForReading.
                                        if (myParameter.StorageType == StorageType.Double)
                                        {
                                            obj = MyParameterValueCalculator.GetValueAsStringForDisplay(myParameter);
                                        }
                                        else
                                        {
                                            obj = MyParameterValueCalculator.GetValueForReading(myParameter);

                                        }
                                    }
                                    // Missing values become DBNull.Value, so each inner list keeps
                                    // exactly one slot per element and the columns of the matrix
                                    // stay aligned.
                                    if (obj == null)
                                    {
                                        obj = DBNull.Value;
                                    }
                                    list.Add(obj);
                                }
                                values.Add(list);
                            }
                            CalculateValue.CalculateValue calculateValue = new CalculateValue.CalculateValue(valuesAsDict, values, parameter.StorageType);
                            // Values are written only when the dialog closes with OK.
                            if (calculateValue.ShowDialog() == DialogResult.OK)
                            {
                                // The target column is added to the selected parameters before the
                                // values are written, and RefreshDataLIGHT reloads that column
                                // afterwards.
                                AddToSelectedParameters(myParameterName);
                                // SelectedCalculatedValues is read by position: the entry at index
                                // goes to the element at the same position in
                                // elementsForCalcValue.
                                List<object> newValues = calculateValue.SelectedCalculatedValues; //oznaceny radek v tabulce
                                // index counts elements, not successful writes. It advances even
                                // when an element lacks the parameter, which keeps the values
                                // aligned with the elements.
                                int index = 0;
                                foreach (Element element in elementsForCalcValue)
                                {

                                    var myParameter = element.GetParameter(myParameterName);

                                    {
                                        if (myParameter != null)
                                        {


                                            // Integer and Double results arrive as text and are
                                            // parsed. String and ElementId results are cast
                                            // directly, and parameters of any other storage type
                                            // are left unchanged.
                                            switch (myParameter.StorageType)
                                            {
                                                case StorageType.Integer:
                                                    try
                                                    {
                                                        double integer = 0.0;
                                                        var value = newValues[index].ToString();

                                                        // When the current culture groups thousands with a
                                                        // comma, commas are removed before parsing; for
                                                        // example, "1,234.6" becomes "1234.6".
                                                        if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                        {
                                                            value = value.Replace(",", "");
                                                        }

                                                        // Parsing as double and then rounding lets decimal
                                                        // results fill integer parameters. Math.Round's
                                                        // default rounds halves to even, so 12.5 becomes 12
                                                        // and 13.5 becomes 14. Text that can't be parsed
                                                        // leaves the parameter unchanged, and exceptions are
                                                        // swallowed for each element separately.
                                                        var rrr = double.TryParse(value, out integer);
                                                        if (rrr)
                                                        {
                                                            integer = Math.Round(integer, 0);
                                                            int newInt = (int)integer;
                                                            myParameter.Set(newInt);

                                                        }
                                                    }
                                                    catch { }
                                                    break;

                                                case StorageType.Double:
                                                    try
                                                    {
                                                        double doubleValue = 0.0;
                                                        var value = newValues[index].ToString();

                                                        if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                                        {
                                                            value = value.Replace(",", "");
                                                        }
                                                        var rrr = double.TryParse(value, out doubleValue);
                                                        if (rrr)
                                                        {
                                                            // The parsed number is in display units, like the
                                                            // display strings read for doubles above. It is
                                                            // converted to internal units through the
                                                            // parameter's DisplayUnitType before Set.
                                                            doubleValue = MyUnit.CovertToAPI(doubleValue, myParameter.DisplayUnitType);
                                                            myParameter.Set(doubleValue);
                                                        }
                                                    }
                                                    catch { }
                                                    break;
                                                case StorageType.String:
                                                    // A cast that fails here is not caught locally. It
                                                    // reaches the outer catch, which shows the message
                                                    // and skips the remaining elements and the refresh.
                                                    myParameter.Set((string)newValues[index]);
                                                    break;
                                                case StorageType.ElementId:
                                                    myParameter.Set((ElementId)newValues[index]);
                                                    break;

                                                default:
                                                    break;
                                            }

                                        }
                                        index++;
                                    }
                                }
                                RefreshDataLIGHT(myParameterName);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.Message, LanguageManager.language.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
            }
        }

        private bool ManageDefineConnectionActivation(HashSet<ElementInfoCS> selectedElements)
        {
            for (int i = 0; i < selectedElements.Count; i++)
            {
                var category = selectedElements.ElementAt(i).Element.Category.Id.IntegerValue;
            }
            return true;
        }

        /// <summary>
        /// Methoda slouží jako základní naplnění gridView, jen ve speciálních případech může být přepsána v dědičném controlu.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public virtual List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            // The incoming list is discarded; the result holds only the Mark parameter info from
            // GlobalValuesBID. Derived controls can override this method.
            list = new List<ParameterInfo>();
            list.Add(GlobalValuesBID.GetMarkParameterInfo());
            return list;
        }

        /// <summary>
        /// Copies the set from GetSelectedElementInfoCSs into a list, so duplicates are already
        /// removed and the order follows the set's enumeration.
        /// </summary>
        public List<ElementInfoCS> GetSelectedElementInfoCSList()
        {
            var selectedElements = this.GetSelectedElementInfoCSs();
            var elements = new List<ElementInfoCS>();
            foreach (var item in selectedElements)
            {
                elements.Add(item);
            }
            return elements;
        }

        public List<DataGridViewColumn> GetSelectedColumns()
        {
            List<DataGridViewColumn> list = new List<DataGridViewColumn>();
            // Selection is cell-based: a column counts once however many of its cells are
            // selected.
            var selectedCells = this.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                .Select(c => c.OwningColumn).Distinct();
            foreach (var item in selectedCells)
            {
                list.Add(item);
            }
            return list;
        }

        public List<DataGridViewRow> GetAllRows()
        {
            // Returns every row of the grid in its current order, as a new list.
            var allRows = this.bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().Select(row => row).Distinct().ToList();
            return allRows;
        }

        public List<DataGridViewRow> GetSelectedRows()
        {
            // A row counts as selected when any of its cells is selected, and it appears once
            // however many of its cells are selected.
            var selectedRows = this.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>()
            .Select(c => c.OwningRow).Distinct().ToList();
            return selectedRows;
        }
        /// <summary>
        /// Methoda vrací Set vybraných objektů tedy jen ty objekty, které jsou ve výběru aktuální z GridView. 
        /// Nevrací všechny objekty v zadání jako HashSet objektů ElementInfoCS. 
        /// Hlavním účelem je možnost změny jen oznacených objektů na výběru GridView
        /// </summary>
        /// <returns></returns>
        public HashSet<ElementInfoCS> GetSelectedElementInfoCSs()
        {
            // Rows are taken from the selected cells, so a partly selected row is included.
            var selectedRows = this.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>()
            .Select(c => c.OwningRow).Distinct();
            HashSet<ElementInfoCS> elements = new HashSet<ElementInfoCS>();
            foreach (var row in selectedRows)
            {
                // The hidden column "ZALTEZAElementHid" holds the ElementInfoCS of each row.
                // Without that column, the result is empty.
                if (this.bidBrowser.dataGridView.Columns.Contains("ZALTEZAElementHid"))
                {
                    // Rows whose hidden cell holds DBNull are skipped, and the HashSet drops a
                    // wrapper that is added twice.
                    if (row.Cells["ZALTEZAElementHid"].Value is DBNull == false)
                    {
                        var cell = (ElementInfoCS)row.Cells["ZALTEZAElementHid"].Value;
                        elements.Add(cell);
                    }
                }
            }
            return elements;
        }
        /// <summary>
        /// Methoda vrací Set vybraných objektů tedy jen ty objekty, které jsou ve výběru aktuální z GridView. 
        /// Nevrací všechny objekty v zadání jako ListElementů. 
        /// Hlavním účelem je možnost změny jen oznacených objektů na výběru GridView
        /// </summary>
        /// <returns></returns>
        public List<Element> GetSelectedElements()
        {
            // Works like GetSelectedElementInfoCSs but unwraps each wrapper to its model Element
            // and skips wrappers whose Element is null.
            var selectedRows = this.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>()
            .Select(c => c.OwningRow).Distinct();
            List<Element> elements = new List<Element>();
            foreach (var row in selectedRows)
            {
                if (this.bidBrowser.dataGridView.Columns.Contains("ZALTEZAElementHid"))
                {
                    if (row.Cells["ZALTEZAElementHid"].Value is DBNull == false)
                    {
                        var cell = (ElementInfoCS)row.Cells["ZALTEZAElementHid"].Value;
                        if (cell.Element != null)
                        {
                            elements.Add(cell.Element);
                        }
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Najde všechny elementy v browseru
        /// </summary>
        public List<Element> GetGridViewElements()
        {
            // Despite the local name, every row of the grid is read, not only the selected ones.
            List<Element> selectedElements = new List<Element>();

            foreach (DataGridViewRow row in this.bidBrowser.dataGridView.Rows)
            {
                try
                {
                    // Each row has its own try/catch, so a row whose cell can't be cast to
                    // ElementInfoCS is skipped and the loop continues.
                    if (this.bidBrowser.dataGridView.Columns.Contains("ZALTEZAElementHid")
                        && !(row.Cells["ZALTEZAElementHid"].Value is DBNull))
                    {
                        ElementInfoCS eli = (ElementInfoCS)row.Cells["ZALTEZAElementHid"].Value;
                        if (eli.Element != null)
                        {
                            selectedElements.Add(eli.Element);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return selectedElements;
        }

        /// <summary>
        /// Selects in Revit the elements behind all grid rows. The trailing true is passed to
        /// SelectElements, and errors are only written to debug output.
        /// </summary>
        public virtual void SelectGridViewElementsInRevit()
        {
            try
            {
                List<Element> selectedElements = this.GetGridViewElements();
                if (selectedElements != null && selectedElements.Count > 0)
                {
                    Tallenex.Revit.LE.Extentions.Utilities.SelectionUtils.SelectElements(wrapedCommandData.commandData.Application.ActiveUIDocument, selectedElements, true);
                }
            }
            catch (Exception ex)
            {
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        public virtual void SelectAllElementsInRevit()
        {
            try
            {
                // Uses the control's _allElements wrapper list instead of the grid rows. An empty
                // or null list selects nothing.
                var allElements = this.GetAllElements();
                if (allElements != null && allElements.Count > 0)
                {
                    Tallenex.Revit.LE.Extentions.Utilities.SelectionUtils.SelectElements(wrapedCommandData.commandData.Application.ActiveUIDocument, allElements);
                }
            }
            catch (Exception ex)
            {
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Methoda vrací Set objektů ze všech řádků GridView. 
        /// Nevrací objekty modelu ale jen jejich obalené podoby ve formě ElementInfoCS.
        /// </summary>
        /// <returns></returns>
        public HashSet<ElementInfoCS> GetCurrentGridViewRows()
        {
            // Unlike GetGridViewElements, returns the wrappers themselves and keeps wrappers whose
            // Element is null.
            HashSet<ElementInfoCS> elements = new HashSet<ElementInfoCS>();

            foreach (DataGridViewRow row in this.bidBrowser.dataGridView.Rows)
            {
                if (this.bidBrowser.dataGridView.Columns.Contains("ZALTEZAElementHid") &&
                    row.Cells["ZALTEZAElementHid"].Value is DBNull == false)
                {
                    var cell = (ElementInfoCS)row.Cells["ZALTEZAElementHid"].Value;
                    elements.Add(cell);
                }
            }
            return elements;
        }

        protected void AddSpecialColumns()
        {
            // Both hidden columns are kept in the selected parameters exactly once. The row
            // lookups depend on "ZALTEZAElementHid" being present.
            if (!this.selectedParameters.Contains("ZALTEZAElementHid"))
            {
                this.selectedParameters.Add("ZALTEZAElementHid");
            }
            if (!this.selectedParameters.Contains("ZALTEZAElementHIDParameters"))
            {
                this.selectedParameters.Add("ZALTEZAElementHIDParameters");
            }
        }

        /// <summary>
        /// An empty file name falls back to SelectedParameters.xml. LoadSelectedParameters applies
        /// the same rule, so a save and a later load use the same file.
        /// </summary>
        protected void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            if (string.IsNullOrEmpty(this._specifiedParametersFileName))
            {
                ApplicationData.SerializeXml(selectedParameters, "SelectedParameters.xml");
            }
            else
            {
                ApplicationData.SerializeXml(selectedParameters, this._specifiedParametersFileName);
            }
        }
        /// <summary>
        /// Casts whatever DeserializeXml returns to the list type.
        /// </summary>
        public List<ParameterInfo> LoadSelectedParameters()
        {
            if (string.IsNullOrEmpty(this._specifiedParametersFileName))
            {
                return (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), "SelectedParameters.xml");
            }
            return (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), this._specifiedParametersFileName);
        }

        /// <summary>
        /// Writes to the given file name regardless of _specifiedParametersFileName.
        /// </summary>
        public static void SaveSelectedParameters(List<ParameterInfo> selectedParameters, string fileName)
        {
            ApplicationData.SerializeXml(selectedParameters, fileName);
        }

        /// <summary>
        /// Replaces the header text with the localized mlCode string for every selected or grouping
        /// parameter that has an mlCode and a matching column. Grouping parameters are applied
        /// second, so their text wins for a shared column name.
        /// </summary>
        public void SetGridMultiLanguage()
        {
            DataGridView dataGridView = this.bidBrowser.dataGridView;
            // The parameter list is loaded from the XML file only the first time, while it is
            // still null.
            if (this._selectedParametersInfoList == null)
            {
                this._selectedParametersInfoList = this.LoadSelectedParameters();
            }
            if (this._selectedParametersInfoList != null)
            {
                foreach (ParameterInfo parameterInfo in this._selectedParametersInfoList)
                {
                    if (!string.IsNullOrEmpty(parameterInfo.mlCode) && dataGridView.Columns.Contains(parameterInfo.Name))
                    {
                        dataGridView.Columns[parameterInfo.Name].HeaderText = Localization.GetString(parameterInfo.mlCode);
                    }
                }
            }
            if (this.groupingParameters != null)
            {
                foreach (KeyValuePair<string, ParameterInfo> param in this.groupingParameters)
                {
                    if (param.Value != null && !string.IsNullOrEmpty(param.Value.mlCode) && dataGridView.Columns.Contains(param.Value.Name))
                    {
                        dataGridView.Columns[param.Value.Name].HeaderText = Localization.GetString(param.Value.mlCode);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the table built by the last RefreshAllData call. It is null before that call and
        /// after a build that returned null.
        /// </summary>
        public DataTable GetDataTable()
        {
            return this._dataTable;
        }
        /// <summary>
        /// Vrací řádek z grid view, pro daný elementInfo.
        /// </summary>
        /// <param name="elementInfo"></param>
        /// <returns></returns>
        public DataGridViewRow GetRow(ElementInfoCS elementInfo)
        {
            // Matches by FullId, so a different wrapper object for the same element still finds
            // the row. Returns the first match, or null. Indexing the hidden column by name
            // requires that column to exist.
            foreach (DataGridViewRow row in this.bidBrowser.dataGridView.Rows)
            {
                var elementInfoCS = row.Cells["ZALTEZAElementHid"].Value as ElementInfoCS;

                if (elementInfoCS != null && elementInfoCS.FullId == elementInfo.FullId)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Vrací řádek z grid view, pro daný element v modelu
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public DataGridViewRow GetRow(Element element)
        {
            // Matches the model element by UniqueId and returns the first matching row, or null.
            foreach (DataGridViewRow row in this.bidBrowser.dataGridView.Rows)
            {
                var elementInfoCS = row.Cells["ZALTEZAElementHid"].Value as ElementInfoCS;

                if (elementInfoCS != null && element.UniqueId == elementInfoCS.Element.UniqueId)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Naplní set elementInfo ze všech řádků grid view.
        /// </summary>
        public void SetSelectedElements()
        {
            // Replaces selectedElements with the wrappers of every row, not only the selected
            // rows. An exception in one row is logged and the loop continues.
            selectedElements = new HashSet<ElementInfoCS>();
            foreach (DataGridViewRow row in this.bidBrowser.dataGridView.Rows)
            {
                try
                {
                    var element = (row.Cells["ZALTEZAElementHid"].Value as ElementInfoCS);
                    selectedElements.Add(element);
                }
                catch (Exception ex)
                {
                    Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(" aaaaa ", ex);
                }
            }
        }

        public Dictionary<string, ParameterInfo> GetAllParameters()
        {
            return this.allParameters;
        }

        public List<ElementInfoCS> GetAllElements()
        {
            return this._allElements;
        }

        /// <summary>
        /// Builds a map of the categories of all held elements, keyed by category id. The first
        /// Category object for each id is kept. Elements whose category can't be read are skipped
        /// by the inner catch, and a failure outside the loop returns null.
        /// </summary>
        public Dictionary<int, Category> GetAllElementsCategories()
        {
            try
            {
                var allElementsCategories = new Dictionary<int, Category>();
                var elements = this.GetAllElements();
                foreach (var item in elements)
                {
                    try
                    {
                        if (!allElementsCategories.ContainsKey(item.Element.Category.Id.IntegerValue))
                        {
                            allElementsCategories.Add(item.Element.Category.Id.IntegerValue, item.Element.Category);
                        }
                    }
                    catch { }
                }
                return allElementsCategories;
            }
            catch { }
            return null;
        }

        public void SetRowsCountCallBack(object rowCount, EventArgs e)
        {
            try
            {
                // rowCount must box an int; any other value leaves the label unchanged.
                this.labelNumberOfRowsValue.Text = ((int)rowCount).ToString();
            }
            catch { }
        }

        /// <summary>
        /// Returns false and skips bidBrowser.Init when BuildTable returns null. When
        /// extractNewElements is true, _allElements is first collected again from the documents.
        /// </summary>
        public virtual bool RefreshAllData(bool extractNewElements = false)
        {
            //metoda je vycleněna aby nemusela ve formě být v gridview sestavovaný veškerý obsah. Refres data tahá data z Revitu, elementy musí ale existovat, 
            //abychom mohli ze seznamu ElementInfo tahat data do tabulky. Ta se vyvolá automaticky z Initform v konstruktoru. Ale pro refres to je třeba volat explicitně
            //metoda slouží ke komplexnímu znovunačtení tabulky - volá se ip po příliš velké změně. tato metoda neovlivňuje, který sloupec má uživatel vybrán, jde jen o refres
            if (extractNewElements)
            {
                this.ExtractNewElementsForUpdate();
            }

            //Create a table that will work for updates also - contains parameters for each type of element in this instance.
            this.allParameters = new Dictionary<string, ParameterInfo>();
            // These collections are reset before each build and passed by ref, so BuildTable fills
            // them.
            this.hiddenColumns = new HashSet<string>();

            this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
            this.groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable elementsToTable = new ElementsToDataTable(false);
            // Every element's category is added to CategoryNames before the count below decides
            // how CategoryName is set.
            for (int i = 0; i < this._allElements.Count; i++)
            {
                this.CategoryNames.Add(this._allElements[i].Category);
            }
            // One category sets CategoryName to " - " plus that name, and several categories set
            // it to an empty string and mark _isMultipleCategories. With no categories, both
            // values keep their earlier state.
            if (this.CategoryNames.Count == 1)
            {
                this.CategoryName = " - " + this.CategoryNames.ElementAt(0);
                this._isMultipleCategories = false;
            }
            else if (this.CategoryNames.Count > 1)
            {
                this.CategoryName = "";
                this._isMultipleCategories = true;
            }

            // The false and true arguments are passed through as they are.
            this._dataTable = elementsToTable.BuildTable(this._allElements, this.hiddenColumns,
                ref this.allParameters, ref this.commonParameters, this._allDocuments, false, true, ref this.groupingParameters);

            if (this._dataTable == null)
                return false;

            // selectedParameters is passed in, so the user's column choice carries over the
            // rebuild.
            this.bidBrowser.Init(this.wrapedCommandData.commandData, this._dataTable, this.selectedParameters, (BidBrowserControler)controler);
            return true;
        }

        /// <summary>
        /// Records the category of every current wrapper, then clears _allElements and collects
        /// every non-type element of those categories from each document in _allDocuments. When no
        /// category is found, the list is left untouched. Exceptions are swallowed, so a failure
        /// partway can leave the list partly filled.
        /// </summary>
        private void ExtractNewElementsForUpdate()
        {
            try
            {
                if (this.selectedCategories == null)
                {
                    this.selectedCategories = new Dictionary<string, Category>();
                }
                foreach (var item in this._allElements)
                {
                    if (item != null && item.Element != null && item.Element.Category != null && item.Element.Category.Id != null)
                    {
                        // Categories are keyed by name, so the first Category object for a name is
                        // kept and its Id is used to filter every document.
                        if (!this.selectedCategories.ContainsKey(item.Element.Category.Name))
                            this.selectedCategories.Add(item.Element.Category.Name, item.Element.Category);
                    }
                }
                if (this.selectedCategories != null && this.selectedCategories.Count > 0)
                {
                    this._allElements.Clear();
                    foreach (var item in this.selectedCategories)
                    {//Musím obnovit modelové elementy pro každou vazbu a kategorii.
                        if (item.Value != null && item.Value.Id != null)
                        {
                            foreach (var doc in this._allDocuments)
                            {
                                FilteredElementCollector collector = new FilteredElementCollector(doc);
                                foreach (Autodesk.Revit.DB.Element element in collector.OfCategoryId(item.Value.Id).WhereElementIsNotElementType())
                                {
                                    var einfo = new ElementInfoCS(element, true);
                                    // Elements from a document whose PathName differs from the
                                    // active document's are marked ReadOnly.
                                    if (this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                                    {
                                        einfo.ReadOnly = true;
                                    }
                                    this._allElements.Add(einfo);
                                }
                            }
                        }
                    }
                    // Cleared so that the next extraction uses only the categories of the newly
                    // collected elements.
                    this.selectedCategories.Clear();
                }
            }
            catch { }
        }



    }
}

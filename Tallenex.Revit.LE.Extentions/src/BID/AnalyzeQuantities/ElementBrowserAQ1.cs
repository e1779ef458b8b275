/*
 * Builds a quantity analysis over Revit elements. Each element becomes one row of a DataTable;
 * rows are grouped by the fields that the controller returns, and the grid shows one read-only row
 * per group. Each group row holds a count and, for every chosen column, either a sum or the single
 * value all its elements share. The call path is Init, then InitNew, then InitData, then Agregate,
 * which ends by handing the grouped table to bidBrowser.Init. Agregate runs again over the shared
 * _allElementsTable after grouping fields are configured, after the column chooser closes with OK,
 * and on RefreshConfiguration. Cell formatting colours grid columns by how their parameter appears
 * among _schedulableFields.
 */
using System;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Tallenex.Gui.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Xml.Schema;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Serializations;
using Tallenex.Revit.LE.Extentions.Common.EventHandlers;
using ElementFilter = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter;

namespace Tallenex.Revit.LE.Extentions.BID.AnalyzeQuantities
{
    public class ElementBrowserAQ1 : ElementBrowserModify2
    {
        /// <summary>
        /// Set once when the class loads, from GetColor; it marks columns whose parameter has no
        /// matching schedulable field.
        /// </summary>
        public static System.Drawing.Color notSchedulableFieldColor = GetColor();
        /// <summary>
        /// Opaque dark yellow, used for grouping columns that are schedulable but whose parameter
        /// id is listed in GlobalConstantsBid.ScheduleNoFiltersparameters.
        /// </summary>
        public static System.Drawing.Color notFilterableSchedulaleFieldColor = System.Drawing.Color.FromArgb(0xcc, 0xcc, 000);
        /// <summary>
        /// One row per element, with the extra res_ columns added in InitData. Agregate reads it as
        /// the source for every grouping, and bidBrowser_AfterConfigureParameter may replace it
        /// with a refilled table.
        /// </summary>
        public DataTable _allElementsTable;
        /// <summary>
        /// Matched by parameter id in DataGridView_CellFormatting. If it is null, the Any call
        /// throws and the outer catch leaves the cell unstyled.
        /// </summary>
        public IList<SchedulableField> _schedulableFields;

        /// <summary>
        /// Colours a cell by its column's parameter. For a grouping column, the grouping parameter
        /// with the same name is checked first: if no schedulable field has its id, the cell gets
        /// notSchedulableFieldColor; if its id is in the no-filter list, it gets the yellow.
        /// Otherwise the selected-parameter columns are checked for the first case only. Any
        /// exception leaves the default style.
        /// </summary>
        public override void DataGridView_CellFormatting(Object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                // The inner try/catch lets a failure in the grouping check still fall through to
                // the selected-parameter check below.
                if (bidBrowser.GroupFields.Contains(bidBrowser.DataGridView.Columns[e.ColumnIndex].Name))
                {
                    try
                    {
                        foreach (KeyValuePair<String, ParameterInfo> kvp in groupingParameters)
                        {
                            if (kvp.Value.Name == bidBrowser.DataGridView.Columns[e.ColumnIndex].Name)
                            {
                                // Fields whose ParameterId is InvalidElementId are skipped, so
                                // only real parameter ids count as schedulable matches.
                                if (!_schedulableFields.Any(x => ((x.ParameterId != ElementId.InvalidElementId) && (x.ParameterId.IntegerValue == kvp.Value.ParameterId))))
                                {
                                    // A ParameterId of -181818 returns without any colour, so
                                    // those columns keep the default style.
                                    if (kvp.Value.ParameterId != -181818)
                                        e.CellStyle.BackColor = notSchedulableFieldColor;
                                    return;
                                }
                                // Reached only when the parameter is schedulable. A grouping
                                // column that is neither unschedulable nor in this list falls
                                // through to the loop below.
                                if (GlobalConstantsBid.ScheduleNoFiltersparameters.Contains(kvp.Value.ParameterId))
                                {
                                    e.CellStyle.BackColor = notFilterableSchedulaleFieldColor;
                                    return;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // Same schedulability test as above, applied to the user's chosen columns. This
                // loop never applies the no-filter colour.
                foreach (ParameterInfo parInfo in SelectedParametersInfoList)
                {
                    if (parInfo.Name == bidBrowser.DataGridView.Columns[e.ColumnIndex].Name)
                    {
                        if (!_schedulableFields.Any(x => ((x.ParameterId != ElementId.InvalidElementId) && (x.ParameterId.IntegerValue == parInfo.ParameterId))))
                        {
                            if (parInfo.ParameterId != -181818)
                                e.CellStyle.BackColor = notSchedulableFieldColor;
                            return;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Declared but not raised by any code shown here.
        /// </summary>
        public event System.EventHandler SelectedCategoriesChanged;

        /// <summary>
        /// Prefix for the file of selected parameters, kept apart from the grouping file prefix
        /// below.
        /// </summary>
        public string selectedParametersFilePreffix = "spap_";

        public string groupingFilePreffix = "groupingap_";
        /// <summary>
        /// Copied onto the grouping button every time Agregate rebuilds the grid.
        /// </summary>
        public bool ButtonConfigureGroupingEnabled = true;

        /// <summary>
        /// Turns the cell selection into rows. Each selected cell yields its OwningRow, and
        /// Distinct removes the repeats left when several cells of one row are selected.
        /// </summary>
        public List<DataGridViewRow> GetSelectedRows()
        {
            List<DataGridViewRow> selectedRows =
                bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct()
                    .ToList();
            return selectedRows;
        }

        #region GetColor
        /// <summary>
        /// Passes fixed values through HSVtoRGB. If any step throws, for example because
        /// Color.FromArgb gets a component outside 0–255, the catch returns a fixed opaque colour
        /// instead.
        /// </summary>
        public static System.Drawing.Color GetColor()
        {
            double r, g, b;
            System.Drawing.Color color;
            try
            {
                r = 255;
                g = 159;
                b = 159;
                ElementBrowserAQ1.HSVtoRGB(ref r, ref g, ref b, 0.0, 240, 195);
                color = System.Drawing.Color.FromArgb((int)r, (int)g, (int)b);
            }
            catch
            {
                return System.Drawing.Color.FromArgb(0xff, 0xff, 0x9f, 0x9f);
            }

            return color;
        }
        /// <summary>
        /// Same pattern as GetColor with other HSV inputs and the same fixed fallback colour.
        /// </summary>
        public static System.Drawing.Color GetColor2()
        {
            double r, g, b;
            System.Drawing.Color color;
            try
            {
                r = 234;
                g = 234;
                b = 0;
                ElementBrowserAQ1.HSVtoRGB(ref r, ref g, ref b, 40, 240, 110);
                color = System.Drawing.Color.FromArgb((int)r, (int)g, (int)b);
            }
            catch
            {
                return System.Drawing.Color.FromArgb(0xff, 0xff, 0x9f, 0x9f);
            }
            return color;
        }

        // Function getting RGB values from HSV
        public static void HSVtoRGB(ref double r, ref double g, ref double b, double h, double s, double v)
        {
            int i = 0;
            double f = 0.0, p = 0.0, q = 0.0, t = 0.0;
            if (s == 0)
            {
                // achromatic (grey)
                r = v;
                g = v;
                b = v;
                return;
            }
            h = h / 60; // sector 0 to 5
            // Any sector other than 0 to 4 goes to the default branch, including 5 and the values
            // from h of 360 or more and from negative h.
            i = (int)Math.Floor(h);
            f = h - i; // fractional part of h
            // p, q and t are v scaled down by saturation. f moves the colour inside the sector, so
            // q falls and t rises as h grows within it.
            p = v * (1 - s);
            q = v * (1 - s * f);
            t = v * (1 - s * (1 - f));
            switch (i)
            {
                case 0:
                    r = v;
                    g = t;
                    b = p;
                    break;
                case 1:
                    r = q;
                    g = v;
                    b = p;
                    break;
                case 2:
                    r = p;
                    g = v;
                    b = t;
                    break;
                case 3:
                    r = p;
                    g = q;
                    b = v;
                    break;
                case 4:
                    r = t;
                    g = p;
                    b = v;
                    break;
                default: // case 5:
                    r = v;
                    g = p;
                    b = q;
                    break;
            }
        }
        #endregion

        #region InIt

        public ElementBrowserAQ1() : base() { }

        /// <summary>
        /// Subscribes to AfterConfigureQuantity so that newly added grouping fields refill the
        /// table, then defers to InitNew. Each call adds another subscription.
        /// </summary>
        public override bool Init(ExternalCommandData commandData, List<Document> allDocuments,
            List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            bidBrowser.AfterConfigureQuantity += this.bidBrowser_AfterConfigureParameter;
            return this.InitNew(commandData, allDocuments,
                elements, selectedElements);
        }

        /// <summary>
        /// Resets the parameter dictionaries and works out _selectedCategories. These come either
        /// from the given elements or, when there are none, from a category prompt. It creates the
        /// element manager once, then builds the grid through InitData. It returns false only when
        /// the category prompt is cancelled.
        /// </summary>
        public override bool InitNew(ExternalCommandData commandData, List<Document> allDocuments,
            List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;
            _allDocuments = allDocuments;
            _selectedCategories = new List<Category>();

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            // A copy of the freshly emptied allParameters, so both dictionaries start empty and
            // separate.
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            if (elements.Count == 0)
            {
                // The progress window is hidden while the category dialog is open and shown again
                // after it closes.
                if (Progress.IsShown)
                    Progress.Hide();
                if (!InitFromEmptySelection(allDocuments, ref elements))
                    return false;
                Progress.Show(false);
            }
            else
            {
                //SET _selectedCategories
                var categoryCodes =
                    elements.Select(eli => new { eli, elem = eli.Element })
                        .Select(x => new { x, cat = (x.elem.Category != null) ? (x.elem.Category) : null })
                        .Select(x => new { x, code = (x.cat != null) ? (x.x.elem.Category.Id.IntegerValue) : 0 })
                        .Where(x => (x.x.cat != null) && (x.code != 0))
                        .Select(x => x.code).Distinct();
                _selectedCategories = new List<Category>();
                foreach (int code in categoryCodes)
                {
                    // Each id is cast to BuiltInCategory and looked up in the active document's
                    // category settings, even when the element comes from another document.
                    BuiltInCategory builtInCategory = (BuiltInCategory)code;
                    Category category = commandData.Application.ActiveUIDocument.Document.Settings.Categories[builtInCategory];
                    _selectedCategories.Add(category);
                }
            }

            _allElements = elements;
            bidBrowser.SortDataEvent += this.SortData;

            // The element manager and its selection function are created only on the first InitNew
            // of this instance.
            if (_bem == null)
            {
                _bem = new BidBrowserElementManagerModify2(bidBrowser, "AGAElementHid", commandData,
                    pnDynamicSection);
                _bem.GenerateElementSelectionFunction();
            }

            return InitData(elements, allDocuments);
        }
        /// <summary>
        /// Shows the multi-select category dialog, preset to the current categories. On OK it
        /// replaces _selectedCategories and hands back a new empty element list through the ref
        /// parameter. It returns true on OK even when no category was picked, and false when
        /// cancelled, leaving both untouched.
        /// </summary>
        protected override bool InitFromEmptySelection(List<Document> allDocuments, ref List<ElementInfoCS> elements)
        {
            GC.Collect();
            ModifyElementsCategories modifyElementsCategories = new ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document);
            modifyElementsCategories.preselectedCategories = _selectedCategories;
            modifyElementsCategories.multiSelect = true;
            Boolean dialogResult = modifyElementsCategories.PromptSelectCategory();
            if (dialogResult)
            {
                List<Category> selectedCategories = modifyElementsCategories.selectedCategories;
                _selectedCategories = new List<Category>();
                elements = new List<ElementInfoCS>();
                if (selectedCategories != null && selectedCategories.Count > 0)
                {
                    foreach (Category category in selectedCategories)
                    {
                        try
                        {
                            _selectedCategories.Add(category);
                        }
                        catch
                        {
                        }
                    }
                    return true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Overload that takes an optional SelectCategoryModify2 dialog, creating one when none is
        /// given. With no elements it shows the dialog and takes its CategoryElements, adding each
        /// to selectedElements, where the HashSet ignores repeats. It returns false on cancel. It
        /// does not set _allElements or subscribe to AfterConfigureQuantity.
        /// </summary>
        public override bool Init(ExternalCommandData commandData, List<Document> allDocuments,
            List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 form)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;

            if (elements.Count == 0)
            {
                if (form == null)
                    form = new SelectCategoryModify2(commandData);
                form.ShowDialog();
                if (form.DialogResult == System.Windows.Forms.DialogResult.OK)
                {

                    elements = form.CategoryElements;
                    foreach (ElementInfoCS eli in elements)
                        selectedElements.Add(eli);
                }
                else return false;
            }

            return InitData(elements, allDocuments);
        }

        /// <summary>
        /// Rebuilds the per-element table from scratch, adds the helper columns, fills them per row
        /// and then aggregates. It always returns true. A null allDocuments keeps the documents
        /// already stored.
        /// </summary>
        public bool InitData(List<ElementInfoCS> elements, List<Document> allDocuments)
        {
            if (allDocuments != null)
                _allDocuments = allDocuments;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            var ildo = new ElementsToDataTable(false);
            GC.Collect();
            // BuildTable fills the dictionaries passed by ref: allParameters, commonParameters and
            // groupingParameters. Grouping and cell formatting later read these.
            _allElementsTable = ildo.BuildTable(elements, hiddenColumns, ref allParameters,
                ref commonParameters, _allDocuments, false, true, ref groupingParameters);
            _allElementsTable.TableName = "Main";
            GC.Collect();
            // res_ElementTypeFullId lets Agregate tell whether a group holds a single element
            // type. res_NestLevel is registered as a parameter in Agregate so it can be shown or
            // grouped.
            _allElementsTable.Columns.Add("res_ElementTypeFullId");
            _allElementsTable.Columns.Add("res_NestLevel", typeof(int));
            _allElementsTable.Columns.Add("res_Quantity", typeof(int));
            // A row whose element or type cannot be resolved is skipped by the empty catch,
            // leaving its helper columns DBNull.
            foreach (DataRow dataRow in _allElementsTable.Rows)
                try
                {
                    var eli = dataRow["AGAElementHid"] as ElementInfoCS;
                    var elementTypeAsElement = ElementInfoCS.GetObjectTypeAsElement(eli.Element, null);
                    var elementTypeAsElementCs = new ElementInfoCS(elementTypeAsElement, false);
                    elementTypeAsElementCs.SetFullId();
                    dataRow["res_ElementTypeFullId"] = elementTypeAsElementCs.FullId;
                    dataRow["res_NestLevel"] = ElementInfoCS.GetNestLevel(eli.Element);
                }
                catch
                {
                }
            Agregate(_allElementsTable);
            return true;
        }

        #endregion

        /// <summary>
        /// Groups the element table into one row per distinct combination of grouping fields and
        /// fills that table with counts and column values. It then hands the result to bidBrowser
        /// as _dataTable. If the grouping fields fail as a sort twice with an
        /// ElementInfoControlerAQ1 controller, it returns without changing the grid.
        /// </summary>
        private void Agregate(DataTable dtAllElements)
        {
            GC.Collect();
            bool isFirstTry = false;
            string[] parSortBy;
            while (true)
            {
                String filterSelected = "";

                // With exactly one category selected, that category's id is set on the
                // controller's default configuration before the grouping fields are read.
                if ((_selectedCategories != null) && (_selectedCategories.Count == 1))
                {
                    ElementInfoControlerModify2 elementInfoControler =
                        controler as ElementInfoControlerModify2;
                    if ((elementInfoControler != null) && (elementInfoControler.DefaultConfiguration != null))
                        elementInfoControler.DefaultConfiguration.SetCategoryData(_selectedCategories[0].Id.IntegerValue);
                }
                // Returns the grouping field names and, through the out parameter, the same fields
                // as a DataView sort string. An empty string means no grouping.
                parSortBy = controler.GetFilterSelectedFields(out filterSelected, dtAllElements);

                if (filterSelected == "")
                    break;
                try
                {
                    // Setting Sort throws IndexOutOfRangeException when a named field is not a
                    // column of the table, and that is the case the catch handles.
                    dtAllElements.DefaultView.Sort = filterSelected;
                    break;
                }
                catch (IndexOutOfRangeException)
                {
                    // Deleting the controller's file and looping once gives
                    // GetFilterSelectedFields a second chance. isFirstTry blocks further retries.
                    if (!isFirstTry)
                    {
                        ElementInfoControlerAQ1 elementInfoControler =
                            controler as ElementInfoControlerAQ1;
                        // Only an ElementInfoControlerAQ1 can delete its file, so any other
                        // controller stops retrying and grouping goes on with those returned
                        // fields that are still columns of the table.
                        if (elementInfoControler == null)
                        {
                            parSortBy = parSortBy.Where(x => dtAllElements.Columns.Contains(x)).ToArray();
                            break;
                        }
                        else
                        {
                            elementInfoControler.DeleteFile();
                            isFirstTry = true;
                            continue;
                        }
                    }
                    else return;
                }
            }
            // One row per distinct combination of the sort fields; these rows are the groups shown
            // in the grid. parSortBy comes from the last GetFilterSelectedFields call, and if
            // every retry failed the method has already returned. With no grouping fields the
            // controller returns no list, and one group holds every row.
            if (parSortBy == null)
                parSortBy = new string[0];
            // ToTable(true, fields) keeps only the grouping columns and removes duplicate
            // combinations. For example, walls with types A, A, B grouped by type give two group
            // rows.
            DataTable dtGroups = parSortBy.Length > 0 ? dtAllElements.DefaultView.ToTable(true, parSortBy) : new DataTable();
            if (parSortBy.Length == 0)
                dtGroups.Rows.Add(dtGroups.NewRow());

            dtGroups.TableName = "Groups";

            // The columns to show come from the saved selection file. If it cannot be loaded, the
            // file is refreshed and loaded again.
            var specialFields = LoadSelectedParameters();
            if (specialFields == null)
            {
                RefreshSelectedParameters(_specifiedParametersFileName);
                specialFields = LoadSelectedParameters();
            }
            dtGroups.Columns.Add("res_Quantity", typeof(int));
            // The quantity and nest-level entries are added to allParameters only when missing, so
            // reruns of Agregate do not add them twice.
            if (!allParameters.ContainsKey("res_Quantity"))
                allParameters.Add("res_Quantity", GlobalValuesBID.GetQuantityParameterInfo());
            if (!allParameters.ContainsKey("res_NestLevel"))
                allParameters.Add("res_NestLevel", new ParameterInfo("res_NestLevel", StorageType.Integer, "globalCaptionNestLevel"));
            if (!dtGroups.Columns.Contains("AGAElementHid"))
                dtGroups.Columns.Add("AGAElementHid", typeof(ElementInfoCS));
            // Null entries are skipped, and a column that already exists, such as a grouping
            // field, is not added again.
            foreach (ParameterInfo item in specialFields)
            {
                if (item != null)
                    if (!(dtGroups.Columns.Contains(item.Name)))
                        dtGroups.Columns.Add(item.Name);
            }
            DataView dtView = null;
            DataTable tbl = null;
            // Localized text written into a cell when the group's elements disagree on a value.
            string stringForAny = Mui.Localization.GetString("globalCaptionVaries");
            foreach (DataRow rowG in dtGroups.Rows)
            {
                string filterEqualitySelected = "";
                // GetString4RowFilter turns each grouping value of this group row into a RowFilter
                // condition, which selects the group's elements from the full table.
                foreach (string key in parSortBy)
                    filterEqualitySelected = filterEqualitySelected + " AND " + DataSetUtilities.GetString4RowFilter(key, rowG[key]);
                // Each key adds " AND " plus one condition, so the first five characters are
                // removed; with no keys the filter stays empty and the group holds every row.
                if (filterEqualitySelected.Length > 0)
                    filterEqualitySelected = filterEqualitySelected.Substring(5);
                dtView = new DataView(dtAllElements, filterEqualitySelected, "", DataViewRowState.CurrentRows);
                // The count is the number of element rows matching the group. For the A, A, B
                // example, group A gets 2 and group B gets 1.
                rowG["res_Quantity"] = dtView.Count;
                foreach (ParameterInfo parInfo in specialFields)
                {
                    // Skipping the quantity caption keeps the count just written from being
                    // overwritten by the Total sum or the distinct-value logic.
                    if ((parInfo != null) && (parInfo.mlCode != "globalCaptionQuantity"))
                        if (dtView.Table.Columns.Contains(parInfo.Name))
                        {
                            //U KeyValue se pise kako se racuna Value, po difoltu se uzima da se racuna razlicito
                            if (KeyValue.GetItemValueAsBoolean(parInfo.KeyValueList, "Total"))
                            {
                                double temp = 0;
                                foreach (DataRowView view in dtView)
                                    try
                                    {
                                        temp += Convert.ToDouble(view[parInfo.Name]);
                                    }
                                    catch { }
                                rowG[parInfo.Name] = temp;
                            }
                            else
                            {
                                // A single distinct value across the group is copied as is. Two or
                                // more distinct values, or none at all when the group is empty,
                                // give the "varies" text.
                                tbl = dtView.ToTable(true, new string[] { parInfo.Name });
                                if (tbl.Rows.Count == 1)
                                    rowG[parInfo.Name] = tbl.Rows[0][parInfo.Name];
                                else
                                    rowG[parInfo.Name] = stringForAny;
                            }
                        }
                }
                // When every element in the group has the same type FullId, the group row gets
                // that type as its AGAElementHid. The type is used only if it belongs to the
                // active UI document; otherwise the cell stays empty.
                DataTable tbl2 = dtView.ToTable(true, new string[] { "res_ElementTypeFullId" });
                if (tbl2.Rows.Count == 1)
                {
                    var fs = dtView[0]["AGAElementHid"] as ElementInfoCS;
                    Element ftype = ElementInfoCS.GetObjectTypeAsElementType(fs.Element);
                    if ((ftype != null))
                    {
                        if (DocumentManager.IsActiveUIDocument(commandData.Application, ftype.Document))
                            rowG["AGAElementHid"] = new ElementInfoCS(ftype, true);
                    }
                }
            }
            _dataTable = dtGroups;

            if (_dataTable == null)
                return;

            // Rebuilt from the loaded column list so that the grid shows exactly these columns, in
            // this order.
            selectedParameters= new List<string>();
            foreach (ParameterInfo parInfo in specialFields)
            {
                selectedParameters.Add(parInfo.Name);
            }

            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

            bidBrowser.buttonConfigureGrouping.Enabled = ButtonConfigureGroupingEnabled;
            // Group rows are aggregates rather than elements, so the grid is made read-only.
            bidBrowser.dataGridView.ReadOnly = true;
            BidBrowserElementManagerModify2 browserManager = new BidBrowserElementManagerModify2(bidBrowser, "AGAElementHid",
                commandData, pnDynamicSection);
            // The context menu is generated only on the first Agregate run of this instance,
            // although a new element manager is built on every run.
            if (!_isMenuGenerated)
            {
                browserManager.GenerateMenuDl();
                _isMenuGenerated = true;
            }
            GC.Collect();
        }

        private bool _isMenuGenerated;

        /// <summary>
        /// Runs after grouping fields are configured. If the new selection adds field groups that
        /// were not loaded before, the element table is refilled for those groups. Either way the
        /// data is aggregated again, and any exception still leads to an aggregation of the current
        /// table.
        /// </summary>
        public void bidBrowser_AfterConfigureParameter(object sender, EventArgs e)
        {
            try
            {
                ElementFilterSelected filterSelected;
                ElementFilter filter;
                bidBrowser._controler.GetFilter(out filter, out filterSelected);
                ElementInfoCS.ElementFieldGroups flgGrouping =
                    bidBrowser.GetNewlyAddedGroups(filterSelected.Groups);
                if (flgGrouping != ElementInfoCS.ElementFieldGroups.None)
                {
                    var dt = new ElementsToDataTable(false);
                    // These dictionaries are local, so the refill does not change allParameters,
                    // hiddenColumns or commonParameters.
                    var allParameters2 = new Dictionary<string, ParameterInfo>();
                    var hiddenColumns2 = new HashSet<string>();

                    var commonParameters2 = new Dictionary<string, ParameterInfo>(allParameters2);

                    _allElementsTable = dt.RefillDataTable(_allElements, hiddenColumns2, ref allParameters2, ref commonParameters2,
                        _allDocuments, true,
                        _allElementsTable, flgGrouping, _allDocuments);
                }
                Agregate(_allElementsTable);
            }
            catch (Exception)
            {
                Agregate(_allElementsTable);
            }
        }

        /// <summary>
        /// Ignores the given list and always returns a new list with the quantity column followed
        /// by the mark column.
        /// </summary>
        public override List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            list = new List<ParameterInfo>();
            list.Add(GlobalValuesBID.GetQuantityParameterInfo());
            list.Add(GlobalValuesBID.GetMarkParameterInfo());
            return list;
        }


        /// <summary>
        /// Sets the controller to an ElementInfoControlerModify2 before the base initialisation
        /// runs. It hides the change-value menu item, since the aggregated grid is read-only, and
        /// hooks the empty DataUpdate handler.
        /// </summary>
        public override void Init(string specifiedParametersFileName)
        {
            controler = new ElementInfoControlerModify2();
            base.Init(specifiedParametersFileName);
            bidBrowser.GridContextMenu.Items["menuItemChangeValue"].Visible = false;
            bidBrowser.DataUpdate += this.bidBrowser_DataUpdate;
        }

        private void bidBrowser_DataUpdate(object sender, EventArgs e)
        {
        }

        #region GenericButton 

        /// <summary>
        /// Saves the grid's UI state, runs the column chooser and, only after OK, aggregates again
        /// and restores that state.
        /// </summary>
        public override void GenericButton_Click(object sender, EventArgs e)
        {
            bool needRefreshData = false;
            bidBrowser.CollectUiData();
            RunGeneric(ref needRefreshData);
            if (needRefreshData)
            {
                Agregate(_allElementsTable);
                bidBrowser.SetUiData();
            }
        }

        /// <summary>
        /// Runs the button generic.
        /// </summary>
        /// <param name="needRefreshData">if set to <c>true</c> [need refresh data].</param>
        private void RunGeneric(ref bool needRefreshData)
        {
            // The rows visible before the dialog are captured first so that the same elements can
            // be filtered back in after the grid is rebuilt.
            SelectedParametersInfoList = null;
            var selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
            var form =
                 new SelectElementsForm4Agregation(allParameters, commonParameters,
                    LoadSelectedParameters(), ref _allElementsTable);
            FormsUtilities fUtilities;
            fUtilities = new FormsUtilities();
            fUtilities.KeyFieldName = "Description";
            // Typing in the available-parameters grid moves the current cell by matching the
            // Description column.
            form.dgAvailable.KeyPress += new KeyPressEventHandler(fUtilities.DataGridView_SetCurrentCell);
            form.ShowDialog();
            if (form.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                needRefreshData = true;
                #region GetListOfParameterInfo
                var parInfoList = new List<ParameterInfo>();

                // Each chosen row becomes a ParameterInfo whose only KeyValue entry is "Total".
                // Quantity is always totalled; other columns follow the Total checkbox, and a
                // DBNull cell counts as false.
                foreach (DataGridViewRow row in form.dgSelected.Rows)
                {
                    ParameterInfo parInfo = row.Cells["ParameterInfo"].Value as ParameterInfo;
                    if (parInfo.Name == "res_Quantity")
                    {
                        var ilist = new List<KeyValue>();
                        KeyValue.AddItem(ref ilist, "Total", true.ToString());
                        parInfo.KeyValueList = ilist;
                    }
                    else
                    {
                        var ilist = new List<KeyValue>();
                        bool isTotal = false;
                        if (!(row.Cells["Total"].Value is System.DBNull))
                            isTotal = (bool)row.Cells["Total"].Value;
                        KeyValue.AddItem(ref ilist, "Total", isTotal.ToString());
                        parInfo.KeyValueList = ilist;
                    }
                    parInfoList.Add(parInfo);
                }
                // The choice is saved before the lists are updated, so the next
                // LoadSelectedParameters, including the one in Agregate, reads it.
                this.SaveSelectedParameters(parInfoList);
                SelectedParametersInfoList = parInfoList;
                selectedParameters = new List<string>(parInfoList.Select(x => x.Name));
                AddSpecialColumns();
                #endregion GetListOfParameterInfo


                // Rebinds the current grouped table with the new column list. GenericButton_Click
                // then aggregates again so the new columns are filled.
                bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);
                #region SelectedRows
                if ((selectedElementsFromCurrentGridView != null) && (selectedElementsFromCurrentGridView.Count > 0))
                    try
                    {
                        // Keeps only rows whose AGAElementHid was among the rows visible before.
                        // Any failure here is ignored and leaves every row visible.
                        bidBrowser.FilterRows((row=>selectedElementsFromCurrentGridView.Contains(
                                                                        (ElementInfoCS)((DataRow)row)["AGAElementHid"])));
                    }
                    catch
                    {
                    }
                #endregion SelectedRows
                ElementInfoControlerAQ1 elementInfoControler =
                    controler as ElementInfoControlerAQ1;
                if (elementInfoControler != null)
                {
                    // Fields returned here are removed from the saved grouping fields, and the
                    // remaining fields are serialized back in their original order.
                    var listPars = elementInfoControler.CheckFilterSelected4Delete(parInfoList);
                    if (listPars.Count > 0)
                    {
                        var parFilter = elementInfoControler.GetFilterSelectedFields(out _, null);

                        var parFilterOld = new List<string>();
                        foreach (var par in parFilter)
                        {
                            if (!listPars.Contains(par))
                                parFilterOld.Add(par);
                        }
                        ElementInfoControlerAQ1.SerializeSelected(parFilterOld);
                    }

                }
            }
        }
        #endregion GenericButton 
        #region OverriddenMethods 
        /// <summary>
        /// Unsubscribes itself on the first tree selection, so it runs once per subscription and
        /// clears the selected elements.
        /// </summary>
        public override void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
        {
            bidBrowser.TreeAfterSelect -= this.bidBrowser_TreeAfterSelect;
            selectedElements.Clear();
        }
        /// <summary>
        /// Asks for categories again. Hosted in FormAnalyseQuantities1, it selects the chosen
        /// categories' elements in Revit and closes the form with RefreshData, so the host can
        /// rebuild. Otherwise it rebuilds in place from _allElements, which the prompt has just
        /// replaced with an empty list.
        /// </summary>
        public override void GenericButton1_Click(object sender, EventArgs e)
        {
            bidBrowser.CollectUiData();
            if (InitFromEmptySelection(_allDocuments, ref _allElements))
            {
                FormAnalyseQuantities1 baseForm = this.FindForm() as FormAnalyseQuantities1;
                if (baseForm != null)
                {
                    SelectionUtils.SelectElementsInDocument(this.commandData.Application.ActiveUIDocument,
                            _selectedCategories, true);
                    baseForm.ExitCode = FormAnalyseQuantities1.ExitCodes.RefreshData;
                    baseForm.Close();
                }
                else
                {
                    InitData(_allElements, _allDocuments);
                    bidBrowser.SetUiData();
                }
            }
        }
        private void SortData(object sender, BidBrowserSortDataEventArgs e)
        {
            // Sorting is delegated to a shared numeric-aware sort, hooked up in InitNew through
            // SortDataEvent.
            Utilities.Utilities.SortDataNumeric(this, e);
        }
        /// <summary>
        /// Overridden with no body, so selecting all grid elements in Revit does nothing in this
        /// browser.
        /// </summary>
        public override void SelectAllElementsInRevit()
        {
        }
        /// <summary>
        /// Also empty, so selecting the grid's elements in Revit does nothing here either.
        /// </summary>
        public override void SelectGridViewElementsInRevit()
        {
        }
        #endregion OverriddenMethods

        /// <summary>
        /// Aggregates again so that the grouped table matches the current configuration before the
        /// base refresh runs.
        /// </summary>
        public override void RefreshConfiguration()
        {
            Agregate(_allElementsTable);
            base.RefreshConfiguration();
        }
    }
}

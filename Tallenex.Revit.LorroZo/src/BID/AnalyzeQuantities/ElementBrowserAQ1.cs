/*
 * Builds a quantity-analysis grid for Revit elements. Elements are first flattened into one row
 * per element, then grouped into one row per distinct combination of the controller's filter
 * fields. Each group row holds a count, sums for columns flagged Total, and either a shared value
 * or a localized "varies" caption for the other columns. Initialization either derives categories
 * from the incoming elements or prompts for them. InitData then builds the element table, and
 * Agregate derives the group table and hands it to bidBrowser. The parameter dialog, grouping
 * changes and configuration refresh re-run Agregate over the stored _allElementsTable, so
 * _dataTable is always rebuilt from that shared source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Tallenex.Gui.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Common.EventHandlers;
using Tallenex.Revit.LorroZo.Common.Serializations;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common.Forms;
using Tallenex.Revit.LorroZo.Properties;
using System.Xml.Serialization;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.BID;

namespace Tallenex.Revit.LorroZo.BID.AnalyzeQuantities
{
    public class ElementBrowserAQ1 : ElementBrowserModify2
    {
        /// <summary>
        /// Tint for grid columns whose parameter has no matching schedulable field. It is computed
        /// by GetColor when the class is first used.
        /// </summary>
        public static System.Drawing.Color notSchedulableFieldColor = ElementBrowserAQ1.GetColor();

        /// <summary>
        /// Tint for columns that are schedulable but whose parameter id is listed in
        /// GlobalConstantsBid.ScheduleNoFiltersparameters.
        /// </summary>
        public static System.Drawing.Color notFilterableSchedulaleFieldColor = System.Drawing.Color.FromArgb(204, 204, 0);

        /// <summary>
        /// One row per element, including the hidden AGAElementHid column and the res_ columns
        /// added in InitData. Agregate reads it again on every regrouping.
        /// </summary>
        public DataTable _allElementsTable;

        /// <summary>
        /// Checked by DataGridView_CellFormatting to decide which columns are tinted. If it is
        /// null, the Any call throws, the catch swallows it, and no tint is applied.
        /// </summary>
        public IList<SchedulableField> _schedulableFields;

        /// <summary>
        /// Ensures the grid menu is generated only once per instance, even though Agregate runs
        /// many times.
        /// </summary>
        private bool _isMenuGenerated;

        /// <summary>
        /// Converts a fixed HSV triple to a System.Drawing colour. The RGB seeds passed in are
        /// overwritten, because HSVtoRGB only writes r, g and b. If conversion or FromArgb throws,
        /// the fixed fallback colour is returned instead.
        /// </summary>
        public static System.Drawing.Color GetColor()
        {
            try
            {
                var R = (double)255;
                var G = (double)159;
                var B = (double)159;

                ElementBrowserAQ1.HSVtoRGB(ref R, ref G, ref B, 0, 240, 195);

                var color160 = System.Drawing.Color.FromArgb((int)R, (int)G, (int)B);

                return color160;
            }
            catch { }

            return System.Drawing.Color.FromArgb(255, 255, 159, 159);
        }

        /// <summary>
        /// Same conversion as GetColor with a different HSV triple. It falls back to the same fixed
        /// colour on any exception.
        /// </summary>
        public static System.Drawing.Color GetColor2()
        {
            try
            {
                var R = (double)234;
                var G = (double)234;
                var B = (double)0;

                ElementBrowserAQ1.HSVtoRGB(ref R, ref G, ref B, 40, 240, 110);

                var color160 = System.Drawing.Color.FromArgb((int)R, (int)G, (int)B);

                return color160;
            }
            catch { }

            return System.Drawing.Color.FromArgb(255, 255, 159, 159);
        }

        /// <summary>
        /// Sector-based HSV to RGB conversion that writes its results into the ref parameters and
        /// never reads their incoming values. h is in degrees and is split into a 60-degree sector
        /// hi and a fraction f. p, q and t are the falling and rising components for that sector.
        /// For example, h=90 gives h=1.5, hi=1 and f=0.5, so case 1 yields r=q=v*(1-s*0.5), g=v and
        /// b=p.
        /// </summary>
        public static void HSVtoRGB(ref double r, ref double g, ref double b, double h, double s, double v)
        {
            var hi = 0;
            var f = 0.0;
            var p = 0.0;
            var q = 0.0;
            var t = 0.0;
            // Zero saturation is grey: every channel equals v and no sector is needed.
            if (s == 0)
            {
                r = v;
                g = v;
                b = v;
                return;
            }
            h = h / 60;
            hi = (int)Math.Floor(h);
            f = h - hi;
            p = v * (1 - s);
            q = v * (1 - (s * f));
            t = v * (1 - (s * (1 - f)));

            switch (hi)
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
                // Covers sector 5, and also any hi outside 0 to 4, such as h of 360 or more.
                default:
                    r = v;
                    g = p;
                    b = q;
                    break;
            }
        }

        /// <summary>
        /// Tints header-matched cells per column. Grouping columns are checked against
        /// groupingParameters first. A match there returns early, so the selected-parameter loop
        /// does not recolour it. Any exception, such as a missing lookup, is swallowed so that
        /// painting the grid never fails.
        /// </summary>
        public override void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                if (this.bidBrowser.GroupFields.Contains(this.bidBrowser.DataGridView.Columns[e.ColumnIndex].Name))
                {
                    try
                    {
                        foreach (var kvp in this.groupingParameters)
                        {
                            if (kvp.Value.Name == this.bidBrowser.DataGridView.Columns[e.ColumnIndex].Name)
                            {
                                // No schedulable field shares this parameter id, so the column is
                                // treated as not schedulable. Parameter id -181818 is excluded
                                // from tinting, but it still ends the check.
                                if (!_schedulableFields.Any(x => (x.ParameterId != ElementId.InvalidElementId) && (x.ParameterId.IntegerValue == kvp.Value.ParameterId)))
                                {
                                    if (kvp.Value.ParameterId != -181818)
                                        e.CellStyle.BackColor = notSchedulableFieldColor;

                                    return;
                                }
                                else if (GlobalConstantsBid.ScheduleNoFiltersparameters.Contains(kvp.Value.ParameterId))
                                {
                                    e.CellStyle.BackColor = notFilterableSchedulaleFieldColor;
                                    return;
                                }
                            }
                        }
                    }
                    catch
                    { }
                }

                // Applies the same not-schedulable test to the user-selected parameter columns. It
                // stops at the first parameter whose name matches the column.
                foreach (var parInfo in this.SelectedParametersInfoList)
                {
                    if (parInfo.Name == this.bidBrowser.DataGridView.Columns[e.ColumnIndex].Name)
                    {
                        if (!_schedulableFields.Any(x => (x.ParameterId != ElementId.InvalidElementId) && (x.ParameterId.IntegerValue == parInfo.ParameterId)))
                        {
                            if (parInfo.ParameterId != -181818)
                                e.CellStyle.BackColor = notSchedulableFieldColor;

                            break;
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Copied onto the grouping button each time Agregate rebuilds the grid.
        /// </summary>
        public bool ButtonConfigureGroupingEnabled = true;

        /// <summary>
        /// A row appears in SelectedCells once per selected cell. Distinct collapses them, so each
        /// row is returned once.
        /// </summary>
        public List<DataGridViewRow> GetSelectedRows()
        {
            var allcells = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>();
            var selectedrows = allcells.Select(cell => cell.OwningRow).Distinct().ToList();

            return selectedrows;
        }

        public string selectedParametersFilePreffix = "spap_";

        public string groupingFilePreffix = "groupingap_";

        public event System.EventHandler SelectedCategoriesChanged;

        #region Methods

        public ElementBrowserAQ1()
        {
        }

        /// <summary>
        /// Hooks the quantity-configuration event so grouping changes trigger
        /// bidBrowser_AfterConfigureParameter, then runs the common initialization. The handler is
        /// added on every call.
        /// </summary>
        public override bool Init(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements)
        {
            this.bidBrowser.AfterConfigureQuantity += new EventHandler(this.bidBrowser_AfterConfigureParameter);

            return this.InitNew(commandData, allDocuments, elements, selectedElements);
        }

        /// <summary>
        /// Resets the parameter state, settles which categories are in play, and then builds the
        /// tables through InitData. It returns false only when the user cancels the category
        /// prompt. commonParameters is copied from the just-emptied allParameters, so it also
        /// starts empty.
        /// </summary>
        public override bool InitNew(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;
            _allDocuments = allDocuments;
            _selectedCategories = new List<Category>();
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);

            // With no elements, the progress window is hidden while the category dialog is modal,
            // then shown again afterwards. In that case elements comes back as an empty list.
            if (elements.Count == 0)
            {
                if (Progress.IsShown)
                    Progress.Hide();

                if(!InitFromEmptySelection(allDocuments, ref elements))
                        return false;

                Progress.Show(false);
            }
            else
            {
                // Collects the distinct integer category ids of the incoming elements. It skips
                // elements without a category and id 0. Each id is cast to BuiltInCategory and
                // resolved against the active document's category settings.
                var categories = elements
                    .Select(eli => new { eli, elem = eli.Element })
                    .Select(epl => new { epl, cat = (epl.elem.Category != null) ? epl.elem.Category : null })
                    .Select(epm => new { epm, code = (epm.cat != null) ? epm.epl.elem.Category.Id.IntegerValue : 0 })
                    .Where(epm => (epm.epm.cat != null) && (epm.code != 0))
                    .Select(epm => epm.code)
                    .Distinct();

                this._selectedCategories = new List<Category>();

                foreach (var id in categories)
                {
                    BuiltInCategory builtInCat = (BuiltInCategory)id;
                    Category newCategory = commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(builtInCat);

                    _selectedCategories.Add(newCategory);
                }
            }

            this._allElements = elements;

            // Numeric-aware sorting for the grid columns.
            bidBrowser.SortDataEvent += SortData;

            // The element manager and its selection function are created once and kept across
            // reinitializations.
            if (this._bem == null)
            {
                this._bem = new BidBrowserElementManagerModify2(this.bidBrowser, "AGAElementHid", commandData, this.pnDynamicSection);

                this._bem.GenerateElementSelectionFunction();
            }

            return this.InitData(elements, allDocuments);
        }

        /// <summary>
        /// Displays the dialogue for selecting element category. It is triggered when no element are selected and the form
        /// for analyzing quantities opens.
        /// </summary>
        /// <param name="allDocuments"></param>
        /// <param name="elements"></param>
        /// <returns>Returns true or false depending on the outcome of the initialization (true upon successfully selecting category and false otherwise)</returns>
        protected override bool InitFromEmptySelection(List<Document> allDocuments, ref List<ElementInfoCS> elements)
        {
            // Forces a collection before the category dialog opens. This method replaces
            // _selectedCategories and resets elements to a new empty list. It returns true even
            // when the dialog confirms no categories, and false only when the prompt does not
            // return true.
            GC.Collect();
            // The current categories are passed in as the preselection, and several categories can
            // be chosen.
            var modifyElementsCategories = new ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document) { preselectedCategories = _selectedCategories, multiSelect = true };
            var dialogResult = modifyElementsCategories.PromptSelectCategory();

            if (dialogResult == true)
            {
                var categories = modifyElementsCategories.selectedCategories;

                _selectedCategories = new List<Category>();
                elements = new List<ElementInfoCS>();

                if (categories != null && categories.Count > 0)
                {
                    foreach (var category in categories)
                    {
                        try{  _selectedCategories.Add(category); }  catch{}
                    }
                    return true;
                }else 
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Variant that lets a SelectCategoryModify2 dialog supply the elements when none are
        /// given, creating the dialog if none is passed. Chosen elements are also added to
        /// selectedElements. Unlike InitNew, it leaves _selectedCategories unchanged.
        /// </summary>
        public override bool Init(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 form)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;

            if (elements.Count == 0)
            {
                if (form == null)
                    form = new SelectCategoryModify2(commandData);

                form.ShowDialog();

                if (form.DialogResult == DialogResult.OK)
                {
                    elements = form.CategoryElements;

                    foreach (var element in elements)
                        selectedElements.Add(element);
                }
                else
                    return false;
            }

            return this.InitData(elements, allDocuments);
        }

        /// <summary>
        /// Rebuilds the per-element table and then regroups it. BuildTable fills allParameters,
        /// commonParameters and groupingParameters through ref, so these are cleared first. The
        /// method returns true once Agregate finishes, and exceptions from table building
        /// propagate.
        /// </summary>
        public bool InitData(List<ElementInfoCS> elements, List<Document> allDocuments)
        {
            if (allDocuments != null)
                _allDocuments = allDocuments;

            this.allParameters = new Dictionary<string, ParameterInfo>();
            this.hiddenColumns = new HashSet<string>();
            this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
            this.groupingParameters = new Dictionary<string, ParameterInfo>();

            var elementsToDataTable = new ElementsToDataTable(false);

            GC.Collect();

            this._allElementsTable = elementsToDataTable.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, _allDocuments, false, true, ref groupingParameters);

            this._allElementsTable.TableName = "Main";

            GC.Collect();

            // Helper columns used by Agregate. The element type's full id decides whether a group
            // shares one type, and the nesting level is exposed as a parameter. res_Quantity is
            // added here but is not filled per element.
            this._allElementsTable.Columns.Add("res_ElementTypeFullId");
            this._allElementsTable.Columns.Add("res_NestLevel", typeof(int));
            this._allElementsTable.Columns.Add("res_Quantity", typeof(int));

            // A row whose element info or type cannot be resolved keeps DBNull in these columns,
            // because the exception is swallowed per row.
            foreach (DataRow row in this._allElementsTable.Rows)
            {
                try
                {
                    var eli = row["AGAElementHid"] as ElementInfoCS;

                    var eltype = ElementInfoCS.GetObjectTypeAsElement(eli.Element, null);

                    var eli1 = new ElementInfoCS(eltype, false);
                    eli1.SetFullId();

                    row["res_ElementTypeFullId"] = eli1.FullId;

                    row["res_NestLevel"] = ElementInfoCS.GetNestLevel(eli.Element);
                }
                catch
                {

                }
            }

            this.Agregate(this._allElementsTable);

            return true;
        }

        /// <summary>
        /// Turns the element table into the group table shown in bidBrowser. It applies the
        /// controller's stored sort, builds one row per distinct filter-field combination, and
        /// aggregates each selected parameter over the matching element rows. It also updates
        /// selectedParameters and _dataTable and re-initializes the grid.
        /// </summary>
        private void Agregate(DataTable dtAllElements)
        {
            GC.Collect();
            var fisrtRun = false;
            string[] filterbyfields = null;

            // The loop runs at most twice. It leaves when there is no sort string or the sort
            // applies. On the first IndexOutOfRangeException it deletes the AQ1 controller's file
            // and retries. On a second failure, or with a controller of another type, it returns
            // without rebuilding the grid.
            do
            {
                string ss = "";
                // With exactly one category in play, the default configuration is told which
                // category it serves before the filter fields are read.
                if (_selectedCategories != null && _selectedCategories.Count == 1)
                {
                    ElementInfoControlerModify2 eicBag = controler as ElementInfoControlerModify2;

                    if (eicBag != null && eicBag.DefaultConfiguration != null)
                        eicBag.DefaultConfiguration.SetCategoryData(this._selectedCategories[0].Id.IntegerValue);
                }

                filterbyfields = this.controler.GetFilterSelectedFields(out ss, dtAllElements);

                if (ss == "")
                    break;

                try
                {
                    dtAllElements.DefaultView.Sort = ss;
                    break;
                }
                catch (IndexOutOfRangeException)
                {
                    if (!fisrtRun)
                    {
                        var controller4BidApp = this.controler as ElementInfoControlerAQ1;

                        if (controller4BidApp == null)
                            return;

                        controller4BidApp.DeleteFile();

                        fisrtRun = true;
                        continue;
                    }

                    return;
                }
            } while (true);

            // Distinct combinations of the filter fields become the group rows. With no filter
            // fields the controller returns no list, and one group holds every row.
            if (filterbyfields == null)
                filterbyfields = new string[0];
            var dtGroups = filterbyfields.Length > 0 ? dtAllElements.DefaultView.ToTable(true, filterbyfields) : new DataTable();
            if (filterbyfields.Length == 0)
                dtGroups.Rows.Add(dtGroups.NewRow());
            dtGroups.TableName = "Groups";

            // If no saved parameter list exists, the list is regenerated from
            // _specifiedParametersFileName and loaded again.
            var lst = this.LoadSelectedParameters();

            if (lst == null)
            {
                this.RefreshSelectedParameters(this._specifiedParametersFileName);
                lst = this.LoadSelectedParameters();
            }

            dtGroups.Columns.Add("res_Quantity", typeof(int));

            // Quantity and nest level are registered as parameters so they can be offered and
            // shown like element parameters.
            if (!this.allParameters.ContainsKey("res_Quantity"))
                this.allParameters.Add("res_Quantity", GlobalValuesBID.GetQuantityParameterInfo());

            if (!this.allParameters.ContainsKey("res_NestLevel"))
                this.allParameters.Add("res_NestLevel", new ParameterInfo("res_NestLevel", StorageType.Integer, "globalCaptionNestLevel"));

            // Typed column that carries the element type shared by a group, which is filled
            // further down.
            if (!dtGroups.Columns.Contains("AGAElementHid"))
                dtGroups.Columns.Add("AGAElementHid", typeof(ElementInfoCS));

            foreach (var p in lst)
            {
                if (p != null)
                {
                    if (!dtGroups.Columns.Contains(p.Name))
                    {
                        dtGroups.Columns.Add(p.Name);
                    }
                }
            }

            DataView dtv = null;
            DataTable selTable = null;

            var varies = Tallenex.Mui.Localization.GetString("globalCaptionVaries");

            foreach (DataRow row in dtGroups.Rows)
            {
                #region Set AGAElement

                // Builds a row filter matching this group's values. Each field adds " AND " plus a
                // clause, and the first 5 characters are cut off. For two fields, " AND a AND b"
                // becomes "a AND b". With no fields the filter stays empty, and the view covers
                // every element row.
                string selection = "";

                foreach (var field in filterbyfields)
                {
                    selection = selection + " AND " + DataSetUtilities.GetString4RowFilter(field, row[field]);
                }

                if (selection.Length > 0)
                    selection = selection.Substring(5);

                dtv = new DataView(dtAllElements, selection, "", DataViewRowState.CurrentRows);

                // The group's quantity is the number of element rows matching its filter.
                row["res_Quantity"] = dtv.Count;

                foreach (var parInfo in lst)
                {
                    if (parInfo != null)
                    {
                        // The quantity column is already set from the row count, so it is not
                        // summed or compared.
                        if (parInfo.mlCode == "globalCaptionQuantity")
                            continue;

                        if (dtv.Table.Columns.Contains(parInfo.Name))
                        {
                            if (parInfo.KeyValueList.GetItemValueAsBoolean("Total"))
                            {
                                var sum = (double)0;

                                foreach (DataRowView rw in dtv)
                                {
                                    try
                                    {
                                        sum = (sum + Convert.ToDouble(rw[parInfo.Name]));
                                    }
                                    catch { }
                                }

                                row[parInfo.Name] = sum;
                            }
                            else
                            {
                                // Other columns show the value shared by every element in the
                                // group. Two or more distinct values show the localized "varies"
                                // caption, and so does an empty view with no rows.
                                selTable = dtv.ToTable(true, parInfo.Name);

                                if (selTable.Rows.Count == 1)
                                {
                                    row[parInfo.Name] = selTable.Rows[0][parInfo.Name];
                                }
                                else
                                {
                                    row[parInfo.Name] = varies;
                                }
                            }
                        }
                    }
                }

                // A type is attached only when all rows in the group share one type full id. It
                // must also resolve to an element type in the active UI document. Exactly one
                // distinct row means the view has at least one row, so dtv[0] is present.
                selTable = dtv.ToTable(true, new string[] { "res_ElementTypeFullId" });

                if (selTable.Rows.Count == 1)
                {
                    var eli = dtv[0]["AGAElementHid"] as ElementInfoCS;

                    var el = ElementInfoCS.GetObjectTypeAsElementType(eli.Element);

                    if ((el != null) && DocumentManager.IsActiveUIDocument(commandData.Application, el.Document))
                    {
                        row["AGAElementHid"] = new ElementInfoCS(el, true);
                    }
                }

                #endregion
            }

            _dataTable = dtGroups;

            if (_dataTable == null)
                return;

            // The grid columns follow the loaded parameter list order.
            this.selectedParameters = new List<string>();

            foreach (var parInfo in lst)
                this.selectedParameters.Add(parInfo.Name);

            bidBrowser.Init(this.commandData, _dataTable, this.selectedParameters, this.controler);

            bidBrowser.buttonConfigureGrouping.Enabled = this.ButtonConfigureGroupingEnabled;

            // Group rows are aggregates, so direct cell edits are disabled.
            bidBrowser.dataGridView.ReadOnly = true;

            var bem = new BidBrowserElementManagerModify2(bidBrowser, "AGAElementHid", commandData, pnDynamicSection);

            if (this._isMenuGenerated == false)
            {
                bem.GenerateMenuDl();
                this._isMenuGenerated = true;
            }

            GC.Collect();
        }

        /// <summary>
        /// Runs after the grouping or quantity configuration changes. Field groups that were newly
        /// requested are loaded into the existing element table with RefillDataTable before
        /// regrouping. The parameter dictionaries passed to it are local and discarded, so
        /// allParameters is not updated here. If anything throws, the grid is still regrouped from
        /// the current table, and a failure there propagates.
        /// </summary>
        public void bidBrowser_AfterConfigureParameter(object sender, EventArgs e)
        {
            try
            {
                Tallenex.Revit.LorroZo.Common.Controls.DataSerializations.ElementFilterSelected elstrtui;
                Tallenex.Revit.LorroZo.Common.Controls.DataSerializations.ElementFilter elstr;

                bidBrowser._controler.GetFilter(out elstr, out elstrtui);

                ElementInfoCS.ElementFieldGroups nc = bidBrowser.GetNewlyAddedGroups(elstrtui.Groups);

                if (nc != ElementInfoCS.ElementFieldGroups.NoGroup)
                {
                    ElementsToDataTable ettdt = new ElementsToDataTable( false);

                    Dictionary<string, ParameterInfo> allparameters1 = new Dictionary<string, ParameterInfo>();

                    HashSet<string> hiddencolumns1 = new HashSet<string>();

                    Dictionary<string, ParameterInfo> commom1 = new Dictionary<string, ParameterInfo>(allparameters1);

                    _allElementsTable = ettdt.RefillDataTable(_allElements, hiddencolumns1, ref allparameters1, ref commom1, _allDocuments, true, _allElementsTable, nc, _allDocuments);
                }

                this.Agregate(this._allElementsTable);
            }
            catch (Exception)
            {
                this.Agregate(this._allElementsTable);
            }
        }

        /// <summary>
        /// Ignores the incoming list and returns a new one holding only the quantity and mark
        /// parameters.
        /// </summary>
        public override List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            #region add parameters

            list = new List<ParameterInfo>();

            list.Add(GlobalValuesBID.GetQuantityParameterInfo());

            list.Add(GlobalValuesBID.GetMarkParameterInfo());

            #endregion

            return list;
        }

        /// <summary>
        /// The controller is assigned before base.Init so it is in place when that call runs. The
        /// change-value menu item is hidden because the grid shows read-only group rows.
        /// </summary>
        public override void Init(string specifiedParametersFileName)
        {
            this.controler = new ElementInfoControlerModify2();
            base.Init(specifiedParametersFileName);

            this.bidBrowser.GridContextMenu.Items["menuItemChangeValue"].Visible = false;

            this.bidBrowser.DataUpdate += bidBrowser_DataUpdate;
        }

        private void bidBrowser_DataUpdate(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Collects pending UI state, runs the parameter dialog, and regroups only when the dialog
        /// was confirmed. SetUiData then restores the UI state onto the rebuilt grid.
        /// </summary>
        public override void GenericButton_Click(object sender, EventArgs e)
        {
            var needRefreshData = false;

            this.bidBrowser.CollectUiData();

            this.RunGeneric(ref needRefreshData);

            if (needRefreshData)
            {
                this.Agregate(this._allElementsTable);
                this.bidBrowser.SetUiData();
            }
        }

        /// <summary>
        /// Shows the parameter selection dialog. On OK it saves the chosen parameters with their
        /// Total flags, re-initializes the grid, and restores the previous row filter. It also
        /// drops stored filter fields that the new selection no longer allows. needRefreshData is
        /// set to true only on OK, so the caller then regroups.
        /// </summary>
        private void RunGeneric(ref bool needRefreshData)
        {
            // Cleared before the dialog, then set to the new list on OK.
            this.SelectedParametersInfoList = null;

            // The elements currently shown are captured before the grid is re-initialized, so the
            // same rows can be filtered back in afterwards.
            var selectedElementsFromCurrentGridView = this.GetCurrentGridViewRows();

            var form2 = new SelectElementsForm4Agregation(allParameters, commonParameters,
                this.LoadSelectedParameters(), ref _allElementsTable);

            var keyPressHandle = new FormsUtilities();

            // Typing in the available-parameters grid moves to a row by its Description cell.
            keyPressHandle.KeyFieldName = "Description";
            form2.dgAvailable.KeyPress += keyPressHandle.DataGridView_SetCurrentCell;

            form2.ShowDialog();

            if (form2.DialogResult == DialogResult.OK)
            {
                needRefreshData = true;

                var lpi = new List<ParameterInfo>();

                foreach (DataGridViewRow row in form2.dgSelected.Rows)
                {
                    var parInfo = row.Cells["ParameterInfo"].Value as ParameterInfo;

                    // Quantity is always summed, so its Total flag is forced to true whatever the
                    // dialog shows.
                    if (parInfo.Name == "res_Quantity")
                    {
                        var kvp = new List<KeyValue>();
                        KeyValue.AddItem(ref kvp, "Total", true.ToString());

                        parInfo.KeyValueList = kvp;
                    }
                    else
                    {
                        var tlst = new List<KeyValue>();

                        var firstrun = false;
                        // An unset Total checkbox cell holds DBNull and is treated as false.
                        if (!(row.Cells["Total"].Value is System.DBNull))
                            firstrun = (bool)row.Cells["Total"].Value;

                        KeyValue.AddItem(ref tlst, "Total", firstrun.ToString());
                        parInfo.KeyValueList = tlst;
                    }

                    lpi.Add(parInfo);
                }

                this.SaveSelectedParameters(lpi);
                this.SelectedParametersInfoList = lpi;
                this.selectedParameters = new List<string>(lpi.Select(x => x.Name));

                this.AddSpecialColumns();

                // Re-initializes the grid over the existing group table. The caller's Agregate
                // then rebuilds that table with the new columns.
                bidBrowser.Init(this.commandData, _dataTable, this.selectedParameters, this.controler);

                if (selectedElementsFromCurrentGridView != null)
                {
                    if (selectedElementsFromCurrentGridView.Count > 0)
                    {
                        try
                        {
                            // Keeps only rows whose AGAElementHid was among the captured elements.
                            // A failure leaves the grid unfiltered.
                            bidBrowser.FilterRows(rw => selectedElementsFromCurrentGridView.Contains((ElementInfoCS)((DataRow)rw)["AGAElementHid"]));
                        }
                        catch
                        {

                        }
                    }
                }

                var controler4BidApp = this.controler as ElementInfoControlerAQ1;

                if (controler4BidApp != null)
                {
                    // Stored filter fields that the new selection requires deleting are removed.
                    // The remaining fields are serialized back in their original order.
                    var filteredList = controler4BidApp.CheckFilterSelected4Delete(lpi);

                    if (filteredList.Count > 0)
                    {
                        var sl = controler4BidApp.GetFilterSelectedFields(out string ss, null);

                        var vl = new List<string>();

                        foreach (var s in sl)
                            if (!filteredList.Contains(s))
                                vl.Add(s);

                        ElementInfoControlerAQ1.SerializeSelected(vl);
                    }
                }
            }
        }

        /// <summary>
        /// The handler unsubscribes itself, so it runs once per subscription, and then clears the
        /// element selection.
        /// </summary>
        public override void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
        {
            bidBrowser.TreeAfterSelect -= this.bidBrowser_TreeAfterSelect;
            this.selectedElements.Clear();
        }

        /// <summary>
        /// Lets the user pick categories again. When hosted in FormAnalyseQuantities1, it selects
        /// those categories' elements in the Revit document and closes with RefreshData so the
        /// caller reloads. Otherwise it rebuilds from _allElements, which the prompt has reset to
        /// an empty list.
        /// </summary>
        public override void GenericButton1_Click(object sender, EventArgs e)
        {
            this.bidBrowser.CollectUiData();

            if (InitFromEmptySelection(_allDocuments, ref _allElements))
            {
                var form = this.FindForm() as FormAnalyseQuantities1;

                if (form != null)
                {
                    SelectionUtils.SelectElementsInDocument(commandData.Application.ActiveUIDocument, _selectedCategories, true);

                    form.ExitCode = FormAnalyseQuantities1.ExitCodes.RefreshData;
                    form.Close();
                    return;
                }

                this.InitData(_allElements, _allDocuments);
                this.bidBrowser.SetUiData();

            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Delegates grid sorting to the shared numeric sort helper.
        /// </summary>
        private void SortData(object sender, BidBrowserSortDataEventArgs e)
        {
            Utilities.Utilities.SortDataNumeric(this, e);
        }

        /// <summary>
        /// Empty override, so this command does nothing from this browser.
        /// </summary>
        public override void SelectAllElementsInRevit()
        {
        }

        /// <summary>
        /// Empty override, so grid rows are not selected in Revit from here.
        /// </summary>
        public override void SelectGridViewElementsInRevit()
        {
        }

        /// <summary>
        /// When user changes the data by manualy modifying the parameter values an event
        /// handler CollectUiData is executed and changes are reflected to the table in the document
        /// but from analyze quantities table these changes are not visible without performing a refresh.
        /// Method below perforsm a refresh on re-config click.
        /// </summary>
        public override void RefreshConfiguration()
        {
            // Regrouping runs first, so the rebuilt group table is in place before
            // base.RefreshConfiguration.
            this.Agregate(this._allElementsTable);

            base.RefreshConfiguration();
        }

        #endregion
    }
}

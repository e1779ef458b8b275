/*
 * Shows the active document's family types in a one-column list grouped by category name, one item
 * per type labelled "Family : Type" with the type's ElementId in its Tag. One of the Initialize
 * methods has to run first: each stores the command data and rebuilds the list through FillTypes
 * with its own filter, and RemoveTypes can then narrow that list by a family parameter value. OK
 * needs exactly one selected item and closes with exitCode "OK"; dragging an item, when enabled,
 * closes with "DragDrop". The naming button edits the door or window naming file through a
 * property grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Forms
{
    /// <summary>
    /// The project's family types to choose from, grouped by category ("Family : Type"). OK runs
    /// the callback given (a type replacement) and closes; dragging a type out closes with the
    /// exit code "DragDrop" and the type in selectedFamilySymbolForDrag.
    /// </summary>
    public partial class CategoryBrowserForm : System.Windows.Forms.Form
    {
        public ListView listViewTypes;
        public CheckBox cbKeepOldDimensions;
        public Button buttonOk;
        public Button buttonClose;
        public Button buttonEditFamily;
        public Button buttonTypeNameConfiguration;

        /// <summary>
        /// False unless the caller sets it, and while false dragging an item does nothing.
        /// </summary>
        public bool EnableDragDropWithSymbolPlace;
        /// <summary>
        /// Null after each FillTypes, "OK" after OK and "DragDrop" after a drag; the Close button
        /// and Esc leave it null, so only this field tells a drag apart from a cancel.
        /// </summary>
        public string exitCode;
        public FamilySymbol selectedFamilySymbolForDrag;

        private readonly Transaction _transaction;
        private ExternalCommandData _commandData;
        /// <summary>
        /// Set only through InitializeForTypeChange; the naming button reads it, and a null value
        /// there picks the windows naming file.
        /// </summary>
        private ElementId _categoryId;
        private CategoryBrowserController _controller;
        private EventHandler _okCallBack;
        private bool _reselectLeavesForWindowsCase = true;

        public CategoryBrowserForm(Transaction transaction)
        {
            _transaction = transaction;
            listViewTypes = new ListView { Name = "listViewTypes", Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            listViewTypes.Columns.Add(Localization.GetString("globalCaptionFamilyAndType"), 380);
            // Double-click only presses OK while OK is visible, so hiding OK also turns off
            // confirming by double-click.
            listViewTypes.DoubleClick += (s, e) => { if (buttonOk.Visible) buttonOk.PerformClick(); };
            listViewTypes.ItemDrag += listViewTypes_ItemDrag;
            cbKeepOldDimensions = new CheckBox { Name = "cbKeepOldDimensions", Text = Localization.GetString("cbKeepOldDimensions"), Checked = true, AutoSize = true };
            buttonOk = new Button { Name = "buttonOk", Text = Localization.GetString("buttonOK") };
            buttonOk.Click += buttonOk_Click;
            // With DialogResult Cancel and as the form's CancelButton, this button and Esc close a
            // modal dialog without any click handler.
            buttonClose = new Button { Name = "buttonClose", Text = Localization.GetString("buttonClose"), DialogResult = DialogResult.Cancel };
            buttonEditFamily = new Button { Name = "buttonEditFamily", Text = Localization.GetString("buttonEditFamily"), Visible = false };
            buttonEditFamily.Click += (s, e) => _controller?.editFamilyCall(listViewTypes, e);
            buttonTypeNameConfiguration = new Button { Name = "buttonTypeNameConfiguration", Text = Localization.GetString("buttonTypeNameConfiguration"), Visible = false, AutoSize = true };
            buttonTypeNameConfiguration.Click += buttonTypeNameConfiguration_Click;
            // With RightToLeft flow the first control added sits furthest right, so Close is
            // rightmost and the checkbox leftmost.
            FlowLayoutPanel bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            bottom.Controls.AddRange(new Control[] { buttonClose, buttonOk, buttonEditFamily, buttonTypeNameConfiguration, cbKeepOldDimensions });
            Name = "CategoryBrowserForm";
            ClientSize = new Size(420, 480);
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = buttonClose;
            // The list is added before the docked bottom panel, so WinForms docks the panel first
            // and the list fills only the space above it.
            Controls.Add(listViewTypes);
            Controls.Add(bottom);
        }

        /// <summary>
        /// Adds the ids of all the document's family types to the set.
        /// </summary>
        public static void FillCategories(Document document, ref HashSet<ElementId> symbolIds)
        {
            // With no category set and no id list every type that has a category is added, and a
            // null set is replaced by a new one through ref.
            FillCategories(document, ref symbolIds, null, null);
        }

        /// <summary>
        /// The chosen type, or null.
        /// </summary>
        public ElementId SelectedElementId
        {
            // Returns null when nothing is selected and also when several items are selected, so
            // OK and the controller see no choice under multi-select.
            get { return listViewTypes.SelectedItems.Count == 1 ? listViewTypes.SelectedItems[0].Tag as ElementId : null; }
        }

        /// <summary>
        /// Lists the types of the ids given.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, HashSet<ElementId> symbolIds)
        {
            _commandData = commandData;
            // Only the command data is stored, so _categoryId keeps its earlier value and the
            // naming button picks its file from that.
            FillTypes(symbol => symbolIds.Contains(symbol.Id));
        }

        /// <summary>
        /// Lists the types of the category, for the controller to replace the selected elements
        /// with the one chosen.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, System.Windows.Forms.Form parentForm, CategoryBrowserController controller)
        {
            _controller = controller;
            // The handler is attached on every call, so each further call adds another
            // subscription to the same event.
            if (controller != null)
                listViewTypes.SelectedIndexChanged += controller.itemSelected;
            // Listing and storing the category both happen in InitializeForTypeChange.
            InitializeForTypeChange(commandData, categoryId, null);
        }

        /// <summary>
        /// Lists the types of the category.
        /// </summary>
        public void InitializeForTypeChange(ExternalCommandData commandData, ElementId categoryId, List<Element> elements)
        {
            _commandData = commandData;
            _categoryId = categoryId;
            // Ids are compared by integer value, so separate ElementId objects of the same
            // category match, while types with no category never do.
            FillTypes(symbol => symbol.Category != null && symbol.Category.Id.IntegerValue == categoryId.IntegerValue);
        }

        /// <summary>
        /// Lists the types of the ids given (of the categories given, when given).
        /// </summary>
        public void InitializeForSpecifiedFamilies(ExternalCommandData commandData, HashSet<ElementId> symbolIds, HashSet<BuiltInCategory> categories)
        {
            _commandData = commandData;
            // A null category set means no category filter. An empty set excludes every type,
            // whereas FillCategories treats an empty set as any category.
            FillTypes(symbol => symbolIds.Contains(symbol.Id) && (categories == null || (symbol.Category != null && categories.Contains((BuiltInCategory)symbol.Category.Id.IntegerValue))));
        }

        /// <summary>
        /// Keeps of the category only the types whose family has the value in the parameter.
        /// </summary>
        public void IncludeOnlyCategoryFamilyHavingBuiltinParameter(ElementId categoryId, BuiltInParameter parameter, StorageType storageType, object value)
        {
            // Passing having = false removes the category's types whose family lacks the value, so
            // only matching ones stay; other categories' types are untouched.
            RemoveTypes(categoryId, parameter, value, false);
        }

        /// <summary>
        /// Leaves out of the category the types whose family has the value in the parameter.
        /// </summary>
        public void ExcludeCategoryFamilyHavingBuiltinParameter(ElementId categoryId, BuiltInParameter parameter, StorageType storageType, object value)
        {
            // Passing having = true removes the category's types whose family has the value; this
            // needs a prior Initialize for _commandData.
            RemoveTypes(categoryId, parameter, value, true);
        }

        /// <summary>
        /// The callback is replaced, not added, and OK notifies the controller only when a callback
        /// is set.
        /// </summary>
        public void buttonOkCallBack(EventHandler callBack) { _okCallBack = callBack; }

        /// <summary>
        /// Each call adds one more handler to the checkbox event.
        /// </summary>
        public void cbKeepOldDimensionsCallBack(EventHandler callBack) { cbKeepOldDimensions.CheckedChanged += callBack; }

        public void ShowKeepOldDimensionsCheckBox(bool visible) { cbKeepOldDimensions.Visible = visible; }

        public void buttonOkVisible(bool visible) { buttonOk.Visible = visible; }

        public void buttonCloseVisible(bool visible) { buttonClose.Visible = visible; }

        public void buttonEditFamilySetVisible(bool visible) { buttonEditFamily.Visible = visible; }

        public void buttonTypeNameConfigurationVisible(bool visible) { buttonTypeNameConfiguration.Visible = visible; }

        /// <summary>
        /// Whether choosing a window family chooses its types again (the tree of the types).
        /// </summary>
        public void SetReselectLeavesForWindowsCase(bool value) { _reselectLeavesForWindowsCase = value; }

        public void SetFormCaption(string caption) { Text = caption; }

        private void FillTypes(Func<FamilySymbol, bool> take)
        {
            listViewTypes.Items.Clear();
            // Groups are cleared too, so categories from an earlier fill leave no empty headers.
            listViewTypes.Groups.Clear();
            exitCode = null;
            // Types come from whichever document is active at fill time, and this needs
            // _commandData from an Initialize.
            Document document = _commandData.Application.ActiveUIDocument.Document;
            // Sorted by category name, then family name, then type name, with a missing category
            // sorting as "" first; groups are created in order of first use, so they follow this
            // order, for example Doors before Windows.
            IEnumerable<FamilySymbol> symbols = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .Where(take).OrderBy(s => s.Category == null ? "" : s.Category.Name).ThenBy(s => s.Family.Name).ThenBy(s => s.Name);
            foreach (FamilySymbol symbol in symbols)
            {
                string category = symbol.Category == null ? "" : symbol.Category.Name;
                // Groups[category] looks up the key given to Add(key, header) and returns null
                // when it is missing, so each category name creates one group; types without a
                // category share the group keyed "".
                ListViewGroup group = listViewTypes.Groups[category] ?? listViewTypes.Groups.Add(category, category);
                // SelectedElementId, RemoveTypes and the drag handler all cast this Tag back to an
                // ElementId.
                listViewTypes.Items.Add(new ListViewItem(symbol.Family.Name + " : " + symbol.Name, group) { Tag = symbol.Id });
            }
        }

        private void RemoveTypes(ElementId categoryId, BuiltInParameter parameter, object value, bool having)
        {
            Document document = _commandData.Application.ActiveUIDocument.Document;
            // The items are copied with ToList first, because removing from Items while
            // enumerating it would break the enumeration.
            foreach (ListViewItem item in listViewTypes.Items.Cast<ListViewItem>().ToList())
            {
                FamilySymbol symbol = document.GetElement((ElementId)item.Tag) as FamilySymbol;
                // Items that no longer resolve to a family type, and types of other categories,
                // are kept as they are.
                if (symbol == null || symbol.Category == null || symbol.Category.Id.IntegerValue != categoryId.IntegerValue)
                    continue;
                object familyValue = ElementInfoCS.GetParameterValue(symbol.Family, parameter);
                // Both values are compared as strings, so an integer 1 matches the string "1"; a
                // null on either side counts as not having the value.
                bool has = familyValue != null && value != null && Convert.ToString(familyValue) == Convert.ToString(value);
                // Removal happens when the match equals the wanted outcome: Exclude removes
                // matches, Include removes non-matches, including those whose value is null.
                if (has == having)
                    listViewTypes.Items.Remove(item);
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Nothing happens unless exactly one item is selected, so the form stays open.
            if (SelectedElementId == null)
                return;
            if (_okCallBack != null)
            {
                // The controller gets the list's final selection immediately before the callback
                // runs, and both calls are skipped when no callback is registered.
                _controller?.itemSelected(listViewTypes, e);
                _okCallBack(listViewTypes, e);
            }
            exitCode = "OK";
            // DialogResult is set before Close, so a caller using ShowDialog sees OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void listViewTypes_ItemDrag(object sender, ItemDragEventArgs e)
        {
            ListViewItem item = e.Item as ListViewItem;
            if (!EnableDragDropWithSymbolPlace || item == null)
                return;
            // The drag does not start a drag-and-drop operation: the form closes, and the caller
            // reads this field, which is null when the Tag no longer resolves to a family type.
            selectedFamilySymbolForDrag = _commandData.Application.ActiveUIDocument.Document.GetElement((ElementId)item.Tag) as FamilySymbol;
            exitCode = "DragDrop";
            // The result is Cancel, the same as the Close button, so callers must check exitCode
            // to detect a drag.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Edits how new types of the category (windows or doors) are named.
        /// </summary>
        private void buttonTypeNameConfiguration_Click(object sender, EventArgs e)
        {
            // The doors file is used only when the stored category is the doors category; any
            // other or null category uses the windows file.
            string file = _categoryId != null && _categoryId.IntegerValue == (int)BuiltInCategory.OST_Doors ? TypeNamingXML.DoorsTypeNamingFile : TypeNamingXML.WindowsTypeNamingFile;
            // When deserializing gives no NewTypeNaming, all three fields start as the default
            // string.
            NewTypeNaming naming = ApplicationData.DeserializeXml(typeof(NewTypeNaming), file, true) as NewTypeNaming
                ?? new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
            using (Form form = new Form { Text = buttonTypeNameConfiguration.Text, ClientSize = new Size(320, 200), StartPosition = FormStartPosition.CenterParent })
            {
                // NamingView writes grid edits straight into naming, which is written back only
                // when the dialog returns OK.
                PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = new NamingView(naming), ToolbarVisible = false };
                Button ok = new Button { Text = Localization.GetString("buttonOK"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(grid);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                // Closing by Esc or the window's close box returns a result other than OK, so the
                // file stays unchanged.
                if (form.ShowDialog(this) == DialogResult.OK)
                    ApplicationData.SerializeXml(naming, file);
            }
        }

        /// <summary>
        /// The naming's fields as properties, for the property grid.
        /// </summary>
        private class NamingView
        {
            private readonly NewTypeNaming _naming;
            public NamingView(NewTypeNaming naming) { _naming = naming; }
            /// <summary>
            /// The setters pass straight through, so what the grid edits is the same object that
            /// SerializeXml saves.
            /// </summary>
            public string Name { get { return _naming.Name; } set { _naming.Name = value; } }
            public string Separator { get { return _naming.Separator; } set { _naming.Separator = value; } }
            public string Suffix { get { return _naming.Suffix; } set { _naming.Suffix = value; } }
        }
    }
}

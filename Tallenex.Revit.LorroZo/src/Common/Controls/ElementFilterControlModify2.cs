/*
 * Runs a picker with two check-box lists: element fields, which the user can also reorder, and
 * field groups, whose check state decides which fields are listed. Init takes an ElementFilter and
 * an ElementFilterSelected, forces the Common group and a Level field into the selection, then
 * fills both lists from stored indexes, from the filter's serialized field list, or from the
 * selected groups. Checking a group rebuilds the selection from the check boxes and inserts or
 * removes that group's fields next to anchor fields already shown. OK serializes both lists
 * through the filter, restores the selection lists captured in Init and closes the host form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;


namespace Tallenex.Revit.LorroZo.Common.Controls
{
    public partial class ElementFilterControlModify2 : UserControl
    {
        /// <summary>
        /// Filter whose Fields and Groups supply every item either list can show; set only by Init.
        /// </summary>
        private ElementFilter _filter;
        /// <summary>
        /// Selection object passed to Init and shared with the caller; RefreshFieldData replaces
        /// its Fields and Groups lists while the user edits, and btOK_Click puts the original lists
        /// back.
        /// </summary>
        public ElementFilterSelected _filterSelected;
        /// <summary>
        /// Guard read by both check handlers: while it is false, group toggles do not rebuild the
        /// field list and field toggles skip the keep-one-checked rule. Init sets it to false
        /// before filling.
        /// </summary>
        public bool _isLoaded;
        /// <summary>
        /// Hold the list references found in Init, so the lists that RefreshFieldData later assigns
        /// can be swapped back out when OK is pressed.
        /// </summary>
        private List<string> originalSelectedFields;
        private List<string> originalSelectedGroups;

        private bool _sys = true;
        
        public ElementFilterControlModify2()
        {
            // Controls must exist before Localization.SetControlsText walks them; the designer
            // skips localization because DesignMode is true there.
            InitializeComponent();
            if (!DesignMode) {
                Localization.SetControlsText(this);
            }
        }

        /// <summary>
        /// Returns the same ElementFilterSelected instance given to Init, including any Fields and
        /// Groups lists replaced during editing.
        /// </summary>
        public ElementFilterSelected GetElementFilterSelected => _filterSelected;

        /// <summary>
        /// Removes every listed field whose filter field belongs to the given group, matching on
        /// the item Tag, which holds the field name. Membership in this group alone decides
        /// removal, so a field shared with another checked group goes too.
        /// </summary>
        public void RemoveFormListView(ElementFilter filter, string group, string groupName)
        {
            foreach (var field in filter.Fields) {
                if (field.GroupCollection.Any(x => x == group)) {
                    foreach (ListViewItem it in listViewFields.Items) {
                        if (it.Tag.ToString() == field.Name) {
                            listViewFields.Items.Remove(it);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the group string equals the localized caption for groupName, and then
        /// matches items by their displayed Text rather than by Tag.
        /// </summary>
        public void RemoveFormListViewByViewIfChecked(ElementFilter filter, string group, string groupName)
        {
            if (@group == Localization.GetString(groupName)) {
                foreach (var field in filter.Fields) {
                    if (field.GroupCollection.Any(x => x == @group)) {
                        foreach (ListViewItem it in listViewFields.Items) {
                            if (it.Text == field.Name) {
                                listViewFields.Items.Remove(it);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the fields of a newly checked group at a position that depends on which other
        /// groups are already selected; filterSelected.Groups already contains the new group
        /// because RefreshFieldData rebuilt it from the check boxes.
        /// </summary>
        private void InsertIntoListView(string group, ElementFilter filter, ElementFilterSelected filterSelected)
        {
            // With no group selected, every filter field is appended and the selected ones are
            // checked; the positional rules below are skipped.
            if (filterSelected.Groups.Count == 0) {
                foreach (var field in filter.Fields) {
                    AddNewField(field, false);
                }
                SelectSelected(filterSelected);
                return;
            }
            // Common branch: Common fields go after an anchor item of another selected group, then
            // Document and Level are put at positions 0 and 1 so they always lead the list.
            if (@group == "Common") {
                // Document and Level are kept out of InsertInListViewAfterIndex and placed
                // separately here; only the first match of each name is used.
                var roomNumber = filter.Fields.Where(x => x.Name == "Document").ToList();
                var roomLevel = filter.Fields.Where(x => x.Name == "Level").ToList();

                // The first selected group in the order Architectural, Mechanical, Host picks the
                // anchor; if its anchor item is not listed, no other Common field is inserted.
                if (filterSelected.Groups.Any(x => x == "Architectural")) {
                    foreach (ListViewItem it in listViewFields.Items) {
                        if (it.Tag.ToString() == "Room Number") {
                            InsertInListViewAfterIndex(listViewFields, it.Index, "Common", filter);
                            break;
                        }
                    }
                    if (roomNumber != null && roomNumber.Count != 0) {
                        var field0 = roomNumber[0];
                        var item0 = new ListViewItem();
                        var text = field0.Name;
                        if (!string.IsNullOrEmpty(field0.Caption)) {
                            text = field0.Caption;
                        } else if (!string.IsNullOrEmpty(field0.mlCode)) {
                            text = Localization.GetString(field0.mlCode, field0.Name);
                        }

                        item0.Text = text;
                        item0.Tag = field0.Name;
                        item0.Checked = false;
                        // Document goes first; Level, inserted next at index 1, ends up right
                        // after it.
                        listViewFields.Items.Insert(0, item0);
                    }
                    if (roomLevel != null && roomLevel.Count != 0) {
                        var field1 = roomLevel[0];
                        var item1 = new ListViewItem();
                        var text = field1.Name;
                        if (!string.IsNullOrEmpty(field1.Caption)) {
                            text = field1.Caption;
                        } else if (!string.IsNullOrEmpty(field1.mlCode)) {
                            text = Localization.GetString(field1.mlCode, field1.Name);
                        }

                        item1.Text = text;
                        item1.Tag = field1.Name;
                        item1.Checked = false;
                        listViewFields.Items.Insert(1, item1);
                    }
                } else if (filterSelected.Groups.Any(x => x == "Mechanical")) {
                    foreach (ListViewItem it in listViewFields.Items) {
                        if (it.Tag.ToString() == "Space Number") {
                            InsertInListViewAfterIndex(listViewFields, it.Index, "Common", filter);
                            break;
                        }
                    }
                    if (roomNumber != null && roomNumber.Count != 0) {
                        var field0 = roomNumber[0];
                        var item0 = new ListViewItem();
                        var text = field0.Name;
                        if (!string.IsNullOrEmpty(field0.Caption)) {
                            text = field0.Caption;
                        } else if (!string.IsNullOrEmpty(field0.mlCode)) {
                            text = Localization.GetString(field0.mlCode, field0.Name);
                        }

                        item0.Text = text;
                        item0.Tag = field0.Name;
                        item0.Checked = false;
                        listViewFields.Items.Insert(0, item0);
                    }
                    if (roomLevel != null && roomLevel.Count != 0) {
                        var field1 = roomLevel[0];
                        var item1 = new ListViewItem();
                        var text = field1.Name;
                        if (!string.IsNullOrEmpty(field1.Caption)) {
                            text = field1.Caption;
                        } else if (!string.IsNullOrEmpty(field1.mlCode)) {
                            text = Localization.GetString(field1.mlCode, field1.Name);
                        }

                        item1.Text = text;
                        item1.Tag = field1.Name;
                        item1.Checked = false;
                        listViewFields.Items.Insert(1, item1);
                    }
                } else if (filterSelected.Groups.Any(x => x == "Host")) {
                    foreach (ListViewItem it in listViewFields.Items) {
                        if (it.Tag.ToString() == "Host ID") {
                            InsertInListViewAfterIndex(listViewFields, it.Index, "Common", filter);
                            break;
                        }
                    }
                    if (roomNumber != null && roomNumber.Count != 0) {
                        var field0 = roomNumber[0];
                        var item0 = new ListViewItem();
                        var text = field0.Name;
                        if (!string.IsNullOrEmpty(field0.Caption)) {
                            text = field0.Caption;
                        } else if (!string.IsNullOrEmpty(field0.mlCode)) {
                            text = Localization.GetString(field0.mlCode, field0.Name);
                        }

                        item0.Text = text;
                        item0.Tag = field0.Name;
                        item0.Checked = false;
                        listViewFields.Items.Insert(0, item0);
                    }
                    if (roomLevel != null && roomLevel.Count != 0) {
                        var field1 = roomLevel[0];
                        var item1 = new ListViewItem();
                        var text = field1.Name;
                        if (!string.IsNullOrEmpty(field1.Caption)) {
                            text = field1.Caption;
                        } else if (!string.IsNullOrEmpty(field1.mlCode)) {
                            text = Localization.GetString(field1.mlCode, field1.Name);
                        }

                        item1.Text = text;
                        item1.Tag = field1.Name;
                        item1.Checked = false;
                        listViewFields.Items.Insert(1, item1);
                    }
                } else {
                    // No anchor group selected: if any filter field belongs to Common, Common
                    // fields are inserted once from the top, index -1 giving first position 0.
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Common")) {
                            InsertInListViewAfterIndex(listViewFields, -1, "Common", filter);
                            break;
                        }
                    }

                    if (roomNumber != null && roomNumber.Count != 0) {
                        var field0 = roomNumber[0];
                        var item0 = new ListViewItem();
                        var text = field0.Name;
                        if (!string.IsNullOrEmpty(field0.Caption)) {
                            text = field0.Caption;
                        } else if (!string.IsNullOrEmpty(field0.mlCode)) {
                            text = Localization.GetString(field0.mlCode, field0.Name);
                        }

                        item0.Text = text;
                        item0.Tag = field0.Name;
                        item0.Checked = false;
                        listViewFields.Items.Insert(0, item0);
                    }
                    if (roomLevel != null && roomLevel.Count != 0) {
                        var field1 = roomLevel[0];
                        var item1 = new ListViewItem();
                        var text = field1.Name;
                        if (!string.IsNullOrEmpty(field1.Caption)) {
                            text = field1.Caption;
                        } else if (!string.IsNullOrEmpty(field1.mlCode)) {
                            text = Localization.GetString(field1.mlCode, field1.Name);
                        }

                        item1.Text = text;
                        item1.Tag = field1.Name;
                        item1.Checked = false;
                        listViewFields.Items.Insert(1, item1);
                    }
                }
            } else if (@group == "Mechanical") {
                if (filterSelected.Groups.Any(x => x == "Common")) {
                    foreach (ListViewItem it in listViewFields.Items) {
                        if (it.Tag.ToString() == "Level") {
                            InsertInListViewAfterIndex(listViewFields, it.Index, "Mechanical", filter);
                            break;
                        }
                    }
                } else if (filterSelected.Groups.Any(x => x == "Architectural")) {
                    foreach (ListViewItem it in listViewFields.Items) {
                        if (it.Tag.ToString() == "Department") {
                            InsertInListViewAfterIndex(listViewFields, it.Index, "Mechanical", filter);
                            break;
                        }
                    }
                } else {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Mechanical")) {
                            InsertInListViewAfterIndex(listViewFields, -1, "Mechanical", filter);
                            break;
                        }
                    }
                }
            } else if (@group == "Architectural") {
                if (filterSelected.Groups.Any(x => x == "Mechanical")) {
                    foreach (ListViewItem it in listViewFields.Items) {
                        if (it.Tag.ToString() == "Space Number") {
                            InsertInListViewAfterIndex(listViewFields, it.Index, "Architectural", filter);
                            break;
                        }
                    }
                } else if (filterSelected.Groups.Any(x => x == "Common")) {
                    foreach (ListViewItem it in listViewFields.Items) {
                        // Any exception while reading an item Tag is swallowed and the scan goes
                        // on with the next item.
                        try {
                            if (it.Tag.ToString() == "Level") {
                                InsertInListViewAfterIndex(listViewFields, it.Index, "Architectural", filter);
                                break;
                            }
                        } catch {
                        }
                    }
                } else {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Architectural")) {
                            InsertInListViewAfterIndex(listViewFields, -1, "Architectural", filter);
                            break;
                        }
                    }
                }
            } else if (@group == "Host") {
                if (filterSelected.Groups.Any(x => x == "Common")) {
                    foreach (ListViewItem it in listViewFields.Items) {
                        if (it.Tag.ToString() == "Level") {
                            InsertInListViewAfterIndex(listViewFields, it.Index, "Host", filter);
                            break;
                        }
                    }
                } else if (filterSelected.Groups.Any(x => x == "Mechanical")) {
                    foreach (ListViewItem it in listViewFields.Items) {
                        if (it.Tag.ToString() == "System Type") {
                            InsertInListViewAfterIndex(listViewFields, it.Index, "Host", filter);
                            break;
                        }
                    }
                } else if (filterSelected.Groups.Any(x => x == "Architectural")) {
                    foreach (ListViewItem it in listViewFields.Items) {
                        if (it.Tag.ToString() == "Department") {
                            InsertInListViewAfterIndex(listViewFields, it.Index, "Host", filter);
                            break;
                        }
                    }
                } else {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Host")) {
                            InsertInListViewAfterIndex(listViewFields, -1, "Host", filter);
                            break;
                        }
                    }
                }
            } else {
                // Any other group, such as Costs or Assembly, is appended at the end, leaving out
                // res_Quantity; AddNewField skips names already listed.
                foreach (var field in filter.Fields) {
                    if (field.GroupCollection.Any(x => x == group) && field.Name != "res_Quantity") {
                        AddNewField(field, false);
                    }
                }
            }
            // Checks the listed items named in the selection; items already checked stay checked.
            SelectSelected(filterSelected);
        }

        /// <summary>
        /// Only ever sets Checked to true, so it restores selections after a rebuild without
        /// clearing any.
        /// </summary>
        private void SelectSelected(ElementFilterSelected filterSelected)
        {
            foreach (ListViewItem it in listViewFields.Items) {
                if (filterSelected.Fields.Any(x => x == it.Tag.ToString()))
                    it.Checked = true;
            }
        }

        /// <summary>
        /// Inserts the group's fields one after another starting just past index, keeping filter
        /// order: an anchor at index 4 gives new items at 5, 6, 7. Level, Document and names
        /// already listed are skipped.
        /// </summary>
        private void InsertInListViewAfterIndex(ListView listViewFields, int index, string groupName, ElementFilter filter)
        {
            foreach (var field in filter.Fields) {
                if (field.GroupCollection.Any(x => x == groupName) && field.Name != "Level" && field.Name != "Document" && !ContainsField(field.Name)) {
                    var item = new ListViewItem();
                    var text = field.Name;
                    if (!string.IsNullOrEmpty(field.Caption)) {
                        text = field.Caption;
                    } else if (!string.IsNullOrEmpty(field.mlCode)) {
                        text = Localization.GetString(field.mlCode, field.Name);
                    }

                    item.Text = text;
                    item.Tag = field.Name;
                    item.Checked = false;
                    listViewFields.Items.Insert(++index, item);
                }
            }
        }

        /// <summary>
        /// Updates the field list after one group item was toggled; the selection must already
        /// reflect current check states, as RefreshFieldData arranges.
        /// </summary>
        public void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected, ListViewItem selectedGroupItem)
        {
            // The item Tag holds the group's internal name, while its Text holds the localized
            // caption.
            var group = selectedGroupItem.Tag.ToString();
            var checkedValue = selectedGroupItem.Checked;
            // When no group remains checked, the list is rebuilt with every filter field in filter
            // order.
            if (filterSelected.Groups.Count == 0) {
                listViewFields.Items.Clear();
                foreach (var field in filter.Fields) {

                    AddNewField(field, false);
                }
                SelectSelected(filterSelected);
                return;
            }
            // Unchecking removes only for the eight group names tested here; any other group name
            // leaves the list untouched.
            if (!checkedValue) {
                if (@group == "Common") {
                    RemoveFormListView(filter, @group, "globalCaptionCommon");
                }
                if (@group == "Mechanical") {
                    RemoveFormListView(filter, @group, "globalCaptionMechanical");
                }
                if (@group == "Architectural") {
                    RemoveFormListView(filter, @group, "globalCaptionArchitectural");
                }
                if (@group == "Host") {
                    RemoveFormListView(filter, @group, "globalCaptionHost");
                }
                if (@group == "Costs") {
                    RemoveFormListView(filter, @group, "globalCaptionCosts");
                }
                if (@group == "Selected Parameters") {
                    RemoveFormListView(filter, @group, "globalCaptionSelectedParemeters");
                }
                if (@group == "Child") {
                    RemoveFormListView(filter, @group, "globalCaptionChild");
                }
                if (@group == "Assembly") {
                    RemoveFormListView(filter, @group, "globalCaptionAssembly");
                }

            } else {
                // When the newly checked group is the only checked one, the old contents are
                // cleared before its fields are inserted.
                if (filterSelected.Groups.Count == 1) {
                    listViewFields.Items.Clear();
                }
                if (filterSelected.Groups.Count == 0) {
                    listViewFields.Items.Clear();
                }
                InsertIntoListView(@group, filter, filterSelected);
            }
        }

        /// <summary>
        /// Builds the field list from scratch in group order. With Common selected, Document and
        /// Level come first, then Mechanical, Architectural, the rest of Common, Costs, Selected
        /// Parameters and Assembly. Groups {Common, Mechanical} give Document, Level, the
        /// Mechanical fields, then the remaining Common fields.
        /// </summary>
        public virtual void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            if (filterSelected.Groups.Any(x => x == "Common")) {
                var document = filter.GetField("Document");
                var level = filter.GetField("Level");

                // Adding these first puts them at the top; the Common loop below then skips them
                // because AddFieldEPP2 ignores names already listed.
                AddFieldEPP2(document);
                AddFieldEPP2(level);

                if (filterSelected.Groups.Any(x => x == "Mechanical")) {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Mechanical")) {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Architectural")) {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Architectural")) {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Common")) {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Common")) {
                            if (field.Name != "Level" || field.Name != "Document") {
                                AddFieldEPP2(field);
                                
                                // Host fields are inserted right after the Common field named Id,
                                // so without an Id field in the Common group, Host fields are not
                                // added in this branch.
                                if (field.Name == "Id") {
                                    if (filterSelected.Groups.Any(x => x == "Host")) {
                                        if (filterSelected.Groups.Any(x => x == "Host")) {
                                            foreach (var f in filter.Fields) {
                                                if (f.GroupCollection.Any(x => x == "Host")) {
                                                    AddFieldEPP2(f);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Costs")) {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Costs")) {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Selected Parameters")) {
                    foreach (var field in filter.Fields) {
                        // Quantity and res_Quantity are kept out of the Selected Parameters fields
                        // in both branches.
                        if (field.GroupCollection.Any(x => x == "Selected Parameters") && field.Name != "Quantity" && field.Name != "res_Quantity") {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Assembly")) {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Assembly")) {
                            AddFieldEPP2(field);
                        }
                    }
                }
            } else {
                // Without Common, groups are added in the order Mechanical, Architectural, Host,
                // Costs, Selected Parameters, Assembly; Init's EnforceCommonGroup means this
                // branch is reached only by other callers.
                if (filterSelected.Groups.Any(x => x == "Mechanical")) {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Mechanical")) {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Architectural")) {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Architectural")) {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Host")) {
                    if (filterSelected.Groups.Any(x => x == "Host")) {
                        foreach (var field in filter.Fields) {
                            if (field.GroupCollection.Any(x => x == "Host")) {
                                AddFieldEPP2(field);
                            }
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Costs")) {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Costs")) {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Selected Parameters")) {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Selected Parameters") && field.Name != "Quantity" && field.Name != "res_Quantity") {
                            AddFieldEPP2(field);
                        }
                    }
                }
                if (filterSelected.Groups.Any(x => x == "Assembly")) {
                    foreach (var field in filter.Fields) {
                        if (field.GroupCollection.Any(x => x == "Assembly")) {
                            AddFieldEPP2(field);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as AddFieldEPP2 but takes a list and looks only at its first field; a null list
        /// adds nothing.
        /// </summary>
        public void AddFieldEPP(List<Field> document)
        {
            if (document != null) {
                var field = document[0];
                if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name)) {
                    AddNewField(field, true);
                }
                if (!ContainsField(field.Name)) {
                    AddNewField(field, false);
                }
            }
        }

        /// <summary>
        /// Adds the field once: checked if its name is in the current selection, otherwise
        /// unchecked; if the name is already listed, nothing changes.
        /// </summary>
        public virtual void AddFieldEPP2(Field field)
        {
            if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name)) {
                AddNewField(field, true);
            }
            if (!ContainsField(field.Name)) {
                AddNewField(field, false);
            }
        }

        /// <summary>
        /// Guarantees the selection includes Common and has a Level field to fall back on. Groups
        /// {"Mechanical"} becomes just {"Common"}, dropping the other group; null Groups becomes
        /// {"Common"} too.
        /// </summary>
        private void EnforceCommonGroup(ElementFilterSelected selectedFilter)
        {
            if (selectedFilter.Groups != null) {
                var commonFound = false;
                foreach (var group in selectedFilter.Groups) {
                    if (!string.IsNullOrWhiteSpace(group) && @group == "Common") {
                        AddLevelField(selectedFilter);
                        commonFound = true;
                    }
                }
                if (!commonFound) {
                    selectedFilter.Groups = new List<string> { "Common" };
                    AddLevelField(selectedFilter);
                }
            } else {
                selectedFilter.Groups = new List<string> { "Common" };
                AddLevelField(selectedFilter);
            }
        }

        /// <summary>
        /// Level is added only when Fields is null or empty; a non-empty field list is left as it
        /// is.
        /// </summary>
        private static void AddLevelField(ElementFilterSelected selectedFilter)
        {
            if (selectedFilter.Fields != null) {
                if (selectedFilter.Fields.Count == 0) {
                    selectedFilter.Fields.Add("Level");
                }
            } else {
                selectedFilter.Fields = new List<string> { "Level" };
            }
        }

        /// <summary>
        /// Must run before the control is used: it sets the filter and selection every other method
        /// reads, and it leaves _isLoaded false.
        /// </summary>
        public void Init(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            // Runs before the originals are captured, so the stored lists already include Common
            // and, when needed, Level.
            EnforceCommonGroup(filterSelected);
            _isLoaded = false;
            _filterSelected = filterSelected;
            _filter = filter;
            originalSelectedFields = filterSelected.Fields;
            originalSelectedGroups = filterSelected.Groups;

            listViewFields.Items.Clear();
            listViewGroups.Items.Clear();

            // FromXml returns false only when no index list matches and the filter has no
            // serialized field list; then the list is built from the selected groups.
            if (!FromXml()) {
                listViewFields.Items.Clear();
                FillFieldsListView(_filter, _filterSelected);
                AddGroups(filter, filterSelected);
                RefreshSelectedParametersFields(filter, filterSelected);
            } else {
                // Reapplying the stored indexes after the Selected Parameters pass moves fields
                // back to their saved positions, since that pass may remove and append items.
                RefreshSelectedParametersFields(filter, filterSelected);
                AddSelectedFieldsWithIndexes(_filterSelected);
            }
            // Updates the move buttons for the fresh list; with nothing selected both are
            // disabled.
            SetMoveButtons();
        }

        /// <summary>
        /// Selected groups are added first, checked and in selection order, then every other filter
        /// group unchecked; names GetGroup cannot resolve are skipped by the empty catch.
        /// </summary>
        private void AddGroups(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            foreach (var groupName in filterSelected.Groups) {
                try {
                    var fieldGroup = filter.GetGroup(groupName);
                    var itemG = new ListViewItem();
                    itemG.Text = Localization.GetString(fieldGroup.mlCode, fieldGroup.Name);
                    itemG.Tag = fieldGroup.Name;
                    itemG.Checked = true;
                    listViewGroups.Items.Add(itemG);
                } catch {
                    // ignored
                }
            }

            if (_filter.Groups != null) {
                foreach (var fieldGroup in _filter.Groups) {
                    try {
                        if (!ContainsGroup(fieldGroup.Name)) {
                            var itemG = new ListViewItem();
                            itemG.Text = Localization.GetString(fieldGroup.mlCode, fieldGroup.Name);
                            itemG.Tag = fieldGroup.Name;
                            listViewGroups.Items.Add(itemG);
                        }
                    } catch {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// When the localized Selected Parameters group is checked, drops each listed field that is
        /// not in that group, including items with no matching filter field, because remove starts
        /// true, then appends that group's fields.
        /// </summary>
        private void RefreshSelectedParametersFields(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            foreach (ListViewItem item in listViewGroups.Items) {
                if (item.Text == Localization.GetString("globalCaptionSelectedParemeters") && item.Checked) {
                    foreach (ListViewItem field in listViewFields.Items) {
                        var remove = true;
                        foreach (var f in _filter.Fields) {
                            if ((field.Tag as string) == f.Name) {
                                remove = f.GroupCollection.Any(x => x == "Selected Parameters");
                                break;
                            }
                        }
                        if (remove) {
                            listViewFields.Items.Remove(field);
                        }

                    }
                    // The group Tag falls through to the last branch of InsertIntoListView, which
                    // appends the group's fields that are not listed yet.
                    InsertIntoListView(item.Tag.ToString(), filter, filterSelected);
                }
            }
        }

        /// <summary>
        /// Rebuilds both lists from the filter's serialized field and group lists, checking the
        /// items named in the current selection; returns false if either the stored data or the
        /// selection is null.
        /// </summary>
        private bool FromXmlOld()
        {
            var localSelected = _filter.DeserializeAllFields();
            // Its result is not used here; the selection check below reads _filterSelected.
            _filter.DeserializeSelected();
            var localSelectedFilter = _filterSelected;
            if (localSelected == null || localSelectedFilter == null) {
                return false;
            }

            // Keeps the stored field order; a name GetField cannot resolve throws inside the try
            // and is skipped.
            foreach (var fieldName in localSelected.Fields) {
                var field = _filter.GetField(fieldName);
                try {
                    if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name)) {
                        AddNewField(field, true);
                    }
                    if (!ContainsField(field.Name)) {
                        AddNewField(field, false);
                    }
                } catch {
                    // ignored
                }
            }

            if (localSelected.Groups != null) {
                foreach (var groupName in localSelected.Groups) {
                    try {
                        var fieldGroup = _filter.GetGroup(groupName);
                        if (!ContainsGroup(fieldGroup.Name)) {
                            var itemG = new ListViewItem();
                            itemG.Text = Localization.GetString(fieldGroup.mlCode, fieldGroup.Name);
                            itemG.Tag = fieldGroup.Name;
                            // A stored group is checked only if the current selection also lists
                            // it.
                            if (localSelectedFilter.Groups.Any(x => x == fieldGroup.Name))
                                itemG.Checked = true;
                            listViewGroups.Items.Add(itemG);
                        }
                    } catch {
                        // ignored
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Index data is used only when every selected field has one stored position, i.e. Indexes
        /// and Fields have equal counts; otherwise the older stored form is tried.
        /// </summary>
        private bool FromXml()
        {
            if (_filterSelected.Indexes != null && _filterSelected.Indexes.Count == _filterSelected.Fields.Count) {
                listViewFields.Items.Clear();
                FillFieldsListView(_filter, _filterSelected);
                AddGroups(_filter, _filterSelected);
                AddSelectedFieldsWithIndexes(_filterSelected);
                return true;
            }
            return FromXmlOld();
        }

        /// <summary>
        /// Moves each selected, listed field to the index stored at the same position as its name
        /// in Fields, in filter field order, so a later move can shift fields placed earlier.
        /// Out-of-range indexes are swallowed.
        /// </summary>
        private void AddSelectedFieldsWithIndexes(ElementFilterSelected _filterSelected)
        {
            foreach (var field in _filter.Fields) {
                try {
                    if (_filterSelected.Fields.Any(x => x == field.Name) && ContainsField(field.Name)) {
                        SelectField(field.Name, _filterSelected.Indexes[_filterSelected.Fields.IndexOf(field.Name)]);
                    }
                } catch {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Moves the item tagged name to newIndex, clamping values past the end: with 5 items, an
        /// index of 7 becomes 4. A name not listed leaves the list unchanged.
        /// </summary>
        private void SelectField(string name, int newIndex)
        {
            var count = listViewFields.Items.Count;
            if (newIndex >= count) {
                newIndex = count - 1;
            }

            var fromIndex = -1;
            foreach (ListViewItem item in listViewFields.Items) {
                var tag = item.Tag as string;
                if (tag == name) {
                    fromIndex = item.Index;
                }
            }

            if (fromIndex != -1 && fromIndex != newIndex) {
                var item2 = listViewFields.Items[fromIndex];
                listViewFields.Items.RemoveAt(fromIndex);
                listViewFields.Items.Insert(newIndex, item2);
            }
        }

        /// <summary>
        /// The shown text is the field Caption, else the localized mlCode with the name as
        /// fallback, else the name; the Tag always holds the name so lookups work in any language.
        /// </summary>
        public void AddNewField(Field field, bool itemChecked)
        {
            var item = new ListViewItem();
            var text = field.Name;
            if (!string.IsNullOrEmpty(field.Caption)) {
                text = field.Caption;
            } else if (!string.IsNullOrEmpty(field.mlCode)) {
                text = Localization.GetString(field.mlCode, field.Name);
            }

            item.Text = text;
            item.Tag = field.Name;
            item.Checked = itemChecked;
            // Prevents duplicates, so callers may add a field without checking first.
            if (!ListViewItemsConains(item.Tag as string)) {
                listViewFields.Items.Add(item);
            }
        }

        public bool ListViewItemsConains(string value)
        {
            foreach (ListViewItem it in listViewFields.Items) {
                if ((it.Tag as string) == value) {
                    return true;
                }
            }
            return false;
        }

        private void AddNewFieldString(string field, bool itemChecked)
        {
            var item = new ListViewItem();

            item.Text = field;
            item.Tag = field;
            item.Checked = itemChecked;
            if (ListViewItemsConains(item.Tag as string)) {
                listViewFields.Items.Add(item);
            }
        }

        /// <summary>
        /// Compares item Tags, the internal field names, not the displayed captions.
        /// </summary>
        public bool ContainsField(string name)
        {
            foreach (ListViewItem it in listViewFields.Items) {
                var text = it.Tag as string;
                if (text == name) {
                    return true;
                }
            }
            return false;
        }

        private bool ContainsGroup(string name)
        {
            foreach (ListViewItem it in listViewGroups.Items) {
                var text = it.Tag as string;
                if (text == name) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reacts to a group check change after loading: Common cannot be unchecked, and any other
        /// change rebuilds the field list.
        /// </summary>
        public virtual void listViewGroups_ItemChecked(object sender,
            ItemCheckedEventArgs e)
        {
            try {
                if (!_isLoaded)
                    return;

                var tag = e.Item.Tag as string;
                if (!string.IsNullOrWhiteSpace(tag) && tag == "Common") {
                    if (!e.Item.Checked) {
                        // Setting Checked again raises this event once more; that second call sees
                        // Common checked and returns.
                        e.Item.Checked = true;
                        return;
                    }
                    return;
                }

                RefreshFieldData(e.Item);

                // If the rebuild left no field checked, Level is checked when listed, so the
                // selection always keeps at least one field where possible.
                if (listViewFields.CheckedItems.Count == 0) {
                    ListViewItem selectedParameter = null;
                    foreach (ListViewItem item in listViewFields.Items) {
                        var tagF = item.Tag as string;
                        if (!string.IsNullOrWhiteSpace(tagF) && tagF == "Level") {
                            selectedParameter = item;
                        }
                    }
                    if (selectedParameter != null) {
                        listViewFields.Items[listViewFields.Items.IndexOf(selectedParameter)].Checked = true;
                    }
                }
            } catch {
                // ignored
            }
        }

        /// <summary>
        /// Captures the current check states into new Fields and Groups lists before updating the
        /// list, so the group just toggled is already counted in Groups.
        /// </summary>
        public void RefreshFieldData(ListViewItem selectedGroupItem)
        {
            var selectedFields = new List<string>();
            foreach (ListViewItem item in listViewFields.Items) {
                if (item.Checked) {
                    selectedFields.Add(item.Tag as string);
                }
            }

            var selectedGroups = new List<string>();
            foreach (ListViewItem item in listViewGroups.Items) {
                if (item.Checked) {
                    selectedGroups.Add(item.Tag as string);
                }
            }

            // Assigning new lists leaves the ones captured in Init untouched, which btOK_Click
            // depends on to restore them.
            _filterSelected.Fields = selectedFields;
            _filterSelected.Groups = selectedGroups;
            FillFieldsListView(_filter, _filterSelected, selectedGroupItem);
        }

        private void RemoveNotChecked()
        {
            foreach (ListViewItem item in listViewFields.Items) {
                if (!item.Checked) {
                    listViewFields.Items.Remove(item);
                    continue;
                }
                var listOfSelectedGroupNames = new List<string>();
                foreach (ListViewItem itemG in listViewGroups.Items) {
                    if (itemG.Checked) {
                        listOfSelectedGroupNames.Add(itemG.Tag as string);
                    }
                }
                if (listOfSelectedGroupNames.Count > 0) {
                    foreach (var groupName in listOfSelectedGroupNames) {
                        foreach (var field in _filter.Fields) {
                            if (field.Name == item.Tag.ToString()) {
                                var check = false;
                                if (field.GroupCollection.Count > 0) {
                                    for (var i = 0; i < field.GroupCollection.Count; i++) {
                                        if (field.GroupCollection[i] == groupName) {
                                            check = true;
                                        }
                                    }
                                }

                                if (!check) {
                                    listViewFields.Items.Remove(item);
                                    continue;
                                }
                                listViewFields.Items.Remove(item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves each selected item up one place and keeps it selected; an item already at the top
        /// stays put.
        /// </summary>
        private void btMoveUp_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem lvi in listViewFields.SelectedItems) {
                if (lvi.Index > 0) {
                    var index = lvi.Index;
                    var item = lvi;
                    listViewFields.Items.RemoveAt(index);
                    listViewFields.Items.Insert(index - 1, item).Selected = true;
                }
            }
            SetMoveButtons();
        }

        private void btMoveDown_Click(object sender, EventArgs e)
        {
            // Works from the last selected item toward the first, so adjacent selected items at 2
            // and 3 end at 3 and 4 in the same order.
            for (var i = listViewFields.SelectedItems.Count - 1; i >= 0; i--) {
                var item = listViewFields.SelectedItems[i];
                if (item.Index < listViewFields.Items.Count - 1) {
                    var index = item.Index;
                    var item2 = item;
                    listViewFields.Items.RemoveAt(index);
                    listViewFields.Items.Insert(index + 1, item2).Selected = true;
                }
            }
            SetMoveButtons();
        }

        /// <summary>
        /// Up is disabled when nothing is selected or any selected item is first; Down when nothing
        /// is selected or any selected item is last.
        /// </summary>
        public void SetMoveButtons()
        {
            buttonMoveUp.Enabled = true;
            buttonMoveDown.Enabled = true;
            if (listViewFields.SelectedItems.Count == 0) {
                buttonMoveUp.Enabled = false;
                buttonMoveDown.Enabled = false;
            }
            foreach (ListViewItem item in listViewFields.SelectedItems) {
                if (item.Index == 0) {
                    buttonMoveUp.Enabled = false;
                }
                if (item.Index == listViewFields.Items.Count - 1) {
                    buttonMoveDown.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Saves the current lists through the filter, then also saves the full field list when the
        /// selection has no index list that matches its field count.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            _filter.SerializeSelected(listViewFields, listViewGroups);
            if (_filterSelected.Indexes == null || _filterSelected.Indexes.Count != _filterSelected.Fields.Count) {
                _filter.SerializeAllFields(listViewFields, listViewGroups);
            }

            // Restores the list references captured in Init, replacing the lists RefreshFieldData
            // assigned during editing.
            _filterSelected.Fields = originalSelectedFields;
            _filterSelected.Groups = originalSelectedGroups;

            // Closes whatever form hosts the control, with an OK result for the code that showed
            // it.
            var form = FindForm();
            form.DialogResult = DialogResult.OK;
            form.Close();
        }

        public virtual void listViewFields_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            SetMoveButtons();
        }

        /// <summary>
        /// ItemCheck fires before the change, so e.CurrentValue is the old state and setting
        /// e.NewValue can still cancel it. Selection follows the box being checked, and the last
        /// checked field cannot simply be cleared.
        /// </summary>
        public virtual void listViewFields_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            try {
                foreach (ListViewItem item in listViewFields.SelectedItems) {
                    item.Selected = false;
                }
                // A box being checked after loading becomes the only selected item, which also
                // updates the move buttons through the selection handler.
                if (e.CurrentValue == CheckState.Unchecked && _isLoaded) {
                    listViewFields.Items[e.Index].Selected = true;
                } else {
                    if (!_isLoaded)
                        return;
                    var tag = listViewFields.Items[e.Index].Tag as string;
                    if (string.IsNullOrWhiteSpace(tag))
                        return;
                    if (tag == "Level") {
                        // Unchecking Level while it is the only checked field is vetoed by forcing
                        // the new value back to checked.
                        if (e.NewValue == CheckState.Unchecked && listViewFields.CheckedItems.Count == 1) {
                            e.NewValue = CheckState.Checked;
                        }
                    } else {
                        // Unchecking the last checked field other than Level checks Level instead,
                        // when Level is listed.
                        if (listViewFields.CheckedItems.Count == 1 && e.NewValue == CheckState.Unchecked) {
                            ListViewItem selectedParameter = null;
                            foreach (ListViewItem item in listViewFields.Items) {
                                var tagF = item.Tag as string;
                                if (!string.IsNullOrWhiteSpace(tagF) && tagF == "Level") {
                                    selectedParameter = item;
                                }
                            }
                            if (selectedParameter != null) {
                                listViewFields.Items[listViewFields.Items.IndexOf(selectedParameter)].Checked = true;
                            }
                        }
                    }

                }
            } catch {
                // ignored
            }

        }

        private void ElementFilterControl_Load(object sender, EventArgs e)
        {
            _sys = true;
        }

        private void listViewGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void listViewGroups_Click(object sender, EventArgs e)
        {
            _sys = false;
        }

        /// <summary>
        /// Closes the host form without saving; the selection keeps any Fields and Groups lists
        /// RefreshFieldData assigned.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            FindForm().Close();
        }

        private void bottomnPanel_Paint(object sender, PaintEventArgs e)
        {
        }

        private void tableLayoutPanel2_Resize(object sender, EventArgs e)
        {

            if (tableLayoutPanel2.Width > 168) {
                splitContainer1.Width = tableLayoutPanel2.Width;
            }
        }

        private void listViewGroups_Click_1(object sender, EventArgs e)
        {
            listViewGroups_SelectedIndexChanged(sender, e);
        }
    }
}

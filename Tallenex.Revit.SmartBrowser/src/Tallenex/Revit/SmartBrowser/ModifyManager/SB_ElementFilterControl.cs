/*
 * Element filter control that adds two rules to the base control. The "Common" group can never be
 * unchecked, and the field list never ends with no checked field, because "Category" is kept or
 * re-checked. FillFieldsListView and AddFieldEPP2 build the field list from the serialized filter,
 * putting Path and Category first and checking a field when the active filter names it. The check
 * rules apply only once _isLoaded is true.
 */
using System;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public class SB_ElementFilterControl : ElementFilterControlModify2
    {
        /// <summary>
        /// Override element filter item check event to keep the Category field checked when it would be the last one unchecked
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        public override void listViewFields_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Exceptions from any step are swallowed, so a failure leaves the check change as
            // requested.
            try
            {
                // Clearing the selection first means only the item being checked, if any, ends up
                // selected.
                foreach (ListViewItem selectedItem in listViewFields.SelectedItems)
                {
                    selectedItem.Selected = false;
                }
                // ItemCheck fires before the change, so CurrentValue 0 (Unchecked) means the item
                // is being checked; it is then selected.
                if (Convert.ToInt64(e.CurrentValue) == 0 && _isLoaded)
                {
                    listViewFields.Items[e.Index].Selected = true;
                }
                else
                {
                    if (_isLoaded)
                    {
                        // Only items with a non-blank string tag take part in the rules below.
                        string Tag = listViewFields.Items[e.Index].Tag as string;
                        if (!string.IsNullOrWhiteSpace(Tag))
                        {
                            // Unchecking Category while it is the only checked item is vetoed by
                            // resetting NewValue; CheckedItems still counts the item because the
                            // change has not happened yet.
                            if (Tag == "Category")
                            {
                                if (Convert.ToInt64(e.NewValue) == 0 &&
                                    listViewFields.CheckedItems.Count == 1)
                                    e.NewValue = CheckState.Checked;
                                return;
                            }
                            else
                            {
                                // When the last checked non-Category field is unchecked, Category
                                // is checked instead. Example: with only "Mark" checked,
                                // unchecking it leaves Mark off and Category on.
                                if (listViewFields.CheckedItems.Count == 1 && Convert.ToInt64(e.NewValue) == 0)
                                {
                                    ListViewItem li = null;
                                    // If several items carry the "Category" tag, the last one
                                    // wins.
                                    foreach (ListViewItem item in listViewFields.Items)
                                    {
                                        var Tag2 = item.Tag as string;
                                        if (!string.IsNullOrWhiteSpace(Tag2) && Tag2 == "Category")
                                            li = item;
                                    }
                                    if (li != null)
                                        listViewFields.Items[listViewFields.Items.IndexOf(li)].Checked = true;
                                }

                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Override field selection changed event to refresh move buttons
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        public override void listViewFields_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Selection changes, including those made by the check handler, refresh the move
            // buttons.
            SetMoveButtons();
        }

        /// <summary>
        /// Override element filter group checked changed event to refresh fields table
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        public override void listViewGroups_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            try
            {
                if (_isLoaded)
                {
                    var Tag = e.Item.Tag as string;
                    // Unchecking Common is undone at once; the re-check raises this event again,
                    // which then returns through the same branch because the item is checked.
                    if (!string.IsNullOrWhiteSpace(Tag) && Tag == "Common")
                    {
                        if (!e.Item.Checked)
                        {
                            e.Item.Checked = true;
                            return;
                        }
                        return;
                    }
                    // For any other group the field list is refreshed; if that leaves no field
                    // checked, Category is checked so that at least one remains.
                    RefreshFieldData(e.Item);
                    if (listViewFields.CheckedItems.Count == 0)
                    {
                        ListViewItem li = null;
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            var Tag2 = item.Tag as string;
                            if (!string.IsNullOrWhiteSpace(Tag2) && Tag2 == "Category")
                                li = item;
                        }
                        if (li != null)
                            listViewFields.Items[listViewFields.Items.IndexOf(li)].Checked = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fill fields list view using fields from filter file
        /// </summary>
        /// <param name="filter">Serialized filter</param>
        /// <param name="filterSelected">Serialized active filter </param>
        public override void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            // With Common selected, Path and Category are added before the other fields so they
            // head the list; later adds of them are turned away by the ContainsField tests in
            // AddFieldEPP2.
            if (filterSelected.Groups.Any(x => x == "Common"))
            {
                var Path = filter.GetField("Path");
                var Category = filter.GetField("Category");
                AddFieldEPP2(Path);
                AddFieldEPP2(Category);
                if (filterSelected.Groups.Any(x => x == "Common"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Common"))
                        {
                            if (field.Name != "Path" || field.Name != "Category")
                                AddFieldEPP2(field);
                        }
                    }
                }
                // Selected Parameters fields follow the Common ones.
                if (filterSelected.Groups.Any(x => x == "Selected Parameters"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Selected Parameters"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
            }
            else
            {
                // Without Common, only Selected Parameters fields are listed, so Path and Category
                // appear only if they belong to that group.
                if (filterSelected.Groups.Any(x => x == "Selected Parameters"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Selected Parameters"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
            }
        }

        public override void AddFieldEPP2(Field field)
        {
            // A field named in the active filter is added checked. The unchecked add runs only if
            // ContainsField still reports the field absent, so a field already in the list is not
            // added again.
            if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
                AddNewField(field, true);
            if (!ContainsField(field.Name))
                AddNewField(field, false);
        }

    }

 
}

/*
 * Dialog that orders and enables the fields of the family tree. The constructor loads the stored
 * TreeConfigurationSettings. Load fills the list view with one item per field, checked by its
 * selected flag and tagged with its data. Move Up and Move Down shift the selected items one
 * place, SetMoveButtons disables a direction at the ends, and OK passes the list view as it stands
 * to SerializeList.
 */
using Tallenex.Revit.SmartBrowser.Common;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using System;
using System.Windows.Forms;


namespace Tallenex.Revit.SmartBrowser.Forms
{
    public partial class ConfigureTreeForm : Form
    {
        /// <summary>
        /// Replaced in the constructor; Load skips filling the list when the manager returns null.
        /// </summary>
        private TreeConfigurationSettings _cofiguration = new TreeConfigurationSettings();

        public ConfigureTreeForm()
        {
            InitializeComponent();

            _cofiguration = TreeViewFamiliesConfigurationManager.GetTreeViewFamiliesConfiguration();
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            TreeViewFamiliesConfigurationManager.SerializeList(listViewFields);

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Checking or unchecking any box clears the whole selection, so a check click never leaves
        /// items selected for moving.
        /// </summary>
        private void listViewFields_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            foreach (ListViewItem i in listViewFields.SelectedItems)
            {
                i.Selected = false;
            }
        }

        private void listViewFields_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            SetMoveButtons();
        }

        /// <summary>
        /// An item already at index 0 stays put; for example, a selected item at index 3 is
        /// removed, reinserted at 2 and selected again.
        /// </summary>
        private void btMoveUp_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listViewFields.SelectedItems)
            {
                if (item.Index > 0)
                {
                    int index = item.Index;
                    ListViewItem itm = item;

                    listViewFields.Items.RemoveAt(index);
                    listViewFields.Items.Insert(index - 1, itm).Selected = true;
                }
            }
            SetMoveButtons();
        }

        private void btMoveDown_Click(object sender, EventArgs e)
        {
            // Walks the selection from its last entry backwards. With items 2 and 3 selected, 3
            // moves to 4 before 2 moves to 3; moving 2 first would drop it onto 3's place and then
            // move 3 back above it.
            for (int i = listViewFields.SelectedItems.Count - 1; i >= 0; i--)
            {
                ListViewItem listViewItem = listViewFields.SelectedItems[i];

                // The last item cannot move down and is left where it is.
                if (listViewItem.Index < listViewFields.Items.Count - 1)
                {
                    int index = listViewItem.Index;
                    ListViewItem itm = listViewItem;

                    listViewFields.Items.RemoveAt(index);
                    listViewFields.Items.Insert(index + 1, itm).Selected = true;
                }
            }
            SetMoveButtons();
        }


        /// <summary>
        /// Starts with both buttons enabled and disables Up if any selected item is first and Down
        /// if any is last; with no selection, both are disabled.
        /// </summary>
        private void SetMoveButtons()
        {
            btMoveUp.Enabled = true;
            btMoveDown.Enabled = true;

            if (listViewFields.SelectedItems.Count == 0)
            {
                btMoveUp.Enabled = false;
                btMoveDown.Enabled = false;
            }
            else
            {
                foreach (ListViewItem item in listViewFields.SelectedItems)
                {
                    if (item.Index == 0)
                    {
                        btMoveUp.Enabled = false;
                    }

                    if (item.Index == listViewFields.Items.Count - 1)
                    {
                        btMoveDown.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the constructor has loaded the configuration, so the list reflects the stored
        /// field order and check states.
        /// </summary>
        private void ConfigureTreeForm_Load(object sender, EventArgs e)
        {
            FormLocation.SetFormLocationByMouse(this);

            if (_cofiguration != null)
            {
                foreach (TreeViewConfigurationData data in _cofiguration.TreeConfigurationFields)
                {
                    ListViewItem i = new ListViewItem();
                    i.Text = data.FilterFieldName;
                    i.Tag = data;
                    i.Checked = data.FilterFieldSelected;
                    listViewFields.Items.Add(i);
                }
            }
        }
    }
}

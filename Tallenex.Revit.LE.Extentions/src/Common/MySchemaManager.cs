/*
 * Lists every extensible-storage schema in the session in a FormShowData grid and lets the user
 * erase the ones selected. ManageSchemas fills a DataTable with one row per schema, subscribes to
 * the form's after-shown event and opens the dialog. That handler adds a Delete Schemas item to
 * the grid's context menu. The item's click handler then erases the schema and all its entities
 * for each selected row, identified by the row's GUID cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Persistence;
using Autodesk.Revit.DB.ExtensibleStorage;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using System.Data;
using Autodesk.Revit.DB;
namespace Tallenex.Revit.LE.Extentions.Common
{
    public class MySchemaManager
    {
        public MySchemaManager()
        {

        }

        public void ManageSchemas()
        {
            IList<Schema> schemas = Schema.ListSchemas();
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("SchemaName");
            dataTable.Columns.Add("Documentation");
            dataTable.Columns.Add("VendorId");
            dataTable.Columns.Add("WriteAccessLevel");
            // The click handler reads this column by the name "GUID", so the two names must stay
            // the same.
            dataTable.Columns.Add("GUID", typeof(Guid));
            foreach (Schema schema in schemas)
            {
                dataTable.Rows.Add(schema.SchemaName, schema.Documentation, schema.VendorId, schema.WriteAccessLevel.ToString(), schema.GUID);
            }
            FormShowData formShowData = new FormShowData(dataTable.DefaultView, "Schema Manager", DataGridViewSelectionMode.FullRowSelect, null, null, null, -1, new System.Drawing.Size(550, 300), null);
            formShowData.InitGridContextMenuStrip(formShowData);

            // The handler has to be attached before ShowDialog, because that call blocks until the
            // form closes.
            formShowData.ShowDataAfterShown += CheckParametersValuesAll_ShowDataAfterShown;
            formShowData.ShowDialog();
        }

        private void CheckParametersValuesAll_ShowDataAfterShown(object sender, EventArgs e)
        {
            FormShowData formShowData = sender as FormShowData;
            if (formShowData != null)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                menuItem.Name = "miDeleteSchemas";
                menuItem.Text = "Delete Schemas";
                menuItem.Click += miDeleteSchemas_Click;
                formShowData.GridContextMenuStrip.Items.Add(menuItem);
            }
        }

        private void miDeleteSchemas_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                // The form is reached through the menu's SourceControl, which is the grid the menu
                // was opened on. This works only while the item sits in a ContextMenuStrip.
                ContextMenuStrip gridContextMenuStrip = menuItem.GetCurrentParent() as ContextMenuStrip;
                FormShowData formShowData = gridContextMenuStrip.SourceControl.FindForm() as FormShowData;
                if (formShowData != null)
                {
                    foreach (DataGridViewRow row in formShowData.dataGrid.SelectedRows)
                    {
                        MySchema.EraseSchemaAndAllEntities(row.Cells["GUID"].Value.ToString());
                    }

                }
            }
        }

    }
}

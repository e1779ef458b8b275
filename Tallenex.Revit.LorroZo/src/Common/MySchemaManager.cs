/*
 * Lists the extensible-storage schemas that Revit's Schema.ListSchemas returns in a grid dialog
 * and lets the user erase the selected ones. ManageSchemas fills a DataTable with one row per
 * schema and opens FormShowData modally. After the form is shown, its ShowDataAfterShown event
 * adds a "Delete Schemas" item to the grid's context menu. Clicking that item passes each selected
 * row's GUID to MySchema.EraseSchemaAndAllEntities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.Common.Forms;
using Tallenex.Revit.LorroZo.Common.Openings;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Tallenex.Revit.LorroZo.Common;


namespace Tallenex.Revit.LorroZo.Common
{
    public class MySchemaManager
    {
        public void ManageSchemas()
        {
            IList<Schema> schemas = Schema.ListSchemas();

            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("SchemaName");
            dataTable.Columns.Add("Documentation");
            dataTable.Columns.Add("VendorId");          
            dataTable.Columns.Add("WriteAccessLevel");
            // The click handler reads this column by the name "GUID", so renaming it here breaks
            // deletion.
            dataTable.Columns.Add("GUID", typeof(System.Guid));


            foreach (Schema schema in schemas)
            {
                // WriteAccessLevel goes in as text because that column was added without a type.
                dataTable.Rows.Add(schema.SchemaName, schema.Documentation, schema.VendorId, schema.WriteAccessLevel.ToString(), schema.GUID);
            }


            // Full-row selection is what makes the click handler's SelectedRows hold the rows the
            // user picked.
            FormShowData formShowData = new FormShowData(dataTable.DefaultView, "Schema Manager", DataGridViewSelectionMode.FullRowSelect, (bool[])null, (int[])null, (string[])null, -1, new System.Drawing.Size(550, 300), (string)null);

            formShowData.InitGridContextMenuStrip(formShowData);
            // The delete item is not added here but in the ShowDataAfterShown handler, onto the
            // strip set up on the line above.
            formShowData.ShowDataAfterShown += new EventHandler(CheckParametersValuesAll_ShowDataAfterShown);

            formShowData.ShowDialog();
        }

        void CheckParametersValuesAll_ShowDataAfterShown(object sender, EventArgs e)
        {
            // If the sender is not a FormShowData, no menu item is added.
            FormShowData form = sender as FormShowData;
            if (form != null)
            {
               
                ToolStripMenuItem miDeleteSchemas = new ToolStripMenuItem();
                miDeleteSchemas.Name = "miDeleteSchemas";
                miDeleteSchemas.Text = "Delete Schemas";
                miDeleteSchemas.Click += new EventHandler(miDeleteSchemas_Click);
                form.GridContextMenuStrip.Items.Add(miDeleteSchemas);
            }
        }

        void miDeleteSchemas_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                ContextMenuStrip parent = item.GetCurrentParent() as ContextMenuStrip;
                // The form is reached through the control that opened the context menu, not
                // through a stored reference.
                FormShowData form = parent.SourceControl.FindForm() as FormShowData;
                if (form != null)
                {
                    foreach (DataGridViewRow row in form.dataGrid.SelectedRows)
                    {                                             
                        // Schemas are erased one at a time, in SelectedRows order.
                        MySchema.EraseSchemaAndAllEntities(row.Cells["GUID"].Value.ToString());
                    }
                }
            }
        }
    }
}

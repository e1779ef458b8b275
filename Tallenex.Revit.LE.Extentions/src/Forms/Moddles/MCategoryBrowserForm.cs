/*
 * Extends the family type browser with multi-select and a document drop-down bound to a DataTable
 * of Id and Title rows. The add, remove and rename methods edit only that table, and the data
 * binding carries each change into the combo box. The table exists from construction, so rows
 * added before the combo box is created still appear once it is.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Forms.Moddles
{
    /// <summary>
    /// The family type browser shown modeless over the project (021's project browser opens it):
    /// several types can be chosen, and a list of the open documents takes the place of the
    /// keep-dimensions box.
    /// </summary>
    public class MCategoryBrowserForm : CategoryBrowserForm
    {
        private readonly DataTable _documents = new DataTable();
        private ComboBox comboBoxDocuments;

        /// <summary>
        /// No transaction is passed to the base form.
        /// </summary>
        public MCategoryBrowserForm() : base(null)
        {
            _documents.Columns.Add("Id", typeof(int));
            _documents.Columns.Add("Title", typeof(string));
        }

        public void EnableMultiSelction()
        {
            listViewTypes.MultiSelect = true;
        }

        public void ReplaceKeepOdlDimensionsWithDocumentCombobox()
        {
            cbKeepOldDimensions.Visible = false;
            // Each call adds another combo box bound to the same table, so it is meant to be
            // called once.
            comboBoxDocuments = new ComboBox { Name = "comboBoxDocuments", Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Title", ValueMember = "Id", DataSource = _documents };
            Controls.Add(comboBoxDocuments);
        }

        public void AddNewDocumentToComboxDocuments(string title, int id)
        {
            // Ids already present are ignored, and their titles are not updated.
            if (!_documents.Rows.Cast<DataRow>().Any(r => (int)r["Id"] == id))
                _documents.Rows.Add(id, title);
        }

        public void RemoveDocumentFromComboBoxDocuments(string title, int id)
        {
            // The matching rows are copied with ToList first, because removing them while
            // enumerating the table's rows would break the loop; the title is not used.
            foreach (DataRow row in _documents.Rows.Cast<DataRow>().Where(r => (int)r["Id"] == id).ToList())
                _documents.Rows.Remove(row);
        }

        public void RenameDocumentInDTApplicationDocumentsTable(string title, int id)
        {
            // Every row with the id is renamed; since add skips duplicate ids, that is at most one
            // row.
            foreach (DataRow row in _documents.Rows.Cast<DataRow>().Where(r => (int)r["Id"] == id))
                row["Title"] = title;
        }
    }
}

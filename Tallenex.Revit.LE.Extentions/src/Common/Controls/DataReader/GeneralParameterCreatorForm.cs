/*
 * Loads a data file into the grid and, on OK, creates shared parameters for the offered columns;
 * unless the form was built only to create them, it then writes row values into the target
 * elements. The targets are the given elements or, when none are given, the document's project
 * information. The same targets decide which column headers turn yellow when a file is read and
 * which elements get values. The category comes from the first element, else from the file name
 * info, else project information. A file is opened through the button, through InitialFilePath at
 * load, or by a subclass calling OpenFile.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataReader.DataReaderForRooms;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.DataReader
{
    /// <summary>
    /// Creates the shared parameters of a data file's columns for the elements' category (the
    /// file's, or the project information when no elements are given) and, unless asked only to
    /// create them, writes each element the values of the row of its type name (of the only row
    /// when there is one); with no elements, the first row goes to the project information.
    /// </summary>
    public class GeneralParameterCreatorForm : System.Windows.Forms.Form
    {
        public const string ParameterGroupName = "DataReader";

        public DataReaderControl dataReader;
        public Button buttonOpen;
        public Button buttonOK;
        public Button buttonCancel;

        public bool CenterForm;
        /// <summary>
        /// Set once parameters were created.
        /// </summary>
        public bool CreateProjectParametersRun;
        /// <summary>
        /// This field is public, so replacing it after construction changes both the targets and
        /// the category chosen.
        /// </summary>
        public List<Element> _elementsList;

        protected readonly ExternalCommandData _commandData;
        private readonly bool _createParametersOnly;

        /// <summary>
        /// Both shorter constructors leave createParametersOnly false, so values are written.
        /// </summary>
        public GeneralParameterCreatorForm(ExternalCommandData commandData, string caption) : this(commandData, caption, null, false)
        {
        }

        public GeneralParameterCreatorForm(ExternalCommandData commandData, string caption, List<Element> elements) : this(commandData, caption, elements, false)
        {
        }

        public GeneralParameterCreatorForm(ExternalCommandData commandData, string caption, List<Element> elements, bool createParametersOnly)
        {
            _commandData = commandData;
            _elementsList = elements;
            _createParametersOnly = createParametersOnly;
            dataReader = new DataReaderControl { Name = "dataReader", Dock = DockStyle.Fill };
            buttonOpen = new Button { Name = "buttonOpen", Text = Localization.GetString("buttonOpen") };
            buttonOpen.Click += (s, e) =>
            {
                // LibraryDirectory is set to the first opened file's folder when it was unset, so
                // the dialog starts there next time.
                using (OpenFileDialog dialog = new OpenFileDialog { InitialDirectory = dataReader.LibraryDirectory, Filter = "*.txt|*.txt|*.*|*.*" })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        OpenFile(dialog.FileName);
                }
            };
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK") };
            buttonOK.Click += (s, e) =>
            {
                // The form closes only when a file is loaded; otherwise OK does nothing visible.
                if (CreateParameters())
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Name = "panelButtons", Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK, buttonOpen });
            Text = caption;
            Name = "GeneralParameterCreatorForm";
            ClientSize = new Size(700, 450);
            CancelButton = buttonCancel;
            Controls.Add(dataReader);
            Controls.Add(buttons);
            Load += (s, e) =>
            {
                if (CenterForm)
                    CenterToScreen();
                // The initial file is opened only when no table is loaded yet, so a file opened
                // before the form is shown is kept.
                if (!string.IsNullOrEmpty(dataReader.InitialFilePath) && dataReader.Table == null)
                    OpenFile(dataReader.InitialFilePath);
            };
        }

        protected Document Document
        {
            get { return _commandData.Application.ActiveUIDocument.Document; }
        }

        /// <summary>
        /// Reads the data file into the grid.
        /// </summary>
        public bool OpenFile(string fullPath)
        {
            // A column counts as existing only when every target has a parameter of that name.
            // Example: with three walls and one of them lacking it, the header turns yellow.
            return dataReader.OpenFileFromString(fullPath, Document, name => Targets().All(e => e.LookupParameter(name) != null));
        }

        /// <summary>
        /// Creates the parameters of the file's columns (those offered) and writes their values;
        /// false when no file is read.
        /// </summary>
        public bool CreateParameters()
        {
            if (dataReader.Table == null)
                return false;
            Document document = Document;
            // The first element's category wins even if the other elements differ; the file name
            // info is consulted only when there are no elements or the first has no category.
            BuiltInCategory category = _elementsList != null && _elementsList.Count > 0 && _elementsList[0].Category != null
                ? (BuiltInCategory)_elementsList[0].Category.Id.IntegerValue
                : dataReader.Data.FileNameInfo != null && dataReader.Data.FileNameInfo.Category != BuiltInCategory.INVALID ? dataReader.Data.FileNameInfo.Category : BuiltInCategory.OST_ProjectInformation;
            CategorySet categories = new CategorySet();
            categories.Insert(document.Settings.Categories.get_Item(category));
            Dictionary<string, SharedParameters.Definition> definitions = new Dictionary<string, SharedParameters.Definition>();
            List<string> columns = new List<string>();
            foreach (DataGridViewColumn column in dataReader.dataGridView.Columns)
            {
                // This skips the type and guid columns and, when InsertOnlyYellowFieldsToConfigure
                // is set, every column whose parameter already exists.
                if (!dataReader.IsColumnToConfigure(column))
                    continue;
                DataReaderParameterInfo info = dataReader.Data.GetParameterInfo(column.Name);
                // Columns whose header gives no parameter type become Text parameters.
                ParameterType type = info != null && info.parameterType != null ? (ParameterType)info.parameterType : ParameterType.Text;
                definitions[column.Name] = new SharedParameters.Definition(column.Name, type, categories);
                columns.Add(column.Name);
            }
            DataReaderSharedParametersManager.CreateSharedParametersFromColumns(document, category, SharedParameters.evbeVikSharedFile, ParameterGroupName, definitions);
            // This is true when at least one column was offered.
            CreateProjectParametersRun = definitions.Count > 0;
            if (!_createParametersOnly)
                WriteValues(columns);
            // The result is true even when no column was offered, so OK still closes the form.
            return true;
        }

        private IEnumerable<Element> Targets()
        {
            return _elementsList != null && _elementsList.Count > 0 ? _elementsList : new List<Element> { Document.ProjectInformation };
        }

        private void WriteValues(List<string> columns)
        {
            DataTable table = dataReader.Table;
            bool hasType = table.Columns.Contains(DataReaderGlobalParameters.columnName_Type);
            foreach (Element element in Targets())
            {
                // The name matched against the Type column is the element's type name, else the
                // element's own name.
                string typeName = ElementInfoCS.GetObjectTypeAsElement(element)?.Name ?? element.Name;
                // One row goes to every target; no elements means the first row goes to the
                // project information. Otherwise an element takes the row whose Type text equals
                // its type name; without a Type column it gets nothing and is skipped.
                DataRow row = table.Rows.Count == 1 || _elementsList == null || _elementsList.Count == 0 ? table.Rows.Cast<DataRow>().FirstOrDefault()
                    : hasType ? table.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r[DataReaderGlobalParameters.columnName_Type]) == typeName) : null;
                if (row == null)
                    continue;
                foreach (string column in columns)
                {
                    // Empty cells are skipped, so they leave the element's current value as it is.
                    if (!(row[column] is DBNull))
                        ElementInfoCS.SetParameterValue(element, column, row[column]);
                }
            }
        }
    }
}

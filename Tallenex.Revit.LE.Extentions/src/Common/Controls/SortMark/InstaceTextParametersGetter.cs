using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark
{
    /// <summary>
    /// Asks the user which parameter of a category's elements a command is to write to: the
    /// parameters the elements show (of the type asked for, and writable) are listed by name, the
    /// one double-clicked or chosen with OK is returned (null when cancelled).
    /// </summary>
    public static class InstaceTextParametersGetter
    {
        /// <summary>
        /// The shared parameter file the tools' own parameters are kept in.
        /// </summary>
        public static string evbeVikSharedFile = "VELRIVIA_SharedParameters.txt";

        public static string GetTextParameter(Document doc, Category category, string componentName, string defaultParameterName = null, int x = 0, int y = 0)
        {
            Point? location = x == 0 && y == 0 ? (Point?)null : new Point(x, y);
            return Choose(GetParameters(doc, category, p => p.StorageType == StorageType.String && !p.IsReadOnly), Localization.GetString("globalCaptionSelectParameter"), defaultParameterName, location);
        }

        public static string GetParameter(Document doc, Category category, string componentName, ParameterType parameterType = ParameterType.Text)
        {
            return Choose(GetParameters(doc, category, p => !p.IsReadOnly && IsOfType(p, parameterType)), Localization.GetString("globalCaptionSelectParameter"), null, null);
        }

        public static string GetAllVisibleNotReadOnlyParameters(Document doc, Category category, string componentName, ParameterType parameterType, string caption)
        {
            return Choose(GetParameters(doc, category, p => !p.IsReadOnly && IsOfType(p, parameterType)), caption, null, null);
        }

        /// <summary>
        /// The parameters of the storage type (writable ones only unless readOnlyToo), by name and
        /// parameter, for a calculation over them.
        /// </summary>
        public static List<KeyValuePair<string, object>> GetAllVisibleInstanceParametersCalculateValue(Document doc, Category category, StorageType storageType, bool readOnlyToo)
        {
            return GetParameters(doc, category, p => p.StorageType == storageType && (readOnlyToo || !p.IsReadOnly))
                .Select(p => new KeyValuePair<string, object>(p.Definition.Name, p)).ToList();
        }

        /// <summary>
        /// The parameters of the type by name; read-only ones too when asked, type parameters too
        /// when asked.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleInstanceParameters(Document doc, Category category, ParameterType parameterType, bool readOnlyToo, bool typeParametersToo)
        {
            return GetParameters(doc, category, p => IsOfType(p, parameterType) && (readOnlyToo || !p.IsReadOnly), typeParametersToo)
                .ToDictionary(p => p.Definition.Name, p => new ParameterInfo(p, !(p.Element is ElementType)));
        }

        /// <summary>
        /// Double-clicking a parameter chooses it.
        /// </summary>
        public static void FormShowData_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            FormShowData form = sender as FormShowData;
            if (form != null && e.RowIndex >= 0)
            {
                form.DialogResult = DialogResult.OK;
                form.Close();
            }
        }

        private static bool IsOfType(Parameter parameter, ParameterType parameterType)
        {
            if (parameterType == ParameterType.Text)
                return parameter.StorageType == StorageType.String;
            return parameter.Definition.ParameterType == parameterType;
        }

        /// <summary>
        /// The visible parameters (one of each name) of the category's elements in the document.
        /// </summary>
        private static List<Parameter> GetParameters(Document doc, Category category, System.Func<Parameter, bool> accept, bool typeParametersToo = false)
        {
            Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
            foreach (Element element in new FilteredElementCollector(doc).OfCategoryId(category.Id).WhereElementIsNotElementType().ToElements())
            {
                IEnumerable<Parameter> all = element.Parameters.Cast<Parameter>();
                Element type = typeParametersToo ? ElementInfoCS.GetObjectTypeAsElement(element) : null;
                if (type != null)
                    all = all.Concat(type.Parameters.Cast<Parameter>());
                foreach (Parameter parameter in all)
                {
                    InternalDefinition definition = parameter.Definition as InternalDefinition;
                    if ((definition == null || definition.Visible) && !parameters.ContainsKey(parameter.Definition.Name) && accept(parameter))
                        parameters[parameter.Definition.Name] = parameter;
                }
            }
            return parameters.Values.OrderBy(p => p.Definition.Name).ToList();
        }

        private static string Choose(List<Parameter> parameters, string caption, string defaultName, Point? location)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Parameter Name", typeof(string));
            foreach (Parameter parameter in parameters)
                table.Rows.Add(parameter.Definition.Name);
            FormShowData form = new FormShowData(table.DefaultView, caption, DataGridViewSelectionMode.FullRowSelect, null, new[] { 300 },
                new[] { Localization.GetString("globalCaptionParameterName") }, 0, null, location);
            form.dataGrid.MultiSelect = false;
            form.ShowDataCellDoubleClick += FormShowData_CellDoubleClick;
            form.ShowDataAfterShown += (s, e) =>
            {
                foreach (DataGridViewRow row in form.dataGrid.Rows)
                {
                    if (defaultName != null && (string)row.Cells[0].Value == defaultName)
                        form.dataGrid.CurrentCell = row.Cells[0];
                }
            };
            if (form.ShowDialog() != DialogResult.OK || form.dataGrid.SelectedRows.Count == 0)
                return null;
            return form.dataGrid.SelectedRows[0].Cells[0].Value as string;
        }
    }
}

using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.DataReader
{
    /// <summary>
    /// The parameter creator over a list of data files (a table with their full paths): the
    /// file chosen in the list is read into the grid.
    /// </summary>
    public class GeneralParameterCreatorFormWithWizzard : GeneralParameterCreatorForm
    {
        public ListBox listBoxFiles;

        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, string caption, DataTable files) : this(commandData, caption, null, files)
        {
        }

        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, string caption, List<Element> elements, DataTable files) : base(commandData, caption, elements)
        {
            listBoxFiles = new ListBox { Name = "listBoxFiles", Dock = DockStyle.Left, Width = 220 };
            foreach (DataRow row in files.Rows)
                listBoxFiles.Items.Add(row[GlobalConstantsBid.FullPath_ColumnName].ToString());
            listBoxFiles.SelectedIndexChanged += (s, e) =>
            {
                if (listBoxFiles.SelectedItem != null)
                    OpenFile(listBoxFiles.SelectedItem.ToString());
            };
            Controls.Add(listBoxFiles);
            listBoxFiles.BringToFront();
            dataReader.BringToFront();
        }
    }
}

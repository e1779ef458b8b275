using System.Data;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// The plain element grid of the older insertion layout: the table given, in a grid.
    /// </summary>
    public partial class BidBrowser : UserControl
    {
        public DataGridView dataGridView;

        public BidBrowser()
        {
            dataGridView = new DataGridView { Name = "dataGridView", Dock = DockStyle.Fill, AllowUserToAddRows = false, ReadOnly = true };
            Controls.Add(dataGridView);
        }

        public DataTable DataTable
        {
            get { return dataGridView.DataSource as DataTable; }
            set { dataGridView.DataSource = value; }
        }
    }
}

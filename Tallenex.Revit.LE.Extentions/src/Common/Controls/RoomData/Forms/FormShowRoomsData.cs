using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.Forms
{
    /// <summary>
    /// The walls around the rooms (see RoomWalls), with each room's total wall area.
    /// </summary>
    public class FormShowRoomsData : Form
    {
        public DataGridView dataGridViewSegments;
        public DataGridView dataGridViewRooms;
        public Button buttonClose;

        /// <summary>
        /// Set when the form runs beside the model (not modal to a command).
        /// </summary>
        public bool initTransaction4Modless;

        public FormShowRoomsData(DataTable roomCurves, DataTable roomIds, ExternalCommandData commandData, string settingsName)
        {
            DataTable rooms = new DataTable("Rooms");
            rooms.Columns.Add("RoomId", typeof(int));
            rooms.Columns.Add("RoomName", typeof(string));
            rooms.Columns.Add("Area", typeof(double));
            foreach (var room in roomCurves.Rows.Cast<DataRow>().GroupBy(r => (int)r["RoomId"]))
                rooms.Rows.Add(room.Key, room.First()["RoomName"], room.Sum(r => (double)r["Area"]));
            dataGridViewRooms = new DataGridView { Name = "dataGridViewRooms", Dock = DockStyle.Top, Height = 150, ReadOnly = true, AllowUserToAddRows = false, DataSource = rooms };
            dataGridViewSegments = new DataGridView { Name = "dataGridViewSegments", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = roomCurves };
            buttonClose = new Button { Name = "buttonClose", Text = Localization.GetString("buttonClose"), Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            Name = settingsName;
            Text = Localization.GetString("menuItemShowRoomsData");
            ClientSize = new Size(600, 450);
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = buttonClose;
            Controls.Add(dataGridViewSegments);
            Controls.Add(dataGridViewRooms);
            Controls.Add(buttonClose);
        }
    }
}

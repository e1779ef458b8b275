namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.HellperClasses
{
    /// <summary>
    /// One row of a check-box grid: a display name, its mlCode and the checked state.
    /// </summary>
    public class zaltezaDataGridCheckBox
    {

        public string Name;
        public string mlCode;

        public bool Checked;

        public zaltezaDataGridCheckBox()
        {
        }

        public zaltezaDataGridCheckBox(string Name, string mlCode, bool Checked)
        {
            this.Name = Name;
            this.mlCode = mlCode;
            this.Checked = Checked;
        }
    }


}

/*
 * Holds the settings for one grid-sorting configuration: three display and marking flags, plus its
 * name, code and starting mark value.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortGrids
{


    public class SortGridsSettings
    {
        public bool showArc;
        public bool showDiagonal;
        public bool changeLastSymbol;

        public string configurationName;
        public string configurationCode;
        public string startMarkValue;

        public SortGridsSettings() { }
        /// <summary>
        /// configurationName is not set by this constructor and stays null until it is assigned.
        /// </summary>
        public SortGridsSettings(string configurationCode, string startMarkValue, bool showArc, bool showDiagonal, bool changeLastSymbol)
        {
            this.configurationCode = configurationCode;
            this.startMarkValue = startMarkValue;
            this.showArc = showArc;
            this.showDiagonal = showDiagonal;
            this.changeLastSymbol = changeLastSymbol;
        }

    }
}

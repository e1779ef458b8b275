/*
 * Stores sort-grid settings in a dictionary keyed by settings code, next to the previously
 * selected key and an automatic-sort flag. Both types expose public fields and parameterless
 * constructors, so they can be created empty and filled field by field.
 */
using Tallenex.Revit.LorroZo.Common.Controls.SelectBySymbologyIdea.HelperClasses;


namespace Tallenex.Revit.LorroZo.Common.Controls.SortGrids
{
    public class SortGridsXmlObject
    {
        #region Properties
        public string previouslySelectedSettings;
        public bool automaticallySortGrids;
        public SerializableDictionary<string, SortGridsSettings> settings = new SerializableDictionary<string, SortGridsSettings>();
        #endregion  

        #region CtorAndDtor
        

        public SortGridsXmlObject()
        {
            
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Inserts or overwrites, so each code maps to at most one settings object; a second call
        /// with the same code replaces the first.
        /// </summary>
        public void Add(string settingsCode, SortGridsSettings sortGridsettings)
        {
            if (!settings.ContainsKey(settingsCode))
            {
                settings.Add(settingsCode,sortGridsettings);
            }
            else
            {
                settings[settingsCode] = sortGridsettings;
            }
        }
        #endregion
    }

    public class SortGridsSettings
    {
        public bool showArc;
        public bool showDiagonal;
        public bool changeLastSymbol;
        public string configurationName;
        public string configurationCode;
        public string startMarkValue;

        public SortGridsSettings()
        {
        }

        /// <summary>
        /// configurationName is not set here and stays null until assigned separately.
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

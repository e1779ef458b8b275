/*
 * Holds grid-sorting state: the key of the last chosen settings, an automatic-sort flag, and named
 * SortGridsSettings entries kept in a SerializableDictionary that Add fills.
 */
using Tallenex.Revit.LE.Extentions.Common.FormSettings;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortGrids
{
    public class SortGridsXmlObject
    {
        public string previouslySelectedSettings = null;
        public bool automaticallySortGrids = false;

        public SerializableDictionary<string, SortGridsSettings> settings = new SerializableDictionary<string, SortGridsSettings>();


        public SortGridsXmlObject()
        {

        }

        /// <summary>
        /// The ContainsKey check keeps a repeated code from reaching Add; that code's existing
        /// entry is overwritten instead.
        /// </summary>
        public void Add(string settingsCode, SortGridsSettings sortGridsettings)
        {
            if (!this.settings.ContainsKey(settingsCode))
                this.settings.Add(settingsCode, sortGridsettings);
            else
                this.settings[settingsCode] = sortGridsettings;
        }
    }
}

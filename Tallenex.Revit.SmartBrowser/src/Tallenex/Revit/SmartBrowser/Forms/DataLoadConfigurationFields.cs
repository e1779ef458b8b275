/*
 * Holds data-load configuration as plain fields and properties with no logic. Each
 * DataLoadPNGDWFXLocations entry pairs one XML file with its PNG/DWFX location list.
 */
using System.Collections.Generic;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    public class DataLoadConfigurationFields
    {
        /// <summary>
        /// Locations is an auto-property with its own storage, separate from the lowercase
        /// locations field. Locations starts as null, while locations starts empty.
        /// </summary>
        public List<string> Locations
        { get; set; }
        private List<string> paths = new List<string>();
        public List<string> Paths
        { get { return paths; } set { paths = value; } }
        public string Path = string.Empty;
        public bool exportDWFX;
        public bool StartExternalSmartBrowserAutomaticaly;
        public List<string> locations = new List<string>(); 
        /// <summary>
        /// This list starts as null until a caller assigns it.
        /// </summary>
        public List<DataLoadPNGDWFXLocations> PngDwfxStorageLocations;

        public DataLoadConfigurationFields()
        {
        }

        public DataLoadConfigurationFields(string path)
        {
            this.Path = path;
        }

    }

    public class DataLoadPNGDWFXLocations
    {
        public List<string> PNGDWFXLocations;
        public string XMLFile = "";

        public DataLoadPNGDWFXLocations()
        {
        }
        public DataLoadPNGDWFXLocations(string xmlFile, List<string> pngDwfxLocations)
        {
            XMLFile = xmlFile;
            // The list reference is stored as given, so later changes by the caller show up here.
            PNGDWFXLocations = pngDwfxLocations;
        }
    }
}

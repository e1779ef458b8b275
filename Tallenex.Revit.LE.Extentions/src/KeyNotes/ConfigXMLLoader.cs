using System.IO;
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.KeyNotes
{
    /// <summary>
    /// Reads the keynote configuration (KeyNotesConfig.xml).
    /// </summary>
    public class ConfigXMLLoader
    {
        /// <summary>
        /// The configuration in the file; an empty one when there is no such file.
        /// </summary>
        public KeyDataFile LoadXML(string fileName)
        {
            if (!File.Exists(fileName))
                return new KeyDataFile();
            using (FileStream stream = File.OpenRead(fileName))
                return (KeyDataFile)new XmlSerializer(typeof(KeyDataFile)).Deserialize(stream);
        }
    }
}

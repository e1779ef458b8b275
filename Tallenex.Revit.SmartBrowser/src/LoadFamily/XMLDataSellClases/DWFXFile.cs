using System.Xml.Serialization;

namespace LoadFamily.XMLDataSellClases
{
    /// <summary>
    /// One DWFX preview file of a family, held as the element text (as File holds its own).
    /// </summary>
    public class DWFXFile
    {
        [XmlText()]
        public string oFile = string.Empty;
    }
}

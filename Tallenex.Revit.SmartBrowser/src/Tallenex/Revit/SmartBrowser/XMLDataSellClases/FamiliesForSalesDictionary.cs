/*
 * Record pairing a family file name and path with a copy flag. The public fields and parameterless
 * constructor let XmlSerializer write and read it, as elements by default.
 */
using System.Xml.Serialization;

namespace Tallenex.Revit.SmartBrowser.XMLDataSellClases
{
    public class FamiliesForSalesDictionary
    {
        public string fileName = string.Empty;
        public string filePath = string.Empty;
        public bool copy;
        public FamiliesForSalesDictionary()
        {

        }
        public FamiliesForSalesDictionary(string fileName, string filePath, bool copy)
        {

            this.fileName = fileName;
            this.filePath = filePath;
            this.copy = copy;
        }
    }
}

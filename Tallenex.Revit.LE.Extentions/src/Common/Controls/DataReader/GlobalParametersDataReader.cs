/*
 * Holds the data reader's shared static names: two XML data file names and the string that marks a
 * parameter type as other.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Controls.DataReader
{
    public class GlobalParametersDataReader
    {
        public GlobalParametersDataReader()
        {
        }

        public static string XML_ReadDataConfigureFilter_DataFile = "_ReadDataConfigureFilter.xml";
        public static string XML_DataReaderSelectedParameters_DataFile = "DataReaderSelectedParameters.xml";

        public static string parameterTypeOther = "other";
    }
}

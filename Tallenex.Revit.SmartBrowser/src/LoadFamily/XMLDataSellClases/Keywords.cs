/*
 * Holds one keyword string for XML serialization as element text; a null or empty value is
 * ignored, so the field keeps its last non-empty value.
 */
namespace LoadFamily.XMLDataSellClases
{
    public  class Keywords
    {
        public Keywords()
        {

        }

        private string okeywords = string.Empty;

        [System.Xml.Serialization.XmlText]
        public string oKeywords
        {
            get { return okeywords; }
            set
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    okeywords = value;
                }
            }

        }
    }
}

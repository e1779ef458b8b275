/*
 * XML holder for a family list; each oFamily is written as its own Family element without a
 * wrapper element.
 */
#region Using directives

using System.Collections.Generic;
using System.Xml.Serialization;

#endregion

namespace LoadFamily.XMLDataClases
{
    public class Families
    {
        private List<oFamily> ofamily;

        [XmlElement(ElementName = "Family", Type = typeof(oFamily))]
        public List<oFamily> OFamily
        {
            get { return ofamily; }
            set { ofamily = value; }
        }
    }
}

/*
 * Root object for XML deserialization of a family list, mapping each repeated "Family" element to
 * an oFamily.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LoadFamily.XMLDataSellClases
{
    public class Families
    {
        List<oFamily> ofamily;

        [XmlElement(ElementName = "Family", Type = typeof(oFamily))]
        public List<oFamily> OFamily
        {
            get { return ofamily; }
            set { ofamily = value; }
        }
    }
}

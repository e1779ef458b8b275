/*
 * Defines XML serialization shapes: a wrapper that exposes a list of DWFXFile items under a named
 * element, and a Category that maps the element's text to one property and its oxidid attribute to
 * another. The Category setters skip null or empty input, so fields start as empty strings and are
 * never cleared.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Serialization;

namespace LoadFamily.XMLDataSellClases
{
    public class DWFXFiles
    {
        private List<DWFXFile> dwfxFiles;

        [XmlElement(ElementName = "DWFX Files")]
        public  List<DWFXFile> oDwfxFiles
        {
            get { return dwfxFiles; }
            set { dwfxFiles= value; }
        }
    }

    public class Category {
        private string ocategory = string.Empty;
        private string oxidid = string.Empty;

        [XmlText]
        public string oCategory {
            get { return ocategory; }
            set
            {
                // Null or empty values are dropped, so the old value stays; deserializing an empty
                // element leaves it as string.Empty.
                if (!String.IsNullOrEmpty(value))
                {
                    ocategory = value;
                }
            }
        }

        [XmlAttribute(AttributeName = "oxidid")]
        public string Oxidid 
        {
            get { return oxidid; }
            set
            {
                // Same rule as the text: null or empty input keeps the current value.
                if (!String.IsNullOrEmpty(value))
                {
                    oxidid = value;
                }
            }
        }
    }
}

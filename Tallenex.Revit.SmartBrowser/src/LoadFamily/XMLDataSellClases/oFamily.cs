/*
 * Holds one family record read from or written to XML by XmlSerializer, with each public member
 * mapped to a named element.
 */
using System;
using System.Xml.Serialization;

namespace LoadFamily.XMLDataSellClases
{
    public class oFamily
    {
        /// <summary>
        /// When the FreeModel element is absent, the value stays false.
        /// </summary>
        bool freeModel = false;

        [XmlElement(ElementName = "FreeModel")]
        public bool FreeModel
        {
            get { return freeModel; }
            set { freeModel = value; }
        }

        /// <summary>
        /// Cost is kept as the element's raw text, not a number; like the other strings here it
        /// defaults to empty rather than null.
        /// </summary>
        string cost = string.Empty;

        [XmlElement(ElementName = "Cost")]
        public string oCost
        {
            get { return cost; }
            set { cost = value; }
        }

        string ofamilyName = string.Empty;

        [XmlElement(ElementName = "FamilyName")]
        public string oFamilyName
        {
            get { return ofamilyName; }
            set { ofamilyName = value; }
        }

        /// <summary>
        /// Category and Keywords are public fields, which XmlSerializer maps like properties; they
        /// stay null when their elements are missing.
        /// </summary>
        [XmlElement(ElementName = "Category")]
        public Category category;

        string ocategory = string.Empty;

        [XmlElement(ElementName = "Keywords")]
        public Keywords keywords;

        string description = string.Empty;

        [XmlElement(ElementName = "Description")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        string descriptionAdditional = string.Empty;

        [XmlElement(ElementName = "Version")]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        string version = string.Empty;

        [XmlElement(ElementName = "DescriptionAdditional")]
        public string DescriptionAdditional
        {
            get { return descriptionAdditional; }
            set { descriptionAdditional = value; }
        }

        string typesParameters = string.Empty;

        /// <summary>
        /// Nested objects such as Params, Images, Files and the DWFX files stay null unless their
        /// elements are present, so readers must check them before use.
        /// </summary>
        private Params oParams;

        [XmlElement(ElementName = "Params")]
        public Params OParams
        {
            get { return oParams; }
            set { oParams = value; }
        }

        private Images images;

        [XmlElement(ElementName = "Images")]
        public Images Images
        {
            get { return images; }
            set { images = value; }
        }

        private Files files;

        [XmlElement(ElementName = "Files")]
        public Files Files
        {
            get { return files; }
            set { files = value; }
        }

        private DWFXFiles dwfxFiles;

        [XmlElement(ElementName = "DWFX Files")]
        public DWFXFiles DwfxFiles
        {
            get { return dwfxFiles; }
            set { dwfxFiles = value; }
        }
    }
}

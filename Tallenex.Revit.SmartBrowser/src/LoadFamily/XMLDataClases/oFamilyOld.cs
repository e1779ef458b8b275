/*
 * Holds one family record as a plain data object that XmlSerializer maps to and from XML. Each
 * string property reads and writes its own private field, and the XmlElement attributes set the
 * element names used in the XML. The fields start as empty strings, except the price, which starts
 * as "0", and the two lists, which start as null. A deserialized record keeps these defaults for
 * any element the XML leaves out. No property checks or converts its value, so dates and prices
 * stay text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Tallenex.Mui.Controls;

namespace LoadFamily.XMLDataClases
{
    public class oFamilyOld
    {
        /// <summary>
        /// fromWeb and WEBID are public fields without attributes, so XmlSerializer writes them as
        /// elements named after the fields themselves.
        /// </summary>
        public bool fromWeb = false;
        public string WEBID; 
        private string ofamilyName = string.Empty;
        private string omanufacturer = string.Empty ;
        private string oadditionalDesc = string.Empty;
        private string oversion = string.Empty;
        private string ocategory = string.Empty;
        private string ohostType = string.Empty; 
        private string odateModified = string.Empty; 
        private string opath = string.Empty; 
        /// <summary>
        /// Price is kept as text; "0" is what a record without a Price element reports.
        /// </summary>
        private string oprice = "0";
        private string opathPng = string.Empty; 
        private string opathDWFX = string.Empty; 
        private string ofolderName = string.Empty; 
        private string ofolderParent = string.Empty;
        private string orootFolder = string.Empty;
        private string ounitType = string.Empty;
        /// <summary>
        /// otypes and dwfxFiles below have no initializer and stay null until assigned, so readers
        /// must check for null before counting or indexing them.
        /// </summary>
        private List<oType> otypes;

        private string userName = string.Empty;
        private string userProfileUrl = string.Empty;
        private string userProductsUrl = string.Empty;
        private string userStatus = string.Empty;

        private List<string> dwfxFiles;

        /// <summary>
        /// Each XmlElement name below is the exact tag read and written; renaming one breaks
        /// reading existing XML, while renaming the C# property does not.
        /// </summary>
        [XmlElement(ElementName = "FolderName")]
        public string oFolderName
        {
            get { return ofolderName; }
            set { ofolderName = value; }
        }

        [XmlElement(ElementName = "ParentFolderName")]
        public string oFolderParentName
        {
            get { return ofolderParent; }
            set { ofolderParent = value; }
        }

        [XmlElement(ElementName = "RootFolder")]
        public string oRootFolder
        {
            get { return orootFolder; }
            set { orootFolder = value; }
        }

        [XmlElement(ElementName = "UnitType")]
        public string oUnitType
        {
            get { return ounitType; }
            set { ounitType = value; }
        }

        [XmlElement(ElementName = "FamilyName")]
        public string oFamilyName
        {
            get { return ofamilyName; }
            set { ofamilyName = value; }
        }

        [XmlElement(ElementName = "Manufacturer")]
        public string oManufacturer
        {
            get { return omanufacturer; }
            set { omanufacturer = value; }
        }

        [XmlElement(ElementName = "AdditionalDesc")]
        public string oAdditionalDesc
        {
            get { return oadditionalDesc; }
            set { oadditionalDesc = value; }
        }

        [XmlElement(ElementName = "Version")]
        public string oVersion
        {
            get { return oversion; }
            set { oversion = value; }
        }

        [XmlElement(ElementName = "Category")]
        public string oCategory
        {
            get { return ocategory; }
            set { ocategory = value; }
        }

        [XmlElement(ElementName = "HostType")]
        public string oHostType
        {
            get { return ohostType; }
            set { ohostType = value; }
        }

        [XmlElement(ElementName = "DateModified")]
        public string oDateModified
        {
            get { return odateModified; }
            set { odateModified = value; }
        }

        [XmlElement(ElementName = "Path")]
        public string oPath
        {
            get { return opath; }
            set { opath = value; }
        }

        [XmlElement(ElementName = "Price")]
        public string oPrice
        {
            get { return oprice; }
            set { oprice = value; }
        }

        [XmlElement(ElementName = "UserName")]
        public string oUserName
        {
            get { return userName; }
            set { userName = value; }
        }
        
        [XmlElement(ElementName = "UserProfileUrl")]
        public string oUserProfileUrl
        {
            get { return userProfileUrl; }
            set { userProfileUrl = value; }
        }

        [XmlElement(ElementName = "UserProductsUrl")]
        public string oUserProductsUrl
        {
            get { return userProductsUrl; }
            set { userProductsUrl = value; }
        }

        [XmlElement(ElementName = "UserStatus")]
        public string oUserStatus
        {
            get { return userStatus; }
            set { userStatus = value; }
        }

        [XmlElement(ElementName = "PNGPath")]
        public string oPathPng
        {
            get { return opathPng; }
            set { opathPng = value; }
        }

        [XmlElement(ElementName = "DWFXPath")]
        public string oPathDWFX
        {
            get { return opathDWFX; }
            set { opathDWFX = value; }
        }

        /// <summary>
        /// Types has no XmlElement attribute, so XmlSerializer wraps the list in a Types element
        /// with one child element per item.
        /// </summary>
        public List<oType> Types
        {
            get { return otypes; }
            set { otypes = value; }
        }

        /// <summary>
        /// DWFXFiles is serialized the same way, under a DWFXFiles element with one child string
        /// element per path.
        /// </summary>
        public List<string> DWFXFiles
        {
            get { return dwfxFiles; }
            set { dwfxFiles = value; }
        }
    }
}

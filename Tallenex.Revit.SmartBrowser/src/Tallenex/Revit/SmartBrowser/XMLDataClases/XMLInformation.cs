/*
 * Holds descriptive metadata for an XML data file, with fields for version, company, creators,
 * editors, dates and two descriptions. Each field is exposed through a property that maps to an
 * XML element of the same name. Every field has a non-null default, so a newly built object
 * serializes every element. DublicateXMLInformation builds a new object with the same values, or
 * with the defaults when given null.
 */
using System;
using System.Xml.Serialization;

namespace Tallenex.Revit.SmartBrowser.XMLDataClases
{
	public class XMLInformation
	{
		/// <summary>
		/// The version defaults to "0.0", and the six-argument constructor leaves both it and
		/// companyName at their defaults.
		/// </summary>
		private string version = "0.0";
		private string companyName = string.Empty;
		private string personCreated = string.Empty;
		private string personModified = string.Empty;
		private string dateCreated = string.Empty;
		private string dateModified = string.Empty;
		private string modificationDescription = string.Empty;
		private string shortDescription = string.Empty;

		public XMLInformation()
		{
		}

		public XMLInformation(string personCreated, string personModified, string dateCreated, string dateModified,
			string description, string shortDescription)
		{
			this.personCreated = personCreated;
			this.personModified = personModified;
			this.dateCreated = dateCreated;
			this.dateModified = dateModified;
			// The description argument fills ModificationDescription, not ShortDescription.
			this.modificationDescription = description;
			this.shortDescription = shortDescription;
		}

		[XmlElement(ElementName = "Version")]
		public string Version
		{
			get
			{
				return this.version;
			}

			set
			{
				this.version = value;
			}
		}

		[XmlElement(ElementName = "CompanyName")]
		public string CompanyName
		{
			get
			{
				return this.companyName;
			}

			set
			{
				this.companyName = value;
			}
		}

		[XmlElement(ElementName = "PersonCreated")]
		public string PersonCreated
		{
			get
			{
				return this.personCreated;
			}

			set
			{
				this.personCreated = value;
			}
		}

		[XmlElement(ElementName = "PersonModified")]
		public string PersonModified
		{
			get
			{
				return this.personModified;
			}

			set
			{
				this.personModified = value;
			}
		}

		[XmlElement(ElementName = "DateCreated")]
		public string DateCreated
		{
			get
			{
				return this.dateCreated;
			}

			set
			{
				this.dateCreated = value;
			}
		}

		[XmlElement(ElementName = "DateModified")]
		public string DateModified
		{
			get
			{
				return this.dateModified;
			}

			set
			{
				this.dateModified = value;
			}
		}

		[XmlElement(ElementName = "ModificationDescription")]
		public string ModificationDescription
		{
			get
			{
				return this.modificationDescription;
			}

			set
			{
				this.modificationDescription = value;
			}
		}

		[XmlElement(ElementName = "ShortDescription")]
		public string ShortDescription
		{
			get
			{
				return this.shortDescription;
			}

			set
			{
				this.shortDescription = value;
			}
		}

		/// <summary>
		/// A null argument yields a new object with all defaults instead of throwing.
		/// </summary>
		public static XMLInformation DublicateXMLInformation(XMLInformation info)
		{
			XMLInformation newInfo = new XMLInformation();

			if (info != null)
			{
				// All eight properties are copied, and because strings are immutable, changing the
				// copy later leaves the source unchanged.
				newInfo.CompanyName = info.CompanyName;

				newInfo.DateCreated = info.DateCreated;

				newInfo.DateModified = info.DateModified;

				newInfo.ModificationDescription = info.ModificationDescription;

				newInfo.PersonCreated = info.PersonCreated;

				newInfo.PersonModified = info.PersonModified;

				newInfo.ShortDescription = info.ShortDescription;

				newInfo.Version = info.Version;
			}

			return newInfo;
		}
	}
}

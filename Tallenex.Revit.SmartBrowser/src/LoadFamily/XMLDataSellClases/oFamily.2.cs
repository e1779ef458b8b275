/*
 * Maps one family entry in XML to an object. Each property binds to the element name in its
 * XmlElement attribute, and the nested Category, Params, Images and Files elements are bound the
 * same way. Unlike Params, these setters store whatever they are given, including null.
 */
namespace LoadFamily.XMLDataSellClases
{
	using System.Xml.Serialization;

	public class oFamily
	{
		private string cost = string.Empty;
		private string eMail = string.Empty;
		private string ofamilyName = string.Empty;
		private string ocategory = string.Empty;
		private string description = string.Empty;
		private string typesParameters = string.Empty;

		/// <summary>
		/// A public field rather than a property, yet XmlSerializer still reads and writes it under
		/// the element name "Category".
		/// </summary>
		[XmlElement(ElementName = "Category")]
		public Category category;

		/// <summary>
		/// The nested objects start as null and stay null when their element is absent from the
		/// XML, so readers must check before use.
		/// </summary>
		private Params oParams;

		private Images images;

		private Files files;

		[XmlElement(ElementName = "Cost")]
		public string oCost
		{
			get
			{
				return cost;
			}

			set
			{
				cost = value;
			}
		}

		[XmlElement(ElementName = "eMail")]
		public string EMail
		{
			get
			{
				return eMail;
			}

			set
			{
				eMail = value;
			}
		}

		[XmlElement(ElementName = "FamilyName")]
		public string oFamilyName
		{
			get
			{
				return ofamilyName;
			}

			set
			{
				ofamilyName = value;
			}
		}

		[XmlElement(ElementName = "Description")]
		public string Description
		{
			get
			{
				return description;
			}

			set
			{
				description = value;
			}
		}

		[XmlElement(ElementName = "Params")]
		public Params OParams
		{
			get
			{
				return oParams;
			}

			set
			{
				oParams = value;
			}
		}

		[XmlElement(ElementName = "Images")]
		public Images Images
		{
			get
			{
				return images;
			}

			set
			{
				images = value;
			}
		}

		[XmlElement(ElementName = "Files")]
		public Files Files
		{
			get
			{
				return files;
			}

			set
			{
				files = value;
			}
		}
	}
}

/*
 * Holds the Manufacturer and HostType values bound to XML elements. Both start as empty strings
 * and never become null.
 */
namespace LoadFamily.XMLDataSellClases
{
	using System.Xml.Serialization;

	public class Params
	{
		private string manufacturer = string.Empty;
		private string hostType = string.Empty;

		[XmlElement(ElementName = "Manufacturer")]
		public string Manufacturer
		{
			get
			{
				return manufacturer;
			}

			set
			{
				// Null or empty input is ignored and the old value is kept, so assigning "" cannot
				// clear the property.
				if (!string.IsNullOrEmpty(value))
				{
					manufacturer = value;
				}
			}
		}

		[XmlElement(ElementName = "HostType")]
		public string HostType
		{
			get
			{
				return hostType;
			}

			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					hostType = value;
				}
			}
		}
	}
}

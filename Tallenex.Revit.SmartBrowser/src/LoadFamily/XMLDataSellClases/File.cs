/*
 * Wraps one XML text value whose setter ignores null or empty input, so the last non-empty value
 * stays.
 */
using System.IO;
using System.Xml.Serialization;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace LoadFamily.XMLDataSellClases
{
	public class File
	{
		string file = string.Empty;

		[XmlText()]
		public string oFile
		{
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					file = value;
				}
			}
			get
			{
				return file;
			}
		}
	}
}

/*
 * Holds one serializable flag, FromUserLocations, which defaults to true unless a constructor
 * argument sets it.
 */
using System.Xml.Serialization;

namespace Tallenex.Revit.SmartBrowser.XMLDataClases
{
	public class XMLLocation
	{
		public bool FromUserLocations = true;

		public XMLLocation()
		{
		}

		public XMLLocation(bool fromUser)
		{
			FromUserLocations = fromUser;
		}
	}
}

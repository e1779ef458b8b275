/*
 * Holds one serializable flag, ShowCgTrader, which defaults to true when the class is built
 * without arguments.
 */
using System.Xml.Serialization;

namespace Tallenex.Revit.SmartBrowser.XMLDataClases
{
	public class CgTraderState
	{
		public bool ShowCgTrader = true;

		public CgTraderState()
		{
		}

		public CgTraderState(bool showCgTrader)
		{
			ShowCgTrader = showCgTrader;
		}
	}
}

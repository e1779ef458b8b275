/*
 * Declares the delegate types nested in BidBrowserModify2: two event handlers, one carrying a list
 * of objects and one carrying sort data, and a generic predicate that says whether a row is shown.
 */
using System.Windows.Forms;
using System.Data;

using Tallenex.Revit.LE.Extentions.Common.EventHandlers;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.DB.Architecture;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
	public partial class BidBrowserModify2:UserControl
	{
		public delegate void ListOfObjectsEventHandler(object sender, ListOfObjectsEventArgs e);
		public delegate void SortDataEventHandler(object sender,  BidBrowserSortDataEventArgs e);
		public delegate bool ShowRow<T>(T x);
	}
}

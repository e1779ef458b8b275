namespace Tallenex.Revit.LorroZo.Common.Controls
{
	public partial class ElementBrowserModify2 : System.Windows.Forms.UserControl
	{
	}
}

/*
 * Window code-behind whose only work is loading its XAML-defined layout through
 * InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Tallenex.PELVOLOR.Pelvodor.UI.UserControls.BIMClassificationDialog.Views
{
	public partial class ICSParameterTree : Window
	{
		public ICSParameterTree()
		{
			this.InitializeComponent();
		}
	}
}

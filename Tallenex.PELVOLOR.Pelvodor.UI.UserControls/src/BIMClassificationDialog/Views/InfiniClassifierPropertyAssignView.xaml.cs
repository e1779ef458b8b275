/*
 * User control code-behind that only loads its XAML-defined layout through InitializeComponent,
 * adding no logic of its own.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Tallenex.PELVOLOR.Pelvodor.UI.UserControls.BIMClassificationDialog.Views
{
	public partial class InfiniClassifierPropertyAssignView : UserControl
	{
		public InfiniClassifierPropertyAssignView()
		{
			this.InitializeComponent();
		}
	}
}

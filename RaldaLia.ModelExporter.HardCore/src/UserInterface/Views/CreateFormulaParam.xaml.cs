/*
 * Code-behind for a WPF window; construction only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views
{
    /// <summary>
    /// Interaction logic for CreateFormulaParam.xaml
    /// </summary>
    public partial class CreateFormulaParam : Window
    {
        public CreateFormulaParam()
        {
            InitializeComponent();
        }
    }
}

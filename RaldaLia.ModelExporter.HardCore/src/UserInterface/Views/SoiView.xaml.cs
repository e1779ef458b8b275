/*
 * Window that loads its XAML and binds against the view model its constructor receives as
 * DataContext.
 */
using System.Windows;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views
{
    /// <summary>
    /// Interaction logic for SoiView.xaml
    /// </summary>
    public partial class SoiView : Window
    {
        public SoiView(object viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

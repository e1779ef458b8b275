/*
 * Code-behind for a WPF page whose constructor only loads the XAML-defined content through
 * InitializeComponent and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views
{
    /// <summary>
    /// Interaction logic for ElementAttachements.xaml
    /// </summary>
    public partial class ElementAttachements : Page
    {
        public ElementAttachements()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;

namespace RaldaLia.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for ClassMappingView.xaml
    /// </summary>
    public partial class ClassMappingView : Window
    {
        public ClassMappingView()
        {
            // Loads the XAML markup; closeButton stays null until this runs.
            InitializeComponent();
        }
    }
}

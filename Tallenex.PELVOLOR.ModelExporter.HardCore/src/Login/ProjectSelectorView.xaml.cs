/*
 * WPF window code-behind that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Tallenex.PELVOLOR.ModelExporter.HardCore.HTML;

namespace Tallenex.PELVOLOR.ModelExporter.HardCore.Login
{
    /// <summary>
    /// Логика взаимодействия для ProjectSelectorView.xaml
    /// </summary>
    public partial class ProjectSelectorView : Window
    {
        public ProjectSelectorView()
        {
            // Named XAML elements stay null until this call loads the markup.
            InitializeComponent();
        }
    }
}

/*
 * WPF window code-behind that loads its XAML layout and defines one routed-event handler, which
 * takes no action.
 */
using System.Windows;
using System.Windows.Controls;
using Tallenex.HTML.UserDialogs;

namespace Tallenex.PELVOLOR.ModelExporter.HardCore.UserInterface
{
    /// <summary>
    /// Логика взаимодействия для LoginView.xaml
    /// </summary>
    public partial class LoginView : Window
    {
        public LoginView()
        {
            // This call must come before any named XAML element is used.
            InitializeComponent();
        }
        private void ComboBoxItem_Selected(object sender, RoutedEventArgs e)
        {
           
        }
    }
}

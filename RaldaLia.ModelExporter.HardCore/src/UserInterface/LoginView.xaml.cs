/*
 * Code-behind for a WPF login window; the constructor loads the XAML-defined layout, and the
 * item-selected handler is empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.UserInterface;

/// <summary>
///     Interaction logic for LoginView.xaml
/// </summary>
public partial class LoginView: Window
{
    public LoginView()
    {
        // Builds the controls declared in the XAML, so named elements are only usable after this
        // call.
        InitializeComponent();
    }

    private void ComboBoxItem_Selected(object sender, RoutedEventArgs e) {}
}

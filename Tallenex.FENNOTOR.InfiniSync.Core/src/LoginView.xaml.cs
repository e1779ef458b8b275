/*
 * Code-behind for a WPF window whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;

namespace Tallenex.FENNOTOR.InfiniSync.Core;

public partial class LoginView : Window
{
    public LoginView()
    {
        InitializeComponent();
    }
}

/*
 * WPF window with no logic beyond its XAML-defined content.
 */
namespace Tallenex.MELVOTOR.InfiniSync.Core;

using System.Windows;

public partial class NewParameterView : Window
{
    public NewParameterView()
    {
        // Loads and builds the window's XAML markup.
        InitializeComponent();
    }
}

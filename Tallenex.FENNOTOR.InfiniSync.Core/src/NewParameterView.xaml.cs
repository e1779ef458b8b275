/*
 * Code-behind for a WPF window whose constructor only loads its XAML-defined layout and controls.
 */
using System.Windows;

namespace Tallenex.FENNOTOR.InfiniSync.Core;

public partial class NewParameterView : Window
{
    public NewParameterView()
    {
        InitializeComponent();
    }
}

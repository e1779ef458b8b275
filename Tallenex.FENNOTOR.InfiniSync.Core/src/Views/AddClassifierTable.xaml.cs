/*
 * WPF window whose constructor does nothing but build the content declared in its XAML.
 */
namespace Tallenex.FENNOTOR.InfiniSync.Core.Views;

using System.Windows;

public partial class AddClassifierTable : Window
{
    public AddClassifierTable()
    {
        this.InitializeComponent();
    }
}

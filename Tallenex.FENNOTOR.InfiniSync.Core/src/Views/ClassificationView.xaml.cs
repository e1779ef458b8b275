/*
 * Code-behind for a WPF user control; constructing it loads the XAML-defined layout and nothing
 * more.
 */
using System.Windows.Controls;

namespace Tallenex.FENNOTOR.InfiniSync.Core.Views;

public partial class ClassificationView : UserControl
{
    public ClassificationView()
    {
        InitializeComponent();
    }
}

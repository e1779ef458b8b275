/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Tallenex.PELVOLOR.Pelvodor.UI.UserControls.MetafieldsInfoViews;

public partial class MetafieldView : UserControl
{
    public MetafieldView()
    {
        InitializeComponent();
    }
}

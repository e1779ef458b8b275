/*
 * Code-behind for a user control whose constructor loads its XAML layout. If loading throws, the
 * exception is swallowed and construction still completes.
 */
using System;
using System.Windows.Controls;

namespace Tallenex.PELVOLOR.Pelvodor.UI.UserControls;

public partial class AutofillAndCopyView : UserControl
{
    public AutofillAndCopyView()
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception)
        {
        }
    }
}

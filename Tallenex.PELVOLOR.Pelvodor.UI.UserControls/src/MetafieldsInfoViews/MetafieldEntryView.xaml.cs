/*
 * Code-behind for a metafield entry control. Its hyperlinks open their target through
 * Process.Start. A failed start is ignored, and the event then stays unhandled.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Tallenex.PELVOLOR.Pelvodor.UI.UserControls.MetafieldsInfoViews;

public partial class MetafieldEntryView : UserControl
{
    public MetafieldEntryView()
    {
        InitializeComponent();
    }


    private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        try
        {
            // OriginalString passes the link text exactly as written; e.Handled is set only if the
            // start did not throw.
            Process.Start(e.Uri.OriginalString);
            e.Handled = true;
        }
        catch
        {
        }
    }
}

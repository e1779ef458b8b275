/*
 * Code-behind for a WPF user control; the constructor only loads its XAML-declared layout.
 */
using System.Windows.Controls;

namespace Tallenex.FENNOTOR.InfiniSync.Core;

public partial class SyncMainView : UserControl
{
    public SyncMainView()
    {
        InitializeComponent();
    }
} 

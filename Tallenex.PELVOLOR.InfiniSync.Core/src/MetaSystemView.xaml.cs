/*
 * Loads the window's XAML layout and moves keyboard focus to the ProductName element when the
 * window is constructed.
 */
using System.Windows;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for MetaSystemView.xaml
    /// </summary>
    public partial class MetaSystemView : Window
    {
        public MetaSystemView()
        {
            InitializeComponent();
            ProductName.Focus();
           
        }
    }
}

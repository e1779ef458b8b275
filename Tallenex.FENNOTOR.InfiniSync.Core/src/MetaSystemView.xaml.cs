/*
 * Code-behind for a window that puts keyboard focus on ProductName once its XAML is built.
 */
using System.Windows;

namespace Tallenex.FENNOTOR.InfiniSync.Core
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

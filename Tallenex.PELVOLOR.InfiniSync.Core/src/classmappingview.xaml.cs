/*
 * Code-behind for a WPF window whose constructor loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    public partial class ClassMappingView : Window
    {
        public ClassMappingView()
        {
            // Must run first so named XAML elements exist.
            InitializeComponent();
        }
    }
}

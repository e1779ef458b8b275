/*
 * Code-behind for a WPF window whose constructor only loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tallenex.FENNOTOR.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for ClassMappingView.xaml
    /// </summary>
    public partial class ClassMappingView : Window
    {
        public ClassMappingView()
        {
            // Builds the XAML-declared controls; named element fields stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}

using System.Windows;

namespace Tallenex.PELVOLOR.Revit.InfiniClassifier.UI
{
    /// <summary>
    /// Interaction logic for ICSParameterTree.xaml
    /// </summary>
    public partial class ICSParameterTree : Window
    {
        /// <summary>
        /// Window that shows the class tree; the owning view model hides it on close and reuses it.
        /// </summary>
        public ICSParameterTree() { InitializeComponent(); }
    }
}

/*
 * Code-behind for the property assignment row view; its constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace Tallenex.PELVOLOR.Revit.InfiniClassifier.UI
{
    /// <summary>
    /// Interaction logic for PropertyAssignPreparationView.xaml
    /// </summary>
    public partial class PropertyAssignPreparationView
    {
        public PropertyAssignPreparationView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the parameter-choice view; it only loads the XAML-defined content and has no
 * logic of its own.
 */
using System.Windows.Controls;

namespace Tallenex.PELVOLOR.Revit.InfiniClassifier.UI.Dialog
{
    /// <summary>
    ///     View for choosing parameter
    /// </summary>
    public partial class InfiniClassifierPropertyAssignView : UserControl{

        public InfiniClassifierPropertyAssignView()
        {
            InitializeComponent();
        }
    }
}

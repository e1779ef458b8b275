using System.Windows;
using System.Windows.Controls;

namespace Tallenex.MELVOTOR.ModelExporter.HardCore.UserInterface.Views.SOI
{
    /// <summary>
    /// Interaction logic for SoiList .xaml
    /// </summary>
    public partial class SoiList : UserControl
    {
        public SoiList()
        {
            // Loads the XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}

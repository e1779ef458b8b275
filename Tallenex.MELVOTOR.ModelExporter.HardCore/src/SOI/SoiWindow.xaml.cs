using System.Windows;

namespace Tallenex.MELVOTOR.ModelExporter.HardCore.UserInterface.Views.SOI
{
    /// <summary>
    /// Interaction logic for SoiWindow.xaml
    /// </summary>
    public partial class SoiWindow : Window
    {
        public SoiWindow()
        {
            // Loads the XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}

using System.Windows;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views.SOI
{
    /// <summary>
    /// Interaction logic for SoiWindow.xaml
    /// </summary>
    public partial class SoiWindow
    {
        /// <summary>
        /// Only builds the window from its markup.
        /// </summary>
        public SoiWindow()
        {
            InitializeComponent();
        }
    }
}

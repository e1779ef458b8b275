using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views.SOI
{
    /// <summary>
    /// Interaction logic for SelectedSOI.xaml
    /// </summary>
    public partial class SelectedSOI
    {
        /// <summary>
        /// Only builds the control from its markup.
        /// </summary>
        public SelectedSOI()
        {
            InitializeComponent();
        }
    }
}

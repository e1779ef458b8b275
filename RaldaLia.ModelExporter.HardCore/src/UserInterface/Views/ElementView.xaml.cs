using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views
{
    /// <summary>
    /// Interaction logic for ElementView.xaml
    /// </summary>
    public partial class ElementView : UserControl
    {
        /// <summary>
        /// Control that shows elements in a single data grid.
        /// </summary>
        public ElementView()
        {
            InitializeComponent();
        }
    }
}

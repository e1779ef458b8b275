using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views.SOI
{
    /// <summary>
    /// Interaction logic for SoiList.xaml
    /// </summary>
    public partial class SoiList
    {
        /// <summary>
        /// Only builds the control from its markup.
        /// </summary>
        public SoiList()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views.SOI
{
    /// <summary>
    /// Interaction logic for CurrentSet.xaml
    /// </summary>
    public partial class CurrentSet
    {
        /// <summary>
        /// Only builds the control from its markup.
        /// </summary>
        public CurrentSet()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views.InfoTags
{
    /// <summary>
    /// Interaction logic for InfoTags.xaml
    /// </summary>
    public partial class InfoTags
    {
        /// <summary>
        /// Only builds the control from its markup.
        /// </summary>
        public InfoTags()
        {
            InitializeComponent();
        }
    }
}

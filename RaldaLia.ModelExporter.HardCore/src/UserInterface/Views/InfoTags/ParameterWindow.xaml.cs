using System.Windows;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views.InfoTags
{
    /// <summary>
    /// Interaction logic for ParameterWindow.xaml
    /// </summary>
    public partial class ParameterWindow
    {
        /// <summary>
        /// Only builds the window from its markup.
        /// </summary>
        public ParameterWindow()
        {
            InitializeComponent();
        }
    }
}

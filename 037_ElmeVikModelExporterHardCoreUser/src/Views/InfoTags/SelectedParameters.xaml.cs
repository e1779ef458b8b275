/*
 * Code-behind for a XAML view. The constructor only builds the markup-defined content, with no
 * further logic.
 */
using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views.InfoTags
{
    /// <summary>
    /// Interaction logic for SelectedParamList.xaml
    /// </summary>
    public partial class SelectedParameters
    {
        public SelectedParameters()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a user control whose constructor builds its markup-defined content via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Tallenex.MELVOTOR.ModelExporter.HardCore.UserInterface.Views.InfoTags
{
    /// <summary>
    /// Interaction logic for InfoTags.xaml
    /// </summary>
    public partial class InfoTags : UserControl
    {
        public InfoTags()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a parameter-editing window whose constructor loads its markup-defined layout
 * through InitializeComponent.
 */
using System.Windows;

namespace Tallenex.MELVOTOR.ModelExporter.HardCore.UserInterface.Views.InfoTags
{
    /// <summary>
    /// Interaction logic for EditParametersWindow.xaml
    /// </summary>
    public partial class EditPrametersWindow : Window
    {
        public EditPrametersWindow()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind that only loads the window's XAML-defined content and has no logic of its own.
 */
using System.Windows;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views.InfoTags
{
    /// <summary>
    /// Interaction logic for EditParametersWindow.xaml
    /// </summary>
    public partial class EditPrametersWindow
    {
        public EditPrametersWindow()
        {
            InitializeComponent();
        }
    }
}

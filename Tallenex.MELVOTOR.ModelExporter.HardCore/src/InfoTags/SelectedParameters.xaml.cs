/*
 * Code-behind for a user control showing selected parameters; its constructor loads the control's
 * markup-defined layout through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tallenex.MELVOTOR.ModelExporter.HardCore.UserInterface.Views.InfoTags
{
    /// <summary>
    /// Interaction logic for SelectedParamList.xaml
    /// </summary>
    public partial class SelectedParameters : UserControl
    {
        public SelectedParameters()
        {
            InitializeComponent();
        }
    }
}

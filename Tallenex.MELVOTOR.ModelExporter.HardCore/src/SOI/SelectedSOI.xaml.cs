/*
 * Code-behind for a user control; its constructor builds the control's layout from markup via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tallenex.MELVOTOR.ModelExporter.HardCore.UserInterface.Views.SOI
{
    /// <summary>
    /// Interaction logic for SelectedSOI.xaml
    /// </summary>
    public partial class SelectedSOI : UserControl
    {
        public SelectedSOI()
        {
            InitializeComponent();
        }
    }
}

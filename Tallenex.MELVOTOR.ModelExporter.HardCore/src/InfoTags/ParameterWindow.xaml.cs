/*
 * Code-behind for a window; its constructor does nothing beyond loading the window's markup
 * through InitializeComponent.
 */
using System.Windows;

namespace Tallenex.MELVOTOR.ModelExporter.HardCore.UserInterface.Views.InfoTags
{
    /// <summary>
    /// Interaction logic for ParameterWindow.xaml
    /// </summary>
    public partial class ParameterWindow : Window
    {
        public ParameterWindow()
        {
            InitializeComponent();

        }
    }
}

/*
 * Window code-behind that only loads its XAML content; it has no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views
{
    public partial class ProgressView : Window
    {
        public ProgressView()
        {
            InitializeComponent();
        }
    }
}

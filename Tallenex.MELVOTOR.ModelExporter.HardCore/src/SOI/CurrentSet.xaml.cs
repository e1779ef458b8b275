/*
 * Code-behind for a user control whose constructor loads its markup-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tallenex.MELVOTOR.ModelExporter.HardCore.UserInterface.Views.SOI
{
    /// <summary>
    /// Interaction logic for CurrentSet.xaml
    /// </summary>
    public partial class CurrentSet : UserControl
    {
        public CurrentSet()
        {
            InitializeComponent();
        }
    }
}

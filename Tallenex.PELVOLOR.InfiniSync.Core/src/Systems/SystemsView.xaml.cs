/*
 * WPF user control whose code-behind only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Systems
{
    public partial class SystemsView : UserControl
    {
        public SystemsView()
        {
            // Elements declared in the XAML exist only after this call builds them.
            InitializeComponent();
        }
    }
}

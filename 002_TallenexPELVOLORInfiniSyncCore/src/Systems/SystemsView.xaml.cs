using System.Windows;
using System.Windows.Controls;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Systems
{
    public partial class SystemsView : UserControl
    {
        public SystemsView()
        {
            // Creating a throwaway instance makes sure the tree control's assembly is loaded
            // before the XAML is parsed.
            new MultiSelectTreeView();
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for SyncMainView.xaml
    /// </summary>
    public partial class SyncMainView : UserControl
    {
        public SyncMainView()
        {
            // Loads the compiled XAML layout; fields for named elements stay null until this runs.
            InitializeComponent();
        }
    }
}

using System.Windows;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Systems
{
    /// <summary>
    /// The dialog of SystemTypeViewModel.
    /// </summary>
    public partial class SystemTypeView : Window
    {
        public SystemTypeView()
        {
            InitializeComponent();
        }
    }
}

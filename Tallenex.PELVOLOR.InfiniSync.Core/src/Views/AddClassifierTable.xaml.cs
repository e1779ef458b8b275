using System.Windows;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Views
{
    /// <summary>
    /// Interaction logic for AddClassifierTable.xaml
    /// </summary>
    public partial class AddClassifierTable : Window
    {
        /// <summary>
        /// The dialog's layout and named controls exist only after InitializeComponent returns.
        /// </summary>
        public AddClassifierTable() { InitializeComponent(); }
    }
}

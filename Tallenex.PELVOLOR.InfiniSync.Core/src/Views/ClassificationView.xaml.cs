using System.Windows.Controls;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Views
{
    /// <summary>
    /// Interaction logic for ClassificationView.xaml
    /// </summary>
    public partial class ClassificationView : UserControl
    {
        /// <summary>
        /// Any code using elements named in the XAML must run after InitializeComponent.
        /// </summary>
        public ClassificationView() { InitializeComponent(); }
    }
}

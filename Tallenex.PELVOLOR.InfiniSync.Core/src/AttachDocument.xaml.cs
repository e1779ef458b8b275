using System.Windows;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for AttachDocument.xaml
    /// </summary>
    public partial class AttachDocument : Window
    {
        public AttachDocument()
        {
            // Loads the layout from AttachDocument.xaml; without it the window shows nothing.
            InitializeComponent();           
        }
    }
}

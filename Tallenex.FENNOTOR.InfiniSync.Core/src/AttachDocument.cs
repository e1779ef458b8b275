using System.Windows;

namespace Tallenex.FENNOTOR.InfiniSync.Core
{
    /// <summary>
    /// Interaction logic for AttachDocument.xaml
    /// </summary>
    public partial class AttachDocument : Window
    {
        public AttachDocument()
        {
            // Loads the layout from AttachDocument.xaml; this window adds no other behaviour.
            InitializeComponent();
        }
    }
}

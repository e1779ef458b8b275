using System.Windows;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views
{
    /// <summary>
    /// Interaction logic for CopyValueFrom.xaml
    /// </summary>
    public partial class CopyValueFrom : Window
    {
        /// <summary>
        /// Window whose behaviour is set only in its markup.
        /// </summary>
        public CopyValueFrom()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views
{
    /// <summary>
    /// Interaction logic for CategorySyncPage.xaml Page
    /// </summary>
    public partial class CategorySelectionPage : Page
    {
        /// <summary>
        /// Page with a search box, a category grid and a close button; no behaviour is added here.
        /// </summary>
        public CategorySelectionPage()
        {
            InitializeComponent();
           
        }
    }
}

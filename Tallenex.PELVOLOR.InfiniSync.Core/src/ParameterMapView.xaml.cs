using System.Windows;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    /// <summary>
    /// The window of ParameterMapViewModel.
    /// </summary>
    public partial class ParameterMapView : Window
    {
        public ParameterMapView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views.InfoTags
{
    /// <summary>
    /// Interaction logic for SelectedParamList.xaml
    /// </summary>
    public partial class SelectedParameters
    {
        /// <summary>
        /// Only builds the control from its markup.
        /// </summary>
        public SelectedParameters()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's SelectedItems can't be bound, so the chosen rows are handed to the view model
        /// here: RemoveColumnCommand removes what UpdateActiveSelection last took.
        /// </summary>
        private void SelectedParamList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as ParameterSelectionViewModel)?.UpdateActiveSelection.Execute(SelectedParamList.SelectedItems);
        }
    }
}

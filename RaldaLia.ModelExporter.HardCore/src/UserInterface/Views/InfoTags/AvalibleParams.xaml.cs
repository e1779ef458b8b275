/*
 * Code-behind for a list of available parameter headers that gives type-ahead search and passes
 * the list's selection to the view model.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.Interfaces;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views.InfoTags
{
    public partial class AvalibleParams : UserControl
    {
        public AvalibleParams()
        {
            InitializeComponent();
        }

        private void AvalibleParamList_OnTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text jumps to the next header after the current selection whose Name starts
            // with it, ignoring case. With nothing selected, SelectedIndex is -1, so Skip(0)
            // searches from the top.
            var nextMatch = AvalibleParamList.Items.Cast<IParamHeader>().Skip(AvalibleParamList.SelectedIndex + 1).FirstOrDefault(x => x.Name.StartsWith(e.Text, StringComparison.InvariantCultureIgnoreCase));
            if (nextMatch != null)
            {
                var nextIndex = AvalibleParamList.Items.IndexOf(nextMatch);
                AvalibleParamList.SelectedIndex = nextIndex;
                // Layout is updated after the selection changes so the list has the new state
                // before it scrolls to it.
                AvalibleParamList.UpdateLayout();
                AvalibleParamList.ScrollIntoView(AvalibleParamList.SelectedItem);
                return;
            }

            var firstMatch = AvalibleParamList.Items.Cast<IParamHeader>().FirstOrDefault(x => x.Name.StartsWith(e.Text, StringComparison.InvariantCultureIgnoreCase));

            // No header matches at all, so the selection stays as it was.
            if (firstMatch == null) return;
            var index = AvalibleParamList.Items.IndexOf(firstMatch);
            AvalibleParamList.SelectedIndex = index;
            AvalibleParamList.UpdateLayout();
            AvalibleParamList.ScrollIntoView(AvalibleParamList.SelectedItem);
        }

        /// <summary>
        /// A grid's SelectedItems can't be bound, so the chosen rows are handed to the view model
        /// here: AddColumnCommand adds what UpdateAvalibleSelection last took.
        /// </summary>
        private void AvalibleParamList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as ParameterSelectionViewModel)?.UpdateAvalibleSelection.Execute(AvalibleParamList.SelectedItems);
        }
    }
}

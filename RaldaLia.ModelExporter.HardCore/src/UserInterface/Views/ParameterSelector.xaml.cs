/*
 * Code-behind for a view with two lists of parameter headers: an available list with type-ahead
 * search, and a selected list. Each list passes its current selection to the view model, so the
 * view model's commands know which headers to act on.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Views
{
    public partial class ParameterSelector
    {
        public ParameterSelector()
        {
            InitializeComponent();
        }

        private void AvalibleParamList_OnTextInput(object sender, TextCompositionEventArgs e)
        {
            // Search starts just after the current selection, so typing the same letter again
            // moves on, e.g. from the second header starting with W to the third.
            var nextMatch = AvalibleParamList.Items.Cast<IParamHeader>().Skip(AvalibleParamList.SelectedIndex + 1).FirstOrDefault(x => x.Name.StartsWith(e.Text, StringComparison.InvariantCultureIgnoreCase));
            if (nextMatch != null)
            {
                var nextIndex = AvalibleParamList.Items.IndexOf(nextMatch);
                AvalibleParamList.SelectedIndex = nextIndex;
                // The list is laid out again before scrolling so the new selection can be scrolled
                // to.
                AvalibleParamList.UpdateLayout();
                AvalibleParamList.ScrollIntoView(AvalibleParamList.SelectedItem);
                return;
            }

            // When nothing matches after the selection, the search wraps to the top, so the cycle
            // restarts at the first match.
            var firstMatch = AvalibleParamList.Items.Cast<IParamHeader>().FirstOrDefault(x => x.Name.StartsWith(e.Text, StringComparison.InvariantCultureIgnoreCase));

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

        /// <summary>
        /// As above for the active columns: RemoveColumnCommand removes what UpdateActiveSelection
        /// last took.
        /// </summary>
        private void SelectedParamList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as ParameterSelectionViewModel)?.UpdateActiveSelection.Execute(SelectedParamList.SelectedItems);
        }
    }
}

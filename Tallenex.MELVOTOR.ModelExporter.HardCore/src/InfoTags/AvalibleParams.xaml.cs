/*
 * Code-behind for a user control whose parameter list supports type-to-jump: typed text selects
 * the next item whose name starts with it (ignoring case) and wraps to the top when no later item
 * matches.
 */
using Tallenex.MELVOTOR.ModelExporter.HardCore.Interfaces;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Tallenex.MELVOTOR.ModelExporter.HardCore.UserInterface.Views.InfoTags
{
    /// <summary>
    /// Interaction logic for AvalibleParams.xaml
    /// </summary>
    public partial class AvalibleParams : UserControl
    {
        public AvalibleParams()
        {
            InitializeComponent();
        }

        private void AvalibleParamList_OnTextInput(object sender, TextCompositionEventArgs e)
        {
            // The search begins just after the current selection, and with nothing selected
            // Skip(0) covers the whole list. For example, with A1, B1, A2 listed and A1 selected,
            // typing "a" lands on A2.
            var item = AvalibleParamList.Items.Cast<IParamHeader>().Skip(AvalibleParamList.SelectedIndex + 1).FirstOrDefault(x => x.Name.StartsWith(e.Text, StringComparison.InvariantCultureIgnoreCase));
            if (item != null)
            {
                var index = AvalibleParamList.Items.IndexOf(item);
                AvalibleParamList.SelectedIndex = index;
                // The list's layout is refreshed before ScrollIntoView so that the scroll works
                // from the new selection.
                AvalibleParamList.UpdateLayout();
                AvalibleParamList.ScrollIntoView(AvalibleParamList.SelectedItem);
                return;
            }

            // If nothing matches after the selection, the search restarts from the top. Text that
            // matches no name leaves the selection as it was.
            var item2 = AvalibleParamList.Items.Cast<IParamHeader>().FirstOrDefault(x => x.Name.StartsWith(e.Text, StringComparison.InvariantCultureIgnoreCase));
            if (item2 == null)
            {
                return;
            }

            var index2 = AvalibleParamList.Items.IndexOf(item2);
            AvalibleParamList.SelectedIndex = index2;
            AvalibleParamList.UpdateLayout();
            AvalibleParamList.ScrollIntoView(AvalibleParamList.SelectedItem);
        }
    }
}

/*
 * Code-behind for a page that lets typing move through its parameter list. Each typed text selects
 * the next entry whose name begins with it, ignoring case, and cycles back to the first such entry
 * once the later ones run out.
 */
using Tallenex.MELVOTOR.ModelExporter.HardCore.Interfaces;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Tallenex.MELVOTOR.ModelExporter.HardCore.UserInterface.Views
{
    /// <summary>
    /// Interaction logic for ParameterSelector.xaml
    /// </summary>
    public partial class ParameterSelector : Page
    {
        public ParameterSelector()
        {
            InitializeComponent();
        }

        private void AvalibleParamList_OnTextInput(object sender, TextCompositionEventArgs e)
        {
            // Starting after the selected index makes repeated typing step through matches. For
            // example, with P1, Q1, P2 and P1 at index 0, typing "p" skips one item and picks P2
            // at index 2.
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

            // This is the cycle-back case: typing "p" again at P2 returns to P1. When no name
            // matches at all, nothing changes.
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

/*
 * Code-behind for the main classifier window. It loads the XAML, and on the first Loaded event it
 * notifies the DataContext through IViewLoaded. Hyperlinks in the view open their address through
 * the system shell. Any exception from InitializeComponent is swallowed, so the instance is still
 * returned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.UI;

namespace Tallenex.PELVOLOR.Revit.InfiniClassifier.UI.Dialog
{
    /// <summary>
    /// Interaction logic for InfiniClassifierView.xaml
    /// </summary>
    public partial class InfiniClassifierView
    {
        public static InfiniClassifierView CreateInstance() {
            return new InfiniClassifierView();
        }

        public InfiniClassifierView(){
            try
            {
                InitializeComponent();
                this.Loaded += View_Loaded;
            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// DataContext must implement IViewLoaded by this point, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            ((IViewLoaded)DataContext).ViewLoaded();
            // Detaching the handler makes ViewLoaded run once, even if the view is loaded again.
            this.Loaded -= View_Loaded;
        }


        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marks the event handled so the hyperlink does not also try to navigate itself.
            e.Handled = true;
        }
    }
}

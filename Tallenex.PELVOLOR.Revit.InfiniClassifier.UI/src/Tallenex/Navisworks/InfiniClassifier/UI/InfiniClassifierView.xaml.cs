/*
 * Loads the classifier view's XAML, calls the data context once on first load, and opens clicked
 * hyperlinks through Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Tallenex.PELVOLOR.Revit.InfiniClassifier.UI;
using Microsoft.Xaml.Behaviors;

namespace Tallenex.Navisworks.InfiniClassifier.UI
{
    /// <summary>
    /// Interaction logic for InfiniClassifierView.xaml
    /// </summary>
    public partial class InfiniClassifierView
    {
        public static InfiniClassifierView CreateInstance()
        {
            return new InfiniClassifierView();
        }

        public InfiniClassifierView()
        {
            try
            {
                // Referencing a type from Microsoft.Xaml.Behaviors loads that assembly before the
                // XAML is parsed; any exception in this block is caught and ignored.
                var fmmmm = new DefaultTriggerAttribute(typeof(Trigger), typeof(TriggerBase)); 
                InitializeComponent();
                Loaded += View_Loaded;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The DataContext must implement IViewLoaded; unsubscribing makes the call happen only on
        /// the first load.
        /// </summary>
        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            ((IViewLoaded) DataContext).ViewLoaded();
            Loaded -= View_Loaded;
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}

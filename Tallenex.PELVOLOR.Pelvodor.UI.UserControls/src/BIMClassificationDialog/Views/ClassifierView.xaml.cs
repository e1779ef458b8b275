/*
 * Code-behind for the classifier user control: it runs the bound view model's ViewLoaded on first
 * load only and opens hyperlink targets through the operating system shell.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Tallenex.PELVOLOR.Revit.InfiniClassifier.UI;
using Microsoft.Xaml.Behaviors;

namespace Tallenex.PELVOLOR.Pelvodor.UI.UserControls.BIMClassificationDialog.Views
{
	public partial class ClassifierView : UserControl
	{
		public static ClassifierView CreateInstance()
		{
			return new ClassifierView();
		}

		public ClassifierView()
		{
			try
			{
				DefaultTriggerAttribute defaultTriggerAttribute = new DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
				this.InitializeComponent();
				Loaded += View_Loaded;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// DataContext must implement IViewLoaded or the cast throws; unsubscribing keeps later
		/// Loaded events from signing in again.
		/// </summary>
		private void View_Loaded(object sender, RoutedEventArgs e)
		{
			((IViewLoaded)DataContext).ViewLoaded();
			Loaded -= View_Loaded;
		}

		private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			// Marks navigation handled so the control does not also navigate.
			e.Handled = true;
		}
	}
}

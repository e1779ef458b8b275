/*
 * Shows a fixed-size modal prompt after the trial ends. It offers two actions, both driven by the
 * package's parameters: opening the purchase address from "AppStoreBuyLink", or starting an email
 * that carries an optional subject from "AppStoreMailSubject". ShowBuyLicence wraps the control in
 * a window and blocks on ShowDialog. The constructor keeps the package, and each click handler
 * reads its parameter again when it fires. The handlers come in pairs, hyperlink and mouse-down,
 * and each pair does the same work.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Tallenex.Mui;
using Localization = Tallenex.Mui.Localization;
using System.Diagnostics;
using Tallenex.Products.Licence.Properties;

namespace Tallenex.Products.Licence.Forms
{
	/// <summary>
	/// Interaction logic for BuyLicense.xaml
	/// </summary>
	public partial class BuyLicense : UserControl
	{
		private	Package _package;

		public static void ShowBuyLicence( Package p)
		{
			BuyLicense bl = new BuyLicense(p);
			Window w = new Window();
			w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			// Min and max sizes are equal, so the window stays at 500 by 170 and cannot be
			// resized; ShowDialog returns only after the user closes it.
			w.MinHeight = 170;
			w.MinWidth = 500;
			w.MaxHeight = 170;
			w.MaxWidth = 500;
			w.Content = bl;
			w.Title = p.DisplayName;
			w.Top = 100;
			w.Left = 100;
			w.ShowDialog();
		}

		public BuyLicense( Package p)
		{
			_package = p;
			// The named elements exist only after InitializeComponent, so the label texts are set
			// after this call.
			InitializeComponent();

			// Each lookup passes an English default text alongside the key.
			labelInfoBuyNow.Text = Localization.GetString("labelInfoBuyNow", "Your trial has expired. Please click on the button down below to purchase a permanent license." );

			labelMail.Content	= Localization.GetString("labelInfoMoreInfo", "Network licenses request at " );
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			// The address is rebuilt from the parameters on every click, so a changed parameter
			// takes effect without reopening the window.
			testlink.NavigateUri = new Uri(_package.Parameters.GetValue("AppStoreBuyLink"));

			try
			{
				Hyperlink link = e.OriginalSource as Hyperlink;
				// Starting a process with the URI lets the shell open it with the registered
				// handler.
				Process.Start(testlink.NavigateUri.AbsoluteUri);
			}
			catch
			{}
		}

		/// <summary>
		/// Repeats Hyperlink_Click so that pressing the image opens the same purchase address.
		/// </summary>
		private void imageBuyNow_MouseDown(object sender, MouseButtonEventArgs e)
		{
			testlink.NavigateUri = new Uri(_package.Parameters.GetValue("AppStoreBuyLink"));

			try
			{
				Hyperlink link = e.OriginalSource as Hyperlink;
				Process.Start(testlink.NavigateUri.AbsoluteUri);
			}
			catch
			{}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{

		}

		private void linkMailTo_Click(object sender, RoutedEventArgs e)
		{
			string subject = _package.Parameters.GetValue("AppStoreMailSubject");

			// A null or empty subject gives a bare mailto address; a subject such as "Licence"
			// gives the same address with "?subject=Licence" appended.
			if (subject != string.Empty && subject != null)
			{
				linkMailTo.NavigateUri = new Uri("mailto:info@licensing.example?subject=" + subject);
			}
			else
			{
				linkMailTo.NavigateUri = new Uri("mailto:info@licensing.example");
			}
			try
			{
				Hyperlink link = e.OriginalSource as Hyperlink;
				Process.Start(linkMailTo.NavigateUri.AbsoluteUri);
			}
			catch
			{}
		}

		/// <summary>
		/// Repeats linkMailTo_Click so that pressing the label starts the same email.
		/// </summary>
		private void labelMailLink_MouseDown(object sender, MouseButtonEventArgs e)
		{
			string subject = _package.Parameters.GetValue("AppStoreMailSubject");

			if (subject != string.Empty && subject != null)
			{
				linkMailTo.NavigateUri = new Uri("mailto:info@licensing.example?subject=" + subject);
			}
			else
			{
				linkMailTo.NavigateUri = new Uri("mailto:info@licensing.example");
			}

			try
			{
				Hyperlink link = e.OriginalSource as Hyperlink;
				Process.Start(linkMailTo.NavigateUri.AbsoluteUri);
			}
			catch
			{}
		}




	}
}

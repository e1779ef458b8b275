using System.Windows;
using System.Windows.Controls;

namespace RaldaLia.InfiniSync.Core
{
	/// <summary>
	/// Interaction logic for LoginView.xaml
	/// </summary>
	public partial class LoginView : Window
	{
		public LoginView()
		{
			// Loads the XAML; PasswordBox and RememberMe stay null until this runs.
			InitializeComponent();
		}
	}
}

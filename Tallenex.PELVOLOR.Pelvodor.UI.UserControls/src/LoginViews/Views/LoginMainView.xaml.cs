/*
 * Code-behind for the login window. It binds the window to its view model, fills the email,
 * password and remember-me boxes from stored credentials once loaded, and copies each password
 * change into the view model as a SecureString. Closing works in both directions. The view model's
 * Close event closes the window with a dialog result. A close started by the user first asks the
 * view model's CanClose and then tells the view model to close.
 */
using System.ComponentModel;
using System.Security;
using System.Windows;
using Tallenex.MELVOTOR.AppInfo;
using Tallenex.PELVOLOR.Pelvodor.Models.DTO;
using Tallenex.PELVOLOR.Pelvodor.UI.Properties;
using Tallenex.PELVOLOR.Pelvodor.UI.UserControls.LoginViews.ViewModels;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;

namespace Tallenex.PELVOLOR.Pelvodor.UI.UserControls.LoginViews.Views;

public partial class LoginMainView
{
    public LoginMainView(LoginMainViewViewModel viewModel)
    {
        InitializeComponent();
        if (ApplicationInfo.VendorInfoManager.SelectedTheme == "AGA")
        {
            Icon = ImageUtils.BitmapToImageSource(Properties.Resources.DorroTra_32x32);
        }

        Title = "Classification System Login";
        DataContext = viewModel;

        Loaded += OnLoaded;

        Closing += ViewClosing;
        viewModel.Close += CloseView;
    }

    void OnLoaded(object sender, RoutedEventArgs e)
    {
        WindowStateSettingsHelper.SetFormLocationByMouse(this);

        // Fields are filled only when GetCreds returns something. Otherwise the boxes stay empty
        // and the check box keeps its XAML state.
        var creds = Creds.GetCreds();
        if (creds != null)
        {
            EmailBox.Text = creds.Eml;
            PasswordBox.Password = creds.Ky;
            RememberMeCheckBox.IsChecked = true;
        }
    }

    /// <summary>
    /// PasswordBox.Password is not a dependency property, so it cannot be bound; this handler
    /// pushes the SecurePassword by hand instead. The dynamic cast defers the lookup of Password to
    /// run time, and any failure, such as a DataContext without that property, is silently ignored.
    /// </summary>
    private void PasswordBox_OnPasswordChanged(object sender,RoutedEventArgs e)
    {
        try
        {
            if (DataContext != null)
            {
                ((dynamic)DataContext).Password = ((System.Windows.Controls.PasswordBox)sender).SecurePassword;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Both handlers are detached before the dialog result is set (which closes a modal window)
    /// and before Close, so ViewClosing does not run for a close the view model started.
    /// </summary>
    void CloseView(bool b)
    {
        if (DataContext is ViewModelBaseWithUIValidation viewModelBase)
        {
            viewModelBase.Close -= CloseView;
        }
        Closing -= ViewClosing;
        DialogResult = b;
        Close();
    }

    void ViewClosing(object sender, CancelEventArgs e)
    {
        if (DataContext is ViewModelBaseWithUIValidation viewModelBase)
        {
            // Cancelling here keeps the window open whenever the view model refuses to close.
            if (!viewModelBase.CanClose(null))
            {
                e.Cancel = true;
                return;
            }

            // CloseView is detached first, so a Close event raised by CloseView(true) does not
            // reach this window while it is already closing.
            viewModelBase.Close -= CloseView;
            viewModelBase.CloseView(true);
        }
    }
}

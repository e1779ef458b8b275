using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Input;
using Tallenex.Mui;
using Tallenex.PELVOLOR.CommonInterfaces.BaseClasses;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.Pelvodor.Models.DTO;

namespace Tallenex.PELVOLOR.Pelvodor.UI.UserControls.LoginViews.ViewModels;

/// <summary>
/// The classifier login: Login authenticates the email and password against the service. A
/// refusal shows LoginError and keeps the window open; a success remembers the login when asked
/// (or forgets a remembered one) and closes the window with true.
/// </summary>
public class LoginMainViewViewModel : ViewModelBaseWithUIValidation
{
    private readonly string _apiEndPoint;
    private string _email;
    private bool _rememberMe;
    private string _loginError;

    public LoginMainViewViewModel(string apiEndPoint)
    {
        _apiEndPoint = apiEndPoint;
        LoginCommand = new RelayCommandWithRS(_ => Login(), _ => true);
    }

    public Api ApiClasifier { get; private set; }

    public SecureString Password { get; set; }

    public ICommand LoginCommand { get; }

    public string Email
    {
        get => _email;
        set => SetProperty(ref _email, value);
    }

    public bool RememberMe
    {
        get => _rememberMe;
        set => SetProperty(ref _rememberMe, value);
    }

    public string LoginError
    {
        get => _loginError;
        private set => SetProperty(ref _loginError, value);
    }

    public void Login()
    {
        string key = Password == null ? string.Empty : Plain(Password);
        ApiClasifier = Api.Authenticate(_apiEndPoint, Email, key);
        if (ApiClasifier == null)
        {
            LoginError = Localization.GetString("messageLoginRefused", "Wrong email or password");
            return;
        }

        LoginError = null;
        if (RememberMe)
        {
            Creds.Save(Email, key);
        }
        else
        {
            Creds.Delete();
        }

        CloseView(true);
    }

    private static string Plain(SecureString secure)
    {
        IntPtr text = Marshal.SecureStringToGlobalAllocUnicode(secure);
        try
        {
            return Marshal.PtrToStringUni(text);
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(text);
        }
    }
}

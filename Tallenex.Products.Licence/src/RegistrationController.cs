/*
 * Drives the registration and activation steps of a wizard for one package. The constructor builds
 * one PCID entry with the package id and all its component ids, and restores a serial number and
 * request code saved by an earlier unfinished run. SetSerialNumber validates a serial, derives a
 * request code and saves both as pending values. SetActivationCode checks the request and
 * activation codes, decodes a validity period in days and saves the completed activation.
 * RequestActivationCode posts the serial, request code and user data to the licensing SOAP service
 * and applies the returned code. Failure messages go to public fields and, when requested, to a
 * message box.
 */
using System;
using System.Windows.Forms;

using Tallenex.Gui.Wizard;
using Tallenex.Logging;
using Tallenex.Mui;
using Tallenex.Products.Licence.WebServices;
using Tallenex.Products.Licence.WebServiceClasses;

namespace Tallenex.Products.Licence
{
    internal class RegistrationController : IWizardData
    {
        #region Construction

        public RegistrationController(
        Package package,
        bool allUsers)
        {
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RegistrationController('" + package + "').");

            _package = package;
            _allUsers = allUsers;

            // _pcids holds a single entry for the package, and every component id is added to it.
            // GRC, CRC and CAC all receive this same set.
            _pcids = new Activation.PCIDS();
            _pcids.Add(new Activation.PCID(_package.Definition.Id));
            foreach (Component component in _package.Components)
            {
                _pcids[0].Cids.Add(component.Definition.Id);
            }

            // Only the pending SNT and RCT values are restored, and the activation code always
            // starts empty. A reopened wizard therefore keeps its serial and request code but must
            // activate again.
            Activation.RAI registrationAndActivationInfo = Activation.LRAI(_package.Definition.Id, _allUsers);
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RegistrationController() loaded RAI: " + registrationAndActivationInfo);
            if (registrationAndActivationInfo != null)
            {
                _serialNumber = registrationAndActivationInfo.SNT;
                _requestCode = registrationAndActivationInfo.RCT;
                _activationCode = "";
            }
            else
            {
                _serialNumber = "";
                _requestCode = "";
                _activationCode = "";
            }
        }
        #endregion

        #region Implementation IWizardData
        #region Public Properties
        /// <summary>
        /// Falls back to the built-in address when the package parameter is null or an empty
        /// string.
        /// </summary>
        public string RegistrationEmail
        {
            get
            {
                string value = _package.Parameters.GetValue("RegistrationEmail");
                if (value != null && value != "")
                    return value;
                else
                    return "register@vendor.example";
            }
        }
        public string SerialNumber { get { return _serialNumber; } }
        public string RequestCode { get { return _requestCode; } }
        public string ActivationCode { get { return _activationCode; } }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns false and shows a message on the first failed check. On success it replaces the
        /// serial and request code and saves them as pending SNT and RCT, which SetActivationCode
        /// later checks with CRC.
        /// </summary>
        public bool SetSerialNumber(string sn)
        {
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetSerialNumber('" + sn + "').");

            // For an all-users registration, TRAR must succeed for the package id before anything
            // changes.
            if (_allUsers)
            {
                if (!Activation.TRAR(_package.Definition.Id))
                {
                    CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetSerialNumber() TRAR('" + _package.Definition.Id + "') failed.");
                    ShowError(Localization.GetString("messageNotEnoughRights"));
                    return false;
                }
            }
            if (!Activation.CSNF(sn))
            {
                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetSerialNumber() CSNF('" + sn + "') failed.");
                ShowError(Localization.GetString("messageWrongSerialFormat"));
                return false;
            }

            // The serial is assigned before GRC runs. If GRC returns null, the new serial and a
            // null request code stay in memory and nothing is saved.
            _serialNumber = sn;        

            _requestCode = Tallenex.Products.Licence.Activation.GRC(_serialNumber, _pcids);
            if (_requestCode == null)
            {
                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetSerialNumber() GRC('" + _serialNumber + "', '" + _pcids + "') failed.");
                Localization.GetString("messageErrorGenereateRequestCode");
                ShowError(Localization.GetString("messageErrorGenereateRequestCode"));
                return false;
            }

            // The new RAI carries only SNT and RCT, which are the pending pair that the
            // constructor reloads.
            Activation.RAI registrationAndActivationInfo = new Activation.RAI(_package.Definition.Id, _allUsers);
            registrationAndActivationInfo.SNT = _serialNumber;
            registrationAndActivationInfo.RCT = _requestCode;
            Activation.SRAI(registrationAndActivationInfo);
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetSerialNumber() called SRAI('" + registrationAndActivationInfo + "')");

            return true;
        }

        /// <summary>
        /// Only caches the five values for the request built in RequestActivationCode. There is no
        /// validation, and it always returns true.
        /// </summary>
        public bool SetUserData(string firstName, string lastName, string email, string companyName, string companyAddress)
        {
            UserFirstName = firstName;
            UserLastName = lastName;
            UserEmail = email;
            CompanyName = companyName;
            CompanyAddress = companyAddress;

            return true;
        }

        /// <summary>
        /// The checks run in order: rights, CRC, CAC, DAC, then parsing the day count. The first
        /// failure returns false before any saved state changes. firesError only decides whether a
        /// message box appears; the message is always left in SetActivationCodeError.
        /// </summary>
        public bool SetActivationCode(string ac, bool firesError)
        {
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetActivationCode('" + ac + "').");

            // Cleared first, so the field is null after a successful call.
            SetActivationCodeError = null;

            if (_allUsers)
            {
                if (!Activation.TRAR(_package.Definition.Id))
                {
                    CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetActivationCode() TRAR('" + _package.Definition.Id + "') failed.");
                    SetActivationCodeError = Localization.GetString("messageActivationError");
                    if (firesError)
                    {
                        ShowError(SetActivationCodeError);
                    }
                    return false;
                }
            }

            // Uses the serial and request code already held in the fields, so SetSerialNumber or a
            // constructor restore must come first. Empty strings here come from a fresh or aborted
            // state.
            if (!Activation.CRC(_serialNumber, _requestCode, _pcids))
            {

                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetActivationCode() CRC('" + _serialNumber + "', '" + _requestCode + "', '" + _pcids + "') failed.");
                SetActivationCodeError = Localization.GetString("messageWrongRequestCode");
                if (firesError)
                {
                    ShowError(SetActivationCodeError);
                }
                return false;
            }

            if (!Tallenex.Products.Licence.Activation.CAC(_requestCode, ac, _pcids))
            {
                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetActivationCode() CAC('" + _requestCode + "', '" + ac + "') failed.");
                SetActivationCodeError = Localization.GetString("messageWrongActivationCode");
                if (firesError)
                {
                    ShowError(SetActivationCodeError);
                }
                return false;
            }

            Activation.PCIDS pcids;
            string validityPeriod;
            if (!Activation.DAC(_requestCode, ac, out pcids, out validityPeriod))
            {
                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetActivationCode() DAC('" + _requestCode + "', '" + ac + "') failed.");
                SetActivationCodeError = Localization.GetString("messageWrongActivationCode");
                if (firesError)
                {
                    ShowError(SetActivationCodeError);
                }
                return false;
            }

            int validityPeriodInDays;
            // The validity period must parse as a whole number of days. For example, "365" gives
            // 365, while a non-numeric value rejects the code.
            if (!int.TryParse(validityPeriod, out validityPeriodInDays))
            {
                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetActivationCode() int.TryParse('" + validityPeriod + "') failed.");
                SetActivationCodeError = Localization.GetString("messageWrongActivationCode");
                if (firesError)
                {
                    ShowError(SetActivationCodeError);
                }
                return false;
            }

            _activationCode = ac;

            // A completed activation clears the pending SNT and RCT and stores SN, RC and AC, so
            // the constructor no longer restores a pending pair.
            Activation.RAI registrationAndActivationInfo = new Activation.RAI(_package.Definition.Id, _allUsers);
            registrationAndActivationInfo.SNT = "";
            registrationAndActivationInfo.RCT = "";
            registrationAndActivationInfo.SN = _serialNumber;
            registrationAndActivationInfo.RC = _requestCode;
            registrationAndActivationInfo.AC = _activationCode;
            DateTime currentDateTime = DateTime.Now;
            // RT and TT are not raw tick counts. RT is the current ticks minus a fixed constant,
            // and TT is the current ticks plus the validity period minus another constant. For 30
            // days the period adds 30 × 864,000,000,000 = 25,920,000,000,000 ticks.
            registrationAndActivationInfo.RT = (currentDateTime.Ticks - 200903051510000000L).ToString();
            registrationAndActivationInfo.TT = (currentDateTime.Ticks + new TimeSpan(validityPeriodInDays, 0, 0, 0, 0).Ticks - (long)(3.141592653589793 * Math.Pow(10d, 17d))).ToString();
            Activation.SRAI(registrationAndActivationInfo);
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetActivationCode() called SRAI('" + registrationAndActivationInfo + "')");
            // SLRT and RFCUT run only after SRAI has saved the completed activation.
            Activation.SLRT(_package.Definition.Id);
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetActivationCode() called SLRT('" + _package.Definition.Id + "')");
            Activation.RFCUT(_package.Definition.Id);
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".SetActivationCode() called RFCUT('" + _package.Definition.Id + "')");
            return true;
        }

        /// <summary>
        /// Clears the serial and request code in memory and saves them empty, so the next
        /// constructor restores nothing. _activationCode is left as it was.
        /// </summary>
        public void AbortActivation()
        {
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".AbortActivation().");
            _serialNumber = "";
            _requestCode = "";
            Activation.RAI registrationAndActivationInfo = new Activation.RAI(_package.Definition.Id, _allUsers);
            registrationAndActivationInfo.SNT = _serialNumber;
            registrationAndActivationInfo.RCT = _requestCode;
            Activation.SRAI(registrationAndActivationInfo);
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".AbortActivation() called SRAI('" + registrationAndActivationInfo + "')");
        }
        #endregion
        #endregion

        #region Public Methods
        public event EventHandler RequestActivationCodeAsyncCompleted;
        public event EventHandler RequestActivationCodeAsyncFailed;
        /// <summary>
        /// Despite its name, it runs RequestActivationCode synchronously on the calling thread with
        /// firesError false, then raises at most one of the two events. Without subscribers, the
        /// outcome can only be read from the error and result fields.
        /// </summary>
        public void RequestActivationCodeAsync()
        {
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCodeAsync().");
            if (RequestActivationCode(false))
            {
                if (RequestActivationCodeAsyncCompleted != null)
                {
                    CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCodeAsync() fires event RequestActivationCodeAsyncCompleted.");
                    RequestActivationCodeAsyncCompleted(this, new EventArgs());
                }
            }
            else
            {
                if (RequestActivationCodeAsyncFailed != null)
                {
                    CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCodeAsync() fires event RequestActivationCodeAsyncFailed.");
                    RequestActivationCodeAsyncFailed(this, new EventArgs());
                }
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Returns false on a service exception, a null response or a nonzero result code, and sets
        /// RequestActivationCodeError each time. On result 0 it applies the returned code through
        /// SetActivationCode, unless Activation.ITSNF(SerialNumber) is true, in which case it
        /// returns true without applying a code.
        /// </summary>
        internal bool RequestActivationCode(bool firesError)
        {
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCode()");

            RequestActivationCodeError = null;

            ActivateResponse activateResponse = null;
            try
            {
                // User fields come from SetUserData and are null if it was never called. Machine
                // name, user name, domain and OS version are added from the environment.
                ActivateRequest activateRequest = new ActivateRequest();
                activateRequest.SerialNumber = _serialNumber;
                activateRequest.RequestCode = _requestCode;
                activateRequest.Data = new ActivateRequestData();
                activateRequest.Data.FirstName = UserFirstName;
                activateRequest.Data.LastName = UserLastName;
                activateRequest.Data.Email = UserEmail;
                activateRequest.Data.CompanyName = CompanyName;
                activateRequest.Data.CompanyAddress = CompanyAddress;
                activateRequest.Data.ComputerName = System.Environment.MachineName;
                activateRequest.Data.UserName = System.Environment.UserName;
                activateRequest.Data.DomainName = System.Environment.UserDomainName;
                activateRequest.Data.OSVersion = System.Environment.OSVersion.Version.ToString();

                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCode() request = '" + activateRequest + "'.");
                string requestSerialized = activateRequest.Serialize();
                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCode() requestSerialized = '" + requestSerialized + "'.");

                // Same binding settings as the usage logging in ComponentFirstUsage.SendAsync: no
                // transport security, with one-minute timeouts except a ten-minute receive.
                System.ServiceModel.Channels.Binding binding = new System.ServiceModel.BasicHttpBinding(System.ServiceModel.BasicHttpSecurityMode.None);
                binding.Name = "LicensingSoap"; // "LicensingSoap"
                binding.CloseTimeout = TimeSpan.Parse("00:01:00");
                binding.OpenTimeout = TimeSpan.Parse("00:01:00");
                binding.ReceiveTimeout = TimeSpan.Parse("00:10:00");
                binding.SendTimeout = TimeSpan.Parse("00:01:00");

                System.ServiceModel.EndpointAddress endpointAddress = new System.ServiceModel.EndpointAddress(WebServices.LicensingSoapClient.Address);

                LicensingSoapClient licensing = new LicensingSoapClient(binding, endpointAddress);

                string responseSerialized = licensing.ActivateLicense(requestSerialized);
                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCode() responseSerialized = '" + responseSerialized + "'.");
                activateResponse = ActivateResponse.DeSerialize(responseSerialized);
                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCode() response = '" + activateResponse + "'.");
            }
            catch (Exception ex)
            {
                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCode() web service exception.");
                CommonMemLog.WriteLine(ex.ToString());
                RequestActivationCodeError = Localization.GetString("messageErrorComunicating") + System.Environment.NewLine + Localization.GetString("messageUnableToActivateViaInternet");
                if (firesError)
                {
                    ShowError(RequestActivationCodeError);
                }
                return false;                
            }

            if (activateResponse == null)
            {
                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCode() response == null.");
                RequestActivationCodeError = Localization.GetString("messageErrorComunicating") + System.Environment.NewLine + Localization.GetString("messageUnableToActivateViaInternet");
                if (firesError)
                {
                    ShowError(RequestActivationCodeError);
                }
                return false;
            }

            // The code is stored before it is checked, so callers can read it after a failure. For
            // example, 100 maps to messageErrorsInForm, and any other nonzero value maps to
            // messageUnableToActivateViaInternet.
            RequestActivationCodeResultCode = activateResponse.ResultCode;
            if (activateResponse.ResultCode != 0)
            {
                CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCode() response.ResultCode != 0.");
                switch (activateResponse.ResultCode)
                {
                    case 100:
                        RequestActivationCodeError = Localization.GetString("messageErrorsInForm");
                        break;
                    default:
                        RequestActivationCodeError = Localization.GetString("messageUnableToActivateViaInternet");
                        break;
                }
                if (firesError)
                {
                    ShowError(RequestActivationCodeError);
                }
                return false;
            }
            if (!Activation.ITSNF(SerialNumber))
            {
                // firesError is false here, so SetActivationCode shows nothing itself. Its message
                // is joined with the generic internet-activation message in
                // RequestActivationCodeError.
                if (!SetActivationCode(activateResponse.ActivationCode, false))
                {
                    CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".RequestActivationCode() SetActivationCode('" + activateResponse.ActivationCode + "') failed.");
                    RequestActivationCodeError = SetActivationCodeError + System.Environment.NewLine + Localization.GetString("messageUnableToActivateViaInternet");
                    if (firesError)
                    {
                        ShowError(SetActivationCodeError);
                    }
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Chooses all-users storage for each RAI and turns on the TRAR rights checks before
        /// saving.
        /// </summary>
        private bool _allUsers;
        private Package _package = null;
        #region Wizard
        #region User
        /// <summary>
        /// Public fields filled by SetUserData and read only when building the ActivateRequest.
        /// </summary>
        public string UserFirstName;
        public string UserLastName;
        public string UserEmail;
        public string CompanyName;
        public string CompanyAddress;
        #endregion
        #region Licence
        /// <summary>
        /// Built once in the constructor and passed unchanged to GRC, CRC and CAC.
        /// </summary>
        private Activation.PCIDS _pcids = null;
        /// <summary>
        /// Start empty, then replaced from the stored RAI in the constructor, by SetSerialNumber,
        /// or by AbortActivation.
        /// </summary>
        private string _serialNumber = "";
        private string _requestCode = "";
        private string _activationCode = "";
        #endregion
        #region Results
        /// <summary>
        /// Each error field holds the last failure message of its operation and is reset to null
        /// when that operation starts. The result code is set only when the service returned a
        /// response.
        /// </summary>
        public string SetActivationCodeError;
        public string RequestActivationCodeError;
        public int RequestActivationCodeResultCode;
        #endregion
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        /// Modal, so the caller blocks until the user dismisses it; the caption is also localized.
        /// </summary>
        public void ShowError(string message)
        {
            CommonMemLog.WriteLine(typeof(RegistrationController).ToString() + ".ShowError('" + message + "').");
            MessageBox.Show(message, Localization.GetString("messageBoxErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #endregion
    }
}

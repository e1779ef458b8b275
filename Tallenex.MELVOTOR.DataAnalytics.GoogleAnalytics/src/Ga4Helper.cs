/*
 * Exposes static methods the host calls to report events, backed by one lazily created instance.
 * InitializeGA4Tracking creates that instance on its first call and asks CanEnableGA once whether
 * tracking is allowed. If it is, the method stores the platform and application details and builds
 * a Ga4EventsLogger. The Send methods turn calls into logger events with status 1 or 0 and swallow
 * any error, and SendEvents flushes the buffer. Before initialization, or when tracking is off,
 * each of them does nothing. CanEnableGA requires a true flag in the current AppDomain and then
 * excludes some client e-mail domains read from a file.
 */
using System;
using System.Linq;
using System.Xml;

namespace Tallenex.MELVOTOR.DataAnalytics.GoogleAnalytics
{
    public class Ga4Helper
    {
        /// <summary>
        /// This value needs to be set on the host application to enable analytics
        /// </summary>
        public static string SmartDockAllowMetricsDomainKey = "SmartDockAllowMetricsDomainValue";
        private string _platformName;
        private string _platformVersion;
        private string _applicationName;
        private string _applicationVersion;
        private string _ga4ApiSecret;
        private Ga4Config _ga4Config;
        private Ga4EventsLogger _ga4EventsLogger;

        private bool _isGA4Enabled;
        private string _ga4MeasurementId = string.Empty;
        private static Ga4Helper _instance = null;

        public static void InitializeGA4Tracking(string ga4UserId, string ga4MeasurementId, string ga4ApiSecret, string platformVersion, string applicationName, string applicationVersion, string platformName = "RVT")
        {
            // Later calls are ignored even when the first one left tracking off, so different
            // arguments passed later never take effect.
            if (_instance == null)
            {
                _instance = new Ga4Helper();

                _instance._isGA4Enabled = false;
                if (CanEnableGA())
                {
                    _instance._isGA4Enabled = true;
                    // SetupGa4 must run first, because the logger is built from the measurement id
                    // and api secret that it stores.
                    _instance.SetupGa4(platformName, platformVersion, applicationName, applicationVersion, ga4MeasurementId, ga4ApiSecret);
                    _instance.InitializeUsageAnalytic(ga4UserId);
                }
            }
        }

        private void InitializeUsageAnalytic(string ga4UserId)
        {
            _ga4Config = new Ga4Config()
            {
                Ga4UserId = ga4UserId
            };
            // Ga4Enabled defaults to true and is not changed here, so this branch always runs.
            if (_ga4Config.Ga4Enabled)
            {
                string ga4Guid = _ga4Config.Ga4UserId;
                // A null or empty user id is replaced with a new GUID, which then becomes the
                // client id of every sent batch.
                if (string.IsNullOrEmpty(ga4Guid))
                {
                    // This is to move from previous GA tracking to the new GA4 GUID
                    ga4Guid = Guid.NewGuid().ToString();

                    _ga4Config.Ga4UserId = ga4Guid;

                    _ga4Config.Save();
                }

                _ga4EventsLogger = new Ga4EventsLogger(_ga4MeasurementId, _ga4ApiSecret, _ga4Config.Ga4UserId);

            }
        }

        private void SetupGa4(string platformName, string platformVersion, string applicationName, string applicationVersion, string ga4_measurementId, string ga4_apiSecret)
        {
            _platformName = platformName;
            _platformVersion = platformVersion;
            _applicationName = applicationName;
            _applicationVersion = applicationVersion;

            _ga4MeasurementId = ga4_measurementId;
            _ga4ApiSecret = ga4_apiSecret;
        }

        private void SendEventToGa(string eventName, int status, string additionalInfo = "None")
        {
            try
            {
                // The logger is null when tracking is off. A blank additionalInfo or other blank
                // string makes AddEvent throw, and the catch drops that event.
                _ga4EventsLogger?.AddEvent(eventName, _platformName, _platformVersion, _applicationName, _applicationVersion, status, additionalInfo);
            }
            catch
            {
                // never anything to handle
            }
        }

        public static void SendSuccessEventToGa(string eventName, string additionalInfo = "None")
        {
            _instance?.SendEventToGa(eventName, 1, additionalInfo);
        }

        public static void SendFailedEventToGa(string eventName, string additionalInfo = "None")
        {
            _instance?.SendEventToGa(eventName, 0, additionalInfo);
        }

        public static void SendCommandEventToGa(string eventName, string result, string additionalInfo = "None")
        {
            if (_instance?._isGA4Enabled == true)
            {
                eventName = Ga4TrackerHelper.FormatCommandName(eventName);
                // Only the exact, case-sensitive text "Succeeded" counts as success; anything
                // else, including null, is sent as a failure.
                if (result == "Succeeded")
                {
                    SendSuccessEventToGa(eventName, additionalInfo);
                }
                else
                {
                    SendFailedEventToGa(eventName, additionalInfo);
                }
            }
        }

        public static void SendEvents()
        {
            if (_instance?._isGA4Enabled == true)
            {
                _instance._ga4EventsLogger?.Send();
            }
        }

        /// <summary>
        ///  Reads the client e-mail from '%appData%/TOOlS 4 BIM/Dock/ClientInfo2019.xml'.
        ///  Returns false if metrics are not allowed or the e-mail belongs to an internal domain.
        ///  Returns true in any other case, also when the file cannot be read.
        /// </summary>
        /// <returns></returns>
        public static bool CanEnableGA()
        {
            bool enableMetrics = AreMetricsAllowed();

            // We don't want to track our users (internal).
            if (!enableMetrics)
            {
                return false;
            }

            try
            {
                string appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                string clientInfoPath = appDataFolderPath + "/TOOlS 4 BIM/Dock/ClientInfo2019.xml";

                XmlDocument doc = new XmlDocument();
                // Keeps the loader from fetching external DTDs or entities referenced by the file.
                doc.XmlResolver = null;
                doc.Load(clientInfoPath);
                string email = "";

                // With several ClientInfo elements the last Email wins. A ClientInfo without an
                // Email element throws, the exception is caught, and the result stays true.
                foreach (System.Xml.XmlElement activity in doc.SelectNodes("//ClientInfo"))
                {
                    email = activity.SelectSingleNode("Email").InnerText;
                }

                // Two exact addresses stay allowed; any other address containing one of the three
                // domain fragments turns metrics off. The comparisons are ordinal and
                // case-sensitive.
                enableMetrics = email.Equals("accounts@vendor-one.example") ||
                                email.Equals("accounts@vendor-two.example") ||
                                (!email.Contains("@vendor-one.example") && !email.Contains("@vendor-three.example") && !email.Contains("@vendor-three-world.example"));
            }
            catch
            {

            }

            return enableMetrics;
        }

        public static bool AreMetricsAllowed()
        {
            try
            {
                // Check the current domain for flag to filter any other internal user running the host application
                object allowMetrics = AppDomain.CurrentDomain.GetData(SmartDockAllowMetricsDomainKey);
                if (allowMetrics == null)
                {
                    return false;
                }
                // A stored value that is not a bool makes the cast throw, which is caught and
                // yields false.
                return (bool)allowMetrics;
            }
            catch { }
            // We don't want to track any unknown usage
            return false;
        }
    }
}

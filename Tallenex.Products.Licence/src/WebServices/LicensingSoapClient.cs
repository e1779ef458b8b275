/*
 * Calls the licensing SOAP service with one string in and one string out per operation. Each
 * message contract wraps that string in an element named after the operation, in the shared
 * namespace. The public string methods build the request contract and pass it through the explicit
 * LicensingSoap implementation to the WCF channel. They then return the result field of the reply.
 */
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Tallenex.Products.Licence.WebServices
{
    [MessageContract(WrapperName = "ActivateLicense", WrapperNamespace = LicensingSoapClient.Namespace, IsWrapped = true)]
    internal class ActivateLicenseRequest
    {
        /// <summary>
        /// With IsWrapped set, the member name becomes the child element name under the wrapper, so
        /// renaming this field changes what is sent.
        /// </summary>
        [MessageBodyMember(Namespace = LicensingSoapClient.Namespace, Order = 0)]
        public string request;
    }

    [MessageContract(WrapperName = "ActivateLicenseResponse", WrapperNamespace = LicensingSoapClient.Namespace, IsWrapped = true)]
    internal class ActivateLicenseResponse
    {
        /// <summary>
        /// Filled from the reply element of the same name, so this name has to match the service's
        /// reply.
        /// </summary>
        [MessageBodyMember(Namespace = LicensingSoapClient.Namespace, Order = 0)]
        public string ActivateLicenseResult;
    }

    [MessageContract(WrapperName = "LogComponentFirstUsage", WrapperNamespace = LicensingSoapClient.Namespace, IsWrapped = true)]
    internal class LogComponentFirstUsageRequest
    {
        [MessageBodyMember(Namespace = LicensingSoapClient.Namespace, Order = 0)]
        public string request;
    }

    [MessageContract(WrapperName = "LogComponentFirstUsageResponse", WrapperNamespace = LicensingSoapClient.Namespace, IsWrapped = true)]
    internal class LogComponentFirstUsageResponse
    {
        [MessageBodyMember(Namespace = LicensingSoapClient.Namespace, Order = 0)]
        public string LogComponentFirstUsageResult;
    }

    /// <summary>
    /// Client of the licensing web service; each call sends one serialized request and returns the
    /// serialized response.
    /// </summary>
    internal class LicensingSoapClient : ClientBase<LicensingSoap>, LicensingSoap
    {
        /// <summary>
        /// Every contract above uses this namespace, so it has to match the service's.
        /// </summary>
        internal const string Namespace = "http://schemas.example/EvbeVik/WebServices/Licensing";

        /// <summary>
        /// The service address: the app setting "LicensingServiceUrl", else the vendor's address.
        /// </summary>
        internal static string Address
        {
            // The ?? operator replaces only a missing key; a setting present with an empty value
            // is returned as it is.
            get { return ConfigurationManager.AppSettings["LicensingServiceUrl"] ?? "http://server.example/WebServices/Licensing.asmx"; }
        }

        public LicensingSoapClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        ActivateLicenseResponse LicensingSoap.ActivateLicense(ActivateLicenseRequest request)
        {
            return Channel.ActivateLicense(request);
        }

        /// <summary>
        /// Wraps the string, calls the interface method, which forwards to Channel, and unwraps
        /// ActivateLicenseResult; LogComponentFirstUsage follows the same pattern.
        /// </summary>
        public string ActivateLicense(string request)
        {
            return ((LicensingSoap)this).ActivateLicense(new ActivateLicenseRequest { request = request }).ActivateLicenseResult;
        }

        LogComponentFirstUsageResponse LicensingSoap.LogComponentFirstUsage(LogComponentFirstUsageRequest request)
        {
            return Channel.LogComponentFirstUsage(request);
        }

        public string LogComponentFirstUsage(string request)
        {
            return ((LicensingSoap)this).LogComponentFirstUsage(new LogComponentFirstUsageRequest { request = request }).LogComponentFirstUsageResult;
        }
    }
}

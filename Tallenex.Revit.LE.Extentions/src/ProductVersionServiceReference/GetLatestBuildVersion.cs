/*
 * Hold the request body and the response message of the GetLatestBuildVersion service call, for
 * use by the WCF proxy.
 */
namespace Tallenex.Revit.LE.Extentions.ProductVersionServiceReference
{
    // The message parts of GetLatestBuildVersion that Reference.cs names, in the shape the service
    // proxy generator gives them.

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.vendor.example/EvbeVik/WebServices/SoftwareInformation")]
    public class GetLatestBuildVersionRequestBody {

        /// <summary>
        /// With EmitDefaultValue false, a null PackageId is left out of the serialized request.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string PackageId;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetLatestBuildVersionResponse {

        /// <summary>
        /// IsWrapped false puts Body directly in the SOAP body as the GetLatestBuildVersionResponse
        /// element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLatestBuildVersionResponse", Namespace="http://schemas.vendor.example/EvbeVik/WebServices/SoftwareInformation", Order=0)]
        public Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.GetLatestBuildVersionResponseBody Body;
    }
}

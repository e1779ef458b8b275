namespace Tallenex.Revit.LE.Extentions.ProductVersionServiceReference
{
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetLatestBuildVersionRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLatestBuildVersion", Namespace="http://schemas.vendor.example/EvbeVik/WebServices/SoftwareInformation", Order=0)]
        public Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.GetLatestBuildVersionRequestBody Body;

        public GetLatestBuildVersionRequest() {
        }

        public GetLatestBuildVersionRequest(Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.GetLatestBuildVersionRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.vendor.example/EvbeVik/WebServices/SoftwareInformation")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class GetLatestBuildVersionResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetLatestBuildVersionResult;

        public GetLatestBuildVersionResponseBody() {
        }

        public GetLatestBuildVersionResponseBody(string GetLatestBuildVersionResult) {
            this.GetLatestBuildVersionResult = GetLatestBuildVersionResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class SoftwareInformationSoapClient : System.ServiceModel.ClientBase<SoftwareInformationSoap>, SoftwareInformationSoap {

        public SoftwareInformationSoapClient() {
        }

        public SoftwareInformationSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public SoftwareInformationSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public SoftwareInformationSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public SoftwareInformationSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.GetLatestBuildVersionResponse Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.SoftwareInformationSoap.GetLatestBuildVersion(Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.GetLatestBuildVersionRequest request) {
            return base.Channel.GetLatestBuildVersion(request);
        }

        public string GetLatestBuildVersion(string PackageId) {
            Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.GetLatestBuildVersionRequest inValue = new Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.GetLatestBuildVersionRequest();
            inValue.Body = new Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.GetLatestBuildVersionRequestBody();
            inValue.Body.PackageId = PackageId;
            Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.GetLatestBuildVersionResponse retVal = ((Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.SoftwareInformationSoap)(this)).GetLatestBuildVersion(inValue);
            return retVal.Body.GetLatestBuildVersionResult;
        }
    }
}

namespace Tallenex.Revit.LE.Extentions.ProductVersionServiceReference
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.example/EvbeVik/WebServices/SoftwareInformation", ConfigurationName="ProductVersionServiceReference.SoftwareInformationSoap")]
    public interface SoftwareInformationSoap
    {
        
        // CODEGEN: Generating message contract since the operation GetLatestBuildVersion is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.example/EvbeVik/WebServices/SoftwareInformation/GetLatestBuildV" +
            "ersion", ReplyAction="*")]
        Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.GetLatestBuildVersionResponse GetLatestBuildVersion(Tallenex.Revit.LE.Extentions.ProductVersionServiceReference.GetLatestBuildVersionRequest request);
    }
}

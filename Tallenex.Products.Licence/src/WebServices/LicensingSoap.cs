namespace Tallenex.Products.Licence.WebServices
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.example/EvbeVik/WebServices/Licensing", ConfigurationName="WebServices.LicensingSoap")]
    internal interface LicensingSoap
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.example/EvbeVik/WebServices/Licensing/ActivateLicense", ReplyAction="*")]
        ActivateLicenseResponse ActivateLicense(ActivateLicenseRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.example/EvbeVik/WebServices/Licensing/LogComponentFirstUsage", ReplyAction="*")]
        LogComponentFirstUsageResponse LogComponentFirstUsage(LogComponentFirstUsageRequest request);
    }
}

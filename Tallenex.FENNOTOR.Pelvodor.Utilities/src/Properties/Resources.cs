namespace Tallenex.FENNOTOR.Pelvodor.Utilities.Properties
{
    /// <summary>
    /// Default folder names under the application data folder, used when no AppDomain value is set.
    /// The product folder is the vendor panel's default name (ConfigAppDomain.GetPanelNameBySmartDock)
    /// and the sub-product folder the default component name (ConfigAppDomain.GetComponentName).
    /// </summary>
    internal static class Resources
    {
        internal static string ApplicationData_ProductFENNOTOR => "TOOLS 4 BIM";

        internal static string ApplicationData_SubProductFENNOTOR => "evbevik";
    }
}

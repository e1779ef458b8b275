namespace Tallenex.Revit.LE.Extentions.Properties
{
    /// <summary>
    /// The part's resource strings. ApplicationData_Product and ApplicationData_SubProduct: the
    /// folders of its settings in the application data folder when ConfigAppDomain.InitAppDomain
    /// has set none (taken from this part's namespace). mlWidth and mlHeight: the names (separated
    /// by ';') of the parameters a beam's width and height may be given in, tried after the
    /// built-in ones; the repo does not have the names, so the lists are empty.
    /// </summary>
    internal static partial class Resources
    {
        internal static string ApplicationData_Product => "Tallenex";

        internal static string ApplicationData_SubProduct => "Extentions";

        internal static string mlWidth => "";

        internal static string mlHeight => "";
    }
}

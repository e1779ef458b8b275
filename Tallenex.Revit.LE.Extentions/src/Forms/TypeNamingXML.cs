namespace Tallenex.Revit.LE.Extentions.Forms
{
    /// <summary>
    /// The files (in the tool's folder) of how new window and door types are named, and the name
    /// that means "named by their size".
    /// </summary>
    public static class TypeNamingXML
    {
        public const string WindowsTypeNamingFile = "WindowsTypeNaming.xml";
        public const string DoorsTypeNamingFile = "DoorsTypeNaming.xml";
        public const string DefaultString = "<Default>";
    }
}

namespace Tallenex.Revit.LE.Extentions.Forms
{
    /// <summary>
    /// The parameter of a window (instance and type) holding the id of the assembly it belongs to.
    /// </summary>
    public static class WindowsAssemblyName
    {
        public const string AssemblyParameterName = "AGAWindowAssembly";
    }
}

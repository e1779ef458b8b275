namespace Tallenex.Revit.LE.Extentions.Common.Interfaces
{
    /// <summary>
    /// A tool whose settings are saved as named configurations: where its library of default
    /// configurations lies, and the name its settings file is saved under.
    /// </summary>
    public interface IMulticonfigurationController
    {
        string GetLibraryLocation();

        string GetSerializationName();
    }
}

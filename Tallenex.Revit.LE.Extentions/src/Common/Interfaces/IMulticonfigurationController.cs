namespace Tallenex.Revit.LE.Extentions.Common.Interfaces
{
    /// <summary>
    /// A tool whose settings are saved as named configurations: where its library of default
    /// configurations lies, the name its settings file is saved under, the name of the
    /// configuration in use (renamed by ChangeConfigurationName, false when that fails) and the
    /// controller of its default configurations.
    /// </summary>
    public interface IMulticonfigurationController
    {
        string GetLibraryLocation();

        string GetSerializationName();

        string GetConfigurationName();

        bool ChangeConfigurationName(string newName);

        IDefaultConfigurationControler DefaultConfiguration { get; set; }
    }
}

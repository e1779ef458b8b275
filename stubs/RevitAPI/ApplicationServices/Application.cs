// Stand-in for the CAD host's API type Application.
namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string VersionNumber { get; } = "2024";
        public LanguageType Language { get; } = LanguageType.English_USA;
        public Creation.Application Create { get; } = new Creation.Application();
    }
}

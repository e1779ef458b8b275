// Stand-in for the CAD host's API type LanguageType.
namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { English_USA = 0, Russian = 10 }
}

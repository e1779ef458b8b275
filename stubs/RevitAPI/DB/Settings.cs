// Stand-in for the CAD host's API type Settings.
namespace Autodesk.Revit.DB
{
    public class Settings
    {
        internal Settings(Document document) { Categories = new Categories(document); }

        public Categories Categories { get; }
    }
}

// Stand-in for the CAD host's API type Definition.
namespace Autodesk.Revit.DB
{
    public class Definition
    {
        internal Definition(string name) { Name = name; }

        public string Name { get; }
    }
}

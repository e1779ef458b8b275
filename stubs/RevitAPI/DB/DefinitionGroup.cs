// Stand-in for the CAD host's API type DefinitionGroup.
namespace Autodesk.Revit.DB
{
    public class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, int id, string name)
        {
            Id = id;
            Name = name;
            Definitions = new Definitions(file, this);
        }

        internal int Id { get; }
        public string Name { get; }
        public Definitions Definitions { get; }
    }
}

// Stand-in for the CAD host's API type AssemblyInstance.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class AssemblyInstance : Element
    {
        private readonly List<ElementId> memberIds;

        private AssemblyInstance(Document document, ICollection<ElementId> memberIds, ElementId namingCategoryId)
            : base(document, "Assembly", BuiltInCategory.OST_Assemblies)
        {
            this.memberIds = new List<ElementId>(memberIds);
            NamingCategoryId = namingCategoryId;
            foreach (ElementId id in memberIds)
                document.GetElement(id).AssemblyInstanceId = Id;
        }

        public ElementId NamingCategoryId { get; }

        public static AssemblyInstance Create(Document document, ICollection<ElementId> assemblyMemberIds, ElementId namingCategoryId)
            => new AssemblyInstance(document, assemblyMemberIds, namingCategoryId);

        public ICollection<ElementId> GetMemberIds() => new List<ElementId>(memberIds);

        public string AssemblyTypeName { get { return Name; } set { Name = value; } }
        public bool AllowsAssemblyViewCreation() => memberIds.Count > 0;

        public void AddMemberIds(ICollection<ElementId> memberIds)
        {
            foreach (ElementId id in memberIds)
            {
                this.memberIds.Add(id);
                Document.GetElement(id).AssemblyInstanceId = Id;
            }
        }

        public void RemoveMemberIds(ICollection<ElementId> memberIds)
        {
            foreach (ElementId id in memberIds)
            {
                this.memberIds.Remove(id);
                Document.GetElement(id).AssemblyInstanceId = ElementId.InvalidElementId;
            }
        }
    }
}

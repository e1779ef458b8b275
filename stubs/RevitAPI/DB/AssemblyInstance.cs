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
            this.memberIds = new List<ElementId>(System.Linq.Enumerable.Distinct(memberIds));
            NamingCategoryId = namingCategoryId;
            foreach (ElementId id in memberIds)
                document.GetElement(id).AssemblyInstanceId = Id;
        }

        public ElementId NamingCategoryId { get; }

        /// <summary>
        /// The naming category and members are not checked here, while the host's Create throws
        /// when they cannot form an assembly.
        /// </summary>
        public static AssemblyInstance Create(Document document, ICollection<ElementId> assemblyMemberIds, ElementId namingCategoryId)
            => new AssemblyInstance(document, assemblyMemberIds, namingCategoryId);

        public ICollection<ElementId> GetMemberIds() => new List<ElementId>(memberIds);

        public string AssemblyTypeName { get { return Name; } set { Name = value; } }

        /// <summary>The assembly's own coordinates; views of it look along these axes.</summary>
        private Transform transform = Transform.Identity;
        public Transform GetTransform() => transform;
        public void SetTransform(Transform transform) => this.transform = transform;

        /// <summary>Any category names an assembly here, if there are members to name.</summary>
        public static bool IsValidNamingCategory(Document document, ElementId namingCategoryId, ICollection<ElementId> assemblyMemberIds)
            => namingCategoryId != ElementId.InvalidElementId && assemblyMemberIds.Count > 0;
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

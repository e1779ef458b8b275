// Stand-in for the CAD host's API type Group.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Group : Element
    {
        private readonly List<ElementId> memberIds;

        /// <summary>Stand-in only: groups the elements.</summary>
        public Group(Document document, string name, IEnumerable<Element> members) : base(document, name, BuiltInCategory.INVALID)
        {
            memberIds = members.Select(e => e.Id).ToList();
            foreach (Element member in members)
                member.GroupId = Id;
        }

        public IList<ElementId> GetMemberIds() => new List<ElementId>(memberIds);

        /// <summary>The group's type, made with the group.</summary>
        public GroupType GroupType
        {
            get
            {
                if (GetTypeId() == ElementId.InvalidElementId)
                    ChangeTypeId(new GroupType(Document, Name).Id);
                return Document.GetElement(GetTypeId()) as GroupType;
            }
        }
    }
}

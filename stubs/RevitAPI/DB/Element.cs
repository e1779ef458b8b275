// Stand-in for the CAD host's API type Element.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Element
    {
        internal readonly List<Parameter> parameters = new List<Parameter>();
        private string name;

        /// <summary>Stand-in only: makes the element inside the document, in the category.</summary>
        public Element(Document document, string name, BuiltInCategory category)
        {
            Document = document;
            this.name = name;
            Category = category == BuiltInCategory.INVALID ? null : Category.GetCategory(document, category);
            UniqueId = Guid.NewGuid().ToString();
            Id = document.Add(this);
        }

        public ElementId Id { get; }
        public string UniqueId { get; }
        public Document Document { get; }
        public Category Category { get; }

        public string Name
        {
            get { return name; }
            set { string old = name; Document.Changed(() => name = old); name = value; }
        }

        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);
        public Parameter get_Parameter(BuiltInParameter parameterId) => parameters.FirstOrDefault(p => p.Id.IntegerValue == (int)parameterId);
        public Parameter get_Parameter(Guid guid) => parameters.FirstOrDefault(p => p.IsShared && p.GUID == guid);
        public ParameterSet Parameters => new ParameterSet(parameters);

        public bool IsValidObject => Document.GetElement(Id) == this;

        private ElementId typeId = ElementId.InvalidElementId;
        public ElementId GetTypeId() => typeId;

        public ElementId ChangeTypeId(ElementId typeId)
        {
            ElementId old = this.typeId;
            Document.Changed(() => this.typeId = old);
            return this.typeId = typeId;
        }

        /// <summary>The element types of this element's category.</summary>
        public ICollection<ElementId> GetValidTypes() => Document.Elements.Where(e => e is ElementType && e.Category == Category).Select(e => e.Id).ToList();

        /// <summary>Stand-in only: the level the element is on.</summary>
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;
        public ElementId AssemblyInstanceId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;

        /// <summary>Stand-in only: where the element is placed (read-only in the real API).</summary>
        public Location Location { get; set; }

        private BoundingBoxXYZ boundingBox;

        /// <summary>The element's box; the same in every view here, null when it has none.</summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => boundingBox;

        /// <summary>Stand-in only: gives the element its box.</summary>
        public void SetBoundingBox(BoundingBoxXYZ box) => boundingBox = box;

        public bool IsHidden(View view) => view.hidden.Contains(Id);
    }
}

// Stand-in for the CAD host's API type Element.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Element
    {
        /// <summary>Elements here are never transient, and carry no materials.</summary>
        public bool IsTransient => false;
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials) => new List<ElementId>();

        /// <summary>Stand-in only: settable without a transaction.</summary>
        public bool Pinned { get; set; }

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
        public bool IsValidType(ElementId typeId) => GetValidTypes().Contains(typeId);

        /// <summary>Stand-in only: the level the element is on.</summary>
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;
        public ElementId AssemblyInstanceId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;

        private Location location;

        /// <summary>Stand-in only: where the element is placed (read-only in the real API).</summary>
        public Location Location
        {
            get { return location; }
            set { location = value; if (value != null) value.owner = this; }
        }

        /// <summary>Older API: the level the element is on.</summary>
        public Level Level => Document.GetElement(LevelId) as Level;

        private BoundingBoxXYZ boundingBox;

        /// <summary>The element's box; the same in every view here; else the box round its solids'
        /// edges, for a family instance with none its point; null when it has none.</summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => boundingBox ?? SolidsBox();

        private BoundingBoxXYZ SolidsBox()
        {
            List<XYZ> points = get_Geometry(null).OfType<Solid>().SelectMany(s => s.Edges.Cast<Edge>()).SelectMany(e => e.Tessellate()).ToList();
            if (points.Count == 0 && this is FamilyInstance && Location is LocationPoint at)
                points.Add(at.Point);
            return points.Count == 0 ? null : new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        /// <summary>Stand-in only: gives the element its box.</summary>
        public void SetBoundingBox(BoundingBoxXYZ box) => boundingBox = box;
        internal bool BoxGiven => boundingBox != null;

        public bool IsHidden(View view) => view.hidden.Contains(Id);

        /// <summary>Stand-in only: the elements made with this one that go with it (such as a
        /// footprint roof's lines).</summary>
        internal readonly List<ElementId> dependents = new List<ElementId>();
        public IList<ElementId> GetDependentElements(ElementFilter filter) => dependents.Select(Document.GetElement).Where(e => e != null && (filter == null || filter.Passes(e))).Select(e => e.Id).ToList();
        public bool CanBeHidden(View view) => true;

        /// <summary>Older API: the parameter of the name, the phase it was made in, its group.</summary>
        public Parameter get_Parameter(string name) => LookupParameter(name);

        /// <summary>The kinds of change updaters are triggered by.</summary>
        public static ChangeType GetChangeTypeElementAddition() => new ChangeType("Addition");
        public static ChangeType GetChangeTypeElementDeletion() => new ChangeType("Deletion");
        public static ChangeType GetChangeTypeAny() => new ChangeType("Any");
        public Parameter get_Parameter(Definition definition) => parameters.FirstOrDefault(p => p.Definition == definition || p.Definition.Name == definition.Name);

        /// <summary>Stand-in only: settable, the view a view-specific element is drawn in.</summary>
        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;
        public Phase PhaseCreated => Document.GetElement(CreatedPhaseId) as Phase;
        public Group Group => Document.GetElement(GroupId) as Group;

        /// <summary>The solids given to the element; else the solid its kind has of itself, or
        /// empty.</summary>
        public GeometryElement get_Geometry(Options options) => geometry ?? (OwnSolid() is Solid own ? Made(own) : new GeometryElement());

        private GeometryElement geometry;

        /// <summary>Stand-in only: the solid an element of its kind has of itself when given none.</summary>
        internal virtual Solid OwnSolid() => null;

        /// <summary>Stand-in only: gives the element its solids (made in the model's coordinates);
        /// their faces and edges then refer to it.</summary>
        public void SetGeometry(params Solid[] solids) => geometry = Made(solids);

        private GeometryElement Made(params Solid[] solids)
        {
            GeometryElement made = new GeometryElement();
            foreach (Solid solid in solids)
            {
                made.objects.Add(solid);
                foreach (Face face in solid.Faces)
                    face.Reference.ElementId = Id;
                foreach (Edge edge in solid.Edges)
                    edge.Reference.ElementId = Id;
            }
            return made;
        }
        /// <summary>The face or edge a reference to this element's geometry points at.</summary>
        public GeometryObject GetGeometryObjectFromReference(Reference reference) => reference.ElementId == Id ? reference.Target : null;

        private readonly Dictionary<Guid, ExtensibleStorage.Entity> entities = new Dictionary<Guid, ExtensibleStorage.Entity>();

        /// <summary>The element's data of the schema; an empty entity when it has none.</summary>
        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema) => entities.TryGetValue(schema.GUID, out ExtensibleStorage.Entity entity) ? entity : new ExtensibleStorage.Entity();
        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            entities.TryGetValue(entity.Schema.GUID, out ExtensibleStorage.Entity old);
            Document.Changed(() => { if (old == null) entities.Remove(entity.Schema.GUID); else entities[entity.Schema.GUID] = old; });
            entities[entity.Schema.GUID] = entity.Copy();
        }

        public IList<Guid> GetEntitySchemaGuids() => entities.Keys.ToList();

        public bool DeleteEntity(ExtensibleStorage.Schema schema)
        {
            if (!entities.TryGetValue(schema.GUID, out ExtensibleStorage.Entity old))
                return false;
            entities.Remove(schema.GUID);
            Document.Changed(() => entities[schema.GUID] = old);
            return true;
        }
    }
}

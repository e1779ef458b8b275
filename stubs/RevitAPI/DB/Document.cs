// Stand-in for the CAD host's API type Document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    /// <summary>A document holding its elements in memory.</summary>
    public class Document
    {
        private readonly List<Element> elements = new List<Element>();
        private int nextId = 1;
        internal readonly Dictionary<BuiltInCategory, Category> categories = new Dictionary<BuiltInCategory, Category>();
        /// <summary>The undo steps of the open transaction; null when none is open.</summary>
        internal List<Action> undo;

        /// <summary>Stand-in only: an empty document of the application, saved at the path.</summary>
        public Document(Application application, string pathName)
        {
            Application = application;
            PathName = pathName;
            Title = Path.GetFileNameWithoutExtension(pathName);
            Settings = new Settings(this);
            application?.Documents.Insert(this);
        }

        public Application Application { get; }
        public string PathName { get; }
        public string Title { get; }
        public Creation.Document Create => create ?? (create = new Creation.Document(this));
        private Creation.Document create;
        public Creation.FamilyItemFactory FamilyCreate => new Creation.FamilyItemFactory(this);
        public Settings Settings { get; }

        /// <summary>Stand-in only: a document saved as .rfa is a family document.</summary>
        public bool IsFamilyDocument => PathName != null && PathName.EndsWith(".rfa", StringComparison.OrdinalIgnoreCase);
        private FamilyManager familyManager;
        public FamilyManager FamilyManager => IsFamilyDocument ? familyManager ?? (familyManager = new FamilyManager(this)) : null;

        private View activeView;

        /// <summary>The view on screen, made on first request.</summary>
        public View ActiveView => activeView ?? (activeView = new View(this, "3D View"));

        private readonly Units units = new ProjectUnit();
        public Units GetUnits() => units;

        /// <summary>Whether a transaction is open on it.</summary>
        public bool IsModifiable => undo != null;

        /// <summary>Older API: the document's units.</summary>
        public ProjectUnit ProjectUnit => (ProjectUnit)units;

        /// <summary>The first room whose box holds the point.</summary>
        public Architecture.Room GetRoomAtPoint(XYZ point) => Elements.OfType<Architecture.Room>().FirstOrDefault(r => r.get_BoundingBox(null)?.Contains(point) == true);

        /// <summary>The first space whose box holds the point; spaces have no phases here.</summary>
        public Mechanical.Space GetSpaceAtPoint(XYZ point) => Elements.OfType<Mechanical.Space>().FirstOrDefault(s => s.get_BoundingBox(null)?.Contains(point) == true);
        public Mechanical.Space GetSpaceAtPoint(XYZ point, Phase phase) => GetSpaceAtPoint(point);

        /// <summary>Older API: the first room whose box holds the point (rooms have no phases here).</summary>
        public Architecture.Room GetRoomAtPoint(XYZ point, Phase phase) => GetRoomAtPoint(point);

        public Element GetElement(Reference reference) => GetElement(reference.ElementId);

        public DisplayUnit DisplayUnitSystem { get; set; } = DisplayUnit.METRIC;

        private BindingMap parameterBindings;
        public BindingMap ParameterBindings => parameterBindings ?? (parameterBindings = new BindingMap(this));

        private ProjectInfo projectInformation;

        /// <summary>The project's information element, made on first request.</summary>
        public ProjectInfo ProjectInformation => projectInformation ?? (projectInformation = new ProjectInfo(this));

        /// <summary>Where the shared coordinates lie.</summary>
        public ProjectLocation ActiveProjectLocation { get; } = new ProjectLocation();

        /// <summary>Nothing here is computed from other elements, so there is nothing to bring up to date.</summary>
        public void Regenerate() { }

        /// <summary>Removes the elements; returns the ids of those there were.</summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            List<Element> deleted = elements.Where(e => elementIds.Contains(e.Id)).ToList();
            foreach (Element element in deleted)
            {
                elements.Remove(element);
                Changed(() => elements.Add(element));
            }
            return deleted.Select(e => e.Id).ToList();
        }

        public ICollection<ElementId> Delete(ElementId elementId) => Delete(new List<ElementId> { elementId });

        /// <summary>Older API: removes the element.</summary>
        public ICollection<ElementId> Delete(Element element) => Delete(element.Id);

        public Element GetElement(ElementId id) => elements.FirstOrDefault(e => e.Id == id);
        public Element GetElement(string uniqueId) => elements.FirstOrDefault(e => e.UniqueId == uniqueId);

        internal IEnumerable<Element> Elements => elements;

        /// <summary>The family's own document (of its file name), with nothing in it here: its
        /// content is the host's.</summary>
        public Document EditFamily(Family family) => new Document(null, family.Name + ".rfa");

        public bool Close(bool saveModified) => true;

        /// <summary>Reading a family file is the host's work: nothing is loaded here.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            return false;
        }

        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family) => LoadFamily(filename, out family);

        /// <summary>Older API: the title block types of the document.</summary>
        public FamilySymbolSet TitleBlocks => new FamilySymbolSet(elements.OfType<FamilySymbol>().Where(s => s.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_TitleBlocks));

        /// <summary>How a built-in parameter keeps its value: the way the first element having it
        /// keeps it (None when no element has it).</summary>
        public StorageType get_TypeOfStorage(BuiltInParameter parameterId)
            => elements.Select(e => e.get_Parameter(parameterId)).FirstOrDefault(p => p != null)?.StorageType ?? StorageType.None;

        /// <summary>Older API: the wall types of the document.</summary>
        public IEnumerable<WallType> WallTypes => elements.OfType<WallType>().ToList();

        /// <summary>Joins here are worked out when asked for (see LocationCurve), so there is
        /// nothing to do.</summary>
        public void AutoJoinElements() { }

        private Family ownerFamily;

        /// <summary>The family a family document defines (named after the file; a generic model here).</summary>
        public Family OwnerFamily => IsFamilyDocument ? ownerFamily ?? (ownerFamily = new Family(this, Title, BuiltInCategory.OST_GenericModel)) : null;

        public event EventHandler<Events.DocumentSavingEventArgs> DocumentSaving;
        public event EventHandler<Events.DocumentSavedAsEventArgs> DocumentSavedAs;

        /// <summary>Writing the file is the host's work: here only its events are raised.</summary>
        public void SaveAs(string filepath, SaveAsOptions options)
        {
            DocumentSaving?.Invoke(this, new Events.DocumentSavingEventArgs(this));
            DocumentSavedAs?.Invoke(this, new Events.DocumentSavedAsEventArgs(this));
        }

        /// <summary>
        /// Stand-in only: loads a type of a family file (which must exist) as a family named after
        /// the file and a type of the name; false when the file is missing or the type is loaded.
        /// </summary>
        public bool LoadFamilySymbol(string filename, string symbolName, out FamilySymbol symbol)
        {
            symbol = null;
            if (!File.Exists(filename))
                return false;
            string familyName = Path.GetFileNameWithoutExtension(filename);
            Family family = elements.OfType<Family>().FirstOrDefault(f => f.Name == familyName) ?? new Family(this, familyName, BuiltInCategory.OST_GenericModel);
            if (elements.OfType<FamilySymbol>().Any(s => s.Family == family && s.Name == symbolName))
                return false;
            symbol = new FamilySymbol(family, symbolName);
            return true;
        }

        public bool LoadFamilySymbol(string filename, string symbolName) => LoadFamilySymbol(filename, symbolName, out FamilySymbol symbol);

        /// <summary>Exporting is rendering, the host's work: nothing is written here.</summary>
        public bool Export(string folder, string name, ViewSet views, DWFXExportOptions options) => false;
        public void ExportImage(ImageExportOptions options) { }

        internal ElementId Add(Element element)
        {
            elements.Add(element);
            Changed(() => elements.Remove(element));
            return new ElementId(nextId++);
        }

        /// <summary>Records how to undo a change, for the open transaction to roll back.</summary>
        internal void Changed(Action undoStep) => undo?.Add(undoStep);
    }
}

// Stand-in for the CAD host's API type View.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A view of the document: it keeps which elements are hidden in it; the temporary
    /// hide and isolate modes only switch on and off, since nothing is drawn here.</summary>
    public class View : Element
    {
        internal readonly HashSet<ElementId> hidden = new HashSet<ElementId>();
        private bool temporaryHideIsolate;

        /// <summary>Stand-in only: makes the view inside the document.</summary>
        public View(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }

        /// <summary>Views here belong to no assembly.</summary>
        public ElementId AssociatedAssemblyInstanceId => ElementId.InvalidElementId;

        public void HideElements(ICollection<ElementId> elementIds) => Change(elementIds, true);
        public void UnhideElements(ICollection<ElementId> elementIds) => Change(elementIds, false);

        public void HideElementTemporary(ElementId elementId) => temporaryHideIsolate = true;
        public void HideElementsTemporary(ICollection<ElementId> elementIds) => temporaryHideIsolate = true;
        public void IsolateElementsTemporary(ICollection<ElementId> elementIds) => temporaryHideIsolate = true;
        public void DisableTemporaryViewMode(TemporaryViewMode mode) => temporaryHideIsolate = false;
        public bool IsTemporaryHideIsolateActive() => temporaryHideIsolate;

        private void Change(ICollection<ElementId> elementIds, bool hide)
        {
            foreach (ElementId id in elementIds)
            {
                if (hide ? hidden.Add(id) : hidden.Remove(id))
                    Document.Changed(() => { if (hide) hidden.Remove(id); else hidden.Add(id); });
            }
        }

        /// <summary>Stand-in only: settable, the view's kind.</summary>
        public ViewType ViewType { get; set; }
        public int Scale { get; set; } = 100;

        /// <summary>Older API: the view's name.</summary>
        public string ViewName { get { return Name; } set { Name = value; } }
    }
}

// Stand-in for the CAD host's API type Selection.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    /// <summary>The ids of the elements the user has selected.</summary>
    public class Selection
    {
        private List<ElementId> ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => new List<ElementId>(ids);

        internal Document document;

        /// <summary>Older API: the selected elements (of the document the selection belongs to).</summary>
        public SelElementSet Elements
        {
            get
            {
                SelElementSet set = new SelElementSet();
                foreach (ElementId id in ids)
                    set.Insert(document.GetElement(id));
                return set;
            }
        }
        public void SetElementIds(ICollection<ElementId> elementIds) => ids = new List<ElementId>(elementIds);

        /// <summary>No user picks here, so a pick is always cancelled.</summary>
        public Reference PickObject(ObjectType objectType) => throw new Exceptions.OperationCanceledException("The pick was cancelled.");
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => PickObject(objectType);
        public IList<Reference> PickObjects(ObjectType objectType) => throw new Exceptions.OperationCanceledException("The pick was cancelled.");
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => PickObjects(objectType);
    }
}

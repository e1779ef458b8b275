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
                set.owner = this;
                return set;
            }
            set { SetElementIds(new List<Element>(value).ConvertAll(e => e.Id)); }
        }
        public void SetElementIds(ICollection<ElementId> elementIds) => ids = new List<ElementId>(elementIds);

        internal void Include(ElementId id)
        {
            if (!ids.Contains(id))
                ids.Add(id);
        }

        /// <summary>Stand-in only: what the user picks at the next prompts, in order: a Reference,
        /// a list of them, or a point. A prompt finding nothing of its kind waiting is cancelled;
        /// a pick the prompt's filter refuses is used up and cancels the prompt.</summary>
        public static readonly Queue<object> Picks = new Queue<object>();

        public Reference PickObject(ObjectType objectType) => PickObject(objectType, null, null);
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => Allowed(Next<Reference>(), selectionFilter);
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter) => PickObject(objectType, selectionFilter, null);
        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType, null, statusPrompt);
        public IList<Reference> PickObjects(ObjectType objectType) => PickObjects(objectType, null, null);
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            List<Reference> picked = new List<Reference>(Next<IList<Reference>>());
            return selectionFilter == null ? picked : picked.FindAll(r => selectionFilter.AllowElement(document.GetElement(r)));
        }
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter) => PickObjects(objectType, selectionFilter, null);
        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt) => PickObjects(objectType, null, statusPrompt);
        public XYZ PickPoint() => Next<XYZ>();
        public XYZ PickPoint(string statusPrompt) => Next<XYZ>();

        private static T Next<T>() where T : class
        {
            if (Picks.Count > 0 && Picks.Peek() is T pick)
            {
                Picks.Dequeue();
                return pick;
            }
            throw new Exceptions.OperationCanceledException("The pick was cancelled.");
        }

        private Reference Allowed(Reference reference, ISelectionFilter filter)
        {
            if (filter != null && !filter.AllowElement(document.GetElement(reference)))
                throw new Exceptions.OperationCanceledException("The pick was cancelled.");
            return reference;
        }
    }
}

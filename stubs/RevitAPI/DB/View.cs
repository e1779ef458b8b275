// Stand-in for the CAD host's API type View.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A view of the document: it keeps which elements are hidden in it; the temporary
    /// hide and isolate modes only switch on and off, since nothing is drawn here.</summary>
    public class View : Element
    {
        /// <summary>Printing is the host's: every view counts as printable here.</summary>
        public bool CanBePrinted => true;

        internal readonly HashSet<ElementId> hidden = new HashSet<ElementId>();
        private bool temporaryHideIsolate;

        /// <summary>Stand-in only: makes the view inside the document.</summary>
        public View(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }

        /// <summary>Views here belong to no assembly.</summary>
        public ElementId AssociatedAssemblyInstanceId { get; internal set; } = ElementId.InvalidElementId;

        /// <summary>Stand-in only: settable, the way the view looks (towards the viewer, up, right).</summary>
        public XYZ UpDirection { get; set; } = XYZ.BasisY;
        public XYZ RightDirection { get; set; } = XYZ.BasisX;
        public int Scale { get; set; } = 100;
        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.Wireframe;
        public ViewDiscipline Discipline { get; set; } = ViewDiscipline.Coordination;
        public bool CanModifyDisplayStyle() => !(this is ViewSchedule || this is ViewSheet);
        public bool CanModifyViewDiscipline() => !(this is ViewSchedule || this is ViewSheet);
        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;
        public bool IsValidViewTemplate(ElementId templateId) => (Document.GetElement(templateId) as View)?.IsTemplate == true;

        /// <summary>A copy of the view (of the same kind, looking the same way); the detailing is
        /// not copied here.</summary>
        public ElementId Duplicate(ViewDuplicateOption duplicateOption)
        {
            View copy = (View)System.Activator.CreateInstance(GetType(), Document, Name + " Copy 1");
            copy.ViewType = ViewType;
            copy.ViewDirection = ViewDirection;
            copy.UpDirection = UpDirection;
            copy.RightDirection = RightDirection;
            copy.Scale = Scale;
            copy.SetBoundingBox(get_BoundingBox(null));
            return copy.Id;
        }

        /// <summary>Copies the template's settings kept here (scale, detail style, discipline).</summary>
        public void ApplyViewTemplateParameters(View template)
        {
            Scale = template.Scale;
            DisplayStyle = template.DisplayStyle;
            Discipline = template.Discipline;
        }

        /// <summary>Older API: the view's name.</summary>
        public string ViewName { get { return Name; } set { Name = value; } }

        private readonly HashSet<ElementId> hiddenCategories = new HashSet<ElementId>();
        public bool getVisibility(Category category) => !hiddenCategories.Contains(category.Id);
        public void setVisibility(Category category, bool visible)
        {
            if (visible)
                hiddenCategories.Remove(category.Id);
            else
                hiddenCategories.Add(category.Id);
        }

        /// <summary>Stand-in only: settable, the view's kind, whether it is a template, where it
        /// looks from and towards.</summary>
        public ViewType ViewType { get; set; }
        public bool IsTemplate { get; set; }
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;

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
    }
}

// Stand-in for the CAD host's API type FilteredElementCollector.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Filters the document's elements; each filter narrows this collector and returns it.</summary>
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        public FilteredElementCollector Excluding(ICollection<ElementId> idsToExclude) => Narrow(e => !idsToExclude.Contains(e.Id));
        public void Dispose() { }

        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            elements = document.Elements;
        }

        /// <summary>The elements seen in the view: its own and those of no view, when not hidden there.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            View view = (View)document.GetElement(viewId);
            elements = document.Elements.Where(e => e.OwnerViewId == viewId || (e.OwnerViewId == ElementId.InvalidElementId && !(e is View) && !e.IsHidden(view)));
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            elements = document.Elements.Where(e => elementIds.Contains(e.Id));
        }

        public FilteredElementCollector OfClass(Type type) => Narrow(type.IsInstanceOfType);
        public FilteredElementCollector OfCategory(BuiltInCategory category) => Narrow(e => e.Category?.Id.IntegerValue == (int)category);
        public FilteredElementCollector OfCategoryId(ElementId categoryId) => Narrow(e => e.Category != null && e.Category.Id == categoryId);
        public FilteredElementCollector OwnedByView(ElementId viewId) => Narrow(e => e.OwnerViewId == viewId);
        public FilteredElementCollector WhereElementIsViewIndependent() => Narrow(e => e.OwnerViewId == ElementId.InvalidElementId);
        public FilteredElementCollector WhereElementIsNotElementType() => Narrow(e => !(e is ElementType));
        public FilteredElementCollector WhereElementIsElementType() => Narrow(e => e is ElementType);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Narrow(filter.Passes);

        public IList<Element> ToElements() => elements.ToList();
        public ICollection<ElementId> ToElementIds() => elements.Select(e => e.Id).ToList();
        public Element FirstElement() => elements.FirstOrDefault();
        public int GetElementCount() => elements.Count();

        /// <summary>
        /// Iterating, and ToElements and the other extractors, work here even when no filter has
        /// been applied. The host's collector throws in that case. Each enumeration runs the whole
        /// chain of Where filters again over the document's elements.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => elements.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private FilteredElementCollector Narrow(Func<Element, bool> passes)
        {
            elements = elements.Where(passes);
            return this;
        }
    }
}

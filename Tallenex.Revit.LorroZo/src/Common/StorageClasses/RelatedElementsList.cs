/*
 * Pairs one main element with a list of related elements and an extra object of any type; the list
 * starts empty, and AddRelatedElement appends each element as given, keeping duplicates and nulls.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.Common.StorageClasses
{
    public class RelatedElementsList
    {
        public Element MainElement;
        public List<Element> RelatedElements;
        public object AdditionalObject;

        public RelatedElementsList(Element mainElement)
        {
            MainElement = mainElement;
            RelatedElements = new List<Element>();
        }

        public void AddRelatedElement(Element element)
        {
            RelatedElements.Add(element);
        }
    }
}

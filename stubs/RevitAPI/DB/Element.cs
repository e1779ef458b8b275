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
    }
}

// Stand-in for the CAD host's API type BindingMap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>The document's parameters and the categories they are bound to. Binding a
    /// definition gives each element of the categories (its instances, or its types for a type
    /// binding) the parameter, empty; removing it takes the parameter away again.</summary>
    public class BindingMap
    {
        private readonly Document document;
        private readonly List<KeyValuePair<Definition, Binding>> items = new List<KeyValuePair<Definition, Binding>>();

        internal BindingMap(Document document) { this.document = document; }

        public int Size => items.Count;
        public bool Contains(Definition definition) => items.Any(i => i.Key.Name == definition.Name);
        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(items);

        public bool Insert(Definition definition, Binding binding) => Insert(definition, binding, BuiltInParameterGroup.INVALID);

        public bool Insert(Definition definition, Binding binding, BuiltInParameterGroup parameterGroup)
        {
            if (Contains(definition))
                return false;
            definition.ParameterGroup = parameterGroup;
            items.Add(new KeyValuePair<Definition, Binding>(definition, binding));
            ElementBinding elementBinding = (ElementBinding)binding;
            foreach (Element element in document.Elements.ToList())
            {
                if (element.Category != null && elementBinding.Categories.Contains(element.Category) && (binding is TypeBinding) == (element is ElementType)
                    && element.LookupParameter(definition.Name) == null)
                {
                    ParameterType type = definition.ParameterType;
                    // A newly bound parameter starts at an empty string or zero here, while the
                    // host leaves it with no value until one is set.
                    new Parameter(element, definition.Name, type == ParameterType.Text ? "" : type == ParameterType.Integer ? (object)0 : 0.0,
                        type == ParameterType.Length ? SpecTypeId.Length : type == ParameterType.Number ? SpecTypeId.Number : null,
                        BuiltInParameter.INVALID, (definition as ExternalDefinition)?.GUID ?? Guid.NewGuid(), false);
                }
            }
            return true;
        }

        public bool ReInsert(Definition definition, Binding binding)
        {
            BuiltInParameterGroup parameterGroup = definition.ParameterGroup;
            Remove(definition);
            return Insert(definition, binding, parameterGroup);
        }

        public bool Remove(Definition definition)
        {
            foreach (Element element in document.Elements)
                element.parameters.RemoveAll(p => p.IsShared && p.Definition.Name == definition.Name);
            return items.RemoveAll(i => i.Key.Name == definition.Name) > 0;
        }
    }
}

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.Core.Extentions
{
    public static class RevitExtentions
    {
        /// <summary>
        /// The ids of the elements with the unique ids; a unique id of no element is skipped.
        /// </summary>
        public static IEnumerable<ElementId> GetElementIds(this Document doc, IEnumerable<string> uniqueIds)
        {
            return uniqueIds.Select(x => doc.GetElement(x)).Where(x => x != null).Select(x => x.Id);
        }

        /// <summary>
        /// The element's own parameters, then those of its type.
        /// </summary>
        public static IEnumerable<Parameter> GetInstanceAndTypeParameters(this Element element)
        {
            Element type = element.Document.GetElement(element.GetTypeId());
            return element.Parameters.Cast<Parameter>()
                .Concat(type?.Parameters.Cast<Parameter>() ?? Enumerable.Empty<Parameter>());
        }
    }
}

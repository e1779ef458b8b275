using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Copies the data add-ins keep on elements (extensible storage) from one element to others.
    /// </summary>
    public static class EntityUtilities
    {
        /// <summary>
        /// The element's data of every schema it has data of.
        /// </summary>
        public static List<Entity> GetAllEntities(Element element)
        {
            return element.GetEntitySchemaGuids().Select(guid => element.GetEntity(Schema.Lookup(guid))).Where(e => e.IsValid()).ToList();
        }

        public static void SetEntities<T>(List<T> elements, List<Entity> entities) where T : Element
        {
            foreach (T element in elements.Where(e => e != null))
                foreach (Entity entity in entities)
                    element.SetEntity(entity);
        }
    }
}

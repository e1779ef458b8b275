/*
 * Reads and writes extensible-storage entities on Revit elements. GetAllEntities gathers one valid
 * entity for each readable schema that Schema.ListSchemas reports. The SetEntities overloads write
 * a list of entities onto one element, or onto each element of a list. Used together, the two can
 * carry storage from one element to others. Writing changes the document, so the SetEntities calls
 * need an open transaction.
 */
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Tallenex.FENNOTOR.ElementUtils.ExtensibleStorageUtils
{
    public class EntityUtils
    {
        /// <summary>
        /// Returns an empty list for a null element. Schemas without read access are skipped,
        /// because reading their entities is refused.
        /// </summary>
        public static List<Entity> GetAllEntities(Element element)
        {
            List<Entity> output = new List<Entity>();
            if(element != null)
            {
                var list = Schema.ListSchemas();
                if(list != null)
                {
                    foreach (var schema in list)
                    {
                        if (schema != null && schema.ReadAccessGranted())
                        {
                            var ent = element.GetEntity(schema);                            
                            if (ent != null && ent.IsValid())
                            {                               
                                output.Add(ent);
                            }
                        }
                    }
                }
            }
            return output;
        }

        public static void SetEntities(List<Element> elements, List<Entity> entities, List<string> excludeEntityGuids)
        {
            if (elements != null && entities != null)
            {
                foreach (var element in elements)
                {
                    SetEntities(element, entities, excludeEntityGuids);
                }
            }

        }

        /// <summary>
        /// This is a separate overload because a List&lt;FamilyInstance&gt; cannot be passed as a
        /// List&lt;Element&gt;. Each instance goes to the single-element overload.
        /// </summary>
        public static void SetEntities(List<FamilyInstance> elements, List<Entity> entities, List<string> excludeEntityGuids)
        {
            if (elements != null && entities != null)
            {
                foreach (var element in elements)
                {
                    SetEntities(element, entities, excludeEntityGuids);
                }
            }
        }

        public static void SetEntities(Element element, List<Entity> entities, List<string> excludeEntityGuids)
        {
            if (element != null && entities != null)
            {
                foreach (var entity in entities)
                {
                    if (entity != null && entity.IsValid())
                    {
                        // Each entity is tried on its own, so a failed write is dropped silently
                        // and the remaining entities are still written.
                        try
                        {
                            // The schema GUID is compared as text with both sides upper-cased, so
                            // exclusions match in whatever case they were written.
                            if (excludeEntityGuids != null && excludeEntityGuids.Count > 0)
                            {
                                if (excludeEntityGuids.Any(x => x.ToUpper() == entity.Schema.GUID.ToString().ToUpper()))
                                    continue;
                            }

                            element.SetEntity(entity);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
    }
}

/*
 * Stores an assembly view type on a Revit view through extensible storage and reads it back. Both
 * methods use the schema from AssemblyViewTypePersistance. They keep the value as XML text under
 * the key "AssemblyViewType" in a string-to-string map field, so other keys in the same map are
 * left alone. Errors are swallowed in both directions.
 */
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.ConfigurationFiles;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Assembly
{
    /// <summary>
    /// Used to set and get view type of projected views
    /// </summary>
    public static class AssemblyViewTypeInfo
    {
        public static void SetAssemblyViewType(Autodesk.Revit.DB.View view, AssemblyViewType viewType)
        {
            try
            {
                // Only writing may create the schema. Setting an entity on a view changes the
                // document, so Revit requires an open transaction; without one the exception is
                // caught and nothing is stored.
                Schema schema = AssemblyViewTypePersistance.GetOrCreateSchema();
                if (schema != null)
                {
                    Entity newEntity = new Entity(schema);
                    Entity viewEntity = view.GetEntity(schema);

                    IDictionary<string, string> viewProj = new Dictionary<string, string>();
                    Field fld = schema.GetField(AssemblyViewTypePersistance.FieldName);
                    if (viewEntity.IsValid())
                    {
                        // Reusing the existing entity and its map keeps any other entries already
                        // stored in it.
                        newEntity = viewEntity;
                        viewProj = newEntity.Get<IDictionary<string, string>>(fld);
                    }

                    if (viewProj.ContainsKey("AssemblyViewType"))
                    {
                        viewProj["AssemblyViewType"] = Serializer.SerializeXml(viewType);
                    }
                    else
                    {
                        viewProj.Add("AssemblyViewType", Serializer.SerializeXml(viewType));
                    }
                    newEntity.Set<IDictionary<string, string>>(fld, viewProj);
                    view.SetEntity(newEntity);
                }
            }
            catch
            { }
        }

        public static AssemblyViewType GetAssemblyViewType(Autodesk.Revit.DB.View view)
        {
            AssemblyViewType viewType = AssemblyViewType.Invalid;
            try
            {
                if (view != null)
                {
                    // GetSchema does not create the schema, so reading never adds one; if none is
                    // found, the result stays Invalid.
                    Schema schema = AssemblyViewTypePersistance.GetSchema();
                    if (schema != null)
                    {
                        Entity Entity = view.GetEntity(schema);
                        if (Entity != null && Entity.IsValid())
                        {
                            IDictionary<string, string> viewProj = Entity.Get<IDictionary<string, string>>(AssemblyViewTypePersistance.FieldName);
                            try
                            {
                                // A missing key or unreadable XML throws here and leaves the
                                // result at Invalid, so callers must treat Invalid as "not set".
                                viewType = (AssemblyViewType)Serializer.DeserializeXml(viewProj["AssemblyViewType"], typeof(AssemblyViewType));
                            }
                            catch
                            { }
                        }
                    }
                }

            }
            catch
            { }
            return viewType;
        }
    }
}

/*
 * Turns off Revit Extensions dynamic updates stored in an extensible-storage entity on a
 * document's project information. The schema is found by a fixed GUID. Nothing changes if that
 * schema is not loaded, the document or its project information is null, or no valid entity
 * exists. Otherwise it sets the overall flag and four per-extension flags to false and writes the
 * entity back.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Tallenex.Revit.LE.Extentions.Common.REX
{
    public class RevitExtensionsDynamicUpdate
    {
        public static string ExtensionsDynamicUpdateSchemaGUID = "a374c6a6-0384-41a3-b052-7947262d222f";
        public static string FieldEnableDynamicUpdate = "EnableDynamicUpdate";
        public static string FieldEnableDynamicUpdateExtensions = "DynamicUpdateExtensions";
        public static void TurnOffRevitExtensionsDynamicUpdate(Document doc)
        {
            try
            {
                Schema s = GetRevitExtensionsDynamicUpdateSchema();
                if (s != null && doc != null && doc.ProjectInformation != null)
                {
                    Entity entity = doc.ProjectInformation.GetEntity(s);
                    if (entity != null && entity.IsValid())
                    {
                        entity.Set(RevitExtensionsDynamicUpdate.FieldEnableDynamicUpdate, false);
                        IDictionary<string, bool> dynamicUpdateExtensions = new Dictionary<string, bool>();
                        // The chained assignment sets all four keys to false.
                        dynamicUpdateExtensions["DReinfBeam"] =
                        dynamicUpdateExtensions["DReinfColumn"] =
                        dynamicUpdateExtensions["DReinfFootingSpread"] =
                        dynamicUpdateExtensions["DReinfWall"] = false;
                        entity.Set(RevitExtensionsDynamicUpdate.FieldEnableDynamicUpdateExtensions, dynamicUpdateExtensions);
                        // Writing the entity changes the document, which the Revit API allows only
                        // inside an open transaction. Any exception here is swallowed.
                        doc.ProjectInformation.SetEntity(entity);
                    }
                }
            }
            catch
            {
            }
        }
        public static Schema GetRevitExtensionsDynamicUpdateSchema()
        {
            // Schema.Lookup returns null when no schema with this GUID is loaded, and the caller
            // checks for that.
            return Schema.Lookup(new Guid(RevitExtensionsDynamicUpdate.ExtensionsDynamicUpdateSchemaGUID));
        }
    }
}

/*
 * Returns the layers of a host element type's compound structure as a new list. It returns null
 * when the type is null, when it has no compound structure, or when reading the structure throws.
 * Any exception is logged through DebugUtilities and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;


namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class CompoundStructureLayerUtilities
    {
        public static List<Autodesk.Revit.DB.CompoundStructureLayer> GetCompoundStructureLayers(Autodesk.Revit.DB.HostObjAttributes elementType)
        {
            

            try
            {
                if (elementType != null)
                {
                    var csIns = elementType.GetCompoundStructure();

                    if (csIns != null)
                    {
                        var layers = csIns.GetLayers().ToList();

                        return layers;
                    }
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
    }
}

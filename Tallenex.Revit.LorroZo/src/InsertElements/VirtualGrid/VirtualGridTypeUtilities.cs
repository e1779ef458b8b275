/*
 * Classifies a virtual grid family symbol by reading its type parameters. The classification
 * parameter is checked first for the supply value, then for the return value. A separate
 * sub-component parameter is then checked for the sprinkler value. The first match wins. A null
 * symbol, or any case that matches nothing, falls through to the enum's default.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.InsertElements.VirtualGrid
{
    public static class VirtualGridTypeUtilities
    {
        public static VirtualGridType GetGridType(global::Autodesk.Revit.DB.FamilySymbol gridFs)
        {
            if (gridFs != null)
            {
                // Each check has its own try, so a missing parameter only skips that one check. In
                // that case get_Parameter returns null and AsString throws.
                try
                {
                    string value = gridFs.get_Parameter(GlobalParametersVG.VirtualGridClassificationTypeParameter).AsString();

                    if (value == GlobalParametersVG.VirtualGridSubComponentParameterValueSupply)
                    {
                        return VirtualGridType.Supply;
                    }
                }
                catch { }//Don't know what I would do if this failed

                try
                {
                    string value = gridFs.get_Parameter(GlobalParametersVG.VirtualGridClassificationTypeParameter).AsString();

                    if (value == GlobalParametersVG.VirtualGridSubComponentParameterValueReturn)
                    {
                        return VirtualGridType.Return;
                    }
                }
                catch { }//Don't know what I would do if this failed

                try
                {
                    string value = gridFs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString();

                    if (value == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                    {
                        return VirtualGridType.Sprinkler;
                    }
                }
                catch { }//Don't know what I would do if this failed
            }

            // default(VirtualGridType) is the enum member whose value is zero.
            return default(VirtualGridType); //Default == return

        }
    }
}

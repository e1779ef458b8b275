/*
 * Sums the widths of a wall type's compound structure layers in two ways: by layer function set to
 * Structure, or by whether the layer falls inside the structure's core. Both methods return zero
 * for a null wall, a type without a compound structure, or a structure with no layers.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;

namespace Tallenex.Revit.LE.Extentions.BID.WallJoins
{
    public static class CompoundLayerUtilities
    {
        /// <summary>
        /// Adds up the widths of every layer whose function is Structure, in Revit internal length
        /// units. Layers are picked by function, not position, so a Structure layer outside the
        /// core still counts. For example, layers of 0.05, 0.66 (Structure) and 0.05 give 0.66.
        /// </summary>
        public static double GetCoreLayerWidth(Wall wall)
        {
            double tickness = 0;

            if (wall != null)
            {
                CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();

                if (compoundStructure != null)
                {
                    IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();

                    if (layers != null)
                    {
                        foreach (CompoundStructureLayer layer in layers)
                        {
                            if (layer.Function == MaterialFunctionAssignment.Structure)
                            {
                                tickness += layer.Width;
                            }
                        }
                    }
                }
            }

            return tickness;
        }

        /// <summary>
        /// Adds up the widths of layers that the compound structure reports as core layers,
        /// whatever their function. A finish layer placed between the core boundaries is counted,
        /// and a Structure layer outside them is not.
        /// </summary>
        public static double GetCoreLayerWidth2(Wall wall)
        {
            double tickness = 0;

            if (wall != null)
            {
                CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();

                if (compoundStructure != null)
                {
                    IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();

                    if (layers != null)
                    {
                        foreach (CompoundStructureLayer layer in layers)
                        {
                            if (compoundStructure.IsCoreLayer(layer.LayerId))
                            {
                                tickness += layer.Width;
                            }
                        }
                    }
                }
            }

            return tickness;
        }
    }
}

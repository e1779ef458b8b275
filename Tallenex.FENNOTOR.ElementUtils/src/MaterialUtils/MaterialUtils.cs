using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Tallenex.FENNOTOR.ElementUtils.MaterialUtils
{
    /// <summary>
    /// Methods for getting material of element
    /// </summary>
    public static class MaterialUtils
    {
        /// <summary>
        /// Creates new material and assigns default values.
        /// </summary>
        /// <param name="doc">Project document</param>
        /// <param name="name">Name of material</param>
        /// <returns>New material</returns>
        public static Material CreateMaterial(Document doc, string name)
        {
            // Stays null when creation or lookup throws, so callers must check for null; every
            // exception is swallowed here.
            Material material = null;
            try
            {
                ElementId elementId = Material.Create(doc, name);
                material = CollectorUtils.GetElement(doc, elementId) as Material;
                if (material != null)
                {
                    // Pure red is applied to the material color and both pattern colors, so new
                    // materials stand out until edited.
                    Color color = new Color(255, 0, 0);
                    material.Color = color;
                    material.SetCutPatternColor(color);
                    material.SetSurfacePatternColor(color);
                }
            }
            catch { }
            return material;
        }

        /// <summary>
        /// Returns structural material of given beam.
        /// </summary>
        /// <param name="beam">Beam or other structural type</param>
        /// <returns>Material or null</returns>
        public static Material GetStructuralMaterial(FamilyInstance beam)
        {
            Material material = null;
            if (beam != null)
            {
                // A missing id yields null from the lookup or the cast, not an exception.
                if (beam.StructuralMaterialId != null)
                {
                    try
                    {
                        material = CollectorUtils.GetElement(beam.Document, beam.StructuralMaterialId) as Material;
                    }
                    catch { }
                }
            }
            return material;
        }

        /// <summary>
        /// Returns material of given element.
        /// </summary>
        /// <param name="element">Element</param>
        /// <returns>Material</returns>
        public static Material GetFirstMaterialOfElement(Element element)
        {
            if (element != null)
            {
                try
                {
                    // Passing false asks for non-paint materials only, so painted faces do not
                    // count as the element's material.
                    ICollection<ElementId> ids = element.GetMaterialIds(false);
                    if (ids != null)
                    {
                        // Order follows the returned collection; the first id that resolves to a
                        // Material wins.
                        foreach (ElementId id in ids)
                        {
                            Material material = CollectorUtils.GetElement(element.Document, id) as Material;
                            if (material != null)
                            {
                                return material;
                            }
                        }
                    }
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Returns structural material or first material of the given element.
        /// </summary>
        /// <param name="element">element</param>
        /// <returns>Material</returns>
        public static Material GetStructuralOrFirstElementMaterial(FamilyInstance element)
        {
            // The structural material takes priority; the element's own material ids are only the
            // fallback.
            Material material = GetStructuralMaterial(element);
            if (material == null)
            {
                material = GetFirstMaterialOfElement(element);
            }
            return material;
        }

        /// <summary>
        /// Compares Material-objects by id or name.
        /// </summary>
        /// <param name="material1">Material-object for comparing</param>
        /// <param name="material2">Material-object for comparing</param>
        /// <returns>Materials are equal or not</returns>
        public static bool IsMaterialsEqual(Material material1, Material material2)
        {
            if (material1 == null && material2 == null)
            {
                return true;
            }
            if (material1 == null || material2 == null)
            {
                return false;
            }
            // Two different materials with the same name count as equal, since the name check
            // follows a failed id match.
            if (material1.Id == material2.Id)
            {
                return true;
            }
            if (material1.Name == material2.Name)
            {
                return true;
            }
            return false;
        }
    }
}

using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;


namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Class for calculate volumes of elements
    /// </summary>
    public static class VolumeUtilities
    {
        /// <summary>
        /// Calculate summary volume of elements
        /// </summary>
        /// <param name="elements">instanceces whos family has 3D geometry</param>
        /// <returns>sum of scalar volume</returns>
        public static double CalculateElementsVolume(List<FamilyInstance> elements)
        {
            // The sum is returned even if the loop throws, so a failure yields only the volume
            // added before it, never an exception.
            double volume = 0;
            try
            {
                foreach (var item in elements)
                {
                    // Null entries are skipped; a null list itself throws and returns 0.
                    if (item != null)
                    {
                        double instanceVolume = item.GetParameterValueAsDoubleNotNullable(BuiltInParameter.HOST_VOLUME_COMPUTED);
                        volume += instanceVolume;
                        // Sub-components are added on top of the host volume, so nested parts
                        // count once per level.
                        var subComponents = item.GetSubComponentsAsElementSet();
                        if (subComponents != null)
                        {
                            volume += CalculateStudVolumeSubComponents(subComponents);
                        }
                    }
                }
            }
            catch
            {
            }
            return volume;
        }

        /// <summary>
        /// Calculate summary volume of elements
        /// </summary>
        /// <param name="elements">instanceces whos family has 3D geometry</param>
        /// <returns>sum of scalar volume</returns>
        public static double CalculateElementsVolume(List<Element> elements)
        {
            double volume = 0;
            try
            {
                foreach (var item in elements)
                {
                    // Unlike the FamilyInstance overload, a null entry throws here and ends the
                    // sum early.
                    double instanceVolume = item.GetParameterValueAsDoubleNotNullable(BuiltInParameter.HOST_VOLUME_COMPUTED);
                    volume += instanceVolume;
                    // Only family instances carry sub-components; other elements add just their
                    // own volume.
                    var instance = item as FamilyInstance;
                    if (instance != null)
                    {
                        var subComponents = instance.GetSubComponentsAsElementSet();
                        if (subComponents != null)
                        {
                            volume += CalculateStudVolumeSubComponents(subComponents);
                        }
                    }
                }
            }
            catch
            {
            }
            return volume;
        }

        /// <summary>
        /// Calculate volume of stud, and its SubCompinents
        /// </summary>
        /// <param name="stud">FamilyInstance - that has 3D geometry</param>
        /// <returns>scalar volume of stud element</returns>
        public static double CalculateStudVolume(FamilyInstance stud)
        {
            double volume = 0;
            if (stud != null)
            {
                // No try block here, so any exception from the parameter read reaches the caller.
                volume = stud.GetParameterValueAsDoubleNotNullable(BuiltInParameter.HOST_VOLUME_COMPUTED);
                var subComponents = stud.GetSubComponentsAsElementSet();
                if (subComponents != null)
                {
                    volume += CalculateStudVolumeSubComponents(subComponents);
                }
            }

            return volume;
        }

        /// <summary>
        /// Calculate volume evry SubComponent of stud
        /// </summary>
        /// <param name="subComponents"></param>
        /// <returns>scalar volume of subComponents</returns>
        public static double CalculateStudVolumeSubComponents(ElementSet subComponents)
        {
            double volume = 0;
            if (subComponents != null)
            {
                // The cast assumes every member is a FamilyInstance; any other element throws an
                // InvalidCastException that reaches the caller.
                foreach (FamilyInstance item in subComponents)
                {
                    double instanceVolume = item.GetParameterValueAsDoubleNotNullable(BuiltInParameter.HOST_VOLUME_COMPUTED);
                    volume += instanceVolume;
                    var subComponent = item.GetSubComponentsAsElementSet();
                    if (subComponent != null)
                    {
                        // Recursion follows nesting to any depth, one call per level.
                        volume += CalculateStudVolumeSubComponents(subComponent);
                    }
                }
            }

            return volume;
        }
    }
}

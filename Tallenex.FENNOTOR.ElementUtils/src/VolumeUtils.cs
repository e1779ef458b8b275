/*
 * Sums volumes of Revit elements from their computed-volume parameters. For family instances it
 * also adds the volumes of nested subcomponents, descending to any depth. GetVolume reads one
 * element's own value. CalculateStudVolumeSubComponents walks the subcomponent tree. The other
 * methods combine these two for a single element, a list or a zero-volume check. Exceptions are
 * swallowed in the element and list totals, so those return whatever had been summed before the
 * failure.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using Tallenex.FENNOTOR.Pelvodor.Utilities;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public static class VolumeUtils
    {
        /// <summary>
        /// True when the total volume, subcomponents included, differs from zero under
        /// DoubleUtilities' default tolerance.
        /// </summary>
        public static bool IsNonZeroVolume(Element e)
        {
            var vol = GetElementVolume(e);
            return !DoubleUtilities.IsDoublesEqual(0, vol);
        }

        /// <summary>
        /// Same test, but the caller's threshold is the tolerance, so volumes within threshold of
        /// zero count as zero.
        /// </summary>
        public static bool IsNonZeroVolumeByThreshold(Element e, double threshold)
        {
            var vol = GetElementVolume(e);
            return !DoubleUtilities.IsDoublesEqual(0, vol, threshold);
        }
        /// <summary>
        /// Own volume plus the recursive subcomponent volume for family instances. Example: own
        /// 2.0, one subcomponent 0.5 holding a nested 0.1, gives 2.6. If a subcomponent lookup
        /// throws, the own volume already added is still returned.
        /// </summary>
        public static double GetElementVolume(Element el)
        {
            var ElementVolume = 0.0;
            try
            {
                var volume = GetVolume(el);
                ElementVolume += volume;

                if (el is FamilyInstance)
                {
                    var subcomponents = SubComponentsUtils.GetSubComponentsAsElementSet(el as FamilyInstance);
                    if (subcomponents != null)
                    {
                        ElementVolume += CalculateStudVolumeSubComponents(subcomponents);
                    }
                }
            }
            catch
            {
                
            }


            return ElementVolume;
        }

        public static double GetVolume(Element el)
        {
            // The host value is read for every element; for a Part it is then replaced by the
            // part-specific parameter.
            var volume = el.GetParameterValueAsDoubleNotNullable(BuiltInParameter.HOST_VOLUME_COMPUTED);

            if(el is Part)
            {
                volume = el.GetParameterValueAsDoubleNotNullable(BuiltInParameter.DPART_VOLUME_COMPUTED);
            }
            return volume;
        }

        /// <summary>
        /// Any exception ends the loop, so the result is the sum of the elements handled before the
        /// failing one.
        /// </summary>
        public static double CalculateElementsVolume<T>(List<T> elements) where T : Element
        {
            var ElementVolume = 0.0;
            try
            {
                foreach (var el in elements)
                {
                    var volume = GetVolume(el);
                    ElementVolume += volume;
                    if (el is FamilyInstance)
                    {
                        var subcomponents = SubComponentsUtils.GetSubComponentsAsElementSet(el as FamilyInstance);
                        if (subcomponents != null)
                        {
                            ElementVolume += CalculateStudVolumeSubComponents(subcomponents);
                        }
                    }

                }

            }
            catch
            {

            }

            return ElementVolume;
        }

        /// <summary>
        /// Unlike GetElementVolume there is no try, so exceptions reach the caller; a null stud
        /// gives 0.
        /// </summary>
        public static double CalculateStudVolume(FamilyInstance stud)
        {
            var StudVol = 0.0;

            if (stud != null)
            {
                // hämta volym från parameter
                StudVol = GetVolume(stud);

                var subcomponents = SubComponentsUtils.GetSubComponentsAsElementSet(stud);
                if (subcomponents != null)
                {
                    StudVol += CalculateStudVolumeSubComponents(subcomponents);
                }
            }

            return StudVol;
        }

        /// <summary>
        /// Each member is cast to FamilyInstance by the foreach, so the set is expected to hold
        /// family instances only. Each member's own volume is added, then the method recurses into
        /// that member's subcomponents.
        /// </summary>
        public static double CalculateStudVolumeSubComponents(ElementSet subComponents)
        {
            var studVol = 0.0;
            if (subComponents != null)
            {
                foreach (FamilyInstance fi in subComponents)
                {
                    var volume = GetVolume(fi);
                    studVol += volume;

                    var subcomponents = SubComponentsUtils.GetSubComponentsAsElementSet(fi);
                    if (subcomponents != null)
                    {
                        studVol += CalculateStudVolumeSubComponents(subcomponents);
                    }

                }
            }
            return studVol;
        }
    }
}

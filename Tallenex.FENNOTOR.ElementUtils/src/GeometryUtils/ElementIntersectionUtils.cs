/*
 * Uses Revit's ElementIntersectsElementFilter to find intersecting elements, either by filtering a
 * list of beams against one beam or by testing one pair. Both methods swallow exceptions and
 * return an empty list or false.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.FENNOTOR.Pelvodor.Utilities;

namespace Tallenex.FENNOTOR.ElementUtils.GeometryUtils
{
    public class ElementIntersectionUtils
    {

        /// <summary>
        /// Returns an empty list when beam is null or the filter throws, for example when allBeams
        /// is null.
        /// </summary>
        public static List<FamilyInstance> GetBeamsIntersectingBem(Document doc, FamilyInstance beam, List<FamilyInstance> allBeams)
        {
            List<FamilyInstance> intersectingBeams = new List<FamilyInstance>();

            try
            {
                if (beam != null)
                {
                    ElementIntersectsElementFilter intersectsFilter = new ElementIntersectsElementFilter(beam);
                    intersectingBeams = allBeams.FindAll(x => intersectsFilter.PassesFilter(x));
                }
            }
            catch
            {
            }

            return intersectingBeams;
        }

        /// <summary>
        /// The filter is built from element1 and applied to element2. If that fails, the reverse
        /// check runs, so the result is true when either direction passes. Any exception gives
        /// false.
        /// </summary>
        public static bool CheckIfElementIntersectsElementByElementIntersectionFilter(Element element1, Element element2)
        {
            bool isIntersecting = false;
            try
            {
                ElementIntersectsElementFilter intersectsFilter = new ElementIntersectsElementFilter(element1);
                if (!intersectsFilter.PassesFilter(element2))
                {
                    intersectsFilter = new ElementIntersectsElementFilter(element2);
                    if (intersectsFilter.PassesFilter(element1))
                    {
                        isIntersecting = true;
                    }
                }
                else
                {
                    isIntersecting = true;
                }
            }
            catch
            {
                isIntersecting = false;
            }
            return isIntersecting;
        }
        
    }
}

/*
 * Reports whether an element is flipped. Curtain panels and family instances give facing and hand
 * flips, and walls give facing flips only. Null or any other element returns false.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public static class FacingUtils
    {
        public static bool IsFacingFliped(Element? element)
        {
            if (element != null)
            {
                // Panel is tested before FamilyInstance so a panel reports through its own flip
                // properties.
                if (element is Panel panel)
                {
                    return panel.FacingFlipped;
                }
                if (element is FamilyInstance fi)
                    return fi.FacingFlipped;
                if (element is Wall wall)
                    return wall.Flipped;
            }
            return false;
        }

        public static bool IsHandFliped(Element? element)
        {
            if (element != null)
            {
                if (element is Panel panel)
                {
                    return panel.HandFlipped;
                }
                if (element is FamilyInstance fi)
                    return fi.HandFlipped;
            }
            return false;
        }
    }
}

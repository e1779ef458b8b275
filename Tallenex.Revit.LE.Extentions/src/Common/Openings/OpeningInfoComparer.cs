/*
 * Compares an opening element with the stored extended info of an OpeningInfo and reports whether
 * its dimensions, location point or host id have changed. Each check returns true only when both
 * inputs and the extended info are present and a difference is found. Missing input or any
 * exception yields false.
 */
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    public static class OpeningInfoComparer
    {
        public static bool CheckDimensions(Element linkedWindow, OpeningInfo openingInfo)
        {
            try
            {
                if (linkedWindow != null && openingInfo != null && openingInfo.extendedInfo != null)
                {
                    double width = 0;
                    double height = 0;
                    // Width and height are read from the linked window within its own document and
                    // compared with the stored values through DoubleUtilities.
                    CommonOpening.GetDimensionsApiUnits(linkedWindow, ref width, ref height, linkedWindow.Document);

                    if (!DoubleUtilities.IsDoublesEqual(openingInfo.extendedInfo.Width, width) || 
                        !DoubleUtilities.IsDoublesEqual(openingInfo.extendedInfo.Heigth, height))
                        return true;
                }
            }
            catch { }           
            return false;
        }

        public static bool CheckPosition(Element opening, OpeningInfo openingInfo)
        {
            try
            {
                if (opening != null && openingInfo != null && openingInfo.extendedInfo != null)
                {
                    XYZ position = MyGeometry.GetLocationPointPoint(opening);

                    // IsAlmostEqualTo compares with Revit's default tolerance, so a tiny drift
                    // does not count as a move.
                    if (!position.IsAlmostEqualTo(openingInfo.extendedInfo.Position.GetXYZ()))
                        return true;
                }
            }
            catch { }           
            return false;
        }

        public static bool CheckHost(Element opening, OpeningInfo openingInfo)
        {
            try
            {
                if (opening != null && openingInfo != null && openingInfo.extendedInfo != null)
                {
                    ElementInfoCS hostElem = ElementInfoCS.GetHostData(opening);

                    // A missing host leaves the result false, so only an existing host whose
                    // integer id differs counts as a change.
                    if (hostElem != null && hostElem.HostElement != null && hostElem.HostElement.Id.IntegerValue != openingInfo.extendedInfo.HostId)
                        return true;
                }
            }
            catch { }           
            return false;
        }
    }
}

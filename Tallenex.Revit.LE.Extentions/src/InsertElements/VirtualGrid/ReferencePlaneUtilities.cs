/*
 * Creates a reference plane through two points with the Z axis as its cut vector, and returns null
 * instead of throwing when Revit rejects the call.
 */
using System;

using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    public static class ReferencePlaneUtilities
    {
        public static ReferencePlane CreateReferencePlane(Document doc, XYZ start, XYZ end)
        {
            try
            {
                // The plane contains the start–end line and the vertical axis, so it stands
                // upright. The null argument passes no view.
                ReferencePlane refP = doc.Create.NewReferencePlane(start, end, XYZ.BasisZ, null);

                if (refP != null)
                {
                    return refP;
                }
            }
            catch (Exception)
            {
            }

            // Reached both when creation returns null and when it throws, for example outside an
            // open transaction.
            return null;
        }
    }

}

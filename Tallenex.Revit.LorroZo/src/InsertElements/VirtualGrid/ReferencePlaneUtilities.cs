/*
 * Creates a vertical reference plane through two points and returns null instead of throwing on
 * failure.
 */
using System;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.InsertElements.VirtualGrid
{
    public static class ReferencePlaneUtilities
    {
        #region Public static methods

        public static ReferencePlane CreateReferencePlane(Document doc, XYZ start, XYZ end)
        {
            try
            {
                // Revit requires an open transaction on doc here. Otherwise the call throws, and
                // the method returns null.
                ReferencePlane referencePlane = doc.Create.NewReferencePlane(start, end, XYZ.BasisZ, null);
                if (referencePlane != null)
                    return referencePlane;
            }
            catch (Exception ex)
            {
                
            }
            return null;
        }

        #endregion
    }
}

/*
 * Restricts interactive picking to floors and toposolids. Element picks pass by category alone. A
 * reference passes only if FloorUtils.GetFaceAndFloorByReference can resolve a host object for it
 * across the stored documents and the chosen layer. For the top layer a host object is enough, and
 * for other layers a planar face must also be found. Any exception rejects the pick.
 */
using Autodesk.Revit.DB;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Autodesk.Revit.UI.Selection;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public class FloorFaceSelectionFilter : ISelectionFilter
    {
        private List<Document>? _docs;

        /// <summary>
        /// The parameterless constructor leaves _docs null and the layer as Top.
        /// </summary>
        public FloorFaceSelectionFilter()
        {
        }

        public LayerType SelectionLayer = LayerType.Top;

        public FloorFaceSelectionFilter(List<Document> docs, LayerType selectionLayer)
        {
            _docs = docs;
            SelectionLayer = selectionLayer;
        }

        public bool AllowElement(Element? element)
        {
            if (element != null)
            {
                if (element.Category == null) { return false; }

                // Category ids are compared as long values against the built-in category enum.
                if (element.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_Toposolid)
                {
                    return true;
                }
                if (element.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_Floors)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public bool AllowReference(Reference r, XYZ point)
        {
            bool ret = false;
            try
            {
                if (r != null)
                {
                    Transform? additionalTransform = null;
                    HostObject? hostObj = null;
                    PlanarFace pface = FloorUtils.GetFaceAndFloorByReference(_docs, r, SelectionLayer, out hostObj, out additionalTransform);
                    Element? selectedElement = CollectorUtils.GetElement(_docs, r);

                    // For the Top layer the host object alone decides, without checking pface.
                    if (hostObj != null && SelectionLayer == LayerType.Top)//Top Face
                    {
                        return true;
                    }

                    if (hostObj != null && pface != null)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while resolving the reference rejects it.
                return ret;
            }
            return false;
        }
    }
}

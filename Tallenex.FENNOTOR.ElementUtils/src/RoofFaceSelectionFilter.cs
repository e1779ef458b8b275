using Autodesk.Revit.UI.Selection;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;

namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// Lets the user pick only roofs, and only faces that resolve to a roof face of the chosen
    /// layer; with no layer (Undifiend) any roof reference passes.
    /// </summary>
    public class RoofFaceSelectionFilter : ISelectionFilter
    {
        private readonly List<Document> _docs;
        private readonly LayerType _selectionLayer;

        public RoofFaceSelectionFilter(List<Document> docs, LayerType selectionLayer)
        {
            _docs = docs;
            _selectionLayer = selectionLayer;
        }

        public bool AllowElement(Element element)
        {
            return element?.Category != null && element.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_Roofs
                   || element is RevitLinkInstance;
        }

        public bool AllowReference(Reference r, XYZ point)
        {
            try
            {
                PlanarFace face = RoofUtilities.GetFaceAndRoofByReference(_docs, r, _selectionLayer == LayerType.Undifiend ? LayerType.No : _selectionLayer, out HostObject roof, out Transform t);
                return roof != null && (_selectionLayer == LayerType.Undifiend || face != null);
            }
            catch
            {
            }
            return false;
        }
    }
}

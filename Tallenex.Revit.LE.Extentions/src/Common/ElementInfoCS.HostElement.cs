using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class ElementInfoCS
    {
        /// <summary>
        /// The element's host as the element data finds it (null when it has none).
        /// </summary>
        public static Element GetHostElement(Element element)
        {
            return GetHostData(element).HostElement;
        }
    }
}

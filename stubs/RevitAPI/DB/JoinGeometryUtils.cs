// Stand-in for the CAD host's API type JoinGeometryUtils.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Keeps which elements' geometry is joined; geometry itself is not cut here.</summary>
    public static class JoinGeometryUtils
    {
        private static readonly HashSet<(Document, ElementId, ElementId)> joined = new HashSet<(Document, ElementId, ElementId)>();

        public static void JoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            if (AreElementsJoined(document, firstElement, secondElement))
                throw new Exceptions.ArgumentException("The elements are already joined.");
            joined.Add((document, firstElement.Id, secondElement.Id));
            document.Changed(() => joined.Remove((document, firstElement.Id, secondElement.Id)));
        }

        public static bool AreElementsJoined(Document document, Element firstElement, Element secondElement)
            => joined.Contains((document, firstElement.Id, secondElement.Id)) || joined.Contains((document, secondElement.Id, firstElement.Id));
    }
}

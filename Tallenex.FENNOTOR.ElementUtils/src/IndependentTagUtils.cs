/*
 * Creates an independent tag for an element in a view, turning any failure into a null result.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils;

public class IndependentTagUtils
{
    public static IndependentTag? CreateTag(Document doc, View currentView, Element element, bool useLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ point)
    {
        try
        {
            var elemReference = new Reference(element);
            return IndependentTag.Create(doc, currentView.Id, elemReference, useLeader, tagMode, tagOrientation, point);
        }
        catch
        {
            // Callers must check for null, because the caught exception itself is discarded.
            return null;
        }
    }
}

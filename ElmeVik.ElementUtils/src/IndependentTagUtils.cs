/*
 * Places a Revit tag on an element in a view, turning any failure to create it into a null result.
 */
using Autodesk.Revit.DB;

namespace ElmeVik.ElementUtils
{
    public class IndependentTagUtils
    {
        public static IndependentTag CreateTag(
            Document doc, View currentView, Element element, bool useLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ point)
        {
            try
            {
                return IndependentTag.Create(doc, currentView.Id, new Reference(element), useLeader, tagMode, tagOrientation, point);
            }
            catch
            {

            }
            // Reached only when Create threw; callers must check for null.
            return null;
        }
    }
}

using Autodesk.Revit.DB;

namespace Tallenex.PELVOLOR.ElementUtils;

/// <summary>
/// Provides methods for placing Revit Independent Tags
/// </summary>
public class IndependentTagUtils
{
    /// <summary>
    /// Attempt to place a tag pointing at the given element at
    /// the given position. Return the created tag or null if creation
    /// failed.
    /// </summary>
    /// <returns>Independent Tag Element</returns>
    public static IndependentTag CreateTag( Document doc,
        View currentView, Element element, bool useLeader,
        TagMode tagMode, TagOrientation tagOrientation, XYZ point )
    {
        // Any exception from tag creation is swallowed, so callers must check for null rather than
        // catch; a failed placement never aborts the surrounding transaction.
        try
        {
            // The reference targets the whole element, not a face or edge, so the tag attaches to
            // the element itself.
            return IndependentTag.Create( doc,
                currentView.Id,
                new Reference( element ),
                useLeader, tagMode, tagOrientation, point );
        }
        catch
        {
        }

        return null;
    }
}
